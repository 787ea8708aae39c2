/*
 * Reads the agent's proxy settings from the registry and shows them as a two-column grid of
 * parameter names and values, with a rescan button. The constructor picks the heading text from
 * `global_data.pmpordc`, and `Window_loaded` builds the grid and chooses between the table, a
 * "scan incomplete" message and a "not enabled" message. A rescan runs in three steps.
 * `Button_Click` resets the window and calls `check_proxy`, which starts `agentWorker`.
 * `agentWorker` starts `agentbw` to enumerate the registry values into `global_data.proxy_info`,
 * then polls the shared `Result` field once a second until `agentbw`'s completion handler sets it,
 * after which the window is rebuilt.
 */
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using System.Threading;

namespace agent_troubleshooting_tool
{
	/// <summary>
	/// Interaction logic for proxy.xaml
	/// </summary>
	public partial class proxy : Window
	{
		/// <summary>
		/// Outer worker. It starts `agentbw` and waits on `Result`; it is recreated by each rescan.
		/// </summary>
		BackgroundWorker agentWorker;
        /// <summary>
        /// Inner worker that does the registry read. It is also recreated by each rescan, and it
        /// reports back only through `Result`.
        /// </summary>
        BackgroundWorker agentbw;
        /// <summary>
        /// Handoff between the two workers. `agentbw_RunCompleted` writes "Success" or "Failure",
        /// and the polling loop in `agentWorker_DoWork` reads it and resets it to null.
        /// </summary>
        string Result = null;

