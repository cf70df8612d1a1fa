/*
 * Carries one ranging result to COM clients, and the sequential layout keeps the fields in their
 * declared order.
 */
using System.Runtime.InteropServices;

namespace EwokEVK
{
    /// <summary>
    /// Structure that contain all the ranging output.
    /// </summary>
    [Guid("01051244-D623-40D3-B8AC-69D310977E60")]
    [StructLayout(LayoutKind.Sequential), ComVisible(true)]
    public struct EwokRangeData
    {
        public int count;
        public int objectId;
        public int roi;
        public double trueRange_cm;
        public double signalRate_Mcps;
        public double ambientRate_Mcps;
        /// <summary>
        /// Its name says kcps, while the two rates above say Mcps.
        /// </summary>
        public double dynamicXTalk_kcps;
    }
}
