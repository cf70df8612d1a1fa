// Stand-in for the SciChart charting library used by SciChartUtilities.
// It draws nothing and holds only the members the project calls.
// This file: the 2D chart (XAML namespace http://schemas.abtsoftware.co.uk/scichart).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.Axes")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.RenderableSeries")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.Annotations")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.ChartModifiers")]

namespace SciChart.Charting.Model.DataSeries
{
    /// <summary>
    /// Imitates SciChart's 2D chart types so that the project's charts build and run while nothing
    /// is drawn. The surface only holds its series, axes, modifier and annotations as plain
    /// properties. XyDataSeries keeps x and y in two parallel lists that stay the same length. When
    /// FifoCapacity is set, each Append trims the oldest points from the front of both lists. For
    /// example, with a capacity of 3 and 3 points already held, a fourth Append leaves the newest
    /// 3.
    /// </summary>
    public interface IDataSeries
    {
        bool AcceptsUnsortedData { get; set; }
    }

    /// <summary>X/Y point list. With FifoCapacity set, appending past it drops the oldest points.</summary>
    public class XyDataSeries<TX, TY> : IDataSeries
        where TX : IComparable
        where TY : IComparable
    {
        private readonly List<TX> _xValues;
        private readonly List<TY> _yValues;

        public XyDataSeries(int capacity)
        {
            _xValues = new List<TX>(capacity);
            _yValues = new List<TY>(capacity);
        }

        public string SeriesName { get; set; }
        public int? FifoCapacity { get; set; }
        public bool AcceptsUnsortedData { get; set; }

        public void Append(TX x, TY y)
        {
            _xValues.Add(x);
            _yValues.Add(y);
            if (FifoCapacity is int fifo && _xValues.Count > fifo)
            {
                int excess = _xValues.Count - fifo;
                _xValues.RemoveRange(0, excess);
                _yValues.RemoveRange(0, excess);
            }
        }

        public void Clear()
        {
            _xValues.Clear();
            _yValues.Clear();
        }
    }
}

namespace SciChart.Charting.Visuals.RenderableSeries
{
    using SciChart.Charting.Model.DataSeries;

    public interface IRenderableSeries { }

    public abstract class BaseRenderableSeries : Control, IRenderableSeries
    {
        public IDataSeries DataSeries { get; set; }
    }

    public class FastLineRenderableSeries : BaseRenderableSeries { }
    public class FastColumnRenderableSeries : BaseRenderableSeries { }
}

namespace SciChart.Charting.Visuals.Axes
{
    using SciChart.Data.Model;

    public interface IAxis
    {
        IRange VisibleRange { get; set; }
    }

    public abstract class AxisBase : Control, IAxis
    {
        // Starts at 0..10 (the real axis's default non-zero range) so callers can read it before setting it.
        public IRange VisibleRange { get; set; } = new DoubleRange(0, 10);

        // DP: bound in XAML (TextFormatting="{Binding TickFormatting}").
        public static readonly DependencyProperty TextFormattingProperty =
            DependencyProperty.Register(nameof(TextFormatting), typeof(string), typeof(AxisBase));

        public string TextFormatting
        {
            get => (string)GetValue(TextFormattingProperty);
            set => SetValue(TextFormattingProperty, value);
        }
    }

    public class NumericAxis : AxisBase { }
}

namespace SciChart.Charting.Visuals.Annotations
{
    public interface IAnnotation { }

    // Visibility is inherited from UIElement.
    public abstract class AnnotationBase : Control, IAnnotation
    {
        public IComparable X1 { get; set; }
        public IComparable Y1 { get; set; }
    }

    public class TextAnnotation : AnnotationBase
    {
        public string Text { get; set; }
    }

    public class AnnotationCollection : ObservableCollection<IAnnotation> { }
}

namespace SciChart.Charting.ChartModifiers
{
    public interface IChartModifier { }

    public abstract class ChartModifierBase : Control, IChartModifier { }

    [ContentProperty(nameof(ChildModifiers))]
    public class ModifierGroup : ChartModifierBase
    {
        public ObservableCollection<IChartModifier> ChildModifiers { get; } = new ObservableCollection<IChartModifier>();
    }

    public class LegendModifier : ChartModifierBase
    {
        public bool ShowLegend { get; set; }
    }
}

namespace SciChart.Charting.Visuals
{
    using SciChart.Charting.ChartModifiers;
    using SciChart.Charting.Visuals.Annotations;
    using SciChart.Charting.Visuals.Axes;
    using SciChart.Charting.Visuals.RenderableSeries;
    using SciChart.Core.Framework;

    public class SciChartSurface : Control
    {
        public ObservableCollection<IRenderableSeries> RenderableSeries { get; set; } = new ObservableCollection<IRenderableSeries>();
        public IAxis XAxis { get; set; }
        public IAxis YAxis { get; set; }
        public IChartModifier ChartModifier { get; set; }
        public AnnotationCollection Annotations { get; set; } = new AnnotationCollection();

        public IUpdateSuspender SuspendUpdates() => new UpdateSuspender();
    }
}
