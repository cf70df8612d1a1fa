/*
 * Provides an abstract numeric text-box editor on top of SettingUserControl, with the subclasses
 * supplying only the parsing. Initialise stores the setting and binds it, and binding refreshes
 * the control so that showValue fills the text and a limits tooltip. Enter or loss of focus sends
 * the text through the base apply, which parses, clamps and writes only a changed value. Apply
 * then refreshes, so rejected or clamped input is replaced by the setting's value. Input typed
 * before Initialise is ignored, because apply returns early until bind has run.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities;

namespace GuiUtilities
{
    /// <summary>
    /// A text box for a numeric setting; the value typed is applied on Enter or when the box loses
    /// focus, kept within the setting's limits. Text that does not parse, and an unchanged value,
    /// are not written.
    /// </summary>
    public abstract class NumericSettingUserControl<T> : SettingUserControl where T : IComparable, IComparable<T>
    {
        private readonly TextBox m_valueBox;
        private NumericSetting<T> m_setting = null;

        protected NumericSettingUserControl() : this(new TextBox { MinWidth = 60 })
        {
        }

        private NumericSettingUserControl(TextBox valueBox) : base(valueBox)
        {
            m_valueBox = valueBox;
            // Enter and the following focus loss can both fire for one edit; the second finds the
            // value unchanged and writes nothing.
            m_valueBox.KeyDown += (sender, e) => { if (e.Key == Key.Enter) applyInput(); };
            m_valueBox.LostKeyboardFocus += (sender, e) => applyInput();
        }

        public void Initialise(NumericSetting<T> setting)
        {
            m_setting = setting;
            bind(setting);
        }

        protected abstract bool tryParse(string text, out T value);

        protected override void showValue()
        {
            m_valueBox.Text = m_setting.getVal().ToString();
            m_valueBox.ToolTip = String.Format("{0} .. {1}", m_setting.LowerLimit, m_setting.UpperLimit);
        }

        private void applyInput()
        {
            apply(() =>
            {
                T value;
                if (!tryParse(m_valueBox.Text, out value))
                {
                    return false;
                }
                value = Utility.checkLimits<T>(value, m_setting.LowerLimit, m_setting.UpperLimit);
                // A typed "05" against a stored 5 parses equal, so nothing is written and no
                // UserInputEvent is raised.
                if (value.CompareTo(m_setting.getVal()) == 0)
                {
                    return false;
                }
                m_setting.setVal(value);
                return true;
            });
        }
    }

    public class IntegerSettingUserControl : NumericSettingUserControl<int>
    {
        protected override bool tryParse(string text, out int value)
        {
            return int.TryParse(text, out value);
        }
    }

    public class DecimalSettingUserControl : NumericSettingUserControl<float>
    {
        protected override bool tryParse(string text, out float value)
        {
            // TryParse here follows the current culture, so the decimal separator is the user's
            // locale's.
            return float.TryParse(text, out value);
        }
    }
}
