// Stand-in for the SciChart charting library used by SciChartUtilities.
// It draws nothing and holds only the members the project calls.
// This file: the 3D chart (XAML namespace http://schemas.abtsoftware.co.uk/scichart3D).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart3D", "SciChart.Charting3D")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart3D", "SciChart.Charting3D.Axis")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart3D", "SciChart.Charting3D.RenderableSeries")]

namespace SciChart.Charting3D.Primitives
{
    public struct Vector3
    {
        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X { get; }
        public float Y { get; }
        public float Z { get; }
    }

    public struct VertexId { }

    public interface IRenderPassInfo3D { }

    public interface ILinesMesh : IDisposable
    {
        void SetVertexColor(Color color);
        void SetVertex3(float x, float y, float z);
        void Freeze();
        void Draw();
    }

    /// <summary>
    /// Base of custom scene objects. Nothing renders in the stand-in, so RenderScene is never called
    /// by it; BeginLineStrips hands out a mesh that ignores what it is given.
    /// </summary>
    public abstract class BaseSceneEntity
    {
        public uint EntityId { get; set; }

        public virtual bool IsTransparent() => false;
        public abstract void RenderScene(IRenderPassInfo3D e);
        public virtual void UpdateScene(IRenderPassInfo3D e) { }
        public virtual void PerformSelection(bool isSelected, List<VertexId> vertexIds) { }

        protected ILinesMesh BeginLineStrips(float strokeThickness, bool isAntialiased) => new NullLinesMesh();

        private sealed class NullLinesMesh : ILinesMesh
        {
            public void SetVertexColor(Color color) { }
            public void SetVertex3(float x, float y, float z) { }
            public void Freeze() { }
            public void Draw() { }
            public void Dispose() { }
        }
    }
}

namespace SciChart.Charting3D.Model
{
    public interface IDataSeries3D
    {
        string SeriesName { get; set; }
    }

    public interface IPointMetadata3D { }

    public class PointMetadata3D : IPointMetadata3D
    {
        public PointMetadata3D(Color vertexColor, float scale = 1f, bool isSelected = false, object tag = null) { }
    }

    /// <summary>X/Y/Z point list; Append stores the values, Count and X/Y/ZValues reflect them.</summary>
    public class XyzDataSeries3D<T> : IDataSeries3D where T : IComparable
    {
        private readonly List<T> _xValues = new List<T>();
        private readonly List<T> _yValues = new List<T>();
        private readonly List<T> _zValues = new List<T>();

        public string SeriesName { get; set; }
        public int Count => _xValues.Count;
        public IList<T> XValues => _xValues;
        public IList<T> YValues => _yValues;
        public IList<T> ZValues => _zValues;

        public void Append(T x, T y, T z, IPointMetadata3D metadata)
        {
            _xValues.Add(x);
            _yValues.Add(y);
            _zValues.Add(z);
        }
    }

    /// <summary>Heights on a regular XSize x ZSize grid, indexed [z, x].</summary>
    public class UniformGridDataSeries3D<T> : IDataSeries3D where T : IComparable
    {
        private readonly T[,] _yValues;

        public UniformGridDataSeries3D(int xSize, int zSize)
        {
            XSize = xSize;
            ZSize = zSize;
            _yValues = new T[zSize, xSize];
        }

        public string SeriesName { get; set; }
        public int XSize { get; }
        public int ZSize { get; }
        public T StepX { get; set; }
        public T StepZ { get; set; }

        public T this[int z, int x]
        {
            get => _yValues[z, x];
            set => _yValues[z, x] = value;
        }

        public void Clear() => Array.Clear(_yValues, 0, _yValues.Length);
    }
}

namespace SciChart.Charting3D.PointMarkers
{
    // Opacity is inherited from UIElement. Created through Activator.CreateInstance, so each needs a public parameterless ctor.
    public abstract class BasePointMarker3D : FrameworkElement
    {
        public Color Fill { get; set; }
        public float Size { get; set; }
    }

    public class SpherePointMarker3D : BasePointMarker3D { }
    public class CubePointMarker3D : BasePointMarker3D { }
    public class PyramidPointMarker3D : BasePointMarker3D { }
    public class CylinderPointMarker3D : BasePointMarker3D { }
}

namespace SciChart.Charting3D.RenderableSeries
{
    using SciChart.Charting3D.Model;
    using SciChart.Charting3D.PointMarkers;

    public enum MeshPaletteMode { HeightMapSolidCells }   // only the member SciChartUtilities uses
    public enum DrawMeshAs { SolidWireFrame }             // only the member SciChartUtilities uses

    public interface IRenderableSeries3D { }

    // Opacity (bound in XAML) is inherited from UIElement.
    public abstract class BaseRenderableSeries3D : Control, IRenderableSeries3D
    {
        // DP: bound in XAML (DataSeries="{Binding ...}").
        public static readonly DependencyProperty DataSeriesProperty =
            DependencyProperty.Register(nameof(DataSeries), typeof(IDataSeries3D), typeof(BaseRenderableSeries3D));

