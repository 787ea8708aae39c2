/*
 * Turns a package's kind number into the tooltip text for its icon, for use in a one-way WPF
 * binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace selfserviceportal
{
    /// <summary>
    /// The tooltip of a package's kind icon: 1 computer, 2 user (as IntToImageConverter), else none.
    /// </summary>
    public class IntToToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast unboxes, so a null value or any boxed type other than int, such as long or
            // string, throws InvalidCastException.
            switch ((int)value)
            {
                case 1:
                    return global_data.comp_icon_tip;
                case 2:
                    return global_data.user_icon_tip;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
