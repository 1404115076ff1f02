/*
 * Shows the user manual PDF for the current UI culture in one reusable window, and can open it at
 * a section picked by two help keywords. Loading the document walks its outline tree once and
 * builds index-aligned lists: one holds the word after each "PART" caption, the other holds that
 * part's flattened descendant nodes, and SetTargetOutline searches them. Callers set IsQueryDetail
 * before showing the window. The Activated handler then either jumps to the keyword target or
 * returns to the remembered page. currentPageNumber follows the pane's page changes and window
 * state changes, and the zoom, layout and size accessors expose viewer settings as plain numbers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using C1.WPF.Document;
using C1.WPF.FlexViewer;

namespace LSMPAK.View
{
	/// <summary>
	/// PDFView.xaml の相互作用ロジック
	/// </summary>
	public partial class PDFView : Window
	{
        /// <summary>
        /// Shared settings singleton; its culture picks the manual file and its
        /// HelpKeyword1/HelpKeyword2 are read on activation.
        /// </summary>
        LSMPAK.ViewModels.CommonSettingViewModel _commonSetting;
        /// <summary>
        /// When true, the next Activated event moves to the outline matching the help keywords and
        /// sets this back to false. When false, activation restores the remembered page.
        /// </summary>
        public bool IsQueryDetail = false;
        /// <summary>
        /// Set back to null when the window closes, so GetInstance builds a new window; a closed
        /// WPF window cannot be shown again.
        /// </summary>
        private static PDFView _Instance= null;

        C1.WPF.Document.OutlineNodeCollection pdfOutlines;
        /// <summary>
        /// Every outline node in depth-first order, each parent before its children.
        /// </summary>
        List<C1.WPF.Document.OutlineNode> outlinesNodeList;
        /// <summary>
        /// partList[i] is the second space-separated word of the i-th PART caption, and
        /// partoutlinesNodeList[i] holds all descendants of that same node. GetOutlines fills both
        /// lists together, so they must stay index-aligned.
        /// </summary>
        List<String> partList;
        List<List<C1.WPF.Document.OutlineNode>> partoutlinesNodeList;

        /// <summary>
        /// Result of the last SetTargetOutline call; null when nothing matched or after
        /// SetPageindex.
        /// </summary>
        C1.WPF.Document.OutlineNode targetOutline;
        C1.WPF.Document.OutlineNode partOutline;

        /// <summary>
        /// Construct the singleton object
        /// </summary>
        /// <returns></returns>
        public static PDFView GetInstance()
        {
            // The window is created on first request and reused by later calls.
            if (_Instance == null)
            {
                _Instance = new PDFView();
            }

            return _Instance;
        }

        /// <summary>
        /// Drops the reference without closing the window.
        /// </summary>
        public void ClearInstance()
        {
            _Instance = null;
        }

        /// <summary>
        /// Returns the current window or null, and never creates one.
        /// </summary>
        public static PDFView IsExistInstance()
        {
            return _Instance;
        }

        /// <summary>
        /// Change Helpfile
        /// </summary>
        public void UpdatePDFLanguage()
        {
            // The folder is "Help/" plus the culture name, e.g. "Help/en-US"; only ja-JP and en-US
            // append a manual file name.
            string filePath = @"Help/" + _commonSetting.LanguageCulture.Value;

            if (_commonSetting.LanguageCulture.Value == "ja-JP")
            {
                filePath += @"/LSM-CU-A_UsersManual_jp.pdf";
            }
            else if (_commonSetting.LanguageCulture.Value == "en-US")
            {
                filePath += @"/LSM-CU-A_UsersManual_us.pdf";
            }

            C1.WPF.Document.C1PdfDocumentSource pdf = new C1.WPF.Document.C1PdfDocumentSource();
            pdf.LoadFromFile(filePath);
            this.PDFViewer.DocumentSource = pdf;

            //  clear data.
            outlinesNodeList.Clear();
            // GetOutlines only appends. The lists are emptied and replaced before rereading,
            // otherwise parts from the previous manual would stay at the front and
            // SetTargetOutline would match them first.
            outlinesNodeList = null;
            outlinesNodeList = new List<C1.WPF.Document.OutlineNode>();
            partList.Clear();
            partList = null;
            partList = new List<String>();
            partoutlinesNodeList.Clear();
            partoutlinesNodeList = null;
            partoutlinesNodeList = new List<List<C1.WPF.Document.OutlineNode>>();

            // read data again.
            pdfOutlines = this.PDFViewer.DocumentSource.Document.Outlines;
            // Rebuilds partList and partoutlinesNodeList from the outlines of the newly loaded
            // document.
            this.GetOutlines(pdfOutlines);

            // Resets to the first page, so the next activation without a query opens the new
            // manual at its start.
            this.currentPageNumber = 1;
        }

        /// <summary>
        /// One-based page number kept between activations; Window_Activated subtracts 1 to get the
        /// zero-based index.
        /// </summary>
        int currentPageNumber = 1;


		/// <summary>
		/// Loads the manual and builds the outline lists in the same way as UpdatePDFLanguage,
		/// except that the lists are created here instead of cleared.
		/// </summary>
		public PDFView()
        {
			InitializeComponent();

            _commonSetting = LSMPAK.ViewModels.CommonSettingViewModel.Instance;

            string filePath = @"Help/" + _commonSetting.LanguageCulture.Value;

            if (_commonSetting.LanguageCulture.Value == "ja-JP")
            {
                filePath += @"/LSM-CU-A_UsersManual_jp.pdf";
            }
            else if (_commonSetting.LanguageCulture.Value == "en-US")
            {
                filePath += @"/LSM-CU-A_UsersManual_us.pdf";
            }

            C1.WPF.Document.C1PdfDocumentSource pdf = new C1.WPF.Document.C1PdfDocumentSource();
            pdf.LoadFromFile(filePath);
            this.PDFViewer.DocumentSource = pdf;

            outlinesNodeList = new List<C1.WPF.Document.OutlineNode>();
            partList = new List<String>();
            partoutlinesNodeList = new List<List<C1.WPF.Document.OutlineNode>>();

            pdfOutlines = this.PDFViewer.DocumentSource.Document.Outlines;
            this.GetOutlines(pdfOutlines);

            this.currentPageNumber = 1;
        }
        /// <summary>
        /// Clearing the singleton here makes the next GetInstance call create a fresh window.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            _Instance = null;
        }

        #region change target page.
        /// <summary>
        /// Adds each node to outlinesNodeList, then recurses into its children. A node whose
        /// caption starts with the word "PART" (any case) also adds its second word to partList and
        /// its flattened subtree to partoutlinesNodeList. For example, "Part 3 Setup" adds "3".
        /// Recursion also enters PART nodes' children, so those nodes are in outlinesNodeList too.
        /// </summary>
        private void GetOutlines(C1.WPF.Document.OutlineNodeCollection collection)
        {
            List<string> strs = new List<string>();
            foreach (C1.WPF.Document.OutlineNode item in collection)
            {
                String[] keyWords;

                keyWords = item.Caption.Split(' ');
                if( keyWords[0].Equals("PART", StringComparison.OrdinalIgnoreCase))
                {
                    partOutline = item;
                    List<C1.WPF.Document.OutlineNode> subOutlinesNodeList = new List<C1.WPF.Document.OutlineNode>();
                    GetSubOutlines(item.Children, subOutlinesNodeList);
                    partList.Add(keyWords[1]);
                    partoutlinesNodeList.Add(subOutlinesNodeList);
                }

			    strs.Add(item.Caption);

                this.outlinesNodeList.Add(item);

			    if (item.HasChildren)
			    {
				    GetOutlines(item.Children);
			    }
            }
		}

        /// <summary>
        /// Appends every node of the subtree to list, each parent before its children.
        /// </summary>
        private void GetSubOutlines(C1.WPF.Document.OutlineNodeCollection collection, List<C1.WPF.Document.OutlineNode> list)
        {
            foreach (C1.WPF.Document.OutlineNode item in collection)
            {
                list.Add(item);

                if (item.HasChildren)
                {
                    GetSubOutlines(item.Children, list);
                }
            }
		}

        /// <summary>
        /// Checks the parts in order and takes the first node whose part word equals keyWord1 and
        /// whose caption text before the first tab equals keyWord2, both compared
        /// case-insensitively. Example: if partList[0] is "2" and that part holds "3.1\tSettings",
        /// the call ("2", "3.1") selects it. If nothing matches, targetOutline stays null.
        /// </summary>
        public void SetTargetOutline(string keyWord1, string keyWord2)
        {
            this.targetOutline = null;

            int index = 0;
            foreach (List<C1.WPF.Document.OutlineNode> olineList in partoutlinesNodeList)
            {
                bool find = false;
                foreach (C1.WPF.Document.OutlineNode item in olineList)
                {
                    String[] keyWords;

                    keyWords = item.Caption.Split('\t');
                    // A caption with no tab is compared as a whole, because Split then returns the
                    // full caption as keyWords[0].
                    if (partList[index].Equals(keyWord1, StringComparison.OrdinalIgnoreCase) && keyWords[0].Equals(keyWord2, StringComparison.OrdinalIgnoreCase))
                    {
                        this.targetOutline = item;
                        find = true;
                        break;
                    }
                }
                if (find)
                {
                    break;
                }
                // Keeps index pointing at the partList entry that belongs to the next node list.
                index++;
            }
        }

        /// <summary>
        /// Only looks up targetOutline. The viewer moves to it in Window_Activated, and only while
        /// IsQueryDetail is true.
        /// </summary>
        public void NavigateToHelpItemPage(String keyWord1, String keyWord2)
        {
            this.SetTargetOutline(keyWord1, keyWord2);
        }

        /// <summary>
        /// pageindex is zero-based. The target is cleared so that a later activation does not reuse
        /// a stale outline.
        /// </summary>
        public void SetPageindex(int pageindex)
        {
            this.targetOutline = null;
            this.PDFViewer.Pane.SetPageIndex(pageindex, false);
        }
        #endregion

        private void Window_Activated(object sender, EventArgs e)
        {
            // Lets queued dispatcher operations above Background priority run before the viewer is
            // navigated or repositioned.
            DoEvents();

            if (IsQueryDetail)
            {
                // Cleared first so that later activations, such as switching back to this window,
                // restore the page instead of jumping to the target again.
                IsQueryDetail = false;
                this.SetTargetOutline(_commonSetting.HelpKeyword1, _commonSetting.HelpKeyword2);
                if (this.targetOutline != null)
                {
                    // If the pane is not loaded yet, no navigation happens and the remembered page
                    // is left unchanged.
                    if (this.PDFViewer.Pane.IsLoaded)
                    {
                        this.PDFViewer.Pane.NavigateToOutlineNode(this.targetOutline);

                        // Records where the jump landed, so later activations return to this page.
                        currentPageNumber = this.PDFViewer.Pane.PageNumber;// 現在の位置をメモ
                    }
                }
            }
            else
            {
                // Example: a stored page of 5 becomes SetPageindex(4). A value of 0 or less skips
                // the restore.
                if (currentPageNumber > 0)
                {
                    this.SetPageindex(currentPageNumber - 1);//今の場所で同じファイルを開いている場合がある。
                }
            }
        }

        /// <summary>
        /// Pushes a nested dispatcher frame that ends when ExitFrames, queued at Background
        /// priority, runs. Work already queued at higher priority is processed before that.
        /// </summary>
        private void DoEvents()
        {
            DispatcherFrame dispatcherFrame = new DispatcherFrame();

            // DispatcherOperationCallback型のデリゲートインスタンスを生成
            DispatcherOperationCallback dispatcherOperationCallback = new DispatcherOperationCallback(ExitFrames);

            // ExitFramesメソッドを優先度「Background」で非同期実行するようにInvokeに指示する
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, dispatcherOperationCallback, dispatcherFrame);

            // そのままメッセージループに進む
            Dispatcher.PushFrame(dispatcherFrame);
        }

        /// <summary>
        /// Setting Continue to false makes PushFrame return and end the nested loop.
        /// </summary>
        private object ExitFrames(object obj)
        {
            ((DispatcherFrame)obj).Continue = false;
            return null;
        }

        public int GetCurrentPageNumber()
        {
            return this.PDFViewer.Pane.PageNumber;
        }

        /// <summary>
        /// The stored number is used at the next activation without a query, unless a page change
        /// in the pane overwrites it first.
        /// </summary>
        public void SetCurrentPageNumber(int nNumber)
        {
            this.currentPageNumber = nNumber;
        }


        /// <summary>
        /// zoomFactor is written only for Custom; for other modes the caller's value is left as it
        /// was. The return value is the integer value of the current ZoomMode.
        /// </summary>
        public int GetZoomOption(ref double zoomFactor)
        {
            int zoomOption = 0;

            // zoomOption
            //	0;  CRDKP_PDFVAL_ViewLayoutWholePage_Index		= 0,
            //	1;	CRDKP_PDFVAL_ViewLayoutWidth_Index,
            //	2;	CRDKP_PDFVAL_ViewLayoutHeight_Index,
            //	3;  CRDKP_PDFVAL_ViewLayoutStandard_Index
            //      CRDKP_PDFVAL_ViewLayoutDefault_Index	= CRDKP_PDFVAL_ViewLayoutWholePage_Index

            FlexViewerZoomMode zomode = this.PDFViewer.ZoomMode;

            switch (zomode)
            {
                case FlexViewerZoomMode.FitPage:
                    break;
                case FlexViewerZoomMode.FitWidth:
                    break;
                case FlexViewerZoomMode.FitHeight:
                    break;
                case FlexViewerZoomMode.Custom:
                    zoomFactor = this.PDFViewer.ZoomFactor;
                    break;
            }
            zoomOption = (int)zomode;

            return zoomOption;
        }

        /// <summary>
        /// Values outside 0 to 3 leave ZoomMode unchanged. zoomFactor is applied only for 3, after
        /// the mode has been switched to Custom.
        /// </summary>
        public void SetZoomOption(int zoomOption, double zoomFactor = 0)
        {
            // zoomOption
            //	0;  CRDKP_PDFVAL_ViewLayoutWholePage_Index		= 0,
            //	1;	CRDKP_PDFVAL_ViewLayoutWidth_Index,
            //	2;	CRDKP_PDFVAL_ViewLayoutHeight_Index,
            //	3;  CRDKP_PDFVAL_ViewLayoutStandard_Index
            //      CRDKP_PDFVAL_ViewLayoutDefault_Index	= CRDKP_PDFVAL_ViewLayoutWholePage_Index

            switch (zoomOption)
            {
                case 0:
                    this.PDFViewer.ZoomMode = FlexViewerZoomMode.FitPage;
                    break;
                case 1:
                    this.PDFViewer.ZoomMode = FlexViewerZoomMode.FitWidth;
                    break;
                case 2:
                    this.PDFViewer.ZoomMode = FlexViewerZoomMode.FitHeight;
                    break;
                case 3:
                    this.PDFViewer.ZoomMode = FlexViewerZoomMode.Custom;
                    break;
            }

            if (zoomOption == 3)
            {
                this.PDFViewer.ZoomFactor = zoomFactor;
            }

            return;
        }

        /// <summary>
        /// Outer window size in device-independent units.
        /// </summary>
        public void GetViewSize(ref double width, ref double height)
        {
            width = this.Width;
            height = this.Height;
        }

        public void SetViewSize(double width, double height)
        {
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Rotation is returned as the integer value of FlexViewerRotateView, the same form
        /// SetViewLayout accepts.
        /// </summary>
        public void GetViewLayout(ref bool facingPages, ref int pageColumns, ref int pageRows, ref int rotateView)
        {
            // rotateView
            //	0;	CRDKP_PDFVAL_RotateView0_Index		= 0,
            //	1;	CRDKP_PDFVAL_RotateView90_Index,
            //	2;	CRDKP_PDFVAL_RotateView180_Index,
            //	3;	CRDKP_PDFVAL_RotateView270_Index

            facingPages = this.PDFViewer.FacingPages;
            pageColumns = this.PDFViewer.PageColumns;
            pageRows = this.PDFViewer.PageRows;
            rotateView = (int)this.PDFViewer.RotateView;
        }

        public void SetViewLayout(bool facingPages, int pageColumns, int pageRows, int rotateView)
        {
            // rotateView
            //	0;	CRDKP_PDFVAL_RotateView0_Index		= 0,
            //	1;	CRDKP_PDFVAL_RotateView90_Index,
            //	2;	CRDKP_PDFVAL_RotateView180_Index,
            //	3;	CRDKP_PDFVAL_RotateView270_Index

            this.PDFViewer.FacingPages = facingPages;
            this.PDFViewer.PageColumns = pageColumns;
            this.PDFViewer.PageRows = pageRows;

            // Any value that is not one of the four enum values leaves the current rotation
            // unchanged.
            switch (rotateView)
            {
                default:
                    break;
                case (int)FlexViewerRotateView.Rotate0:
                    this.PDFViewer.RotateView = FlexViewerRotateView.Rotate0;
                    break;
                case (int)FlexViewerRotateView.Rotate90:
                    this.PDFViewer.RotateView = FlexViewerRotateView.Rotate90;
                    break;
                case (int)FlexViewerRotateView.Rotate180:
                    this.PDFViewer.RotateView = FlexViewerRotateView.Rotate180;
                    break;
                case (int)FlexViewerRotateView.Rotate270:
                    this.PDFViewer.RotateView = FlexViewerRotateView.Rotate270;
                    break;
            }

            return;
        }

        /// <summary>
        /// ウィンドウの状態が変わったときのイベント。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_StateChanged(object sender, System.EventArgs e)
        {
            // Minimizing or maximizing records the current page; returning to Normal only runs
            // pending dispatcher work.
            if (this.WindowState == System.Windows.WindowState.Minimized)
            {
                currentPageNumber = this.PDFViewer.Pane.PageNumber;
            }
            else if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                currentPageNumber = this.PDFViewer.Pane.PageNumber;
            }
            else if (this.WindowState == System.Windows.WindowState.Normal)
            {
                DoEvents();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Subscribes once content has been rendered, so every page change in the pane,
            // including user scrolling, updates currentPageNumber.
            this.PDFViewer.Pane.PropertyChanged += Pane_PropertyChanged;
        }

        private void Pane_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only PageNumber changes are tracked; the pane's other property changes are ignored.
            if( e.PropertyName == "PageNumber" )
            {
                currentPageNumber = this.PDFViewer.Pane.PageNumber;
            }
        }
    }
}
