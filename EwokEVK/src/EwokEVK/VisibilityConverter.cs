using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace EwokEVK
{
    /// <summary>
    /// Shows an element while the bound bool is true and collapses it otherwise.
    /// </summary>
    public class VisibilityConverter : MarkupExtension, IValueConverter
    {
        // Set by InverseVisibilityConverter: shown while the bool is false.
        protected bool m_inverse = false;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((value is bool && (bool)value) != m_inverse) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is Visibility && (Visibility)value == Visibility.Visible) != m_inverse;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
