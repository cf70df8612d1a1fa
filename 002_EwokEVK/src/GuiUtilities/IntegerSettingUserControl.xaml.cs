using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities;

namespace GuiUtilities
{
    /// <summary>
    /// Interaction logic for IntegerSettingUserControl.xaml. A TextBox for an integer setting; the
    /// value typed is applied on Enter or when the box loses focus, clamped to the setting's limits,
    /// and UserInputEventHandler is raised.
    /// </summary>
    public partial class IntegerSettingUserControl : UserControl
    {
        public static readonly RoutedEvent UserInputEvent =
            EventManager.RegisterRoutedEvent("UserInputEvent", RoutingStrategy.Bubble,
             typeof(RoutedEventHandler), typeof(IntegerSettingUserControl));

        /// <summary>
        /// Raised after the user changed the setting. The handler is added on this control, so
        /// the sender is this control and its Name tells the listener which setting changed.
        /// </summary>
        public event RoutedEventHandler UserInputEventHandler
        {
            add
            {
                AddHandler(UserInputEvent, value);
            }
            remove
            {
                RemoveHandler(UserInputEvent, value);
            }
        }

        private const string cErrTitle = "Ranging Sensor Failure";

        private NumericSetting<int> m_setting = null;
        private bool m_overrideCheckboxVisible = true;

        // Set while the controls are written from the setting, so their change handlers do not
        // write the same values back.
        private bool m_refreshing = false;

        public IntegerSettingUserControl()
        {
            InitializeComponent();
        }

        public void Initialise(NumericSetting<int> setting)
        {
            m_setting = setting;
            namelabel.Content = Name;
            refresh();
        }

        /// <summary>
        /// Lets the owner hide the override box. It is hidden anyway for an OVERRIDE_ALWAYS
        /// setting, which ignores overrideDflt(false).
        /// </summary>
        public void OverrideCheckboxVisibility(bool visible)
        {
            m_overrideCheckboxVisible = visible;
            refresh();
        }

        /// <summary>
        /// Re-reads the setting into the controls.
        /// </summary>
        public void refresh()
        {
            if (m_setting == null)
            {
                return;
            }

            m_refreshing = true;
            try
            {
                bool overriding = m_setting.OverrideDflt;
                bool showCheckbox = m_overrideCheckboxVisible &&
                                    (m_setting.OverrideMode != Setting<int>.Mode.OVERRIDE_ALWAYS);
                overridecheckbox.Visibility = showCheckbox ? Visibility.Visible : Visibility.Collapsed;
                overridecheckbox.IsChecked = overriding;
                // Outside an override setVal only stores the value, so editing waits for it.
                valuebox.IsEnabled = overriding;
                valuebox.Text = m_setting.getVal().ToString();
                valuebox.ToolTip = String.Format("{0} .. {1}", m_setting.LowerLimit, m_setting.UpperLimit);
            }
            finally
            {
                m_refreshing = false;
            }
        }

        private void notifyUserInputEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(IntegerSettingUserControl.UserInputEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Applies the typed value. Text that does not parse is dropped, and an unchanged value
        /// is not written again.
        /// </summary>
        private void applyInput()
        {
            if (m_refreshing || (m_setting == null))
            {
                return;
            }

            bool applied = false;
            string error = null;
            try
            {
                int val;
                if (int.TryParse(valuebox.Text, out val))
                {
                    val = Utility.checkLimits(val, m_setting.LowerLimit, m_setting.UpperLimit);
                    if (val != m_setting.getVal())
                    {
                        m_setting.setVal(val);
                        applied = true;
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // Refresh before any message box: the box takes the focus, and the LostKeyboardFocus
            // that follows must find the setting's value in the box, not the rejected text.
            refresh();
            if (error != null)
            {
                GuiUtility.commonErrorMsgBox(cErrTitle, error);
            }
            else if (applied)
            {
                notifyUserInputEvent();
            }
        }

        private void valueBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                applyInput();
            }
        }

        private void valueBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            applyInput();
        }

        private void overrideCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            if (m_refreshing || (m_setting == null))
            {
                return;
            }

            string error = null;
            try
            {
                m_setting.overrideDflt(overridecheckbox.IsChecked == true);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // Refresh before any message box: the box takes the focus, and the LostKeyboardFocus
            // that follows must find the setting's value in the box, not the rejected text.
            refresh();
            if (error != null)
            {
                GuiUtility.commonErrorMsgBox(cErrTitle, error);
            }
            else
            {
                notifyUserInputEvent();
            }
        }
    }
}
