namespace Utilities
{
    /// <summary>
    /// Callers pass a short title and the message text separately for error reporting.
    /// </summary>
    public delegate void ReportErrorDelegate(string title, string errMsg);
}
