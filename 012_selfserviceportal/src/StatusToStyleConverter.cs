/*
 * Chooses the application-resource Style for a catalog item's action button from the same status
 * and type values the text converter uses. InstallButton is the starting value and is returned
 * whenever the bindings are unset, the status is unrecognised, or an exception is caught and
 * logged.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace selfserviceportal
{
    public class StatusToStyleConverter : IMultiValueConverter
    {
        /// <summary>
        /// Only value[0] and value[1] are read; "20" and "21" have no case here, so those items
        /// keep the install style while the text converter gives them their own labels.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
  	        Style buttonStyle = (Style)Application.Current.Resources["InstallButton"];

            try
            {
                if(value[0] == System.Windows.DependencyProperty.UnsetValue || value[1] == System.Windows.DependencyProperty.UnsetValue){
                    return buttonStyle;
                }
                string state = (string)value[0];

                //For Application resource - Uninstall mode
                if (string.Equals((string)value[1], "2") && string.Equals(state, string.Empty))
                {
                    state = "2";
                }
                switch (state)
                {
                    case "1":
                        buttonStyle = (Style)Application.Current.Resources["InstallButton"];
                        break;

                    case "0":
                        buttonStyle = (Style)Application.Current.Resources["InstalledButton"];
                        break;

                    case "2":
                        buttonStyle = (Style)Application.Current.Resources["RequestButton"];
                        break;

                    case "3":
                        buttonStyle = (Style)Application.Current.Resources["RequestedButton"];
                        break;

                    case "4":
                        buttonStyle = (Style)Application.Current.Resources["InstallButton"];
                        break;

                    case "5":
                        buttonStyle = (Style)Application.Current.Resources["RejectedButton"];
                        break;

                    default:
                        buttonStyle = (Style)Application.Current.Resources["InstallButton"];
                        break;
                }         
            }
            catch (Exception ex)
            {
                dclogger.ErrorLog(string.Format("StatusToStyleConverter: Exception caught -> {0}", ex.Message));
            }

            return buttonStyle;
            
        }

        /// <summary>
        /// Throws because the conversion is one-way.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }






        
    }
}
