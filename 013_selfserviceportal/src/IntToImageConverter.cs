/*
 * Maps an integer to a packed image resource for WPF binding: 1 yields the computer icon, 2 the
 * user icon, and any other value yields null, so the bound image stays empty.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;
using System.Windows;

namespace selfserviceportal
{
    public class IntToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource converterimg = null;
            // The cast throws InvalidCastException when the bound value is null or not a boxed
            // int.
            int intval = (int)value;
            switch (intval)
            {
                case 1:
                    // The relative pack URI resolves to the Images folder compiled into the
                    // selfserviceportal assembly.
                    Uri deviceUri = new Uri("/selfserviceportal;component/Images/computer.png", UriKind.Relative);
                    converterimg = new BitmapImage(deviceUri);
                    break;
                case 2:
                    Uri userUri = new Uri("/selfserviceportal;component/Images/user.png", UriKind.Relative);
                    converterimg = new BitmapImage(userUri);
                    break;
            }
            return converterimg;
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }


    }
}
