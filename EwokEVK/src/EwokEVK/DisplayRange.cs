namespace EwokEVK
{
    /// <summary>
    /// Used to update new publishing ranges and ambient offset
    /// </summary>
    public class DisplayRange
    {
        /// <summary>
        /// Contains new start range for amount of points to be displayed at once
        /// </summary>
        public double Start { get; set; }
        /// <summary>
        /// Contains new end range for amount of points to be displayed at once
        /// </summary>
        public double End { get; set; }

        /// <summary>
        /// Defines new range for chart
        /// </summary>
        /// <param name="start">start range from default minimum and publish sample value input</param>
        /// <param name="end">end range from default maximum and publish sample value input</param>
        public DisplayRange(double start, double end)
        {
            // Both values are stored as given. Nothing checks that Start is below End, and either
            // can be reassigned later through its public setter.
            Start = start;
            End = end;
        }
    }
}
