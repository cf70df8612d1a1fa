using Microsoft.Research.DynamicDataDisplay.Common;

namespace EwokEVK
{
    /// <summary>
    /// Special collection that contains <see cref="DataPoint"/> which has sample number and distance value, used for plotting in <see cref="ChartingViewModel.cs"/>
    /// </summary>
    public class PointCollection : RingArray<DataPoint>
    {
        /// <summary>
        /// Custom Collection of <see cref="DataPoint"/>
        /// </summary>
        /// <param name="totalPoints">Limit of points in the custom collection</param>
        public PointCollection(int totalPoints)
            : base(totalPoints)
        {

        }
    }
}
