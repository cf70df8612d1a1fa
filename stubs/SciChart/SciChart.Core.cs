// Stand-in for the SciChart charting library used by SciChartUtilities.
// It draws nothing and holds only the members the project calls.
// This file: ranges and update suspension shared by the 2D and 3D parts.
using System;

namespace SciChart.Data.Model
{
    public interface IRange
    {
        IComparable Min { get; }
        IComparable Max { get; }
    }

    public class DoubleRange : IRange
    {
        public DoubleRange(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public IComparable Min { get; }
        public IComparable Max { get; }
    }
}

namespace SciChart.Core.Framework
{
    public interface IUpdateSuspender : IDisposable { }

    // Returned by SuspendUpdates(): there is nothing to resume, so Dispose does nothing.
    internal sealed class UpdateSuspender : IUpdateSuspender
    {
        public void Dispose() { }
    }
}

// Namespace that SciChartUtilities only imports (RangeStemUserControl_SciChart.xaml.cs); nothing in it is used.
namespace SciChart.Core.Extensions { public static class NamespaceAnchor { } }
