namespace Utilities
{
    /// <summary>
    /// Callers pass a short title and the message text separately for error reporting.
    /// </summary>
    public delegate void ReportErrorDelegate(string title, string errMsg);

    /// <summary>
    /// Exception carrying an error code of type T and a message text.
    /// </summary>
    public class Error<T> : System.Exception
    {
        protected T m_code;
        protected string m_msg = "";

        public Error(T code)
        {
            m_code = code;
        }

        public Error(T code, string msg)
        {
            m_code = code;
            m_msg = msg;
        }

        public string msg()
        {
            return m_msg;
        }

        public override string Message { get { return m_msg; } }
    }
}
