/*
 * Dialog showing a message with a caller-chosen title and button labels; the buttons set
 * DialogResult, and on load it centres over the main window.
 */
using System.Windows;

namespace Utilities
{
    /// <summary>
    /// Custom Message box with different text alignment and control name options
    /// </summary>
    public partial class MsgBox : Window
    {
        public MsgBox(string title, string okButtonLabel, string msg, string cancelButtonLabel = "Cancel")
        {
            InitializeComponent();
            instruction.Text = msg;
            okButton.Content = okButtonLabel;
            this.Title = title;
            // Passing an empty label hides the cancel button, leaving OK as the only choice.
            if (cancelButtonLabel == "")
            {
                cancelButton.Visibility = Visibility.Hidden;
            }
            else
            {
                cancelButton.Content = cancelButtonLabel;
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog, which then returns this
            // value.
            this.DialogResult = true;
        }
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <remarks>
        /// Centre the dialog in the main window
        /// </remarks>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var app = Application.Current;
            var win = app.MainWindow;
            if (win.IsVisible)
            {
                // Example: a main window at Left 100 and Width 800 with a dialog ActualWidth of
                // 400 gives Left 100 + (800 - 400) / 2 = 300.
                this.Left = win.Left + (win.Width - this.ActualWidth) / 2;
                this.Top = win.Top + (win.Height - this.ActualHeight) / 2;
            }
        }
    }
}
