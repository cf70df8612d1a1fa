using System;
using System.Windows;
using System.Windows.Controls;
using Utilities;

namespace GuiUtilities
{
    /// <summary>
    /// Base of the setting controls: a label with the control's name, an override check box and
    /// the editor that the derived control adds. Input the user gives is written to the setting
    /// and raises UserInputEventHandler, with this control as the sender, so its Name tells the
    /// listener which setting changed.
    /// </summary>
    public abstract class SettingUserControl : UserControl
    {
        public static readonly RoutedEvent UserInputEvent =
            EventManager.RegisterRoutedEvent("UserInputEvent", RoutingStrategy.Bubble,
             typeof(RoutedEventHandler), typeof(SettingUserControl));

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

        private readonly StackPanel m_panel = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly Label m_nameLabel = new Label { VerticalAlignment = VerticalAlignment.Center };
        private readonly CheckBox m_overrideCheckBox = new CheckBox { Content = "Override", Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };
        private FrameworkElement m_editor;

        // The Setting<T> given to Initialise, held as delegates so that this class need not be
        // generic.
        private Func<bool> m_getOverride = null;
        private Action<bool> m_setOverride = null;
        private bool m_overrideAlways = true;
        private bool m_overrideCheckboxVisible = true;

        // Set while the controls are written from the setting, so their change handlers do not
        // write the same values back.
        protected bool m_refreshing = false;

        protected SettingUserControl(FrameworkElement editor)
        {
            m_editor = editor;
            m_editor.Margin = new Thickness(2);
            m_editor.VerticalAlignment = VerticalAlignment.Center;
            m_panel.Children.Add(m_nameLabel);
            m_panel.Children.Add(m_overrideCheckBox);
            m_panel.Children.Add(m_editor);
            Content = m_panel;
            m_overrideCheckBox.Checked += overrideCheckBox_Changed;
            m_overrideCheckBox.Unchecked += overrideCheckBox_Changed;
        }

        protected void bind<T>(Setting<T> setting)
        {
            m_getOverride = () => setting.OverrideDflt;
            m_setOverride = (enable) => setting.overrideDflt(enable);
            // In OVERRIDE_ALWAYS mode the setting ignores overrideDflt(false), so the box would
            // have no effect.
            m_overrideAlways = (setting.OverrideMode == Setting<T>.Mode.OVERRIDE_ALWAYS);
            m_nameLabel.Content = Name;
            refresh();
        }

        /// <summary>
        /// Lets the owner hide the override box.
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
            if (m_getOverride == null)
            {
                return;
            }

            m_refreshing = true;
            try
            {
                bool overriding = m_getOverride();
                m_overrideCheckBox.Visibility = (m_overrideCheckboxVisible && !m_overrideAlways) ? Visibility.Visible : Visibility.Collapsed;
                m_overrideCheckBox.IsChecked = overriding;
                // Outside an override setVal only stores the value, so editing waits for it.
                m_editor.IsEnabled = overriding;
                showValue();
            }
            finally
            {
                m_refreshing = false;
            }
        }

        protected abstract void showValue();

        /// <summary>
        /// Runs a change the user asked for; change returns whether the setting changed.
        /// </summary>
        protected void apply(Func<bool> change)
        {
            if (m_refreshing || (m_getOverride == null))
            {
                return;
            }

            bool changed = false;
            string error = null;
            try
            {
                changed = change();
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // Refresh before any message box: the box takes the focus, and what follows must
            // find the setting's value in the editor, not the rejected input.
            refresh();
            if (error != null)
            {
                GuiUtility.commonErrorMsgBox(cErrTitle, error);
            }
            else if (changed)
            {
                RaiseEvent(new RoutedEventArgs(UserInputEvent));
            }
        }

        private void overrideCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            apply(() => { m_setOverride(m_overrideCheckBox.IsChecked == true); return true; });
        }
    }
}
