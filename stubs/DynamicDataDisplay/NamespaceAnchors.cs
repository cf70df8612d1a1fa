// Stand-in for the DynamicDataDisplay charting library (Microsoft.Research.DynamicDataDisplay)
// used by EwokEVK's data-log tab. It draws nothing and holds only the members the
// project calls.
//
// The project has `using Microsoft.Research.DynamicDataDisplay.Charts;` and
// `using Microsoft.Research.DynamicDataDisplay.PointMarkers;` but uses no type from either;
// these classes only make the two namespaces exist.

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public static class NamespaceAnchor
    {
    }
}

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
    public static class NamespaceAnchor
    {
    }
}
