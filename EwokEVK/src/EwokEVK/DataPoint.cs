namespace EwokEVK
{

    /// <summary>
    /// Single data point containing sample number and a value, used for plotting in <see cref="ChartingViewModel.cs"/> and <see cref="PointCollection.cs"/>
    /// </summary>
    public class DataPoint 
    {
        /// <summary>
        /// range samples
        /// </summary>
        public int sample { get; set; }
        /// <summary>
        /// range measurement value
        /// </summary>
        public double value { get; set; }

        /// <summary>
        /// Contains sample and value used for plotting
        /// </summary>
        /// <param name="sample">sample number</param>
        /// <param name="value">comes from sensor in mm</param>
        public DataPoint(int sample, double value)
        {
            // No range check here, so zero or negative samples and distances are stored as given.
            // Both stay settable after construction.
            this.sample = sample;
            this.value = value;
        }
    }
}
