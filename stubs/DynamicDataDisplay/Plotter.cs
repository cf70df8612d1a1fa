// Stand-in for the DynamicDataDisplay charting library (Microsoft.Research.DynamicDataDisplay)
// used by EwokEVK's data-log tab. It draws nothing and holds only the members the
// project calls.

using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>An element that can sit in a plotter's <see cref="Plotter.Children"/>.</summary>
    public interface IPlotterElement
    {
    }

    /// <summary>The elements a plotter holds, in the order they were added.</summary>
    public sealed class PlotterChildrenCollection : Collection<IPlotterElement>
    {
        internal PlotterChildrenCollection()
        {
        }
    }

    /// <summary>Base plotter. Nested XAML content is ordinary <see cref="ContentControl"/> content.</summary>
    public class Plotter : ContentControl
    {
        public PlotterChildrenCollection Children { get; } = new PlotterChildrenCollection();
    }
}
