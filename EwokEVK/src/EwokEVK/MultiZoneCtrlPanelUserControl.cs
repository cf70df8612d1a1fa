namespace EwokEVK
{
    /// <summary>
    /// Control panel of the multi-zone tab: the ranging tabs' panel, on which that tab sets
    /// MultiZone to show the ROI mode ("roiselect") and display mode selectors.
    /// </summary>
    public class MultiZoneCtrlPanelUserControl : SingleZoneCtrlPanelUserControl
    {
    }
}
