// Stand-in for the DynamicDataDisplay charting library (Microsoft.Research.DynamicDataDisplay)
// used by EwokEVK's data-log tab. It draws nothing and holds only the members the
// project calls.

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
    /// <summary>Base of restrictions placed on a viewport (the project derives its own).</summary>
    public abstract class ViewportRestriction
    {
    }
}