        public IDataSeries3D DataSeries
        {
            get => (IDataSeries3D)GetValue(DataSeriesProperty);
            set => SetValue(DataSeriesProperty, value);
        }

        public Color Stroke { get; set; }
        public BasePointMarker3D PointMarker { get; set; }
    }

    public class ImpulseRenderableSeries3D : BaseRenderableSeries3D { }
    public class PointLineRenderableSeries3D : BaseRenderableSeries3D { }

    public class SurfaceMeshRenderableSeries3D : BaseRenderableSeries3D
    {
        public MeshPaletteMode MeshPaletteMode { get; set; }
        public DrawMeshAs DrawMeshAs { get; set; }
        public bool DrawSkirt { get; set; }
    }
}

namespace SciChart.Charting3D.Axis
{
    using SciChart.Data.Model;

    public interface IAxis3D
    {
        IRange VisibleRange { get; set; }
        IComparable MajorDelta { get; }
        double GetCoordinate(IComparable dataValue);
    }

    // Style is inherited from FrameworkElement.
    public abstract class AxisBase3D : Control, IAxis3D
    {
        // World length an axis spans; SciChart's default world is 300 wide. Coordinates run -150..+150.
        private const double WorldLength = 300.0;

        // DP: bound in XAML (VisibleRange="{Binding AxisRange}"). Starts at 0..10 so it can be read before it is set.
        public static readonly DependencyProperty VisibleRangeProperty =
            DependencyProperty.Register(nameof(VisibleRange), typeof(IRange), typeof(AxisBase3D),
                new PropertyMetadata(new DoubleRange(0, 10)));

        // DP: set by a Style Setter in XAML (checked at compile time).
        public static readonly DependencyProperty TickTextBrushProperty =
            DependencyProperty.Register(nameof(TickTextBrush), typeof(Brush), typeof(AxisBase3D));

        public IRange VisibleRange
        {
            get => (IRange)GetValue(VisibleRangeProperty);
            set => SetValue(VisibleRangeProperty, value);
        }

        public Brush TickTextBrush
        {
            get => (Brush)GetValue(TickTextBrushProperty);
            set => SetValue(TickTextBrushProperty, value);
        }

        public IComparable MajorDelta { get; set; } = 1d;
        public bool AutoTicks { get; set; }
        public bool DrawMinorTicks { get; set; }
        public bool DrawMajorTicks { get; set; }
        public bool DrawMinorGridLines { get; set; }
        public bool DrawMajorGridLines { get; set; }
        public bool IsStaticAxis { get; set; }

        /// <summary>Maps a data value linearly from VisibleRange onto -WorldLength/2..+WorldLength/2.</summary>
        public double GetCoordinate(IComparable dataValue)
        {
            var range = VisibleRange;
            if (range == null || dataValue == null)
                return 0d;
            double min = Convert.ToDouble(range.Min);
            double max = Convert.ToDouble(range.Max);
            if (max == min)
                return 0d;
            double value = Convert.ToDouble(dataValue);
            return (value - min) / (max - min) * WorldLength - WorldLength / 2;
        }
    }

    public class NumericAxis3D : AxisBase3D { }
}

namespace SciChart.Charting3D
{
    using SciChart.Charting3D.Axis;
    using SciChart.Charting3D.Primitives;
    using SciChart.Charting3D.RenderableSeries;

    public interface ICameraController { }

    public class Camera3D : FrameworkElement, ICameraController { }

    public interface IRootSceneEntity
    {
        ObservableCollection<BaseSceneEntity> Children { get; }
    }

    public interface IViewport3D
    {
        IRootSceneEntity RootEntity { get; }
    }

    public class SciChart3DSurface : Control
    {
        public ICameraController Camera { get; set; }
        public ObservableCollection<IRenderableSeries3D> RenderableSeries { get; set; } = new ObservableCollection<IRenderableSeries3D>();
        public IAxis3D XAxis { get; set; }
        public IAxis3D YAxis { get; set; }
        public IAxis3D ZAxis { get; set; }

        // The scene: a root entity whose Children callers add custom entities to and remove them from.
        public IViewport3D Viewport3D { get; } = new Scene();

        // Nothing is drawn, so there is nothing to redraw.
        public void InvalidateElement() { }

        private sealed class Scene : IViewport3D, IRootSceneEntity
        {
            public IRootSceneEntity RootEntity => this;
            public ObservableCollection<BaseSceneEntity> Children { get; } = new ObservableCollection<BaseSceneEntity>();
        }
    }
}

// Namespaces that SciChartUtilities only imports (RangeDisplayUserControl.xaml.cs:10-14, LineGeometry.cs:8, QuadGeometry.cs:8);
// nothing in them is used.
namespace SciChart.Charting3D.Drawing { public static class NamespaceAnchor { } }
namespace SciChart.Charting3D.Model3D { public static class NamespaceAnchor { } }
namespace SciChart.Charting3D.Themes { public static class NamespaceAnchor { } }
namespace SciChart.Charting3D.Visuals.PointMarkers { public static class NamespaceAnchor { } }
namespace SciChart.Charting3D.Visuals.Primitives { public static class NamespaceAnchor { } }
