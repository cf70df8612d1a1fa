namespace EwokEVK
{
    /// <summary>
    /// Identifiers of the displays.
    /// </summary>
    internal enum DisplayId
    {
        Display1,
        Display2,
        /// <summary>
        /// DisplayCount follows the real displays and equals their number, two, so it can size
        /// arrays.
        /// </summary>
        DisplayCount,
    }
}
