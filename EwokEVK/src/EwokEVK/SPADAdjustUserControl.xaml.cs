using System.Windows.Controls;

namespace EwokEVK
{
    /// <summary>
    /// The multi-zone tab refreshes any of these it finds in its array display, but none is ever
    /// put there, so this control shows nothing.
    /// </summary>
    public partial class SPADAdjustUserControl : UserControl
    {
        public SPADAdjustUserControl()
        {
            InitializeComponent();
        }

        public void refreshDisplay()
        {
        }
    }
}
