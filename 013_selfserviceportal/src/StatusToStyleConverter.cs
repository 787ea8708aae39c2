/*
 * Picks the application-level button Style for a software item from its approval status and
 * require-approval strings, using the same empty-status rule as the caption converter. The
 * InstallButton style is fetched first as the fallback. Unset bindings and unlisted statuses
 * return that fallback, and so does any cast failure, which is logged through dclogger.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace selfserviceportal
{
    public class StatusToStyleConverter : IMultiValueConverter
    {

        #region [ConvertMethods]
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // This lookup sits outside the try, so a failure here reaches the binding instead of
            // being logged.
            Style retval = (Style)Application.Current.Resources["InstallButton"];
            try
            {
                // Only the first two values are read; a third bound value, if present, is ignored.
                if (value[0] == DependencyProperty.UnsetValue ||
                    value[1] == DependencyProperty.UnsetValue)
                {
                    return retval;
                }

                string approveval = (string)value[0];
                string requireApproval = (string)value[1];

                // Example: requireApproval "2" with status "" becomes "2" and gets RequestButton;
                // a null status never matches string.Empty and falls to the default.
                if (string.Equals(requireApproval, "2") &&
                    string.Equals(approveval, string.Empty))
                {
                    approveval = "2";
                }

                switch (approveval)
                {
                    case "1":
                        {
                            retval = (Style)Application.Current.Resources["InstallButton"];
                            break;
                        }
                    case "0":
                        {

                            retval = (Style)Application.Current.Resources["InstalledButton"];
                            break;

                        }
                    case "2":
                        {

                            retval = (Style)Application.Current.Resources["RequestButton"];
                            break;

                        }
                    case "3":
                        {
                            retval = (Style)Application.Current.Resources["RequestedButton"];
                            break;

                        }
                     case "4":
                        {
                            retval = (Style)Application.Current.Resources["InstallButton"];
                            break;

                        }

                     case "5":
                        {
                            retval = (Style)Application.Current.Resources["RejectedButton"];
                            break;

                        }
                    // Statuses "20" and "21", which have their own captions in the caption
                    // converter, get the install style here.
                    default:
                        {

                            retval = (Style)Application.Current.Resources["InstallButton"];
                            break;

                        }
                }
            }
            catch (Exception ex)
            {
                // retval keeps its last assignment, which is the InstallButton fallback whenever a
                // cast throws.
                dclogger.ErrorLog(String.Format("StatusToStyleConverter: Exception caught -> {0}", ex.Message));
            }
            return retval;
        }
        #endregion

        #region [ConvertBackMethods]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
