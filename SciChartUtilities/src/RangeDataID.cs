namespace SciChartUtilities
{
    /// <summary>
    /// Identifiers of the range data.
    /// </summary>
    public enum RangeDataID
    {
        Range0,
        Range1,
        Range2,
        Range3,
        /// <summary>
        /// DataTypes follows the four ranges and equals their count, four, so new ranges go before
        /// it.
        /// </summary>
        DataTypes,
    }
}
