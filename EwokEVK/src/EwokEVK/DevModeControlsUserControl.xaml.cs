using System.Windows.Controls;

namespace EwokEVK
{
    /// <summary>
    /// Place for the proximity panel's developer-mode controls; it has none yet. It keeps the
    /// DataContext it inherits, which the host's Visibility binding reads.
    /// </summary>
    public partial class DevModeControlsUserControl : UserControl
    {
        public DevModeControlsUserControl()
        {
            InitializeComponent();
        }
    }
}
