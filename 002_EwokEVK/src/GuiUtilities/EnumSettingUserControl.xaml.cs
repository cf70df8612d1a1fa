using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Utilities;

namespace GuiUtilities
{
    /// <summary>
    /// Interaction logic for EnumSettingUserControl.xaml. A ComboBox listing the values of an enum
    /// setting; picking one writes it to the setting and raises UserInputEventHandler.
    /// </summary>
    public partial class EnumSettingUserControl : UserControl
    {
        public static readonly RoutedEvent UserInputEvent =
            EventManager.RegisterRoutedEvent("UserInputEvent", RoutingStrategy.Bubble,
             typeof(RoutedEventHandler), typeof(EnumSettingUserControl));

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

        // Typed access to the Setting<T> given to Initialise, held as delegates so that the
        // control itself need not be generic.
        private Func<object> m_getVal = null;
        private Action<object> m_setVal = null;
        private Func<bool> m_getOverride = null;
        private Action<bool> m_setOverride = null;
        private bool m_overrideAlways = true;

        // Set while the controls are written from the setting, so their change handlers do not
        // write the same values back.
        private bool m_refreshing = false;

        public EnumSettingUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binds the control to an enum setting.
        /// </summary>
        /// <param name="setting">The setting shown and changed by this control.</param>
        /// <param name="validValues">Optional mask by position in the enum's value order: entry i
        /// false leaves the i-th value out of the list. Values past the end of the mask are
        /// listed.</param>
        public void Initialise<T>(Setting<T> setting, List<bool> validValues = null) where T : struct, Enum
        {
            T[] allValues = (T[])Enum.GetValues(typeof(T));
            List<T> values = new List<T>();
            for (int i = 0; i < allValues.Length; i++)
            {
                if ((validValues == null) || (i >= validValues.Count) || validValues[i])
                {
                    values.Add(allValues[i]);
                }
            }

            m_getVal = () => setting.getVal();
            m_setVal = (val) => setting.setVal((T)val);
            m_getOverride = () => setting.OverrideDflt;
            m_setOverride = (enable) => setting.overrideDflt(enable);
            m_overrideAlways = (setting.OverrideMode == Setting<T>.Mode.OVERRIDE_ALWAYS);

            m_refreshing = true;
            try
            {
                selector.ItemsSource = values;
            }
            finally
            {
                m_refreshing = false;
            }

            namelabel.Content = Name;
            refresh();
        }

        /// <summary>
        /// Re-reads the setting into the controls. A value left out by the mask shows as no
        /// selection.
        /// </summary>
        public void refresh()
        {
            if (m_getVal == null)
            {
                return;
            }

            m_refreshing = true;
            try
            {
                bool overriding = m_getOverride();
                // In OVERRIDE_ALWAYS mode the setting ignores overrideDflt(false), so the box
                // would have no effect.
                overridecheckbox.Visibility = m_overrideAlways ? Visibility.Collapsed : Visibility.Visible;
                overridecheckbox.IsChecked = overriding;
                // Outside an override setVal only stores the value, so selection waits for it.
                selector.IsEnabled = overriding;
                selector.SelectedItem = m_getVal();
            }
            finally
            {
                m_refreshing = false;
            }
        }

        private void notifyUserInputEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(EnumSettingUserControl.UserInputEvent);
            RaiseEvent(newEventArgs);
        }

        private void selector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_refreshing || (m_setVal == null) || (selector.SelectedItem == null))
            {
                return;
            }

            string error = null;
            try
            {
                m_setVal(selector.SelectedItem);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // Refresh before any message box, so a rejected choice is already undone on screen.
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

        private void overrideCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            if (m_refreshing || (m_setOverride == null))
            {
                return;
            }

            string error = null;
            try
            {
                m_setOverride(overridecheckbox.IsChecked == true);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // Refresh before any message box, so a rejected choice is already undone on screen.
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
