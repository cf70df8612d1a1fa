using System.Windows.Controls;
using Utilities;

namespace GuiUtilities
{
    /// <summary>
    /// Links a CheckBox to a boolean setting. The caller's Checked/Unchecked handlers call
    /// update(), and the caller sets IsChecked itself.
    /// </summary>
    public class CheckBoxHelper
    {
        private Setting<bool> m_setting;

        /// <summary>
        /// IsChecked is not touched here, because setting it would fire the caller's Checked
        /// handler while the caller's reference to this helper is still null; the callers set it
        /// themselves once the helper exists.
        /// </summary>
        public CheckBoxHelper(CheckBox checkBox, Setting<bool> setting)
        {
            m_setting = setting;
        }

        /// <summary>
        /// Writes the user's choice to the setting.
        /// </summary>
        public void update(bool enabled)
        {
            m_setting.setVal(enabled);
        }

        /// <summary>
        /// Returns the setting's current value.
        /// </summary>
        public bool value()
        {
            return m_setting.getVal();
        }
    }
}
