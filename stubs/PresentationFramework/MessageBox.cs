// Test-only stand-in for the one member of WPF's PresentationFramework that EwokEVK's CsvDisplay calls,
// MessageBox.Show(text, caption), so that Mono, which has no WPF, can run CsvDisplay in the tests.
// It writes the message to standard error. The program itself uses the real WPF assembly.
namespace System.Windows
{
    public enum MessageBoxResult { None = 0, OK = 1 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            Console.Error.WriteLine(caption + ": " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
