namespace EwokEVK
{
    /// <summary>
    /// Contains custom commands like buttons to start, stop, reset, change modes and log data
    /// </summary>
    public class CustomCommands
    {
        /// <summary>
        /// All commands are static and readonly, so every view shares the same instances and
        /// creating this class adds no state. Each command gets its own field name and this class
        /// as owner.
        /// </summary>
        public CustomCommands()
        {
        }
        /// <summary>
        /// Starts a function when button is clicked
        /// </summary>
        public static readonly CustomCommand startCommand = new CustomCommand("startCommand", typeof(CustomCommands));
        /// <summary>
        /// Stops a functions
        /// </summary>
        public static readonly CustomCommand stopCommand = new CustomCommand("stopCommand", typeof(CustomCommands));
        /// <summary>
        /// Reset's the model's settings to default
        /// </summary>
        public static readonly CustomCommand resetCommand = new CustomCommand("resetCommand", typeof(CustomCommands));
        /// <summary>
        /// Hardware reset's the currently loaded sensor
        /// </summary>
        public static readonly CustomCommand hwResetCommand = new CustomCommand("hwResetCommand", typeof(CustomCommands));
        /// <summary>
        /// Changes the sensor's mode of operation
        /// </summary>
        public static readonly CustomCommand modeCommand    = new CustomCommand("modeCommand", typeof(CustomCommands));
        /// <summary>
        /// Start's a data logging process
        /// </summary>
        public static readonly CustomCommand dataLogCommand = new CustomCommand("dataLogCommand", typeof(CustomCommands));
    }
}
