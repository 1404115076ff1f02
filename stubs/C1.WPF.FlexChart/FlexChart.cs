// Stand-in for the commercial WPF chart control (not served by the registry).
// A chart is a renderer and is not rebuilt: these types only hold what the program sets on them,
// and the chart raises Rendering whenever WPF renders it, so the program's handlers run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.Chart")]
[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.Chart.Interaction")]

namespace C1.Chart
{
    public enum Position { None, Left, Top, Right, Bottom, Auto }
}

namespace C1.Chart.Annotation
{
    public enum AnnotationAttachment { Absolute, Relative, DataCoordinate, DataIndex }
}

namespace C1.WPF.Chart
{
    public enum ChartType { Column, Bar, Line, LineSymbols, Scatter }

    public class ChartStyle
    {
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public DoubleCollection StrokeDashArray { get; set; }
        public Brush Fill { get; set; }
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
    }

    public class Axis : FrameworkElement
    {
        public C1.Chart.Position Position { get; set; }
        public Interaction.C1AxisScrollbar Scrollbar { get; set; }
        public string Format { get; set; }
        public double MajorUnit { get; set; }
        public new ChartStyle Style { get; set; } = new ChartStyle();
    }

    public class Series
    {
        public string Binding { get; set; }
        public string BindingX { get; set; }
        public string SeriesName { get; set; }
        public ChartStyle SymbolStyle { get; set; }
        public ChartStyle Style { get; set; }
        public Axis AxisY { get; set; }
    }

    public class C1FlexChart : Control
    {
        public ChartType ChartType { get; set; }
        public string BindingX { get; set; }
        public Axis AxisX { get; set; } = new Axis();
        public Axis AxisY { get; set; } = new Axis();
        public ObservableCollection<Series> Series { get; } = new ObservableCollection<Series>();
        public IEnumerable ItemsSource { get; set; }
        public List<Annotation.AnnotationLayer> Layers { get; } = new List<Annotation.AnnotationLayer>();

        public event EventHandler Rendering;

        private int updateLevel;
        public void BeginUpdate() { updateLevel++; }
        public void EndUpdate()
        {
            if (updateLevel > 0) updateLevel--;
            if (updateLevel == 0) InvalidateVisual();
        }

        /// <summary>
        /// Draws nothing itself: the real C1FlexChart plots its series, axes and annotation layers,
        /// but this override only raises Rendering after the base render.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Rendering?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace C1.WPF.Chart.Annotation
{
    public class Line
    {
        public string Content { get; set; }
        public C1.Chart.Annotation.AnnotationAttachment Attachment { get; set; }
        public int SeriesIndex { get; set; }
        public string TooltipText { get; set; }
        public Point Start { get; set; }
        public Point End { get; set; }
        public ChartStyle Style { get; set; }
    }

    public class AnnotationLayer
    {
        public List<Line> Annotations { get; } = new List<Line>();
    }
}

namespace C1.WPF.Chart.Interaction
{
    public class C1AxisScrollbar : Control
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public double LowerValue { get; set; }
        public double UpperValue { get; set; }
    }
}
