using System.Windows;

namespace EwokEVK
{
    /// <summary>
    /// The main window: the control buttons and one tab per job.
    /// </summary>
    public partial class EwokApp : Window
    {
        public EwokApp()
        {
            InitializeComponent();
        }
    }
}
