/*
 * Holds static, read-only CustomCommand instances, each built from a command name and the
 * CalCommands type. Other code can then refer to one shared object for each calibration, file,
 * device or reset action instead of creating its own.
 */
namespace EwokEVK
{
    /// <summary>
    /// A set of commands
    /// </summary>
    public class CalCommands
    {
        //CommandBindings
        public static readonly CustomCommand calRefSpad = new CustomCommand("calRefSpadCommand", typeof(CalCommands));
        /// <summary>
        /// The offset calibration and the offset calibration run are separate commands, each with
        /// its own name string.
        /// </summary>
        public static readonly CustomCommand calOffset = new CustomCommand("calOffsetCommand", typeof(CalCommands));
        public static readonly CustomCommand calOffsetRun = new CustomCommand("calOffsetRunCommand", typeof(CalCommands));
        public static readonly CustomCommand calXTalk = new CustomCommand("calXTalkCommand", typeof(CalCommands));
        /// <summary>
        /// This command's name combines the reference SPAD and crosstalk steps in one entry,
        /// separate from calRefSpad and calXTalk.
        /// </summary>
        public static readonly CustomCommand calRefSpadsXTalk = new CustomCommand("calRefSpadsXTalkCommand", typeof(CalCommands));
        public static readonly CustomCommand load = new CustomCommand("loadCommand", typeof(CalCommands));
        public static readonly CustomCommand save = new CustomCommand("saveCommand", typeof(CalCommands));
        public static readonly CustomCommand write = new CustomCommand("writeCommand", typeof(CalCommands));
        public static readonly CustomCommand read = new CustomCommand("readCommand", typeof(CalCommands));
        public static readonly CustomCommand run = new CustomCommand("runCommand", typeof(CalCommands));
        public static readonly CustomCommand reset = new CustomCommand("resetCommand", typeof(CalCommands));
        /// <summary>
        /// The names on this line and the next have no "Command" suffix, unlike every other entry,
        /// so anything matching on the name string must use them exactly as written.
        /// </summary>
        public static readonly CustomCommand calManagement = new CustomCommand("calManagement", typeof(CalCommands));
        public static readonly CustomCommand calDeleteFiles = new CustomCommand("calDeleteFiles", typeof(CalCommands));
    }
}
