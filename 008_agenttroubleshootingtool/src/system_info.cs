/*
 * Shows two read-only grids, one for system details and one for agent details, filled from the
 * shared tables global_data.sys_info and global_data.agent_info after each row's item name is
 * turned into a localized label. Window_loaded builds the columns, collapses both tables on their
 * item column, fills and sorts the grids, and adds a row for the ADMIN$ share state. A rescan runs
 * in a fixed order: Button_Click clears the grids and tables, then check_sysinfo starts
 * agentWorker. agentWorker starts agentbw, which fills the tables, and then polls the shared
 * Result field once a second until agentbw_RunCompleted sets it. When agentWorker finishes,
 * agentWorker_RunCompleted writes the results and Window_Reload puts a newly built details page
 * into the main window's frame.
 */
#define CODE_ANALYSIS
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using System.ServiceProcess;
using System.Data;
using System.ComponentModel;
using System.Net.Sockets;
using System.Net.Mime;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Windows.Input;
using Diagnostics=System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;
using System.Windows.Data;


namespace agent_troubleshooting_tool
    {
    public partial class system_info : Window
        {
        
        /// <summary>
        /// Row object added to both grids. The columns bind to the property names "item" and
        /// "value", so renaming either property empties its column.
        /// </summary>
        public struct sys_info
        {
         public string item { get; set; }
         public string value { get; set; }
         public static DataView DefaultView { get; set; }
        }

        /// <summary>
        /// Outer worker that waits for agentbw and reports the outcome. It is null until
        /// Button_Click creates it, so check_sysinfo must not run before that.
        /// </summary>
        private BackgroundWorker agentWorker = null;
        /// <summary>
        /// Inner worker that does the collecting. Button_Click creates a fresh one for each rescan,
        /// so handlers are attached only once per instance.
        /// </summary>
        private BackgroundWorker agentbw = null;
        /// <summary>
        /// Hand-off between agentbw_RunCompleted, which writes "Success" or "Failure", and the
        /// polling loop in agentWorker_DoWork. Null means the scan is still pending, and the loop
        /// sets it back to null after reading it.
        /// </summary>
        private string Result=null ;

        public system_info()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Inserts a space at zero-width boundaries, so no characters are removed. The three cases
        /// are: an uppercase letter that starts a capitalized word after another uppercase letter,
        /// any uppercase letter after a non-uppercase character, and a letter followed by a
        /// non-letter. Example: "LocalIPAddress" gets a space before "I" (second rule) and before
        /// "A" (first rule), giving "Local IP Address". "Win10" becomes "Win 10" by the third rule.
        /// </summary>
        public string splitString(string s) 
     {
          Regex r = new Regex(@"
               (?<=[A-Z])(?=[A-Z][a-z]) |
                (?<=[^A-Z])(?=[A-Z]) |
                (?<=[A-Za-z])(?=[^A-Za-z])",
                RegexOptions.IgnorePatternWhitespace);
          
          return r.Replace(s, " ");
      }
        
        /// <summary>
        /// Expects global_data.sys_info and global_data.agent_info to be filled already. It only
        /// renders them, and shows the scan-incomplete text for any table that has no rows.
        /// </summary>
        public void Window_loaded()
        {
            global_data.applicationLang = XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
            this.Language = global_data.applicationLang;
            global_data.LoadRquiredTexts();
            textBlock1.Text = global_data.si_textBlock1;
            textBlock4.Text = global_data.si_textBlock4;
            textBlock5.Text = global_data.si_textBlock5;
            rescan.Content = global_data.btn_rescan;
            rescan.ToolTip = global_data.btn_rescan_tooltip;
            // The first column binds to "item". Its default SortMemberPath is therefore "item",
            // which the sort step below depends on.
            DataGridTextColumn column1 = new DataGridTextColumn();
            column1.Header = global_data.parameters;
            column1.Binding = new System.Windows.Data.Binding("item");
            dataGrid1.IsReadOnly = true;
            dataGrid1.Columns.Add(column1);

            DataGridTextColumn column2 = new DataGridTextColumn();
            column2.Header = global_data.value;
            // Star width lets the value column take all space left after the parameter column.
            column2.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            column2.Binding = new System.Windows.Data.Binding("value");
            dataGrid1.Columns.Add(column2);
            // The table is replaced by the result of RemoveDuplicateRows keyed on the item column
            // before any rows reach the grid.
            global_data.sys_info = global_data.RemoveDuplicateRows(global_data.sys_info, "item");
            if (global_data.sys_info.Rows.Count > 0)
            {
                dataGrid1.Visibility = Visibility.Visible;
                textBlock2.Visibility = Visibility.Hidden;
                viewbox1.Visibility = Visibility.Hidden;
                rescan.Visibility = Visibility.Visible;
                // Adds the mapped rows. The ADMIN$ row is added after this, so it always comes
                // after the table rows until the sort below is applied.
                set_systeminformation_table();

                share_oper SH_Oper = new share_oper();
                // The empty list and array are placeholders only. shi1 is overwritten by the
                // enumeration result on the next statements.
                List<share_oper.SHARE_INFO_1> list = new List<share_oper.SHARE_INFO_1>().ToList();
                share_oper.SHARE_INFO_1[] shi1 = list.ToArray();
                bool ADMIN_Share = false;
                // Enumerates the shares on the local machine by name. The loop stops at the first
                // share named exactly "ADMIN$".
                shi1 = SH_Oper.EnumNetShares(Environment.MachineName);
                foreach (share_oper.SHARE_INFO_1 plShI in shi1)
                {
                    if (plShI.shi1_netname == "ADMIN$")
                    {
                        ADMIN_Share = true;
                        break;
                    }
                }
                if (ADMIN_Share == true)
                {
                    // The status words "Enabled" and "Disabled" are literal English and are not
                    // taken from the localized texts.
                    dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_adminshare, value = "Enabled" });
                }
                else
                {
                    dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_adminshare, value = "Disabled" });
                }
                

                try
                {
                    // get a ref to the first column; we need to sort that column and put the header adornment in there
                    ListSortDirection sortOrder = ListSortDirection.Ascending;
                    // Sorting goes through the item collection's SortDescriptions. Setting
                    // SortDirection on the columns below only draws the header arrow; it does not
                    // reorder anything.
                    DataGridColumn sortByColumn = dataGrid1.Columns[0];
                    dataGrid1.Items.SortDescriptions.Clear();
                    System.ComponentModel.SortDescription sd = new System.ComponentModel.SortDescription(sortByColumn.SortMemberPath, sortOrder);
                    dataGrid1.Items.SortDescriptions.Add(sd);
                    // Clears every column's arrow first, so only the sorted first column shows
                    // one.
                    foreach (DataGridColumn dc in dataGrid1.Columns)
                    {
                        dc.SortDirection = null;
                    }

                    // add the new sort adornment
                    sortByColumn.SortDirection = sortOrder;
                    // Re-applies the new sort description to rows that are already present.
                    dataGrid1.Items.Refresh();
                }
                catch (Exception ex)
                {
                    // Any failure while sorting is shown to the user as the full exception text,
                    // and the grid stays unsorted.
                    MessageBox.Show(ex.ToString());
                }
            }
            else
            {
                textBlock2.Visibility = Visibility.Visible;
                textBlock2.Text = global_data.scanincomplete;
            }
            
            // New column objects are needed here because a DataGridColumn that already belongs to
            // dataGrid1 cannot be added to dataGrid2.
            column1 = new DataGridTextColumn();
            column1.Header = global_data.parameters;
            column1.Binding = new System.Windows.Data.Binding("item");
            dataGrid2.IsReadOnly = true;
            dataGrid2.Columns.Add(column1);

            column2 = new DataGridTextColumn();
            column2.Header = global_data.value;
            column2.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            column2.Binding = new System.Windows.Data.Binding("value");
            dataGrid2.Columns.Add(column2);
            global_data.agent_info = global_data.RemoveDuplicateRows(global_data.agent_info, "item");
            // Uses the same visibility rules as the system grid, but an empty agent table reports
            // through textBlock6 instead of textBlock2.
            if (global_data.agent_info.Rows.Count > 0)
            {
                dataGrid2.Visibility = Visibility.Visible;
                textBlock2.Visibility = Visibility.Hidden;
                viewbox1.Visibility = Visibility.Hidden;
                rescan.Visibility = Visibility.Visible;
                set_agentinformation_table();
            }
            else
            {
                textBlock6.Visibility = Visibility.Visible;
                textBlock6.Text = global_data.scanincomplete;
            }
        }

        /// <summary>
        /// Hides the rescan button while a scan runs and resets both grids, their columns and the
        /// shared tables, so agentbw fills the tables from empty. Result is reset so a stale
        /// outcome cannot end the new polling loop at once.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            rescan.Visibility = System.Windows.Visibility.Hidden; 
            agentWorker = new BackgroundWorker();
            agentbw = new BackgroundWorker();
            Result = null; 
            // Rows are added directly to Items, so Items.Clear works here; the grids have no
            // ItemsSource bound.
            dataGrid1.Items.Clear();
            dataGrid1.Columns.Clear();
            dataGrid1.Visibility = System.Windows.Visibility.Hidden;
            dataGrid2.Items.Clear();
            dataGrid2.Columns.Clear();
            dataGrid2.Visibility = System.Windows.Visibility.Hidden;
            textBlock2.Text = global_data.si_retinfo;
            Logger.USERMSG("Rescanning to retrieve System and Agent Info...");
            textBlock2.Visibility = System.Windows.Visibility.Visible;
            viewbox1.Visibility = Visibility.Visible;
            global_data.sys_info.Clear();
            global_data.agent_info.Clear();
            // Must run after the workers are created above, because check_sysinfo attaches
            // handlers to agentWorker.
            check_sysinfo();
        }
        /// <summary>
        /// Starts agentbw from the worker thread, then waits for it. Cancellation is checked before
        /// each one-second sleep and Result after it, so a result is noticed about one second after
        /// it arrives. Result stays null when agentbw is cancelled, so the loop then exits only
        /// through agentWorker's own cancellation.
        /// </summary>
        private void agentWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            
            try
            {
                agentbw.WorkerSupportsCancellation = true;
                agentbw.DoWork += new DoWorkEventHandler(agentbw_DoWork);
                agentbw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(agentbw_RunCompleted);
                agentbw.RunWorkerAsync();
                while (true)
                {
                    if (agentWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                    if (Result == "Success")
                    {
                        e.Result = "Success";
                        // Result is cleared once it has been consumed, so the next rescan starts
                        // from the pending state.
                        Result = null;
                        break;
                    }
                    else if (Result == "Failure")
                    {
                        e.Result = "Failure";
                        Result = null;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Handler attachment or start-up failures still end the scan as "Failure", and the
                // message is kept under the "agent" key of global_data.errors.
                e.Result = "Failure";
                global_data.errors["agent"] = ex.Message;
            }
        } 
        /// <summary>
        /// Cancelled is checked first because reading e.Result on a cancelled operation throws. A
        /// cancelled outer worker passes the cancellation on to agentbw. Both outcomes are treated
        /// the same: log, write results, reload.
        /// </summary>
        private void agentWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == true)
            {
                agentbw.CancelAsync();
            }
            else if ((e.Result.ToString() == "Success") || (e.Result.ToString() == "Failure"))
            { 
                Logger.USERMSG("System and Agent Information Rescan Complete...");
                global_data.writeResult(global_data.logger);
                Window_Reload();
            }
        }

        /// <summary>
        /// Looks for the MainWindow among open windows and swaps in a freshly built details page
        /// for "system_info", so the grids are rebuilt from the refilled tables.
        /// </summary>
        public void Window_Reload()
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(MainWindow))
                {
                    string frame = "system_info";
                    details obj = new details(frame);
                    // The content is taken out of the temporary details object and its Content is
                    // set to null. The element then has no parent when it is placed into frame1,
                    // after which the temporary object is closed.
                    object content = obj.Content;
                    obj.Content = null;
                    obj.Close();
                    // Records which view the main frame now holds and makes the home control
                    // visible and fully opaque.
                    global_data.main_frame_content = "view_details";
                    (window as MainWindow).frame1.Content = content;
                    (window as MainWindow).home.Opacity = 1;
                    (window as MainWindow).home.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Runs on a worker thread and writes straight into the shared global_data tables. Keys
        /// added to sys_info are the compact names that set_systeminformation_table later splits
        /// and matches. Example: "UTCOffset" becomes "UTC Offset" and "DayLightSavingTime" becomes
        /// "Day Light Saving Time".
        /// </summary>
        internal static void agentbw_DoWork(object Sender, DoWorkEventArgs e)
        {
            Logger.DEBUGMSG("@@@@ Inside system_info:agentbw_DoWork @@@@ ");
            try
            {
                // Waits two seconds, then checks cancellation once. After that check, the
                // collection runs to the end or to an exception.
                System.Threading.Thread.Sleep(2000);
                if (!(((BackgroundWorker)Sender).CancellationPending))
                {
                    Registry_Oper RegOpr = new Registry_Oper();
                    
                    #region System Info
                    string RegKEY = @"ZenvaTix\DesktopCentral\DCAgent\SystemDetails";
                    // Every value under the key is added as an item/value pair using ToString,
                    // whatever its registry type.
                    Hashtable ht = RegOpr.Enumerate_Key(RegKEY);
                    foreach (DictionaryEntry entry in ht)
                    {
                        String KEY = entry.Key.ToString();
                        String VALUE = entry.Value.ToString();
                        global_data.sys_info.SyncAdd(KEY, VALUE);
                    }
                    ht.Clear();
                    #endregion
                    #region TimeZome

                    // Every value is stored as text formatted with the current culture. The offset
                    // is a TimeSpan string, for example "05:30:00" for five and a half hours ahead
                    // of UTC, or "-05:00:00" for five hours behind.
                    TimeZone localZone = TimeZone.CurrentTimeZone;
                    DateTime currentDate = DateTime.Now;
                    string standardTimeName = localZone.StandardName;
                    String daylightName = localZone.DaylightName;
                    global_data.sys_info.SyncAdd("StandardTime", standardTimeName);
                    global_data.sys_info.SyncAdd("DayLightSavingTime", daylightName);
                    string currentTime = currentDate.ToString();
                    global_data.sys_info.SyncAdd("CurrentTime", currentTime);
                    // Stored as "True" or "False".
                    string isDaylightSaving = (localZone.IsDaylightSavingTime(currentDate)).ToString();
                    global_data.sys_info.SyncAdd("IsDayLightSaving", isDaylightSaving);
                    DateTime utcTime = localZone.ToUniversalTime(currentDate);
                    string utcTimeString = utcTime.ToString();
                    global_data.sys_info.SyncAdd("UTCTime", utcTimeString);
                    TimeSpan utcOffset = localZone.GetUtcOffset(currentDate);
                    string utcOffsetString = utcOffset.ToString();
                    global_data.sys_info.SyncAdd("UTCOffset", utcOffsetString);
                    #endregion

                    // Only a report of no system battery counts as a desktop. Every other charge
                    // status, including Unknown, is recorded as "Laptop".
                    if (System.Windows.Forms.SystemInformation.PowerStatus.BatteryChargeStatus == System.Windows.Forms.BatteryChargeStatus.NoSystemBattery)
                    {
                        string machinetype = "Desktop";
                        global_data.sys_info.SyncAdd("MachineType", machinetype);
                    }
                    else
                    {
                        string machinetype = "Laptop";
                        global_data.sys_info.SyncAdd("MachineType", machinetype);
                    }
                    
                    #region Agent Info
                    // The approval status is added before the registry values, under an item name
                    // that already contains a space.
                    global_data.agent_info.SyncAdd("Approval Status", global_data.GetApprovalStatus());
                    ht.Clear();
                    RegOpr = new Registry_Oper();
                    RegKEY = @"ZenvaTix\DesktopCentral\DCAgent";
                    // Enumerates the agent key with the extra "DCAgent" argument. Each entry goes
                    // into agent_info, which set_agentinformation_table reads.
                    ht = RegOpr.Enumerate_Key(RegKEY, "DCAgent");
                    foreach (DictionaryEntry entry in ht)
                    {
                        String KEY = entry.Key.ToString();
                        String VALUE = entry.Value.ToString();
                        global_data.agent_info.SyncAdd(KEY, VALUE);
                    }
                    #endregion 
                    // Success is set only after every step above has finished. An exception
                    // part-way leaves the rows added so far in the tables and reports "Failure".
                    e.Result = "Success";
                    
                }
                else
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                 
                e.Result = "Failure";
                Logger.USERMSG("system_info:agentbw_DoWork -> exception occured : {0} ", ex.Message); 
            }
        }
        /// <summary>
        /// Runs when agentbw ends. It turns a non-cancelled outcome into the Result field that the
        /// polling loop in agentWorker_DoWork watches. e.Result is read only when the work was not
        /// cancelled, because reading it after cancellation throws.
        /// </summary>
        private void agentbw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == false)
            {
                if ((e.Result.ToString() == "Success"))
                { 
                    Result = "Success";
                }
                else if ((e.Result.ToString() == "Failure"))
                {
                    Result = "Failure";
                }
            }
        }
        /// <summary>
        /// Attaches both handlers and starts the outer worker. If agentWorker is null or starting
        /// fails, the empty catch swallows the error, and no scan runs and nothing reloads.
        /// </summary>
        public void check_sysinfo()
        {
            try
            {
                agentWorker.WorkerSupportsCancellation = true;
                agentWorker.DoWork += new DoWorkEventHandler(agentWorker_DoWork);
                agentWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(agentWorker_RunCompleted);
                // A busy worker is not restarted. Only a log line is written in that case.
                if (!agentWorker.IsBusy)
                {
                    agentWorker.RunWorkerAsync();
                }
                else
                {
                    Logger.USERMSG("Exception");
                }
            }
            catch (Exception)
            { 
            }
        }
        
         


        /// <summary>
        /// Skips three internal keys, splits each remaining item name and maps known names to
        /// localized labels. Example: "LocalMachineName" splits to "Local Machine Name" and gets
        /// the machine-name label. Names with no matching case are shown in their split form,
        /// untranslated.
        /// </summary>
        private void set_systeminformation_table()
        {
            foreach (DataRow r in global_data.sys_info.Rows)
            { 
                if ((r["item"].ToString() != "DCAgentResourceID") && (r["item"].ToString() != "TargetChanged") && (r["item"].ToString() != "SoftwareChanged"))
                {
                    string s = splitString(r["item"].ToString());
                    switch (s)
                    {
                        case "ADMIN$ Share":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_adminshare, value = r["value"].ToString() });
                            break;
                        case "Current Time":
                            dataGrid1.Items.Add(new sys_info{ item = global_data.si_datagrid1_curtime, value = r["value"].ToString()});
                            break;
                        case "Day Light Saving Time":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_daysavetime, value = r["value"].ToString() });
                            break;
                        case "Is Day Light Saving":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_daysave, value = r["value"].ToString() });
                            break;
                        case "Last Ip Address List":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_lastIP, value = r["value"].ToString() });
                            break;
                        case "Local Domain Name":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_domainname, value = r["value"].ToString() });
                            break;
                        case "Local IP Address":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_IPaddress, value = r["value"].ToString() });
                            break;
                        case "Local Language":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_lang, value = r["value"].ToString() });
                            break;
                        case "Local MAC Address":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_macaddress, value = r["value"].ToString() });
                            break;
                        case "Local Machine Name":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_machinename, value = r["value"].ToString() });
                            break;
                        case "Local Machine Service Tag":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_srvtag, value = r["value"].ToString() });
                            break;
                        case "Local Machine Uuid":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_uuid, value = r["value"].ToString() });
                            break;
                        case "Local Operating System":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_os, value = r["value"].ToString() });
                            break;
                        case "Local Service Pack": 
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_srvpack, value = r["value"].ToString() });
                            break;
                        case "Local Time Zone Offset": 
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_timeoffset, value = r["value"].ToString() });
                            break;
                        case "Machine Type":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_machinetype, value = r["value"].ToString() });
                            break;
                        case "Standard Time": 
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_stdtime, value = r["value"].ToString() });
                            break;
                        case "UTC Offset":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_utcoffset, value = r["value"].ToString() });
                            break;
                        case "UTC Time":
                            dataGrid1.Items.Add(new sys_info { item = global_data.si_datagrid1_utctime, value = r["value"].ToString() });
                            break;
                        default:
                            dataGrid1.Items.Add(new sys_info { item = s, value = r["value"].ToString() });
                            break;
                    }
                    
                }
            }
        }
        /// <summary>
        /// Builds agent grid rows. A refresh-interval value gets " mins" appended, for example "60"
        /// becomes "60 mins". Known item names get a localized label prefixed by a product name
        /// chosen from global_data.pmpordc.
        /// </summary>
        private void set_agentinformation_table()
        {
            string Value = String.Empty;
            string item = String.Empty;
            string pid = String.Empty;
            foreach (DataRow r in global_data.agent_info.Rows)
            {
                if ((r["item"].ToString() == "DCAgentRefreshTimeInterval"))
                {
                    Value = r["value"].ToString() + " mins";
                }
                else
                {
                    Value = r["value"].ToString();
                }
                item = r["item"].ToString();

                // pmpordc values 2, 4, 10, 11 and 15 each pick their own prefix, and any other
                // value uses global_data.dc. A space separates the prefix from the label.
                if (global_data.pmpordc == 2  && global_data.pmpordc!=1)
                {
                    pid = global_data.pmp+" ";
                }
                else if (global_data.pmpordc == 4  && global_data.pmpordc != 1)
                {
                    pid = global_data.vmp+" ";
                }
                else if (global_data.pmpordc == 10)
                {
                    pid = global_data.acp+" ";
                }
                else if (global_data.pmpordc == 11)
                {
                    pid = global_data.dcp+" ";
                }
                else if (global_data.pmpordc == 15)
                {
                    pid = global_data.dlp + " ";
                }
                else
                {
                    pid = global_data.dc+" ";
                }
                // Matching is done on the raw registry name before splitting, so these cases must
                // spell the keys exactly as stored.
                switch (item)
                {
                    case "DCAgentVersion":
                        dataGrid2.Items.Add(new sys_info { item = pid+global_data.si_datagrid2_agentversion, value = Value });
                        break;
                    case "DCAgentLogLevel":
                        dataGrid2.Items.Add(new sys_info { item = pid+global_data.si_datagrid2_loglevel, value = Value });
                        break;
                    case "DCAgentRefreshTimeInterval":
                        dataGrid2.Items.Add(new sys_info { item = pid+global_data.si_datagrid2_refreshinter, value = Value });
                        break;
                    case "DCAgentPollingInterval":
                        dataGrid2.Items.Add(new sys_info { item = pid+global_data.si_datagrid2_pollinter, value = Value });
                        break;
                    case "DCAgentInstallDir":
                        dataGrid2.Items.Add(new sys_info { item = pid+global_data.si_datagrid2_installdir, value = Value });
                        break;
                    case "DCAgentSlotResetTime":
                        dataGrid2.Items.Add(new sys_info { item = pid+global_data.si_datagrid2_slotresettime, value = Value });
                        break;
                    case "DCAgentNextRefreshTime":
                        dataGrid2.Items.Add(new sys_info { item = pid+global_data.si_datagrid2_nextrefresh, value = Value });
                        break;
                    case "DCAgentSynFlag":
                        dataGrid2.Items.Add(new sys_info { item = pid+global_data.si_datagrid2_agentsyn, value = Value });
                        break;
                    case "DCAgentDSSynFlag":
                        dataGrid2.Items.Add(new sys_info { item = pid+global_data.si_datagrid2_DSsyn, value = Value });
                        break;
                    case "DCAgentRefreshTimeExpireInterval":
                        dataGrid2.Items.Add(new sys_info { item = pid + global_data.si_datagrid2_refreshexpireinter, value = Value });
                        break;
                    case "DCAgentDSLastContactTime":
                        dataGrid2.Items.Add(new sys_info { item = pid + global_data.si_datagrid2_dslastcontact, value = Value });
                        break;
                    default:
                        // Unmatched names are split but get no prefix. For example, "DCAgentXyz"
                        // becomes "DC Agent Xyz".
                        item = splitString(r["item"].ToString());
                        // Only pmpordc 1 replaces "DC" in the split name, and it does so at every
                        // position. The later replacements look for the text that this step
                        // inserts, so for other pmpordc values they change only names that already
                        // contain that text.
                        if (global_data.pmpordc == 1)
                        {
                            item = item.Replace("DC", "Endpoint Central");
                        }
                        if (global_data.pmpordc == 2 && global_data.pmpordc != 1)
                        {
                            item = item.Replace("Endpoint Central", "Patch Manager Plus");
                        }
                        if (global_data.pmpordc == 4 && global_data.pmpordc != 1)
                        {
                            item = item.Replace("Endpoint Central", "VMP");
                        }
                        if (global_data.pmpordc == 10)
                        {
                            item = item.Replace("Endpoint Central", "Application Control Plus");
                        }
                        if (global_data.pmpordc == 11)
                        {
                            item = item.Replace("Endpoint Central", "Device Control Plus");
                        }
                        else if (global_data.pmpordc == 15)
                        {
                            item = item.Replace("Endpoint Central", "Endpoint DLP Plus");
                        }
                        dataGrid2.Items.Add(new sys_info { item = item, value = Value });
                        break;
                }
            }
        } 
    }
}
