/*
 * Reads the agent's retry counters from the registry and shows each component's state as an Active
 * or Inactive! row in a data grid. A rescan clears global_data.crash_info and starts two
 * BackgroundWorkers: agentWorker starts agentbw and then polls the shared Result field once per
 * second, while agentbw fills crash_info from two registry keys and sets global_data.if_crash.
 * When agentWorker completes, it sets the "crash" tree icon state and rebuilds the details view
 * through Window_Reload. Window_loaded builds the grid from crash_info, filtered by
 * global_data.pmpordc. dataGrid1_Loaded then decorates Inactive! cells, and addMessageBox adds a
 * warning banner with a send-logs link when the icon state is 3.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for crash_count.xaml
    /// </summary>
    public partial class crash_count : System.Windows.Window
    {
        /// <summary>
        /// Outer worker that waits for agentbw to finish. Both workers are constructed only in
        /// Button_Click, so check_crash and the DoWork handlers rely on Button_Click having run
        /// first.
        /// </summary>
        System.ComponentModel.BackgroundWorker agentWorker;
        System.ComponentModel.BackgroundWorker agentbw;
        /// <summary>
        /// Hand-off between the two workers: agentbw_RunCompleted writes "Success" or "Failure",
        /// and agentWorker_DoWork reads it and resets it to null so the next rescan starts from
        /// null.
        /// </summary>
        string Result;

        /// <summary>
        /// Row object added to dataGrid1. The grid columns bind to the property names "item" and
        /// "value", so renaming either breaks the bindings. It is separate from the DataTable
        /// global_data.crash_info, which uses the same column names.
        /// </summary>
        public struct crash_info
        {
            public string item { get; set; }
            public string value { get; set; }

        }
        //Method to determine whether any agent component has crashed
        public void if_crash()
        {
            // Reset first so a crash found by an earlier scan does not carry over into this one.
            global_data.if_crash = false;
            foreach (System.Data.DataRow dr in global_data.crash_info.Rows)
            {
                // Only values above 3 can mark a crash, and dcondemandlockretry needs at least 5.
                // Example: a value of 4 leaves the flag unchanged for dcondemandlockretry but sets
                // it for PatchScanRetryCount. The name tests use Contains, so longer names holding
                // these substrings also match.
                if (Extensions.ToDouble(dr["value"]) > 3)
                {
                    if (dr["item"].ToString().Contains("dcondemandlockretry") && Extensions.ToDouble(dr["value"]) >= 5)
                    {
                        global_data.if_crash = true;
                    }
                    if (dr["item"].ToString().Contains("swmeterlockretry") || dr["item"].ToString().Contains("swmetersumlockretry") || dr["item"].ToString().Contains("dcusbsummarylockretry") || dr["item"].ToString().Contains("AssetScanRetryCount") || dr["item"].ToString().Contains("PatchScanRetryCount"))
                    {
                        global_data.if_crash = true;
                    }

                }
                else if (!global_data.if_crash)
                {
                    // This only assigns false when the flag is already false, so a true set by an
                    // earlier row stays true for the rest of the loop.
                    global_data.if_crash = false;
                }
            }
            }

        /// <summary>
        /// Turns hex colour strings into brushes for the banner and for the warning text in the
        /// grid.
        /// </summary>
        System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
    
public crash_count()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Resolves the row with GetRow, finds the row's DataGridCellsPresenter in the visual tree
        /// and asks its generator for the cell. A virtualized cell has no container, so the column
        /// is scrolled into view and the lookup retried. Returns null when the row container cannot
        /// be obtained.
        /// </summary>
        public DataGridCell GetCell(int row, int column)
        {
            DataGridRow rowContainer = GetRow(row);

            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);

                // try to get the cell but it may possibly be virtualized
                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                if (cell == null)
                {
                    // now try to bring into view and retreive the cell
                    dataGrid1.ScrollIntoView(rowContainer, dataGrid1.Columns[column]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }
                return cell;
            }
            return null;
        }

        public DataGridRow GetRow(int index)
        {
            // ContainerFromIndex returns null for rows not yet realized by virtualization. The
            // layout is then updated and the item scrolled into view so a container exists for the
            // retry.
            DataGridRow row = (DataGridRow)dataGrid1.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                // may be virtualized, bring into view and try again
                dataGrid1.UpdateLayout();
                dataGrid1.ScrollIntoView(dataGrid1.Items[index]);
                row = (DataGridRow)dataGrid1.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        /// <summary>
        /// Depth-first, pre-order search: each child is tested and then searched fully before its
        /// next sibling. Example: a T nested under the first child is returned before a T that is
        /// the second direct child. Returns default(T) when no descendant matches.
        /// </summary>
        public static T GetVisualChild<T>(System.Windows.Media.Visual parent) where T : System.Windows.Media.Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                System.Windows.Media.Visual v = (System.Windows.Media.Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }



        /// <summary>
        /// Maps raw registry value names to component labels by exact, case-sensitive match, unlike
        /// the Contains tests elsewhere. Both metering names map to the same label. Any other name,
        /// including null, yields null, and callers skip rows with a null key.
        /// </summary>
        public String key_map(String registry_key)
        {
            if (registry_key != null)
            {
                switch (registry_key)
                {
                    case "swmeterlockretry":
                        return "Software Metering Report";

                    case "dcondemandlockretry":
                        return "Notification Server Client";

                    case "swmetersumlockretry":
                        return "Software Metering Report";

                    case "dcusbsummarylockretry":
                        return "USB Report";

                    case "AssetScanRetryCount":
                        return "Inventory Management";

                    case "PatchScanRetryCount":
                        return "Patch Management";

                    default:
                        {
                            return null;
                        }
                }
            }
            return null;
        }

        public void Window_loaded()
        {
            // The window language comes from the OS locale. The texts are then loaded into
            // global_data and copied into the controls below.
            global_data.applicationLang = System.Windows.Markup.XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());

            this.Language = global_data.applicationLang;

            global_data.LoadRquiredTexts();

            textBlock1.Text = global_data.cc_textBlock1;
            textBlock3.Text = global_data.cc_textBlock3_line1 + Environment.NewLine + global_data.cc_textBlock3_line2;
            rescan.Content = global_data.btn_rescan;
            rescan.ToolTip = global_data.btn_rescan_tooltip;
            // swm holds the highest value among metering entries. flag makes sure only one
            // metering row is added.
            double swm = 0.0;
            bool flag = false;

            //to add the warning message box when a crash was detected
            if (global_data.treeview_icons["crash"] == 3)
            {
                // State 3 is what agentWorker_RunCompleted sets when if_crash is true, so the
                // banner appears after a scan that found a crash.
                addMessageBox("warning");
            }
            //Method to load the DataTable to DataGrid
            dataGrid1.IsReadOnly = true;
            // Column bindings match the crash_info struct properties. The second column takes the
            // remaining width through the star size.
            DataGridTextColumn col1 = new DataGridTextColumn();
            col1.Header = global_data.procname;
            col1.Binding = new Binding("item");
            dataGrid1.Columns.Add(col1);

            DataGridTextColumn col2 = new DataGridTextColumn();
            col2.Header = global_data.status;
            col2.Binding = new Binding("value");
            col2.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            dataGrid1.Columns.Add(col2);
            // The table is passed through RemoveDuplicateRows keyed on the item column, and the
            // result replaces the shared table before display.
            global_data.crash_info = global_data.RemoveDuplicateRows(global_data.crash_info, "item");

            // An empty table means the scan collected nothing, so the grid stays hidden and the
            // scan-incomplete text is shown instead.
            if (global_data.crash_info.Rows.Count > 0)
            {
                dataGrid1.Visibility = System.Windows.Visibility.Visible;
                textBlock2.Visibility = System.Windows.Visibility.Hidden;
                rescan.Visibility = System.Windows.Visibility.Visible;
                //Check if any item is prominent to determine the crash
                viewbox1.Visibility = System.Windows.Visibility.Hidden;
                // The first pass only finds the maximum metering value. Example: swmeterlockretry
                // 2 and swmetersumlockretry 5 give swm 5, so the single metering row shows
                // Inactive!.
                foreach (System.Data.DataRow item in global_data.crash_info.Rows)
                {
                    if (item["item"].ToString().Contains("swmeter") && Extensions.ToDouble(item["value"]) > swm)
                    {
                        swm = Extensions.ToDouble(item["value"]);
                    }
                }

                foreach (System.Data.DataRow item in global_data.crash_info.Rows)
                {
                    // Only names containing "retry" or "Retry" are shown, which covers both the
                    // lock-retry names and the RetryCount names.
                    if (item["item"].ToString().Contains("retry") || item["item"].ToString().Contains("Retry"))
                    {
                        String key = key_map(item["item"].ToString());
                        string value = "Active";
                        // All metering entries collapse into one row whose state comes from swm,
                        // not from the row itself. The first metering entry adds the row, and only
                        // when pmpordc is 1. flag is set even when nothing was added, so later
                        // metering entries are always skipped.
                        if (item["item"].ToString().Contains("swmeter"))
                        {
                            if (swm > 3)
                                value = "Inactive!";
                            if (!flag && global_data.pmpordc == 1 && key != null)
                                set_crashcount_table(key, value);
                            flag = true;
                        }
                        else
                        {
                            // The thresholds mirror if_crash. Example: a value of 4 is Active for
                            // Notification Server Client but Inactive! for any other component.
                            if (key == "Notification Server Client")
                            {
                                if (Extensions.ToDouble(item["value"]) >= 5)
                                    value = "Inactive!";
                            }
                            else if (Extensions.ToDouble(item["value"]) > 3)
                            {
                                value = "Inactive!";
                            }
                            // pmpordc decides which non-metering rows appear. 1 shows every mapped
                            // component, 2 only names containing "Patch" or "ondemand", and 11
                            // only "ondemand" names. Any other value adds none.
                            if (global_data.pmpordc == 1 && key != null)
                            {
                                set_crashcount_table(key, value);
                            }
                            else if (global_data.pmpordc == 2 && key != null)
                            {
                                if (item["item"].ToString().Contains("Patch") || item["item"].ToString().Contains("ondemand"))
                                {
                                    if (key != null)
                                        set_crashcount_table(key, value);
                                }
                            }
                            else if (global_data.pmpordc == 11 && item["item"].ToString().Contains("ondemand") && key != null)
                            {
                                // This row bypasses set_crashcount_table, so the first column
                                // shows key_map's label rather than the global_data text used for
                                // the other values.
                                dataGrid1.Items.Add(new crash_info {item = key, value = value});
                            }
                        }

                    }

                }
            }
            else
            {
                // No data was collected, so the scan-incomplete message is shown in place of the
                // grid.
                textBlock2.Visibility = System.Windows.Visibility.Visible;
                textBlock2.Text = global_data.scanincomplete;
            }
        }

        /// <summary>
        /// Puts the window into a retrieving state and starts a fresh scan. New workers are created
        /// before check_crash attaches handlers, so earlier handlers are not attached twice.
        /// crash_info is cleared because agentbw appends to it. Items and columns are cleared so a
        /// reload starts from an empty grid.
        /// </summary>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //Method to refresh the Results in crash information page
            message_box.Visibility = Visibility.Hidden;
            rescan.Visibility = Visibility.Hidden;
            agentbw = new System.ComponentModel.BackgroundWorker();
            agentWorker = new System.ComponentModel.BackgroundWorker();
            Result = null;
            dataGrid1.Items.Clear();
            dataGrid1.Columns.Clear();
            dataGrid1.Visibility = System.Windows.Visibility.Hidden;
            textBlock2.Text = global_data.cc_retinfo;
            Logger.USERMSG("Rescanning to retrieve Crash Info...");
            textBlock2.Visibility = System.Windows.Visibility.Visible;
            viewbox1.Visibility = System.Windows.Visibility.Visible;
            global_data.crash_info.Clear();
            check_crash();
        }

        /// <summary>
        /// Starts agentbw and then waits for it. The loop ends on cancellation of this worker or
        /// when Result becomes "Success" or "Failure", and that value is copied to e.Result. A
        /// cancelled agentbw leaves Result null, so the loop keeps waiting.
        /// </summary>
        private void agentWorker_DoWork(object Sender, System.ComponentModel.DoWorkEventArgs e)
        {
            //To retrieve information about Agent Crash Count
            try
            {
                agentbw.WorkerSupportsCancellation = true;
                agentbw.DoWork += new System.ComponentModel.DoWorkEventHandler(agentbw_DoWork);
                agentbw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(agentbw_RunCompleted);
                agentbw.RunWorkerAsync();
                while (true)
                {
                    if (agentWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }
                    // The sleep comes before the check, so even a fast registry read is seen only
                    // after about one second.
                    System.Threading.Thread.Sleep(1000);
                    if (Result == "Success")
                    {
                        e.Result = "Success";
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
            catch (Exception exp)
            {
            }
        }

        /// <summary>
        /// BackgroundWorker raises this event on the thread that started the worker, here the UI
        /// thread, so the window can be updated directly. The outcome becomes the crash icon state:
        /// 3 for a crash, 1 for none and -1 for failure. The results view is then rebuilt. A
        /// cancellation is passed on to agentbw.
        /// </summary>
        private void agentWorker_RunCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                agentbw.CancelAsync();
                return;
            }
            else if (e.Result.ToString() == "Success")
            {
                //Method to display in the results
                if (global_data.if_crash)
                {
                    global_data.treeview_icons["crash"] = 3;
                }
                if (!global_data.if_crash)
                {
                    global_data.treeview_icons["crash"] = 1;
                }
                Window_Reload();

            }
            else if (e.Result.ToString() == "Failure")
            {
                //Method to display in the results
                global_data.treeview_icons["crash"] = -1;
                Window_Reload();
            }
        }
        /// <summary>
        /// Collects the counters for the display. From the first key, every value whose name lacks
        /// "S-" is kept. From its parent key, only names containing "RetryCount" are kept, except
        /// mdmLogonRetryCount. Any exception reports "Failure" and logs the message.
        /// </summary>
        private void agentbw_DoWork(object Sender, System.ComponentModel.DoWorkEventArgs e)
        {
            //To retrieve information about Agent Crash Count
            Logger.DEBUGMSG("@@@@ Inside crash_count:agentbw_DoWork @@@@ ");
            try
            {
                if (!agentbw.CancellationPending)
                {
                    //Fetching Key information from Registry
                    Registry_Oper RegistryDL = new Registry_Oper();
                    string key = "ZenvaTix\\DesktopCentral\\DCAgent\\DCLockState";
                    Hashtable keyInformation = RegistryDL.Enumerate_Key(key);
                    foreach (DictionaryEntry objData in keyInformation)
                    {
                        string keyvalue = objData.Key.ToString();
                        string valueinfo = objData.Value.ToString();
                        if (!keyvalue.Contains("S-"))
                        {
                            // Each kept registry value becomes an item/value row in the shared
                            // table read later by if_crash and Window_loaded.
                            global_data.crash_info.SyncAdd(keyvalue, valueinfo);
                        }
                    }
                    //Fetching Key information from Registry
                    RegistryDL = new Registry_Oper();
                    key = "ZenvaTix\\DesktopCentral\\DCAgent";
                    keyInformation = RegistryDL.Enumerate_Key(key);
                    foreach (DictionaryEntry objData in keyInformation)
                    {
                        string keyvalue = objData.Key.ToString();
                        string valueinfo = objData.Value.ToString();
                        if ((keyvalue.Contains("RetryCount") && keyvalue.ToString()!="mdmLogonRetryCount"))
                        {
                            global_data.crash_info.SyncAdd(keyvalue, valueinfo);
                        }
                    }
                    // if_crash runs here, before "Success" is reported, so
                    // agentWorker_RunCompleted reads an up-to-date flag.
                    if_crash();
                    e.Result = "Success";
                }
                else
                {
                    e.Cancel = true;
                }
            }
            catch (Exception exc)
            {
                e.Result = "Failure";
                Logger.USERMSG("crash_count:agentbw_DoWork -> exception occured : {0} ", exc.Message);
            }
        }

        /// <summary>
        /// Passes agentbw's outcome to the polling loop through the Result field. A cancelled run
        /// writes nothing.
        /// </summary>
        private void agentbw_RunCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                if (e.Result.ToString() == "Success")
                {
                    Result = "Success";
                }
                else if (e.Result.ToString() == "Failure")
                {
                    Result = "Failure";
                }
            }
        }

        /// <summary>
        /// Attaches the handlers and starts the outer worker only if it is idle. A busy worker is
        /// just logged and no new scan starts.
        /// </summary>
        public void check_crash()
        {

            try
            {
                agentWorker.WorkerSupportsCancellation = true;
                agentWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(agentWorker_DoWork);
                agentWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(agentWorker_RunCompleted);
                if (!agentWorker.IsBusy)
                {
                    agentWorker.RunWorkerAsync();
                }
                else
                {
                    Logger.USERMSG("Exception");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens the link through a helper when the tool runs as a system process, and otherwise
        /// through Process.Start. Marking the event handled stops any default navigation.
        /// </summary>
        public void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (global_data.isSystemProcess)
            {
                Process_util.ProcessExtensions.OpenUrlFromSysProc(e.Uri.AbsoluteUri);
            }
            else
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            e.Handled = true;
        }

        /// <summary>
        /// Reads the state cell (column 1) and label cell (column 0) for each row. An Inactive!
        /// state is replaced by a three-column grid of 50, 20 and 600 width holding the state text,
        /// a warning icon and an orange message. The message is looked up from the label text.
        /// GetCell scrolls virtualized rows into view so each cell can be reached.
        /// </summary>
        private void dataGrid1_Loaded(object sender, RoutedEventArgs e)
        {
            //To Highlight the Crash items in case of crash

            if (dataGrid1.Items.Count > 0)
            {
                // Sets the column header again to the loaded status text.
                dataGrid1.Columns[1].Header = global_data.status;
                for (int i = 0; i < dataGrid1.Items.Count; i++)
                {
                    DataGridCell cell = GetCell(i, 1);
                    TextBlock tp = cell.Content as TextBlock;
                    DataGridCell cell1 = GetCell(i, 0);
                    TextBlock tp1 = cell1.Content as TextBlock;
                    if (tp != null)
                    {
                        if (tp.Text == "Inactive!")
                        {
                            Grid grid = new Grid();
                            ColumnDefinition c0 = new ColumnDefinition();
                            c0.Width = new GridLength(50);
                            grid.ColumnDefinitions.Add(c0);
                            ColumnDefinition c1 = new ColumnDefinition();
                            c1.Width = new GridLength(20);
                            grid.ColumnDefinitions.Add(c1);
                            ColumnDefinition c2 = new ColumnDefinition();
                            c2.Width = new GridLength(600);
                            grid.ColumnDefinitions.Add(c2);
                            TextBlock tb1 = new TextBlock();
                            tb1.Text = tp.Text;
                            Image img = new Image();
                            img.Source = new BitmapImage(global_data.warning_icon);
                            img.Height = 17;
                            img.Width = 17;
                            img.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            TextBlock tb2 = new TextBlock();
                            tb2.Text = get_warningMessage(tp1.Text);
                            tb2.Foreground = converter.ConvertFromString("#f58a00") as System.Windows.Media.Brush;
                            Grid.SetColumn(tb1, 0);
                            Grid.SetColumn(img, 1);
                            Grid.SetColumn(tb2, 2);
                            grid.Children.Add(tb1);
                            grid.Children.Add(img);
                            grid.Children.Add(tb2);
                            cell.Content = grid;
                        }
                    }


                }
            }
        }
        /// <summary>
        /// Exact match from a component label to its warning text. Both metering labels share one
        /// message, and any other label returns null.
        /// </summary>
        public String get_warningMessage(string component)
        {
            String message = null;
            switch (component)
            {
                case "Software Metering Collector":
                    message = global_data.cc_warning_msg_sw;
                    break;
                case "Notification Server Client":
                    message = global_data.cc_warning_msg_ns;
                    break;
                case "Software Metering Report":
                    message = global_data.cc_warning_msg_sw;
                    break;
                case "USB Report":
                    message = global_data.cc_warning_msg_usb;
                    break;
                case "Inventory Management":
                    message = global_data.cc_warning_msg_inv;
                    break;
                case "Patch Management":
                    message = global_data.cc_warning_msg_patch;
                    break;
            }
            return message;
        }

        /// <summary>
        /// Looks through the application windows for MainWindow. It then builds a new details
        /// window for "crash", takes its content, closes it and shows that content in the main
        /// frame with the home button visible.
        /// </summary>
        public void Window_Reload()
        {
            //Method to reload Window results once scan is completed

            foreach (System.Windows.Window Parentwindow in System.Windows.Application.Current.Windows)
            {
                if (Parentwindow.GetType() == typeof(MainWindow))
                {
                    string result = "crash";
                    details _result = new details(result);
                    object crash_result_content = _result.Content;
                    // A WPF element can have only one logical parent, so the content is detached
                    // from the temporary window before it is placed into frame1.
                    _result.Content = null;
                    _result.Close();
                    global_data.main_frame_content = "view_details";
                    ((MainWindow)Parentwindow).frame1.Content = crash_result_content;
                    ((MainWindow)Parentwindow).home.Opacity = 1;
                    ((MainWindow)Parentwindow).home.Visibility = System.Windows.Visibility.Visible;
                }
            }

        }

        /// <summary>
        /// Builds the banner inside message_box: two rows of 15 and 40, and five columns of 10, 20,
        /// 400, 40 and 20. It holds an icon, a header with a contact text and send-logs link, and a
        /// close button. Only "error" and "warning" set a background and icon.
        /// </summary>
        public void addMessageBox(String messageType)
        {
            LinearGradientBrush myLinearGradientBrush = new LinearGradientBrush();
            myLinearGradientBrush.StartPoint = new System.Windows.Point(0.5, 0);
            myLinearGradientBrush.EndPoint = new System.Windows.Point(0.5, 1);

            message_box.Height = 40;
            RowDefinition r0 = new RowDefinition();
            r0.Height = new GridLength(15);
            message_box.RowDefinitions.Add(r0);

            r0 = new RowDefinition();
            r0.Height = new GridLength(40);
            message_box.RowDefinitions.Add(r0);

            ColumnDefinition c0 = new ColumnDefinition();
            c0.Width = new GridLength(10);
            message_box.ColumnDefinitions.Add(c0);

            ColumnDefinition c1 = new ColumnDefinition();
            c1.Width = new GridLength(20);
            message_box.ColumnDefinitions.Add(c1);

            ColumnDefinition c2 = new ColumnDefinition();
            c2.Width = new GridLength(400);
            message_box.ColumnDefinitions.Add(c2);

            ColumnDefinition c3 = new ColumnDefinition();
            c3.Width = new GridLength(40);
            message_box.ColumnDefinitions.Add(c3);

            ColumnDefinition c4 = new ColumnDefinition();
            c4.Width = new GridLength(20);
            message_box.ColumnDefinitions.Add(c4);

            Image img = new Image();
            img.Height = 17;
            img.Width = 17;
            img.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            if (messageType == "error")
            {
                // The colour strings become brushes whose colours serve as gradient stops. The
                // start point (0.5, 0) and end point (0.5, 1) make the gradient run from top to
                // bottom.
                Brush topColor = converter.ConvertFromString(global_data.error_topColour) as SolidColorBrush;
                Color topColour = (topColor as SolidColorBrush).Color;
                Brush bottomColor = converter.ConvertFromString(global_data.error_bottomColour) as SolidColorBrush;
                Color bottomColour = (bottomColor as SolidColorBrush).Color;
                myLinearGradientBrush.GradientStops.Add(new GradientStop(topColour, 0.0));
                myLinearGradientBrush.GradientStops.Add(new GradientStop(bottomColour, 1.0));
                message_box.Background = myLinearGradientBrush;
                img.Source = new BitmapImage(global_data.failed_icon);
            }
            else if (messageType == "warning")
            {
                Brush topColor = converter.ConvertFromString(global_data.warning_topColour) as SolidColorBrush;
                Color topColour = (topColor as SolidColorBrush).Color;
                Brush bottomColor = converter.ConvertFromString(global_data.warning_bottomColour) as SolidColorBrush;
                Color bottomColour = (bottomColor as SolidColorBrush).Color;
                myLinearGradientBrush.GradientStops.Add(new GradientStop(topColour, 0.0));
                myLinearGradientBrush.GradientStops.Add(new GradientStop(bottomColour, 1.0));
                message_box.Background = myLinearGradientBrush;
                img.Source = new BitmapImage(global_data.warning_icon);
            }
            TextBlock header = new TextBlock();
            System.Windows.Documents.Run logs = new System.Windows.Documents.Run(global_data.cc_sendlogs);
            System.Windows.Documents.Hyperlink hyperlink = new System.Windows.Documents.Hyperlink(logs);
            // pmpordc picks the send-logs target: 1, 10007 and 10008 share sendLogs_link, while 2,
            // 5, 10, 15 and 11 each have their own. Any other value falls through to
            // sendVMPLogs_link.
            if (global_data.pmpordc == 1 && global_data.pmpordc != 2)
            {
                hyperlink.NavigateUri = new Uri(global_data.sendLogs_link);
            }
            else if (global_data.pmpordc == 2 && global_data.pmpordc != 4)
            {
                hyperlink.NavigateUri = new Uri(global_data.sendPMPLogs_link);
            }
            else if (global_data.pmpordc == 5)
            {
                hyperlink.NavigateUri = new Uri(global_data.sendUESLogs_link);
            }
            else if (global_data.pmpordc == 10)
            {
                hyperlink.NavigateUri = new Uri(global_data.sendACPLogs_link);
            }
            else if (global_data.pmpordc == 15)
            {
                hyperlink.NavigateUri = new Uri(global_data.sendDLPLogs_link);
            }
            else if (global_data.pmpordc == 11)
            {
                hyperlink.NavigateUri = new Uri(global_data.sendDCPLogs_link);
            }
            else if (global_data.pmpordc == 10007 || global_data.pmpordc == 10008)
            {
                hyperlink.NavigateUri = new Uri(global_data.sendLogs_link);
            }
            else
            {
                hyperlink.NavigateUri = new Uri(global_data.sendVMPLogs_link);
            }
            // A Hyperlink outside a navigation host does not navigate on its own, so clicks go to
            // Hyperlink_RequestNavigate.
            hyperlink.RequestNavigate += new RequestNavigateEventHandler(Hyperlink_RequestNavigate);
            header.ToolTip = global_data.readkb_tooltip;
            header.FontFamily = new System.Windows.Media.FontFamily("Arial");
            header.Height = 35;
            header.Inlines.Add("  " + global_data.cc_contactdc + "    ");
            header.Inlines.Add(hyperlink);
            header.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            header.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            Button closeButton = new Button();
            closeButton.Name = "Close";
            closeButton.ToolTip = global_data.closemb_tooltip;

            Image img2 = new Image();
            img2.Source = new BitmapImage(global_data.close_icon);
            img2.Height = 6;
            img2.Width = 6;
            closeButton.Content = img2;
            closeButton.Click += close_Click;
            closeButton.Height = 6;
            closeButton.Width = 6;
            closeButton.Cursor = System.Windows.Input.Cursors.Hand;
            closeButton.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            // The style comes from application resources, and FindResource throws when the key is
            // missing.
            Style st = System.Windows.Application.Current.FindResource("resbutton_style") as Style;
            closeButton.Style = st;

            // The icon goes in column 1 and the header in column 2, both on row 1. The close
            // button goes in column 4 on row 0, past the 40-wide gap column, which puts it at the
            // top right.
            int columnPosition = 1;
            Grid.SetColumn(img, columnPosition);
            Grid.SetRow(img, 1);
            message_box.Children.Add(img);

            columnPosition++;
            Grid.SetColumn(header, columnPosition);
            Grid.SetRow(header, 1);
            message_box.Children.Add(header);

            columnPosition += 2;
            Grid.SetColumn(closeButton, columnPosition);
            Grid.SetRow(closeButton, 0);
            message_box.Children.Add(closeButton);

            message_box.Visibility = Visibility.Visible;
            message_box.Width = 490;
            // The grid is moved down to make room for the banner. close_Click restores the margin
            // of 90.
            dataGrid1.Margin = new Thickness(12, 162, 12, 0);
        }

        /// <summary>
        /// Hides the banner and moves the grid back up to the margin it has without the banner.
        /// </summary>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            message_box.Visibility = Visibility.Hidden;
            dataGrid1.Margin = new Thickness(12, 90, 12, 0);
        }

        /// <summary>
        /// Turns a key_map label into the global_data display text before adding the row. Labels
        /// without a case are added as given, and a null key adds nothing.
        /// </summary>
        private void set_crashcount_table(String key, String crash_value)
        {
            if (key != null)
            {
                switch (key)
                {
                    case "Software Metering Report":
                        dataGrid1.Items.Add(new crash_info {item = global_data.cc_swrep, value = crash_value});
                        break;
                    case "Notification Server Client":
                        dataGrid1.Items.Add(new crash_info {item = global_data.cc_nsclient, value = crash_value});
                        break;
                    case "Inventory Management":
                        dataGrid1.Items.Add(new crash_info {item = global_data.cc_invmgmt, value = crash_value});
                        break;
                    case "USB Report":
                        dataGrid1.Items.Add(new crash_info {item = global_data.cc_usbrep, value = crash_value});
                        break;
                    case "Patch Management":
                        dataGrid1.Items.Add(new crash_info {item = global_data.cc_patchmgmt, value = crash_value});
                        break;
                    default:
                        {
                            dataGrid1.Items.Add(new crash_info {item = key, value = crash_value});
                            break;
                        }
                }
            }

        }
    }
}
