using System.Windows.Threading;
using GuiUtilities;

namespace CsvDisplay
{
    /// <summary>
    /// Enumeration of all the errors related to the file imported
    /// for the CSV display part.
    /// </summary>
    public enum CsvProcessorErrorCode
    {
        /// <summary>
        /// AccessError is zero, the default for an unset value of this enum.
        /// </summary>
        AccessError,
    };
}
