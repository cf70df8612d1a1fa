using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace EwokEVK
{
    /// <summary>
    /// Restricts the vertical axis of a plot's viewport to a fixed range.
    /// </summary>
    public class ViewportAxesRestriction : ViewportRestriction
    {
        public DisplayRange YRange { get; set; }
    }
}
