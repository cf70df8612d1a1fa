// Stand-in for the DynamicDataDisplay charting library (Microsoft.Research.DynamicDataDisplay)
// used by EwokEVK's data-log tab. It draws nothing and holds only the members the
// project calls.

using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>Plotter with a two-dimensional viewport.</summary>
    public class Plotter2D : Plotter
    {
        public Viewport2D Viewport { get; }

        public Plotter2D()
        {
            Viewport = new Viewport2D();
        }
    }

    /// <summary>The visible area of a <see cref="Plotter2D"/>; here only its list of restrictions.</summary>
    public sealed class Viewport2D
    {
        internal Viewport2D()
        {
        }

        public ICollection<ViewportRestriction> Restrictions { get; } = new Collection<ViewportRestriction>();
    }

    /// <summary>The usual chart plotter.</summary>
    public class ChartPlotter : Plotter2D
    {
    }

    /// <summary>A plotter placed inside another plotter (used for a second y axis).</summary>
    public class InjectedPlotter : ChartPlotter
    {
    }
}
