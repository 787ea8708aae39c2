/*
 * Maps a catalog item's status and resource type, supplied by a multi-binding, to the label on its
 * action button, using the localized names held in global_data. Unresolved bindings get the
 * install label, and any exception during conversion is logged and yields an empty label.
 */
using System;
using System.Windows.Data;

namespace selfserviceportal
{
    public class StatusToButtontextConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects value[0] as the status string, value[1] as the type string and value[2] as an
        /// int; a wrong type or fewer than three values throws and is caught below, returning
        /// string.Empty.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string buttonText = string.Empty;

            try
            {
                if (value[0] == System.Windows.DependencyProperty.UnsetValue || value[1] == System.Windows.DependencyProperty.UnsetValue)
                {
                    return global_data.installbuttonName;
                }

                string state = (string)value[0];
                string type = (string)value[1];
                int osbitness = (int)value[2];
                //For Application resource - Uninstall mode
                if (string.Equals(type, "2") && string.Equals(state, string.Empty))
                {
                    state = "2";
                }

                switch (state)
                {
                    case "1":
                        buttonText = global_data.installbuttonName;
                        break;

                    case "0":
                        buttonText = global_data.installedbuttonName;
                        break;

                    case "2":
                        buttonText = global_data.raiserequestbuttonName;
                        break;

                    case "3":
                        buttonText = global_data.requestedbuttonName;
                        break;

                    case "4":
                        buttonText = global_data.installbuttonName;
                        break;

                    case "5":
                        buttonText = global_data.rejectedbuttonName;
                        break;

                    case "20":
                        buttonText = global_data.RequestingbuttonName;
                        break;

                    case "21":
                        buttonText = global_data.CancellingbuttonName;
                        break;

                    // Any other status, including null or "", lands here; osbitness 1 gives the
                    // update label, every other value the install label.
                    default:
                        if (osbitness == 1)
                        {
                            buttonText = global_data.updatebuttonName;
                        }
                        else
                        {
                            buttonText = global_data.installbuttonName;
                        }
                        break;

                }
                    
            }
            catch (Exception ex)
            {
                dclogger.ErrorLog(string.Format("StatusToButtontextConverter: Exception caught -> {0}", ex.Message));
            }

            return buttonText;
            
        }

        /// <summary>
        /// One-way only; a binding that pushes values back would hit this exception.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }






        
    }
}
