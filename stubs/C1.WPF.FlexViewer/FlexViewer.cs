// Stand-in for the commercial WPF PDF viewer (not served by the registry).
// A PDF renderer is not rebuilt: the document source checks and keeps the file it is given, and
// the viewer and its pane hold the page, zoom and layout the program sets on them.
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Controls;

namespace C1.WPF.Document
{
    public class OutlineNode
    {
        public string Caption { get; set; }
        public OutlineNodeCollection Children { get; } = new OutlineNodeCollection();
        public bool HasChildren { get { return Children.Count > 0; } }
    }

    public class OutlineNodeCollection : List<OutlineNode>
    {
    }

    public class PdfDocument
    {
        public OutlineNodeCollection Outlines { get; } = new OutlineNodeCollection();
    }

    public class C1PdfDocumentSource
    {
        public string FileName { get; private set; }
        public PdfDocument Document { get; } = new PdfDocument();

        /// <summary>Throws as a real load would when the file cannot be read.</summary>
        public void LoadFromFile(string fileName)
        {
            using (File.OpenRead(fileName)) { }
            FileName = fileName;
        }
    }
}

namespace C1.WPF.FlexViewer
{
    public enum FlexViewerZoomMode { FitPage, FitWidth, FitHeight, Custom }

    public enum FlexViewerRotateView { Rotate0, Rotate90, Rotate180, Rotate270 }

    public class FlexViewerPane : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsLoaded { get; internal set; }

        private int pageNumber = 1;
        public int PageNumber
        {
            get { return pageNumber; }
            private set
            {
                if (pageNumber == value) return;
                pageNumber = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PageNumber)));
            }
        }

        public C1.WPF.Document.OutlineNode CurrentOutlineNode { get; private set; }

        public void SetPageIndex(int pageIndex, bool animate)
        {
            PageNumber = pageIndex + 1;
        }

        public void NavigateToOutlineNode(C1.WPF.Document.OutlineNode node)
        {
            CurrentOutlineNode = node;
        }
    }

    public class C1FlexViewer : Control
    {
        private C1.WPF.Document.C1PdfDocumentSource documentSource;
        public C1.WPF.Document.C1PdfDocumentSource DocumentSource
        {
            get { return documentSource; }
            set
            {
                documentSource = value;
                Pane.IsLoaded = value != null;
                Pane.SetPageIndex(0, false);
            }
        }

        public FlexViewerPane Pane { get; } = new FlexViewerPane();
        public FlexViewerZoomMode ZoomMode { get; set; }
        public double ZoomFactor { get; set; } = 1.0;
        public bool FacingPages { get; set; }
        public int PageColumns { get; set; } = 1;
        public int PageRows { get; set; } = 1;
        public FlexViewerRotateView RotateView { get; set; }
    }
}
