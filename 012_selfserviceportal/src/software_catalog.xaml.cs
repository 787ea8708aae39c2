using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using UIControls;



namespace selfserviceportal
{
    /// <summary>
    /// Interaction logic for software_catalog.xaml
    /// </summary>
    public partial class software_catalog : Window
    {
        /// <summary>
        /// Full list of catalog items built by LoadDatatoList from global_data.swCatalogtable and
        /// paged by pagenvobj. LoadDatatoList only appends, so every reload path clears this list
        /// first; otherwise rows would appear twice.
        /// </summary>
        List<global_data.swCatalog> swcataloglist = new List<global_data.swCatalog>();
        /// <summary>
        /// Items returned by the latest search or filter run. search_TextChanged clears and refills
        /// it before paging it with srhpagenvobj.
        /// </summary>
        List<global_data.swCatalog> swsearchcataloglist = new List<global_data.swCatalog>();
        /// <summary>
        /// Pager over swcataloglist. It is rebuilt after every reload because each reload replaces
        /// the list contents and the row count.
        /// </summary>
        private pagenavigation pagenvobj;
        /// <summary>
        /// Pager over swsearchcataloglist. It is rebuilt on each search so that its page values
        /// match the new result set.
        /// </summary>
        private pagenavigation srhpagenvobj;
        /// <summary>
        /// Scratch reference to the action-cell controls of the row being redrawn. SetProgress,
        /// ResetProgress and updateGridButtons reassign it before each use, so no value carries
        /// over between calls. The static fields are shared by every instance of the window.
        /// </summary>
        private static System.Windows.Controls.Button activeButton;
        private static System.Windows.Controls.ComboBox activeCombo;
        private static System.Windows.Controls.ProgressBar activeProgress;
        /// <summary>
        /// Localized label shown on a row's button while its package waits in
        /// global_data.installqueue. It is loaded in InitializeTableColumns and compared nowhere
        /// else, so it is display text only.
        /// </summary>
        private string queuebuttonName;
        /// <summary>
        /// Action button that opened the current request, resend or cancel dialog.
        /// RequestNotificationworker_DoWork changes its text and hit testing as the operation moves
        /// through started, success and failed.
        /// </summary>
        public System.Windows.Controls.Button Request_cancel_Button;
        public int install_mode = 3;
        /// <summary>
        /// Localized message texts, looked up once when the window is constructed. Changing the
        /// application language after construction does not change these values.
        /// </summary>
        private string install_wait_message = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.install_wait");
        private string Update_wait_message = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.update_wait");
        private string install_warn_message = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.install_warn");
        private string uninstall_warn_message = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.uninstall_warn");
        private string update_tool_tip = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.updatetip");
        private string lastupdatetime = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.lastupdatetime");
        /// <summary>
        /// Public static so that other classes can show the same localized errors and notes without
        /// holding a reference to this window.
        /// </summary>
        public static string cancel_error = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.cancel_error");
        public static string send_error = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.request_error");
        public static string request_note = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.request_note");
        public static string request_uninstall_note = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.request_uninstall_note");
        public static string resend_error = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.resend_error");
        public static string reject_note = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.reject_note");
        /// <summary>
        /// Pixels taken off a column's width to give its cells a narrower fixed width, so that long
        /// text is clipped inside the column. For example, the 170 px name column gets 155 px
        /// cells.
        /// </summary>
        private double column_spacing = 15;
        /// <summary>
        /// Holds the three item collections bound to the filter combo boxes. The same instance is
        /// kept for the window's lifetime so that refilling the collections on update updates the
        /// bound combos in place.
        /// </summary>
        private ComboBoxPairs cp = new ComboBoxPairs();
        //Set while the catalog is converted from JSON format to UID format
        public static int isUIDconversion = 0;

        /// <summary>
        /// Only builds the XAML-defined controls. Grid columns, workers and data are set up later
        /// by Window_Loaded, which takes no event arguments and so is called directly.
        /// </summary>
        public software_catalog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Argument values for InitializeFilterSearchDropDown: 0 binds and fills the combos for the
        /// first time, and 1 refills them while keeping the current selections.
        /// </summary>
        public const int action_initialize = 0;
        public const int action_update = 1;

        /**Status filter values**/
        public const string status_all = "10";
        /// <summary>
        /// These codes match the Status_int strings stored in the catalog table. "10" is the
        /// all-status filter value only. "20" and "21" are written to rows by
        /// RequestNotificationworker_DoWork while a request or a cancel is in flight, and
        /// updateGridButtons shows them as Requesting and Cancelling.
        /// </summary>
        public const string status_installed = "0";
        public const string status_install = "1";
        public const string status_raiserequest = "2";
        public const string status_request_pending = "3";
        public const string status_request_approved = "4";
        public const string status_request_rejected = "5";
        public const string status_install_failed = "6";
        /// <summary>
        /// Transient codes that never come from the catalog files; they exist only between a
        /// started notification and the matching success or failure.
        /// </summary>
        public const string status_requesting = "20";
        public const string status_cancelling = "21";

        /// <summary>
        /// Values carried by the apps filter items, in the same order as global_data.swAppsFilter.
        /// Index 0 shows all apps, 1 new apps, 2 pending updates and 3 uninstallable apps.
        /// </summary>
        public const string Apps_all = "0";
        public const string Apps_Latest = "1";
        public const string Updates_Pending = "2";
        public const string Apps_Uninstall = "3";

        /// <summary>
        /// Values carried by the days filter items, from all time through the last 30 days.
        /// search_TextChanged compares them against the selected item's Status_Value.
        /// </summary>
        public const string Days_all = "0";
        public const string Days_today = "1";
        public const string Last_3_days = "2";
        public const string Last_7_days = "3";
        public const string Last_15_days = "4";
        public const string Last_30_days = "5";

        /// <summary>
        /// Parallel to the labels in global_data.swstatusFilter and to the count array built in
        /// setitems. Slot 0 is all, then install, installed, failed, raise request, pending,
        /// approved and rejected. All three must keep the same order, or the labels, counts and
        /// filter codes will not match.
        /// </summary>
        public static string[] swstatusFilter_value = new string[] { "10", "1", "0", "6", "2", "3", "4", "5" };
        /// <summary>
        /// One value per apps filter label; setitems adds every entry.
        /// </summary>
        public static string[] swAppsFilter_value = new string[] { "0", "1", "2", "3" };
        /// <summary>
        /// One value per days filter label; setitems adds every entry.
        /// </summary>
        public static string[] swDaysFilter_value = new string[] { "0", "1", "2", "3", "4", "5" };

        /// <summary>
        /// String codes for the three kinds of approval operation: a new request, a resend after
        /// rejection, and a cancel.
        /// </summary>
        public static string REQUEST = "1";
        public static string RESEND_REQUEST = "2";
        public static string CANCEL_REQUEST = "3";
        /// <summary>
        /// Return codes read from Request_cancel_RtnValue. The tens digit is the phase (2 started,
        /// 3 success, 4 failed) and the units digit is the operation (1 request, 2 resend, 3
        /// cancel), so 42 means a resend failed.
        /// </summary>
        public static int REQUEST_STARTED = 21;
        public static int RESEND_REQUEST_STARTED = 22;
        public static int CANCEL_REQUEST_STARTED = 23;

        /// <summary>
        /// Any of the three success codes makes RequestNotificationworker_DoWork reload the whole
        /// catalog and clear Request_cancel_active.
        /// </summary>
        public static int REQUEST_SUCCESS = 31;
        public static int RESEND_REQUEST_SUCCESS = 32;
        public static int CANCEL_REQUEST_SUCCESS = 33;

        /// <summary>
        /// A failure code returns the row to its state before the operation: request to "2", cancel
        /// to "3", resend to "5".
        /// </summary>
        public static int REQUEST_FAILED = 41;
        public static int RESEND_REQUEST_FAILED = 42;
        public static int CANCEL_REQUEST_FAILED = 43;

        //State of the last request / cancel / resend operation
        public static bool Request_cancel_active = false;
        /// <summary>
        /// Read by RequestNotificationworker_DoWork each time global_data.Request_cancel_notify is
        /// signaled. A value that matches none of the codes above leaves the catalog unchanged.
        /// </summary>
        public static int Request_cancel_RtnValue = 0;
        /// <summary>
        /// Catalog key of the row whose approval dialog was opened last. The worker matches rows
        /// against it with a LIKE filter that has no wildcards, so it selects the rows with exactly
        /// this key.
        /// </summary>
        public static string Request_cancel_PackID_ConfigType = string.Empty;

        //Display text and value pair used by the filter search combo boxes
        public class ComboBoxPair
        {
            /// <summary>
            /// Installation_Status is the text shown in the combo (DisplayMemberPath). Status_Value
            /// is the filter code read back from the selected item (SelectedValuePath).
            /// </summary>
            public string Installation_Status { get; set; }
            public string Status_Value { get; set; }
            /// <summary>
            /// The first argument becomes the display text and the second the filter code, for
            /// example a padded "Installed" label paired with "0".
            /// </summary>
            public ComboBoxPair(string _key, String _value)
            {
                this.Installation_Status = _key;
                this.Status_Value = _value;
            }
        }

        /// <summary>
        /// Holds one observable collection per filter combo: status, apps and days. Because the
        /// collections are observable, clearing and refilling them updates the bound combo boxes
        /// without setting ItemsSource again.
        /// </summary>
        public class ComboBoxPairs
        {
            /// <summary>
            /// The fields are readonly, so the bound collection instances never change; only their
            /// contents do.
            /// </summary>
            readonly ObservableCollection<ComboBoxPair> _combobox_pairs = new ObservableCollection<ComboBoxPair>();
            public ObservableCollection<ComboBoxPair> ComboBox_Pairs { get { return _combobox_pairs; } }
            readonly ObservableCollection<ComboBoxPair> _combobox_pairs2 = new ObservableCollection<ComboBoxPair>();
            public ObservableCollection<ComboBoxPair> ComboBox_Pairs2 { get { return _combobox_pairs2; } }
            readonly ObservableCollection<ComboBoxPair> _combobox_pairs3 = new ObservableCollection<ComboBoxPair>();
            public ObservableCollection<ComboBoxPair> ComboBox_Pairs3 { get { return _combobox_pairs3; } }

            /// <summary>
            /// Appends one display item per filter label, built from the counters that
            /// LoadDatatoList has just computed. It never clears the collections itself, so a
            /// caller that refills them must Clear them first, as the update path of
            /// InitializeFilterSearchDropDown does.
            /// </summary>
            public void setitems()
            {
                // Counts in the same slot order as swstatusFilter_value: all, install, installed,
                // failed, request, pending, approved, rejected.
                int[] status_filter_count = new int[8] { global_data.Status_filter_count.status_all, 
                    global_data.Status_filter_count.status_Install, global_data.Status_filter_count.status_Installed, 
                    global_data.Status_filter_count.status_Failed,
                    global_data.Status_filter_count.status_Request, global_data.Status_filter_count.status_Request_pending,
                    global_data.Status_filter_count.status_Request_approved, global_data.Status_filter_count.status_Request_rejected};
                int[] Apps_filter_count = new int[4] { global_data.Apps_filter_count.Apps_all, 
                    global_data.Apps_filter_count.Apps_Latest, global_data.Apps_filter_count.Updates_Pending, global_data.Apps_filter_count.Apps_Uninstall};
                int[] Days_filter_count = new int[6] { global_data.Days_filter_count.Days_all, 
                    global_data.Days_filter_count.Today, global_data.Days_filter_count.Last_3_days, global_data.Days_filter_count.Last_7_days, global_data.Days_filter_count.Last_15_days, global_data.Days_filter_count.Last_30_days};
                // Each loop runs over the label array's length, so the matching count and value
                // arrays need at least that many entries: 8, 4 and 6 here.
                int length = global_data.swstatusFilter.Length;
                int length2 = global_data.swAppsFilter.Length;
                int length3 = global_data.swDaysFilter.Length;
                // Slots 0 to 3 (all, install, installed, failed) are always listed. The
                // request-related slots 4 to 7 are listed only when their count is above zero. For
                // example, with no pending requests the pending entry is left out, while an
                // installed count of 0 is still shown.
                for (int i = 0; i < length; i++)
                {
                    //if filter search value is found only in any of the rows, then add that filter search value to the array else skip that value
                    if (!(status_filter_count[i] <= 0 && i > 3))
                    {
                        // The label is padded to 25 characters and followed by two tabs and the
                        // count, so the counts line up in the drop-down. For example, an installed
                        // count of 12 gives the padded "Installed" label, then "\t\t12 ".
                        string str = " " + global_data.swstatusFilter[i].PadRight(25) + "\t\t" + status_filter_count[i].ToString() + " ";
                        ComboBox_Pairs.Add(new ComboBoxPair(str, swstatusFilter_value[i]));
                    }
                }
                // Apps and days entries are added whatever their count is, so those combos always
                // have 4 and 6 items.
                for (int i = 0; i < length2; i++)
                {
                    string str = " " + global_data.swAppsFilter[i].PadRight(25) + "\t\t" + Apps_filter_count[i].ToString() + " ";
                    ComboBox_Pairs2.Add(new ComboBoxPair(str, swAppsFilter_value[i]));
                }
                // The days labels are matched by index to Days_filter_count's all, today, 3, 7, 15
                // and 30 day counters.
                for (int i = 0; i < length3; i++)
                {
                    string str = " " + global_data.swDaysFilter[i].PadRight(25) + "\t\t" + Days_filter_count[i].ToString() + " ";
                    ComboBox_Pairs3.Add(new ComboBoxPair(str, swDaysFilter_value[i]));
                }
            }

        }

        private static List<global_data.swApproval> swcataloglist1 = new List<global_data.swApproval>();
        /**
        * This method performs the conversion from JSON format to UID format 
        */
        public void convertUID()
        {
            /** 
             * Delete JSON value from "SOFTWARE\\ZenvaTix\\DesktopCentral\\DCAgent" for system level when new windows client connects to old server
            */
            string keyName = string.Empty;
            // keyName is the machine-level metadataVersions key and keyName2 the user-level one.
            // The JSON metadata value is removed from both so that the catalog is fetched again in
            // the new format.
            string keyName2 = string.Empty;

            // On 64-bit Windows the machine value is opened by its explicit Wow6432Node path under
            // HKLM.
            if (Environment.Is64BitOperatingSystem)
            {
                keyName = @"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent\metadataVersions";
            }
            else
            {
                keyName = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent\metadataVersions";
            }

            // The key is opened for writing because DeleteValue needs write access. A missing key
            // returns null and the delete is skipped.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName, true))
            {
                // The value is deleted only if it exists, because DeleteValue with the
                // single-argument form throws when the value is missing.
                if (key != null && key.GetValue("SSPComputerMetaData") != null)
                {
                    key.DeleteValue("SSPComputerMetaData");
                }
            }
            /** 
             * Delete JSON value from "SOFTWARE\ZenvaTix\DesktopCentral\DCAgent" for user level when new windows client connects to old server
            */
            keyName2 = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent\metadataVersions";
            // The user-level value is reached through the processutils Win32 wrappers under
            // global_data.gv_UserHive instead of Registry.CurrentUser. RegOpenKeyEx returns 0 on
            // success, as Win32 registry calls do.
            UIntPtr hkeyRu = UIntPtr.Zero;
            UIntPtr subKeyPtr = UIntPtr.Zero;
            processutils.RegOpenCurrentUser(processutils.KEY_ALL_ACCESS, out hkeyRu);
            if (processutils.RegOpenKeyEx(global_data.gv_UserHive, keyName2, 0, processutils.KEY_ALL_ACCESS, out subKeyPtr) == 0)
            {
                processutils.RegDeleteValue(subKeyPtr, "SSPUserMetaData");
            }

            // Set before the worker starts and cleared by UIDExectionworker_DoWork once the
            // refreshed catalog arrives, so it marks that a conversion is in progress.
            isUIDconversion = 1;
            // code to conduct Software catlog update worker thread
            var backgroundWorker = new BackgroundWorker();
            // A newly created BackgroundWorker is not busy, so RunWorkerAsync runs on this path
            // and the else branch only logs.
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(UIDExectionworker_DoWork);
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
            else
            {
                Console.WriteLine("Exception");
            }
        }

        /// <summary>
        /// The grid columns must exist before any data is paged into the grid. The worker loops
        /// start next, then one of three data paths runs: first download, UID conversion, or a
        /// direct load from files. The pager, sort and both drop-downs are set up last.
        /// </summary>
        public void Window_Loaded()
        {
            // Gives bindings and converters in the window the application's language for
            // culture-dependent formatting.
            this.Language = global_data.applicationLang;
            dclogger.InfoLog("Software Catalog : Initializing Table columns...");
            // Column 7 (action) and column 9 (hidden key) are found by index later, so the column
            // order set here is relied on throughout the class.
            InitializeTableColumns();
            dclogger.InfoLog("Software Catalog : Table columns initialzed");
            // Starts the four worker loops, so they are already waiting on their events before any
            // catalog update is requested below.
            UIlistener();
            update_button.ToolTip = update_tool_tip;

            // When neither the computer nor the user catalog file exists, nothing can be loaded
            // yet. The update button is hidden and a background download is requested, and the
            // grid stays empty until TableupdateWorker_DoWork reloads it.
            if (!File.Exists(global_data.SystemfilePath) && !File.Exists(global_data.UserfilePath))
            {
                update_button.Visibility = Visibility.Hidden;
                // Called both before and after the worker starts. Each call reads the registry
                // timestamp again, so the label shows "--" until a LastCatalogAccess value exists.
                UpdateLastCatalogAccessTime();

                // code to conduct Software catlog update worker thread
                var backgroundWorker = new BackgroundWorker();
                // Cancellation is enabled on the worker, but no code here calls CancelAsync on it.
                backgroundWorker.WorkerSupportsCancellation = true;
                backgroundWorker.DoWork += new DoWorkEventHandler(FirstExection_DoWork);
                if (!backgroundWorker.IsBusy)
                {
                    backgroundWorker.RunWorkerAsync();
                }
                else
                {
                    Console.WriteLine("Exception");
                }
                // FirstExection_DoWork blocks on Updatecatalognotify on the worker thread, so this
                // method returns without waiting for the download.
                dclogger.InfoLog("Software Catalog : FirstExectionworker Thread started..");
                UpdateLastCatalogAccessTime();
            }
            else
            {
                // Files exist, so the user-level SSPUIDconversion value decides whether the stored
                // data must be converted to UID format first.
                String keyName = string.Empty;
                // Becomes true on every path that calls convertUID, and then the direct file load
                // below is skipped.
                bool UIDconversionVal = false;
                //the user level key tells whether the catalog has already been converted to UID format
                keyName = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent";
                // Handles for the processutils registry wrappers: hkeyRu receives the current-user
                // root and subKeyPtr the opened agent key.
                UIntPtr hkeyRu = System.UIntPtr.Zero;
                UIntPtr subKeyPtr = UIntPtr.Zero;
                string retSubKey = string.Empty;
                IntPtr infosize = IntPtr.Zero;
                Microsoft.Win32.RegistryValueKind regType = Microsoft.Win32.RegistryValueKind.Unknown;
                processutils.RegOpenCurrentUser(processutils.KEY_ALL_ACCESS, out hkeyRu);
                // The key is opened under global_data.gv_UserHive, and a nonzero return (key
                // missing or no access) skips the check entirely, which leads to a direct load.
                if (processutils.RegOpenKeyEx(global_data.gv_UserHive, keyName, 0, processutils.KEY_ALL_ACCESS, out subKeyPtr) == 0)
                {
                    int nSize = 0;
                    // Called first with a null buffer so that nSize receives the size of the
                    // value's data. A size of 0 means the value is absent, and that case converts.
                    processutils.RegQueryValueEx(subKeyPtr, "SSPUIDconversion", 0, ref regType, IntPtr.Zero, ref nSize);
                    if (nSize != 0)
                    {
                        // The buffer is allocated with the size reported by the first call. A
                        // failed second read also triggers conversion.
                        infosize = Marshal.AllocHGlobal(nSize);
                        if (processutils.RegQueryValueEx(subKeyPtr, "SSPUIDconversion", 0, ref regType, infosize, ref nSize) != 0)
                        {
                            convertUID();
                            UIDconversionVal = true;
                        }
                        else if (Marshal.ReadInt32(infosize) != 1)
                        {
                            // Reached when the first four bytes, read as a DWORD, are not 1. Only
                            // a stored 1 marks the data as already converted.
                            convertUID();
                            UIDconversionVal = true;
                        }
                    }
                    else
                    {
                        // No SSPUIDconversion value exists, so the data is treated as not yet
                        // converted.
                        convertUID();
                        UIDconversionVal = true;
                    }
                }
                // Data is read synchronously only when no conversion was started. After a
                // conversion, the table update worker reloads once the server sends the new
                // catalog.
                if (!UIDconversionVal)
                {
                    dclogger.InfoLog("Software Catalog : initialazing Table data..");
                    loadSWcatalogdata();
                    LoadDatatoList();
                    dclogger.InfoLog("Software Catalog : Table data Loaded");
                    UpdateLastCatalogAccessTime();
                }
            }
            // The pager is never given a count of 0. An empty catalog passes 1 instead.
            int listcount = swcataloglist.Count;

            if (swcataloglist.Count == 0)
            {
                listcount = 1;
            }

            // The pager receives the grid by ref and fills its items. firstpage then shows the
            // first page of swcataloglist.
            pagenvobj = new pagenavigation(swcataloglist, ref softwarecatalogGrid, new global_data.swCatalog(), listcount);
            pagenvobj.firstpage();
            // Uses the defaults: column 0 (AppName) ascending.
            SortDataGrid(softwarecatalogGrid);


            dclogger.InfoLog("Software Catalog : Initializing Search Dropdown...");
            InitializeSearchDropDown();
            dclogger.InfoLog("Software Catalog : Search Dropdown initialzed");
            dclogger.InfoLog("Software Catalog : Initializing FilterSearch Dropdown...");
            // Runs after LoadDatatoList so that setitems reads this load's counters. On the
            // first-download path the counters still hold whatever global_data had before.
            InitializeFilterSearchDropDown(0);
            dclogger.InfoLog("Software Catalog : FilterSearch Dropdown initialzed");
        }

