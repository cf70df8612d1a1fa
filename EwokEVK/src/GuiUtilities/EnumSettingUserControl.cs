using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Utilities;

namespace GuiUtilities
{
    /// <summary>
    /// A drop-down list of the values of an enum setting; picking one writes it to the setting.
    /// </summary>
    public class EnumSettingUserControl : SettingUserControl
    {
        private readonly ComboBox m_selector;
        private Func<object> m_getVal = null;
        private Action<object> m_setVal = null;

        public EnumSettingUserControl() : this(new ComboBox { MinWidth = 100 })
        {
        }

        private EnumSettingUserControl(ComboBox selector) : base(selector)
        {
            m_selector = selector;
            m_selector.SelectionChanged += (sender, e) =>
            {
                if (m_selector.SelectedItem != null)
                    apply(() => { m_setVal(m_selector.SelectedItem); return true; });
            };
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

            m_refreshing = true;
            try
            {
                m_selector.ItemsSource = values;
            }
            finally
            {
                m_refreshing = false;
            }
            bind(setting);
        }

        /// <summary>
        /// A value left out by the mask shows as no selection.
        /// </summary>
        protected override void showValue()
        {
            m_selector.SelectedItem = m_getVal();
        }
    }
}
