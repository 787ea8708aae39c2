/*
 * Shows a table of agent components whose lock and scan retry counters, read from the registry,
 * mark them Active or Inactive. A rescan runs two nested BackgroundWorkers: agentWorker starts
 * agentbw, which fills global_data.crash_info from two registry keys and sets global_data.if_crash
 * through if_crash. agentbw_RunCompleted then writes the shared Result field, which
 * agentWorker_DoWork polls once a second. agentWorker_RunCompleted sets the crash icon state and
 * Window_Reload places a fresh details page in the main window. Window_loaded turns crash_info
 * into grid rows through key_map and set_crashcount_table, and dataGrid1_Loaded adds a warning
 * icon and message to each Inactive row.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Windows.Media.Effects;
using System.Web;
using System.Management;
using System.ComponentModel;
using System.Data;
using System.Net;
using System.DirectoryServices.ActiveDirectory;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;
using System.ServiceProcess;
using Process_util;
using Microsoft.Win32;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for crash_count.xaml
    /// </summary>
    public partial class crash_count : Window
    {
        /// <summary>
        /// Outer worker: it only starts agentbw and waits for it, so the window sees one completion
        /// with a final Success or Failure.
        /// </summary>
        BackgroundWorker agentWorker;
        /// <summary>
        /// Inner worker that reads the registry. Button_Click creates it again for each rescan, so
        /// its handlers are attached once per instance.
        /// </summary>
        BackgroundWorker agentbw;
        /// <summary>
        /// Hand-off between the two workers: agentbw_RunCompleted writes "Success" or "Failure"
        /// here, and agentWorker_DoWork reads it and resets it to null.
        /// </summary>
        string Result;

        /// <summary>
        /// One grid row. The DataGrid columns bind to the property names "item" and "value", so
        /// renaming these breaks the bindings.
        /// </summary>
        public struct crash_info
        {
            public string item { get; set; }
            public string value { get; set; }
        }

        /// <summary>
        /// Recomputes global_data.if_crash from every row of crash_info, starting from false. A row
        /// counts only when its value is above 3. Rows whose item contains dcondemandlockretry need
        /// at least 5. For example, dcondemandlockretry = 4 passes the outer test but not the inner
        /// one, so it is no crash, while swmeterlockretry = 4 is a crash. A value of exactly 3
        /// never counts. Names are matched with Contains, so a longer registry name holding one of
        /// these strings also counts.
        /// </summary>
        public static void if_crash()
        {
            global_data.if_crash = false;
            foreach (DataRow dr in global_data.crash_info.Rows)
            {
                if ((dr["value"]).ToDouble() > 3)
                {
                    if ((dr["item"].ToString().Contains("dcondemandlockretry") && (dr["value"]).ToDouble() >= 5))
                    {
                        global_data.if_crash = true;
                    }
                    if (dr["item"].ToString().Contains("swmeterlockretry") || dr["item"].ToString().Contains("swmetersumlockretry") || dr["item"].ToString().Contains("dcusbsummarylockretry") || dr["item"].ToString().Contains("AssetScanRetryCount") || dr["item"].ToString().Contains("PatchScanRetryCount"))
                    {
                        global_data.if_crash = true;
                    }
                }
            }
        }

        /// <summary>
        /// Parses colour strings into brushes for the message box gradient and the warning text.
        /// </summary>
        private BrushConverter converter = new BrushConverter();

        public crash_count()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the cell at a row and column, or null when the row container cannot be produced.
        /// With row virtualization a cell may not exist yet, so the method scrolls it into view and
        /// asks the generator again.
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


        /// <summary>
        /// Row containers exist only for realized rows. When the first lookup fails, the method
        /// forces a layout pass and scrolls the item into view so the generator creates the
        /// container before the second lookup.
        /// </summary>
        public DataGridRow GetRow(int index)
        {
            DataGridRow row = (DataGridRow)dataGrid1.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                dataGrid1.UpdateLayout();
                dataGrid1.ScrollIntoView(dataGrid1.Items[index]);
                row = (DataGridRow)dataGrid1.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of type T in
        /// pre-order. The parent itself is not tested. Returns null when no such descendant exists.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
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
        /// Turns an exact registry value name into the English component name that
        /// set_crashcount_table and the Notification Server threshold test use. Unknown names and
        /// null give null, and rows with a null key are never added to the grid.
        /// </summary>
        public string key_map(string registry_key)
        {
            if ((registry_key) != null)
            {
                switch (registry_key)
                {
                    // swmeterlockretry and swmetersumlockretry both map to the same report, and
                    // Window_loaded merges them into one row.
                    case "swmeterlockretry": return ("Software Metering Report");
                    case "dcondemandlockretry": return ("Notification Server Client");
                    case "swmetersumlockretry": return ("Software Metering Report");
                    case "dcusbsummarylockretry": return ("USB Report");
                    case "AssetScanRetryCount": return ("Inventory Management");
                    case "PatchScanRetryCount": return ("Patch Management");

                }
            }
            return null;
        }
        /// <summary>
        /// Builds the grid from the crash_info rows that the last scan left. It sets the window
        /// language from the OS locale and loads the localized texts, and it must do this before
        /// any text is assigned. It shows the warning banner when the crash icon state is 3, which
        /// agentWorker_RunCompleted sets when if_crash was true.
        /// </summary>
        public void Window_loaded()
        {
            global_data.applicationLang = System.Windows.Markup.XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
            this.Language = global_data.applicationLang;

            global_data.LoadRquiredTexts();

            textBlock1.Text = global_data.cc_textBlock1;
            textBlock3.Text = global_data.cc_textBlock3_line1 + Environment.NewLine + global_data.cc_textBlock3_line2;
            rescan.Content = global_data.btn_rescan;
            rescan.ToolTip = global_data.btn_rescan_tooltip;

            // Highest counter among all software-metering rows; it decides the single merged
            // metering row.
            double sw_crash_count = 0;
            // Set after the first metering row is handled, so the second metering counter adds no
            // duplicate row.
            bool sw_repeated = false;
            if (global_data.treeview_icons["crash"] == 3)
            {
                addMessageBox("warning");
            }
            dataGrid1.IsReadOnly = true;
            DataGridTextColumn processname = new DataGridTextColumn();
            processname.Header = global_data.procname;
            processname.Binding = new Binding("item");
            dataGrid1.Columns.Add(processname);

            DataGridTextColumn status = new DataGridTextColumn();
            status.Header = global_data.status;
            status.Binding = new Binding("value");
            status.Width = new DataGridLength(1.0, DataGridLengthUnitType.Star);
            dataGrid1.Columns.Add(status);


            // Removes repeated item names so that a counter read twice shows once.
            global_data.crash_info = global_data.RemoveDuplicateRows(global_data.crash_info, "item");
            if (global_data.crash_info.Rows.Count > 0)
            {
                dataGrid1.Visibility = Visibility.Visible;
                textBlock2.Visibility = Visibility.Hidden;
                rescan.Visibility = Visibility.Visible;
                viewbox1.Visibility = Visibility.Hidden;


                // First pass: for example, swmeterlockretry = 2 and swmetersumlockretry = 5 give
                // sw_crash_count = 5, so the merged metering row reads Inactive!.
                foreach (DataRow dr in global_data.crash_info.Rows)
                {
                    if (dr["item"].ToString().Contains("swmeter") && dr["value"].ToDouble() > sw_crash_count)
                    {
                        sw_crash_count = (dr["value"]).ToDouble();
                    }
                }

                // Second pass: only names holding "retry" or "Retry" are shown, which covers the
                // lock-retry values and the *RetryCount values.
                foreach (DataRow dr in global_data.crash_info.Rows)
                {
                    if ((dr["item"].ToString().Contains("retry")) || (dr["item"].ToString().Contains("Retry")))
                    {
                        string key = key_map(dr["item"].ToString());

                        string crash_value = "Active";
                        // Metering rows always end with continue, so the pmpordc branches below
                        // never see them. They appear only when pmpordc is 1.
                        if (dr["item"].ToString().Contains("swmeter"))
                        {
                            if (sw_crash_count > 3)
                            {
                                crash_value = "Inactive!";
                            }
                            if (!sw_repeated)
                            {
                                if (global_data.pmpordc == 1 && key != null)
                                {
                                    set_crashcount_table(key, crash_value);
                                }
                            }
                            sw_repeated = true;
                            continue;
                        }

                        else if(key == "Notification Server Client")
                        {
                             if  ((dr["value"]).ToDouble() >= 5)
                                    {
                                        crash_value = "Inactive!";
                                    }
                        }
                        else if ((dr["value"]).ToDouble() > 3)
                        {
                            crash_value = "Inactive!";
                        }



                        // Which rows appear depends on pmpordc. 1 shows all mapped components, 2
                        // shows only names containing Patch or ondemand, and 11 shows only
                        // ondemand names. Any other value shows nothing.
                        if (global_data.pmpordc == 1 && key != null)
                        {
                            set_crashcount_table(key, crash_value);
                        }
                        else if (global_data.pmpordc == 2 && key != null)
                        {
                            if (dr["item"].ToString().Contains("Patch") || dr["item"].ToString().Contains("ondemand"))
                            {
                                if (key != null)
                                {
                                    set_crashcount_table(key, crash_value);
                                }
                            }

                        }
                        else if (global_data.pmpordc == 11 && dr["item"].ToString().Contains("ondemand"))
                        {
                            if (key != null)
                            {
                                // Unlike the other branches, this adds the English key_map name
                                // directly instead of the localized label from
                                // set_crashcount_table.
                                dataGrid1.Items.Add(new crash_count.crash_info { item = key, value = crash_value });
                            }
                        }
                    }
                }
            }
            else
            {
                // With no counters read, only the scan-incomplete message is shown and the grid
                // stays empty.
                textBlock2.Visibility = Visibility.Visible;
                textBlock2.Text = global_data.scanincomplete;
            }
        }

        /// <summary>
        /// Rescan: hides the banner and the button, clears the grid's items and columns, and shows
        /// the progress text. Fresh workers are needed because check_crash attaches handlers each
        /// time it runs. crash_info is emptied so that the new scan does not mix with old rows.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            message_box.Visibility = Visibility.Hidden;
            rescan.Visibility = Visibility.Hidden;

            agentbw = new BackgroundWorker();
            agentWorker = new BackgroundWorker();
            Result = null;

            dataGrid1.Items.Clear();
            dataGrid1.Columns.Clear();
            dataGrid1.Visibility = Visibility.Hidden;
            textBlock2.Text = global_data.cc_retinfo;

            Logger.USERMSG("Rescanning to retrieve Crash Info...");
            textBlock2.Visibility = Visibility.Visible;
            viewbox1.Visibility = Visibility.Visible;

            global_data.crash_info.Clear();
            check_crash();
        }

        /// <summary>
        /// Runs on a pool thread. It starts agentbw and then checks every second for cancellation
        /// or a value in Result. With neither, it keeps waiting, so it ends only when agentbw
        /// reports or agentWorker is cancelled.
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
                    if (agentWorker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }
                    else
                    {
                        Thread.Sleep(1000);
                        if (Result == "Success")
                        {
                            e.Result = "Success";
                            // Reset so that a later wait does not see this scan's outcome.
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
            }
            catch (Exception)
            {
                e.Result = "Failure";

            }

        }

        /// <summary>
        /// Runs after the outer worker ends. The cancelled case returns before reading e.Result,
        /// because BackgroundWorker throws when Result is read on a cancelled run. Icon state 3
        /// means crash, 1 means none and -1 means the scan failed. The page is reloaded in each
        /// non-cancelled case.
        /// </summary>
        private void agentWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                agentbw.CancelAsync(); return;
            }

            if (e.Result.ToString() == "Success")
            {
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
                global_data.treeview_icons["crash"] = -1;
                Window_Reload();
            }


        }

        /// <summary>
        /// Static registry reader for the inner worker. It first copies every value of the
        /// lock-state key whose name lacks "S-". It then copies the values of the parent agent key
        /// whose names contain RetryCount, skipping mdmLogonRetryCount. Finally it sets the crash
        /// flag from the filled table. Any exception gives Failure and is logged.
        /// </summary>
        internal static void agentbw_DoWork(object Sender, DoWorkEventArgs e)
        {
            Logger.DEBUGMSG("@@@@ Inside crash_count:agentbw_DoWork @@@@ ");
            try
            {
                if (!((BackgroundWorker)Sender).CancellationPending)
                {
                    Registry_Oper my_reg = new Registry_Oper();
                    string key = "ZenvaTix\\DesktopCentral\\DCAgent\\DCLockState";
                    Hashtable ht = my_reg.Enumerate_Key(key);
                    foreach (DictionaryEntry entry in ht)
                    {
                        string registry_key = entry.Key.ToString();
                        string registry_value = entry.Value.ToString();
                        if (!registry_key.Contains("S-"))
                        {
                            global_data.crash_info.SyncAdd(registry_key, registry_value);
                        }

                    }

                    my_reg = new Registry_Oper();
                    key = "ZenvaTix\\DesktopCentral\\DCAgent";
                    ht = my_reg.Enumerate_Key(key);
                    foreach (DictionaryEntry entry in ht)
                    {
                        string registry_key = entry.Key.ToString();
                        string registry_value = entry.Value.ToString();
                        if (registry_key.Contains("RetryCount") && registry_key.ToString() != "mdmLogonRetryCount")
                        {
                            global_data.crash_info.SyncAdd(registry_key, registry_value);
                        }
                    }

                    // Runs only after both keys have been read, so the crash decision sees every
                    // counter.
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
        /// Turns the inner worker's outcome into the shared Result string. A cancelled run leaves
        /// Result null, so agentWorker_DoWork keeps waiting until it is cancelled.
        /// </summary>
        private void agentbw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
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
        /// Attaches the outer worker's handlers and starts it. If the worker is already busy, the
        /// call only logs and nothing new starts.
        /// </summary>
        public void check_crash()
        {
            try
            {
                agentWorker.WorkerSupportsCancellation = true;
                agentWorker.DoWork += new DoWorkEventHandler(agentWorker_DoWork);
                agentWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(agentWorker_RunCompleted);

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
        /// Opens the send-logs link. When running as a system process it uses
        /// ProcessExtensions.OpenUrlFromSysProc, and otherwise it starts the URI as a process.
        /// Marking the event handled stops further navigation handling.
        /// </summary>
        public void Hyperlink_RequestNavigate(Object sender, RequestNavigateEventArgs e)
        {
            if (global_data.isSystemProcess)
            {
                ProcessExtensions.OpenUrlFromSysProc(e.Uri.AbsoluteUri);
            }
            else
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            e.Handled = true;
        }

        /// <summary>
        /// For each row whose status cell reads Inactive!, the plain text is replaced by a
        /// three-column grid: the status text at 50, a 17x17 warning icon at 20, and an orange
        /// message at 600. Cells are fetched through GetCell so that virtualized rows are realized
        /// first.
        /// </summary>
        private void dataGrid1_Loaded(object sender, RoutedEventArgs e)
        {

            if (dataGrid1.Items.Count > 0)
            {
                dataGrid1.Columns[1].Header = global_data.status;
                for (int i = 0; i < dataGrid1.Items.Count; i++)
                {
                    DataGridCell cell = GetCell(i, 1);
                    TextBlock tb = cell.Content as TextBlock;
                    DataGridCell cell0 = GetCell(i, 0);
                    TextBlock tb0 = cell0.Content as TextBlock;



                    if (tb != null && tb.Text == "Inactive!")
                    {
                        Grid grid = new Grid();
                        System.Windows.Controls.ColumnDefinition colDef1 = new System.Windows.Controls.ColumnDefinition();
                        colDef1.Width = new GridLength(50);
                        grid.ColumnDefinitions.Add(colDef1);

                        System.Windows.Controls.ColumnDefinition colDef2 = new System.Windows.Controls.ColumnDefinition();
                        colDef2.Width = new GridLength(20);
                        grid.ColumnDefinitions.Add(colDef2);

                        System.Windows.Controls.ColumnDefinition colDef3 = new System.Windows.Controls.ColumnDefinition();
                        colDef3.Width = new GridLength(600);
                        grid.ColumnDefinitions.Add(colDef3);

                        TextBlock tb1 = new TextBlock();
                        tb1.Text = tb.Text;

                        System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                        img.Source = new BitmapImage(global_data.warning_icon);
                        img.Height = 17;
                        img.Width = 17;
                        img.VerticalAlignment = VerticalAlignment.Top;


                        TextBlock tb2 = new TextBlock();

                        // The message is chosen from the component text in column 0. When that
                        // text matches none of get_warningMessage's cases, tb2 gets null and stays
                        // empty.
                        tb2.Text = get_warningMessage(tb0.Text);
                        tb2.Foreground = (Brush)converter.ConvertFromString("#f58a00");

                        Grid.SetColumn(tb1, 0); Grid.SetColumn(img, 1); Grid.SetColumn(tb2, 2);

                        grid.Children.Add(tb1); grid.Children.Add(img); grid.Children.Add(tb2);

                        cell.Content = grid;
                    }
                }
            }
        }
        /// <summary>
        /// Maps an English component name to its localized warning text. Both metering names share
        /// one message, and unknown names give null.
        /// </summary>
        public string get_warningMessage(string component)
        {
            string msg = null;
            switch (component)
            {
                case "Software Metering Collector": msg = global_data.cc_warning_msg_sw; break;
                case "Notification Server Client": msg = global_data.cc_warning_msg_ns; break;
                case "Software Metering Report": msg = global_data.cc_warning_msg_sw; break;
                case "USB Report": msg = global_data.cc_warning_msg_usb; break;
                case "Inventory Management": msg = global_data.cc_warning_msg_inv; break;
                case "Patch Management": msg = global_data.cc_warning_msg_patch; break;

                default: msg = null; break;
            }
            return msg;
        }

        /// <summary>
        /// Builds a details page for the "crash" key, takes its Content, and puts that content into
        /// the main window's frame. Content is set to null before Close because a WPF element can
        /// have only one logical parent, and it must be detached before frame1 can host it. The
        /// home control is made visible.
        /// </summary>
        public void Window_Reload()
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(MainWindow))
                {
                    String dataKey = "crash";
                    details d = new details(dataKey);
                    var content = d.Content;
                    d.Content = null;
                    d.Close();
                    (window as MainWindow).frame1.Content = content; (window as MainWindow).home.Opacity = 1;
                    (window as MainWindow).home.Visibility = Visibility.Visible; global_data.main_frame_content = "view_details";
                }
            }
        }
        /// <summary>
        /// Fills the message_box grid. It has rows of 15 and 40 and columns of 10, 20, 400, 40 and
        /// 20. The icon goes in column 1 of row 1, the text with the send-logs link in column 2 of
        /// row 1, and the close button in column 4 of row 0, from col stepping 1, 2, then 4. Types
        /// other than error and warning get neither a gradient nor an icon source. The grid is
        /// pushed down to a top margin of 162 so that it sits below the banner.
        /// </summary>
        public void addMessageBox(string messageType)
        {
            LinearGradientBrush myLinearGradientBrush = new LinearGradientBrush();
            // Start and end points on the vertical centre line make the gradient run top to
            // bottom, from the top colour at 0.0 to the bottom colour at 1.0.
            myLinearGradientBrush.StartPoint = new System.Windows.Point(0.5, 0);
            myLinearGradientBrush.EndPoint = new System.Windows.Point(0.5, 1);
            message_box.Height = 40;
            System.Windows.Controls.RowDefinition rowDef1 = new System.Windows.Controls.RowDefinition();
            rowDef1.Height = new GridLength(15);

            message_box.RowDefinitions.Add(rowDef1);

            System.Windows.Controls.RowDefinition rowDef2 = new System.Windows.Controls.RowDefinition();
            rowDef2.Height = new GridLength(40);
            message_box.RowDefinitions.Add(rowDef2);

            System.Windows.Controls.ColumnDefinition colDef = new System.Windows.Controls.ColumnDefinition();
            colDef.Width = new GridLength(10);
            message_box.ColumnDefinitions.Add(colDef);

            System.Windows.Controls.ColumnDefinition colDef1 = new System.Windows.Controls.ColumnDefinition();
            colDef1.Width = new GridLength(20);
            message_box.ColumnDefinitions.Add(colDef1);

            System.Windows.Controls.ColumnDefinition colDef2 = new System.Windows.Controls.ColumnDefinition();
            colDef2.Width = new GridLength(400);
            message_box.ColumnDefinitions.Add(colDef2);

            System.Windows.Controls.ColumnDefinition colDef3 = new System.Windows.Controls.ColumnDefinition();
            colDef3.Width = new GridLength(40);
            message_box.ColumnDefinitions.Add(colDef3);

            System.Windows.Controls.ColumnDefinition colDef4 = new System.Windows.Controls.ColumnDefinition();
            colDef4.Width = new GridLength(20);
            message_box.ColumnDefinitions.Add(colDef4);

            System.Windows.Controls.Image img = new System.Windows.Controls.Image();
            img.Height = 17;
            img.Width = 17;
            img.VerticalAlignment = VerticalAlignment.Top;
            if (messageType == "error")
            {
                Brush topColor = (Brush)converter.ConvertFromString(global_data.error_topColour);
                Color topCocolor = ((SolidColorBrush)topColor).Color;

                Brush bottomColor = (Brush)converter.ConvertFromString(global_data.error_bottomColour);
                Color bottomCocolor = ((SolidColorBrush)bottomColor).Color;

                myLinearGradientBrush.GradientStops.Add(new
                GradientStop(topCocolor, 0.0));

                myLinearGradientBrush.GradientStops.Add(new
                GradientStop(bottomCocolor, 1.0));
                message_box.Background = myLinearGradientBrush;
                img.Source = new BitmapImage(global_data.failed_icon);
            }
            else if (messageType == "warning")
            {

                Brush topColor = (Brush)converter.ConvertFromString(global_data.warning_topColour);
                Color topCocolor = ((SolidColorBrush)topColor).Color;

                Brush bottomColor = (Brush)converter.ConvertFromString(global_data.warning_bottomColour);
                Color bottomCocolor = ((SolidColorBrush)bottomColor).Color;

                myLinearGradientBrush.GradientStops.Add(new
                GradientStop(topCocolor, 0.0));

                myLinearGradientBrush.GradientStops.Add(new
                GradientStop(bottomCocolor, 1.0));

                message_box.Background = myLinearGradientBrush;
                img.Source = new BitmapImage(global_data.warning_icon);
            }



            TextBlock tb = new TextBlock();

            Run text_run = new Run(global_data.cc_sendlogs);
            Hyperlink sendLogsLink = new Hyperlink(text_run);

            // The link target depends on pmpordc. Any value not listed falls through to the last
            // link.
            if (global_data.pmpordc == 1 && global_data.pmpordc != 2)
            {
                sendLogsLink.NavigateUri = new Uri(global_data.sendLogs_link);
            }
            else if (global_data.pmpordc == 2 && global_data.pmpordc != 4)
            {
                sendLogsLink.NavigateUri = new Uri(global_data.sendPMPLogs_link);
            }
            else if (global_data.pmpordc == 5)
            {
                sendLogsLink.NavigateUri = new Uri(global_data.sendUESLogs_link);
            }
            else if (global_data.pmpordc == 10)
            {
                sendLogsLink.NavigateUri = new Uri(global_data.sendACPLogs_link);
            }
            else if (global_data.pmpordc == 15)
            {
                sendLogsLink.NavigateUri = new Uri(global_data.sendDLPLogs_link);
            }
            else if (global_data.pmpordc == 11)
            {
                sendLogsLink.NavigateUri = new Uri(global_data.sendDCPLogs_link);
            }
            else if(global_data.pmpordc == 10007 || global_data.pmpordc == 10008)
            {
                sendLogsLink.NavigateUri = new Uri(global_data.sendLogs_link);
            }
            else
            {
                sendLogsLink.NavigateUri = new Uri(global_data.sendVMPLogs_link);
            }
            sendLogsLink.RequestNavigate += new RequestNavigateEventHandler(Hyperlink_RequestNavigate);
            tb.ToolTip = global_data.readkb_tooltip;
            tb.FontFamily = new FontFamily("Arial"); tb.Height = 35;
            tb.Inlines.Add("  " + global_data.cc_contactdc + "    ");
            tb.Inlines.Add(sendLogsLink);

            tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            tb.VerticalAlignment = VerticalAlignment.Center;



            var button = new Button();
            button.Name = "Close";
            button.ToolTip = global_data.closemb_tooltip;
            System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();
            img1.Source = new BitmapImage(global_data.close_icon);

            img1.Height = 6;
            img1.Width = 6;
            button.Content = img1;
            button.Click += new RoutedEventHandler(close_Click);
            button.Height = 6;
            button.Width = 6;

            button.Cursor = System.Windows.Input.Cursors.Hand;
            button.VerticalAlignment = VerticalAlignment.Top;
            // Uses the shared application style. FindResource throws if resbutton_style is
            // missing.
            Style resource = Application.Current.FindResource("resbutton_style") as Style;
            button.Style = resource;
            int col = 1;

            Grid.SetColumn(img, col); Grid.SetRow(img, 1);
            message_box.Children.Add(img);

            col++;
            Grid.SetColumn(tb, col); Grid.SetRow(tb, 1);
            message_box.Children.Add(tb);

            col += 2;
            Grid.SetColumn(button, col); Grid.SetRow(button, 0);
            message_box.Children.Add(button);
            message_box.Visibility = Visibility.Visible;
            message_box.Width = 490;
            dataGrid1.Margin = new Thickness(12, 162, 12, 0);
        }

        /// <summary>
        /// Hides the banner and moves the grid back up to a top margin of 90, undoing the 162 that
        /// addMessageBox set.
        /// </summary>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            message_box.Visibility = Visibility.Hidden;
            dataGrid1.Margin = new Thickness(12, 90, 12, 0);
        }
        /// <summary>
        /// Adds a grid row that shows the localized label for a known English component name.
        /// Unknown names are shown as given.
        /// </summary>
        private void set_crashcount_table(string key, string crash_value)
        {
            if (key != null)
            {
                switch (key)
                {
                    case "Software Metering Report":
                        {
                            dataGrid1.Items.Add(new crash_count.crash_info { item = global_data.cc_swrep, value = crash_value }); break;
                        }
                    case "Notification Server Client":
                        {
                            dataGrid1.Items.Add(new crash_count.crash_info { item = global_data.cc_nsclient, value = crash_value }); break;
                        }

                    case "Inventory Management":
                        {
                            dataGrid1.Items.Add(new crash_count.crash_info { item = global_data.cc_invmgmt, value = crash_value }); break;
                        }
                    case "USB Report":
                        {
                            dataGrid1.Items.Add(new crash_count.crash_info { item = global_data.cc_usbrep, value = crash_value }); break;
                        }
                    case "Patch Management":
                        {
                            dataGrid1.Items.Add(new crash_count.crash_info { item = global_data.cc_patchmgmt, value = crash_value }); break;
                        }
                    default:
                        {
                            dataGrid1.Items.Add(new crash_count.crash_info { item = key, value = crash_value }); break;
                        }
                }
            }


        }
    }
}