        /** 
        * This method initializes the table colums 
        */
        private void InitializeTableColumns()
        {

            //applied approval functionality
            queuebuttonName = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.Queued");
            /*
	         * App Name Column
	         */
            //icon shown before the software name
            FrameworkElementFactory Org_Image_factory = new FrameworkElementFactory(typeof(Image));
            // The icon cell binds PackType through IntToImageConverter to choose the image, and
            // uses IntToToolTipConverter for the matching tooltip.
            Binding bindingPackType = new Binding("PackType");
            bindingPackType.Converter = new IntToImageConverter();
            Org_Image_factory.SetBinding(Image.SourceProperty, bindingPackType);
            Org_Image_factory.SetBinding(ToolTipProperty, new Binding("PackType") { Converter = new IntToToolTipConverter() });
            // A fixed 13 px width keeps the icon column narrow, whatever the image's natural size.
            Org_Image_factory.SetValue(WidthProperty, 13.0);
            //gap between name and icon
            FrameworkElementFactory textFactoryGap = new FrameworkElementFactory(typeof(TextBlock));
            textFactoryGap.SetValue(TextBlock.TextProperty, " ");
            FrameworkElementFactory textFactoryGap2 = new FrameworkElementFactory(typeof(TextBlock));
            textFactoryGap2.SetValue(TextBlock.TextProperty, " ");

            // The application name text block sits after a space, the icon and another space in a
            // horizontal StackPanel.
            FrameworkElementFactory textFactory = new FrameworkElementFactory(typeof(TextBlock));
            textFactory.SetValue(System.Windows.Controls.TextBlock.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
            textFactory.SetValue(System.Windows.Controls.TextBlock.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
            textFactory.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("AppName"));
            textFactory.SetValue(System.Windows.Controls.TextBlock.TextAlignmentProperty, System.Windows.TextAlignment.Left);
            textFactory.SetValue(ToolTipProperty, new Binding("AppName"));

            // Children are laid out left to right in the order they are appended: gap, icon, gap,
            // name.
            FrameworkElementFactory stackpanel1 = new FrameworkElementFactory(typeof(StackPanel));
            stackpanel1.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            stackpanel1.SetValue(StackPanel.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            stackpanel1.SetValue(StackPanel.VerticalAlignmentProperty, VerticalAlignment.Center);
            stackpanel1.AppendChild(textFactoryGap);
            stackpanel1.AppendChild(Org_Image_factory);
            stackpanel1.AppendChild(textFactoryGap2);
            stackpanel1.AppendChild(textFactory);


            // The name column is a template column, so it can show the icon next to the text.
            DataGridTemplateColumn AppName_Column = new DataGridTemplateColumn();
            AppName_Column.Header = global_data.swCatalogColumnHeader[0];
            AppName_Column.Width = new DataGridLength(170, DataGridLengthUnitType.Pixel);
            // The cell width is the column width minus column_spacing: 170 - 15 gives 155 px,
            // which leaves room for clipping.
            Style cellStyle1 = new Style(typeof(DataGridCell));
            cellStyle1.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            cellStyle1.Setters.Add(new Setter(VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center));
            //for ellipse column header name
            cellStyle1.Setters.Add(new Setter(WidthProperty, AppName_Column.Width.Value - column_spacing));
            cellStyle1.Setters.Add(new Setter(FocusableProperty, false));
            AppName_Column.CellStyle = cellStyle1;
            AppName_Column.CellTemplate = new DataTemplate { VisualTree = stackpanel1 };
            // When the user resizes the column, ColumnWidthPropertyChanged_template replaces the
            // cell style so that the fixed cell width follows the new column width.
            DependencyPropertyDescriptor.FromProperty(DataGridTemplateColumn.WidthProperty, typeof(DataGridTemplateColumn)).AddValueChanged(
            AppName_Column, ColumnWidthPropertyChanged_template);
            // A template column has no binding to sort by, so SortMemberPath must be set.
            // SortDataGrid uses it when sorting by column 0.
            AppName_Column.SortMemberPath = "AppName";
            //column width can be changed by the user
            AppName_Column.CanUserResize = true;

            // Each column gets its own header style that centres the header content.
            Style cellh = new Style(typeof(DataGridColumnHeader));
            cellh.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            AppName_Column.HeaderStyle = cellh;
            softwarecatalogGrid.Columns.Add(AppName_Column);
            /*
             * Package Version column
             */
            DataGridTextColumn PackageVersion_column = new DataGridTextColumn();
            // Header index 7 is used here even though this is the second column. Column positions
            // and header indexes differ throughout this method.
            PackageVersion_column.Header = global_data.swCatalogColumnHeader[7];
            PackageVersion_column.Width = new DataGridLength(80, DataGridLengthUnitType.Pixel);
            PackageVersion_column.Binding = new Binding("PackVersion");
            PackageVersion_column.CanUserResize = true;
            // Same cell layout as the name column: centred, 80 - 15 = 65 px wide and not
            // focusable.
            Style cellStyle9 = new Style(typeof(DataGridCell));
            cellStyle9.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            cellStyle9.Setters.Add(new Setter(VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center));
            cellStyle9.Setters.Add(new Setter(WidthProperty, PackageVersion_column.Width.Value - column_spacing));
            cellStyle9.Setters.Add(new Setter(FocusableProperty, false));
            PackageVersion_column.CellStyle = cellStyle9;
            PackageVersion_column.CellStyle = cellStyle9;
            // Text columns use ColumnWidthPropertyChanged, which handles DataGridTextColumn
            // senders.
            DependencyPropertyDescriptor.FromProperty(DataGridTextColumn.WidthProperty, typeof(DataGridTextColumn)).AddValueChanged(PackageVersion_column, ColumnWidthPropertyChanged);

            //tool tip shows the full text of the cell
            Style s9 = new Style(typeof(TextBlock));
            // The tooltip is bound to the full version string, so text clipped by the narrow cell
            // can still be read.
            s9.Setters.Add(new Setter(ToolTipService.ToolTipProperty, new Binding("PackVersion")));
            PackageVersion_column.ElementStyle = s9;
            Style csh9 = new Style(typeof(DataGridColumnHeader));
            csh9.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            PackageVersion_column.HeaderStyle = csh9;
            softwarecatalogGrid.Columns.Add(PackageVersion_column);

            /*
             * App Description Column
             */
            DataGridTextColumn AppDesc_Column = new DataGridTextColumn();
            // Description column, bound to AppDesc, 230 px wide, with its cells set to 215 px.
            AppDesc_Column.Header = global_data.swCatalogColumnHeader[1];
            AppDesc_Column.Width = new DataGridLength(230, DataGridLengthUnitType.Pixel);

            // The value is shown as plain text, and the full text is repeated in the tooltip
            // below.
            AppDesc_Column.Binding = new Binding("AppDesc");
            AppDesc_Column.CanUserResize = true;
            Style cellStyle2 = new Style(typeof(DataGridCell));
            cellStyle2.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            cellStyle2.Setters.Add(new Setter(VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center));
            cellStyle2.Setters.Add(new Setter(WidthProperty, AppDesc_Column.Width.Value - column_spacing));
            cellStyle2.Setters.Add(new Setter(FocusableProperty, false));
            AppDesc_Column.CellStyle = cellStyle2;
            DependencyPropertyDescriptor.FromProperty(DataGridTextColumn.WidthProperty, typeof(DataGridTextColumn)).AddValueChanged(AppDesc_Column, ColumnWidthPropertyChanged);
            Style s1 = new Style(typeof(TextBlock));
            s1.Setters.Add(new Setter(ToolTipService.ToolTipProperty, new Binding("AppDesc")));
            AppDesc_Column.ElementStyle = s1;
            Style csh1 = new Style(typeof(DataGridColumnHeader));
            csh1.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            AppDesc_Column.HeaderStyle = csh1;
            softwarecatalogGrid.Columns.Add(AppDesc_Column);

            /*
             * Vendor Column
             */
            DataGridTextColumn Vendor_Column = new DataGridTextColumn();
            // Vendor column, bound to AppVendor, 120 px wide.
            Vendor_Column.Header = global_data.swCatalogColumnHeader[2];
            Vendor_Column.Width = new DataGridLength(120, DataGridLengthUnitType.Pixel);
            Vendor_Column.Binding = new Binding("AppVendor");
            Vendor_Column.CanUserResize = true;
            Style cellStyle3 = new Style(typeof(DataGridCell));
            cellStyle3.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            cellStyle3.Setters.Add(new Setter(VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center));
            cellStyle3.Setters.Add(new Setter(WidthProperty, Vendor_Column.Width.Value - column_spacing));
            cellStyle3.Setters.Add(new Setter(FocusableProperty, false));
            AppDesc_Column.CellStyle = cellStyle2;
            Vendor_Column.CellStyle = cellStyle3;
            DependencyPropertyDescriptor.FromProperty(DataGridTextColumn.WidthProperty, typeof(DataGridTextColumn)).AddValueChanged(Vendor_Column, ColumnWidthPropertyChanged);
            Style s2 = new Style(typeof(TextBlock));
            s2.Setters.Add(new Setter(ToolTipService.ToolTipProperty, new Binding("AppVendor")));
            Vendor_Column.ElementStyle = s2;
            Style csh2 = new Style(typeof(DataGridColumnHeader));
            csh2.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            Vendor_Column.HeaderStyle = csh2;
            softwarecatalogGrid.Columns.Add(Vendor_Column);


            /*
             * Installed at Column
             */
            DataGridTextColumn InstAt_Column = new DataGridTextColumn();
            // The Installed at column has no width-change handler, so its cells keep their
            // original style when it is resized.
            InstAt_Column.Header = global_data.swCatalogColumnHeader[3];
            InstAt_Column.Width = new DataGridLength(130, DataGridLengthUnitType.Pixel);
            InstAt_Column.Binding = new Binding("InstAt");
            InstAt_Column.CanUserResize = true;
            Style cellStyle4 = new Style(typeof(DataGridCell));
            cellStyle4.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            cellStyle4.Setters.Add(new Setter(VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center));
            cellStyle4.Setters.Add(new Setter(FocusableProperty, false));
            InstAt_Column.CellStyle = cellStyle4;
            Style csh3 = new Style(typeof(DataGridColumnHeader));
            csh3.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            InstAt_Column.HeaderStyle = csh3;
            softwarecatalogGrid.Columns.Add(InstAt_Column);

            /*
             * Status Column
             */
            DataGridTextColumn Status_Column = new DataGridTextColumn();
            // The status column shows the Status text, while the colour comes from the numeric
            // Status_int.
            Status_Column.Header = global_data.swCatalogColumnHeader[4];
            Status_Column.Width = new DataGridLength(120, DataGridLengthUnitType.Pixel);
            Status_Column.Binding = new Binding("Status");
            Style cellStyle5 = new Style(typeof(DataGridCell));
            // NameToBrushConverter turns the Status_int code into the foreground brush for the
            // cell text.
            cellStyle5.Setters.Add(new Setter(TextBlock.ForegroundProperty,
                          new Binding("Status_int")
                          {
                              Converter = new NameToBrushConverter()
                          }));
            cellStyle5.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            cellStyle5.Setters.Add(new Setter(VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center));
            cellStyle5.Setters.Add(new Setter(FocusableProperty, false));
            Status_Column.CellStyle = cellStyle5;
            Status_Column.CanUserResize = true;
            Style csh4 = new Style(typeof(DataGridColumnHeader));
            csh4.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            Status_Column.HeaderStyle = csh4;
            softwarecatalogGrid.Columns.Add(Status_Column);


            /*
             * Package Long time column
             */
            DataGridTextColumn PackageLongTime = new DataGridTextColumn();
            // The publish column shows the formatted Published_At text. The raw short date in
            // PackageLongTime is used only for the day filters and counts.
            PackageLongTime.Header = global_data.swCatalogColumnHeader[8];
            PackageLongTime.Width = new DataGridLength(130, DataGridLengthUnitType.Pixel);
            // Published_At holds a display string such as "Mon D,YYYY HH:MMAM" built by
            // Longtimetodatestring, so sorting this column compares text, not dates.
            PackageLongTime.Binding = new Binding("Published_At");
            PackageLongTime.CanUserResize = true;
            Style cellStyle8 = new Style(typeof(DataGridCell));
            cellStyle8.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            cellStyle8.Setters.Add(new Setter(VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center));
            cellStyle8.Setters.Add(new Setter(FocusableProperty, false));
            PackageLongTime.CellStyle = cellStyle4;
            Style csh8 = new Style(typeof(DataGridColumnHeader));
            csh8.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            PackageLongTime.HeaderStyle = csh3;
            softwarecatalogGrid.Columns.Add(PackageLongTime);
            /*
             * Button column
             */
            FrameworkElementFactory buttonTextFactory = new FrameworkElementFactory(typeof(Button));
            //MultiBind with the converter
            MultiBinding muliButtonBind = new MultiBinding();
            // The button text comes from StatusToButtontextConverter, using the row's Status_int,
            // Approval_req and ButtonCode. Code elsewhere also sets Content directly, which
            // replaces this binding on that button.
            muliButtonBind.Converter = new StatusToButtontextConverter();
            muliButtonBind.Bindings.Add(new Binding("Status_int"));
            muliButtonBind.Bindings.Add(new Binding("Approval_req"));
            muliButtonBind.Bindings.Add(new Binding("ButtonCode"));
            muliButtonBind.NotifyOnSourceUpdated = true;
            // The MultiBinding is stored as the factory value, so each generated button binds to
            // its own row.
            buttonTextFactory.SetValue(System.Windows.Controls.Button.ContentProperty, muliButtonBind);
            buttonTextFactory.SetValue(NameProperty, "install");

            // The style is chosen from Status_int and Approval_req. updateGridButtons and
            // install_Click also assign styles directly for queued and request states.
            MultiBinding muliStyleBind = new MultiBinding();
            muliStyleBind.Converter = new StatusToStyleConverter();
            muliStyleBind.Bindings.Add(new Binding("Status_int"));
            muliStyleBind.Bindings.Add(new Binding("Approval_req"));
            muliStyleBind.NotifyOnSourceUpdated = true;

            // Every row has a hidden Modify combo box. ResetProgress and updateGridButtons show it
            // instead of the button for installed packages.
            FrameworkElementFactory comboFactory = new FrameworkElementFactory(typeof(ComboBox));
            comboFactory.SetValue(NameProperty, "modifycombo");
            comboFactory.SetValue(System.Windows.FrameworkElement.WidthProperty, 90.0);
            comboFactory.SetValue(System.Windows.FrameworkElement.HeightProperty, 22.0);
            comboFactory.SetValue(System.Windows.Controls.Control.BorderBrushProperty,
           new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 192, 192, 192)));
            comboFactory.SetValue(System.Windows.Controls.Control.BackgroundProperty,
               new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 240, 240, 240)));
            comboFactory.SetValue(System.Windows.Controls.Control.FontFamilyProperty,
               new System.Windows.Media.FontFamily("Segoe UI"));
            comboFactory.SetValue(System.Windows.Controls.TextBlock.FontSizeProperty, 13.0);
            comboFactory.SetValue(System.Windows.Controls.TextBlock.FontWeightProperty, System.Windows.FontWeights.Normal);
            // Hidden until a row's state calls for the combo, so the button is what shows by
            // default.
            comboFactory.SetValue(System.Windows.Controls.TextBlock.VisibilityProperty, System.Windows.Visibility.Hidden);
            comboFactory.SetValue(System.Windows.Controls.Control.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center);
            comboFactory.SetValue(System.Windows.Controls.Control.VerticalContentAlignmentProperty, System.Windows.VerticalAlignment.Center);
            // Registered with handledEventsToo set to true, so the handler runs even if the
            // selection event was marked handled earlier.
            comboFactory.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(combo_SelectionChanged), true);
            // The button's Style is driven by the StatusToStyleConverter MultiBinding set up
            // above.
            buttonTextFactory.SetValue(FrameworkElement.StyleProperty, muliStyleBind);
            // Also registered for handled events, so clicks always reach install_Click.
            buttonTextFactory.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(install_Click), true);

            //progress bar shown while a package is being processed
            FrameworkElementFactory progressfactory = new FrameworkElementFactory(typeof(ProgressBar));
            // The progress bar is named so it can be found in the cell. SetProgress makes it
            // indeterminate while a package is processed, and ResetProgress stops it.
            progressfactory.SetValue(NameProperty, "progress");
            progressfactory.SetValue(FrameworkElement.WidthProperty, 90.0);
            progressfactory.SetValue(FrameworkElement.HeightProperty, 22.0);
            progressfactory.SetValue(Control.BorderBrushProperty,
           new SolidColorBrush(Color.FromArgb(255, 192, 192, 192)));
            progressfactory.SetValue(Control.BackgroundProperty,
               new SolidColorBrush(Color.FromArgb(255, 240, 240, 240)));
            // The status text is fixed at creation and is not bound, so every row uses the same
            // installing label.
            string installing_message = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.installing");
            FrameworkElementFactory statusfactory = new FrameworkElementFactory(typeof(TextBlock));
            statusfactory.SetValue(NameProperty, "installstatus");
            statusfactory.SetValue(TextBlock.TextProperty, installing_message);
            statusfactory.SetValue(TextBlock.FontFamilyProperty,
               new FontFamily("Segoe UI"));
            statusfactory.SetValue(TextBlock.FontSizeProperty, 13.0);
            statusfactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
            statusfactory.SetValue(FrameworkElement.WidthProperty, 80.0);
            statusfactory.SetValue(FrameworkElement.HeightProperty, 20.0);
            statusfactory.SetValue(UIElement.FocusableProperty, false);

            // A single-cell Grid stacks all four children in the same place, later children on
            // top: progress bar, status text, button, combo. Which one the user sees depends only
            // on the Visibility values the code sets.
            FrameworkElementFactory buttonsPanelFactory = new FrameworkElementFactory(typeof(Grid));
            buttonsPanelFactory.SetValue(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
            buttonsPanelFactory.SetValue(NameProperty, "InstallGrid");
            buttonsPanelFactory.SetValue(FocusableProperty, false);
            // The append order sets the stacking order. The button and combo are on top, so hiding
            // them shows the progress bar underneath.
            buttonsPanelFactory.AppendChild(progressfactory);
            buttonsPanelFactory.AppendChild(statusfactory);
            buttonsPanelFactory.AppendChild(buttonTextFactory);
            buttonsPanelFactory.AppendChild(comboFactory);

            // This must remain column index 7. SetProgress, ResetProgress, combo_SelectionChanged
            // and updateGridButtons all call GetCell with 7 to reach these controls.
            DataGridTemplateColumn cmdinstall_Column = new DataGridTemplateColumn();
            cmdinstall_Column.Header = global_data.swCatalogColumnHeader[5];
            cmdinstall_Column.Width = new DataGridLength(110, DataGridLengthUnitType.Pixel);
            // The action column cannot be resized, which keeps the 90 px controls inside a 110 px
            // cell.
            cmdinstall_Column.CanUserResize = false;
            cmdinstall_Column.CellTemplate = new DataTemplate { VisualTree = buttonsPanelFactory };
            Style cih7 = new Style(typeof(DataGridColumnHeader));
            cih7.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            cmdinstall_Column.HeaderStyle = cih7;
            // A transparent border and no focus visual keep the action cell from showing selection
            // chrome around the controls.
            Style tij7 = new Style(typeof(DataGridCell));
            tij7.Setters.Add(new Setter(FocusableProperty, false));
            BrushConverter brushConvert = new BrushConverter();
            tij7.Setters.Add(new Setter(System.Windows.Controls.Control.BorderBrushProperty, brushConvert.ConvertFromString("#00000000")));
            tij7.Setters.Add(new Setter(System.Windows.FrameworkElement.FocusVisualStyleProperty, null));
            cmdinstall_Column.CellStyle = tij7;
            softwarecatalogGrid.Columns.Add(cmdinstall_Column);

            /*
             * Remarks Column
             */
            DataGridTextColumn Remarks_Column = new DataGridTextColumn();
            // Remarks column, left aligned and 269 px wide, with the full text in its tooltip.
            Remarks_Column.Header = global_data.swCatalogColumnHeader[6];
            Remarks_Column.Width = new DataGridLength(269, DataGridLengthUnitType.Pixel);
            Remarks_Column.Binding = new Binding("Remarks");
            Style cellStyle6 = new Style(typeof(DataGridCell));
            // Unlike the other text columns, remarks cells align to the left and have no fixed
            // width.
            cellStyle6.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Left));
            cellStyle6.Setters.Add(new Setter(VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center));
            cellStyle6.Setters.Add(new Setter(FocusableProperty, false));
            Remarks_Column.CellStyle = cellStyle6;
            Remarks_Column.CanUserResize = true;

            Style s6 = new Style(typeof(TextBlock));
            s6.Setters.Add(new Setter(ToolTipService.ToolTipProperty, new Binding("Remarks")));
            Remarks_Column.ElementStyle = s6;
            Style csh6 = new Style(typeof(DataGridColumnHeader));
            csh6.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center));
            Remarks_Column.HeaderStyle = csh6;
            softwarecatalogGrid.Columns.Add(Remarks_Column);

            /*
             * Unique ID column
             */
            DataGridTextColumn PackID_ConfigType_Column = new DataGridTextColumn();
            // Hidden key column bound to PackID_ConfigType. It lets the grid and
            // DataGridExtensions.GetRowBasedOnValue identify a row by its catalog key.
            PackID_ConfigType_Column.Header = global_data.swCatalogColumnHeader[9];
            // A star width makes the column take the remaining space, although it is collapsed
            // below.
            PackID_ConfigType_Column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            PackID_ConfigType_Column.Binding = new Binding("PackID_ConfigType");
            softwarecatalogGrid.Columns.Add(PackID_ConfigType_Column);

            // Index 9 is the key column only while exactly nine columns are added before it.
            // Inserting a column earlier would hide the wrong one.
            softwarecatalogGrid.Columns[9].Visibility = Visibility.Collapsed; //hide Unique ID
            // The whole grid is read-only. The only input is through the action buttons and combo
            // boxes.
            softwarecatalogGrid.IsReadOnly = true;
            int count = global_data.swCatalogtable.Rows.Count;

        }

        /** 
        * This method adds column width alone for package version column for tool tip when content is too large 
        */
        private void ColumnWidthPropertyChanged(object sender, EventArgs e)
        {
            // The sender is the column whose width changed. A new cell style replaces the old one,
            // because a Style cannot be changed after it has been applied.
            DataGridTextColumn dg = (DataGridTextColumn)sender;
            Style cellStyle8 = new Style(typeof(DataGridCell));
            // Runs only when the column is wider than 15 px, so the new cell width stays positive.
            // For example, dragging a column to 200 px gives 185 px cells, now aligned left.
            if (dg.Width.Value > column_spacing)
            {
                cellStyle8.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Left));
                cellStyle8.Setters.Add(new Setter(VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center));
                cellStyle8.Setters.Add(new Setter(WidthProperty, dg.Width.Value - column_spacing));
                dg.CellStyle = cellStyle8;
            }
        }

        /** 
        * This method adds column width alone for app name column for tool tip when content is too large 
        */
        private void ColumnWidthPropertyChanged_template(object sender, EventArgs e)
        {
            // Same as ColumnWidthPropertyChanged, but casts the sender to DataGridTemplateColumn
            // for the name column.
            DataGridTemplateColumn dg = (DataGridTemplateColumn)sender;
            Style cellStyle8 = new Style(typeof(DataGridCell));
            if (dg.Width.Value > column_spacing)
            {
                cellStyle8.Setters.Add(new Setter(HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Left));
                cellStyle8.Setters.Add(new Setter(VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center));
                cellStyle8.Setters.Add(new Setter(WidthProperty, dg.Width.Value - column_spacing));
                dg.CellStyle = cellStyle8;
            }
        }

        /** 
        * This method initializes search combo box with all the columns
        */
        private void InitializeSearchDropDown()
        {
            // sectionsList holds the labels shown in the search drop-down and keyList the column
            // names searched. SearchTextBox pairs them by position.
            List<string> sectionsList = new List<string>();
            List<string> keyList = new List<string>();

            //all columns except action and unique ID
            foreach (String searchCol in global_data.swCatalogColumnHeader)
            {
                // Leaves out the localized action header and the literal "CollectionID_PackID"
                // header, since neither has searchable text.
                if ((searchCol != I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.action"))
                    && (searchCol != "CollectionID_PackID"))
                {
                    sectionsList.Add(searchCol);
                }
            }

            // The searched column of each section above, in the same order.
            keyList.AddRange(new string[] { "AppName", "AppDesc", "AppVendor", "InstAt", "Status_int", "Remarks", "packVersion", "Published_At" });
            // With the action header (index 5) and the key header dropped, headers 0–4 and 6–8
            // line up with these eight keys in order.
            search.SectionsList = sectionsList;
            search.KeyList = keyList;
            search.DefaultIndex = 0;
            search.SectionsStyle = SearchTextBox.SectionsStyles.DropDown;
            // Every search or filter change ends up in search_TextChanged through this event.
            search.OnSearch += new RoutedEventHandler(search_TextChanged);
        }

        /** 
        * This method fills the status, apps and days filter combo boxes. On update the last selected filter values are retained
        */
        public void InitializeFilterSearchDropDown(int action)
        {
            // The current selections are captured first, because clearing the item collections on
            // update resets them.
            int status_index = status_filter.SelectedIndex;
            int apps_index = Apps_filter.SelectedIndex;
            int days_index = Days_filter.SelectedIndex;
            // First-time path: binds the display and value paths, fills the items, and picks the
            // default selections.
            if (action == action_initialize)
            {
                // Must run before ItemsSource is set, so the combos start with items to select.
                cp.setitems();
                // Every filter item shows Installation_Status and returns Status_Value, as set by
                // ComboBoxPair.
                status_filter.DisplayMemberPath = "Installation_Status";
                status_filter.SelectedValuePath = "Status_Value";
                status_filter.ItemsSource = cp.ComboBox_Pairs;
                Apps_filter.DisplayMemberPath = "Installation_Status";
                Apps_filter.SelectedValuePath = "Status_Value";
                Apps_filter.ItemsSource = cp.ComboBox_Pairs2;
                Days_filter.DisplayMemberPath = "Installation_Status";
                Days_filter.SelectedValuePath = "Status_Value";
                Days_filter.ItemsSource = cp.ComboBox_Pairs3;
                // Status starts at "all" and apps at "all" unless a balloon click chose a
                // different apps filter.
                status_filter.SelectedIndex = 0;
                Apps_filter.SelectedIndex = 0;
                string keyName;
                // Same Wow6432Node rule as convertUID for the machine-level agent key.
                if (Environment.Is64BitOperatingSystem)
                {
                    keyName = @"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent\SSP";
                }
                else
                {
                    keyName = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent\SSP";
                }
                //window opened from the balloon notification shows the apps filter that was clicked
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName, true))
                {
                    // The key is opened for writing because the balloon value is cleared after
                    // use. A missing key leaves the apps filter at index 0.
                    if (key != null)
                    {
                        // ClickedBalloon holds the apps filter index that the window should open
                        // with.
                        object clickedBalloon = key.GetValue("ClickedBalloon");
                        if (clickedBalloon != null)
                        {
                            // The stored value is used directly as the index: for example, 2
                            // selects pending updates in the order of swAppsFilter_value.
                            Apps_filter.SelectedIndex = Convert.ToInt32(clickedBalloon.ToString());
                            // Reset to 0 so that the next time the window opens without a balloon
                            // click it shows all apps.
                            key.SetValue("ClickedBalloon", 0);
                            key.Close();
                        }
                    }
                }
                // The days filter always starts at "all".
                Days_filter.SelectedIndex = 0;
            }
            // Update path: refill the same collections with fresh counts and put back the
            // selections captured at the start.
            if (action == action_update)
            {
                // All three collections are cleared, because setitems only appends.
                cp.ComboBox_Pairs.Clear();
                cp.ComboBox_Pairs2.Clear();
                cp.ComboBox_Pairs3.Clear();
                cp.setitems();
                // The old indexes are restored. A status item that disappears when its count drops
                // to zero shifts the status entries after it.
                status_filter.SelectedIndex = status_index;
                Apps_filter.SelectedIndex = apps_index;
                Days_filter.SelectedIndex = days_index;
            }
        }

        /** 
        * This method triggers the catalog update when no catalog file is present and waits till it is completed
        */
        private void FirstExection_DoWork(object Sender, DoWorkEventArgs e)
        {
            // Worker for the first run, when no catalog file exists. It asks for a catalog
            // download and waits for it on a pool thread, so the UI thread is never blocked.
            dclogger.InfoLog("FirstExection_DoWork : installworker thread started..");
            dclogger.InfoLog("FirstExection_DoWork : Catalog JSON not found.. Update list triggered");
            // mainthreadnotify and updatenotify are the same pair of events that update_Click sets
            // to start a catalog update.
            global_data.mainthreadnotify.Set();
            global_data.updatenotify.Set();
            dclogger.InfoLog("FirstExection_DoWork :  Waiting for Updatecatalognotify..");
            // Blocks until the update finishes. TableupdateWorker_DoWork waits on the same event
            // and does the actual reload.
            global_data.Updatecatalognotify.WaitOne();
            dclogger.InfoLog("FirstExection_DoWork :  Updatecatalognotify Received ..");
            // Controls belong to the UI thread, so the update button is shown through
            // Dispatcher.Invoke.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            () =>
            {
                update_button.Visibility = Visibility.Visible;
            }));
            // The event is reset so that the next wait blocks again. Exceptions from Reset are
            // only logged.
            try
            {
                global_data.Updatecatalognotify.Reset();
            }
            catch (System.InvalidOperationException ex)
            {
                dclogger.InfoLog(ex.Message);
            }
            catch (Exception ex1)
            {
                dclogger.InfoLog(ex1.Message);
            }
        }

        /** 
        * This method triggers the catalog update after the conversion to UID format and waits till it is completed
        */
        private void UIDExectionworker_DoWork(object Sender, DoWorkEventArgs e)
        {
            // Same as FirstExection_DoWork, but started after convertUID has deleted the old
            // metadata values.
            dclogger.InfoLog("UIDExectionworker_DoWork : installworker thread started..");
            dclogger.InfoLog("UIDExectionworker_DoWork : Catalog JSON not found.. Update list triggered");
            // Signals the same update request as update_Click.
            global_data.mainthreadnotify.Set();
            global_data.updatenotify.Set();
            dclogger.InfoLog("UIDExectionworker_DoWork :  Waiting for Updatecatalognotify..");
            // The worker stays here until the refreshed catalog has been received.
            global_data.Updatecatalognotify.WaitOne();
            dclogger.InfoLog("UIDExectionworker_DoWork :  Updatecatalognotify Received ..");
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            () =>
            {
                update_button.Visibility = Visibility.Visible;
            }));
            // Reset so that the next wait blocks; failures are logged and ignored.
            try
            {
                global_data.Updatecatalognotify.Reset();
            }
            catch (System.InvalidOperationException ex)
            {
                dclogger.InfoLog(ex.Message);
            }
            catch (Exception ex1)
            {
                dclogger.InfoLog(ex1.Message);
            }
            // Cleared only after the update has arrived, so isUIDconversion stays 1 for the whole
            // conversion.
            isUIDconversion = 0;
        }

        /// <summary>
        /// This method moves the progress bar for a software item. It depends on the parameter received from callback
        /// @param PackID_ConfigType Unique ID for the software
        /// </summary>
        private void SetProgress(string PackID_ConfigType)
        {
            // Puts one row into the working state: button and combo hidden, progress bar running,
            // update button disabled. It is called on the UI thread by SetWorker_DoWork and
            // updateGridButtons.
            dclogger.InfoLog("SetProgress : setting progress for unique ID  : " + PackID_ConfigType);
            // Finds the grid row whose PackID_ConfigType matches. The result is null when the row
            // is not on the current page or its container has not been generated, and that case is
            // only logged.
            DataGridRow gridrow = DataGridExtensions.GetRowBasedOnValue(this.softwarecatalogGrid, new global_data.swCatalog(), "PackID_ConfigType", PackID_ConfigType);
            // Both the row container and its item are needed, since the cell controls come from
            // one and the pack mode from the other.
            if (gridrow != null && gridrow.Item != null)
            {
                int pack_mode_local = 0;
                global_data.swCatalog t = (global_data.swCatalog)gridrow.Item;

                // Takes the key and the pack mode from the bound item, so the combo options match
                // the row that was found.
                PackID_ConfigType = t.PackID_ConfigType;
                pack_mode_local = t.packMode;
                // Cell 7 is the action column built in InitializeTableColumns.
                DataGridCell button = DataGridExtensions.GetCell(softwarecatalogGrid, gridrow, 7);
                if (button != null)
                {
                    // The button is hidden rather than removed, so ResetProgress can show it again
                    // in the same cell.
                    activeButton = DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                    activeButton.Visibility = System.Windows.Visibility.Hidden;
                    activeCombo = DataGridExtensions.GetVisualChild<System.Windows.Controls.ComboBox>(button);
                    // The combo is refilled and reset to its first entry (Modify) while hidden, so
                    // it shows a neutral choice when it reappears.
                    activeCombo.ItemsSource = GetComboSource(pack_mode_local);
                    activeCombo.SelectedIndex = 0;
                    activeCombo.Visibility = System.Windows.Visibility.Hidden;
                    activeProgress = DataGridExtensions.GetVisualChild<System.Windows.Controls.ProgressBar>(button);
                    // An indeterminate bar is used because no percentage is reported for an
                    // install.
                    activeProgress.IsIndeterminate = true;

                    // The update button is disabled with an explanatory tooltip so that a catalog
                    // refresh cannot start during an install. ResetProgress re-enables it.
                    update_button.ToolTip = Update_wait_message;
                    Style InactiveUpdateButtonStyle = (Style)System.Windows.Application.Current.Resources["UpdateButton_inactive"];
                    update_button.Style = InactiveUpdateButtonStyle;
                    update_button.IsEnabled = false;
                }
            }
            else
            {
                dclogger.InfoLog("SetProgress : retrieved row is null ");
            }
        }

        /** 
        * This method triggers if combo box that has been created for each row is changed 
        */
        private void combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handles a choice in a row's Modify combo box. The options Installed (reinstall) and
            // Uninstall ask for confirmation, set iOperation on the catalog row, and queue the
            // package. Modify itself does nothing.
            try
            {
                // The items are the plain strings from GetComboSource. A null selection, such as
                // when ItemsSource is replaced, ends in the catch block, which only logs.
                string Selected_Str = ((ComboBox)sender).SelectedItem as string;
                // Stays true unless the user answers No, so a Yes, or a row with no matching data
                // rows, leads to queuing.
                bool combo_prohibit_install = true;
                //act only when installed or uninstall option is selected
                if (Selected_Str.ToLower().Equals(global_data.uninstallbuttonName.ToLower()) || Selected_Str.ToLower().Equals(global_data.installedbuttonName.ToLower()))
                {
                    // Works on the grid's selected row, so the combo's row must also be the
                    // selected one. With no selection, the user is told to wait.
                    if (this.softwarecatalogGrid.SelectedItem != null && this.softwarecatalogGrid.SelectedIndex >= 0)
                    {
                        // The bound item supplies the catalog key and a first pack mode, which the
                        // table rows below can override.
                        global_data.swCatalog t = (global_data.swCatalog)softwarecatalogGrid.SelectedItem;
                        string PackID_ConfigType = t.PackID_ConfigType;
                        string Status_int = string.Empty;
                        string appname_local = t.AppName;
                        string pack_version = string.Empty;
                        int pack_mode_local = t.packMode;
                        //required to make uninstall status for aaplication level uninstall option
                        DataRow[] rows = global_data.swCatalogtable.Select("PackID_ConfigType like '" + t.PackID_ConfigType + "'");
                        // Reads the latest Status_int and packMode from the table, which can be
                        // newer than the bound item.
                        foreach (DataRow row in rows)
                        {
                            global_data.swCatalog swCatalogobj = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());
                            Status_int = swCatalogobj.Status_int;
                            pack_mode_local = swCatalogobj.packMode;
                        }
                        //end of the uninstall operation
                        if (t.Status_int != null)
                        {

                            // One confirmation is shown per matching table row, normally a single
                            // row.
                            foreach (DataRow row in rows)
                            {
                                // Uninstall sets iOperation to "2"; Installed (reinstall) sets it
                                // to "1". The row value is what the queued operation later reads.
                                if (Selected_Str.ToLower().Equals(global_data.uninstallbuttonName.ToLower()))
                                {
                                    // Yes keeps queuing allowed. No puts the combo back on Modify,
                                    // which fires this handler again and is ignored.
                                    MessageBoxResult dialogresult = MessageBox.Show(uninstall_warn_message, global_data.info_heading, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                                    if (dialogresult == MessageBoxResult.Yes)
                                    {
                                        combo_prohibit_install = true;
                                        // Written to the shared catalog row so that the same key
                                        // carries the chosen operation into the install queue.
                                        row["iOperation"] = "2";
                                    }
                                    else if (dialogresult == MessageBoxResult.No)
                                    {
                                        ((ComboBox)sender).SelectedIndex = 0;//defaulting the combo to Modify action
                                        // Putting the selection back on index 0 (Modify) cancels
                                        // the choice without queuing.
                                        combo_prohibit_install = false;
                                    }
                                }
                                else
                                {
                                    MessageBoxResult dialogresult = MessageBox.Show(install_warn_message, global_data.info_heading, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                                    if (dialogresult == MessageBoxResult.Yes)
                                    {
                                        row["iOperation"] = "1";
                                        combo_prohibit_install = true;
                                    }
                                    else if (dialogresult == MessageBoxResult.No)
                                    {
                                        ((ComboBox)sender).SelectedIndex = 0;//defaulting the combo to Modify action
                                        combo_prohibit_install = false;
                                    }
                                }

                            }

                            // When confirmed, the key is added to global_data.installqueue.
                            // Whatever runs that queue takes the entry from there.
                            if (combo_prohibit_install)
                            {
                                dclogger.InfoLog("install_Click : Not found in the queue.. going to  Add unique id into queue");
                                // No duplicate check is made here, unlike install_Click, which
                                // removes a key that is already queued.
                                global_data.installqueue.Enqueue(PackID_ConfigType);
                                // The row is shown as queued only while another package is active.
                                // With nothing active, the row is left for SetProgress to change
                                // when work starts.
                                if (global_data.activeCollnId != null)
                                {
                                    // The container can be null for a virtualized row.
                                    // UpdateLayout and ScrollIntoView make the grid create it, and
                                    // then it is looked up again.
                                    DataGridRow gridrow = (DataGridRow)(softwarecatalogGrid.ItemContainerGenerator.ContainerFromIndex(softwarecatalogGrid.SelectedIndex));
                                    if (gridrow == null)
                                    {
                                        softwarecatalogGrid.UpdateLayout();
                                        softwarecatalogGrid.ScrollIntoView(softwarecatalogGrid.Items[softwarecatalogGrid.SelectedIndex]);
                                        gridrow = (DataGridRow)(softwarecatalogGrid.ItemContainerGenerator.ContainerFromIndex(softwarecatalogGrid.SelectedIndex));
                                    }
                                    DataGridCell button = DataGridExtensions.GetCell(softwarecatalogGrid, gridrow, 7);
                                    ComboBox combo = DataGridExtensions.GetVisualChild<System.Windows.Controls.ComboBox>(button);
                                    // The combo is reset and hidden, and the button shows the
                                    // Queued label in the QueueButton style until the package is
                                    // processed.
                                    combo.ItemsSource = GetComboSource(pack_mode_local);
                                    combo.SelectedIndex = 0;
                                    combo.Visibility = System.Windows.Visibility.Hidden;
                                    Button button1 = (Button)DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                                    // The style is cleared before the new one is set. The Queued
                                    // label stays until updateGridButtons or ResetProgress sets
                                    // the row again.
                                    button1.Content = queuebuttonName;
                                    button1.Style = null;
                                    Style queuedInstallButtonStyle = (Style)System.Windows.Application.Current.Resources["QueueButton"];
                                    button1.Style = queuedInstallButtonStyle;
                                    button1.Visibility = System.Windows.Visibility.Visible;
                                }
                            }
                        }//silently exiting since this check added is only for showing messagebox i.e to install the package again 

                    }
                    else
                    {
                        // Reached when no grid row is selected.
                        dclogger.InfoLog("install_Click : Retrieving Software List from Server..Skipping since update task in progress..");
                        System.Windows.MessageBox.Show(install_wait_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }

            }
            catch (Exception ex)
            {
                dclogger.InfoLog("Exception caught in method combo_SelectionChanged: " + ex);
            }
        }

        /** 
        * This method returns value based on column pack mode
        */
        private string[] GetComboSource(int pack_mode_local)
        {
            // Pack mode 2 gets Modify, Installed and Uninstall, and pack mode 1 gets Modify and
            // Uninstall. Any other mode, 0 included, gets Modify and Installed. Modify is always
            // first, so index 0 is the neutral choice that callers reset to.
            if (pack_mode_local == 2)
            {
                return new string[]{
                                    global_data.modifybuttonName,
                                    global_data.installedbuttonName,
                                    global_data.uninstallbuttonName
                                };
            }
            else if (pack_mode_local == 1)
            {
                // Mode 1 has no reinstall option, only Modify and Uninstall.
                return new string[]{
                                    global_data.modifybuttonName,
                                    global_data.uninstallbuttonName
                                };
            }
            else
            {
                // The fallback for modes other than 1 and 2 has no uninstall option.
                return new string[]{
                                    global_data.modifybuttonName,
                                    global_data.installedbuttonName
                                };
            }
        }

        /// <summary>
        /// This method resets the progress bar for a software item when its operation is completed (either success or failed).
        /// @param PackID_ConfigType Unique code for the software
        /// </summary>
        private void ResetProgress(string PackID_ConfigType)
        {
            // Called after a package's operation ends, on the UI thread, once ResetWorker_DoWork
            // has reloaded the data. The row's last operation and result decide whether the button
            // or the combo is shown, and the update button is re-enabled.
            dclogger.InfoLog("SetProgress : Resetting progress for unique ID  : " + PackID_ConfigType);
            // Looks the row up by key on the freshly paged grid. A missing row is only logged, and
            // the update button then stays disabled.
            DataGridRow gridrow = DataGridExtensions.GetRowBasedOnValue(this.softwarecatalogGrid, new global_data.swCatalog(), "PackID_ConfigType", PackID_ConfigType);
            if (gridrow != null && gridrow.Item != null)
            {
                int pack_mode_local = 0;
                global_data.swCatalog t = (global_data.swCatalog)gridrow.Item;

                PackID_ConfigType = t.PackID_ConfigType;
                pack_mode_local = t.packMode;
                DataGridCell button = DataGridExtensions.GetCell(softwarecatalogGrid, gridrow, 7);
                if (button != null)
                {
                    // lastOperation and Status_int come from the reloaded item, so they describe
                    // the operation that just finished.
                    int Current_operation = t.lastOperation;
                    int operation_status = Convert.ToInt32(t.Status_int);
                    // Install failed: the button comes back with the label GetButtonName gives for
                    // the current status, so the user can try again.
                    if (Current_operation == global_data.ins_operation && operation_status == global_data.failed_operation)
                    {
                        activeButton = DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                        activeButton.Visibility = System.Windows.Visibility.Visible;
                        activeButton.Content = GetButtonName(PackID_ConfigType);
                        activeCombo = DataGridExtensions.GetVisualChild<System.Windows.Controls.ComboBox>(button);
                        activeCombo.ItemsSource = GetComboSource(pack_mode_local);
                        activeCombo.SelectedIndex = 0;
                        activeCombo.Visibility = System.Windows.Visibility.Hidden;
                        activeProgress = DataGridExtensions.GetVisualChild<System.Windows.Controls.ProgressBar>(button);
                        activeProgress.IsIndeterminate = false;
                    }
                    else if (Current_operation == global_data.ins_operation && operation_status == global_data.success_operation)
                    {
                        // Install succeeded: the package is now installed, so the Modify combo
                        // replaces the button.
                        activeButton = DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                        activeButton.Visibility = System.Windows.Visibility.Hidden;
                        activeButton.Content = GetButtonName(PackID_ConfigType);
                        activeCombo = DataGridExtensions.GetVisualChild<System.Windows.Controls.ComboBox>(button);
                        activeCombo.ItemsSource = GetComboSource(pack_mode_local);
                        activeCombo.SelectedIndex = 0;
                        activeCombo.Visibility = System.Windows.Visibility.Visible;
                        activeProgress = DataGridExtensions.GetVisualChild<System.Windows.Controls.ProgressBar>(button);
                        activeProgress.IsIndeterminate = false;

                    }
                    else if (Current_operation == global_data.unins_operation && operation_status == global_data.failed_operation)
                    {
                        // Uninstall failed: a mode 2 package goes back to its combo, and a mode 1
                        // package shows its Uninstall button again. Other modes keep the
                        // visibility they had.
                        activeButton = DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                        activeCombo = DataGridExtensions.GetVisualChild<System.Windows.Controls.ComboBox>(button);
                        activeCombo.ItemsSource = GetComboSource(pack_mode_local);
                        activeCombo.SelectedIndex = 0;
                        // Mode 2 packages offer Installed and Uninstall through the combo, so the
                        // combo is shown.
                        if (pack_mode_local == 2)
                        {
                            activeButton.Visibility = System.Windows.Visibility.Hidden;
                            activeButton.Content = GetButtonName(PackID_ConfigType);
                            activeCombo.Visibility = System.Windows.Visibility.Visible;
                        }
                        else if (pack_mode_local == 1)
                        {
                            activeButton.Visibility = System.Windows.Visibility.Visible;
                            activeButton.Content = global_data.uninstallbuttonName;
                            activeCombo.Visibility = System.Windows.Visibility.Hidden;
                        }
                        activeProgress = DataGridExtensions.GetVisualChild<System.Windows.Controls.ProgressBar>(button);
                        activeProgress.IsIndeterminate = false;
                    }
                    else if (Current_operation == global_data.unins_operation && operation_status == global_data.success_operation)
                    {
                        // Uninstall succeeded: the button is shown again. Mode 1 keeps Uninstall
                        // as its label and mode 2 offers Install. Other modes keep their current
                        // label.
                        activeButton = DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                        activeButton.Visibility = System.Windows.Visibility.Visible;
                        if (pack_mode_local == 1)
                        {
                            activeButton.Content = global_data.uninstallbuttonName;
                        }
                        else if (pack_mode_local == 2)
                        {
                            activeButton.Content = global_data.installbuttonName;
                        }
                        activeCombo = DataGridExtensions.GetVisualChild<System.Windows.Controls.ComboBox>(button);
                        activeCombo.ItemsSource = GetComboSource(pack_mode_local);
                        activeCombo.SelectedIndex = 0;
                        activeCombo.Visibility = System.Windows.Visibility.Hidden;
                        activeProgress = DataGridExtensions.GetVisualChild<System.Windows.Controls.ProgressBar>(button);
                        activeProgress.IsIndeterminate = false;
                    }
                    else if (Current_operation == global_data.mode_operation)
                    {
                        // A finished modify operation always returns to the combo, whatever the
                        // result.
                        activeButton = DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                        activeButton.Visibility = System.Windows.Visibility.Hidden;
                        activeButton.Content = GetButtonName(PackID_ConfigType);
                        activeCombo = DataGridExtensions.GetVisualChild<System.Windows.Controls.ComboBox>(button);
                        activeCombo.ItemsSource = GetComboSource(pack_mode_local);
                        activeCombo.SelectedIndex = 0;
                        activeCombo.Visibility = System.Windows.Visibility.Visible;
                        activeProgress = DataGridExtensions.GetVisualChild<System.Windows.Controls.ProgressBar>(button);
                        activeProgress.IsIndeterminate = false;
                    }
                    // Runs for any row that has an action cell, including states not matched
                    // above, so the update button is enabled again.
                    Style UpdateButtonStyle = (Style)System.Windows.Application.Current.Resources["UpdateButton"];
                    update_button.Style = UpdateButtonStyle;
                    update_button.IsEnabled = true;
                    update_button.ToolTip = update_tool_tip;
                }
            }
            else
            {
                dclogger.InfoLog("ResetProgress : retrieved row is null ");
            }
        }

        /** 
        * This method returns the application modes such as install, uninstall and etc based on status_int column 
        */
        private string GetButtonName(string PackID_ConfigType)
        {
            // Maps the stored Status_int to a button label. An unknown key or empty status gives
            // Install.
            string Status_int = string.Empty;
            string t = string.Empty;
            // Matches the key exactly. If several rows match, the status of the last one is used.
            foreach (DataRow row in global_data.swCatalogtable.Select("PackID_ConfigType = '" + PackID_ConfigType + "'"))
            {
                global_data.swCatalog swCatalogobj = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());
                Status_int = swCatalogobj.Status_int;
            }
            // "1" and "4" (approved) both give Install; "0" gives the installed label.
            if (String.Equals(Status_int, "1"))
            {
                t = global_data.installbuttonName;
            }
            else if (String.Equals(Status_int, "0"))
            {
                t = global_data.installedbuttonName;
            }
            else if (String.Equals(Status_int, "2"))
            {
                t = global_data.raiserequestbuttonName;
            }
            else if (String.Equals(Status_int, "3"))
            {
                t = global_data.requestedbuttonName;
            }
            else if (String.Equals(Status_int, "4"))
            {
                // An approved request is shown as installable, the same as status "1".
                t = global_data.installbuttonName;
            }
            else if (String.Equals(Status_int, "5"))
            {
                t = global_data.rejectedbuttonName;
            }
            else
            {
                // Also covers the empty status of packages that have never run and the transient
                // codes "20" and "21".
                t = global_data.installbuttonName;
            }

            return t;
        }

        /** 
        * This method returns the icon for the approval windows, either the configured one or the default icon
        */
        private System.Uri GetIconSource()
        {
            // Reads the optional iconPath setting from the machine-level agent settings key. If it
            // is missing, the icon built into the application is used.
            string key = string.Empty;
            string temp = string.Empty;
            if (Environment.Is64BitOperatingSystem)
            {
                key = @"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent\Settings";
            }
            else
            {
                key = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent\Settings";
            }

            // Opened read-only. A missing key or value leaves temp empty, which selects the
            // default icon.
            using (Microsoft.Win32.RegistryKey subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key))
            {
                if (subkey != null)
                {
                    object objicon = subkey.GetValue("iconPath");
                    if (objicon != null)
                    {
                        temp = objicon.ToString();
                    }
                }
            }
            System.Uri iconsrc = null;
            // The agent path and the setting are joined by plain concatenation, so the stored
            // value must begin exactly where gv_agent_path ends.
            string iconFilePath = global_data.gv_agent_path + temp;
            // The configured icon is used only when the setting is not blank and the file exists.
            if (!string.IsNullOrWhiteSpace(temp) && File.Exists(iconFilePath))
            {
                iconsrc = new Uri(iconFilePath);
            }
            else
            {
                // A pack URI that points at the icon compiled into this assembly.
                iconsrc = new Uri("pack://application:,,,/selfserviceportal;component/Images/sspicon.ico");
            }
            return iconsrc;
        }

        /** 
        * This method installs packages that are in install queue
        */
        private void install_Click(object sender, RoutedEventArgs e)
        {
            // Handles the action button. For approval states (2, 3, 5) it opens the request,
            // requested or resend dialog. Otherwise it toggles the package in the install queue,
            // with confirmation for reinstall and uninstall. Any exception is caught and logged.
            try
            {
                // The button's current label, lowercased, tells whether this click means
                // uninstall.
                string Current_Mode = ((System.Windows.Controls.Button)sender).Content.ToString().ToLower();
                int pack_mode_local = 0;
                // Stays true unless a confirmation is refused or a reinstall is not allowed.
                bool install_prohibit = true;
                // The selected grid row is taken to be the clicked row. With nothing selected the
                // click does nothing.
                if (this.softwarecatalogGrid.SelectedItem != null && this.softwarecatalogGrid.SelectedIndex >= 0)
                {
                    global_data.swCatalog t = (global_data.swCatalog)softwarecatalogGrid.SelectedItem;
                    string PackID_ConfigType;
                    PackID_ConfigType = t.PackID_ConfigType;
                    string Status_int = string.Empty;
                    string Approval_req = t.Approval_req;
                    string appname_local = t.AppName;
                    string pack_version = string.Empty;
                    int lastOperation = 0;
                    // Reads the latest status, last operation and pack mode from the table, not
                    // from the bound item.
                    DataRow[] rows = global_data.swCatalogtable.Select("PackID_ConfigType like '" + t.PackID_ConfigType + "'");
                    foreach (DataRow row in rows)
                    {
                        global_data.swCatalog swCatalogobj = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());
                        Status_int = swCatalogobj.Status_int;
                        lastOperation = swCatalogobj.lastOperation;
                        pack_mode_local = swCatalogobj.packMode;
                        // An Uninstall label on a mode 1 or mode 2 package asks for confirmation.
                        // Yes writes iOperation "2" on the row, and No blocks queuing.
                        if (Current_Mode.Equals(global_data.uninstallbuttonName.ToLower()))
                        {
                            if (pack_mode_local == 1 || pack_mode_local == 2)
                            {
                                MessageBoxResult dialogresult = MessageBox.Show(uninstall_warn_message, global_data.info_heading, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                                if (dialogresult == MessageBoxResult.Yes)
                                {
                                    install_prohibit = true;
                                    // Sets the row to the uninstall operation before the key is
                                    // queued further down.
                                    row["iOperation"] = "2";
                                }
                                else if (dialogresult == MessageBoxResult.No)
                                {
                                    install_prohibit = false;
                                }
                            }
                        }
                    }

                    // A package that needs approval and has never been requested has an empty
                    // status, so it is treated as "2" (raise request).
                    if (string.Equals(Approval_req, "2") && string.Equals(Status_int, string.Empty))
                    {
                        Status_int = "2";
                    }

                    dclogger.InfoLog("install_Click : Installation invoked from unique id  : " + PackID_ConfigType);
                    if (Status_int.Equals("2"))
                    {
                        // approval required : raise a request
                        global_data.swName_request_cancel = appname_local;
                        global_data.curapprovePackType = t.PackType;
                        global_data.curapprovePackId = t.PackID;
                        // Only one request, resend or cancel can run at a time. While
                        // Request_cancel_active is set, the user gets an error instead of a
                        // dialog.
                        if (Request_cancel_active == false)
                        {
                            // The key and the button are stored for
                            // RequestNotificationworker_DoWork, which later updates that row and
                            // button.
                            Request_cancel_PackID_ConfigType = t.PackID_ConfigType;
                            Request_cancel_Button = (Button)e.Source;
                            // The reason dialog receives the pack mode; its result comes back
                            // through global_data and Request_cancel_notify, not through a return
                            // value.
                            request_reason ReasonWindow1 = new request_reason(pack_mode_local);
                            Window AppMessage = new Window()
                            {
                                Title = global_data.approval_title,
                                Content = ReasonWindow1,
                                SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
                                ResizeMode = ResizeMode.NoResize,
                                Icon = System.Windows.Media.Imaging.BitmapFrame.Create(GetIconSource()),
                                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                            };
                            // ShowDialog blocks this handler until the dialog window closes.
                            AppMessage.ShowDialog();
                        }
                        else
                        {
                            // Shown when another request operation has not finished.
                            MessageBox.Show(global_data.request_cancel_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Error);
                        }

                    }
                    else if(Status_int.Equals("3"))
                    {
                        // request pending : show the request details
                        global_data.swName_request_cancel = appname_local;
                        global_data.curapprovePackType = t.PackType;
                        global_data.curapprovePackId = t.PackID;
                        // The stored request history for this key is copied into
                        // global_data.requestHistory before the details window opens.
                        GetRequestHistory(PackID_ConfigType);
                        if (Request_cancel_active == false)
                        {
                            Request_cancel_PackID_ConfigType = t.PackID_ConfigType;
                            Request_cancel_Button = (Button)e.Source;
                            // The requested window shows the pending request, and the row and
                            // button stored here let a cancel update them later.
                            requested_info ReasonWindow1 = new requested_info();
                            Window AppMessage = new Window()
                            {
                                Title = global_data.requested_title,
                                Content = ReasonWindow1,
                                SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
                                ResizeMode = ResizeMode.NoResize,
                                Icon = System.Windows.Media.Imaging.BitmapFrame.Create(GetIconSource()),
                                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                            };
                            AppMessage.ShowDialog();
                        }
                        else
                        {
                            MessageBox.Show(global_data.request_cancel_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else if (Status_int.Equals("5"))
                    {
                        // request rejected : allow resending the request
                        global_data.swName_request_cancel = appname_local;
                        global_data.curapprovePackType = t.PackType;
                        global_data.curapprovePackId = t.PackID;
                        // History is loaded here too, so the resend window can show earlier
                        // requests and responses.
                        GetRequestHistory(PackID_ConfigType);
                        if (Request_cancel_active == false)
                        {
                            Request_cancel_PackID_ConfigType = t.PackID_ConfigType;
                            Request_cancel_Button = (Button)e.Source;
                            // After a rejection, the resend window lets the user send the request
                            // again.
                            rejected_resend ReasonWindow1 = new rejected_resend();
                            Window AppMessage = new Window()
                            {
                                Title = global_data.resendrequest,
                                Content = ReasonWindow1,
                                SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
                                ResizeMode = ResizeMode.NoResize,
                                Icon = System.Windows.Media.Imaging.BitmapFrame.Create(GetIconSource()),
                                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                            };
                            AppMessage.ShowDialog();
                        }
                        else
                        {
                            MessageBox.Show(global_data.request_cancel_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else if (!global_data.updatenotify.WaitOne(0))
                    {
                        // Reached only when updatenotify is not set. WaitOne(0) checks the event
                        // without waiting, and a set event means a catalog update is running.
                        if (install_prohibit)
                        {
                            // A second click on a queued package takes it off the queue and
                            // restores its normal label and style.
                            if (global_data.installqueue.isFound(PackID_ConfigType))
                            {
                                dclogger.InfoLog("install_Click : Already found in the queue.. going to  remove unique id from queue");
                                global_data.installqueue.Remove(PackID_ConfigType);
                                System.Windows.Controls.Button button = (System.Windows.Controls.Button)e.Source;
                                // The label comes from the current status, for example Install for
                                // "1" or Rejected for "5".
                                button.Content = GetButtonName(PackID_ConfigType);
                                button.Style = null;
                                Style InstallButtonStyle = (Style)System.Windows.Application.Current.Resources["InstallButton"];
                                button.Style = InstallButtonStyle;
                            }
                            else
                            {
                                // Installed packages (status "0") need extra checks before they
                                // are queued again.
                                string Status = t.Status_int;
                                //already installed package is installed again only after confirmation
                                if (Status != null && string.Compare(Status, "0") == 0)
                                {
                                    // After a modify, a reinstall needs a Yes. After an uninstall,
                                    // queuing is allowed. After any other operation, such as an
                                    // install, the click is ignored without a message.
                                    if (lastOperation == global_data.mode_operation)
                                    {
                                        MessageBoxResult dialogresult = MessageBox.Show(install_warn_message, global_data.info_heading, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                                        if (dialogresult == MessageBoxResult.Yes)
                                        {
                                            install_prohibit = true;
                                        }
                                        else if (dialogresult == MessageBoxResult.No)
                                        {
                                            install_prohibit = false;
                                        }
                                    }
                                    else if (lastOperation == global_data.unins_operation)
                                    {
                                        // An installed status left over from an uninstall
                                        // operation can be queued directly.
                                        install_prohibit = true;
                                    }
                                    else
                                    {
                                        // An installed package whose last operation was an install
                                        // is not queued again from this button.
                                        install_prohibit = false;
                                    }
                                }

                                if (install_prohibit)
                                {
                                    dclogger.InfoLog("install_Click : Not found in the queue.. going to  Add unique id into queue");
                                    // Enqueued without further checks; the queue owner processes
                                    // the key.
                                    global_data.installqueue.Enqueue(PackID_ConfigType);
                                    // The Queued label is shown only while another package is
                                    // active, the same as in combo_SelectionChanged.
                                    if (global_data.activeCollnId != null)
                                    {
                                        System.Windows.Controls.Button button = (System.Windows.Controls.Button)e.Source;
                                        button.Content = queuebuttonName;
                                        button.Style = null;
                                        Style queuedInstallButtonStyle = (Style)System.Windows.Application.Current.Resources["QueueButton"];
                                        button.Style = queuedInstallButtonStyle;
                                    }
                                }
                            }
                        }
                        //silently exiting since this check added is only for showing messagebox i.e to install the package again 
                    }
                    else
                    {
                        // A catalog update is running, so the user is told to wait and nothing is
                        // queued.
                        dclogger.InfoLog("install_Click : Retrieving Software List from Server..Skipping since update task in progress..");
                        System.Windows.MessageBox.Show(install_wait_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                dclogger.InfoLog("Exception Caught in method install_click: " + ex);
            }

        }

        /** 
        * This method returns the last catalog access time from registry 
        */
        private string GetLastCatalogAccessTime()
        {
            // The LastCatalogAccess value is stored in seconds since the Unix epoch and is shown
            // in local time using the current culture.
            long timestamp = 0;
            DateTime result;

            result = DateTime.MinValue;

            // Returned unchanged when the key or the value is missing.
            string text = "--";
            string keyName = null;
            if (Environment.Is64BitOperatingSystem)
            {
                keyName = @"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent\metadataVersions";
            }
            else
            {
                keyName = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent\metadataVersions";
            }
            // Opened read-only from the machine-level metadataVersions key.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName))
            {
                if (key != null)
                {
                    object objInfo = key.GetValue("LastCatalogAccess");
                    if (objInfo != null)
                    {
                        // Convert.ToInt64 parses the value's text and throws if it is not numeric.
                        timestamp = Convert.ToInt64(objInfo.ToString());
                        // Converted from seconds to milliseconds: a stored 90 becomes 90 000 ms
                        // after the epoch.
                        timestamp *= 1000;
                        DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        // The UTC epoch time is converted to local time, so the label follows the
                        // machine's time zone.
                        result = dtDateTime.AddMilliseconds(timestamp).ToLocalTime();
                        text = result.ToString();

                        dclogger.InfoLog("GetLastCatalogAccessTime :  Current time in string :  " + text);
                    }
                    else
                    {
                        dclogger.InfoLog("GetLastCatalogAccessTime : object is null");
                    }
                }
                else
                {
                    dclogger.InfoLog("GetLastCatalogAccessTime : key is null");
                }
            }
            return text;
        }

        /** 
        * This method updates the last catalog accessed time i.e when ever there is any operation done on catalog 
        */
        private void UpdateLastCatalogAccessTime()
        {
            // The label shows the localized prefix, a space, then the time text or "--".
            string LastUpdatedTime = GetLastCatalogAccessTime();
            string LastUpdatedGuiString = lastupdatetime;
            LastUpdatedGuiString += " ";
            LastUpdatedGuiString += LastUpdatedTime;
            Catalog_time.Content = LastUpdatedGuiString;

        }

        /** 
        * This method converts a timestamp in milliseconds to local date time 
        */
        private static DateTime Longtimetoddmmyyyy(string timestring)
        {
            long timestamp = 0;
            DateTime result;

            result = DateTime.MinValue;

            // The input here is in milliseconds, unlike the seconds stored in the registry.
            // Non-numeric text makes Convert.ToInt64 throw.
            timestamp = Convert.ToInt64(timestring.ToString());
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The UTC epoch plus the offset, converted to local time, so the same timestamp can
            // fall on a different date in another zone.
            result = dtDateTime.AddMilliseconds(timestamp).ToLocalTime();

            return result;
        }

        /** 
        * This method converts a timestamp in milliseconds to a display string such as "Jan 1,2016 10:30AM" 
        */
        private static string Longtimetodatestring(string timestring)
        {
            // English month abbreviations used by index, so the output does not depend on the
            // current culture.
            string[] ShortMonthNames = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug",
                                        "Sep", "Oct", "Nov", "Dec"};
            DateTime dateval = Longtimetoddmmyyyy(timestring);
            int hour = dateval.Hour;
            string AmOrPm = null;
            // 12-hour time: hours 13–23 lose 12 and get PM, 12 stays with PM, and 0–11 get AM. For
            // example, 15:05 becomes "03:05PM" and 00:30 becomes "00:30AM".
            if (hour > 12)
            {
                hour = dateval.Hour - 12;
                AmOrPm = "PM";
            }
            else if (hour == 12)
            {
                AmOrPm = "PM";
            }
            else
            {
                AmOrPm = "AM";
            }
            // Builds "Mon D,YYYY HH:MMAM": the day has no padding, and the hour and minute have
            // two digits.
            string date = ShortMonthNames[dateval.Month - 1] + " " + dateval.Day.ToString() + "," + dateval.Year.ToString() + " "
                + hour.ToString("00") + ":" + dateval.Minute.ToString("00") + AmOrPm;
            return date;
        }

        /**
         * This method adds software catalog items read from the catalog JSON files to the software list data table.
         */

        private static void AddArrayToSWlistTable(global_data.swList[] swlist)
        {

            // Turns each deserialized catalog entry into a row of global_data.swListtable. The
            // rows are appended, so the computer and user files both add to the same table.
            int num_of_rows = swlist.Length;
            for (int i = 0; i < num_of_rows; i++)
            {
                DataRow row = global_data.swListtable.NewRow();

                var swlist_Obj = swlist[i];

                row["AppName"] = swlist_Obj.AppName;
                row["AppDesc"] = swlist_Obj.AppDesc;
                row["AppVendor"] = swlist_Obj.AppVendor;
                row["Action"] = " ";
                row["CollID"] = swlist_Obj.CollID;
                row["PackID"] = swlist_Obj.PackID;
                row["PackType"] = swlist_Obj.PackType;
                row["Approval_req"] = swlist_Obj.Approval_req;
                row["PackID_ConfigType"] = swlist_Obj.PackID_ConfigType;
                row["Packpath"] = swlist_Obj.Packpath;
                // Every row starts with iOperation 0. The combo and button handlers later write
                // "1" or "2" before a package is queued.
                row["iOperation"] = 0;//install operation alway set zero during first time
                row["packMode"] = swlist_Obj.packMode;
                row["packVersion"] = swlist_Obj.packVersion; ;
                row["ButtonCode"] = swlist_Obj.ButtonCode;
                // The two date columns are filled only when Published_At is present.
                // PackageLongTime gets a culture short date used by the day filters, and
                // Published_At gets the display string.
                if (swlist_Obj.Published_At != null)
                {
                    row["PackageLongTime"] = Longtimetoddmmyyyy(swlist_Obj.Published_At).ToShortDateString();
                    row["Published_At"] = Longtimetodatestring(swlist_Obj.Published_At);
                }
                row["NewApp"] = swlist_Obj.NewApp;
                // SyncAdd is used to add the row instead of Rows.Add.
                global_data.swListtable.SyncAdd(row);
            }
        }


        /** 
        * This method loads the computer and user catalog files into the software list data table 
        */
        private static void loadSWListdata()
        {
            // One serializer is reused for both files. Malformed JSON throws from Deserialize and
            // leaves this method.
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string strippedJsonString = string.Empty;
            string strippedJsonString2 = string.Empty;
            global_data.swList[] objswList = null;
            global_data.swList[] objswList2 = null;

            // The computer file is read first and the user file second. Both append to
            // swListtable, so a key that appears in both files gives two rows.
            if (System.IO.File.Exists(global_data.SystemfilePath))
            {
                dclogger.InfoLog("loadSWListdata :  computer catalog file found. Loading.. " + global_data.SystemfilePath);
                StreamReader sr;
                using (sr = new StreamReader(global_data.SystemfilePath, System.Text.Encoding.UTF8))
                {
                    strippedJsonString = sr.ReadToEnd();
                }
                sr.Close();
                // A null result, for example from a file that contains only null, adds no rows.
                objswList = serializer.Deserialize<global_data.swList[]>(strippedJsonString);
                if (objswList != null)
                {
                    AddArrayToSWlistTable(objswList);
                }
                if (objswList != null)
                {
                    dclogger.InfoLog("loadSWListdata : No. of Computer Rows added   : " + objswList.Length.ToString());
                }
            }
            else
            {
                dclogger.InfoLog("loadSWListdata : computer catalog file not found   :" + global_data.SystemfilePath);
            }

            // The user catalog is optional; a missing file is only logged.
            if (System.IO.File.Exists(global_data.UserfilePath))
            {
                dclogger.InfoLog("loadSWListdata : user catalog file found. Loading.. " + global_data.UserfilePath);
                StreamReader sr;
                using (sr = new StreamReader(global_data.UserfilePath, System.Text.Encoding.UTF8))
                {
                    strippedJsonString2 = sr.ReadToEnd();
                }
                sr.Close();
                objswList2 = serializer.Deserialize<global_data.swList[]>(strippedJsonString2);
                if (objswList2 != null)
                {
                    AddArrayToSWlistTable(objswList2);
                }
                if (objswList2 != null)
                {
                    dclogger.InfoLog("loadSWListdata : No. of User Rows added    :" + objswList2.Length.ToString());
                }
            }
            else
            {
                dclogger.InfoLog("loadSWListdata : user catalog file not found   :" + global_data.UserfilePath);
            }
        }



        /** 
        * This method adds software history items to the history data table 
        */
        private static void AddArrayToSWHistoryTable(global_data.swHistory[] swHistory)
        {

            // Builds a history row per entry and writes a readable Status. Status_int "0" means
            // success and "1" failure, combined with the last operation's label.
            int num_of_rows = swHistory.Length;
            for (int i = 0; i < num_of_rows; i++)
            {
                DataRow row = global_data.swHistorytable.NewRow();

                var swHistory_Obj = swHistory[i];

                row["InstAt"] = swHistory_Obj.InstAt;
                row["Status_int"] = swHistory_Obj.Status_int;
                // For example, an uninstall operation with status "1" gives "<uninstall label> -
                // <failure label>". Other status values leave Status unset.
                if (String.Equals(swHistory_Obj.Status_int, "0"))
                {
                    if (swHistory_Obj.lastOperation == global_data.ins_operation)
                    {
                        row["Status"] = String.Format("{0} - {1}", global_data.installbuttonName, global_data.success);
                    }
                    else if (swHistory_Obj.lastOperation == global_data.mode_operation)
                    {
                        row["Status"] = String.Format("{0} - {1}", global_data.installedbuttonName, global_data.success);
                    }
                    else if (swHistory_Obj.lastOperation == global_data.unins_operation)
                    {
                        row["Status"] = String.Format("{0} - {1}", global_data.uninstallbuttonName, global_data.success);
                    }
                }
                else if (String.Equals(swHistory_Obj.Status_int, "1"))
                {
                    if (swHistory_Obj.lastOperation == global_data.ins_operation)
                    {
                        row["Status"] = String.Format("{0} - {1}", global_data.installbuttonName, global_data.failure);
                    }
                    else if (swHistory_Obj.lastOperation == global_data.mode_operation)
                    {
                        row["Status"] = String.Format("{0} - {1}", global_data.installedbuttonName, global_data.failure);
                    }
                    else if (swHistory_Obj.lastOperation == global_data.unins_operation)
                    {
                        row["Status"] = String.Format("{0} - {1}", global_data.uninstallbuttonName, global_data.failure);
                    }
                }
                // Remarks, key and last operation are copied for every entry, whatever its status.
                row["Remarks"] = swHistory_Obj.Remarks;
                row["PackID_ConfigType"] = swHistory_Obj.PackID_ConfigType;
                row["lastOperation"] = swHistory_Obj.lastOperation;

                // History rows are added with SyncAdd, like catalog rows.
                global_data.swHistorytable.SyncAdd(row);
            }
        }

        /** 
        * This method loads sotware history data from JSON file 
        */
        private static void loadSWHistorydata()
        {
            string strippedJsonString = string.Empty;
            global_data.swHistory[] objswHistory;
            string strippedJsonString2 = string.Empty;
            global_data.swHistory[] objswHistory2;
            // The system history file comes first and the user history file second, both appended
            // to swHistorytable.
            if (System.IO.File.Exists(global_data.SystemHistfilePath))
            {
                dclogger.InfoLog("loadSWHistorydata : History file found. Loading.. " + global_data.SystemHistfilePath);
                StreamReader sr;
                using (sr = new StreamReader(global_data.SystemHistfilePath, System.Text.Encoding.UTF8))
                {
                    strippedJsonString = sr.ReadToEnd();
                }
                sr.Close();

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                objswHistory = serializer.Deserialize<global_data.swHistory[]>(strippedJsonString);

                if (objswHistory != null)
                {
                    AddArrayToSWHistoryTable(objswHistory);
                }
                if (objswHistory != null)
                {
                    dclogger.InfoLog("loadSWHistorydata : No. of System History Rows added    :" + objswHistory.Length.ToString());
                }
            }
            else
            {
                dclogger.InfoLog("loadSWHistorydata : System History file not found   :" + global_data.SystemHistfilePath);
            }

            // The user history is optional, like the user catalog.
            if (System.IO.File.Exists(global_data.UserHistfilePath))
            {
                dclogger.InfoLog("loadSWHistorydata : History file found. Loading.. " + global_data.UserHistfilePath);
                StreamReader sr;
                using (sr = new StreamReader(global_data.UserHistfilePath, System.Text.Encoding.UTF8))
                {
                    strippedJsonString2 = sr.ReadToEnd();
                }
                sr.Close();

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                objswHistory2 = serializer.Deserialize<global_data.swHistory[]>(strippedJsonString2);
                if (objswHistory2 != null)
                {
                    AddArrayToSWHistoryTable(objswHistory2);
                }
                if (objswHistory2 != null)
                {
                    dclogger.InfoLog("loadSWHistorydata : No. of User History Rows added    :" + objswHistory2.Length.ToString());
                }
            }
            else
            {
                dclogger.InfoLog("loadSWHistorydata : User History file not found   :" + global_data.UserHistfilePath);
            }


        }

        /** 
        * This method adds approval items to the approval data table and keeps their request history 
        */
        private static void AddArrayToSWApprovalTable(global_data.swApproval[] swApprovallist)
        {

            // Fills swApprovaltable and rebuilds global_data.swRequest_HistArray with one entry
            // per approval record, in the same order, for GetRequestHistory to read.
            int num_of_rows = swApprovallist.Length;
            // The history array is replaced with a new one sized to this input, so entries from
            // the previous load are dropped.
            global_data.swRequest_HistArray = new global_data.swRequest_Hist[num_of_rows];
            for (int i = 0; i < num_of_rows; i++)
            {
                DataRow row = global_data.swApprovaltable.NewRow();

                var swApproval_Obj = swApprovallist[i];

                row["InstAt"] = swApproval_Obj.InstAt;
                row["last_RespondedAt"] = swApproval_Obj.last_RespondedAt;
                row["last_RequestAt"] = swApproval_Obj.last_RequestAt;
                row["last_request_reason"] = swApproval_Obj.last_request_reason;
                row["Status_int"] = swApproval_Obj.Status_int;
                // "0" becomes the success text and "1" the failure text. Any other status leaves
                // Status unset.
                if (String.Equals(swApproval_Obj.Status_int, "0"))
                {
                    row["Status"] = global_data.success;
                }
                else if (String.Equals(swApproval_Obj.Status_int, "1"))
                {
                    row["Status"] = global_data.failure;
                }
                row["Remarks"] = swApproval_Obj.Remarks;
                row["PackID_ConfigType"] = swApproval_Obj.PackID_ConfigType;
                // The key is copied for every record, so GetRequestHistory can find it even when
                // the other arrays are null.
                global_data.swRequest_HistArray[i].PackID_ConfigType = swApproval_Obj.PackID_ConfigType;

                // Each history array is copied element by element and only when present, so an
                // absent array stays null in the entry.
                if (swApproval_Obj.RequestAt != null)
                {
                    int Number_of_requests = swApproval_Obj.RequestAt.Length;
                    global_data.swRequest_HistArray[i].RequestAt = new string[Number_of_requests];
                    for (int j = 0; j < Number_of_requests; j++)
                    {
                        global_data.swRequest_HistArray[i].RequestAt[j] = swApproval_Obj.RequestAt[j];
                    }
                }
                if (swApproval_Obj.Request_Reason != null)
                {
                    int Number_of_requests = swApproval_Obj.Request_Reason.Length;
                    global_data.swRequest_HistArray[i].Request_Reason = new string[Number_of_requests];
                    for (int j = 0; j < Number_of_requests; j++)
                    {
                        global_data.swRequest_HistArray[i].Request_Reason[j] = swApproval_Obj.Request_Reason[j];
                    }
                    // Request_count is the number of reasons, and Respond_count is set from
                    // RespondedAt in GetRequestHistory.
                    global_data.swRequest_HistArray[i].Request_count = Number_of_requests;
                }
                if (swApproval_Obj.RespondedAt != null)
                {
                    int Number_of_requests = swApproval_Obj.RespondedAt.Length;
                    global_data.swRequest_HistArray[i].RespondedAt = new string[Number_of_requests];
                    for (int j = 0; j < Number_of_requests; j++)
                    {
                        global_data.swRequest_HistArray[i].RespondedAt[j] = swApproval_Obj.RespondedAt[j];
                    }
                }
                global_data.swApprovaltable.SyncAdd(row);
            }
        }

        /** 
        * This method loads approval data from JSON file 
        */
        private static void loadSWApprovaldata()
        {
            // Only a user-level approval file exists. When it is missing, swApprovaltable stays
            // empty and swRequest_HistArray keeps what the previous load put there.
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string strippedJsonString = string.Empty;
            global_data.swApproval[] objswList = null;

            // The file is read whole and deserialized like the catalog files.
            if (System.IO.File.Exists(global_data.UserApprovalfilePath))
            {
                dclogger.InfoLog("loadSWListdata : user catalog file found. Loading.. " + global_data.UserApprovalfilePath);
                StreamReader sr;
                using (sr = new StreamReader(global_data.UserApprovalfilePath, System.Text.Encoding.UTF8))
                {
                    strippedJsonString = sr.ReadToEnd();
                }
                sr.Close();
                // A null result leaves both the table and the history array untouched.
                objswList = serializer.Deserialize<global_data.swApproval[]>(strippedJsonString);
                if (objswList != null)
                {
                    AddArrayToSWApprovalTable(objswList);
                }
                if (objswList != null)
                {
                    dclogger.InfoLog("loadSWApprovaldata : No. of User Rows added    :" + objswList.Length.ToString());
                }
            }
            else
            {
                dclogger.InfoLog("loadSWApprovaldata : user Approval file not found   :" + global_data.UserfilePath);
            }
        }

        /** 
        * left join of the approval data table with the catalog rows that need approval 
        */
        private static DataTable RemoveInvalidApprovalTableRows()
        {
            dclogger.DebugLog("Inside RemoveInvalidApprovalTableRows  method ");
            // Left side: approval records. Right side: catalog rows that require approval. The
            // result has the approval table's columns.
            var dtblLeft = global_data.swApprovaltable;;
            var dtblRight = global_data.swListtable;
            var colToJoinOn = "PackID_ConfigType"; // Property name to join DataTables on
            // Both tables have PackID_ConfigType, so the right side's column is renamed to
            // PackID_ConfigType_2 for the join and renamed back afterwards.
            string strTempColName = colToJoinOn + "_2";

            // The rename changes the shared swListtable itself, so other code reading that column
            // during the join would not find it.
            if(dtblRight.Columns.Contains(colToJoinOn))
            {
                dtblRight.Columns[colToJoinOn].ColumnName = strTempColName;
            }

            // Clone copies the schema without rows, so the result starts empty.
            DataTable dtblResult = dtblLeft.Clone();

            // Without the key column on either side there is nothing to join. An empty table is
            // returned that still has the key column, so later joins can use it.
            if (
                   (!dtblLeft.Columns.Contains(colToJoinOn))
                   ||
                   (
                      (!dtblRight.Columns.Contains(colToJoinOn))
                      && (!dtblRight.Columns.Contains(strTempColName))
                   )
               )
            {
                if (!dtblResult.Columns.Contains(colToJoinOn))
                {
                    dtblResult.Columns.Add(colToJoinOn);
                }
                dclogger.ErrorLog(colToJoinOn + "  does not exist in both DataTables");
                return dtblResult;
            }

            else
            {

                // Group join: each approval record is matched with catalog rows that have
                // Approval_req "2" and the same key. A matched record keeps its values, while an
                // unmatched one becomes a blank row. For example, records A (approval-required
                // package) and B (unknown package) give A's values plus one empty row.
                var pkEnum = from rowLeft in dtblLeft.AsEnumerable()
                             join rowRight in (from rowRight in dtblRight.AsEnumerable() where rowRight.Field<string>("Approval_req") == "2" select rowRight)
                             on rowLeft[colToJoinOn] equals rowRight[strTempColName] into gj
                             from subRight in gj.DefaultIfEmpty()
                             select subRight == null ? dtblLeft.NewRow().ItemArray : rowLeft.ItemArray;

                foreach (var item in pkEnum)
                {
                    dtblResult.Rows.Add(item);
                }
                // The catalog key column gets its original name back before the result is used.
                dtblRight.Columns[strTempColName].ColumnName = colToJoinOn;

                dclogger.writeDataTable(dtblResult);
            }
            dclogger.DebugLog("End of RemoveInvalidApprovalTableRows  method ");
            return dtblResult;
        }

        /** 
        * filter history data tables 
        */
        private static DataTable RemoveInvalidHistoryTableRows()
        {
            dclogger.DebugLog("Inside RemoveInvalidHistoryTableRows  method ");

            // This join goes the other way. Catalog rows that require approval are the left side,
            // approval records are the right side, and the result has the catalog table's columns.
            var dtblLeft = global_data.swApprovaltable;
            var dtblRight = global_data.swListtable;
            var colToJoinOn = "PackID_ConfigType"; // Property name to join DataTables on
            string strTempColName = colToJoinOn + "_2";

            // This time the approval table's key column is renamed for the join and restored
            // afterwards.
            if (dtblLeft.Columns.Contains(colToJoinOn))
            {
                dtblLeft.Columns[colToJoinOn].ColumnName = strTempColName;
            }

            // An empty copy of the catalog schema receives the joined rows.
            DataTable dtblResult = dtblRight.Clone();

            if (
                   (!dtblRight.Columns.Contains(colToJoinOn))
                   ||
                   (
                      (!dtblLeft.Columns.Contains(colToJoinOn))
                      && (!dtblLeft.Columns.Contains(strTempColName))
                   )
               )
            {
                if (!dtblResult.Columns.Contains(colToJoinOn))
                {
                    dtblResult.Columns.Add(colToJoinOn);
                }
                dclogger.ErrorLog(colToJoinOn + "  does not exist in both DataTables");
                return dtblResult;
            }

            else
            {

                // Approval-required catalog rows are matched with approval records that have a
                // last_RespondedAt. Rows with no answered request keep their values, and rows with
                // an answered one become blank.
                var pkEnum = from rowRight in dtblRight.AsEnumerable() where rowRight.Field<string>("Approval_req") == "2"
                             join rowLeft in (from rowLeft in dtblLeft.AsEnumerable() where rowLeft.Field<string>("last_RespondedAt") != null select rowLeft)
                             on rowRight[colToJoinOn] equals rowLeft[strTempColName] into gj
                             from subRight in gj.DefaultIfEmpty()
                             select subRight == null ? rowRight.ItemArray : dtblRight.NewRow().ItemArray;

                foreach (var item in pkEnum)
                {
                    dtblResult.Rows.Add(item);
                }
                // The approval table's key column gets its original name back.
                dtblLeft.Columns[strTempColName].ColumnName = colToJoinOn;
                dclogger.writeDataTable(dtblResult);
                // For each approval-required package with no answered request, the first
                // non-success history row for that key is deleted. Blank rows have a DBNull key
                // and are skipped.
                foreach (DataRow row in dtblResult.Rows)
                {
                    var key = string.Empty;
                    // DataRow lookups by column name ignore case when the name is unique, so
                    // "packID_ConfigType" finds the PackID_ConfigType column.
                    if (row["packID_ConfigType"] != System.DBNull.Value)
                    {
                        key = (string)row["packID_ConfigType"];
                        if (key != string.Empty)
                        {
                            // Deleting inside the enumeration and then breaking removes at most
                            // one history row per key on each call.
                            foreach (DataRow row1 in global_data.swHistorytable.AsEnumerable().Where(r => r.Field<string>("Status_int") != "0" && r.Field<string>("packID_ConfigType") == key))
                            {
                                row1.Delete();
                                // Stopping here also avoids reading fields from the row that was
                                // just marked deleted.
                                break;
                            }
                        }
                    }
                }
            }
            dclogger.DebugLog("End of RemoveInvalidApprovalTableRows  method ");
            return dtblResult;
        }

        /** 
        * This method loads software catalog data 
        */
        private static void loadSWcatalogdata()
        {
            // Rebuilds global_data.swCatalogtable from scratch, in this order: load catalog,
            // approval and history files; filter approvals; prune history; merge history with
            // approvals; left-join the catalog with that merge; clear the intermediate tables.
            // Each step depends on the tables the earlier steps fill.
            global_data.swListtable.Clear();
            global_data.swHistorytable.Clear();
            // Approvals are loaded before history, and both are loaded before either join, since
            // the joins read all three tables.
            loadSWListdata();
            loadSWApprovaldata();
            loadSWHistorydata();
            // The old catalog and merge tables are cleared here, although both are replaced by new
            // instances below.
            global_data.swCatalogtable.Clear();
            global_data.swHist_Approvetable.Clear();

            DataTable filteredSwHistorytable = null;
            // The filtered approval rows feed the merge with history below.
            filteredSwHistorytable = RemoveInvalidApprovalTableRows();
            // Called only for its side effect of deleting history rows; its returned table is not
            // used.
            RemoveInvalidHistoryTableRows();
            // History and filtered approvals are merged on the key into one per-package state
            // table.
            global_data.swHist_Approvetable = (sspdatatable)DataTableHelper.JoinTwoDataTablesOnOneColumn(global_data.swHistorytable,
                                                                            filteredSwHistorytable, "PackID_ConfigType",
                                                                            DataTableHelper.JoinType.Merge);
            // A left join keeps every catalog entry, including packages with no history or
            // approval, and adds state columns where a key matches. The result replaces
            // global_data.swCatalogtable with a new instance.
            global_data.swCatalogtable = (sspdatatable)DataTableHelper.JoinTwoDataTablesOnOneColumn(global_data.swListtable,
                                                                                global_data.swHist_Approvetable, "PackID_ConfigType",
                                                                                DataTableHelper.JoinType.Left);
            // The intermediate tables are cleared once the catalog table has been built, so they
            // hold nothing between loads.
            global_data.swListtable.Clear();
            global_data.swHistorytable.Clear();
            global_data.swApprovaltable.Clear();
            global_data.swHist_Approvetable.Clear();
            dclogger.InfoLog("loadSWcatalogdata : Resultant rows count after joining two data tables   :" + global_data.swCatalogtable.Rows.Count.ToString());

        }


        /** 
        * This method converts a software catalog data row to a catalog item 
        */
        private object GetdataItem(DataRow row, object obj)
        {
            // Converts a catalog row to a swCatalog item when obj is a swCatalog. Any other object
            // is returned unchanged.
            if (obj is global_data.swCatalog)
            {
                // Text columns use ToString, so DBNull becomes an empty string. Only packMode and
                // lastOperation fall back to 0 when empty. NewApp, CollID, PackID, PackType,
                // ButtonCode and iOperation must hold numbers, or Convert throws.
                return new global_data.swCatalog
                {
                    AppName = row["AppName"].ToString(),
                    AppDesc = row["AppDesc"].ToString(),
                    AppVendor = row["AppVendor"].ToString(),
                    InstAt = row["InstAt"].ToString(),
                    NewApp = Convert.ToInt32(row["NewApp"].ToString()),
                    last_RequestAt = row["last_RequestAt"].ToString(),
                    last_RespondedAt = row["last_RespondedAt"].ToString(),
                    last_request_reason = row["last_request_reason"].ToString(),
                    Status_int = row["Status_int"].ToString(),
                    Status = row["Status"].ToString(),
                    Action = row["Action"].ToString(),
                    Remarks = row["Remarks"].ToString(),
                    Approval_req = row["Approval_req"].ToString(),
                    PackID_ConfigType = row["PackID_ConfigType"].ToString(),
                    CollID = Convert.ToInt64(row["CollID"].ToString()),
                    PackID = Convert.ToInt64(row["PackID"].ToString()),
                    PackType = Convert.ToInt32(row["PackType"].ToString()),
                    PackVersion = row["packVersion"].ToString(),
                    ButtonCode = Convert.ToInt32(row["ButtonCode"].ToString()),
                    Published_At = row["Published_At"].ToString(),
                    PackageLongTime = row["PackageLongTime"].ToString(),
                    iOperation = Convert.ToInt32(row["iOperation"].ToString()),
                    packMode = row["packMode"].ToString().Equals(string.Empty) ? 0 : Convert.ToInt32(row["packMode"].ToString()),
                    lastOperation = row["lastOperation"].ToString().Equals(string.Empty) ? 0 : Convert.ToInt32(row["lastOperation"].ToString()),
                };
            }

            // Returned as given when it is not a swCatalog, so callers always pass a new swCatalog
            // and cast the result.
            return obj;
        }


        /** 
        * This method copies the request history (request times, reasons and responses) of the given package for the approval windows
        */
        private void GetRequestHistory(string PackID_ConfigType)
        {
            // A new history object is created on every call, so a key with no record leaves the
            // dialogs an empty history with null arrays.
            global_data.requestHistory = new global_data.swRequest_Hist();
            int num_of_rows = global_data.swRequest_HistArray.Length;

            // Scans the whole array. If two entries share a key, the arrays of the later one are
            // kept.
            for (int i = 0; i < num_of_rows; i++)
            {

                string pack_id_configtype = global_data.swRequest_HistArray[i].PackID_ConfigType;
                // Only an exact, case-sensitive key match is copied.
                if (String.Equals(PackID_ConfigType, pack_id_configtype))
                {
                    // The key is set only when RequestAt exists. Each array is copied into a new
                    // one, so the dialogs never hold references to swRequest_HistArray's arrays.
                    if (global_data.swRequest_HistArray[i].RequestAt != null)
                    {
                        global_data.requestHistory.PackID_ConfigType = global_data.swRequest_HistArray[i].PackID_ConfigType;
                        int Number_of_requests = global_data.swRequest_HistArray[i].RequestAt.Length;
                        global_data.requestHistory.RequestAt = new string[Number_of_requests];
                        for (int j = 0; j < Number_of_requests; j++)
                        {
                            global_data.requestHistory.RequestAt[j] = global_data.swRequest_HistArray[i].RequestAt[j];
                        }
                    }
                    if (global_data.swRequest_HistArray[i].Request_Reason != null)
                    {
                        int Number_of_requests = global_data.swRequest_HistArray[i].Request_Reason.Length;
                        global_data.requestHistory.Request_Reason = new string[Number_of_requests];
                        for (int j = 0; j < Number_of_requests; j++)
                        {
                            global_data.requestHistory.Request_Reason[j] = global_data.swRequest_HistArray[i].Request_Reason[j];
                        }
                        // The request count equals the number of reasons copied.
                        global_data.requestHistory.Request_count = Number_of_requests;
                    }
                    if (global_data.swRequest_HistArray[i].RespondedAt != null)
                    {
                        int Number_of_requests = global_data.swRequest_HistArray[i].RespondedAt.Length;
                        global_data.requestHistory.RespondedAt = new string[Number_of_requests];
                        for (int j = 0; j < Number_of_requests; j++)
                        {
                            global_data.requestHistory.RespondedAt[j] = global_data.swRequest_HistArray[i].RespondedAt[j];
                        }
                        // The response count equals the number of response times copied.
                        global_data.requestHistory.Respond_count = Number_of_requests;
                    }
                }
            }
        }

        /** 
        * This method updates the count with in these filter categories status (install, uninstall, approval_requests_status), apps (recently added apps in server and etc)
        * and DaysToUnderSoftwareCatalog category
        * 
        */
        private void UpdateStatusCount(global_data.swCatalog swCatalogobj)
        {
            string Approval_req = swCatalogobj.Approval_req;
            string temp = string.Empty;

            // A package that needs approval and has no status counts as "2" (raise request), the
            // same rule install_Click uses.
            if (string.Equals(Approval_req, "2") && string.Equals(swCatalogobj.Status_int, string.Empty))
            {
                temp = swCatalogobj.Approval_req;
            }
            else
            {
                temp = swCatalogobj.Status_int;
            }

            // Counts the row into the status buckets that the status filter's search conditions
            // also match.
            switch (temp)
            {
                // Status "1" counts as both install and failed, since the failed filter searches
                // Status_int 1.
                case "1": //install failed
                    {
                        global_data.Status_filter_count.status_Install++;
                        global_data.Status_filter_count.status_Failed++;
                        break;
                    }
                case "0":
                    {
                        global_data.Status_filter_count.status_Installed++;
                        break;
                    }
                case "2":
                    {
                        global_data.Status_filter_count.status_Request++;
                        break;
                    }
                case "3":
                    {
                        global_data.Status_filter_count.status_Request_pending++;
                        break;
                    }
                // Approved ("4") counts as approved and also as installable.
                case "4":
                    {
                        global_data.Status_filter_count.status_Request_approved++;
                        global_data.Status_filter_count.status_Install++;
                        break;
                    }
                case "5":
                    {
                        global_data.Status_filter_count.status_Request_rejected++;
                        break;
                    }
                // Empty or unlisted statuses count as installable. Those with ButtonCode 1 also
                // count as pending updates. For example, the statuses "", "0" and "1" with no
                // approval give install 2, installed 1, failed 1 and all 3.
                default:
                    {
                        global_data.Status_filter_count.status_Install++;
                        if (swCatalogobj.ButtonCode == 1)
                        {
                            global_data.Apps_filter_count.Updates_Pending++;
                        }
                        break;
                    }
            }
            // Every row counts in the all-status total.
            global_data.Status_filter_count.status_all++;
        }

        /** 
        * This method updates the count with in these filter categories apps (recently added apps in server and etc) 
        * and DaysToUnderSoftwareCatalog category
        * 
        */
        private void UpdateAppsCount(global_data.swCatalog swCatalogobj)
        {
            // Copies the running total, so UpdateStatusCount must run first for the same row.
            // After the last row the value equals the row count.
            global_data.Apps_filter_count.Apps_all = global_data.Status_filter_count.status_all;
            if (swCatalogobj.NewApp == 1)
            {
                global_data.Apps_filter_count.Apps_Latest++;
            }
            // Mode 1 packages count as uninstallable.
            if (swCatalogobj.packMode == 1)
            {
                global_data.Apps_filter_count.Apps_Uninstall++;
            }
        }


        /** 
        * This method updates the count with in these filter categories DaysToUnderSoftwareCatalog category
        * 
        */
        private void UpdateDaysCount(global_data.swCatalog swcatalogobj)
        {
            // A package without a publish date counts only in the all-days total.
            if (swcatalogobj.PackageLongTime == null || swcatalogobj.PackageLongTime.Equals(""))
            {
                global_data.Days_filter_count.Days_all++;
            }
            else
            {
                DateTime todaysDateTime = DateTime.Now;
                // Convert.ToDateTime reads the short date in the current culture, the same culture
                // that ToShortDateString used when the row was built.
                DateTime PackageDateTime = Convert.ToDateTime(swcatalogobj.PackageLongTime);

                // Whole days between today's date and the package date, ignoring time of day. A
                // package from two days ago gives 2.
                double days_diff = (todaysDateTime.Date - PackageDateTime.Date).TotalDays;
                // Today needs the same calendar date. A future date (negative difference) does not
                // count as today but does fall into every range below.
                if (days_diff < 1 && todaysDateTime.Date == PackageDateTime.Date)
                {
                    global_data.Days_filter_count.Today++;

                }
                // The ranges overlap: a 2-day-old package adds to the 3, 7, 15 and 30-day counts
                // as well as to all.
                if (days_diff <= 3)
                {
                    global_data.Days_filter_count.Last_3_days++;
                }
                if (days_diff <= 7)
                {
                    global_data.Days_filter_count.Last_7_days++;
                }
                if (days_diff <= 15)
                {
                    global_data.Days_filter_count.Last_15_days++;
                }
                if (days_diff <= 30)
                {
                    global_data.Days_filter_count.Last_30_days++;
                }
                global_data.Days_filter_count.Days_all++;
            }
        }

        /** 
        * This method load the values from data table to data grid
        * 
        */
        private void LoadDatatoList()
        {
            // Rebuilds every filter counter from zero and appends each catalog row to
            // swcataloglist. Callers that reload clear swcataloglist first, because this method
            // only appends.
            int num_of_items = global_data.swCatalogtable.Rows.Count;
            // The counters live in global_data, so a reset here also affects any other reader of
            // those values.
            global_data.Status_filter_count.status_all = 0;
            global_data.Status_filter_count.status_Install = 0;
            global_data.Status_filter_count.status_Installed = 0;
            global_data.Status_filter_count.status_Failed = 0;
            global_data.Status_filter_count.status_Request = 0;
            global_data.Status_filter_count.status_Request_approved = 0;
            global_data.Status_filter_count.status_Request_pending = 0;
            global_data.Status_filter_count.status_Request_rejected = 0;

            global_data.Apps_filter_count.Apps_all = 0;
            global_data.Apps_filter_count.Apps_Latest = 0;
            global_data.Apps_filter_count.Apps_Uninstall = 0;
            global_data.Apps_filter_count.Updates_Pending = 0;

            global_data.Days_filter_count.Days_all = 0;
            global_data.Days_filter_count.Today = 0;
            global_data.Days_filter_count.Last_3_days = 0;
            global_data.Days_filter_count.Last_7_days = 0;
            global_data.Days_filter_count.Last_15_days = 0;
            global_data.Days_filter_count.Last_30_days = 0;
            // An empty table leaves every counter at zero and the list unchanged.
            if (num_of_items > 0)
            {
                for (int i = 0; i < num_of_items; i++)
                {
                    DataRow row = global_data.swCatalogtable.Rows[i];
                    var CatalogData = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());

                    // Each item is added to the list and counted in all three filter groups, in
                    // the order the count methods require.
                    swcataloglist.Add(CatalogData);
                    UpdateStatusCount(CatalogData);
                    UpdateAppsCount(CatalogData);
                    UpdateDaysCount(CatalogData);
                }
            }
        }

        /** 
        * This method sync the progress bar in installation thread. It moves the progress bar for a software item.
        */
        private void SetWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            // Long-running loop that marks the active package's row as working each time
            // global_data.setprogressviewnotify is signaled. When the operation is done, it hands
            // over to ResetWorker_DoWork.
            do
            {
                dclogger.InfoLog("SetWorker_DoWork : waiting for setprogressviewnotify");
                // Blocks on the pool thread until a package operation starts.
                global_data.setprogressviewnotify.WaitOne();
                dclogger.InfoLog("SetWorker_DoWork :  setprogressviewnotify event received ");
                // The active key is queued for ResetWorker_DoWork, which dequeues it after the
                // operation to reset the same row.
                if (global_data.activeCollnId != null)
                {
                    // Enqueued before the UI update, so the reset side always has an entry for
                    // this start.
                    global_data.resetqueue.Enqueue(global_data.activeCollnId);
                    dclogger.InfoLog("SetWorker_DoWork : setting progress for unique ID  : " + global_data.activeCollnId);
                    // Start the time-consuming operation.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        // Save the current progress.
                        SetProgress(global_data.activeCollnId);
                    }));
                }
                // Reset so that the next WaitOne blocks until the next start; exceptions are only
                // logged.
                try
                {
                    global_data.setprogressviewnotify.Reset();
                }
                catch (System.InvalidOperationException ex)
                {
                    dclogger.InfoLog(ex.Message);
                }
                catch (Exception ex1)
                {
                    dclogger.InfoLog(ex1.Message);
                }
                dclogger.InfoLog("SetWorker_DoWork :  setprogressviewnotify reset done ");
                dclogger.InfoLog("SetWorker_DoWork :  Waiting for setprogressdonenotify ");
                // Waits until the running operation reports that it is done.
                global_data.setprogressdonenotify.WaitOne();
                dclogger.InfoLog("SetWorker_DoWork :  setprogressdonenotify event received ");
                // Wakes ResetWorker_DoWork to reload the data and reset the row.
                global_data.resetprogressviewnotify.Set(); //this code modified to  synchronization UI list update
                dclogger.InfoLog("SetWorker_DoWork :  resetprogressviewnotify event set ");

            } while (!global_data.exitthread.WaitOne(0));
            // The loop checks exitthread only after a full start/done cycle, so leaving it needs
            // both events as well as the exit signal.
            dclogger.InfoLog("SetWorker_DoWork :  Exitthread event received ");
        }

        /// <summary>
        /// When the worker loop exits, the window closes. The same applies to the three other
        /// workers.
        /// </summary>
        private void SetWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            //queue is empty then we need to exit.
            this.Close();
        }


        /// <summary>
        /// Long-running loop that, after each finished operation, reloads the catalog, rebuilds
        /// filters, pager and buttons, resets the finished row and runs the current search again.
        /// All UI work is marshalled through the Dispatcher.
        /// </summary>
        private void ResetWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            //Note: Its not very safe if you try setting the control.. better create the control always in the form load


            do
            {
                dclogger.InfoLog("ResetWorker_DoWork : waiting for resetprogressviewnotify");
                global_data.resetprogressviewnotify.WaitOne();
                dclogger.InfoLog("ResetWorker_DoWork :  resetprogressviewnotify event received ");

                // Takes the key that SetWorker_DoWork queued when this operation started.
                string lastactivecolld = global_data.resetqueue.Dequeue();
                dclogger.InfoLog("ResetWorker_DoWork : Resetting progress for unique ID  : " + lastactivecolld);
                // The data is reloaded on the UI thread, so the grid and the filters never read
                // it while it is being refilled.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                () =>
                {
                    // The list is cleared first, because LoadDatatoList appends.
                    swcataloglist.Clear();
                    loadSWcatalogdata();
                    LoadDatatoList();
                }));

                // Start the time-consuming operation.
                if (lastactivecolld != null)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        //reloads the filter search drop down values
                        InitializeFilterSearchDropDown(1);
                        // The pager is rebuilt from the reloaded list, with a minimum count of 1.
                        int listcount = swcataloglist.Count;
                        if (swcataloglist.Count == 0)
                        {
                            listcount = 1;
                        }
                        pagenvobj = new pagenavigation(swcataloglist, ref softwarecatalogGrid, new global_data.swCatalog(), listcount);
                        pagenvobj.firstpage();
                        SortDataGrid(softwarecatalogGrid);
                        // All rows are redrawn first, then ResetProgress gives the finished row
                        // its state and re-enables the update button.
                        updateGridButtons();
                        // Uses the key taken from the queue, not the current activeCollnId, which
                        // may already point at the next package.
                        ResetProgress(lastactivecolld);
                        // The search, and with it the chosen filters, is run again on the
                        // reloaded data (also when the search text is empty).
                        search.RaiseSearchEvent();

                    }));
                }

                // Reset so that the loop waits for the next completion.
                try
                {
                    global_data.resetprogressviewnotify.Reset();
                }
                catch (System.InvalidOperationException ex)
                {
                    dclogger.InfoLog(ex.Message);
                }
                catch (Exception ex1)
                {
                    dclogger.InfoLog(ex1.Message);
                }
                dclogger.InfoLog("ResetWorker_DoWork:  resetprogressviewnotify reset done ");
            }
            while (!global_data.exitthread.WaitOne(0));
            dclogger.InfoLog("ResetWorker_DoWork :  Exitthread event received ");
        }

        private void ResetWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            //queue is empty then we need to exit.
            this.Close();
        }

        /// <summary>
        /// Long-running loop that reloads everything when global_data.Updatecatalognotify is
        /// signaled after a catalog update. Afterwards it queues every approved package for
        /// installation.
        /// </summary>
        private void TableupdateWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            //Note: Its not very safe if you try setting the control.. better create the control always in the form load
            do
            {
                dclogger.InfoLog("TableupdateWorker_DoWork : waiting for Updatecatalognotify");
                // FirstExection_DoWork and UIDExectionworker_DoWork can wait on the same event and
                // also reset it.
                global_data.Updatecatalognotify.WaitOne();
                dclogger.InfoLog("TableupdateWorker_DoWork:  Updatecatalognotify event received ");
                // The whole reload runs on the UI thread, so the grid never reads the tables while
                // they are being refilled.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                () =>
                {
                    swcataloglist.Clear();
                    global_data.swListtable.Clear();
                    global_data.swHistorytable.Clear();
                    loadSWcatalogdata();
                    LoadDatatoList();

                    //reloads the filter search drop down values
                    InitializeFilterSearchDropDown(1);
                    // The grid items are cleared before a new pager fills them from the reloaded
                    // list.
                    softwarecatalogGrid.Items.Clear();
                    int listcount = swcataloglist.Count;
                    if (swcataloglist.Count == 0)
                    {
                        listcount = 1;
                    }
                    pagenvobj = new pagenavigation(swcataloglist, ref softwarecatalogGrid, new global_data.swCatalog(), listcount);
                    pagenvobj.firstpage();
                    SortDataGrid(softwarecatalogGrid);
                    // Refreshes the last access label from the registry.
                    UpdateLastCatalogAccessTime();
                    // Shows the update button again, which update_Click hid when the update
                    // started.
                    update_button.Visibility = Visibility.Visible;
                    search.RaiseSearchEvent();
                }));
                // Reset so that the next update is needed to wake the loop again.
                try
                {
                    global_data.Updatecatalognotify.Reset();
                }
                catch (System.InvalidOperationException ex)
                {
                    dclogger.InfoLog(ex.Message);
                }
                catch (Exception ex1)
                {
                    dclogger.InfoLog(ex1.Message);
                }
                dclogger.InfoLog("TableupdateWorker_DoWork:  Updatecatalognotify event set ");
                // Approved requests ("4") are queued for installation after each catalog update.
                // The filter compares the text column with the number 4, so DataTable converts the
                // value for the comparison.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                () =>
                {
                    //push approved packages to installation queue
                    foreach (System.Data.DataRow row in global_data.swCatalogtable.Select("Status_int = 4"))
                    {
                        var CatalogData = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());

                        global_data.installqueue.Enqueue(CatalogData.PackID_ConfigType);
                    }
                    updateGridButtons();
                }));
            }
            while (!global_data.exitthread.WaitOne(0));
            dclogger.InfoLog("TableupdateWorker_DoWork :  Exitthread event received ");
        }

        /// <summary>
        /// This RunWorkerCompleted handler has the same name as the DoWork method. The
        /// RunWorkerCompletedEventArgs parameter makes it a separate overload, and the delegate
        /// type chooses between them.
        /// </summary>
        private void TableupdateWorker_DoWork(object Sender, RunWorkerCompletedEventArgs e)
        {
            //queue is empty then we need to exit.
            this.Close();
        }

        /** 
        * This method updates the catalog and the request button when a request, resend or cancel operation is started, completed or failed.
        */
        private void RequestNotificationworker_DoWork(object Sender, DoWorkEventArgs e)
        {
            // Long-running loop that reacts to request, resend and cancel progress. It reads
            // Request_cancel_RtnValue each time global_data.Request_cancel_notify is signaled,
            // changes the row status and the stored button, and sets or clears
            // Request_cancel_active.
            do
            {
                dclogger.InfoLog("RequestNotificationworker_DoWork : waiting for Updatecatalognotify");
                // Blocks until the request dialogs or their handlers report a new state.
                global_data.Request_cancel_notify.WaitOne();
                dclogger.InfoLog("RequestNotificationworker_DoWork:  Updatecatalognotify event received ");
                // A new request or a resend has started. The row is set to "20" and the button
                // becomes a disabled Requesting label.
                if (Request_cancel_RtnValue == REQUEST_STARTED || Request_cancel_RtnValue == RESEND_REQUEST_STARTED)
                {
                    // Set before the UI changes, so install_Click refuses another request dialog
                    // at once.
                    Request_cancel_active = true;
                    // Exact-key match through a LIKE filter without wildcards.
                    foreach (System.Data.DataRow row in global_data.swCatalogtable.Select("PackID_ConfigType like '" + Request_cancel_PackID_ConfigType + "'"))
                    {
                        row["Status_int"] = status_requesting;
                        // AcceptChanges puts the row into the Unchanged state, which SetModified
                        // needs, so the row ends up marked modified with the new status.
                        global_data.swCatalogtable.AcceptChanges(); //To handle the scenario where the Install status is shown somewhere in between the prog
                        row.SetModified();
                    }
                    // The button belongs to the UI thread, so it is changed through the
                    // Dispatcher.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        {
                            Request_cancel_Button.Content = global_data.RequestingbuttonName;
                            // Turning off hit testing stops the button from taking clicks until a
                            // result arrives.
                            Request_cancel_Button.IsHitTestVisible = false;
                        }
                    }));
                }
                else if (Request_cancel_RtnValue == REQUEST_SUCCESS ||  Request_cancel_RtnValue == CANCEL_REQUEST_SUCCESS ||  Request_cancel_RtnValue == RESEND_REQUEST_SUCCESS)
                {
                    // Any success reloads the catalog from the files on the UI thread and rebuilds
                    // the filter counts. The busy flag is cleared afterwards.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        swcataloglist.Clear();
                        global_data.swListtable.Clear();
                        global_data.swHistorytable.Clear();
                        loadSWcatalogdata();
                        LoadDatatoList();
                        //reloads the filter search drop down values
                        InitializeFilterSearchDropDown(1);
                    }));
                    // Cleared only after the reload returns, so a new dialog cannot open on old
                    // data.
                    Request_cancel_active = false;
                }
                else if (Request_cancel_RtnValue == REQUEST_FAILED)
                {
                    // A failed request returns the row to "2" and the button to Raise Request,
                    // clickable again.
                    foreach (System.Data.DataRow row in global_data.swCatalogtable.Select("PackID_ConfigType like '" + Request_cancel_PackID_ConfigType + "'"))
                    {
                        row["Status_int"] = "2";
                        global_data.swCatalogtable.AcceptChanges(); //To handle the scenario where the Install status is shown somewhere in between the prog
                        row.SetModified();
                    }
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        {
                            // Button text and clickability are restored before all rows are
                            // redrawn.
                            Request_cancel_Button.Content = global_data.raiserequestbuttonName;
                            Request_cancel_Button.IsHitTestVisible = true;
                            updateGridButtons();
                        }
                    }));
                    Request_cancel_active = false;
                }
                else if (Request_cancel_RtnValue == CANCEL_REQUEST_STARTED)
                {
                    // A cancel has started. The row is set to "21" and the button becomes a
                    // disabled Cancelling label.
                    Request_cancel_active = true;
                    foreach (System.Data.DataRow row in global_data.swCatalogtable.Select("PackID_ConfigType like '" + Request_cancel_PackID_ConfigType + "'"))
                    {
                        // "21" is status_cancelling, which updateGridButtons shows with the
                        // Requested style.
                        row["Status_int"] = status_cancelling;
                        global_data.swCatalogtable.AcceptChanges(); //To handle the scenario where the Install status is shown somewhere in between the prog
                        row.SetModified();
                    }
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        {
                            Request_cancel_Button.Content = global_data.CancellingbuttonName;
                            Request_cancel_Button.IsHitTestVisible = false;
                        }
                    }));
                }
                else if (Request_cancel_RtnValue == CANCEL_REQUEST_FAILED)
                {
                    // A failed cancel leaves the request pending: the row goes back to "3" and the
                    // button shows Requested.
                    foreach (System.Data.DataRow row in global_data.swCatalogtable.Select("PackID_ConfigType like '" + Request_cancel_PackID_ConfigType + "'"))
                    {
                        // "3" is the pending-request code.
                        row["Status_int"] = "3";
                        global_data.swCatalogtable.AcceptChanges(); //To handle the scenario where the Install status is shown somewhere in between the prog
                        row.SetModified();
                    }
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        {
                            Request_cancel_Button.Content = global_data.requestedbuttonName;
                            Request_cancel_Button.IsHitTestVisible = true;
                            updateGridButtons();
                        }
                    }));
                    Request_cancel_active = false;
                }
                else if (Request_cancel_RtnValue == RESEND_REQUEST_FAILED)
                {
                    // A failed resend leaves the request rejected: the row goes back to "5" and
                    // the button shows Rejected.
                    foreach (System.Data.DataRow row in global_data.swCatalogtable.Select("PackID_ConfigType like '" + Request_cancel_PackID_ConfigType + "'"))
                    {
                        row["Status_int"] = "5";
                        global_data.swCatalogtable.AcceptChanges(); //To handle the scenario where the Install status is shown somewhere in between the prog
                        row.SetModified();
                    }
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        {
                            Request_cancel_Button.Content = global_data.rejectedbuttonName;
                            Request_cancel_Button.IsHitTestVisible = true;
                            updateGridButtons();
                        }
                    }));
                    Request_cancel_active = false;
                }
                // Reset so that the loop waits for the next notification, whatever code was
                // handled.
                try
                {
                    global_data.Request_cancel_notify.Reset();
                }
                catch (System.InvalidOperationException ex)
                {
                    dclogger.InfoLog(ex.Message);
                }
                catch (Exception ex1)
                {
                    dclogger.InfoLog(ex1.Message);
                }
                dclogger.InfoLog("RequestNotificationworker_DoWork:  Updatecatalognotify event set ");
            }
            while (!global_data.exitthread.WaitOne(0));
            dclogger.InfoLog("RequestNotificationworker_DoWork :  Exitthread event received ");
        }

        /// <summary>
        /// Completion overload for the request worker, chosen through
        /// RunWorkerCompletedEventHandler. It closes the window.
        /// </summary>
        private void RequestNotificationworker_DoWork(object Sender, RunWorkerCompletedEventArgs e)
        {
            //queue is empty then we need to exit.
            this.Close();
        }


        /** 
        * This method initiates and run back ground threads such as update catalog, setworker(to sync the progress bar on the operation status event), 
        * resetworker(to reset the progress bar) when ever there is installation is completed, action mode change is completed and etc
        */
        private void UIlistener()
        {
            // code to conduct Software catlog update worker thread
            var setworker = new BackgroundWorker();
            // Each worker runs one endless event loop on a pool thread. Each one's
            // RunWorkerCompleted handler closes the window when its loop ends.
            var resetworker = new BackgroundWorker();
            var Tableupdateworker = new BackgroundWorker();
            var RequestNotificationworker = new BackgroundWorker();
            setworker.WorkerSupportsCancellation = true;
            // SetWorker_DoWork marks rows as working when an operation starts.
            setworker.DoWork += new DoWorkEventHandler(SetWorker_DoWork);
            // what to do when worker completes its task (notify the user)
            setworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SetWorker_RunCompleted);
            // Newly created workers are never busy, so each RunWorkerAsync call starts its loop.
            if (!setworker.IsBusy)
            {
                setworker.RunWorkerAsync();
            }
            else
            {
                Console.WriteLine("Exception");
            }
            dclogger.InfoLog("UIlistener :  setworker Thread started.. ");

            resetworker.WorkerSupportsCancellation = true;
            resetworker.DoWork += new DoWorkEventHandler(ResetWorker_DoWork);
            // what to do when worker completes its task (notify the user)
            resetworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ResetWorker_RunCompleted);
            if (!resetworker.IsBusy)
            {
                resetworker.RunWorkerAsync();
            }
            else
            {
                Console.WriteLine("Exception");
            }
            dclogger.InfoLog("UIlistener :  resetworker Thread started.. ");

            Tableupdateworker.WorkerSupportsCancellation = true;
            // TableupdateWorker_DoWork reloads after catalog updates. Its completion handler is
            // the overload with the same name.
            Tableupdateworker.DoWork += new DoWorkEventHandler(TableupdateWorker_DoWork);
            // what to do when worker completes its task (notify the user)
            Tableupdateworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(TableupdateWorker_DoWork);
            if (!Tableupdateworker.IsBusy)
            {
                Tableupdateworker.RunWorkerAsync();
            }
            else
            {
                Console.WriteLine("Exception");
            }
            RequestNotificationworker.WorkerSupportsCancellation = true;
            // RequestNotificationworker_DoWork follows request, resend and cancel results.
            RequestNotificationworker.DoWork += new DoWorkEventHandler(RequestNotificationworker_DoWork);
            // what to do when worker completes its task (notify the user)
            RequestNotificationworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RequestNotificationworker_DoWork);
            if (!RequestNotificationworker.IsBusy)
            {
                RequestNotificationworker.RunWorkerAsync();
            }
            else
            {
                Console.WriteLine("Exception");
            }
            dclogger.InfoLog("UIlistener :  Tableupdateworker Thread started.. ");
        }


        /** 
        * This method sorts application catalog column
        * 
        */
        private static void SortDataGrid(DataGrid dataGrid, int columnIndex = 0, ListSortDirection sortDirection = ListSortDirection.Ascending)
        {
            // Sorts the grid's item view by the column's SortMemberPath and updates the header
            // arrows. The defaults sort column 0 (AppName) ascending.
            var column = dataGrid.Columns[columnIndex];

            // Clear current sort descriptions
            dataGrid.Items.SortDescriptions.Clear();

            // Add the new sort description
            dataGrid.Items.SortDescriptions.Add(new SortDescription(column.SortMemberPath, sortDirection));

            // Apply sort
            foreach (var col in dataGrid.Columns)
            {
                // Every arrow is cleared first so that only the sorted column shows one.
                col.SortDirection = null;
            }
            // Set after the clearing loop so the chosen column keeps its direction.
            column.SortDirection = sortDirection;

            // Refresh items to display sort
            dataGrid.Items.Refresh();
        }

        /** 
        * This method escapes a value so that it is matched literally inside a LIKE filter expression
        */
        private static string EscapeLikeValue(string value)
        {
            // Makes a keyword safe to place inside a LIKE pattern of a DataTable filter. A null
            // keyword is returned as null.
            if (value == null)
            {
                return value;
            }
            // The builder starts at the input length, and each escaped character adds two more
            // characters.
            StringBuilder escaped = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                // Wildcard and bracket characters are wrapped in brackets so they match literally.
                // For example, "50% [beta]" becomes "50[%] [[]beta[]]".
                if (c == '*' || c == '%' || c == '[' || c == ']')
                {
                    escaped.Append('[').Append(c).Append(']');
                }
                else if (c == '\'')
                {
                    // A single quote is doubled so it cannot end the quoted pattern: "it's"
                    // becomes "it''s".
                    escaped.Append("''");
                }
                else
                {
                    escaped.Append(c);
                }
            }
            return escaped.ToString();
        }

        /** 
         * Filter and search operation on software catalog are implemeneted on below twelve searches, 'remarks', 'Status', 'Installed_on', 'Vendor',
         * 'Applications', 'Applications Description', 'All Columns', 'Package Version', 'Date', 'Status Filter', 'App Type Filter' and 'Time Duration'
         * based on search name (for example: Remarks) and keyword entered (for example: incompatible) below code performs search on the data in application catalog, 
         * then datagrid is cleaned and it is updated with search results, search results can be status of operations such as installed, install failed and etc
         */
        private void search_TextChanged(object sender, RoutedEventArgs e)
        {
            // Runs the search in the chosen column, applies one filter, and reloads the grid with
            // the result. Any exception shows a message and adds every catalog row to the grid.
            try
            {
                // A null cast, from an event that is not a SearchEventArgs, throws on the next
                // line and ends in the catch block.
                SearchEventArgs eventArgs = e as SearchEventArgs;
                // Nothing happens until the search box has at least one key configured.
                if (eventArgs.Keys.Count != 0)
                {
                    DataRow[] rows = null;
                    // The search pager is given the full list's count (at least 1), not the result
                    // count, and UpdatePageValues recalculates it further down.
                    int listcount = swcataloglist.Count;
                    if (swcataloglist.Count == 0)
                    {
                        listcount = 1;
                    }
                    // srhpagenvobj is rebuilt over swsearchcataloglist, which is refilled below.
                    srhpagenvobj = new pagenavigation(swsearchcataloglist, ref softwarecatalogGrid, new global_data.swCatalog(), listcount);
                    string colname = eventArgs.Keys[0];
                    // An empty keyword searches the first database column, and like '%%' then
                    // matches every non-null value in it.
                    if (String.IsNullOrWhiteSpace(eventArgs.Keyword))
                    {
                        colname = global_data.swCatalogdbcolumns[0];
                    }
                    dclogger.InfoLog("search_TextChanged : Search column and keyword are  " + colname + "  " + eventArgs.Keyword);
                    // The Status_int key is searched in the readable Status column instead, so
                    // words such as "failed" match.
                    if (string.Equals(colname, "Status_int") == true) //display search result on Status when Status_int is selected from the dropdown
                    {
                        colname = "Status";
                    }
                    // Used only in the Select filters. The day loops compare the raw keyword with
                    // Contains.
                    string like_keyword = EscapeLikeValue(eventArgs.Keyword);
                    List<DataRow> listOfRows = new List<DataRow>();

                    // The three selected items carry the filter codes. If any combo has no
                    // selection, nothing is searched and the grid is left unchanged.
                    ComboBoxPair objstatusFilterPair = (ComboBoxPair)status_filter.SelectedItem;
                    ComboBoxPair objAppsFilterPair = (ComboBoxPair)Apps_filter.SelectedItem;
                    ComboBoxPair objDaysFilterPair = (ComboBoxPair)Days_filter.SelectedItem;
                    // Only one filter is applied at a time. The branch for a filter runs when the
                    // other two are on "all", and any combination of two or more filters falls
                    // through to a keyword-only search.
                    if (objstatusFilterPair != null && objAppsFilterPair != null && objDaysFilterPair != null)
                    {
                        // Apps and days are on "all", so the status filter decides the condition.
                        if (String.Equals(objAppsFilterPair.Status_Value, Apps_all) && String.Equals(objDaysFilterPair.Status_Value, Days_all))
                        {
                            // All statuses: keyword condition only.
                            if (String.Equals(objstatusFilterPair.Status_Value, status_all))
                            {
                                rows = global_data.swCatalogtable.Select(colname + " like '%" + like_keyword + "%'");
                            }

                            else if (String.Equals(objstatusFilterPair.Status_Value, status_install_failed))
                            {
                                // The failed filter code "6" searches Status_int 1, the code that
                                // UpdateStatusCount counts as failed.
                                rows = global_data.swCatalogtable.Select(colname + " like '%" + like_keyword + "%' AND Status_int = 1");
                            }
                            else if (String.Equals(objstatusFilterPair.Status_Value, status_install))
                            {
                                // Installable means status 1, approved 4, or no status on a
                                // package that needs no approval, the same rows UpdateStatusCount
                                // counts as install.
                                rows = global_data.swCatalogtable.Select(colname + " like '%" + like_keyword + "%' AND " + "(Status_int = " + objstatusFilterPair.Status_Value + " OR Status_int = 4 OR " + "([Status_int] is null AND Approval_req" + " <> 2))");
                            }
                            else if (String.Equals(objstatusFilterPair.Status_Value, status_raiserequest))
                            {
                                // Raise request needs Approval_req 2 and a status of "2" or none.
                                rows = global_data.swCatalogtable.Select(colname + " like '%" + like_keyword + "%' AND Approval_req = " + objstatusFilterPair.Status_Value + " AND (Status_int = " + objstatusFilterPair.Status_Value + " OR " + "[Status_int] is null)");
                            }
                            else
                            {
                                // Installed, pending, approved and rejected match their code
                                // directly: 0, 3, 4 or 5.
                                rows = global_data.swCatalogtable.Select(colname + " like '%" + like_keyword + "%' AND Status_int = " + objstatusFilterPair.Status_Value);
                            }

                        }

                        else if (String.Equals(objstatusFilterPair.Status_Value, status_all) && String.Equals(objDaysFilterPair.Status_Value, Days_all))
                        {
                            // Status and days are on "all", so the apps filter decides.
                            if (String.Equals(objAppsFilterPair.Status_Value, Apps_all))
                            {
                                rows = global_data.swCatalogtable.Select(colname + " like '%" + like_keyword + "%'");
                            }

                            else if (String.Equals(objAppsFilterPair.Status_Value, Apps_Latest))
                            {
                                // Latest apps are rows with NewApp 1.
                                rows = global_data.swCatalogtable.Select(colname + " like '%" + like_keyword + "%' AND NewApp = " + "1");
                            }
                            else if (String.Equals(objAppsFilterPair.Status_Value, Updates_Pending))
                            {
                                // Pending updates are rows with ButtonCode 1 that also meet an
                                // installable-status condition like the one the install filter
                                // uses.
                                rows = global_data.swCatalogtable.Select(colname + " like '%" + like_keyword + "%' AND ButtonCode = " + "1" + " AND " + "(Status_int = " + objstatusFilterPair.Status_Value + " OR Status_int = 4 OR " + "([Status_int] is null AND Approval_req" + " <> 2))");
                            }
                            else
                            {
                                // The uninstall filter shows mode 1 packages.
                                rows = global_data.swCatalogtable.Select(colname + " like '%" + like_keyword + "%' AND packMode = " + "1"); // for Apps_Uninstall data
                            }
                        }

                        else if (String.Equals(objstatusFilterPair.Status_Value, status_all) && String.Equals(objAppsFilterPair.Status_Value, Apps_all))
                        {
                            // Status and apps are on "all", so the days filter decides. Date
                            // ranges are checked row by row instead of through Select.
                            rows = null;
                            DateTime todaysDateTime = DateTime.Now;

                            if (String.Equals(objDaysFilterPair.Status_Value, Days_all))
                            {
                                rows = global_data.swCatalogtable.Select(colname + " like '%" + like_keyword + "%'");
                            }
                            else if (String.Equals(objDaysFilterPair.Status_Value, Days_today))
                            {
                                todaysDateTime.ToShortDateString();
                                // Only rows with a publish date are checked. The keyword must
                                // appear in the chosen column, compared case-insensitively.
                                foreach (System.Data.DataRow row in global_data.swCatalogtable.Rows)
                                {
                                    // The type name check skips DBNull values, which have no date
                                    // to parse.
                                    if (!row["PackageLongTime"].GetType().ToString().ToLower().Equals("system.dbnull"))
                                    {
                                        if (row["PackageLongTime"] != null || !row["PackageLongTime"].ToString().Equals(""))
                                        {
                                            // A plain substring test with the unescaped keyword,
                                            // since this is not a LIKE filter.
                                            if (row[colname].ToString().ToLower().Contains(eventArgs.Keyword.ToLower()))
                                            {
                                                // PackageLongTime holds a date with midnight time,
                                                // parsed in the current culture.
                                                DateTime Package_DateTime = DateTime.Parse(row["PackageLongTime"].ToString());
                                                // Compared with the current time minus one day. At
                                                // 10:00, a package dated today passes, while one
                                                // dated yesterday (00:00) is earlier than yesterday
                                                // 10:00 and fails.
                                                if (Package_DateTime > todaysDateTime.AddDays(-1))
                                                {
                                                    listOfRows.Add(row);
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                            else if (String.Equals(objDaysFilterPair.Status_Value, Last_3_days))
                            {
                                // Same checks with a three-day window. At 10:00, packages dated
                                // today, yesterday and the day before pass, and one dated three
                                // days ago fails.
                                foreach (System.Data.DataRow row in global_data.swCatalogtable.Rows)
                                {
                                    if (!row["PackageLongTime"].GetType().ToString().ToLower().Equals("system.dbnull"))
                                    {
                                        if (row["PackageLongTime"] != null || !row["PackageLongTime"].ToString().Equals(""))
                                        {
                                            if (row[colname].ToString().ToLower().Contains(eventArgs.Keyword.ToLower()))
                                            {
                                                // The window starts at the current time minus 3
                                                // days, so a date at midnight on the third day back
                                                // falls before it unless the search runs exactly at
                                                // midnight.
                                                if (DateTime.Parse(row["PackageLongTime"].ToString()) > todaysDateTime.AddDays(-3))
                                                {
                                                    listOfRows.Add(row);
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                            else if (String.Equals(objDaysFilterPair.Status_Value, Last_7_days))
                            {
                                foreach (System.Data.DataRow row in global_data.swCatalogtable.Rows)
                                {
                                    if (!row["PackageLongTime"].GetType().ToString().ToLower().Equals("system.dbnull"))
                                    {
                                        if (row["PackageLongTime"] != null || !row["PackageLongTime"].ToString().Equals(""))
                                        {
                                            if (row[colname].ToString().ToLower().Contains(eventArgs.Keyword.ToLower()))
                                            {
                                                DateTime Package_DateTime = DateTime.Parse(row["PackageLongTime"].ToString());
                                                if (Package_DateTime > todaysDateTime.AddDays(-7))
                                                {
                                                    listOfRows.Add(row);
                                                }

                                            }
                                        }
                                    }
                                }
                            }

                            else if (String.Equals(objDaysFilterPair.Status_Value, Last_15_days))
                            {
                                foreach (System.Data.DataRow row in global_data.swCatalogtable.Rows)
                                {
                                    if (!row["PackageLongTime"].GetType().ToString().ToLower().Equals("system.dbnull"))
                                    {
                                        if (row["PackageLongTime"] != null || !row["PackageLongTime"].ToString().Equals(""))
                                        {
                                            if (row[colname].ToString().ToLower().Contains(eventArgs.Keyword.ToLower()))
                                            {
                                                DateTime Package_DateTime = DateTime.Parse(row["PackageLongTime"].ToString());
                                                if (Package_DateTime > todaysDateTime.AddDays(-15))
                                                {
                                                    listOfRows.Add(row);
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                            else // Last_30_days
                            {
                                foreach (System.Data.DataRow row in global_data.swCatalogtable.Rows)
                                {
                                    if (!row["PackageLongTime"].GetType().ToString().ToLower().Equals("system.dbnull"))
                                    {
                                        if (row["PackageLongTime"] != null || !row["PackageLongTime"].ToString().Equals(""))
                                        {
                                            if (row[colname].ToString().ToLower().Contains(eventArgs.Keyword.ToLower()))
                                            {
                                                DateTime Package_DateTime = DateTime.Parse(row["PackageLongTime"].ToString());
                                                if (Package_DateTime > todaysDateTime.AddDays(-30))
                                                {
                                                    listOfRows.Add(row);
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }

                        else
                        {
                            // Two or more filters set: only the keyword is applied.
                            rows = global_data.swCatalogtable.Select(colname + " like '%" + like_keyword + "%'");
                        }

                        // Grid items and the search list are cleared here, so a combo that has no
                        // selection never reaches this point.
                        softwarecatalogGrid.Items.Clear();
                        swsearchcataloglist.Clear();
                        // Select results come first, then rows collected by the day loops. Each
                        // search path fills only one of the two.
                        if (rows != null)
                        {
                            if (rows.Length != 0)
                            {

                                foreach (DataRow row in rows)
                                {
                                    var Filtered_CatalogData = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());
                                    softwarecatalogGrid.Items.Add(Filtered_CatalogData);
                                    swsearchcataloglist.Add(Filtered_CatalogData);
                                }
                            }
                        }

                        // Rows collected in the day loops are converted and added the same way.
                        if (listOfRows.Count > 0)
                        {
                            foreach (DataRow row in listOfRows)
                            {
                                var Filtered_CatalogData = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());
                                softwarecatalogGrid.Items.Add(Filtered_CatalogData);
                                swsearchcataloglist.Add(Filtered_CatalogData);
                            }
                        }
                        if (rows != null)
                        {
                            dclogger.InfoLog("search_TextChanged : No. of items returned after search :  " + rows.Length);
                        }
                        dclogger.InfoLog("search_TextChanged : No. of items returned after search extented :  " + listOfRows.Count);
                        // Recalculates the pages for the new result set before showing the first
                        // page.
                        srhpagenvobj.UpdatePageValues();
                        srhpagenvobj.firstpage();
                        SortDataGrid(softwarecatalogGrid);
                        // Redraws the buttons of the newly shown rows, since their controls were
                        // just created.
                        updateGridButtons();
                    }
                }
            }
            catch (Exception)
            {
                // Reached from bad filter input, such as an unparsable date. The fallback adds
                // every catalog row without clearing the grid first.
                MessageBox.Show("Error while processing the filter !");
                // The same rows also go into swsearchcataloglist so that the pager stays in step
                // with the grid.
                foreach (System.Data.DataRow row in global_data.swCatalogtable.Rows)
                {
                    var Filtered_CatalogData = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());
                    softwarecatalogGrid.Items.Add(Filtered_CatalogData);
                    swsearchcataloglist.Add(Filtered_CatalogData);
                }
            }
        }

        /** 
        * This method updates, performs search on software catalog when ever there changes is status filter
        * 
        */
        private void status_filter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs the search again with the current keyword, so the new status filter applies at
            // once.
            search.RaiseSearchEvent();
        }

        /** 
        * This method updates, performs search on software catalog when ever there changes is application filter
        * 
        */
        private void Apps_filter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same for the apps filter.
            search.RaiseSearchEvent();
        }

        /** 
        * This method updates, performs search on software catalog when ever there changes is DaysToUnderSoftwareCatalog category
        * 
        */
        private void Days_filter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same for the days filter.
            search.RaiseSearchEvent();
        }

        /** 
        * This method updates the buttons and combo boxes of every row in the application catalog according to the row status,
        * queued packages show the queued button and the active installation shows the progress bar
        * 
        */
        private void updateGridButtons()
        {
            // Goes over every grid item and sets its action controls by hand: the active package
            // gets a progress bar and queued packages get the Queued label. Other rows follow
            // their latest table status and last operation.
            int num_of_rows = this.softwarecatalogGrid.Items.Count;
            DataGridRow gridrow = new DataGridRow();
            bool isqueued = false;
            // Computed once before the loop, so a change to the queue during the loop is not seen.
            if (global_data.installqueue.Count > 0)
            {
                isqueued = true;
            }
            // The active key is compared as a string on each row.
            var PackID_ConfigType = global_data.activeCollnId;
            dclogger.InfoLog("updateGridButtons : Installion in progress.. so update button status..");
            // The row container can be null when it has not been generated. UpdateLayout and
            // ScrollIntoView create it, so the grid may scroll while this runs.
            for (int i = 0; i < num_of_rows; i++)
            {
                // Items are the rows of the current page as filled by the pager.
                gridrow = (DataGridRow)(softwarecatalogGrid.ItemContainerGenerator.ContainerFromIndex(i));
                // A second lookup after scrolling. If it is still null, the row is skipped.
                if (gridrow == null)
                {
                    softwarecatalogGrid.UpdateLayout();
                    softwarecatalogGrid.ScrollIntoView(softwarecatalogGrid.Items[i]);
                    gridrow = (DataGridRow)(softwarecatalogGrid.ItemContainerGenerator.ContainerFromIndex(i));
                }
                if (gridrow != null && gridrow.Item != null)
                {
                    global_data.swCatalog t = (global_data.swCatalog)gridrow.Item;

                    // The active package's row is set to working through SetProgress.
                    if (global_data.activeCollnId != null && string.Compare(t.PackID_ConfigType, global_data.activeCollnId.ToString()) == 0)
                    {
                        dclogger.InfoLog("updateGridButtons : Active installation  :  " + t.PackID_ConfigType);
                        SetProgress(t.PackID_ConfigType);
                    }
                    // The queued check and the status branches below run for the active row too.
                    if (t.PackID_ConfigType != null)
                    {
                        // Queued rows get only the Queued label and style; the rest of their state
                        // is untouched.
                        if (isqueued && (global_data.installqueue.isFound(t.PackID_ConfigType)))
                        {
                            dclogger.InfoLog("updateGridButtons : Queued installation  :  " + t.PackID_ConfigType);
                            DataGridCell button = DataGridExtensions.GetCell(softwarecatalogGrid, gridrow, 7);
                            if (button != null)
                            {
                                Button button1 = (Button)DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                                button1.Content = queuebuttonName;
                                Style queuedInstallButtonStyle = (Style)System.Windows.Application.Current.Resources["QueueButton"];
                                button1.Style = queuedInstallButtonStyle;
                            }
                        }
                        else
                        {
                            // Defaults used when the key has no table row: an empty status sends
                            // the row to the else branch, which changes only mode 1 rows.
                            string Status_int = string.Empty;
                            string Approval_req = string.Empty;
                            int pack_mode_local = 0;
                            int lastOperation = 0;
                            // The latest values come from the table, not the bound item. If
                            // several rows match, the last one wins.
                            foreach (System.Data.DataRow row in global_data.swCatalogtable.Select("PackID_ConfigType like '" + t.PackID_ConfigType + "'"))
                            {
                                global_data.swCatalog swCatalogobj = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());
                                Status_int = swCatalogobj.Status_int;
                                pack_mode_local = swCatalogobj.packMode;
                                lastOperation = swCatalogobj.lastOperation;
                                Approval_req = swCatalogobj.Approval_req;
                            }
                            // The action cell is fetched once; most branches check it for null
                            // before use.
                            DataGridCell button = DataGridExtensions.GetCell(softwarecatalogGrid, gridrow, 7);
                            // A non-empty status picks a case. An empty status means the package
                            // has never run.
                            if (Status_int != string.Empty)
                            {
                                switch (Status_int)
                                {
                                    // Installed after an install or a modify shows the combo.
                                    // After an uninstall it shows a button: Uninstall
                                    // (InstalledButton style) for mode 1, Install for the other
                                    // modes.
                                    case "0": // Installed
                                        if (button != null)
                                        {
                                            // Install and modify results share the combo view.
                                            if (lastOperation == global_data.ins_operation || lastOperation == global_data.mode_operation)
                                            {
                                                activeButton = DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                                                activeButton.Visibility = System.Windows.Visibility.Hidden;
                                                activeCombo = DataGridExtensions.GetVisualChild<System.Windows.Controls.ComboBox>(button);
                                                activeCombo.ItemsSource = GetComboSource(pack_mode_local);
                                                activeCombo.SelectedIndex = 0;
                                                activeCombo.Visibility = System.Windows.Visibility.Visible;
                                            }
                                            else if (lastOperation == global_data.unins_operation)
                                            {
                                                // The combo is reset and hidden before the button is
                                                // shown.
                                                activeCombo = DataGridExtensions.GetVisualChild<System.Windows.Controls.ComboBox>(button);
                                                activeCombo.ItemsSource = GetComboSource(pack_mode_local);
                                                activeCombo.SelectedIndex = 0;
                                                activeCombo.Visibility = System.Windows.Visibility.Hidden;
                                                activeButton = DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                                                activeButton.Visibility = System.Windows.Visibility.Visible;
                                                if (pack_mode_local == 1)
                                                {
                                                    activeButton.Content = global_data.uninstallbuttonName;
                                                    Style InstalledButtonStyle = (Style)System.Windows.Application.Current.Resources["InstalledButton"];
                                                    activeButton.Style = InstalledButtonStyle;
                                                }
                                                else
                                                {
                                                    activeButton.Content = global_data.installbuttonName;
                                                    Style CompletedButtonStyle = (Style)System.Windows.Application.Current.Resources["InstallButton"];
                                                    activeButton.Style = CompletedButtonStyle;
                                                }
                                                
                                            }
                                        }
                                        break;
                                    // "20" (requesting) shares the request view with "2". Only the
                                    // label differs: Raise Request for "2", Requesting for "20".
                                    case status_requesting:
                                    case "2": //Request
                                        if (button != null)
                                        {
                                            Button button1 = (Button)DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                                            if (string.Equals("2", Status_int)) //Modified this for rejected resend() to avoid confusion in display
                                            {
                                                button1.Content = global_data.raiserequestbuttonName;
                                            }
                                            else
                                            {
                                                button1.Content = global_data.RequestingbuttonName;
                                            }
                                            Style approvalButtonStyle = (Style)System.Windows.Application.Current.Resources["RequestButton"];
                                            button1.Style = approvalButtonStyle;
                                        }
                                        break;
                                    // "21" (cancelling) shares the pending view with "3". Only the
                                    // label differs: Requested for "3", Cancelling for "21".
                                    case status_cancelling:
                                    case "3": //Requested
                                        if (button != null)
                                        {
                                            Button button1 = (Button)DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                                            if (string.Equals("3", Status_int))
                                            {
                                                button1.Content = global_data.requestedbuttonName;
                                            }
                                            else
                                            {
                                                button1.Content = global_data.CancellingbuttonName;
                                            }
                                            
                                            Style approvedButtonStyle = (Style)System.Windows.Application.Current.Resources["RequestedButton"];
                                            button1.Style = approvedButtonStyle;
                                        }
                                        break;
                                    // Rejected requests show the Rejected label in the
                                    // RejectedButton style.
                                    case "5": //Request - Rejected
                                        if (button != null)
                                        {
                                            Button button1 = (Button)DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                                            button1.Content = global_data.rejectedbuttonName;
                                            Style rejectedButtonStyle = (Style)System.Windows.Application.Current.Resources["RejectedButton"];
                                            button1.Style = rejectedButtonStyle;
                                        }
                                        break;
                                    // After a failure from something other than an install, the
                                    // combo is shown. After a failed install, the button is shown.
                                    case "6": // Install Failed
                                        if (lastOperation != global_data.ins_operation)
                                        {
                                            activeButton = DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                                            activeButton.Visibility = System.Windows.Visibility.Hidden;
                                            activeCombo = DataGridExtensions.GetVisualChild<System.Windows.Controls.ComboBox>(button);
                                            activeCombo.ItemsSource = GetComboSource(pack_mode_local);
                                            activeCombo.SelectedIndex = 0;
                                            activeCombo.Visibility = System.Windows.Visibility.Visible;
                                        }
                                        else
                                        {
                                            activeCombo = DataGridExtensions.GetVisualChild<System.Windows.Controls.ComboBox>(button);
                                            activeCombo.ItemsSource = GetComboSource(pack_mode_local);
                                            activeCombo.SelectedIndex = 0;
                                            activeCombo.Visibility = System.Windows.Visibility.Hidden;
                                            activeButton = DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                                            activeButton.Visibility = System.Windows.Visibility.Visible;
                                        }
                                        break;
                                    // Status "1" depends on the last operation: after an
                                    // uninstall, mode 2 shows the combo and mode 1 the Uninstall
                                    // button. After a modify, the combo is shown. After an
                                    // install, the Install button is shown.
                                    case "1": // Install
                                        if (button != null)
                                        {
                                            // Other pack modes keep the visibility they had, while
                                            // the combo still gets refilled.
                                            if(lastOperation == global_data.unins_operation)
                                            {
                                                activeButton = DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                                                activeCombo = DataGridExtensions.GetVisualChild<System.Windows.Controls.ComboBox>(button);
                                                activeCombo.ItemsSource = GetComboSource(pack_mode_local);
                                                activeCombo.SelectedIndex = 0;
                                                if(pack_mode_local == 2)
                                                {
                                                    activeButton.Content = global_data.installbuttonName; 
                                                    activeCombo.Visibility = System.Windows.Visibility.Visible;
                                                    activeButton.Visibility = System.Windows.Visibility.Hidden;
                                                }
                                                else if (pack_mode_local == 1)
                                                {
                                                    activeButton.Content = global_data.uninstallbuttonName;
                                                    activeCombo.Visibility = System.Windows.Visibility.Hidden;
                                                    activeButton.Visibility = System.Windows.Visibility.Visible;
                                                }
                                                
                                            }
                                            else if (lastOperation == global_data.mode_operation)
                                            {
                                                // After a modify, the combo is shown again.
                                                activeButton = DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                                                activeButton.Visibility = System.Windows.Visibility.Hidden;
                                                activeCombo = DataGridExtensions.GetVisualChild<System.Windows.Controls.ComboBox>(button);
                                                activeCombo.ItemsSource = GetComboSource(pack_mode_local);
                                                activeCombo.SelectedIndex = 0;
                                                activeCombo.Visibility = System.Windows.Visibility.Visible;
                                            }
                                            else if(lastOperation == global_data.ins_operation)
                                            {
                                                // After an install, the Install button is shown so
                                                // the user can try again.
                                                activeButton = DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                                                activeButton.Content = global_data.installbuttonName;
                                                activeButton.Visibility = System.Windows.Visibility.Visible;
                                                activeCombo = DataGridExtensions.GetVisualChild<System.Windows.Controls.ComboBox>(button);
                                                activeCombo.ItemsSource = GetComboSource(pack_mode_local);
                                                activeCombo.SelectedIndex = 0;
                                                activeCombo.Visibility = System.Windows.Visibility.Hidden;
                                            }
                                        }
                                        break;
                                    // Other codes, such as approved "4", keep whatever the
                                    // bindings and earlier calls left in the cell.
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                // Never-run packages are changed only for mode 1, where the button
                                // reads Raise Request if approval is needed and Uninstall
                                // otherwise.
                                if (button != null)
                                {
                                    // Other modes keep the label set by the button's converter
                                    // binding.
                                    if (pack_mode_local == 1)
                                    {
                                        activeButton = DataGridExtensions.GetVisualChild<System.Windows.Controls.Button>(button);
                                        if (string.Equals("2", Approval_req))
                                        {
                                            activeButton.Content = global_data.raiserequestbuttonName;
                                        }
                                        else
                                        {
                                            activeButton.Content = global_data.uninstallbuttonName;
                                        }
                                        activeButton.Visibility = System.Windows.Visibility.Visible;
                                        
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /** 
        * This method starts update thread with UI update
        * 
        */
        private void update_Click(object sender, RoutedEventArgs e)
        {
            // WaitOne(0) checks without waiting whether queuenotify is set. A set event means an
            // install is running, so no update starts.
            if (!global_data.queuenotify.WaitOne(0))
            {
                global_data.mainthreadnotify.Set();
                dclogger.InfoLog(" update_Click  : mainthreadnotify set done ");
                global_data.updatenotify.Set();
                dclogger.InfoLog(" update_Click  : updatenotify set done ");
                // The button stays hidden until TableupdateWorker_DoWork shows it again after the
                // update.
                update_button.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                // An install is running, so the user is asked to wait and no update is started.
                dclogger.InfoLog("update_Click : Installation in progress..Skipping since Install task in progress..");
                System.Windows.MessageBox.Show(Update_wait_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /** 
        * This method sorts the column in software catalog 
        * 
        */
        private void softwarecatalogGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Replaces the grid's built-in sorting so that every sort goes through SortDataGrid
            // and the row controls are redrawn afterwards.
            DataGridColumn column = e.Column;
            // Setting Handled stops DataGrid's own sort from running as well.
            e.Handled = true;
            // Toggles the direction: unsorted or descending becomes ascending, and ascending
            // becomes descending. A first click therefore sorts ascending.
            ListSortDirection direction = (column.SortDirection != ListSortDirection.Ascending) ?
                ListSortDirection.Ascending : ListSortDirection.Descending;
            column.SortDirection = direction;
            // The column's index in the grid selects the same column inside SortDataGrid.
            SortDataGrid(softwarecatalogGrid, softwarecatalogGrid.Columns.IndexOf(e.Column), direction);
            // Sorting reorders the row containers, so the buttons, combos and progress bars are
            // set again for each row's new item.
            updateGridButtons();
        }
    }
}
