/*
 * Chooses the caption for a software item's action button from three bound values: an approval
 * status string, a require-approval string and an int update flag. Known status codes map to
 * global_data captions. An empty status under require-approval "2" is treated as "2". Unknown
 * statuses fall back to the update or install caption. Any exception is logged through dclogger,
 * and the caption then stays empty.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace selfserviceportal
{
    public class StatusToButtontextConverter : IMultiValueConverter
    {
        #region [public]
        #region [ConvertMethods]
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            string btntext = string.Empty;
            try
            {
                // WPF passes UnsetValue while a binding has not resolved, so the install caption
                // is returned instead of casting; value[2] is not checked here, and an unset third
                // value fails its int cast below and ends in the catch.
                if (value[0] == DependencyProperty.UnsetValue ||
                   value[1] == DependencyProperty.UnsetValue)
                {
                    return global_data.installbuttonName;
                }

                // A null value casts to a null string without error, while any non-string value
                // throws InvalidCastException.
                string approveval = (string)value[0];
                string requireApproval = (string)value[1];
                int updateval = (int)value[2];

                // Example: requireApproval "2" with status "" becomes "2" and shows the
                // raise-request caption; with requireApproval "1" the same empty status falls to
                // the default branch.
                if (string.Equals(requireApproval,"2") && 
                    string.Equals(approveval, string.Empty))
                {
                    approveval = "2";
                }

                switch (approveval)
                {
                    case "1":
                        {
                        
                            btntext = global_data.installbuttonName;
                            break;
                    
                        }
                    case "0":
                        {
                        
                            btntext = global_data.installedbuttonName;
                            break;
                    
                        }
                    case "2":
                        {
                        
                            btntext = global_data.raiserequestbuttonName;
                            break;

                        }
                    case "3":
                        {
                        
                            btntext = global_data.requestedbuttonName;
                            break;

                        }
                    // Status "4" shows the same install caption as "1".
                    case "4":
                        {
                        
                            btntext = global_data.installbuttonName;
                            break;

                        }
                    case "5":
                        {

                            btntext = global_data.rejectedbuttonName;
                            break;

                        }
                     case "20":
                        {

                            btntext = global_data.RequestingbuttonName;
                            break;

                        }
                     case "21":
                        {

                            btntext = global_data.CancellingbuttonName;
                            break;

                        }
                    // Null, empty and any unlisted status land here; the update caption appears
                    // only when updateval is exactly 1, and every other number gives install.
                    default:
                        {
                        
                            if (updateval == 1)
                            {

                                btntext = global_data.updatebuttonName;
                                break;

                            }
                            else
                            {

                                btntext = global_data.installbuttonName;
                                break;

                            }

                        }
                }
            }
            catch (Exception ex)
            {
                // After a failed cast btntext is still empty, so the button is left without text.
                dclogger.ErrorLog(String.Format("StatusToButtontextConverter: Exception caught -> {0}", ex.Message));
            }


            return btntext;
            
        }
        #endregion

        #region [ConvertBackMethods]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
