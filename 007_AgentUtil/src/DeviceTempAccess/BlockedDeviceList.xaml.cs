/*
 * Shows a dialog that lists blocked devices, filtered by device type, by status and by whether
 * only connected devices are wanted, and hands the user's pick back through static members of
 * RequestTab. Window_Loaded sets the localized text and fills both combo boxes. The combo-box and
 * checkbox handlers call LoadBlockedDevicesList, which reads the current selections and passes
 * them to LoadBlockedDevicesFromSelection to fetch and bind the rows. Select or a double-click
 * stores the chosen BasicDeviceInfo and sets RequestTab.isDeviceSelectedFromBlockedList to true,
 * while Cancel and Close set that flag to false. Every method catches and logs its own exceptions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Text.RegularExpressions;
using AgentUtil;

namespace DeviceTempAccess
{
    /// <summary>
    /// Interaction logic for BlockedDeviceList.xaml
    /// </summary>
    public partial class BlockedDeviceList : Window
    {
        /// <summary>
        /// Index of the device type to preselect, which Window_Loaded passes to
        /// LoadDeviceClassComboBox. It stays 0, the "- All Devices -" entry, unless the second
        /// constructor sets it.
        /// </summary>
        int SelectedIndex = 0;

        public BlockedDeviceList()
        {
            LoggerUtil.DebugLog("@@@ Inside BlockedDeviceList @@@");
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("BlockedDeviceList : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of BlockedDeviceList @@@");
        }

        /// <summary>
        /// Opens with the device type at selectedIndex in the list built by
        /// LoadDeviceClassComboBox, so 3 preselects "CD-ROM". The value is stored only after
        /// InitializeComponent succeeds, so if that throws the field keeps 0.
        /// </summary>
        public BlockedDeviceList(int selectedIndex)
        {
            LoggerUtil.DebugLog("@@@ Inside BlockedDeviceList @@@");
            try
            {
                InitializeComponent();
                SelectedIndex = selectedIndex;
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("BlockedDeviceList : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of BlockedDeviceList @@@");
        }

        /// <summary>
        /// Event triggered when cancel button is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            LoggerUtil.DebugLog("@@@ Inside BlockedDeviceList.Button_Cancel_Click @@@");
            try
            {
                // Clearing the static flag tells RequestTab that no device was picked, even if an
                // earlier use of this dialog had set it.
                RequestTab.isDeviceSelectedFromBlockedList = false;
                this.Close();
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BlockedDeviceList.Button_Cancel_Click : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of BlockedDeviceList.Button_Cancel_Click @@@");
        }

        /// <summary>
        /// Event triggered when close button is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            LoggerUtil.DebugLog("@@@ Inside BlockedDeviceList.Button_Close_Click @@@");
            try
            {
                // Has the same effect as Cancel: the flag is cleared before the window closes.
                RequestTab.isDeviceSelectedFromBlockedList = false;
                this.Close();
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BlockedDeviceList.Button_Close_Click : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of BlockedDeviceList.Button_Close_Click @@@");
        }

        /// <summary>
        /// Event triggered when select button is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Select_Click(object sender, RoutedEventArgs e)
        {
            LoggerUtil.DebugLog("@@@ Inside BlockedDeviceList.Button_Select_Click @@@");
            try
            {
                // The as cast gives null when no row is selected. The window then still closes,
                // and RequestTab's device and flag are left as they were.
                BasicDeviceInfo selectedItem = listView.SelectedItem as BasicDeviceInfo;
                if (selectedItem != null)
                {
                    RequestTab.BasicDeviceInfo = selectedItem;
                    RequestTab.isDeviceSelectedFromBlockedList = true;
                }
                this.Close();
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BlockedDeviceList.Button_Select_Click : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of BlockedDeviceList.Button_Select_Click @@@");
        }

        /// <summary>
        /// Event triggered when device status is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_deviceStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoggerUtil.DebugLog("@@@ Inside ComboBox_deviceStatus_SelectionChanged @@@");
            try
            {
                // Reloads the rows using the new status together with the current device type and
                // checkbox state.
                LoadBlockedDevicesList();
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ComboBox_deviceStatus_SelectionChanged : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of ComboBox_deviceStatus_SelectionChanged @@@");
        }

        /// <summary>
        /// Event triggered when device type is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_deviceTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoggerUtil.DebugLog("@@@ Inside ComboBox_deviceTypes_SelectionChanged @@@");
            try
            {
                // Reloads the rows for the newly chosen device type with the current status and
                // checkbox state.
                LoadBlockedDevicesList();
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ComboBox_deviceTypes_SelectionChanged : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of ComboBox_deviceTypes_SelectionChanged @@@");
        }

        /// <summary>
        /// Event triggered when left button is pressed on grid header
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LoggerUtil.DebugLog("@@@ Inside BlockedDeviceList.Grid_Header_MouseLeftButtonDown @@@");
            try
            {
                // DragMove lets the header move the window. It needs the left button to be held
                // down, and it throws otherwise; the catch logs that.
                this.DragMove();
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BlockedDeviceList.Grid_Header_MouseLeftButtonDown : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of BlockedDeviceList.Grid_Header_MouseLeftButtonDown @@@");
        }

        /// <summary>
        /// Initializes all the text in UI
        /// </summary>
        private void InitializeText()
        {
            LoggerUtil.DebugLog("@@@ Inside InitializeText @@@");
            try
            {
                // The resource files are loaded first so that the lookups below find their keys.
                I18Handler.LoadI18Files();

                // Header
                blockedDevice_header_text.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device_list.title"));
                // Regex.Unescape turns escape sequences stored as text in the resource values into
                // real characters, so a literal backslash-n becomes a newline. The Cancel button
                // shows the close text and the Select button shows the add text.
                button_Cancel.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.close"));
                button_Select.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.common.add"));

                // grid column names
                clm_deviceName.Header = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device_name"));
                clm_deviceType.Header = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device_type"));
                clm_productId.Header = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device.product_id"));
                clm_serialNo.Header = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device.serial_no"));
                clm_status.Header = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device_status"));
                clm_vendorId.Header = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device.vendor_id"));

                Info_image.ToolTip = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device_list.tooltip"));
                Label_deviceType.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device_type"));
                // Only the warning's text is set here; whether it is visible is decided on each
                // load in LoadBlockedDevicesFromSelection.
                Label_DeviceWarning.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.device_list.no_device"));
                checkBox_Active.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.show_connectedDevice"));
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("InitializeText : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of InitializeText @@@");
        }

        /// <summary>
        /// Event triggered when double click on list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            LoggerUtil.DebugLog("@@@ Inside BlockedDeviceList.ListView_MouseDoubleClick @@@");
            try
            {
                // Handles a double-click the same way as Select: a selected row is handed to
                // RequestTab, and the window closes either way.
                BasicDeviceInfo selectedItem = listView.SelectedItem as BasicDeviceInfo;
                if (selectedItem != null)
                {
                    RequestTab.BasicDeviceInfo = selectedItem;
                    RequestTab.isDeviceSelectedFromBlockedList = true;
                }
                this.Close();
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BlockedDeviceList.ListView_MouseDoubleClick : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of BlockedDeviceList.ListView_MouseDoubleClick @@@");
        }

        /// <summary>
        /// Loads the blocked devices which match the given selection params
        /// </summary>
        /// <param name="deviceTypeId">Device type Id</param>
        /// <param name="configFlags">configFlags / Device status</param>
        /// <param name="showConnectedDevicesAlone">Show only connected device</param>
        private void LoadBlockedDevicesFromSelection(int deviceTypeId, int configFlags, bool showConnectedDevicesAlone)
        {
            LoggerUtil.DebugLog("@@@ Inside LoadBlockedDevicesFromSelection @@@");
            try
            {
                // Fetches the rows for this filter. deviceTypeId is one of the device class values
                // (0 for all), and configFlags is -1, 0 or 1 from the status list.
                List<BasicDeviceInfo> listOfBlockedDevices = DeviceHelper.LoadBlockedDeviceInfo(deviceTypeId, configFlags, showConnectedDevicesAlone);
                listView.ItemsSource = listOfBlockedDevices;
                // Counting through OfType walks the bound list. Zero rows shows the warning and
                // leaves nothing selected; any rows hide it and select the first, so Select works
                // without a click. A null list makes OfType throw, and the catch logs it before
                // the sort is added.
                if (Enumerable.Count(listView.ItemsSource.OfType<Object>()) == 0)
                {
                    Label_DeviceWarning.Visibility = Visibility.Visible;
                }
                else
                {
                    Label_DeviceWarning.Visibility = Visibility.Hidden;
                    listView.SelectedIndex = 0;
                }
                // Sorts the view by each row's Status property in ascending order. Row 0 is
                // selected before this sort, so the highlighted device is the first one returned,
                // and it may sit lower once the rows are sorted.
                CollectionViewSource.GetDefaultView(listView.ItemsSource).SortDescriptions.Add(new System.ComponentModel.SortDescription("Status", System.ComponentModel.ListSortDirection.Ascending));
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("LoadBlockedDevicesFromSelection : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of LoadBlockedDevicesFromSelection @@@");
        }

        /// <summary>
        /// Loads the device info to the list based on current filter
        /// </summary>
        private void LoadBlockedDevicesList()
        {
            LoggerUtil.DebugLog("@@@ Inside LoadBlockedDevicesList @@@");
            try
            {
                // Both combo boxes hold ComboBoxPairsForDeviceClass items, and the as casts give
                // null while a box has no selection.
                ComboBoxPairsForDeviceClass selectedStatus = comboBox_deviceStstus.SelectedItem as ComboBoxPairsForDeviceClass;
                ComboBoxPairsForDeviceClass selectedDeviceType = comboBox_deviceTypes.SelectedItem as ComboBoxPairsForDeviceClass;
                // IsChecked is a nullable bool. If it is null, .Value throws, and the catch below
                // logs it without loading.
                bool Flag = checkBox_Active.IsChecked.Value;
                // Both selections are needed. During Window_Loaded the type box is filled before
                // the status box, so a reload raised by the type selection finds no status yet and
                // only logs. The status selection that follows then performs the load.
                if (selectedStatus != null && selectedDeviceType != null)
                {
                    int configflags = selectedStatus._Value, deviceTypeId = selectedDeviceType._Value;
                    LoadBlockedDevicesFromSelection(deviceTypeId, configflags, Flag);
                }
                else
                {
                    // Reached when either box has no selection, for instance when
                    // LoadDeviceClassComboBox is given its default of -1.
                    LoggerUtil.ErrorLog("LoadBlockedDevicesList : Exception Caught : Selection Invaild");
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("LoadBlockedDevicesList : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of LoadBlockedDevicesList @@@");
        }

        /// <summary>
        /// Loads the pre-defined devices as device type in the combo box
        /// </summary>
        /// <param name="defaultSelect">Default index</param>
        private void LoadDeviceClassComboBox(int defaultSelect = -1)
        {
            LoggerUtil.DebugLog("@@@ Inside LoadDeviceClassComboBox @@@");
            try
            {
                // Each _Value becomes the deviceTypeId sent to DeviceHelper.LoadBlockedDeviceInfo.
                // The all-devices entry is 0 and every other value is a distinct power of two,
                // going from 65536 straight to 524288. Entries appear in this order, so the
                // constructor's index counts from this list.
                List<ComboBoxPairsForDeviceClass> lstOfDeviceClasses = new List<ComboBoxPairsForDeviceClass>()
                {
                    new ComboBoxPairsForDeviceClass("- All Devices -", 0),
                    new ComboBoxPairsForDeviceClass("Mouse", 1),
                    new ComboBoxPairsForDeviceClass("Disk Drive (Removable Storage Devices)", 2 ),
                    new ComboBoxPairsForDeviceClass("CD-ROM",4 ),
                    new ComboBoxPairsForDeviceClass("Portable Devices (WPD)",8 ),
                    new ComboBoxPairsForDeviceClass("Floppy Disk",16 ),
                    new ComboBoxPairsForDeviceClass("Bluetooth",32 ),
                    new ComboBoxPairsForDeviceClass("Imaging Devices (Cameras)",64 ),
                    new ComboBoxPairsForDeviceClass("Printer",128 ),
                    new ComboBoxPairsForDeviceClass("Modem",256 ),
                    new ComboBoxPairsForDeviceClass("Apple Devices (WPD)",512 ),
                    new ComboBoxPairsForDeviceClass("Biometric",1024 ),
                    new ComboBoxPairsForDeviceClass("Infrared",2048 ),
                    new ComboBoxPairsForDeviceClass("SmartCard Reader",4096 ),
                    new ComboBoxPairsForDeviceClass("TapeDrive",8192 ),
                    new ComboBoxPairsForDeviceClass("Serial Ports (COM)",16384 ),
                    new ComboBoxPairsForDeviceClass("Parallel Ports (LPT)",32768 ),
                    new ComboBoxPairsForDeviceClass("Wireless Network Adapters ",65536 ),
                    new ComboBoxPairsForDeviceClass("Keyboard ",524288 )
                };

                // The box shows each _Key and exposes its _Value as SelectedValue, but
                // LoadBlockedDevicesList reads SelectedItem instead.
                comboBox_deviceTypes.DisplayMemberPath = "_Key";
                comboBox_deviceTypes.SelectedValuePath = "_Value";
                comboBox_deviceTypes.ItemsSource = lstOfDeviceClasses;
                // An index of -1 leaves no type selected, so no rows load until the user picks
                // one.
                comboBox_deviceTypes.SelectedIndex = defaultSelect;
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("LoadDeviceClassComboBox : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of LoadDeviceClassComboBox @@@");
        }

        /// <summary>
        /// Loads the pre-defined devices as device status in the combo box
        /// </summary>
        /// <param name="defaultSelect">Default index</param>
        private void LoadDeviceStatusComboBox(int defaultSelect = 0)
        {
            LoggerUtil.DebugLog("@@@ Inside LoadDeviceStatusComboBox @@@");
            try
            {
                // Status -1 matches all statuses; 0 and 1 are passed on as configFlags to choose
                // enabled or disabled devices.
                List<ComboBoxPairsForDeviceClass> lstOfDeviceStatus = new List<ComboBoxPairsForDeviceClass>()
                {
                    new ComboBoxPairsForDeviceClass("- All Status -", -1),
                    new ComboBoxPairsForDeviceClass("Enabled", 0 ),
                    new ComboBoxPairsForDeviceClass("Disabled", 1 )
                };

                comboBox_deviceStstus.DisplayMemberPath = "_Key";
                comboBox_deviceStstus.SelectedValuePath = "_Value";
                comboBox_deviceStstus.ItemsSource = lstOfDeviceStatus;
                // Window_Loaded passes 0, so "- All Status -" is selected by default.
                comboBox_deviceStstus.SelectedIndex = defaultSelect;
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("LoadDeviceStatusComboBox : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of LoadDeviceStatusComboBox @@@");
        }

        /// <summary>
        /// Event triggered when window is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoggerUtil.DebugLog("@@@ Inside BlockedDeviceList.Window_Loaded @@@");
            try
            {
                // Text is set first. The type box is filled before the status box, and rows load
                // only once both boxes have a selection.
                InitializeText();
                LoadDeviceClassComboBox(SelectedIndex);
                LoadDeviceStatusComboBox(0);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BlockedDeviceList.Window_Loaded : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of BlockedDeviceList.Window_Loaded @@@");
        }

        /// <summary>
        /// Event triggered when the checkbox is checked/unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_currentlyConnectedDevices(object sender, RoutedEventArgs e)
        {
            LoggerUtil.DebugLog("@@@ Inside CheckBox_currentlyConnectedDevices @@@");
            try
            {
                // Reloads the rows, passing the box's current state as the connected-only flag.
                LoadBlockedDevicesList();
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("CheckBox_currentlyConnectedDevices : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of CheckBox_currentlyConnectedDevices @@@");
        }
    }
}
