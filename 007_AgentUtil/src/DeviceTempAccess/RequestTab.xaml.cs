/*
 * Builds and sends a temporary device access request. On its first load the page reads -dt (device
 * class id) and -did (device instance path) from the command line, preselects that device type and
 * loads that blocked device's details; later loads reset the type to All Devices. Static fields
 * keep that state and the chosen BasicDeviceInfo across instances, and
 * isDeviceSelectedFromBlockedList is read and cleared after the BlockedDeviceList dialog closes.
 * Sending checks the device and reason, builds the request JSON from the device info, type and
 * duration, posts it and shows the result or a combined error in label_remarks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using System.Management;
using AgentUtil;

namespace DeviceTempAccess
{
    public partial class RequestTab : UserControl
    {
        /// <summary>
        /// -1 means no -dt argument was given; any other value is matched against the device type
        /// values.
        /// </summary>
        private static int device_class_id = -1;
        /// <summary>
        /// Instance path from -did; empty means no device is preselected.
        /// </summary>
        private static string device_instance_path = "";
        /// <summary>
        /// Static, so the command line is applied only on the first load of any RequestTab; later
        /// loads skip it.
        /// </summary>
        private static bool isLoadedAlready = false;

        /// <summary>
        /// While true, the selection handler keeps the current device instead of clearing it;
        /// Button_Select_Click resets it to false after use.
        /// </summary>
        public static bool isDeviceSelectedFromBlockedList = false;
        /// <summary>
        /// Device the request is for; null means none is chosen, and sending is refused.
        /// </summary>
        public static BasicDeviceInfo BasicDeviceInfo { get; set; }

        /// <summary>
        /// Set while a send is handled, so a repeated click returns at once.
        /// </summary>
        private bool process_request_in_progress;

        #region class_methods
        public RequestTab()
        {

            InitializeComponent();
        }
        #endregion

        #region Application Initialization Method
        /// <summary>
        /// Each device type value is a single bit, and All Devices is 0. Items are shown by _Key
        /// and selected by _Value, so SelectedValue can pick a type by its id. defaultSelect is an
        /// index; the default -1 leaves nothing selected.
        /// </summary>
        private void LoadDeviceClassComboBox(int defaultSelect = -1)
        {
            try
            {
                List<ComboBoxPairsForDeviceClass> pair = new List<ComboBoxPairsForDeviceClass>
                {
                    new ComboBoxPairsForDeviceClass("- All Devices -", 0),
                    new ComboBoxPairsForDeviceClass("Mouse", 1),
                    new ComboBoxPairsForDeviceClass("Disk Drive (Removable Storage Devices)", 2),
                    new ComboBoxPairsForDeviceClass("CD-ROM", 4),
                    new ComboBoxPairsForDeviceClass("Portable Devices (WPD)", 8),
                    new ComboBoxPairsForDeviceClass("Floppy Disk", 16),
                    new ComboBoxPairsForDeviceClass("Bluetooth", 32),
                    new ComboBoxPairsForDeviceClass("Imaging Devices (Cameras)", 64),
                    new ComboBoxPairsForDeviceClass("Printer", 128),
                    new ComboBoxPairsForDeviceClass("Modem", 256),
                    new ComboBoxPairsForDeviceClass("Apple Devices (WPD)", 512),
                    new ComboBoxPairsForDeviceClass("Biometric", 1024),
                    new ComboBoxPairsForDeviceClass("Infrared", 2048),
                    new ComboBoxPairsForDeviceClass("SmartCard Reader", 4096),
                    new ComboBoxPairsForDeviceClass("TapeDrive", 8192),
                    new ComboBoxPairsForDeviceClass("Serial Ports (COM)", 16384),
                    new ComboBoxPairsForDeviceClass("Parallel Ports (LPT)", 32768),
                    new ComboBoxPairsForDeviceClass("Wireless Network Adapters ", 65536),
                    new ComboBoxPairsForDeviceClass("Keyboard ", 524288)
                };

                comboBox_deviceTypes.DisplayMemberPath = "_Key";
                comboBox_deviceTypes.SelectedValuePath = "_Value";
                comboBox_deviceTypes.ItemsSource = pair;

                comboBox_deviceTypes.SelectedIndex = defaultSelect;

            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog(String.Format("LoadDeviceClassComboBox : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace));
            }
        }
        /// <summary>
        /// Values are minutes, e.g. 3 Days is 3 * 24 * 60 = 4320; the chosen value becomes
        /// duration_time and sets the expiry.
        /// </summary>
        private void LoadDurationMinutesComboBox(int defaultSelect = -1)
        {
            try
            {
                List<ComboBoxPairsForDeviceClass> pair = new List<ComboBoxPairsForDeviceClass>
                {
                    new ComboBoxPairsForDeviceClass("1 Hour", 60),
                    new ComboBoxPairsForDeviceClass("3 Hours", 180),
                    new ComboBoxPairsForDeviceClass("8 Hours", 480),
                    new ComboBoxPairsForDeviceClass("1 Day", 24 * 60),
                    new ComboBoxPairsForDeviceClass("3 Days", 3 * 24 * 60),
                    new ComboBoxPairsForDeviceClass("5 Days", 5 * 24 * 60),
                    new ComboBoxPairsForDeviceClass("7 Days", 7 * 24 * 60),
                    new ComboBoxPairsForDeviceClass("10 Days", 10 * 24 * 60),
                    new ComboBoxPairsForDeviceClass("15 Days", 15 * 24 * 60),
                    new ComboBoxPairsForDeviceClass("30 Days", 30 * 24 * 60)
                };

                comboBox_durationMinutes.DisplayMemberPath = "_Key";
                comboBox_durationMinutes.SelectedValuePath = "_Value";
                comboBox_durationMinutes.ItemsSource = pair;

                comboBox_durationMinutes.SelectedIndex = defaultSelect;

            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog(String.Format("LoadDurationMinutesComboBox : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace));
            }
        }
        /// <summary>
        /// A manual type change drops the chosen device, while a change made after a blocked list
        /// pick keeps it because the flag is still set. A null selection makes s._Key throw, which
        /// is logged.
        /// </summary>
        private void ComboBox_deviceTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBoxPairsForDeviceClass s = (ComboBoxPairsForDeviceClass)comboBox_deviceTypes.SelectedItem;
                string key = s._Key;
                int value = s._Value;

                if (!isDeviceSelectedFromBlockedList)
                {
                    Label_selectedDevices.Content = "[None Selected]";
                    BasicDeviceInfo = null;
                }
            }
            catch (Exception exc)
            {
                LoggerUtil.ErrorLog(String.Format("ComboBox_deviceTypes_SelectionChanged : Exception Caught : {0}\n{1}", exc.Message, exc.StackTrace));
            }
        }
        /// <summary>
        /// Localized texts are filled on every load, command line arguments only on the first; the
        /// duration list is always reset.
        /// </summary>
        private void RequestTab_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitializeText();

                if (!isLoadedAlready)
                {
                    // GetCommandLineArgs puts the executable path at index 0, so arguments are
                    // read from index 1 and a length of 1 means none were passed.
                    string[] args = Environment.GetCommandLineArgs();
                    if (args.Length != 1)
                    {
                        if (args.Length > 1)
                        {
                            for (int i = 1; i < args.Length; i++)
                            {
                                if (String.Compare(args[i], "-s", true) == 0) // server mode flag, accepted without action
                                {
                                }
                                else if (String.Compare(args[i], "-dt", true) == 0) // Device Type
                                {
                                    // The pre-increment both checks for and consumes the value
                                    // after the flag, so a flag at the end is ignored. For -dt 4
                                    // the id becomes 4; a non-numeric value makes int.Parse throw
                                    // into the outer catch, skipping the rest of the setup.
                                    if ((++i) < args.Length)
                                    {
                                        device_class_id = int.Parse(args[i]);
                                    }
                                }
                                else if (String.Compare(args[i], "-did", true) == 0) // Device Instance path
                                {
                                    // Same pattern: the argument after -did is taken as the
                                    // instance path.
                                    if ((++i) < args.Length)
                                    {
                                        device_instance_path = args[i].ToString();
                                    }
                                }
                            }
                        }
                        else
                        {
                            LoggerUtil.ErrorLog("RequestTab_Loaded : No arguments...");
                        }
                    }

                    // Set before the lists are filled, so even if a step below throws, the
                    // arguments are not applied again.
                    isLoadedAlready = true;

                    if (device_class_id != -1)
                    {
                        if (device_class_id == 1)
                        {
                            // Mouse has id 1 and also sits at index 1, so it can be selected by
                            // index.
                            LoadDeviceClassComboBox(1);
                        }
                        else
                        {
                            // The class ids are powers of two, but the list skips 2^17 and 2^18, so
                            // the type is selected by its id rather than by its exponent.
                            LoadDeviceClassComboBox();
                            comboBox_deviceTypes.SelectedValue = device_class_id;
                        }
                    }
                    else
                    {
                        // Without -dt, index 0 selects All Devices.
                        LoadDeviceClassComboBox(0);
                    }

                    if (string.IsNullOrEmpty(device_instance_path))
                    {
                        Label_selectedDevices.Content = "[None Selected]";
                    }
                    else
                    {
                        // With -did, that device's details are loaded and its name shown as the
                        // selected device.
                        BasicDeviceInfo = DeviceHelper.LoadBlockedDeviceInfo(device_instance_path);
                        Label_selectedDevices.Content = RequestTab.BasicDeviceInfo.deviceName;
                    }
                }
                else
                {
                    // Later loads start from All Devices.
                    LoadDeviceClassComboBox(0);
                }

                // Index 0 is 1 Hour, 60 minutes.
                LoadDurationMinutesComboBox(0);
            }
            catch (Exception exc)
            {
                LoggerUtil.ErrorLog(String.Format("RequestTab_Loaded : Exception Caught : {0}\n{1}", exc.Message, exc.StackTrace));
            }
        }

        private static int GetIndexOfPower2(int n)
        {
            int returnValue = 0;
            try
            {
                while (n > 1)
                {
                    if (n % 2 != 0)
                    {
                        return 0;
                    }

                    returnValue++;
                    n = n / 2;
                }
            }
            catch (Exception exc)
            {
                LoggerUtil.ErrorLog(String.Format("getIndexOfPower2 : Exception Caught : {0}\n{1}", exc.Message, exc.StackTrace));
                returnValue = 0;
            }

            return returnValue;
        }

        /// <summary>
        /// Loads the localization files and sets button and label texts from them; on the first
        /// load the load handler then overwrites the selected devices label.
        /// </summary>
        private void InitializeText()
        {
            try
            {
                I18Handler.LoadI18Files();

                button_select_device.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.device.temporaryaccess.select_device"));
                button_send_request.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.request"));

                Label_deviceType.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device_type"));
                Label_durationMinutes.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.device.temporaryaccess.duration"));
                Label_Reason.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.reason"));
                Label_selectDeviceName.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device_name"));
                Label_selectedDevices.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.device.temporaryaccess.selected_devices"));
            }
            catch (Exception exc)
            {
                LoggerUtil.ErrorLog(String.Format("InitializeText : Exception caught : {0}\n{1}", exc.Message, exc.StackTrace));
            }
        }

        #endregion

        #region Buttons Events
        /// <summary>
        /// Opens the blocked device dialog with the current type index and waits for it to close.
        /// If the flag shows a device was picked, the type list moves to that device's type id and
        /// its name is shown. The flag is still true while SelectedValue changes, so the selection
        /// handler keeps the device; only after that is it reset.
        /// </summary>
        private void Button_Select_Click(object sender, RoutedEventArgs e)
        {

            try
            {

                BlockedDeviceList obj = new BlockedDeviceList(comboBox_deviceTypes.SelectedIndex);
                obj.ShowDialog();

                if (isDeviceSelectedFromBlockedList)
                {
                    comboBox_deviceTypes.SelectedValue = BasicDeviceInfo.deviceTypeId;
                    Label_selectedDevices.Content = BasicDeviceInfo.deviceName;
                    isDeviceSelectedFromBlockedList = false;
                }

            }
            catch (Exception exc)
            {
                LoggerUtil.ErrorLog(String.Format("Button_Select_Click : Exception Caught : {0}\n{1}", exc.Message, exc.StackTrace));
            }
        }
        private void Button_send_request_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A send already in progress makes the click return; the button also stays
                // disabled until the end of the handler.
                if (process_request_in_progress)
                {
                    return;
                }
                process_request_in_progress = true;
                button_send_request.IsEnabled = false;

                ComboBoxPairsForDeviceClass deviceType = (ComboBoxPairsForDeviceClass)comboBox_deviceTypes.SelectedItem;               
                ComboBoxPairsForDeviceClass duration = (ComboBoxPairsForDeviceClass)comboBox_durationMinutes.SelectedItem;

                // A TextRange over the whole document includes the final paragraph break, so an
                // empty box gives "\r\n", which isRemarkGiven treats as no reason.
                string remarks = new TextRange(richTextBox_reason.Document.ContentStart, richTextBox_reason.Document.ContentEnd).Text;

                int i_deviceType = deviceType._Value;
                int i_duration = duration._Value;
                String error = null;
                
                bool isRemarkGiven = false;
                bool doesRemarkMatchRegex = false;
                bool isRemarkLengthInLimit = false;
               
                isRemarkGiven = !String.IsNullOrEmpty(remarks) && String.Compare(remarks, "\r\n", true) != 0;

                // The reason must be one or more characters from the allowed set: word characters,
                // whitespace, listed punctuation and anything from U+0080 up. Lookaheads reject,
                // among others, two dots or colons in a row, http, https, ftp or ftps links, words
                // such as script or alert followed by a bracket, ? or backtick, and name=value
                // style text. An empty reason fails because + needs at least one character.
                Regex regexInput = new Regex(@"^(?!.*[.:]{2})(?!.*(%\w+%\w+){1})(?!.*([&#]\w{2,7}(;)*){1})(?!.*((alert)|(prompt)|(script)|(confirm)|(void))[()\?`])(?!.*([\[\]]{3}|([\[\]](\s)*[\[\]](\s)*[\[\]])))(?!.*((ht|f)tp(s)*:\/\/))(?!.*(['""`\s]+\w['""`\s]*=['""`\s]*\w['""`\s]*))[\w\s\+\?\!,;`~\(\)@'&""%.\-:^_*'|./\\=\$\[\]\{\}\u0080-\uFFFF]+$");

                // Trailing line breaks are removed before the pattern and length checks, so the
                // box's final paragraph break does not count.
                string trim_remarks = remarks.TrimEnd(new char[] { '\r', '\n' });
                doesRemarkMatchRegex = regexInput.IsMatch(trim_remarks);

                // Under 256 means at most 255 characters after trimming.
                isRemarkLengthInLimit = trim_remarks.Length < 256;
                label_remarks.Content = "";
                bool isRequestProcessed = false;
                // Sending needs, in order, a chosen device, a reason matching the pattern, within
                // the length limit and not empty; any failed check falls through to the error
                // message below.
                if (RequestTab.BasicDeviceInfo != null)
                {
                    if (doesRemarkMatchRegex)
                    {
                        if (isRemarkLengthInLimit)
                        {
                            if (isRemarkGiven)
                            {
                                string user = string.Empty;
                                string userDomain = string.Empty;
                                string computerNameSpace = string.Empty;
                                bool isDomain = false;
                                UserUtil.GetComputerNameSpace(ref computerNameSpace, ref isDomain);
                                UserUtil.GetUserDetails(out user, out userDomain);
                                // Outside a domain, the computer name space is sent as the user's
                                // domain.
                                if (!isDomain)
                                {
                                    userDomain = computerNameSpace;
                                }
                                // Device text fields and the reason pass through
                                // StringUtil.StringEncode, and ids are lower-cased. expiry_time is
                                // the current UTC time plus the chosen minutes, in milliseconds;
                                // for 1 Hour it is 60 minutes after now.
                                JObject json_data = (JObject)JToken.FromObject(new TemporaryAccessRequestData()
                                {
                                    device_instance_path = StringUtil.StringEncode(BasicDeviceInfo.deviceInstancePath),
                                    duration_time = i_duration,
                                    duration_type = 1,
                                    expiry_time = long.Parse(GlobalVariables.DateTimeToMillisecondsString(DateTime.UtcNow + TimeSpan.FromMinutes(i_duration))),// expiry time in milliseconds convert
                                    os_platform = 1,
                                    parent_device_instance_path = StringUtil.StringEncode(BasicDeviceInfo.parentDeviceInstancePath),
                                    product_id = BasicDeviceInfo.ProductId.ToLowerInvariant(),
                                    reason = StringUtil.StringEncode(trim_remarks),
                                    resource_id = GlobalVariables.agentResourceID,
                                    serial_number = StringUtil.StringEncode(BasicDeviceInfo.SerialNumber.ToLowerInvariant()),
                                    supported_device_id = deviceType._Value,
                                    vendor_id = BasicDeviceInfo.VendorId.ToLowerInvariant(),
                                    domain = userDomain,
                                    user = user
                                });

                                LoggerUtil.InfoLog(String.Format("[Button_send_request_Click] : Data to post : {0}", json_data.ToString()));

                                string current_time = GlobalVariables.CurrentTimeInString();
                                if (String.IsNullOrEmpty(current_time))
                                {
                                    current_time = "1";
                                }

                                try
                                {
                                    // True shows the success text in green and clears the reason
                                    // box; false shows the failure text in red. An exception here
                                    // is logged, and the request still counts as processed, so no
                                    // validation message follows.
                                    if (HttpWrapper.InternetSendDataAsUserEx("/temporaryagentaccess?actionToCall=4", json_data.ToString()))
                                    {
                                        LoggerUtil.InfoLog("[Button_send_request_Click] : Data sent successfully.");
                                        label_remarks.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#6ac259");
                                        label_remarks.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.device.temporaryaccess.server_request_success"));
                                        richTextBox_reason.Document.Blocks.Clear();                                        
                                    }
                                    else
                                    {
                                        LoggerUtil.ErrorLog("[Button_send_request_Click] : Unable to send data.");
                                        label_remarks.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ff4444");
                                        label_remarks.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.device.temporaryaccess.server_request_failure"));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LoggerUtil.ErrorLog(String.Format("[Button_send_request_Click] : Exception caught while sending ta data to server : {0}\n{1}", ex.Message, ex.StackTrace));
                                }
                                isRequestProcessed = true;
                            }
                        }
                    }
                }

                // Builds one message from every failed check. Missing parts are joined with ", "
                // and " & ", so no type, no device and no reason give "type, device details &
                // reason". error starts as null, and += on null gives the added text.
                if (!isRequestProcessed)
                {
                    bool hasError = false;
                    // Device type 0, All Devices, is reported as missing.
                    if (i_deviceType == 0)
                    {
                        error += Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device_type"));
                        hasError = true;
                    }

                    if (RequestTab.BasicDeviceInfo == null)
                    {
                        if (!String.IsNullOrEmpty(error))
                        {
                            error += ", ";
                        }
                        error += Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device_details"));
                        hasError = true;
                    }
                    if (!isRemarkGiven)
                    {
                        if (!String.IsNullOrEmpty(error))
                        {
                            error += " & ";
                        }
                        error += Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.reason"));
                        hasError = true;
                    }
                    // The pattern and length messages do not set hasError; after a missing-field
                    // list they start on a new line.
                    if (!doesRemarkMatchRegex)
                    {
                        if (hasError)
                        {
                            error += ".\n";
                        }
                        error += Regex.Unescape(I18Handler.GetI18NValue("smp.device.temporaryaccess.nonallowed_characters"));
                    }
                    if (!isRemarkLengthInLimit)
                    {
                        if (hasError)
                        {
                            error += ".\n";
                        }
                        error += Regex.Unescape(I18Handler.GetI18NValue("smp.device.temporaryaccess.length_not_met"));
                    }

                    // The missing details prefix is added only when a required field is missing.
                    if (hasError)
                    {
                        error = Regex.Unescape(I18Handler.GetI18NValue("smp.device.temporaryaccess.missing_details")) + error;
                    }

                    label_remarks.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ff4444");
                    label_remarks.Content = error;
                }

                // Sending is enabled again after either outcome.
                button_send_request.IsEnabled = true;
                process_request_in_progress = false;
            }
            catch (Exception exc)
            {
                LoggerUtil.ErrorLog(String.Format("[Button_send_request_Click] : Exception caught : {0}\n{1}", exc.Message, exc.StackTrace));
            }
        }
        #endregion
    }
}
