// Stand-in for the DynamicDataDisplay charting library (Microsoft.Research.DynamicDataDisplay)
// used by EwokEVK's data-log tab. It draws nothing and holds only the members the
// project calls.

using System;
using System.Collections.Generic;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    /// <summary>A source of points for a graph.</summary>
    public interface IPointDataSource
    {
    }

    /// <summary>Points taken from a sequence of <typeparamref name="T"/> through x and y mappings.</summary>
    public class EnumerableDataSource<T> : IPointDataSource
    {
        private readonly IEnumerable<T> data;
        private Func<T, double> xMapping;
        private Func<T, double> yMapping;

        public EnumerableDataSource(IEnumerable<T> data)
        {
            this.data = data;
        }

        public void SetXMapping(Func<T, double> mapping)
        {
            xMapping = mapping;
        }

        public void SetYMapping(Func<T, double> mapping)
        {
            yMapping = mapping;
        }
    }
}
