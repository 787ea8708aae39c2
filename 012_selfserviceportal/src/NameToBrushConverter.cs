using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace selfserviceportal
{
    /// <summary>
    /// The colour of a package's status text from its Status_int: "0" (the last operation
    /// succeeded) green, "1" (it failed) red, anything else black.
    /// </summary>
    public class NameToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as string)
            {
                case "0":
                    return Brushes.Green;
                case "1":
                    return Brushes.Red;
            }
            return Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
