// Stand-in for the DynamicDataDisplay charting library (Microsoft.Research.DynamicDataDisplay)
// used by EwokEVK's data-log tab. It draws nothing and holds only the members the
// project calls.

using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>A line graph; here only its description is kept.</summary>
    public sealed class LineGraph : IPlotterElement
    {
        internal LineGraph(object description)
        {
            Description = description;
        }

        /// <summary>The description the graph was added with; <c>ToString()</c> gives its text.</summary>
        public object Description { get; }
    }

    public static class Plotter2DExtensions
    {
        /// <summary>
        /// Adds a line graph with the given description to <paramref name="plotter"/>'s
        /// <see cref="Plotter.Children"/> and returns it. The stroke colour and thickness are
        /// not kept, as nothing is drawn.
        /// </summary>
        public static LineGraph AddLineGraph(this Plotter2D plotter, IPointDataSource pointSource,
            Color lineColor, double lineThickness, string description)
        {
            LineGraph graph = new LineGraph(description);
            plotter.Children.Add(graph);
            return graph;
        }
    }
}
