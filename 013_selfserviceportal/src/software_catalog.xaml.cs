/*
 * Loads catalog, approval and history JSON files into DataTables, joins them into
 * global_data.swCatalogtable, and shows each joined row as a swCatalog item in a paged DataGrid
 * with three filter combos (status, apps, days) that carry per-entry counts. Window_Loaded builds
 * the grid columns in code, starts four BackgroundWorker loops through UIlistener, and then starts
 * in one of three ways: a first catalog download, a metadata conversion that ends in a download,
 * or a direct load from disk. The loops block on shared global_data events and send every grid
 * change through the Dispatcher. Clicks and combo choices in the Action column either add keys to
 * global_data.installqueue or open request dialogs. updateGridButtons and ResetProgress then work
 * out each row's controls again from the table status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Web;
using System.Web.Script.Serialization;
using Microsoft.Win32;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.ObjectModel;
using selfserviceportal;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace selfserviceportal
{  
    /// <summary>
    /// Interaction logic for software_catalog.xaml
    /// </summary>
    
    public partial class software_catalog : Window
    {
        /// <summary>
        /// Full catalog as swCatalog items, rebuilt from swCatalogtable by LoadDatatoList.
        /// LoadDatatoList only appends, so every caller clears this list before reloading. The
        /// pager created in Window_Loaded and in the worker loops is built over this list.
        /// </summary>
        List<global_data.swCatalog> swcataloglist = new List<global_data.swCatalog>();
        /// <summary>
        /// Items matching the most recent search, refilled by search_TextChanged and paged through
        /// srhpagenvobj. The page size passed alongside it still comes from swcataloglist, not from
        /// this list.
        /// </summary>
        List<global_data.swCatalog> swsearchcataloglist = new List<global_data.swCatalog>();
        public int install_mode = 3; //Install
        static List<global_data.swApproval> swcataloglist1 = new List<global_data.swApproval>();
        /// <summary>
        /// Arguments for InitializeFilterSearchDropDown. With action_initialize it binds the combos
        /// and picks the starting selections. With action_update it rebuilds the entries with fresh
        /// counts and puts each combo back at its previous index.
        /// </summary>
        public const int action_initialize = 0;
        public const int action_update = 1;
        /// <summary>
        /// Status codes, compared as strings with the Status_int column and with
        /// ComboBoxPair.Status_Value. status_all only marks the "all" filter entry.
        /// status_requesting and status_cancelling are written into swCatalogtable by
        /// RequestNotificationworker_DoWork while a request or cancel is running, and
        /// updateGridButtons matches them there.
        /// </summary>
        public const String status_all = "10";
        public const String status_installed = "0";
        public const String status_install = "1";
        public const String status_raiserequest = "2";
        public const String status_request_pending = "3";
        public const String status_request_approved = "4";
        public const String status_request_rejected = "5";
        public const String status_install_failed = "6";
        public const String status_requesting = "20";
        public const String status_cancelling = "21";
        /// <summary>
        /// Apps filter codes. All four Apps entries are always added by ComboBoxPairs.setitems in
        /// this order, so a combo index equals the code's number: index 2 is Updates_Pending.
        /// </summary>
        public const String Apps_all = "0";
        public const String Apps_Latest = "1";
        public const String Updates_Pending = "2";
        public const String Apps_Uninstall = "3";
        /// <summary>
        /// Day-range codes in the same order as swDaysFilter_value. All six Days entries are always
        /// added, so here too the combo index and the code agree.
        /// </summary>
        public const String Days_all = "0";
        public const String Days_today = "1";
        public const String Last_3_days = "2";
        public const String Last_7_days = "3";
        public const String Last_15_days = "4";
        public const String Last_30_days = "5";
        /// <summary>
        /// Pager over swcataloglist for the unfiltered grid. A new instance replaces it after every
        /// reload.
        /// </summary>
        pagenavigation pagenvobj;
        /// <summary>
        /// Pager over swsearchcataloglist, created anew on each search in search_TextChanged.
        /// </summary>
        pagenavigation srhpagenvobj;
        /// <summary>
        /// These texts are looked up by key once, when the window object is constructed. Later
        /// changes to the lookup source do not reach these fields.
        /// </summary>
        string install_wait_message = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.install_wait");
        string Update_wait_message = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.update_wait");
        string install_warn_message = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.install_warn");
        string uninstall_warn_message = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.uninstall_warn");
        string update_tool_tip = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.updatetip");
        string lastupdatetime = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.lastupdatetime");
        /// <summary>
        /// Pixels taken off a column's width to give its cell width, both in InitializeTableColumns
        /// and in the two width-change handlers. For example, a 170 px column gets 155 px cells.
        /// </summary>
        double column_spacing = 15;
        /// <summary>
        /// Action-cell controls most recently handled by SetProgress, ResetProgress or
        /// updateGridButtons. They are static, so every instance of this window shares the same
        /// three references.
        /// </summary>
        static Button activeButton;
        static ComboBox activeCombo;
        static ProgressBar activeProgress;
        /// <summary>
        /// Label shown on a button whose key is waiting in installqueue. It is set in
        /// InitializeTableColumns, so it is empty until the columns have been built.
        /// </summary>
        string queuebuttonName;
        public static string cancel_error = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.cancel_error");
        public static string send_error = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.request_error");
        public static string request_note = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.request_note");
        public static string request_uninstall_note = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.request_uninstall_note");
        public static string resend_error = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.resend_error");
        public static string reject_note = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.reject_note");
        /// <summary>
        /// Parallel to global_data.swstatusFilter and to the count array built in
        /// ComboBoxPairs.setitems: position n in each array describes the same filter entry. For
        /// example, position 3 pairs the status_Failed count with the status_install_failed code.
        /// </summary>
        public static string[] swstatusFilter_value = new string[] {status_all, status_install, status_installed, status_install_failed, status_raiserequest, status_request_pending, status_request_approved, status_request_rejected };
        public static string[] swAppsFilter_value = new string[] {Apps_all, Apps_Latest, Updates_Pending, Apps_Uninstall };
        public static string[] swDaysFilter_value = new string[] {Days_all, Days_today, Last_3_days, Last_7_days, Last_15_days, Last_30_days };
        public static string REQUEST = "1";
        public static string RESEND_REQUEST = "2";
        public static string CANCEL_REQUEST = "3";
        /// <summary>
        /// Codes RequestNotificationworker_DoWork compares against Request_cancel_RtnValue. Codes
        /// in the 20s mean an operation started, 30s that it succeeded, 40s that it failed. The
        /// last digit tells request (1), resend (2) or cancel (3).
        /// </summary>
        public static int REQUEST_STARTED = 21;
        public static int RESEND_REQUEST_STARTED = 22;
        public static int CANCEL_REQUEST_STARTED = 23;
        public static int REQUEST_SUCCESS = 31;
        public static int RESEND_REQUEST_SUCCESS = 32;
        public static int CANCEL_REQUEST_SUCCESS = 33;
        public static int REQUEST_FAILED = 41;
        public static int RESEND_REQUEST_FAILED = 42;
        public static int CANCEL_REQUEST_FAILED = 43;
        /// <summary>
        /// Set to 1 by convertUID just before its worker starts. UIDExectionworker_DoWork sets it
        /// back to 0 once it has seen Updatecatalognotify fire.
        /// </summary>
        public static int isUIDconversion = 0;
        /// <summary>
        /// Shared between install_Click and RequestNotificationworker_DoWork. While this is true,
        /// install_Click refuses to open another request, resend or cancel dialog. The worker uses
        /// Request_cancel_PackID_ConfigType to find the table row and Request_cancel_Button as the
        /// button to relabel, and it acts on Request_cancel_RtnValue.
        /// </summary>
        public static bool Request_cancel_active = false;
        public static int Request_cancel_RtnValue = 0;
        public static string Request_cancel_PackID_ConfigType = string.Empty;
        public Button Request_cancel_Button;
        /// <summary>
        /// One filter combo entry. Installation_Status is the display text (DisplayMemberPath) and
        /// Status_Value is the filter code (SelectedValuePath) that search_TextChanged reads from
        /// the selected item.
        /// </summary>
        public class ComboBoxPair
        {
            public string Installation_Status { get; set; }
            public string Status_Value { get; set; }
            public ComboBoxPair(String _key, String _value)
            {
                Installation_Status = _key;
                Status_Value = _value;
            }
        }
        /// <summary>
        /// Item lists for the status, apps and days combos. The collections are readonly and are
        /// cleared and refilled in place, so the ItemsSource bindings made in
        /// InitializeFilterSearchDropDown stay attached to the same objects across updates.
        /// </summary>
        public class ComboBoxPairs
        {
          
            public ObservableCollection<ComboBoxPair> ComboBox_Pairs
            {
                get { return _combobox_pairs; }
            }
            public ObservableCollection<ComboBoxPair> ComboBox_Pairs2
            {
                get { return _combobox_pairs2; }
            }
            public ObservableCollection<ComboBoxPair> ComboBox_Pairs3
            {
                get { return _combobox_pairs3; }
            }
            /// <summary>
            /// Appends one entry per filter label to each collection. It never clears them, so
            /// InitializeFilterSearchDropDown clears them before calling it again. The counts are
            /// read from global_data counters filled by LoadDatatoList, so the numbers are only
            /// current when this runs after a load.
            /// </summary>
            public void setitems()
            {
                // The order here must match swstatusFilter_value and global_data.swstatusFilter.
                // The length of global_data.swstatusFilter drives the loop, so a label array
                // longer than these eight counts would index past them.
                int[] status_filter_count = new int[] {global_data.Status_filter_count.status_all, global_data.Status_filter_count.status_Install,
                                                      global_data.Status_filter_count.status_Installed, global_data.Status_filter_count.status_Failed,
                                                      global_data.Status_filter_count.status_Request, global_data.Status_filter_count.status_Request_pending,
                                                      global_data.Status_filter_count.status_Request_approved, global_data.Status_filter_count.status_Request_rejected
                };
                int[] Apps_filter_count = new int[] { global_data.Apps_filter_count.Apps_all, global_data.Apps_filter_count.Apps_Latest, global_data.Apps_filter_count.Updates_Pending, global_data.Apps_filter_count.Apps_Uninstall };
                int[] Days_filter_count = new int[] { global_data.Days_filter_count.Days_all, global_data.Days_filter_count.Today, global_data.Days_filter_count.Last_3_days, global_data.Days_filter_count.Last_7_days, global_data.Days_filter_count.Last_15_days, global_data.Days_filter_count.Last_30_days};
                int arraysize = global_data.swstatusFilter.Length;
                int arraysize2 = global_data.swAppsFilter.Length;
                int arraysize3 = global_data.swDaysFilter.Length;
                for (int count = 0; count < arraysize; count++)
                {
                    // The first four status entries (all, install, installed, failed) are always
                    // listed. The request-related entries appear only when their count is above
                    // zero, and later entries move up a position when one is skipped.
                    // search_TextChanged reads Status_Value from the selected item, so the filter
                    // code does not depend on position.
                    if (status_filter_count[count] > 0 || count <= 3)
                    {
                        // Display text is a leading space, the label padded to 25 characters, two
                        // tabs, the count and a trailing space. For example, a label "Installed"
                        // with count 4 becomes " Installed", 16 padding spaces, two tabs and "4 ".
                        string _key = " " + global_data.swstatusFilter[count].PadRight(25) + "\t\t" + status_filter_count[count].ToString() + " ";
                        ComboBox_Pairs.Add(new ComboBoxPair(_key, software_catalog.swstatusFilter_value[count]));
                    }
                }
                // Apps and Days entries are added unconditionally, even when their count is zero,
                // which keeps their indices fixed.
                for (int count = 0; count < arraysize2; count++)
                {
                    string _key = " " + global_data.swAppsFilter[count].PadRight(25) + "\t\t" + Apps_filter_count[count].ToString() + " ";
                    ComboBox_Pairs2.Add(new ComboBoxPair(_key, software_catalog.swAppsFilter_value[count]));
                }
                for (int count = 0; count < arraysize3; count++)
                {
                    string _key = " " + global_data.swDaysFilter[count].PadRight(25) + "\t\t" + Days_filter_count[count].ToString() + " ";
                    ComboBox_Pairs3.Add(new ComboBoxPair(_key, software_catalog.swDaysFilter_value[count]));
                }

            }
           private readonly ObservableCollection<ComboBoxPair> _combobox_pairs = new ObservableCollection<ComboBoxPair>();
           private readonly ObservableCollection<ComboBoxPair> _combobox_pairs2 = new ObservableCollection<ComboBoxPair>();
           private readonly ObservableCollection<ComboBoxPair> _combobox_pairs3 = new ObservableCollection<ComboBoxPair>();

        }
        /// <summary>
        /// The single ComboBoxPairs instance that supplies all three filter combos for the window's
        /// lifetime.
        /// </summary>
        ComboBoxPairs cp = new ComboBoxPairs();
        public software_catalog()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Clears the stored metadata versions for the computer and for the user, then starts a
        /// worker that requests a full catalog refresh. Window_Loaded calls this when the user's
        /// SSPUIDconversion flag is missing, unreadable or not 1, and then skips its own load. The
        /// refreshed catalog is loaded later by TableupdateWorker_DoWork.
        /// </summary>
        public void convertUID()
        {
            string subKeyPath = string.Empty;
            string subKeyPath_user = string.Empty;
            // On a 64-bit OS the HKLM path goes through Wow6432Node, the 32-bit registry view.
            if (Environment.Is64BitOperatingSystem)
            {
                subKeyPath = "SOFTWARE\\Wow6432Node\\ZenvaTix\\PrisaRen\\DCAgent\\metadataVersions";
            }
            else
            {
                subKeyPath = "SOFTWARE\\ZenvaTix\\PrisaRen\\DCAgent\\metadataVersions";
            }
            using (RegistryKey agentkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKeyPath, true))
            {
                // Deleting only when the value exists avoids the ArgumentException that
                // RegistryKey.DeleteValue throws for a missing name.
                if (agentkey != null && agentkey.GetValue("SSPComputerMetaData") != null)
                {
                    agentkey.DeleteValue("SSPComputerMetaData");
                }
            }
            // The per-user value is removed through native calls on global_data.gv_UserHive, not
            // through Registry.CurrentUser. This path has no Wow6432Node form on either OS.
            subKeyPath_user = @"SOFTWARE\ZenvaTix\PrisaRen\DCAgent\metadataVersions";
            UIntPtr hKey = UIntPtr.Zero;
            UIntPtr userKey = UIntPtr.Zero;
            // KEY_ALL_ACCESS
            processutils.RegOpenCurrentUser(0xF003F, out hKey);

            // RegOpenKeyEx returns 0 on success. Any other result leaves the user value in place,
            // and the refresh still starts below.
            if (processutils.RegOpenKeyEx(global_data.gv_UserHive, subKeyPath_user, 
                                          0, 0xF003F, out userKey) == 0)
            {
                processutils.RegDeleteValue(userKey, "SSPUserMetaData");                
            }

        
                    // Stays 1 until UIDExectionworker_DoWork has finished waiting for the refresh.
                    isUIDconversion = 1;
                    //Set Thread for update
                    BackgroundWorker UIDExectionworker = new BackgroundWorker();
                    UIDExectionworker.WorkerSupportsCancellation = true;
                    UIDExectionworker.DoWork += new DoWorkEventHandler(UIDExectionworker_DoWork);
                    if(!(UIDExectionworker.IsBusy))
                    {
                        UIDExectionworker.RunWorkerAsync();
                    }
                    else
                    {
                        Console.WriteLine("Exception");
                    }
        }
        /// <summary>
        /// Sets up the window in a fixed order. The columns exist before any paging or index-7 cell
        /// lookups. The listener loops start before a first download, so TableupdateWorker_DoWork
        /// is already waiting when the refresh completes. Then one of three starts runs: no catalog
        /// files on disk, a pending metadata conversion, or a direct load. Paging, the default sort
        /// and both dropdowns are set up in every case, even when no rows are loaded yet.
        /// </summary>
        public void Window_Loaded()
        {
            //Thread language for text to be rendered Right to Left
            this.Language = global_data.applicationLang;
            dclogger.InfoLog("Software Catalog : Initializing Table columns...");
            InitializeTableColumns();
            dclogger.InfoLog("Software Catalog : Table columns initialzed");
            UIlistener();
            
            //Set Update button tooltip
            update_button.ToolTip = update_tool_tip;
            // Neither the computer nor the user catalog file exists yet. The update button is
            // hidden while the first download runs, and FirstExection_DoWork shows it again after
            // Updatecatalognotify fires. Nothing is loaded here, so the grid starts empty.
            if (File.Exists(global_data.SystemfilePath) == false && File.Exists(global_data.UserfilePath) == false)
            {
                update_button.Visibility = Visibility.Hidden;
                // Update last refreshed time on Update GUI
                UpdateLastCatalogAccessTime();
                //Set Thread for update
                BackgroundWorker FirstExectionworker = new BackgroundWorker();
                FirstExectionworker.WorkerSupportsCancellation = true;
                FirstExectionworker.DoWork += new DoWorkEventHandler(FirstExection_DoWork);
                if (!(FirstExectionworker.IsBusy))
                {
                    FirstExectionworker.RunWorkerAsync();
                }
                else
                {
                    Console.WriteLine("Exception");
                }
                dclogger.InfoLog("Software Catalog : FirstExectionworker Thread started..");
                UpdateLastCatalogAccessTime();
            }
            else
            {
                //Special case a)UIDconversion
                string subKeyPath = string.Empty;
                bool isUIDconversionrequired = false;
                subKeyPath = @"SOFTWARE\ZenvaTix\PrisaRen\DCAgent";
                UIntPtr hKey = UIntPtr.Zero;
                UIntPtr orghKey = UIntPtr.Zero;
                string tmpname = string.Empty;
                IntPtr argbuf = IntPtr.Zero;
                RegistryValueKind rtype = RegistryValueKind.Unknown;
                // KEY_ALL_ACCESS
                processutils.RegOpenCurrentUser(0xF003F, out hKey);
                // If the user's agent key cannot be opened, no conversion runs.
                // isUIDconversionrequired stays false, so the data is loaded from disk below.
                if (processutils.RegOpenKeyEx(global_data.gv_UserHive, subKeyPath, 
                                              0, 0xF003F, out orghKey) == 0)
                {
                    int lpcbData = 0;
                    // The first query passes a null buffer, so only the value's size is written to
                    // lpcbData. lpcbData starts at 0 and stays 0 when the value is absent, which
                    // leads to the conversion branch.
                    uint retVal = processutils.RegQueryValueEx(orghKey, "SSPUIDconversion", 0, ref rtype, IntPtr.Zero, ref lpcbData);
                    if (lpcbData != 0)
                    {
                        argbuf = Marshal.AllocHGlobal(lpcbData);
                        // The second query fills the buffer just allocated to that size.
                        retVal = processutils.RegQueryValueEx(orghKey, "SSPUIDconversion", 0, ref rtype, argbuf, ref lpcbData);

                        if (retVal == 0)
                        {
                            // The first four bytes are read as an int. A stored 1 means the
                            // conversion has already been done. Any other number, a failed second
                            // query or a zero size each call convertUID.
                            int isrequired = Marshal.ReadInt32(argbuf);
                            if (1 != isrequired)
                            {
                                convertUID();
                                isUIDconversionrequired = true;
                            }
                        }
                        else
                        {
                            convertUID();
                            isUIDconversionrequired = true;
                        }
                    }
                    else
                    {
                        convertUID();
                        isUIDconversionrequired = true;
                    }
                }
                 
                 // While a conversion is running the load is skipped. The grid fills when the
                 // refresh finishes and TableupdateWorker_DoWork reloads.
                 if (!isUIDconversionrequired)
                {
                    dclogger.InfoLog("Software Catalog : initialazing Table data..");
                    loadSWcatalogdata();
                    LoadDatatoList();
                    dclogger.InfoLog("Software Catalog : Table data Loaded");
                    // Update last refreshed time on Update GUI
                    UpdateLastCatalogAccessTime();
                }
            }
            // The pager receives swcataloglist.Count, raised to 1 when the list is empty. For
            // example, 0 items pass 1 and 40 items pass 40.
            int list = swcataloglist.Count;
            if (swcataloglist.Count == 0)
            {
                list = 1;
            }
            pagenvobj = new pagenavigation(swcataloglist, ref softwarecatalogGrid, new global_data.swCatalog(), list);
            pagenvobj.firstpage();
            // The default sort is column 0, whose SortMemberPath is AppName, ascending.
            SortDataGrid(softwarecatalogGrid);
            dclogger.InfoLog("Software Catalog : Initializing Search Dropdown...");
            InitializeSearchDropDown();
            dclogger.InfoLog("Software Catalog : Search Dropdown initialzed");
            dclogger.InfoLog("Software Catalog : Initializing FilterSearch Dropdown...");
            InitializeFilterSearchDropDown(action_initialize);
            dclogger.InfoLog("Software Catalog : FilterSearch Dropdown initialzed");            
        }
 
        /// <summary>
        /// Builds the ten grid columns in code. Later code relies on their order: index 7 is the
        /// Action column that SetProgress, ResetProgress, combo_SelectionChanged and
        /// updateGridButtons fetch by number, and index 9 is the hidden PackID_ConfigType column.
        /// Headers come from fixed positions in global_data.swCatalogColumnHeader that do not
        /// follow column order; for example, header 7 labels the second column.
        /// </summary>
        private void InitializeTableColumns()
        {
            queuebuttonName = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.Queued");
            
            // The app-name cell is a horizontal panel: a space, a 13 px pack-type icon, another
            // space, then the name. The icon and its tooltip both come from converters over
            // PackType.
            FrameworkElementFactory gpype_image = new FrameworkElementFactory(typeof(Image));
            gpype_image.SetBinding(Image.SourceProperty, new Binding("PackType") { Converter = new IntToImageConverter() });
            gpype_image.SetBinding(FrameworkElement.ToolTipProperty, new Binding("PackType") { Converter = new IntToToolTipConverter() });
            gpype_image.SetValue(FrameworkElement.WidthProperty, 13.0);

            FrameworkElementFactory spacing_text1 = new FrameworkElementFactory(typeof(TextBlock));
            spacing_text1.SetValue(TextBlock.TextProperty, " ");

            FrameworkElementFactory spacing_text2 = new FrameworkElementFactory(typeof(TextBlock));
            spacing_text2.SetValue(TextBlock.TextProperty, " ");

            FrameworkElementFactory appname_text = new FrameworkElementFactory(typeof(TextBlock));
            appname_text.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            appname_text.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            appname_text.SetBinding(TextBlock.TextProperty, new Binding("AppName"));
            appname_text.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
            appname_text.SetValue(FrameworkElement.ToolTipProperty, new Binding("AppName"));
            
            FrameworkElementFactory appnameSectionStackPanel = new FrameworkElementFactory(typeof(StackPanel));
            appnameSectionStackPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            appnameSectionStackPanel.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            appnameSectionStackPanel.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            appnameSectionStackPanel.AppendChild(spacing_text1);
            appnameSectionStackPanel.AppendChild(gpype_image);
            appnameSectionStackPanel.AppendChild(spacing_text2);
            appnameSectionStackPanel.AppendChild(appname_text);

            DataGridTemplateColumn appnameColumn = new DataGridTemplateColumn();
            appnameColumn.Header = global_data.swCatalogColumnHeader[0];
            appnameColumn.Width = new DataGridLength(170, DataGridLengthUnitType.Pixel);
            
            Style cellStyle1 = new Style(typeof(DataGridCell));
            cellStyle1.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            cellStyle1.Setters.Add(new Setter(DataGridCell.VerticalAlignmentProperty, VerticalAlignment.Center));
            // Cell width is column width minus column_spacing: 170 − 15 = 155 px. Focusable false
            // keeps cells out of keyboard focus.
            cellStyle1.Setters.Add(new Setter(DataGridCell.WidthProperty, (double)(appnameColumn.Width.Value - column_spacing)));
            cellStyle1.Setters.Add(new Setter(DataGridCell.FocusableProperty, false));

            appnameColumn.CellStyle = cellStyle1;
            appnameColumn.CellTemplate = new DataTemplate() { VisualTree = appnameSectionStackPanel };
            // Width changes are observed through the dependency-property descriptor, because a
            // column raises no width-changed event. Each change rebuilds the cell style with the
            // new width.
            PropertyDescriptor pd1 = DependencyPropertyDescriptor.FromProperty(DataGridTemplateColumn.WidthProperty, typeof(DataGridTemplateColumn));
            pd1.AddValueChanged(appnameColumn, ColumnWidthPropertyChanged_template);
            // A template column has no Binding to sort by, so SortMemberPath supplies AppName for
            // SortDataGrid and for header clicks.
            appnameColumn.SortMemberPath = "AppName";
            appnameColumn.CanUserResize = true;
            Style headerStyle10 = new Style(typeof(DataGridColumnHeader));
            headerStyle10.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            appnameColumn.HeaderStyle = headerStyle10;
            softwarecatalogGrid.Columns.Add(appnameColumn);

            DataGridTextColumn Appversion = new DataGridTextColumn();
            Appversion.Header = global_data.swCatalogColumnHeader[7];
            Appversion.Width = new DataGridLength(80, DataGridLengthUnitType.Pixel);
            Appversion.Binding = new Binding("PackVersion");
            Appversion.CanUserResize = true;

            Style cellStyle2 = new Style(typeof(DataGridCell));
            cellStyle2.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            cellStyle2.Setters.Add(new Setter(DataGridCell.VerticalAlignmentProperty, VerticalAlignment.Center));
            cellStyle2.Setters.Add(new Setter(DataGridCell.WidthProperty, (double)(Appversion.Width.Value - column_spacing)));
            cellStyle2.Setters.Add(new Setter(DataGridCell.FocusableProperty, false));
            Appversion.CellStyle = cellStyle2;
            
            Appversion.CellStyle = cellStyle2;
            PropertyDescriptor pd2 = DependencyPropertyDescriptor.FromProperty(DataGridTextColumn.WidthProperty, typeof(DataGridTextColumn));
            pd2.AddValueChanged(Appversion, ColumnWidthPropertyChanged);
            // The element style binds a tooltip to the same value, so text cut off by the column
            // width can still be read on hover.
            Style tooltip2 = new Style(typeof(TextBlock));
            tooltip2.Setters.Add(new Setter(ToolTipService.ToolTipProperty, new Binding("PackVersion")));
            Appversion.ElementStyle = tooltip2;

            Style headerStyle2 = new Style(typeof(DataGridColumnHeader));
            headerStyle2.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            Appversion.HeaderStyle = headerStyle2;
            softwarecatalogGrid.Columns.Add(Appversion);

            DataGridTextColumn AppDesc = new DataGridTextColumn();
            AppDesc.Header = global_data.swCatalogColumnHeader[1];
            AppDesc.Width = new DataGridLength(230, DataGridLengthUnitType.Pixel);
            AppDesc.Binding = new Binding("AppDesc");
            AppDesc.CanUserResize = true;
            
            Style cellStyle3 = new Style(typeof(DataGridCell));
            cellStyle3.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            cellStyle3.Setters.Add(new Setter(DataGridCell.VerticalAlignmentProperty, VerticalAlignment.Center));
            cellStyle3.Setters.Add(new Setter(DataGridCell.WidthProperty, (double)(AppDesc.Width.Value - column_spacing)));
            cellStyle3.Setters.Add(new Setter(DataGridCell.FocusableProperty, false));
            AppDesc.CellStyle = cellStyle3;
            PropertyDescriptor pd3 = DependencyPropertyDescriptor.FromProperty(DataGridTextColumn.WidthProperty, typeof(DataGridTextColumn));
            pd3.AddValueChanged(AppDesc, ColumnWidthPropertyChanged);
            Style tooltip3 = new Style(typeof(TextBlock));
            tooltip3.Setters.Add(new Setter(ToolTipService.ToolTipProperty, new Binding("AppDesc")));
            AppDesc.ElementStyle = tooltip3;

            Style headerStyle3 = new Style(typeof(DataGridColumnHeader));
            headerStyle3.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            AppDesc.HeaderStyle = headerStyle3;
            softwarecatalogGrid.Columns.Add(AppDesc);

            DataGridTextColumn AppVendor = new DataGridTextColumn();
            AppVendor.Header = global_data.swCatalogColumnHeader[2];
            AppVendor.Width = new DataGridLength(120, DataGridLengthUnitType.Pixel);
            AppVendor.Binding = new Binding("AppVendor");
            AppVendor.CanUserResize = true;

            Style cellStyle4 = new Style(typeof(DataGridCell));
            cellStyle4.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            cellStyle4.Setters.Add(new Setter(DataGridCell.VerticalAlignmentProperty, VerticalAlignment.Center));
            cellStyle4.Setters.Add(new Setter(DataGridCell.WidthProperty, (double)(AppVendor.Width.Value - column_spacing)));
            cellStyle4.Setters.Add(new Setter(DataGridCell.FocusableProperty, false));
            AppDesc.CellStyle = cellStyle3;
            AppVendor.CellStyle = cellStyle4;
            PropertyDescriptor pd4 = DependencyPropertyDescriptor.FromProperty(DataGridTextColumn.WidthProperty, typeof(DataGridTextColumn));
            pd4.AddValueChanged(AppVendor, ColumnWidthPropertyChanged);
            Style tooltip4 = new Style(typeof(TextBlock));
            tooltip4.Setters.Add(new Setter(ToolTipService.ToolTipProperty, new Binding("AppVendor")));
            AppVendor.ElementStyle = tooltip4;

            Style headerStyle4 = new Style(typeof(DataGridColumnHeader));
            headerStyle4.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            AppVendor.HeaderStyle = headerStyle4;
            softwarecatalogGrid.Columns.Add(AppVendor);

            // The added-on column shows InstAt exactly as stored in the row. It has no
            // width-change handler, so its cells keep their original style when resized.
            DataGridTextColumn Addedon = new DataGridTextColumn();
            Addedon.Header = global_data.swCatalogColumnHeader[3];
            Addedon.Width = new DataGridLength(130, DataGridLengthUnitType.Pixel);
            Addedon.Binding = new Binding("InstAt");
            Addedon.CanUserResize = true;

            Style cellStyle5 = new Style(typeof(DataGridCell));
            cellStyle5.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            cellStyle5.Setters.Add(new Setter(DataGridCell.VerticalAlignmentProperty, VerticalAlignment.Center));
            cellStyle5.Setters.Add(new Setter(DataGridCell.FocusableProperty, false));
            Addedon.CellStyle = cellStyle5;

            Style headerStyle5 = new Style(typeof(DataGridColumnHeader));
            headerStyle5.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            Addedon.HeaderStyle = headerStyle5;
            softwarecatalogGrid.Columns.Add(Addedon);

            DataGridTextColumn status = new DataGridTextColumn();
            status.Header = global_data.swCatalogColumnHeader[4];
            status.Width = new DataGridLength(120, DataGridLengthUnitType.Pixel);
            status.Binding = new Binding("Status");
            Style cellStyle6 = new Style(typeof(DataGridCell));           
            // Text colour comes from NameToBrushConverter over Status_int, while the text shown is
            // the separate Status column.
            cellStyle6.Setters.Add(new Setter(TextBlock.ForegroundProperty, new Binding("Status_int") { Converter = new NameToBrushConverter() }));
            cellStyle6.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            cellStyle6.Setters.Add(new Setter(DataGridCell.VerticalAlignmentProperty, VerticalAlignment.Center));
            cellStyle6.Setters.Add(new Setter(DataGridCell.FocusableProperty, false));
            status.CellStyle = cellStyle6;
            status.CanUserResize = true;

            Style headerStyle6 = new Style(typeof(DataGridColumnHeader));
            headerStyle6.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            status.HeaderStyle = headerStyle6;
            softwarecatalogGrid.Columns.Add(status);

            DataGridTextColumn published_at = new DataGridTextColumn();
            published_at.Header = global_data.swCatalogColumnHeader[8];
            published_at.Width = new DataGridLength(130, DataGridLengthUnitType.Pixel);
            published_at.Binding = new Binding("Published_At");
            published_at.CanUserResize = true;

            Style cellStyle7 = new Style(typeof(DataGridCell));
            cellStyle7.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            cellStyle7.Setters.Add(new Setter(DataGridCell.VerticalAlignmentProperty, VerticalAlignment.Center));
            cellStyle7.Setters.Add(new Setter(DataGridCell.FocusableProperty, false));
            published_at.CellStyle = cellStyle5;

            Style headerStyle7 = new Style(typeof(DataGridColumnHeader));
            headerStyle7.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            published_at.HeaderStyle = headerStyle5;
            softwarecatalogGrid.Columns.Add(published_at);

            // The Action cell is a Grid with no rows or columns, so the progress bar, "installing"
            // text, button and combo all sit in the same spot, and later children draw on top. The
            // code further down switches between them only through Visibility and IsIndeterminate.
            FrameworkElementFactory cImage = new FrameworkElementFactory(typeof(Button));
            // Button text comes from Status_int, Approval_req and ButtonCode together. When
            // updateGridButtons or the click handlers later assign Content directly, that
            // assignment replaces this binding on that button instance.
            MultiBinding statusconvert = new MultiBinding();
            statusconvert.Converter = new StatusToButtontextConverter();
            statusconvert.Bindings.Add(new Binding("Status_int"));
            statusconvert.Bindings.Add(new Binding("Approval_req"));
            statusconvert.Bindings.Add(new Binding("ButtonCode"));
            statusconvert.NotifyOnSourceUpdated = true;
            cImage.SetValue(ContentControl.ContentProperty, statusconvert);
            cImage.SetValue(FrameworkElement.NameProperty, "install");
            // The button style likewise comes from Status_int and Approval_req through
            // StatusToStyleConverter, and is applied to the button further down.
            MultiBinding switchconvert2 = new MultiBinding();
            switchconvert2.Converter = new StatusToStyleConverter();
            switchconvert2.Bindings.Add(new Binding("Status_int"));
            switchconvert2.Bindings.Add(new Binding("Approval_req"));
            switchconvert2.NotifyOnSourceUpdated = true;
            FrameworkElementFactory combobox = new FrameworkElementFactory(typeof(ComboBox));
            combobox.SetValue(FrameworkElement.NameProperty, "modifycombo");
            combobox.SetValue(FrameworkElement.WidthProperty, 90.0);
            combobox.SetValue(FrameworkElement.HeightProperty, 22.0);
            combobox.SetValue(Control.BorderBrushProperty, new SolidColorBrush(Color.FromArgb(255, 192, 192, 192)));
            combobox.SetValue(Control.BackgroundProperty, new SolidColorBrush(Color.FromArgb(255, 240, 240, 240)));
            combobox.SetValue(Control.FontFamilyProperty, new FontFamily("Segoe UI"));
            combobox.SetValue(Control.FontSizeProperty, 13.0);
            combobox.SetValue(Control.FontWeightProperty, FontWeights.Normal);
            // The combo starts hidden. Only the button shows until SetProgress, ResetProgress or
            // updateGridButtons reveals the combo for a row.
            combobox.SetValue(FrameworkElement.VisibilityProperty, Visibility.Hidden);
            combobox.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            combobox.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
            // handledEventsToo is true, so this handler still runs when the combo has already
            // marked SelectionChanged as handled. The click handler below is added the same way.
            combobox.AddHandler(ComboBox.SelectionChangedEvent, new SelectionChangedEventHandler(combo_SelectionChanged), true);
            cImage.SetValue(FrameworkElement.StyleProperty, switchconvert2);
            RoutedEventHandler Click = new RoutedEventHandler(install_Click);
            cImage.AddHandler(Button.ClickEvent, Click, true);

            FrameworkElementFactory progress = new FrameworkElementFactory(typeof(ProgressBar));
            progress.SetValue(FrameworkElement.NameProperty, "progress");
            progress.SetValue(FrameworkElement.WidthProperty, 90.0);
            progress.SetValue(FrameworkElement.HeightProperty, 22.0);
            progress.SetValue(Control.BorderBrushProperty, new SolidColorBrush(Color.FromArgb(255, 192, 192, 192)));
            progress.SetValue(Control.BackgroundProperty, new SolidColorBrush(Color.FromArgb(255, 240, 240, 240)));

            String installing = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.installing");
            FrameworkElementFactory installing_text = new FrameworkElementFactory(typeof(TextBlock));
            installing_text.SetValue(FrameworkElement.NameProperty, "installstatus");
            installing_text.SetValue(TextBlock.TextProperty, installing);
            installing_text.SetValue(TextBlock.FontFamilyProperty, new FontFamily("Segoe UI"));
            installing_text.SetValue(TextBlock.FontSizeProperty, 13.0);
            installing_text.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
            installing_text.SetValue(FrameworkElement.WidthProperty, 80.0);
            installing_text.SetValue(FrameworkElement.HeightProperty, 20.0);
            installing_text.SetValue(FrameworkElement.FocusableProperty, false);

            FrameworkElementFactory rootElement = new FrameworkElementFactory(typeof(Grid));
            rootElement.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            rootElement.SetValue(FrameworkElement.NameProperty, "InstallGrid");
            rootElement.SetValue(UIElement.FocusableProperty, false);
            rootElement.AppendChild(progress);
            rootElement.AppendChild(installing_text);
            rootElement.AppendChild(cImage);
            rootElement.AppendChild(combobox);
 
            DataGridTemplateColumn Action = new DataGridTemplateColumn();
            Action.Header = global_data.swCatalogColumnHeader[5];
            Action.Width = new DataGridLength(110, DataGridLengthUnitType.Pixel);
            // Fixed width: the 90 px action controls sit inside a 110 px column.
            Action.CanUserResize = false;
            Action.CellTemplate = new DataTemplate() { VisualTree = rootElement };
            Style actionHeaderStyle = new Style(typeof(DataGridColumnHeader));
            actionHeaderStyle.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            Action.HeaderStyle = actionHeaderStyle;
            Style actionCell = new Style(typeof(DataGridCell));
            actionCell.Setters.Add(new Setter(DataGridCell.FocusableProperty, false));
            BrushConverter bc = new BrushConverter();
            // A transparent border and a null focus visual mean that clicking the action controls
            // draws no cell frame.
            actionCell.Setters.Add(new Setter(DataGridCell.BorderBrushProperty, bc.ConvertFromString("#00000000")));            
            actionCell.Setters.Add(new Setter(DataGridCell.FocusVisualStyleProperty, null));           
            Action.CellStyle = actionCell;
            softwarecatalogGrid.Columns.Add(Action);
     
            DataGridTextColumn Remarks = new DataGridTextColumn();
            Remarks.Header = global_data.swCatalogColumnHeader[6];
            Remarks.Width = new DataGridLength(269, DataGridLengthUnitType.Pixel);
            Remarks.Binding = new Binding("Remarks");
            Style cellStyle8 = new Style(typeof(DataGridCell));
            cellStyle8.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Left));
            cellStyle8.Setters.Add(new Setter(DataGridCell.VerticalAlignmentProperty, VerticalAlignment.Center));
            cellStyle8.Setters.Add(new Setter(DataGridCell.FocusableProperty, false));
            Remarks.CellStyle = cellStyle8;
            Remarks.CanUserResize = true;


            Style tooltip8 = new Style(typeof(TextBlock));
            tooltip8.Setters.Add(new Setter(ToolTipService.ToolTipProperty, new Binding("Remarks")));
            Remarks.ElementStyle = tooltip8;

            Style headerStyle8 = new Style(typeof(DataGridColumnHeader));
            headerStyle8.Setters.Add(new Setter(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            Remarks.HeaderStyle = headerStyle8;
            softwarecatalogGrid.Columns.Add(Remarks);
            
            DataGridTextColumn pack_ID_ConfigType = new DataGridTextColumn();
            pack_ID_ConfigType.Header = global_data.swCatalogColumnHeader[9];
            // Star width makes the key column take any leftover space. It is collapsed right after
            // by index 9, so it never shows but still carries PackID_ConfigType for each row.
            pack_ID_ConfigType.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            pack_ID_ConfigType.Binding = new Binding("PackID_ConfigType");
            softwarecatalogGrid.Columns.Add(pack_ID_ConfigType);
            softwarecatalogGrid.Columns[9].Visibility = Visibility.Collapsed;
            // The grid is read-only; changes happen only through the Action column's controls.
            softwarecatalogGrid.IsReadOnly = true;
            
            int icount = global_data.swCatalogtable.Rows.Count;
         }

        /// <summary>
        /// Handler for text-column width changes. Widths of 15 px or less keep the current style.
        /// Otherwise a new style with left alignment and width minus column_spacing replaces it;
        /// for example, dragging to 200 px gives 185 px cells. The replacement style holds only
        /// those three setters.
        /// </summary>
        void ColumnWidthPropertyChanged(object sender, EventArgs e)
        {
            // The cast means this handler may only be attached to DataGridTextColumn instances.
            // The app-name template column uses the _template variant instead.
            var column = (DataGridTextColumn)sender;
            Style cellStyle = new Style(typeof(DataGridCell));
            if(column.Width.Value > column_spacing)
            {
                cellStyle.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Left));
                cellStyle.Setters.Add(new Setter(DataGridCell.VerticalAlignmentProperty, VerticalAlignment.Center));
                cellStyle.Setters.Add(new Setter(DataGridCell.WidthProperty, (double)(column.Width.Value - column_spacing)));
                column.CellStyle = cellStyle;
            }                  
        }

        /// <summary>
        /// Applies the same resize rule to the app-name template column.
        /// </summary>
        void ColumnWidthPropertyChanged_template(object sender, EventArgs e)
        {
            var column = (DataGridTemplateColumn)sender;
            Style cellStyle = new Style(typeof(DataGridCell));
            if (column.Width.Value > column_spacing)
            {
                cellStyle.Setters.Add(new Setter(DataGridCell.HorizontalAlignmentProperty, HorizontalAlignment.Left));
                cellStyle.Setters.Add(new Setter(DataGridCell.VerticalAlignmentProperty, VerticalAlignment.Center));
                cellStyle.Setters.Add(new Setter(DataGridCell.WidthProperty, (double)(column.Width.Value - column_spacing)));
                column.CellStyle = cellStyle;
            }
        }

        /// <summary>
        /// Feeds the search box: display names from the grid headers and column names from
        /// global_data.swCatalogdbcolumns, each with the action, status and key entries removed.
        /// search_TextChanged uses the chosen key directly as a column name inside DataTable.Select
        /// and row indexers, so every key left here must be a real swCatalogtable column.
        /// </summary>
        private void InitializeSearchDropDown()
        {
            List<string> sectionsList = new List<string>();
            List<string> keyList = new List<string>();
            foreach(string headerName in global_data.swCatalogColumnHeader)
            {
                if(headerName != I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.action") && headerName != "CollectionID_PackID")
                {
                    sectionsList.Add(headerName);
                }              
            }
            foreach(string dbheaderName in global_data.swCatalogdbcolumns)
            {
                if(dbheaderName != "Action" && dbheaderName != "Status" && dbheaderName != "CollectionID_PackID")
                {
                    keyList.Add(dbheaderName);
                }
            }
            search.SectionsList = sectionsList;
            search.KeyList = keyList;
            search.DefaultIndex = 0;
            search.SectionsStyle = UIControls.SearchTextBox.SectionsStyles.ComboBox;
            // OnSearch is subscribed once, here. The three filter combos reach the same handler
            // through RaiseSearchEvent.
            search.OnSearch += search_TextChanged;
        }
  
        /// <summary>
        /// Fills or refreshes the three filter combos. The current indices are read first, because
        /// clearing the bound collections in the update branch drops each combo's selection; the
        /// saved positions are set again after setitems refills them. Only action_initialize and
        /// action_update are handled, and any other value changes nothing.
        /// </summary>
        public void InitializeFilterSearchDropDown(int action)
        {          			
			int status_filter_index = status_filter.SelectedIndex;
			int apps_filter_index = Apps_filter.SelectedIndex;
			int days_filter_index = Days_filter.SelectedIndex;
			if (action == action_initialize)
			{
                // setitems appends. On initialize the collections are still empty from
                // construction, so no clearing is needed.
                cp.setitems();
                status_filter.DisplayMemberPath = "Installation_Status";
                status_filter.SelectedValuePath = "Status_Value";
                status_filter.ItemsSource = cp.ComboBox_Pairs;
                Apps_filter.DisplayMemberPath = "Installation_Status";
                Apps_filter.SelectedValuePath = "Status_Value";
                Apps_filter.ItemsSource = cp.ComboBox_Pairs2;
                Days_filter.DisplayMemberPath = "Installation_Status";
                Days_filter.SelectedValuePath = "Status_Value";
                Days_filter.ItemsSource = cp.ComboBox_Pairs3;
                // Default selections are all statuses and all apps here, and all days further
                // down.
                status_filter.SelectedIndex = 0;
                Apps_filter.SelectedIndex = 0;
                string subKeyPath = string.Empty;
                if (Environment.Is64BitOperatingSystem)
                {
                    subKeyPath = "SOFTWARE\\Wow6432Node\\ZenvaTix\\PrisaRen\\DCAgent\\SSP";
                }
                else
                {
                    subKeyPath = "SOFTWARE\\ZenvaTix\\PrisaRen\\DCAgent\\SSP";
                }
                // The key is opened writable (second argument true) so the value can be reset. A
                // ClickedBalloon value picks the Apps filter by index; for example, 2 selects
                // Updates_Pending, because all four Apps entries are always present. Writing 0
                // back makes the next start use the first entry.
                using (RegistryKey agentkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKeyPath, true))
                {
                    if (agentkey != null)
                    {
                        Object balloontype = agentkey.GetValue("ClickedBalloon");
                        if (balloontype != null)
                        {
                            Apps_filter.SelectedIndex = Convert.ToInt32(balloontype.ToString());
                            agentkey.SetValue("ClickedBalloon", 0); // Reset the value after startup
                            agentkey.Close();
                        }
                    }
                }
                Days_filter.SelectedIndex = 0;
			}
            if (action == action_update)
			{
                // Counts may have changed after a reload, so the entries are rebuilt rather than
                // edited one by one.
                cp.ComboBox_Pairs.Clear();
                cp.ComboBox_Pairs2.Clear();
                cp.ComboBox_Pairs3.Clear();
                cp.setitems();
                status_filter.SelectedIndex = status_filter_index;
				Apps_filter.SelectedIndex = apps_filter_index;
				Days_filter.SelectedIndex = days_filter_index;
			}
        }
        
        /// <summary>
        /// Worker body for a first start with no catalog files. It sets mainthreadnotify and
        /// updatenotify, the same pair update_Click sets to request a refresh, then blocks until
        /// Updatecatalognotify is set. The update button is shown through the Dispatcher because
        /// this runs off the UI thread. TableupdateWorker_DoWork waits on the same event and does
        /// the reload itself.
        /// </summary>
        void FirstExection_DoWork(object Sender, DoWorkEventArgs e)
        {
            dclogger.InfoLog("FirstExection_DoWork : installworker thread started..");
            dclogger.InfoLog("FirstExection_DoWork : Catalog JSON not found.. Update list triggered");
            global_data.mainthreadnotify.Set();
            global_data.updatenotify.Set();
            dclogger.InfoLog("FirstExection_DoWork :  Waiting for Updatecatalognotify..");
            global_data.Updatecatalognotify.WaitOne();
            dclogger.InfoLog("FirstExection_DoWork :  Updatecatalognotify Received ..");
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                update_button.Visibility = Visibility.Visible;
            });
            try
            {
                // Resetting makes the next WaitOne on this event block again. A failure to reset
                // is only logged.
                global_data.Updatecatalognotify.Reset();
            }
            catch (System.InvalidOperationException invExp)
            {
                dclogger.InfoLog(invExp.Message);
            }
            catch (Exception ex)
            {
                dclogger.InfoLog(ex.Message);
            }
        }
        /// <summary>
        /// Same handshake as FirstExection_DoWork, used after convertUID. It also clears
        /// isUIDconversion once Updatecatalognotify has fired and the event is reset.
        /// </summary>
        void UIDExectionworker_DoWork(object Sender, DoWorkEventArgs e)
        {
            dclogger.InfoLog("UIDExectionworker_DoWork : installworker thread started..");
            dclogger.InfoLog("UIDExectionworker_DoWork : Catalog JSON not found.. Update list triggered");
            global_data.mainthreadnotify.Set();
            global_data.updatenotify.Set();
            dclogger.InfoLog("UIDExectionworker_DoWork :  Waiting for Updatecatalognotify..");
            global_data.Updatecatalognotify.WaitOne();
            dclogger.InfoLog("UIDExectionworker_DoWork :  Updatecatalognotify Received ..");
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                update_button.Visibility = Visibility.Visible;
            });
            try
            {
                global_data.Updatecatalognotify.Reset();
            }
            catch (System.InvalidOperationException invExp)
            {
                dclogger.InfoLog(invExp.Message);
            }
            catch (Exception ex)
            {
                dclogger.InfoLog(ex.Message);
            }

            //After success 
            isUIDconversion = 0;
        }
        /// <summary>
        /// Replaces any current sort with one SortDescription on the column's SortMemberPath and
        /// shows the direction arrow on that column only. columnIndex indexes dataGrid.Columns, and
        /// Items.Refresh applies the new view. With the defaults it sorts by column 0 (AppName)
        /// ascending.
        /// </summary>
        static void SortDataGrid(DataGrid dataGrid, int columnIndex = 0, ListSortDirection sortDirection = ListSortDirection.Ascending)
        {
            var column = dataGrid.Columns[columnIndex];

            // Clear current sort descriptions
            dataGrid.Items.SortDescriptions.Clear();

            // Apply sort
            dataGrid.Items.SortDescriptions.Add(new SortDescription(column.SortMemberPath, sortDirection));

            //Refresh the DataGridColumn SortDirection property to show/hide sort icons/arrows
            foreach (var col in dataGrid.Columns)
            {
                // Clears the arrow on every column so only the sorted one shows a direction.
                col.SortDirection = null;
            }
            
            column.SortDirection = sortDirection;

            // Refresh items to display sort
            dataGrid.Items.Refresh();
        }
        /// <summary>
        /// Parses a string of milliseconds since the Unix epoch (UTC) and returns it in local time.
        /// Convert.ToInt64 throws for empty or non-numeric text; AddArrayToSWlistTable only calls
        /// this for non-null Published_At values. Example: "90000" is 90 seconds after the epoch,
        /// then shifted to the local zone.
        /// </summary>
        static DateTime Longtimetoddmmyyyy(string timestring)
        {
            long longtime = 0;
            DateTime dt = DateTime.MinValue;
            longtime = Convert.ToInt64(timestring.ToString());
            DateTime dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dt = dt1970.AddMilliseconds(longtime).ToLocalTime();
            return dt;
        }
        /// <summary>
        /// Formats a millisecond timestamp as month abbreviation, day, comma, year, then a 12-hour
        /// "HH:MM" with AM or PM, using fixed English month names regardless of culture. Hours
        /// 13–23 lose 12 and get PM, 12 stays 12 with PM, and 0–11 keep their value with AM.
        /// Example: local 13:05 in month 3 gives "Mar &lt;day&gt;,&lt;year&gt; 01:05PM".
        /// </summary>
        static string Longtimetodatestring(string timestring)
        {
            String[] MonthString = { "Jan", "Feb", "Mar", "Apr", "May", "Jun",
                                  "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
            String return_value = "--";
            DateTime dt1 = Longtimetoddmmyyyy(timestring);

            int Hour = dt1.Hour;
            string ampm;
            if (Hour > 12)
            {
                Hour = dt1.Hour - 12;
                ampm = "PM";
            }
            else if(Hour == 12)
            {
                ampm = "PM";
            }
            else
            {
                ampm = "AM";
            }

            return_value = MonthString[dt1.Month - 1] + " " + dt1.Day.ToString() + "," + dt1.Year.ToString() + " " + Hour.ToString("00") + ":" + dt1.Minute.ToString("00") + ampm;
            return return_value;
        }
        /// <summary>
        /// Copies each catalog entry into a new swListtable row. Every row gets a single-space
        /// Action and iOperation 0; the click handlers later set iOperation on the joined
        /// swCatalogtable rows. Published_At is stored twice when present: PackageLongTime as a
        /// current-culture short date, read back by UpdateDaysCount and the day filters, and
        /// Published_At as display text. When absent, both columns stay unset.
        /// </summary>
        static void AddArrayToSWlistTable(global_data.swList[] swlist)
        {
            int arraysize = swlist.Length;
            for (int count = 0; count < arraysize; count++)
            {
                DataRow dr = global_data.swListtable.NewRow();
                global_data.swList item = swlist[count];
                dr["AppName"] = item.AppName;
                dr["AppDesc"] = item.AppDesc;
                dr["AppVendor"] = item.AppVendor;
                dr["Action"] = " ";
                dr["CollID"] = item.CollID;
                dr["PackID"] = item.PackID;
                dr["PackType"] = item.PackType;
                dr["Approval_req"] = item.Approval_req;
                dr["PackID_ConfigType"] = item.PackID_ConfigType;
                dr["Packpath"] = item.Packpath;
                dr["iOperation"] = 0;
                dr["packMode"] = item.packMode;
                dr["packVersion"] = item.packVersion;
                dr["ButtonCode"] = item.ButtonCode;
                //access dayduration
                if (item.Published_At != null)
                {
                    dr["PackageLongTime"] = Longtimetoddmmyyyy(item.Published_At).ToShortDateString();
                    dr["Published_At"] = Longtimetodatestring(item.Published_At);
                }
                dr["NewApp"] = item.NewApp;
                global_data.swListtable.SyncAdd(dr);
            }
        }
        /// <summary>
        /// Reads the computer catalog file and then the user catalog file, appending both into
        /// swListtable, so entries from the two files sit side by side without merging. A missing
        /// file is logged and skipped. JSON that does not fit swList[] makes Deserialize throw, and
        /// nothing here catches it. The table is not cleared here; loadSWcatalogdata clears it
        /// first.
        /// </summary>
        static void loadSWListdata()
        {
            var serializer = new JavaScriptSerializer();
            string compjson = string.Empty;
            string userjson = string.Empty;
            global_data.swList[] complist = null;
            global_data.swList[] userlist = null;
            if (File.Exists(global_data.SystemfilePath))
            {
                dclogger.InfoLog("loadSWListdata :  computer catalog file found. Loading.. " + global_data.SystemfilePath);
                StreamReader sr;
                using (sr = new StreamReader(global_data.SystemfilePath, Encoding.UTF8))
                {
                    compjson = sr.ReadToEnd();
                }
                sr.Close();
                // JSON null deserializes to a null array, which the checks below skip.
                complist = serializer.Deserialize<global_data.swList[]>(compjson);
                if (complist != null)
                {
                    AddArrayToSWlistTable(complist);
                }
                if (complist != null)
                {
                    dclogger.InfoLog("loadSWListdata : No. of Computer Rows added   : " + complist.Length);
                }
            }
            else
            {
                dclogger.InfoLog("loadSWListdata : computer catalog file not found   :" + global_data.SystemfilePath);
            }
            if (File.Exists(global_data.UserfilePath))
            {
                dclogger.InfoLog("loadSWListdata : user catalog file found. Loading.. " + global_data.UserfilePath);
                StreamReader sr;
                using (sr = new StreamReader(global_data.UserfilePath, Encoding.UTF8))
                {
                    userjson = sr.ReadToEnd();
                }
                sr.Close();
                userlist = serializer.Deserialize<global_data.swList[]>(userjson);
                if (userlist != null)
                {
                    AddArrayToSWlistTable(userlist);
                }
                if (userlist != null)
                {
                    dclogger.InfoLog("loadSWListdata : No. of User Rows added    :" + userlist.Length);
                }
            }
            else
            {
                dclogger.InfoLog("loadSWListdata : user catalog file not found   :" + global_data.UserfilePath);
            }
        }
        /// <summary>
        /// Turns each history entry into a swHistorytable row. The Status text is "&lt;operation
        /// label&gt; - &lt;result&gt;", chosen from Status_int ("0" success, "1" failure) and
        /// lastOperation (0, 1, 2). For example, Status_int "1" with lastOperation 2 gives the
        /// uninstall label with the failure text. Any other Status_int or lastOperation leaves
        /// Status unset.
        /// </summary>
        static void AddArrayToSWHistoryTable(global_data.swHistory[] swHistory)
        {
            int arraysize = swHistory.Length;
            for (int count = 0; count < arraysize; count++)
            {
                DataRow dr = global_data.swHistorytable.NewRow();
                global_data.swHistory item = swHistory[count];
                dr["InstAt"] = item.InstAt;
                dr["Status_int"] = item.Status_int;
                if (String.Equals(item.Status_int, status_installed)) //success = 0
                {
                    if (item.lastOperation == 0) //install
                    {
                        dr["Status"] = string.Format("{0} - {1}", global_data.installbuttonName, global_data.success);
                    }
                    else if (item.lastOperation == 1) //installed
                    {
                        dr["Status"] = string.Format("{0} - {1}", global_data.installedbuttonName, global_data.success);
                    }
                    else if (item.lastOperation == 2) //uninstall
                    {
                        dr["Status"] = string.Format("{0} - {1}", global_data.uninstallbuttonName, global_data.success);
                    }                    
                }                
                else if (String.Equals(item.Status_int, status_install)) //failure = 1
                {
                    if (item.lastOperation == 0) //install
                    {
                        dr["Status"] = string.Format("{0} - {1}", global_data.installbuttonName, global_data.failure);
                    }
                    else if (item.lastOperation == 1) //installed
                    {
                        dr["Status"] = string.Format("{0} - {1}", global_data.installedbuttonName, global_data.failure);
                    }
                    else if (item.lastOperation == 2) //uninstall
                    {
                        dr["Status"] = string.Format("{0} - {1}", global_data.uninstallbuttonName, global_data.failure);
                    }
                }
                dr["Remarks"] = item.Remarks;
                dr["PackID_ConfigType"] = item.PackID_ConfigType;
                dr["lastOperation"] = item.lastOperation;
                global_data.swHistorytable.SyncAdd(dr);
            }
        }
        /// <summary>
        /// Loads the system history file and then the user history file into swHistorytable, in
        /// that order. Missing files and bad JSON behave as in loadSWListdata.
        /// </summary>
        static void loadSWHistorydata()
        {
            String userhistjson = string.Empty;
            global_data.swHistory[] usrhistory;
            String syshistjson = string.Empty;
            if (File.Exists(global_data.SystemHistfilePath))
            {
                dclogger.InfoLog("loadSWHistorydata : History file found. Loading.. " + global_data.SystemHistfilePath);
                StreamReader sr;
                using (sr = new StreamReader(global_data.SystemHistfilePath, Encoding.UTF8))
                {
                    syshistjson = sr.ReadToEnd();
                }
                sr.Close();

                var sysserializer = new JavaScriptSerializer();
                global_data.swHistory[] syshistory = sysserializer.Deserialize<global_data.swHistory[]>(syshistjson);
                if (syshistory != null)
                {
                    AddArrayToSWHistoryTable(syshistory);
                }
                if (syshistory != null)
                {
                    dclogger.InfoLog("loadSWHistorydata : No. of System History Rows added    :" + syshistory.Length);
                }
            }
            else
            {
                dclogger.InfoLog("loadSWHistorydata : System History file not found   :" + global_data.SystemHistfilePath);
            }
            if (File.Exists(global_data.UserHistfilePath))
            {
                dclogger.InfoLog("loadSWHistorydata : History file found. Loading.. " + global_data.UserHistfilePath);
                StreamReader sr;
                using (sr = new StreamReader(global_data.UserHistfilePath, Encoding.UTF8))
                {
                    userhistjson = sr.ReadToEnd();
                }
                sr.Close();

                var serializer = new JavaScriptSerializer();
                usrhistory = serializer.Deserialize<global_data.swHistory[]>(userhistjson);
                if (usrhistory != null)
                {
                    AddArrayToSWHistoryTable(usrhistory);
                }
                if (usrhistory != null)
                {
                    dclogger.InfoLog("loadSWHistorydata : No. of User History Rows added    :" + usrhistory.Length);
                }
            }
            else
            {
                dclogger.InfoLog("loadSWHistorydata : User History file not found   :" + global_data.UserHistfilePath);
            }
        }
        /// <summary>
        /// Adds approval entries to swApprovaltable and rebuilds global_data.swRequest_HistArray
        /// alongside, one slot per entry at the same index. The array is replaced on each call, so
        /// GetRequestHistory only sees the entries from the latest call. Request_count is taken
        /// from the Request_Reason length. The RequestAt, Request_Reason and RespondedAt arrays are
        /// copied element by element.
        /// </summary>
        static void AddArrayToSWApprovalTable(global_data.swApproval[] swApprovallist)
        {
            int arraysize = swApprovallist.Length;           
            global_data.swRequest_HistArray = new global_data.swRequest_Hist[arraysize];            
            for (int count = 0; count < arraysize; count++)
            {
                DataRow dr = global_data.swApprovaltable.NewRow();
                global_data.swApproval item = swApprovallist[count];
                dr["InstAt"] = item.InstAt;
                dr["last_RespondedAt"] = item.last_RespondedAt;
                dr["last_RequestAt"] = item.last_RequestAt;
                dr["last_request_reason"] = item.last_request_reason;
                dr["Status_int"] = item.Status_int;
                // Only "0" and "1" get a Status text here. Request states keep Status empty in
                // this table.
                if (String.Equals(item.Status_int, status_installed)) //success = 0
                {
                    dr["Status"] = global_data.success;
                }
                else if (String.Equals(item.Status_int, status_install)) //failure = 1
                {
                    dr["Status"] = global_data.failure;
                }
                dr["Remarks"] = item.Remarks;
                dr["PackID_ConfigType"] = item.PackID_ConfigType;
                global_data.swRequest_HistArray[count].PackID_ConfigType = item.PackID_ConfigType;
                if (item.RequestAt != null)
                {
                    int Length = item.RequestAt.Length;
                    global_data.swRequest_HistArray[count].RequestAt = new string[Length];
                    for (int request_count = 0; request_count < Length; request_count++)
                    {
                        global_data.swRequest_HistArray[count].RequestAt[request_count] = item.RequestAt[request_count];
                    }
                }
                if (item.Request_Reason != null)
                {
                    int Length = item.Request_Reason.Length;
                    global_data.swRequest_HistArray[count].Request_Reason = new string[Length];
                    for (int request_count = 0; request_count < Length; request_count++)
                    {
                        global_data.swRequest_HistArray[count].Request_Reason[request_count] = item.Request_Reason[request_count];
                    }
                    global_data.swRequest_HistArray[count].Request_count = Length;
                }
                if (item.RespondedAt != null)
                {
                    int Length = item.RespondedAt.Length;
                    global_data.swRequest_HistArray[count].RespondedAt = new string[Length];
                    for (int respond_count = 0; respond_count < Length; respond_count++)
                    {
                        global_data.swRequest_HistArray[count].RespondedAt[respond_count] = item.RespondedAt[respond_count];
                    }
                }
                global_data.swApprovaltable.SyncAdd(dr);
            }                      
        }
        /// <summary>
        /// Only the user approval file is read; this load has no computer-level approval file.
        /// </summary>
        static void loadSWApprovaldata()
        {
            var serializer = new JavaScriptSerializer();
            string userjson = string.Empty;
            global_data.swApproval[] userlist = null;
            if (File.Exists(global_data.UserApprovalfilePath))
            {
                dclogger.InfoLog("loadSWListdata : user catalog file found. Loading.. " + global_data.UserApprovalfilePath);
                StreamReader sr;
                using (sr = new StreamReader(global_data.UserApprovalfilePath, Encoding.UTF8))
                {
                    userjson = sr.ReadToEnd();
                }
                sr.Close();
                userlist = serializer.Deserialize<global_data.swApproval[]>(userjson);
                if (userlist != null)
                {
                    AddArrayToSWApprovalTable(userlist);
                }
                if (userlist != null)
                {
                    dclogger.InfoLog("loadSWApprovaldata : No. of User Rows added    :" + userlist.Length);
                }
            }
            else
            {
                dclogger.InfoLog("loadSWApprovaldata : user Approval file not found   :" + global_data.UserfilePath);
            }
        }

        /// <summary>
        /// Left-joins swApprovaltable to the catalog entries that need approval (Approval_req "2")
        /// on PackID_ConfigType. An approval row with matches is copied once per match. A row
        /// without one becomes an empty new row with no key, so it cannot join later. Example:
        /// approvals for A and B, where catalog A needs approval and B does not, give A's row plus
        /// one blank row. The catalog key column is renamed during the join and renamed back at the
        /// end.
        /// </summary>
        static DataTable RemoveInvalidApprovalTableRows()
        {
            DataTable dtblLeft = global_data.swApprovaltable;
            DataTable dtblRight = global_data.swListtable;
            string colToJoinOn = "PackID_ConfigType";
            dclogger.DebugLog("Inside RemoveInvalidApprovalTableRows  method ");
            // This temporary name keeps the right-hand key column distinct from the left one while
            // both tables are in the join.
            string strTempColName = colToJoinOn + "_2";

            //Change this because this is the reference column to join on
            if (dtblRight.Columns.Contains(colToJoinOn))
                dtblRight.Columns[colToJoinOn].ColumnName = strTempColName;

            //Only need the original columns and the incomming ones.
            //All unique columns from each table.  More efficient.
            var dtblMerged = dtblLeft.Clone();

            // If the key column is missing from either table, an empty table with that column is
            // returned instead of a join.
            if (!dtblLeft.Columns.Contains(colToJoinOn) || (!dtblRight.Columns.Contains(colToJoinOn) &&
                !dtblRight.Columns.Contains(strTempColName)))
            {
                if (!dtblMerged.Columns.Contains(colToJoinOn))
                {
                    dtblMerged.Columns.Add(colToJoinOn);
                }
                dclogger.ErrorLog(colToJoinOn + "  does not exist in both DataTables");
                return dtblMerged;
            }

            // DefaultIfEmpty yields a null match for approvals with no approval-required catalog
            // entry. Those rows produce dtblLeft.NewRow().ItemArray, a row of default values.
            var queryJoinType = from rowLeft in dtblLeft.AsEnumerable()
            join subRight in
           (from r in dtblRight.AsEnumerable() where r.Field<string>("Approval_req") == status_raiserequest select r)
            on rowLeft[colToJoinOn] equals subRight[strTempColName] into gj
            from subRight in gj.DefaultIfEmpty()
            select subRight == null
               ? dtblLeft.NewRow().ItemArray
               : rowLeft.ItemArray;
            foreach (object[] values in queryJoinType)
                dtblMerged.Rows.Add(values);

            //Undo change made
            dtblRight.Columns[strTempColName].ColumnName = colToJoinOn;
            dclogger.writeDataTable(dtblMerged);
            dclogger.DebugLog("End of RemoveInvalidApprovalTableRows  method ");
            return dtblMerged;
        }
        /// <summary>
        /// Starts from catalog entries with Approval_req "2" and left-joins the approval rows that
        /// have a last_RespondedAt value. An entry with no responded approval keeps its values, and
        /// one with a response becomes a blank row. For each kept key, the first swHistorytable row
        /// with that key whose Status_int is not "0" is deleted. loadSWcatalogdata ignores the
        /// returned table and relies only on that deletion.
        /// </summary>
        static DataTable RemoveInvalidHistoryTableRows()
        {
            DataTable dtblLeft = global_data.swApprovaltable;
            DataTable dtblRight = global_data.swListtable;
            string colToJoinOn = "PackID_ConfigType";
            dclogger.DebugLog("Inside RemoveInvalidHistoryTableRows  method ");
            string strTempColName = colToJoinOn + "_2";

            //Change this because this is the reference column to join on
            if (dtblLeft.Columns.Contains(colToJoinOn))
                dtblLeft.Columns[colToJoinOn].ColumnName = strTempColName;

            //Only need the original columns and the incomming ones.
            //All unique columns from each table.  More efficient.
            var dtblMerged = dtblRight.Clone();

            if (!dtblRight.Columns.Contains(colToJoinOn) || (!dtblLeft.Columns.Contains(colToJoinOn) &&
                !dtblLeft.Columns.Contains(strTempColName)))
            {
                if (!dtblMerged.Columns.Contains(colToJoinOn))
                {
                    dtblMerged.Columns.Add(colToJoinOn);
                }
                dclogger.ErrorLog(colToJoinOn + "  does not exist in both DataTables");
                return dtblMerged;
            }

            var queryJoinType = from rowRight in
                            (from r in dtblRight.AsEnumerable() where r.Field<string>("Approval_req") == status_raiserequest select r)
                                  join subRight in
                                     (from r in dtblLeft.AsEnumerable() where r.Field<string>("last_RespondedAt") != null select r)
                                      on rowRight[colToJoinOn] equals subRight[strTempColName] into gj
                                  from subRight in gj.DefaultIfEmpty()
                                  select subRight == null
                                     ? rowRight.ItemArray
                                     : dtblRight.NewRow().ItemArray;
            foreach (object[] values in queryJoinType)
                dtblMerged.Rows.Add(values);

            //Undo change made
            dtblLeft.Columns[strTempColName].ColumnName = colToJoinOn;
            dclogger.writeDataTable(dtblMerged);


            //Deleting history table rows where PackConfigId_type entry doesnot exist in Catalog
            EnumerableRowCollection<DataRow> delrows;
            String key = string.Empty;
            foreach (DataRow delrow in dtblMerged.Rows)
            {
                // Blank rows from the join have DBNull keys and are skipped. DataTable column
                // lookup falls back to a case-insensitive match, so "packID_ConfigType" reaches
                // the PackID_ConfigType column.
                if (delrow["packID_ConfigType"] != DBNull.Value)
                {
                    key = (string)delrow["packID_ConfigType"];
                    if (key != String.Empty)
                    {
                        delrows = from r in global_data.swHistorytable.AsEnumerable() where r.Field<string>("Status_int") != "0" && r.Field<string>("packID_ConfigType") == key select r;
                        foreach (var ddr in delrows)
                        {
                            ddr.Delete();
                            // At most one history row is removed per key. The break also ends the
                            // enumeration over the table that Delete has just changed.
                            break;
                        }
                    }
                }
            }
            dclogger.DebugLog("End of RemoveInvalidApprovalTableRows  method ");
            return dtblMerged;
        }
        /// <summary>
        /// Rebuilds global_data.swCatalogtable from disk, and the steps must run in this order. The
        /// list and approval tables are filled before the two RemoveInvalid steps. History is
        /// trimmed before it is merged with the filtered approval copy. The catalog is then a left
        /// join of the list with that merge, so every catalog entry stays. All source tables are
        /// emptied afterwards, swApprovaltable included, which is why it needs no clearing at the
        /// start.
        /// </summary>
        static void loadSWcatalogdata()
        {
            global_data.swListtable.Clear();
            global_data.swHistorytable.Clear();

            loadSWListdata();
            loadSWApprovaldata();
            loadSWHistorydata();
            global_data.swCatalogtable.Clear();
            global_data.swHist_Approvetable.Clear();
            DataTable swApprovetable_copy = null;
            swApprovetable_copy = RemoveInvalidApprovalTableRows();

             RemoveInvalidHistoryTableRows();
            // The casts require JoinTwoDataTablesOnOneColumn to return sspdatatable instances for
            // both results.
            global_data.swHist_Approvetable = (sspdatatable)DataTableHelper.JoinTwoDataTablesOnOneColumn(global_data.swHistorytable, swApprovetable_copy, "PackID_ConfigType",
                DataTableHelper.JoinType.Merge);
            global_data.swCatalogtable = (sspdatatable)DataTableHelper.JoinTwoDataTablesOnOneColumn(global_data.swListtable, global_data.swHist_Approvetable, "PackID_ConfigType", DataTableHelper.JoinType.Left);
            global_data.swListtable.Clear();
            global_data.swHistorytable.Clear();
            global_data.swApprovaltable.Clear();
            global_data.swHist_Approvetable.Clear();
            dclogger.InfoLog("loadSWcatalogdata : Resultant rows count after joining two data tables   :" + global_data.swCatalogtable.Rows.Count);

        }

        /// <summary>
        /// Maps one swCatalogtable row onto a new swCatalog; for any other type of obj, it returns
        /// obj unchanged. DBNull cells become "" through ToString, so catalog entries without
        /// history get Status_int "". NewApp, CollID, PackID, PackType, ButtonCode and iOperation
        /// go through Convert.ToInt32 and throw on empty text, so every catalog row needs them.
        /// packMode and lastOperation fall back to 0 when empty.
        /// </summary>
        object GetdataItem(DataRow row, object obj)
        {
            // Creating a generic object here so we can load any of the given object-store types , for the time being hard code it.
           
            if (obj is global_data.swCatalog)
            {
                global_data.swCatalog swdataoj = new global_data.swCatalog();
                swdataoj.AppName = row["AppName"].ToString();
                swdataoj.AppDesc = row["AppDesc"].ToString();
                swdataoj.AppVendor = row["AppVendor"].ToString();
                swdataoj.InstAt = row["InstAt"].ToString();
                swdataoj.NewApp = Convert.ToInt32(row["NewApp"].ToString());
                swdataoj.last_RequestAt = row["last_RequestAt"].ToString();
                swdataoj.last_RespondedAt = row["last_RespondedAt"].ToString();
                swdataoj.last_request_reason = row["last_request_reason"].ToString();
                swdataoj.Status_int = row["Status_int"].ToString();
                swdataoj.Status = row["Status"].ToString();
                swdataoj.Action = row["Action"].ToString();
                swdataoj.Remarks = row["Remarks"].ToString();
                swdataoj.Approval_req = row["Approval_req"].ToString();
                swdataoj.PackID_ConfigType = row["PackID_ConfigType"].ToString();
                swdataoj.CollID = Convert.ToInt32(row["CollID"].ToString());
                swdataoj.PackID = Convert.ToInt32(row["PackID"].ToString());
                swdataoj.PackType = Convert.ToInt32(row["PackType"].ToString());
                swdataoj.PackVersion = row["packVersion"].ToString();
                swdataoj.ButtonCode = Convert.ToInt32(row["ButtonCode"].ToString());
                swdataoj.Published_At = row["Published_At"].ToString();
                swdataoj.PackageLongTime = row["PackageLongTime"].ToString();
                swdataoj.iOperation = Convert.ToInt32(row["iOperation"].ToString());
                swdataoj.packMode = ((!row["packMode"].ToString().Equals(string.Empty)) ? Convert.ToInt32(row["packMode"].ToString()) : 0);
                swdataoj.lastOperation = ((!row["lastOperation"].ToString().Equals(string.Empty)) ? Convert.ToInt32(row["lastOperation"].ToString()) : 0);
                obj = swdataoj;
            }
            return obj;
        }
 
        /// <summary>
        /// Copies one key's request history from swRequest_HistArray into a fresh
        /// global_data.requestHistory; install_Click calls this before opening the pending and
        /// rejected dialogs. Request_count and Respond_count come from the array lengths, so three
        /// reasons and two responses give 3 and 2. If no slot matches, requestHistory keeps its
        /// defaults. If several slots match, the last one wins.
        /// </summary>
        void GetRequestHistory(string PackID_ConfigType)
        {           
            global_data.requestHistory = new global_data.swRequest_Hist();
            int totalpackid = global_data.swRequest_HistArray.Length;            
            for (int count = 0; count < totalpackid; count++)
            {
                string pack_id = global_data.swRequest_HistArray[count].PackID_ConfigType;                
                if (String.Equals(PackID_ConfigType, pack_id))
                {
                    if (global_data.swRequest_HistArray[count].RequestAt != null)
                    {
                        global_data.requestHistory.PackID_ConfigType = global_data.swRequest_HistArray[count].PackID_ConfigType;
                        int Length = global_data.swRequest_HistArray[count].RequestAt.Length;
                        global_data.requestHistory.RequestAt = new string[Length];
                        for (int request_count = 0; request_count < Length; request_count++)
                        {
                            global_data.requestHistory.RequestAt[request_count] = global_data.swRequest_HistArray[count].RequestAt[request_count];
                        }
                    }
                    if (global_data.swRequest_HistArray[count].Request_Reason != null)
                    {
                        int Length = global_data.swRequest_HistArray[count].Request_Reason.Length;
                        global_data.requestHistory.Request_Reason = new string[Length];
                        for (int request_count = 0; request_count < Length; request_count++)
                        {
                            global_data.requestHistory.Request_Reason[request_count] = global_data.swRequest_HistArray[count].Request_Reason[request_count];
                        }
                        global_data.requestHistory.Request_count = Length;
                    }
                    if (global_data.swRequest_HistArray[count].RespondedAt != null)
                    {
                        int Length = global_data.swRequest_HistArray[count].RespondedAt.Length;
                        global_data.requestHistory.RespondedAt = new string[Length];
                        for (int respond_count = 0; respond_count < Length; respond_count++)
                        {
                            global_data.requestHistory.RespondedAt[respond_count] = global_data.swRequest_HistArray[count].RespondedAt[respond_count];
                        }
                        global_data.requestHistory.Respond_count = Length;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one item to the status counters. An item that needs approval and has no status yet
        /// counts as raise-request. Some statuses raise two counters: "1" counts as install and
        /// failed, and "4" counts as approved and install. Anything else, including "", counts as
        /// install, and as a pending update when ButtonCode is 1. status_all goes up for every
        /// item.
        /// </summary>
        void UpdateStatusCount(global_data.swCatalog swCatalogobj)
        {
            string approval_req = swCatalogobj.Approval_req;
            string status_int = string.Empty;
            if (String.Equals(approval_req, "2") && String.Equals(swCatalogobj.Status_int, string.Empty))
            {
                status_int = swCatalogobj.Approval_req;
            }
            else
            {
                status_int = swCatalogobj.Status_int;
            }
            switch (status_int)
            {
                case status_install:
                    global_data.Status_filter_count.status_Install++;
                    global_data.Status_filter_count.status_Failed++;
                    break;
                case status_installed:
                    global_data.Status_filter_count.status_Installed++;
                    break;
                case status_raiserequest:
                    global_data.Status_filter_count.status_Request++;
                    break;
                case status_request_pending:
                    global_data.Status_filter_count.status_Request_pending++;
                    break;
                case status_request_approved:
                    global_data.Status_filter_count.status_Request_approved++;
                    global_data.Status_filter_count.status_Install++;
                    break;
                case status_request_rejected:
                    global_data.Status_filter_count.status_Request_rejected++;
                    break;
                default:
                    global_data.Status_filter_count.status_Install++;
                    if (swCatalogobj.ButtonCode == 1)
                    {
                        global_data.Apps_filter_count.Updates_Pending++;
                    }
                    break;
            }
            global_data.Status_filter_count.status_all++;
        }
        /// <summary>
        /// Apps_all is copied from status_all, so UpdateStatusCount must run first for the same
        /// item. NewApp 1 counts as latest, and packMode 1 (uninstall only, per GetComboSource)
        /// counts for the uninstall filter.
        /// </summary>
        void UpdateAppsCount(global_data.swCatalog swCatalogobj)
        {
            global_data.Apps_filter_count.Apps_all = global_data.Status_filter_count.status_all;
            if (swCatalogobj.NewApp == 1)
            {
                global_data.Apps_filter_count.Apps_Latest++;
            }
            if (swCatalogobj.packMode == 1)
            {
                global_data.Apps_filter_count.Apps_Uninstall++;
            }
        }
        /// <summary>
        /// Sorts an item into day ranges by whole calendar days between today and PackageLongTime.
        /// The ranges overlap: a package dated two days back counts in Last_3, Last_7, Last_15,
        /// Last_30 and Days_all, and one dated today also counts in Today. A missing date counts
        /// only in Days_all. Convert.ToDateTime parses with the current culture, which matches the
        /// ToShortDateString that wrote the value.
        /// </summary>
        void UpdateDaysCount(global_data.swCatalog swcatalogobj)
        {
            if(swcatalogobj.PackageLongTime == null || swcatalogobj.PackageLongTime.Equals(""))
            {
                global_data.Days_filter_count.Days_all++;
                return;
            }
            DateTime curdate = DateTime.Now;
            DateTime temptime = Convert.ToDateTime(swcatalogobj.PackageLongTime);
            double days = (curdate.Date - temptime.Date).TotalDays;
            // Comparing the .Date parts gives whole days, so the time of day never shifts an item
            // into another range.
            if (days < 1 && curdate.Date == temptime.Date)
            {
                global_data.Days_filter_count.Today++;
            }
            if(days <= 3)
            {
                global_data.Days_filter_count.Last_3_days++;
            }
            if (days <= 7)
            {
                global_data.Days_filter_count.Last_7_days++;
            }
            if (days <= 15)
            {
                global_data.Days_filter_count.Last_15_days++;
            }
            if (days <= 30)
            {
                global_data.Days_filter_count.Last_30_days++;
            }
            global_data.Days_filter_count.Days_all++;
        }

        /// <summary>
        /// Resets every filter counter, then turns each swCatalogtable row into a swCatalog,
        /// appends it to swcataloglist and counts it. Because it appends, callers clear
        /// swcataloglist first, as the worker loops do. setitems reads the counters only after this
        /// has run.
        /// </summary>
        void LoadDatatoList()
        {
            int rowscount = global_data.swCatalogtable.Rows.Count;
            global_data.Status_filter_count.status_all = 0; global_data.Status_filter_count.status_Install = 0; global_data.Status_filter_count.status_Installed = 0;
            global_data.Status_filter_count.status_Failed = 0; global_data.Status_filter_count.status_Request = 0; global_data.Status_filter_count.status_Request_approved = 0;
            global_data.Status_filter_count.status_Request_pending = 0; global_data.Status_filter_count.status_Request_rejected = 0;
            global_data.Apps_filter_count.Apps_all = 0; global_data.Apps_filter_count.Apps_Latest = 0; global_data.Apps_filter_count.Apps_Uninstall = 0;
            global_data.Apps_filter_count.Updates_Pending = 0;
            global_data.Days_filter_count.Days_all = 0; global_data.Days_filter_count.Today = 0; global_data.Days_filter_count.Last_3_days = 0; global_data.Days_filter_count.Last_7_days = 0; global_data.Days_filter_count.Last_15_days = 0;
            global_data.Days_filter_count.Last_30_days = 0;
            if (rowscount > 0)
            {
                for (int i = 0; i < rowscount; i++)
                {
                    DataRow row = global_data.swCatalogtable.Rows[i];
                    global_data.swCatalog swCatalogobj = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());
                    swcataloglist.Add(swCatalogobj);
                    UpdateStatusCount(swCatalogobj);
                    UpdateAppsCount(swCatalogobj);
                    UpdateDaysCount(swCatalogobj);
                }
            }
        }

        /// <summary>
        /// Progress-start loop. When setprogressviewnotify fires, the active key is put in
        /// resetqueue and its row switches to the progress look. The loop then waits for
        /// setprogressdonenotify and sets resetprogressviewnotify, which hands the same key to
        /// ResetWorker_DoWork. exitthread is polled without blocking, and only at the end of each
        /// cycle.
        /// </summary>
        void SetWorker_DoWork(Object Sender, DoWorkEventArgs e)
        {
            do
            {
                dclogger.InfoLog("SetWorker_DoWork : waiting for setprogressviewnotify");
                global_data.setprogressviewnotify.WaitOne();
                dclogger.InfoLog("SetWorker_DoWork :  setprogressviewnotify event received ");
               

                    if (global_data.activeCollnId != null)
                    {
                        global_data.resetqueue.Enqueue(global_data.activeCollnId);
                        dclogger.InfoLog("SetWorker_DoWork : setting progress for unique ID  : " + global_data.activeCollnId);
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                        {
                            SetProgress(global_data.activeCollnId);
                        });
                    }
               
                try { global_data.setprogressviewnotify.Reset(); }
                catch (System.InvalidOperationException invExp)
                {
                    dclogger.InfoLog(invExp.Message);
                }
                catch (Exception ex)
                {
                    dclogger.InfoLog(ex.Message);
                }
                
                dclogger.InfoLog("SetWorker_DoWork :  setprogressviewnotify reset done ");
                dclogger.InfoLog("SetWorker_DoWork :  Waiting for setprogressdonenotify ");
                global_data.setprogressdonenotify.WaitOne();
                dclogger.InfoLog("SetWorker_DoWork :  setprogressdonenotify event received ");
                global_data.resetprogressviewnotify.Set();
                dclogger.InfoLog("SetWorker_DoWork :  resetprogressviewnotify event set ");               
            } while (global_data.exitthread.WaitOne(0) == false);
            dclogger.InfoLog("SetWorker_DoWork :  Exitthread event received ");
        }
        /// <summary>
        /// Runs when the loop has seen exitthread and returned, and closes the window.
        /// </summary>
        private void SetWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Progress-end loop paired with SetWorker_DoWork. Each resetprogressviewnotify takes the
        /// next queued key, reloads the catalog, rebuilds the filters and paging, updates the
        /// buttons, and restores that row's controls through ResetProgress. The search text is
        /// cleared and set back so the current search applies to the reloaded data.
        /// </summary>
        void ResetWorker_DoWork(Object Sender, DoWorkEventArgs e)
        {

            do
            {
                dclogger.InfoLog("ResetWorker_DoWork : waiting for resetprogressviewnotify");
                global_data.resetprogressviewnotify.WaitOne();
                dclogger.InfoLog("ResetWorker_DoWork :  resetprogressviewnotify event received ");
                // Takes the key SetWorker_DoWork queued in this cycle, so the two loops stay
                // paired one key per cycle.
                String lastactivecolld = global_data.resetqueue.Dequeue();
                dclogger.InfoLog("ResetWorker_DoWork : Resetting progress for unique ID  : " + lastactivecolld);
                    // The table is reloaded on the UI thread, so the grid and the filters never
                    // read it while it is being refilled.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        swcataloglist.Clear();
                        loadSWcatalogdata();
                        LoadDatatoList();
                    });
                    if (lastactivecolld != null)
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                        {

                            InitializeFilterSearchDropDown(action_update);
                            int list = swcataloglist.Count;
                            if (swcataloglist.Count == 0)
                            {
                                list = 1;
                            }
                            pagenvobj = new pagenavigation(swcataloglist, ref softwarecatalogGrid, new global_data.swCatalog(), list);
                            pagenvobj.firstpage();
                            SortDataGrid(softwarecatalogGrid);
                            updateGridButtons();
                            ResetProgress(lastactivecolld);
                            //Trigger the search
                            if (((TextBox)search).Text != null)
                            {

                                string tempText = ((TextBox)search).Text;
                                ((TextBox)search).Text = "";
                                ((TextBox)search).Text = tempText;
                            }
                        });
                    }

                
                try { global_data.resetprogressviewnotify.Reset(); }
                catch (System.InvalidOperationException invExp)
                {
                    dclogger.InfoLog(invExp.Message);
                }
                catch (Exception ex)
                {
                    dclogger.InfoLog(ex.Message);
                }
                dclogger.InfoLog("ResetWorker_DoWork:  resetprogressviewnotify reset done ");
            } while (global_data.exitthread.WaitOne(0) == false);
            dclogger.InfoLog("ResetWorker_DoWork :  Exitthread event received ");
        }
        private void ResetWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Catalog-refresh loop. Each Updatecatalognotify rebuilds swcataloglist, the filters and
        /// the pager on the UI thread, updates the last-refresh label, and shows the update button
        /// that update_Click hid. After the reset, every row with Status_int 4 (request approved)
        /// has its key added to installqueue. updateGridButtons then shows those rows with the
        /// queued label.
        /// </summary>
        void TableupdateWorker_DoWork(Object Sender, DoWorkEventArgs e)
        {
            do
            {
                dclogger.InfoLog("TableupdateWorker_DoWork : waiting for Updatecatalognotify");
                global_data.Updatecatalognotify.WaitOne();
                dclogger.InfoLog("TableupdateWorker_DoWork:  Updatecatalognotify event received ");
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                {
                    swcataloglist.Clear();
                    global_data.swListtable.Clear();
                    global_data.swHistorytable.Clear();
                    loadSWcatalogdata();
                    LoadDatatoList();
                    InitializeFilterSearchDropDown(action_update);
                    // Items.Clear empties the rows that search_TextChanged added directly to Items
                    // before the new pager is built.
                    softwarecatalogGrid.Items.Clear();
                    int list = swcataloglist.Count;
                    if (swcataloglist.Count == 0)
                    {
                        list = 1;
                    }
                    pagenvobj = new pagenavigation(swcataloglist, ref softwarecatalogGrid, new global_data.swCatalog(), list);
                    pagenvobj.firstpage();
                    SortDataGrid(softwarecatalogGrid);
                    UpdateLastCatalogAccessTime();
                    update_button.Visibility = Visibility.Visible;

                    //Trigger the search
                    if (((TextBox)search).Text != null)
                    {

                        string tempText = ((TextBox)search).Text;
                        ((TextBox)search).Text = "";
                        ((TextBox)search).Text = tempText;
                    }
                    
                });
                try { global_data.Updatecatalognotify.Reset(); }
                catch (System.InvalidOperationException invExp)
                {
                    dclogger.InfoLog(invExp.Message);
                }
                catch (Exception ex)
                {
                    dclogger.InfoLog(ex.Message);
                }
                dclogger.InfoLog("TableupdateWorker_DoWork:  Updatecatalognotify event set ");

               this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
               {
                   DataRow[] five2rows =
                   global_data.swCatalogtable.Select("Status_int = 4");
                   foreach (DataRow dr in five2rows)
                   {
                       global_data.swCatalog swdataoj = (global_data.swCatalog)GetdataItem(dr, new global_data.swCatalog());
                       global_data.installqueue.Enqueue(swdataoj.PackID_ConfigType);
                   }
                   updateGridButtons();
               });

            } while (global_data.exitthread.WaitOne(0) == false);
            dclogger.InfoLog("TableupdateWorker_DoWork :  Exitthread event received ");
        }
        /// <summary>
        /// Completion handler with the same name as the DoWork method. Its
        /// RunWorkerCompletedEventArgs parameter makes it a separate overload, and the
        /// RunWorkerCompletedEventHandler in UIlistener binds to it. It closes the window.
        /// </summary>
        private void TableupdateWorker_DoWork(object Sender, RunWorkerCompletedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Applies the outcome of a request, resend or cancel. A start code puts a temporary status
        /// on the row ("20" requesting, "21" cancelling), relabels the stored button, stops its
        /// clicks and sets Request_cancel_active. Success reloads the whole catalog from disk.
        /// Failure puts back the earlier status ("2" after a failed request, "3" after a failed
        /// cancel, "5" after a failed resend) and re-enables the button. Any other code only resets
        /// the event.
        /// </summary>
        void RequestNotificationworker_DoWork(Object Sender, DoWorkEventArgs e)
        {
            do
            {
                dclogger.InfoLog("RequestNotificationworker_DoWork : waiting for Updatecatalognotify");
                global_data.Request_cancel_notify.WaitOne();
                dclogger.InfoLog("RequestNotificationworker_DoWork:  Updatecatalognotify event received ");

                if (Request_cancel_RtnValue == REQUEST_STARTED || Request_cancel_RtnValue == RESEND_REQUEST_STARTED)
                {
                    Request_cancel_active = true;
                    DataRow[] req_tmprows =
                    global_data.swCatalogtable.Select("PackID_ConfigType like '" + Request_cancel_PackID_ConfigType + "'");
                    foreach (DataRow req_tmpdr in req_tmprows)
                    {
                        req_tmpdr["Status_int"] = status_requesting;
                        // AcceptChanges commits the table's pending edits so the row is Unchanged,
                        // which SetModified requires; the row then reads as Modified.
                        global_data.swCatalogtable.AcceptChanges();
                        req_tmpdr.SetModified();
                    }                   

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        // Request_cancel_Button is the button install_Click stored. Changes to it
                        // go through the Dispatcher because this loop runs on a worker thread.
                        Request_cancel_Button.Content = global_data.RequestingbuttonName;
                        Request_cancel_Button.IsHitTestVisible = false; 
                    });
                }
                else if (Request_cancel_RtnValue == REQUEST_SUCCESS || Request_cancel_RtnValue == CANCEL_REQUEST_SUCCESS || Request_cancel_RtnValue == RESEND_REQUEST_SUCCESS)
                {
                    //Change filter counts on refreshing
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        // Success reloads from disk and rebuilds the filter counts, so the row's
                        // status comes from the files again instead of the temporary value.
                        swcataloglist.Clear();
                        global_data.swListtable.Clear();
                        global_data.swHistorytable.Clear();
                        loadSWcatalogdata();
                        LoadDatatoList();
                        InitializeFilterSearchDropDown(action_update);
                    });

                    Request_cancel_active = false;
                }
                else if (Request_cancel_RtnValue == REQUEST_FAILED)
                {
                    DataRow[] req_tmprows =
                   global_data.swCatalogtable.Select("PackID_ConfigType like '" + Request_cancel_PackID_ConfigType + "'");
                    foreach (DataRow req_tmpdr in req_tmprows)
                    {
                        req_tmpdr["Status_int"] = "2";
                        global_data.swCatalogtable.AcceptChanges();
                        req_tmpdr.SetModified();
                    } 
                     
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        Request_cancel_Button.Content = global_data.raiserequestbuttonName;
                        Request_cancel_Button.IsHitTestVisible = true;
                        updateGridButtons();                       
                    });

                    Request_cancel_active = false;
                }
                else if (Request_cancel_RtnValue == CANCEL_REQUEST_STARTED)
                {
                    Request_cancel_active = true;
                    DataRow[] cancel_tmprows =
                   global_data.swCatalogtable.Select("PackID_ConfigType like '" + Request_cancel_PackID_ConfigType + "'");
                    foreach (DataRow cancel_tmpdr in cancel_tmprows)
                    {
                        cancel_tmpdr["Status_int"] = status_cancelling;
                        global_data.swCatalogtable.AcceptChanges();
                        cancel_tmpdr.SetModified();
                    } 
                                       
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        Request_cancel_Button.Content = global_data.CancellingbuttonName;
                        Request_cancel_Button.IsHitTestVisible = false;
                    });
                }
                else if (Request_cancel_RtnValue == CANCEL_REQUEST_FAILED)
                {
                    DataRow[] cancel_tmprows =
                    global_data.swCatalogtable.Select("PackID_ConfigType like '" + Request_cancel_PackID_ConfigType + "'");
                    foreach (DataRow cancel_tmpdr in cancel_tmprows)
                    {
                        cancel_tmpdr["Status_int"] = "3";
                        global_data.swCatalogtable.AcceptChanges();
                        cancel_tmpdr.SetModified();
                    }                  

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        Request_cancel_Button.Content = global_data.requestedbuttonName;
                        Request_cancel_Button.IsHitTestVisible = true;
                        updateGridButtons();
                    });

                    Request_cancel_active = false;
                }
                else if (Request_cancel_RtnValue == RESEND_REQUEST_FAILED)
                {
                    DataRow[] resend_tmprows =
                    global_data.swCatalogtable.Select("PackID_ConfigType like '" + Request_cancel_PackID_ConfigType + "'");
                    foreach (DataRow resend_tmpdr in resend_tmprows)
                    {
                        resend_tmpdr["Status_int"] = "5";
                        global_data.swCatalogtable.AcceptChanges();
                        resend_tmpdr.SetModified();
                    } 
                    
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        Request_cancel_Button.Content = global_data.rejectedbuttonName;
                        Request_cancel_Button.IsHitTestVisible = true;
                        updateGridButtons();                        
                    });

                    Request_cancel_active = false;
                }
                try { global_data.Request_cancel_notify.Reset(); }
                catch (System.InvalidOperationException invExp)
                {
                    dclogger.InfoLog(invExp.Message);
                }
                catch (Exception ex)
                {
                    dclogger.InfoLog(ex.Message);
                }
                dclogger.InfoLog("RequestNotificationworker_DoWork:  Updatecatalognotify event set ");
            } while (global_data.exitthread.WaitOne(0) == false);
            dclogger.InfoLog("RequestNotificationworker_DoWork :  Exitthread event received ");
        }
        private void RequestNotificationworker_DoWork(object Sender, RunWorkerCompletedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Starts the four listener workers; Window_Loaded calls this once per window. A second
        /// call would start a second set waiting on the same events. Each worker's completion
        /// handler closes the window when its loop exits.
        /// </summary>
        void UIlistener()
        {
            BackgroundWorker SetWorker = new BackgroundWorker();
            BackgroundWorker ResetWorker = new BackgroundWorker();
            BackgroundWorker TableupdateWorker = new BackgroundWorker();
            BackgroundWorker RequestNotificationworker = new BackgroundWorker();
            SetWorker.WorkerSupportsCancellation = true;
            SetWorker.DoWork += new DoWorkEventHandler(SetWorker_DoWork);
            SetWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SetWorker_RunCompleted);
            if (!(SetWorker.IsBusy))
            {
                SetWorker.RunWorkerAsync();
            }
            else
            {
                Console.WriteLine("Exception");
            }
            dclogger.InfoLog("UIlistener :  setworker Thread started.. ");
            //Set worker thread for uiresetworker
            ResetWorker.WorkerSupportsCancellation = true;
            ResetWorker.DoWork += new DoWorkEventHandler(ResetWorker_DoWork);
            ResetWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ResetWorker_RunCompleted);
            if (!(ResetWorker.IsBusy))
            {
                ResetWorker.RunWorkerAsync();
            }
            else
            {
                Console.WriteLine("Exception");
            }
            dclogger.InfoLog("UIlistener :  resetworker Thread started.. ");
            //Set Worker thread for Tableupdateworker
            TableupdateWorker.WorkerSupportsCancellation = true;
            TableupdateWorker.DoWork += new DoWorkEventHandler(TableupdateWorker_DoWork);
            TableupdateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(TableupdateWorker_DoWork);
            if (!(TableupdateWorker.IsBusy))
            {
                TableupdateWorker.RunWorkerAsync();
            }
            else
            {
                Console.WriteLine("Exception");
            }
            //Set Worker Thread for RequestNotification
            RequestNotificationworker.WorkerSupportsCancellation = true;
            RequestNotificationworker.DoWork += new DoWorkEventHandler(RequestNotificationworker_DoWork);
            RequestNotificationworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RequestNotificationworker_DoWork);
            if (!(RequestNotificationworker.IsBusy))
            {
                RequestNotificationworker.RunWorkerAsync();
            }
            else
            {
                Console.WriteLine("Exception");
            }
            dclogger.InfoLog("UIlistener :  Tableupdateworker Thread started.. ");
        }
        
        /// <summary>
        /// Puts a row into the in-progress look: button and combo hidden, combo items reset,
        /// progress bar indeterminate. The update button is disabled and shows the wait tooltip. If
        /// no row is found for the key, the call only logs. The controls found become the shared
        /// activeButton, activeCombo and activeProgress.
        /// </summary>
        void SetProgress(string PackID_ConfigType)
        {
            dclogger.InfoLog("SetProgress : setting progress for unique ID  : " + PackID_ConfigType);
            DataGridRow dgrow = DataGridExtensions.GetRowBasedOnValue(softwarecatalogGrid, new global_data.swCatalog(), "PackID_ConfigType", PackID_ConfigType);
            if (dgrow != null && dgrow.Item != null)
            {
                int Pack_mode = 0;
                global_data.swCatalog swdataoj = (global_data.swCatalog)dgrow.Item;
                PackID_ConfigType = swdataoj.PackID_ConfigType;
                Pack_mode = swdataoj.packMode;
                // Column 7 is the Action column built in InitializeTableColumns.
                DataGridCell cell = DataGridExtensions.GetCell(softwarecatalogGrid, dgrow, 7);
                if (cell != null)
                {
                    activeButton = DataGridExtensions.GetVisualChild<Button>(cell);
                    activeButton.Visibility = Visibility.Hidden;
                    activeCombo = DataGridExtensions.GetVisualChild<ComboBox>(cell);
                    activeCombo.ItemsSource = GetComboSource(Pack_mode);
                    activeCombo.SelectedIndex = 0;
                    activeCombo.Visibility = Visibility.Hidden;
                    activeProgress = DataGridExtensions.GetVisualChild<ProgressBar>(cell);
                    activeProgress.IsIndeterminate = true;
                    //Disable update button
                    update_button.ToolTip = Update_wait_message;
                    Style bstyle = (Style)(Application.Current.Resources["UpdateButton_inactive"]);
                    //Apply the new Style to the Button.
                    update_button.Style = bstyle;
                    update_button.IsEnabled = false;
                }
            }
            else
            {
                dclogger.InfoLog("SetProgress : retrieved row is null ");
            }
        }

        /// <summary>
        /// Handles a choice in an Action-cell combo. Only the uninstall and reinstall (installed
        /// label) items act. Item 0 is the modify label, so resetting SelectedIndex to 0 re-enters
        /// this handler without acting. After a Yes, iOperation is set on the table row ("2"
        /// uninstall, "1" reinstall) and the key is queued. A null selection throws inside the try
        /// and is only logged.
        /// </summary>
        void combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                String action = (sender as ComboBox).SelectedItem as String;
                bool can_continue = true;
                if ((action.ToLower().Equals(global_data.uninstallbuttonName.ToLower())) || (action.ToLower().Equals(global_data.installedbuttonName.ToLower())))
                {
                    // Acts on the grid's selected row, not on the row that owns the combo. With no
                    // selection, the install-wait message is shown instead.
                    if (softwarecatalogGrid.SelectedItem != null && softwarecatalogGrid.SelectedIndex >= 0)
                    {
                        global_data.swCatalog swcataloginfo = (global_data.swCatalog)softwarecatalogGrid.SelectedItem;
                        string unique_ID = swcataloginfo.PackID_ConfigType;
                        String status = "";
                        String approval_req = "0";
                        String swname = swcataloginfo.AppName;
                        int pack_mode = swcataloginfo.packMode;
                        String Published_At = "";
                        DataRow[] rows;
                        // If several table rows share the key, the last row's status,
                        // lastOperation and packMode are kept, and the prompt below runs once per
                        // row.
                        rows = global_data.swCatalogtable.Select("PackID_ConfigType like '" + swcataloginfo.PackID_ConfigType + "'");
                        int lastOperation = 0;
                        foreach (DataRow row in rows)
                        {
                            global_data.swCatalog swdataoj = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());
                            status = swdataoj.Status_int;
                            lastOperation = swdataoj.lastOperation;
                            pack_mode = swdataoj.packMode;
                        }
                        if (swcataloginfo.Status_int != null)
                        {
                            foreach (DataRow row in rows)
                            {
                                if (action.ToLower().Equals(global_data.uninstallbuttonName.ToLower()))
                                {
                                    MessageBoxResult result = MessageBox.Show(uninstall_warn_message, global_data.info_heading, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                                    if (result == MessageBoxResult.Yes)
                                    {
                                        can_continue = true;
                                        row["iOperation"] = "2";
                                    }
                                    else if (result == MessageBoxResult.No)
                                    {
                                        (sender as ComboBox).SelectedIndex = 0;                                              
                                        can_continue = false;
                                    }
                                }
                                else
                                {
                                    MessageBoxResult result = MessageBox.Show(install_warn_message, global_data.info_heading, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                                    if (result == MessageBoxResult.Yes)
                                    {
                                        row["iOperation"] = "1";
                                        can_continue = true;
                                    }
                                    else if (result == MessageBoxResult.No)
                                    {
                                        (sender as ComboBox).SelectedIndex = 0;
                                        can_continue = false;
                                    }
                                }
                            }
                            if (can_continue)
                            {
                                dclogger.InfoLog("install_Click : Not found in the queue.. going to  Add unique id into queue");
                                global_data.installqueue.Enqueue(unique_ID);
                                //Show Queued for the called button
                                if (global_data.activeCollnId != null)
                                {
                                    // Containers exist only for realized rows. When the lookup
                                    // returns null, the layout is updated and the row scrolled
                                    // into view before asking again.
                                    DataGridRow row = (DataGridRow)softwarecatalogGrid.ItemContainerGenerator.ContainerFromIndex(softwarecatalogGrid.SelectedIndex);
                                    if (row == null)
                                    {
                                        softwarecatalogGrid.UpdateLayout();
                                        softwarecatalogGrid.ScrollIntoView(softwarecatalogGrid.Items[softwarecatalogGrid.SelectedIndex]);
                                        row = (DataGridRow)softwarecatalogGrid.ItemContainerGenerator.ContainerFromIndex(softwarecatalogGrid.SelectedIndex);
                                    }

                                    DataGridCell cell = DataGridExtensions.GetCell(softwarecatalogGrid, row, 7);
                                    ComboBox activeCombo1 = DataGridExtensions.GetVisualChild<ComboBox>(cell);
                                    activeCombo1.ItemsSource = GetComboSource(pack_mode);
                                    activeCombo1.SelectedIndex = 0;
                                    activeCombo1.Visibility = Visibility.Hidden;
                                    Button activeButton1 = DataGridExtensions.GetVisualChild<Button>(cell);
                                    activeButton1.Content = queuebuttonName;
                                    activeButton1.Style = null;
                                    Style bstyle = (Style)(Application.Current.Resources["QueueButton"]);
                                    //Apply the new Style to the Button.
                                    activeButton1.Style = bstyle;
                                    activeButton1.Visibility = Visibility.Visible;
                                }
                            }
                        }
                        
                    }
                    else
                    {
                        dclogger.InfoLog("install_Click : Retrieving Software List from Server..Skipping since update task in progress..");
                        MessageBox.Show(install_wait_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch(Exception exp)
            {
                dclogger.InfoLog("Exception caught in method combo_SelectionChanged: " + exp);
            }
        }

        /// <summary>
        /// Combo entries for a pack mode. The first entry is always the modify label, so index 0 is
        /// a placeholder rather than an action. Mode 2 adds reinstall and uninstall, mode 1 adds
        /// only uninstall, and any other mode adds only reinstall.
        /// </summary>
        string[] GetComboSource(int pack_mode_local)
        {
            switch (pack_mode_local)
            {
                case 2: //Both Install & Uninstall
                    return new string[] { global_data.modifybuttonName, global_data.installedbuttonName, global_data.uninstallbuttonName };
                case 1: //Only uninstall
                    return new string[] { global_data.modifybuttonName, global_data.uninstallbuttonName };
                default:
                    return new string[] { global_data.modifybuttonName, global_data.installedbuttonName };
            }
        }
        /// <summary>
        /// Restores a row's Action cell after an install cycle, based on lastOperation and
        /// Status_int. (0, 0) shows the combo; (0, 1) shows the button with GetButtonName's label.
        /// (2, 1) shows the combo for mode 2 or an uninstall button for mode 1. (2, 0) shows the
        /// button, labelled uninstall for mode 1 or install for mode 2. lastOperation 1 shows the
        /// combo. Status_int goes through Convert.ToInt32, so an empty status throws.
        /// </summary>
        void ResetProgress(string PackID_ConfigType)
        {
            dclogger.InfoLog("SetProgress : Resetting progress for unique ID  : " + PackID_ConfigType);
            DataGridRow dgrow = DataGridExtensions.GetRowBasedOnValue(softwarecatalogGrid, new global_data.swCatalog(), "PackID_ConfigType", PackID_ConfigType);
            if (dgrow != null && dgrow.Item != null)
            {
                int Pack_mode = 0;
                global_data.swCatalog swdataoj = (global_data.swCatalog)dgrow.Item;
                PackID_ConfigType = swdataoj.PackID_ConfigType;
                Pack_mode = swdataoj.packMode;
                DataGridCell cell = DataGridExtensions.GetCell(softwarecatalogGrid, dgrow, 7);
                if (cell != null)
                {

                    int lop = swdataoj.lastOperation;
                    int status = Convert.ToInt32(swdataoj.Status_int);
                    if ((lop == 0) && (status == 0))
                    {
                       activeButton = DataGridExtensions.GetVisualChild<Button>(cell);
                        activeButton.Visibility = Visibility.Hidden;
                        activeButton.Content = GetButtonName(PackID_ConfigType);
                        activeCombo = DataGridExtensions.GetVisualChild<ComboBox>(cell);
                        activeCombo.ItemsSource = GetComboSource(Pack_mode);
                        activeCombo.SelectedIndex = 0;
                        activeCombo.Visibility = Visibility.Visible;
                        activeProgress = DataGridExtensions.GetVisualChild<ProgressBar>(cell);
                        activeProgress.IsIndeterminate = false;
                    }
                    else if ((lop == 0) && (status == 1))
                    {
                        activeButton = DataGridExtensions.GetVisualChild<Button>(cell);
                        activeButton.Visibility = Visibility.Visible;
                        activeButton.Content = GetButtonName(PackID_ConfigType);
                        activeCombo = DataGridExtensions.GetVisualChild<ComboBox>(cell);
                        activeCombo.ItemsSource = GetComboSource(Pack_mode);
                        activeCombo.SelectedIndex = 0;
                        activeCombo.Visibility = Visibility.Hidden;
                        activeProgress = DataGridExtensions.GetVisualChild<ProgressBar>(cell);
                        activeProgress.IsIndeterminate = false;
                    }
                    else if ((lop == 2) && (status == 1))
                    {
                       activeButton = DataGridExtensions.GetVisualChild<Button>(cell);
                        activeCombo = DataGridExtensions.GetVisualChild<ComboBox>(cell);
                        activeCombo.ItemsSource = GetComboSource(Pack_mode);
                        activeCombo.SelectedIndex = 0;
                        if (Pack_mode == 2)
                        {
                            activeButton.Visibility = Visibility.Hidden;
                            activeButton.Content = GetButtonName(PackID_ConfigType);
                            activeCombo.Visibility = Visibility.Visible;
                        }
                        else if (Pack_mode == 1)
                        {
                            activeButton.Visibility = Visibility.Visible;
                            activeButton.Content = global_data.uninstallbuttonName;
                            activeCombo.Visibility = Visibility.Hidden;
                        }
                        activeProgress = DataGridExtensions.GetVisualChild<ProgressBar>(cell);
                        activeProgress.IsIndeterminate = false;
                    }
                    else if ((lop == 2) && (status == 0))
                    {
                        activeButton = DataGridExtensions.GetVisualChild<Button>(cell);
                        activeButton.Visibility = Visibility.Visible;
                        if (Pack_mode == 1)
                        {
                            activeButton.Content = global_data.uninstallbuttonName;
                        }
                        else if(Pack_mode == 2)
                        {
                            activeButton.Content = global_data.installbuttonName;
                        }
                        activeCombo = DataGridExtensions.GetVisualChild<ComboBox>(cell);
                        activeCombo.ItemsSource = GetComboSource(Pack_mode);
                        activeCombo.SelectedIndex = 0;
                        activeCombo.Visibility = Visibility.Hidden;
                        activeProgress = DataGridExtensions.GetVisualChild<ProgressBar>(cell);
                        activeProgress.IsIndeterminate = false;
                    }
                    else if (lop == 1)
                    {
                        activeButton = DataGridExtensions.GetVisualChild<Button>(cell);
                        activeButton.Visibility = Visibility.Hidden;
                        activeButton.Content = GetButtonName(PackID_ConfigType);
                        activeCombo = DataGridExtensions.GetVisualChild<ComboBox>(cell);
                        activeCombo.ItemsSource = GetComboSource(Pack_mode);
                        activeCombo.SelectedIndex = 0;
                        activeCombo.Visibility = Visibility.Visible;
                        activeProgress = DataGridExtensions.GetVisualChild<ProgressBar>(cell);
                        activeProgress.IsIndeterminate = false;
                    }
                    Style bstyle = (Style)(Application.Current.Resources["UpdateButton"]);
                    //Apply the new Style to the Button.
                    update_button.Style = bstyle;
                    // The update button is re-enabled only when the row and its cell were found.
                    update_button.IsEnabled = true;
                    update_button.ToolTip = update_tool_tip;
                }

            }
            else
            {
                dclogger.InfoLog("ResetProgress : retrieved row is null ");
            }
        }

        /// <summary>
        /// Fetches the relevant button text for the given key based on its status
        /// </summary>
        /// <returns></returns>
        string GetButtonName(string PackID_ConfigType)
        {
            // The last row matching the key with "=" decides the label. No match, an unknown
            // status, "1" and "4" all give the install label. For example, Status_int "3" gives
            // the requested label and "5" the rejected label.
            String status = "";
            String button_text = string.Empty;
            DataRow[] rows;
            rows = global_data.swCatalogtable.Select("PackID_ConfigType = '" + PackID_ConfigType + "'");
            foreach (DataRow row in rows)
            {
                global_data.swCatalog swdataoj = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());
                status = swdataoj.Status_int;
            }
            if (String.Equals(status, status_install))
            {
                button_text = global_data.installbuttonName;

            }
            else if (String.Equals(status, status_installed))
            {
                button_text = global_data.installedbuttonName;

            }
            else if (String.Equals(status, status_raiserequest))
            {
                button_text = global_data.raiserequestbuttonName;

            }
            else if (String.Equals(status, status_request_pending))
            {
                button_text = global_data.requestedbuttonName;

            }
            else if (String.Equals(status, status_request_approved))
            {
                button_text = global_data.installbuttonName;

            }
            else if (String.Equals(status, status_request_rejected))
            {
                button_text = global_data.rejectedbuttonName;

            }
            else
            {
                    button_text = global_data.installbuttonName;
            }
            return button_text;

        }
        /// <summary>
        /// Icon for the request dialogs. The registry iconPath value is appended directly to
        /// gv_agent_path, with no separator inserted, and used only if that file exists. Otherwise
        /// the packaged sspicon.ico is used.
        /// </summary>
        private Uri GetIconSource()
        {
            string subKeyPath = string.Empty;
            string iconPath = string.Empty;
            if (Environment.Is64BitOperatingSystem)
            {
                subKeyPath = "SOFTWARE\\Wow6432Node\\ZenvaTix\\PrisaRen\\DCAgent\\Settings";
            }
            else
            {
                subKeyPath = "SOFTWARE\\ZenvaTix\\PrisaRen\\DCAgent\\Settings";
            }
            using (RegistryKey agentkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKeyPath))
            {
                if (agentkey != null)
                {
                    Object icon_path = agentkey.GetValue("iconPath");
                    if (icon_path != null)
                    {
                        iconPath = icon_path.ToString();
                    }
                }
            }
            Uri icon = null;
            String iconfileName     = global_data.gv_agent_path + iconPath;
            if (!(string.IsNullOrWhiteSpace(iconPath)) && (File.Exists(iconfileName)))            
            {
                icon = new Uri(iconfileName);
			}
			else
			{ 
                icon = new Uri("pack://application:,,,/selfserviceportal;component/Images/sspicon.ico");
            }
            return icon;
        }
        /// <summary>
        /// Handles clicks on an Action-cell button for the grid's selected row. Request states open
        /// a dialog: raise request opens request_reason, pending opens requested_info, rejected
        /// opens rejected_resend. Before opening, the app name, pack type and id go into
        /// global_data, and the key and button are stored for RequestNotificationworker_DoWork.
        /// Other states toggle queueing. Nothing is queued while updatenotify is set.
        /// </summary>
        void install_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn;
                // The content is compared in lower case against lower-cased labels, so label case
                // does not matter.
                String action = (sender as Button).Content.ToString().ToLower();
                int pack_mode = 0;
                bool can_continue = true;
                if (softwarecatalogGrid.SelectedItem != null && softwarecatalogGrid.SelectedIndex >= 0)
                {
                    global_data.swCatalog swcataloginfo = (global_data.swCatalog)softwarecatalogGrid.SelectedItem;
                    string unique_ID = swcataloginfo.PackID_ConfigType;
                    string status = "";
                    string Approval_req = swcataloginfo.Approval_req;
                    String swname = swcataloginfo.AppName;
                    String Published_At = "";
                    DataRow[] rows;
                    // When several table rows share the key, the last row's status, lastOperation
                    // and packMode are kept, and the uninstall prompt can appear once per row.
                    rows = global_data.swCatalogtable.Select("PackID_ConfigType like '" + swcataloginfo.PackID_ConfigType + "'");
                    int lastOperation = 0;
                    foreach (DataRow row in rows)
                    {
                        global_data.swCatalog swdataoj = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());
                        status = swdataoj.Status_int;
                        lastOperation = swdataoj.lastOperation;
                        pack_mode = swdataoj.packMode;
                        // An uninstall click asks for confirmation only for pack modes 1 and 2. A
                        // No leaves can_continue false, so nothing is queued further down.
                        if ((action.Equals(global_data.uninstallbuttonName.ToLower())))
                        {
                            if((pack_mode == 1) || (pack_mode == 2))
                            {
                                MessageBoxResult result = MessageBox.Show(uninstall_warn_message, global_data.info_heading, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                                if (result == MessageBoxResult.Yes)
                                {
                                    can_continue = true;
                                    row["iOperation"] = "2";
                                }
                                else if (result == MessageBoxResult.No)
                                {
                                    can_continue = false;
                                }
                            }                                
                        }
                    }

                    // Same mapping as UpdateStatusCount: approval required with no status yet
                    // counts as raise request.
                    if (String.Equals(Approval_req, "2") && String.Equals(status, ""))
                    {
                        status = "2";
                    }
                    

#region Request_Section
                    dclogger.InfoLog("install_Click : Installation invoked from unique id  : " + unique_ID);
                    if (String.Equals(status, status_raiserequest))
                    {
                        global_data.swName_request_cancel = swname;
                        global_data.curapprovePackType = swcataloginfo.PackType;
                        global_data.curapprovePackId = swcataloginfo.PackID;
                        // Only one request, resend or cancel can be in progress at a time; further
                        // ones are refused while Request_cancel_active is true.
                        if (Request_cancel_active == false)
                        {
                            Request_cancel_PackID_ConfigType = swcataloginfo.PackID_ConfigType;
                            Request_cancel_Button = (Button)e.Source;
                            request_reason window = new request_reason(pack_mode);
                            Window confirmationWindow = new Window
                            {
                                Title = global_data.approval_title,
                                Content = window,
                                SizeToContent = SizeToContent.WidthAndHeight,
                                ResizeMode = ResizeMode.NoResize,
                                Icon = System.Windows.Media.Imaging.BitmapFrame.Create(GetIconSource()),
                                WindowStartupLocation = WindowStartupLocation.CenterScreen
                            };
                            // ShowDialog blocks this handler until the dialog window closes.
                            confirmationWindow.ShowDialog();
                        }
                        else
                        {
                            MessageBox.Show(global_data.request_cancel_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Stop);
                        }                        
                    }
                    else if (String.Equals(status, status_request_pending))
                    {
                        global_data.swName_request_cancel = swname;
                        global_data.curapprovePackType = swcataloginfo.PackType;
                        global_data.curapprovePackId = swcataloginfo.PackID;
                        GetRequestHistory(unique_ID);
                        if (Request_cancel_active == false)
                        {
                            Request_cancel_PackID_ConfigType = swcataloginfo.PackID_ConfigType;
                            Request_cancel_Button = (Button)e.Source;                            
                            requested_info window = new requested_info();
                            Window confirmationWindow = new Window
                            {
                                Title = global_data.requested_title,
                                Content = window,
                                SizeToContent = SizeToContent.WidthAndHeight,
                                ResizeMode = ResizeMode.NoResize,
                                Icon = System.Windows.Media.Imaging.BitmapFrame.Create(GetIconSource()),
                                WindowStartupLocation = WindowStartupLocation.CenterScreen
                            };
                            confirmationWindow.ShowDialog();
                        }
                        else
                        {
                            MessageBox.Show(global_data.request_cancel_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Stop);
                        }
                    }
                    else if (String.Equals(status, status_request_rejected))
                    {
                        global_data.swName_request_cancel = swname;
                        global_data.curapprovePackType = swcataloginfo.PackType;
                        global_data.curapprovePackId = swcataloginfo.PackID;
                        GetRequestHistory(unique_ID);
                        if (Request_cancel_active == false)
                        {
                            Request_cancel_PackID_ConfigType = swcataloginfo.PackID_ConfigType;
                            Request_cancel_Button = (Button)e.Source;                            
                            rejected_resend window = new rejected_resend();
                            Window confirmationWindow = new Window
                            {
                                Title = global_data.resendrequest,
                                Content = window,
                                SizeToContent = SizeToContent.WidthAndHeight,
                                ResizeMode = ResizeMode.NoResize,
                                Icon = System.Windows.Media.Imaging.BitmapFrame.Create(GetIconSource()),
                                WindowStartupLocation = WindowStartupLocation.CenterScreen
                            };
                            confirmationWindow.ShowDialog();
                        }
                        else
                        {
                            MessageBox.Show(global_data.request_cancel_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Stop);
                        }
                    }
#endregion
                    else if (global_data.updatenotify.WaitOne(0) == false)
                    {
                        if (can_continue)
                        {
                            // A second click on a queued row removes it from the queue, and the
                            // button gets its status label and install style back.
                            if (global_data.installqueue.isFound(unique_ID))
                            {
                                dclogger.InfoLog("install_Click : Already found in the queue.. going to  remove unique id from queue");
                                global_data.installqueue.Remove(unique_ID);
                                btn = (Button)e.Source;
                                btn.Content = GetButtonName(unique_ID);
                                btn.Style = null;
                                Style bstyle = (Style)(Application.Current.Resources["InstallButton"]);
                                //Apply the new Style to the Button.
                                btn.Style = bstyle;
                            }
                            else
                            {
                                // For Status_int "0" the last operation decides: after a reinstall
                                // (1) the user confirms again, after an uninstall (2) the key is
                                // queued directly, and any other value stops.
                                switch (swcataloginfo.Status_int)
                                {
                                    case status_installed:
                                        if (lastOperation == 1) //Install Flag
                                        {
                                            MessageBoxResult result = MessageBox.Show(install_warn_message, global_data.info_heading, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                                            if (result == MessageBoxResult.Yes)
                                            {
                                                can_continue = true;
                                            }
                                            else if (result == MessageBoxResult.No)
                                            {
                                                can_continue = false;
                                            }
                                        }
                                        else if (lastOperation == 2) //Uninstall Flag 
                                        {
                                            can_continue = true; //directly proceed to uninstall
                                        }
                                        else
                                        {
                                            can_continue = false;  //Undefined                                            
                                        }
                                        break;
                                    default:
                                        break;
                                }
                                if (can_continue)
                                {
                                    dclogger.InfoLog("install_Click : Not found in the queue.. going to  Add unique id into queue");                            
                                    global_data.installqueue.Enqueue(unique_ID);
                                    //Show Queued for the called button
                                    if (global_data.activeCollnId != null)
                                    {
                                        btn = (Button)e.Source;
                                        btn.Content = queuebuttonName;
                                        btn.Style = null;
                                        Style bstyle = (Style)(Application.Current.Resources["QueueButton"]);
                                        //Apply the new Style to the Button.
                                        btn.Style = bstyle;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        dclogger.InfoLog("install_Click : Retrieving Software List from Server..Skipping since update task in progress..");
                        MessageBox.Show(install_wait_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch(Exception ex)
            {
                dclogger.InfoLog("Exception Caught in method install_click: " + ex);
            }
        }
        /// <summary>
        /// Reads LastCatalogAccess, in seconds since the Unix epoch, and formats it as local time
        /// with the current culture's default format. The value is multiplied by 1000 to get
        /// milliseconds; for example, 1500 becomes 1,500,000 ms, 25 minutes after the epoch. A
        /// missing key or value returns "--".
        /// </summary>
        string GetLastCatalogAccessTime()
        {
            Int64 lastCatalogAccess = 0;
            DateTime dt = DateTime.MinValue;
            string statustext = "--";
            string subKeyPath = null;
            if (Environment.Is64BitOperatingSystem)
            {
                subKeyPath = @"SOFTWARE\Wow6432Node\ZenvaTix\PrisaRen\DCAgent\metadataVersions";
            }
            else
            {
                subKeyPath = @"SOFTWARE\ZenvaTix\PrisaRen\DCAgent\metadataVersions";
            }
            using (RegistryKey agentkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKeyPath))
            {
                if (agentkey != null)
                {
                    Object lastCatalogAccessobj = agentkey.GetValue("LastCatalogAccess");
                    if (lastCatalogAccessobj != null)
                    {
                        lastCatalogAccess = Convert.ToInt64(lastCatalogAccessobj.ToString());
                        lastCatalogAccess = lastCatalogAccess * 1000;
                        DateTime dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        dt = dt1970.AddMilliseconds(lastCatalogAccess).ToLocalTime();
                        statustext = dt.ToString();
                        dclogger.InfoLog("GetLastCatalogAccessTime :  Current time in string :  " + statustext);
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
            return statustext;
        }
        /// <summary>
        /// The label text is the lastupdatetime prefix, a space, then the time or "--".
        /// </summary>
        void UpdateLastCatalogAccessTime()
        {
            string Lastrefreshed_Time = GetLastCatalogAccessTime();
            string catalogtimemsg = lastupdatetime;
            catalogtimemsg += " ";
            catalogtimemsg += Lastrefreshed_Time;
            //Set as content for the label
            Catalog_time.Content = catalogtimemsg;            
        }
        /// <summary>
        /// Escapes a keyword for a DataTable LIKE pattern. '[', ']', '%' and '*' are wrapped in
        /// brackets so they match literally, and a single quote is doubled to stay inside the
        /// quoted literal. Example: "it's 100% [x64]" becomes "it''s 100[%] [[]x64[]]". value must
        /// not be null; search_TextChanged passes "" for a null keyword.
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '[':
                    case ']':
                    case '%':
                    case '*':
                        sb.Append('[').Append(c).Append(']');
                        break;
                    case '\'':
                        sb.Append("''");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Runs every search and filter. The key picks the column to match. Exactly one filter
        /// family applies, chosen in this order: status when apps and days are both "all", apps
        /// when status and days are "all", days when status and apps are "all". With two or more
        /// families not "all", only the keyword is matched. Results replace the grid items and
        /// swsearchcataloglist, then paging, sort and buttons are refreshed. Any exception shows an
        /// error and appends every catalog row.
        /// </summary>
        void search_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                UIControls.SearchEventArgs arg = e as UIControls.SearchEventArgs;
                if (arg.Keys.Count != 0)
                {
                    int list = swcataloglist.Count;
                    if (swcataloglist.Count == 0)
                    {
                        list = 1;
                    }
                    srhpagenvobj = new pagenavigation(swsearchcataloglist, ref softwarecatalogGrid, new global_data.swCatalog(), list);
                    string column = arg.Keys[0];
                    // With a blank keyword the pattern becomes '%%', and the first database column
                    // is searched instead of the chosen key.
                    if (String.IsNullOrWhiteSpace(arg.Keyword))
                    {
                        column = global_data.swCatalogdbcolumns[0];
                    }
                    dclogger.InfoLog("search_TextChanged : Search column and keyword are  " + column + "  " + arg.Keyword);
                    string likeKeyword = EscapeLikeValue(arg.Keyword ?? string.Empty);
                    // The Status_int key is matched against the Status text column, which holds
                    // the words shown in the grid.
                    if(String.Equals(column, "Status_int"))
                    {
                        column = "Status";
                    }
                    List<DataRow> rowlistresult = new List<DataRow>();
                    // If any combo has no selected item, nothing is searched and the grid keeps
                    // its current rows.
                    ComboBoxPair status = (ComboBoxPair)status_filter.SelectedItem;
                    ComboBoxPair apps_filter = (ComboBoxPair)Apps_filter.SelectedItem;
                    ComboBoxPair days = (ComboBoxPair)Days_filter.SelectedItem;
                    if (status != null && apps_filter != null && days != null)
                    {
                        DataRow[] rows;
                        if (String.Equals(apps_filter.Status_Value, Apps_all) && String.Equals(days.Status_Value, Days_all))
                        {
                            if (String.Equals(status.Status_Value, status_all))
                            {
                                rows = global_data.swCatalogtable.Select(column + " like '%" + likeKeyword + "%'");
                            }
                            else if (String.Equals(status.Status_Value, status_install_failed))
                            {
                                // The failed entry's code "6" selects rows with Status_int 1.
                                rows = global_data.swCatalogtable.Select(column + " like '%" + likeKeyword + "%' AND Status_int = 1");
                            }
                            else if (String.Equals(status.Status_Value, status_install))
                            {
                                // Install covers failed installs (1), approved requests (4) and
                                // entries with no status that need no approval.
                                rows = global_data.swCatalogtable.Select(column + " like '%" + likeKeyword + "%' AND (Status_int = " + status.Status_Value + " OR Status_int = 4 OR ([Status_int] is null AND Approval_req <> 2))");
                            }
                            else if (String.Equals(status.Status_Value, status_raiserequest))
                            {
                                // Raise request means approval is required and the status is
                                // either 2 or not set yet.
                                rows = global_data.swCatalogtable.Select(column + " like '%" + likeKeyword + "%' AND Approval_req = " + status.Status_Value + " AND (Status_int = " + status.Status_Value + " OR [Status_int] is null)");
                            }
                            else
                            {
                                // The remaining codes (0 installed, 3 pending, 4 approved, 5
                                // rejected) compare Status_int directly.
                                rows = global_data.swCatalogtable.Select(column + " like '%" + likeKeyword + "%' AND Status_int = " + status.Status_Value);
                            }
                        }
                        else if (String.Equals(status.Status_Value, status_all) && String.Equals(days.Status_Value, Days_all))
                        {
                            if (String.Equals(apps_filter.Status_Value, Apps_all))
                            {
                                rows = global_data.swCatalogtable.Select(column + " like '%" + likeKeyword + "%'");
                            }
                            else if (String.Equals(apps_filter.Status_Value, Apps_Latest))
                            {
                                rows = global_data.swCatalogtable.Select(column + " like '%" + likeKeyword + "%' AND NewApp = " + 1);
                            }
                            else if (String.Equals(apps_filter.Status_Value, Updates_Pending))
                            {
                                // In this branch status.Status_Value is always status_all, so with
                                // ButtonCode 1 the clause reads Status_int = 10 OR Status_int = 4
                                // OR (no status and no approval needed).
                                rows = global_data.swCatalogtable.Select(column + " like '%" + likeKeyword + "%' AND ButtonCode = " + 1 + " AND (Status_int = "+ status.Status_Value + " OR Status_int = 4 OR ([Status_int] is null AND Approval_req <> 2))");
                            }
                            else
                            {
                                // The uninstall filter keeps rows with packMode 1.
                                rows = global_data.swCatalogtable.Select(column + " like '%" + likeKeyword + "%' AND packMode = " + 1);

                            }
                        }
                        else if (String.Equals(status.Status_Value, status_all) && String.Equals(apps_filter.Status_Value, Apps_all))
                        {
                            // Day filters scan rows in code instead of calling Select. They match
                            // with Contains on the raw keyword, so likeKeyword's escaping plays no
                            // part in these loops.
                            rows = null;
                            DateTime curdate = DateTime.Now;
                            if(String.Equals(days.Status_Value, Days_all))
                            {
                                rows = global_data.swCatalogtable.Select(column + " like '%" + likeKeyword + "%'");
                            }
                            else if (String.Equals(days.Status_Value, Days_today))
                            {
                                string todate = curdate.ToShortDateString();
                                foreach (DataRow item in global_data.swCatalogtable.Rows)
                                {
                                    if (!item["PackageLongTime"].GetType().ToString().ToLower().Equals("system.dbnull"))
                                    {
                                        if (item["PackageLongTime"] != null || !item["PackageLongTime"].ToString().Equals(""))
                                        {
                                            // Contains compares the lower-cased keyword
                                            // against a lower-cased cell value.
                                            if (item[column].ToString().ToLower().Contains(arg.Keyword.ToLower()))
                                            {
                                                // PackageLongTime is a date at midnight, so "later
                                                // than now minus one day" keeps today's packages and
                                                // drops yesterday's. At 15:00 the cut-off is
                                                // yesterday 15:00, which is after yesterday's
                                                // midnight.
                                                bool booll = DateTime.Parse(item["PackageLongTime"].ToString()) > DateTime.Now.AddDays(-1);
                                                if (booll)
                                                {
                                                    rowlistresult.Add(item);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (String.Equals(days.Status_Value, Last_3_days))
                                {
                                    foreach (DataRow item in global_data.swCatalogtable.Rows)
                                    {
                                        if (!item["PackageLongTime"].GetType().ToString().ToLower().Equals("system.dbnull"))
                                        {
                                            if (item["PackageLongTime"] != null || !item["PackageLongTime"].ToString().Equals(""))
                                            {
                                                if (item[column].ToString().ToLower().Contains(arg.Keyword.ToLower()))
                                                {
                                                // The cut-off is three days before now. At 15:00, a
                                                // package dated two days back (midnight) passes,
                                                // while one dated three days back falls before the
                                                // cut-off.
                                                bool booll = DateTime.Parse(item["PackageLongTime"].ToString()) > curdate.AddDays(-3);
                                                    if(booll)
                                                    {
                                                        rowlistresult.Add(item);
                                                    }
                                                }
                                            }
                                        }    
                                    }
                                }
                                else if (String.Equals(days.Status_Value, Last_7_days))
                                {
                                    foreach (DataRow item in global_data.swCatalogtable.Rows)
                                    {
                                        if (!item["PackageLongTime"].GetType().ToString().ToLower().Equals("system.dbnull"))
                                        {
                                            if (item["PackageLongTime"] != null || !item["PackageLongTime"].ToString().Equals(""))
                                            {
                                                if (item[column].ToString().ToLower().Contains(arg.Keyword.ToLower()))
                                                {
                                                    bool booll = DateTime.Parse(item["PackageLongTime"].ToString()) > DateTime.Now.AddDays(-7);
                                                    if (booll)
                                                    {
                                                        rowlistresult.Add(item);
                                                    }
                                                }
                                            }                                        
                                        }
                                    }
                                }
                                else if (String.Equals(days.Status_Value, Last_15_days))
                                {
                                    foreach (DataRow item in global_data.swCatalogtable.Rows)
                                    {
                                        if (!item["PackageLongTime"].GetType().ToString().ToLower().Equals("system.dbnull"))
                                        {
                                            if (item["PackageLongTime"] != null || !item["PackageLongTime"].ToString().Equals(""))
                                            {
                                                if (item[column].ToString().ToLower().Contains(arg.Keyword.ToLower()))
                                                {
                                                bool booll = DateTime.Parse(item["PackageLongTime"].ToString()) > DateTime.Now.AddDays(-15);
                                                    if (booll)
                                                    {
                                                        rowlistresult.Add(item);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (DataRow item in global_data.swCatalogtable.Rows)
                                    {
                                        if (!item["PackageLongTime"].GetType().ToString().ToLower().Equals("system.dbnull"))
                                        {
                                            if (item["PackageLongTime"] != null || !item["PackageLongTime"].ToString().Equals(""))
                                            {
                                                if (item[column].ToString().ToLower().Contains(arg.Keyword.ToLower()))
                                                {
                                                bool booll = DateTime.Parse(item["PackageLongTime"].ToString()) > DateTime.Now.AddDays(-30);
                                                    if (booll)
                                                    {
                                                        rowlistresult.Add(item);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With two or more filter families set, only the keyword is matched.
                            rows = global_data.swCatalogtable.Select(column + " like '%" + likeKeyword + "%'");
                        }
                        // Searching here refreshes the datagrid , so clear all rows here
                        softwarecatalogGrid.Items.Clear();
                        swsearchcataloglist.Clear();
                        if (rows != null && rows.Length > 0)
                        {
                            foreach (DataRow row in rows)
                            {
                                global_data.swCatalog swdataoj = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());
                                softwarecatalogGrid.Items.Add(swdataoj);
                                swsearchcataloglist.Add(swdataoj);
                            }
                        }
                        // Day-filter matches are appended after any Select results. In each day
                        // branch only one of the two lists gets filled.
                        if (rowlistresult.Count > 0)
                        {
                            foreach (DataRow dr in rowlistresult)
                            {
                                global_data.swCatalog swdataoj = (global_data.swCatalog)GetdataItem(dr, new global_data.swCatalog());
                                softwarecatalogGrid.Items.Add(swdataoj);
                                swsearchcataloglist.Add(swdataoj);
                            }
                        }
                        if (rows != null)
                        {
                            dclogger.InfoLog("search_TextChanged : No. of items returned after search :  " + rows.Length);
                        }
                        dclogger.InfoLog("search_TextChanged : No. of items returned after search extented :  " + rowlistresult.Count);
                        srhpagenvobj.UpdatePageValues();
                        srhpagenvobj.firstpage();
                        SortDataGrid(softwarecatalogGrid);
                        updateGridButtons();
                    }
                }
            }
            catch(Exception)
            {
                MessageBox.Show("Error while processing the filter !");
                foreach (DataRow row in global_data.swCatalogtable.Rows)
                {
                    global_data.swCatalog swdataoj = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());
                    softwarecatalogGrid.Items.Add(swdataoj);
                    swsearchcataloglist.Add(swdataoj);
                }
            }
        }
        /// <summary>
        /// search_TextChanged reads all three combos together, so a change to any one of them runs
        /// the whole search again through search.RaiseSearchEvent; the two handlers below do the
        /// same.
        /// </summary>
        void status_filter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            search.RaiseSearchEvent();
        }
        void Apps_filter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            search.RaiseSearchEvent();
        }
        void Days_filter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            search.RaiseSearchEvent();
        }       
        /// <summary>
        /// Works out each row's Action cell again after reloads, searches and sorts, because direct
        /// changes to cell controls do not follow the data. The active key gets SetProgress, and a
        /// queued key gets the queued label and style. Otherwise the last matching table row's
        /// status, pack mode, last operation and approval flag choose the control and label.
        /// Unrealized rows are scrolled into view to create their containers, so the grid may
        /// scroll while this runs.
        /// </summary>
        void updateGridButtons()
        {
            int rowscount = softwarecatalogGrid.Items.Count;
            DataGridRow dgrow = new DataGridRow();
            bool isqueueitems = false;
            if(global_data.installqueue.Count > 0)
            {
                isqueueitems = true;
            }
            string currentcollid = global_data.activeCollnId;
            dclogger.InfoLog("updateGridButtons : Installion in progress.. so update button status..");
            for (int i = 0; i < rowscount; i++)
            {
                // Virtualized rows have no container until realized; UpdateLayout plus
                // ScrollIntoView creates one before the second lookup.
                dgrow = (DataGridRow)softwarecatalogGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (dgrow == null)
                {
                    softwarecatalogGrid.UpdateLayout();
                    softwarecatalogGrid.ScrollIntoView(softwarecatalogGrid.Items[i]);
                    dgrow = (DataGridRow)softwarecatalogGrid.ItemContainerGenerator.ContainerFromIndex(i);
                }

                if (dgrow != null && dgrow.Item != null)
                {
                    global_data.swCatalog swdataoj = (global_data.swCatalog)dgrow.Item;
                    if ((global_data.activeCollnId != null) && (String.Compare(swdataoj.PackID_ConfigType, global_data.activeCollnId.ToString()) == 0))
                    {
                        dclogger.InfoLog("updateGridButtons : Active installation  :  " + swdataoj.PackID_ConfigType);
                        SetProgress(swdataoj.PackID_ConfigType);
                    }
                    if (swdataoj.PackID_ConfigType != null)
                    {
                        if (isqueueitems && (global_data.installqueue.isFound(swdataoj.PackID_ConfigType)))
                        {
                            dclogger.InfoLog("updateGridButtons : Queued installation  :  " + swdataoj.PackID_ConfigType);
                            DataGridCell cell = DataGridExtensions.GetCell(softwarecatalogGrid, dgrow, 7);
                            if (cell != null)
                            {
                                Button activeButton1 = DataGridExtensions.GetVisualChild<Button>(cell);
                                activeButton1.Content = queuebuttonName;
                                Style bstyle = (Style)(Application.Current.Resources["QueueButton"]);
                                //Apply the new Style to the Button.
                                activeButton1.Style = bstyle;
                            }
                        }
                        else
                        {
#region Request_Section
                        DataRow[] rows;
                        string status = string.Empty;
                        string approvalreq = string.Empty;
                        int Pack_mode = 0;
                        int last_operation = 0;
                        rows = global_data.swCatalogtable.Select("PackID_ConfigType like '" + swdataoj.PackID_ConfigType + "'");
                        foreach (DataRow row in rows)
                        {
                            global_data.swCatalog swdataoj1 = (global_data.swCatalog)GetdataItem(row, new global_data.swCatalog());
                            status = swdataoj1.Status_int;
                            Pack_mode = swdataoj1.packMode;
                            last_operation = swdataoj1.lastOperation;
                            approvalreq = swdataoj1.Approval_req;
                        }
#endregion
                            DataGridCell cell = DataGridExtensions.GetCell(softwarecatalogGrid, dgrow, 7);
                            if (status != string.Empty)
                            {
                                switch (status)
                                {
                                    case status_installed:
                                        if (cell != null)
                                        {
                                            // Installed after an install (0) or reinstall (1)
                                            // shows the modify combo. After an uninstall (2) it
                                            // shows a single button: uninstall for mode 1, install
                                            // otherwise.
                                            if ((last_operation == 0) || (last_operation == 1))
                                            {
                                                activeButton = DataGridExtensions.GetVisualChild<Button>(cell);
                                                activeButton.Visibility = Visibility.Hidden;
                                                activeCombo = DataGridExtensions.GetVisualChild<ComboBox>(cell);
                                                activeCombo.ItemsSource = GetComboSource(Pack_mode);
                                                activeCombo.SelectedIndex = 0;
                                                activeCombo.Visibility = Visibility.Visible;
                                            }
                                            else if (last_operation == 2)
                                            {
                                                activeCombo = DataGridExtensions.GetVisualChild<ComboBox>(cell);
                                                activeCombo.ItemsSource = GetComboSource(Pack_mode);
                                                activeCombo.SelectedIndex = 0;
                                                activeCombo.Visibility = Visibility.Hidden;
                                                activeButton = DataGridExtensions.GetVisualChild<Button>(cell);
                                                activeButton.Visibility = Visibility.Visible;
                                                if (Pack_mode == 1)
                                                {
                                                    activeButton.Content = global_data.uninstallbuttonName;
                                                    Style bstyle = (Style)(Application.Current.Resources["InstalledButton"]);
                                                    //Apply the new Style to the Button.
                                                    activeButton.Style = bstyle;
                                                }
                                                else
                                                {
                                                    activeButton.Content = global_data.installbuttonName;
                                                    Style bstyle = (Style)(Application.Current.Resources["InstallButton"]);
                                                    //Apply the new Style to the Button.
                                                    activeButton.Style = bstyle;
                                                }
                                            }
                                        }
                                        break;
                                    // Requesting ("20") shares the request style with raise
                                    // request ("2") but shows the in-progress label.
                                    case status_requesting:
                                    case status_raiserequest:
                                        if (cell != null)
                                        {
                                            Button btn = DataGridExtensions.GetVisualChild<Button>(cell);
                                            if (String.Equals(status_raiserequest, status))
                                            {
                                                btn.Content = global_data.raiserequestbuttonName;
                                            }
                                            else
                                            {
                                                btn.Content = global_data.RequestingbuttonName;
                                            }
                                            Style bstyle = (Style)(Application.Current.Resources["RequestButton"]);
                                            //Apply the new Style to the Button.
                                            btn.Style = bstyle;
                                        }
                                        break;
                                    // Cancelling ("21") shares the requested style with pending
                                    // ("3") and shows the cancelling label.
                                    case status_cancelling:
                                    case status_request_pending:
                                        if (cell != null)
                                        {
                                            Button btn = DataGridExtensions.GetVisualChild<Button>(cell);
                                            if (String.Equals(status_request_pending, status))
                                            {
                                                btn.Content = global_data.requestedbuttonName;
                                            }
                                            else
                                            {
                                                btn.Content = global_data.CancellingbuttonName;
                                            }                                                                                    
                                            Style bstyle = (Style)(Application.Current.Resources["RequestedButton"]);
                                            //Apply the new Style to the Button.
                                            btn.Style = bstyle;
                                        }
                                        break;                                        
                                    case status_request_rejected:
                                        if (cell != null)
                                        {
                                            Button btn = DataGridExtensions.GetVisualChild<Button>(cell);
                                            btn.Content = global_data.rejectedbuttonName;
                                            Style bstyle = (Style)(Application.Current.Resources["RejectedButton"]);
                                            //Apply the new Style to the Button.
                                            btn.Style = bstyle;
                                        }
                                        break;
                                    // Failed code "6" with lastOperation 0 shows the button; any
                                    // other lastOperation shows the combo.
                                    case status_install_failed:
                                        if (last_operation == 0)
                                        {
                                            activeCombo = DataGridExtensions.GetVisualChild<ComboBox>(cell);
                                            activeCombo.ItemsSource = GetComboSource(Pack_mode);
                                            activeCombo.SelectedIndex = 0;
                                            activeCombo.Visibility = Visibility.Hidden;
                                            activeButton = DataGridExtensions.GetVisualChild<Button>(cell);
                                            activeButton.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            activeButton = DataGridExtensions.GetVisualChild<Button>(cell);
                                            activeButton.Visibility = Visibility.Hidden;
                                            activeCombo = DataGridExtensions.GetVisualChild<ComboBox>(cell);
                                            activeCombo.ItemsSource = GetComboSource(Pack_mode);
                                            activeCombo.SelectedIndex = 0;
                                            activeCombo.Visibility = Visibility.Visible;
                                        }
                                        break;
                                    // For status "1": after an uninstall the controls follow the
                                    // pack mode, after a reinstall the combo shows, and after an
                                    // install the install button shows.
                                    case status_install:
                                        if (cell != null)
                                        {
                                            if (last_operation == 2)  //Uninstall
                                            {
                                                activeButton = DataGridExtensions.GetVisualChild<Button>(cell);
                                                activeCombo = DataGridExtensions.GetVisualChild<ComboBox>(cell);
                                                activeCombo.ItemsSource = GetComboSource(Pack_mode);
                                                activeCombo.SelectedIndex = 0;
                                                if (Pack_mode == 2)
                                                {
                                                    activeButton.Content = global_data.installbuttonName;
                                                    activeCombo.Visibility = Visibility.Visible;
                                                    activeButton.Visibility = Visibility.Hidden;
                                                }
                                                else if (Pack_mode == 1)
                                                {
                                                    activeButton.Content = global_data.uninstallbuttonName;
                                                    activeCombo.Visibility = Visibility.Hidden;
                                                    activeButton.Visibility = Visibility.Visible;
                                                }
                                            }
                                            else if (last_operation == 1)
                                            {
                                                activeButton = DataGridExtensions.GetVisualChild<Button>(cell);
                                                activeButton.Visibility = Visibility.Hidden;
                                                activeCombo = DataGridExtensions.GetVisualChild<ComboBox>(cell);
                                                activeCombo.ItemsSource = GetComboSource(Pack_mode);
                                                activeCombo.SelectedIndex = 0;
                                                activeCombo.Visibility = Visibility.Visible;
                                            }
                                            else if (last_operation == 0)  //Install
                                            {
                                                activeButton = DataGridExtensions.GetVisualChild<Button>(cell);
                                                activeButton.Content = global_data.installbuttonName;
                                                activeButton.Visibility = Visibility.Visible;
                                                activeCombo = DataGridExtensions.GetVisualChild<ComboBox>(cell);
                                                activeCombo.ItemsSource = GetComboSource(Pack_mode);
                                                activeCombo.SelectedIndex = 0;
                                                activeCombo.Visibility = Visibility.Hidden;
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if (cell != null && Pack_mode == 1)
                            {
                                activeButton = DataGridExtensions.GetVisualChild<Button>(cell);
                                if (String.Equals("2", approvalreq))
                                {
                                    activeButton.Content = global_data.raiserequestbuttonName;
                                }
                                else
                                {
                                   activeButton.Content = global_data.uninstallbuttonName;
                                }
                               activeButton.Visibility = Visibility.Visible;
                              }                            
                        }
                     }
               }
            }
        }
        /// <summary>
        /// Requests a catalog refresh unless queuenotify is set, in which case an install is
        /// running and the wait message is shown. It sets the same two events as the first-start
        /// worker. The button stays hidden until TableupdateWorker_DoWork shows it after
        /// Updatecatalognotify.
        /// </summary>
        void update_Click(object sender, RoutedEventArgs e)
        {
            if (global_data.queuenotify.WaitOne(0) == false)
            {
                global_data.mainthreadnotify.Set();
                dclogger.InfoLog(" update_Click  : mainthreadnotify set done ");
                global_data.updatenotify.Set();
                dclogger.InfoLog(" update_Click  : updatenotify set done ");
                update_button.Visibility = Visibility.Hidden;
            }
            else
            {
                dclogger.InfoLog("update_Click : Installation in progress..Skipping since Install task in progress..");
                MessageBox.Show(Update_wait_message, global_data.info_heading, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Takes over header-click sorting. e.Handled stops the grid's own sort. The direction
        /// toggles: an unsorted or descending column goes ascending, an ascending one goes
        /// descending. Buttons are worked out again afterwards because the sort refreshes the items
        /// view, and direct changes to cell controls must be applied again.
        /// </summary>
        private void softwarecatalogGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            var column = e.Column;
            e.Handled = true;
            //Set the sort order on the column

            ListSortDirection sortDirection = ((column.SortDirection ?? ListSortDirection.Descending) == ListSortDirection.Descending) ?
                                               ListSortDirection.Ascending :
                                               ListSortDirection.Descending;

            column.SortDirection = sortDirection;

            // DisplayIndex is used as the index into Columns, which selects the clicked column
            // while the columns keep the order they were added in.
            SortDataGrid(softwarecatalogGrid, column.DisplayIndex, sortDirection);
            updateGridButtons();
        }
    }
}