        public proxy()
        {
            InitializeComponent();
            // The checks are separate `if`s, but the values are distinct, so at most one
            // assignment runs. A `pmpordc` value not listed here leaves `textBlock3` with its XAML
            // text. Pairs such as 10001/10002 share one text.
            if (global_data.pmpordc == 2)
            {
                textBlock3.Text = global_data.proxy_textBlock3_pmp;
            }
            if (global_data.pmpordc == 3)
            {
                textBlock3.Text = global_data.proxy_textBlock3_rap;
            }
            if (global_data.pmpordc == 4)
            {
                textBlock3.Text = global_data.proxy_textBlock3_vmp;
            }
            if (global_data.pmpordc == 1)
            {
                textBlock3.Text = global_data.proxy_textBlock3_dc;
            }
            if (global_data.pmpordc == 10)
            {
                textBlock3.Text = global_data.proxy_textBlock3_acp;
            }
            if (global_data.pmpordc == 15)
            {
                textBlock3.Text = global_data.proxy_textBlock3_dlp;
            }
            if (global_data.pmpordc == 5)
            {
                textBlock3.Text = global_data.proxy_textBlock3_ues;
            }
            if (global_data.pmpordc == 11)
            {
                textBlock3.Text = global_data.proxy_textBlock3_dcp;
            }
            if (global_data.pmpordc == 10001 || global_data.pmpordc == 10002)
            {
                textBlock3.Text = global_data.proxy_textBlock3_rpp;
            }
            if (global_data.pmpordc == 10003 || global_data.pmpordc == 10004)
            {
                textBlock3.Text = global_data.proxy_textBlock3_mpp;
            }
            if (global_data.pmpordc == 10005 || global_data.pmpordc == 10006)
            {
                textBlock3.Text = global_data.proxy_textBlock3_epp;
            }
            if (global_data.pmpordc == 10007 || global_data.pmpordc == 10008)
            {
                textBlock3.Text = global_data.proxy_textBlock3_ea;
            }
        }
		public string splitString(string s)
		{
			// Marks the points between words so a space can be inserted. The first alternative
			// splits an acronym from a following word ("HTTPServer" → "HTTP Server"). The second
			// splits before a capital that follows a non-capital ("ProxyPort" → "Proxy Port"). The
			// third splits a letter from a following non-letter ("Port8080" → "Port 8080").
			Regex r = new Regex(@"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);

			return r.Replace(s, " ");
		}
		public void Window_loaded()
		{
			// The language and texts are reloaded on every call, and that includes the call made
			// after each rescan completes.
			global_data.applicationLang = System.Windows.Markup.XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
			this.Language = global_data.applicationLang;
			global_data.LoadRquiredTexts();

			textBlock1.Text = global_data.proxy_textBlock1;
			rescan.Content = global_data.btn_rescan;
			rescan.ToolTip = global_data.btn_rescan_tooltip;

			dataGrid1.IsReadOnly = true;

            // The columns are added on every call. `Button_Click` clears them before a rescan, so
            // the second call after a rescan does not duplicate them.
            DataGridTextColumn column1 = new DataGridTextColumn();
            column1.Header = global_data.parameters;
            column1.Binding = new Binding("item");
            dataGrid1.Columns.Add(column1);

            DataGridTextColumn column2 = new DataGridTextColumn();
            column2.Header = global_data.value;
            column2.Binding = new Binding("value");
            // Star width lets the value column take all the space the parameter column leaves.
            column2.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            dataGrid1.Columns.Add(column2);

            // Collapses rows that share an `item` name, so each registry value appears once in the
            // grid.
            global_data.proxy_info = global_data.RemoveDuplicateRows(global_data.proxy_info, "item");
            // Default button state is set before the branches below, so the spinner is hidden and
            // rescan is available whichever branch runs.
            viewbox1.Visibility = System.Windows.Visibility.Hidden;
            rescan.Visibility = System.Windows.Visibility.Visible;
            // Only these three combinations change the text and grid. Rows present with proxy_isenabled
            // other than "yes" leave textBlock2 and the grid as they were.
            if (global_data.proxy_info.Rows.Count > 0 && global_data.proxy_isenabled == "yes")
            {
                dataGrid1.Visibility = System.Windows.Visibility.Visible;
                textBlock2.Visibility = System.Windows.Visibility.Hidden;
                viewbox1.Visibility = System.Windows.Visibility.Hidden;
                rescan.Visibility = System.Windows.Visibility.Visible;
                set_proxy_info_table();
            }
            else if(global_data.proxy_info.Rows.Count == 0 && global_data.proxy_isenabled == "yes")
            {
                textBlock2.Visibility = System.Windows.Visibility.Visible;
                textBlock2.Text = global_data.scanincomplete;
            }
            else if (global_data.proxy_info.Rows.Count == 0 && global_data.proxy_isenabled == "no")
            {
                textBlock2.Visibility = System.Windows.Visibility.Visible;
                textBlock2.Text = global_data.proxy_textBlock2_notenable;
                textBlock2.FontWeight = FontWeights.Bold;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            // Hidden for the duration of the rescan. It is shown again when the rescan
            // completes.
            rescan.Visibility = System.Windows.Visibility.Hidden;
            // New workers are created for each rescan, because `check_proxy` and
            // `agentWorker_DoWork` attach handlers with `+=`. Reusing a worker would stack a
            // second set of handlers.
            agentWorker = new System.ComponentModel.BackgroundWorker();
            agentbw = new System.ComponentModel.BackgroundWorker();
            // Clears any leftover value so the polling loop cannot finish on a result from an
            // earlier scan.
            Result = null;
            // Both items and columns are cleared, because `Window_loaded` adds the columns again
            // when the rescan completes.
            dataGrid1.Items.Clear();
            dataGrid1.Columns.Clear();
            dataGrid1.Visibility = System.Windows.Visibility.Hidden;
            textBlock2.Text = global_data.proxy_textBlock2;
            Logger.USERMSG("Rescanning to retrieve Proxy Status...");
            textBlock2.Visibility = System.Windows.Visibility.Visible;
            viewbox1.Visibility = System.Windows.Visibility.Visible;
            // Empties the shared table so the re-read values replace the old ones instead of
            // joining them.
            global_data.proxy_info.Clear();
            check_proxy();
        }
        private void agentWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            try
            {
                agentbw.WorkerSupportsCancellation = true;
                agentbw.DoWork += new DoWorkEventHandler(agentbw_DoWork);
                agentbw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(agentbw_RunCompleted);
                agentbw.RunWorkerAsync();

                // Polls once per second, so completion is noticed up to a second late. The loop
                // leaves only on cancellation of `agentWorker` or when `Result` becomes exactly
                // "Success" or "Failure".
                while (true)
                {
                    if (agentWorker.CancellationPending)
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
                            // Resetting after reading leaves `Result` ready for the next scan.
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
            catch (Exception ex)
            {
                // An exception while starting `agentbw` is reported as "Failure", which the
                // completion handler treats like a finished scan.
                e.Result = "Failure";
                Logger.USERMSG(ex.Message);
            }
        }
        private void agentWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelling the outer worker forwards the cancel to the inner one.
            if (e.Cancelled)
            {
                agentbw.CancelAsync();
            }
            else
            {
                // Success and failure follow the same path: log, write the result, set the tree
                // icon, and rebuild the window from whatever is in `proxy_info`.
                if (e.Result.ToString() == "Success" || e.Result.ToString() == "Failure")
                {
                    Logger.USERMSG("Proxy Rescan Complete...");
                    global_data.writeResult(global_data.logger);
                    // The icon is 1 when `proxy_isenabled` is "yes" and -1 for any other value.
                    // This flag is not set anywhere in this window.
                    if (global_data.proxy_isenabled == "yes")
                    {
                        global_data.treeview_icons["proxy"] = 1;
                    }
                    else
                    {
                        global_data.treeview_icons["proxy"] = -1;
                    }
                    Window_loaded();
                }
            }
        }
        private void agentbw_DoWork(object Sender, DoWorkEventArgs e)
        {
            Logger.DEBUGMSG("@@@@ Inside proxy:agentbw_DoWork @@@@ ");
            try
            {
                // Cancellation is checked once, before the read. It cannot interrupt the read once
                // it has started.
                if (!agentbw.CancellationPending)
                {
                    Registry_Oper reg2 = new Registry_Oper();
                    string regKey = "ZenvaTix\\DesktopCentral\\DCAgent";
                    // Each name/value pair under the key's "Proxy" entry becomes one (item, value)
                    // row. An empty result adds no rows, and `Window_loaded` then shows "scan
                    // incomplete" when proxy is enabled.
                    Hashtable DCProxy = reg2.Enumerate_Key(regKey, "Proxy");
                    string con;
                    string valuee;
                    foreach (DictionaryEntry entry in DCProxy)
                    {
                        con = entry.Key.ToString();
                        valuee = entry.Value.ToString();
                        // `SyncAdd` is used because this runs on a worker thread while the table
                        // is shared with the UI code.
                        global_data.proxy_info.SyncAdd(new object[] { con, valuee });
                    }
                    e.Result = "Success";
                    // The table is cleared only after every entry has been copied into
                    // `proxy_info`.
                    DCProxy.Clear();
                }
                else
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                e.Result = "Failure";
                // The failure is logged and passed on through `e.Result`, so the polling loop
                // still ends.
                Logger.USERMSG("proxy:agentbw_DoWork -> exception occured : {0} ", ex.Message);
            }

        }
        private void agentbw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            // Maps the inner worker's outcome onto the shared field. A cancelled run leaves
            // `Result` null, so the polling loop keeps waiting.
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
        public void check_proxy()
        {
            try
            {
                agentWorker.WorkerSupportsCancellation = true;
                agentWorker.DoWork += new DoWorkEventHandler(agentWorker_DoWork);
                agentWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(agentWorker_RunCompleted);
                // A worker that is already running is not restarted; the attempt is only logged.
                if (!agentWorker.IsBusy)
                    agentWorker.RunWorkerAsync();
                else
                    Logger.USERMSG("Exception");
            }
            catch (Exception ex)
            {
                Logger.USERMSG(ex.Message);
            }
        }
        private void set_proxy_info_table()
		{
            // Rows are added in table order. The five known registry names get localized labels,
            // and any other name is spaced out by `splitString`.
            foreach (DataRow row in global_data.proxy_info.Rows)
            {
                string index = row["item"].ToString();
                switch (index)
                {
                    case "ProxyByPass":
                        dataGrid1.Items.Add(new proxy_info() { item = global_data.proxy_datagrid_bypass, value = row["value"].ToString() });
                        break;
                    case "ProxyUserName":
                        dataGrid1.Items.Add(new proxy_info() { item = global_data.proxy_datagrid_username, value = row["value"].ToString() });
                        break;
                    case "ProxyEnabled":
                        dataGrid1.Items.Add(new proxy_info() { item = global_data.proxy_datagrid_enable, value = row["value"].ToString() });
                        break;
                    case "ProxyPassword":
                        dataGrid1.Items.Add(new proxy_info() { item = global_data.proxy_datagrid_password, value = row["value"].ToString() });
                        break;
                    case "ProxyServerName":
                        dataGrid1.Items.Add(new proxy_info() { item = global_data.proxy_datagrid_server, value = row["value"].ToString() });
                        break;
                    default:
                        // For example, an unlisted name "ProxyPort" is shown as "Proxy Port",
                        // while its value is shown unchanged.
                        index = splitString(row["item"].ToString());
                        dataGrid1.Items.Add(new proxy_info() { item = index, value = row["value"].ToString() });
                        break;
                }
            }
        }
		/// <summary>
		/// The property names `item` and `value` are the binding paths used by the grid columns in
		/// `Window_loaded`. Renaming either one leaves its column empty.
		/// </summary>
		public struct proxy_info
		{
			public string item { get; set; }
			public string value { get; set; }
		}
	}
}
