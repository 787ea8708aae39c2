/*
 * Shows the Windows Firewall state in a WPF window and lets the user rescan it. Window_Loaded
 * reads the status and the firewall_info table from global_data, then builds a read-only
 * two-column grid sorted by its first column. A rescan resets that state and calls check_firewall,
 * which starts agentWorker. agentWorker starts agentbw to query the firewall COM manager, then
 * polls the shared Result field once a second until agentbw's completion handler sets it. When
 * agentWorker finishes it sets the tree icon and calls Window_Loaded again to redraw, so
 * Button_Click must create both workers before check_firewall runs.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for firewall.xaml
    /// </summary>
    public partial class firewall : Window
    {
        /// <summary>
        /// agentWorker is the outer monitor and agentbw the inner worker that does the query;
        /// Button_Click creates new instances of both on every rescan.
        /// </summary>
        BackgroundWorker agentWorker, agentbw;
        /// <summary>
        /// Handoff between threads: agentbw_RunCompleted sets this to "Success" or "Failure", and
        /// the polling loop in agentWorker_DoWork reads it and resets it to null; null means the
        /// inner worker has not reported yet.
        /// </summary>
        String Result;

        public firewall()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs at first display and again after each successful rescan; it adds both columns on
        /// every call, so the grid's columns must be cleared beforehand, as Button_Click does.
        /// </summary>
        public void Window_Loaded()
        {
            // Sets the window language from the OS locale so bound values are formatted for that
            // culture.
            global_data.applicationLang = XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
            this.Language = global_data.applicationLang;

            // Loads the localized strings before any of them are assigned to controls below.
            global_data.LoadRquiredTexts();
            textBlock1.Text = global_data.fw_textBlock1;
            textBlock3.Text = global_data.fw_textBlock3;
            rescan.Content = global_data.btn_rescan;
            rescan.ToolTip = global_data.btn_rescan_tooltip;
            dataGrid1.IsReadOnly = true;

            DataGridTextColumn parameters = new DataGridTextColumn();
            parameters.Header = global_data.parameters;
            // The binding paths "item" and "value" must match the property names of the
            // firewall_info struct, or the cells stay empty.
            parameters.Binding = new Binding("item");
            dataGrid1.Columns.Add(parameters);

            DataGridTextColumn value = new DataGridTextColumn();
            value.Header = global_data.value;
            // Star width lets the value column take all the width the parameter column leaves.
            value.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            value.Binding = new Binding("value");
            dataGrid1.Columns.Add(value);

            // A null status means no scan has finished, so only the incomplete message is shown
            // and the rescan button and spinner are left as they are.
            if (global_data.firewall_status != null)
            {
                if (global_data.firewall_status == "yes")
                {
                    string fspt = null;
                    // Fills the grid and returns the policy type value, or an empty string when
                    // there is no such row.
                    fspt = set_firewall_table();

                    textBlock2.Text = global_data.fw_textBlock2_enabled + System.Environment.NewLine +
                        global_data.fw_textBlock2_plcytype + fspt;

                    textBlock2.FontWeight = FontWeights.Bold;
                    dataGrid1.Visibility = Visibility.Visible;
                    try
                    {
                        // Sorts ascending by the first column and marks only that column's
                        // SortDirection, so the header arrow matches the actual order.
                        System.ComponentModel.ListSortDirection direction = System.ComponentModel.ListSortDirection.Ascending;
                        DataGridColumn col = dataGrid1.Columns[0];
                        dataGrid1.Items.SortDescriptions.Clear();
                        dataGrid1.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription(col.SortMemberPath, direction));
                        foreach (DataGridColumn c in dataGrid1.Columns)
                        {
                            c.SortDirection = null;
                        }
                        col.SortDirection = direction;
                        dataGrid1.Items.Refresh();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                }
                else if (global_data.firewall_status == "no")
                {
                    textBlock2.Text = global_data.fw_textBlock2_disabled;
                    textBlock2.FontWeight = FontWeights.Bold;

                }
                else if (global_data.firewall_status == "service_stopped")
                {
                    textBlock2.Text = global_data.fw_textBlock2_srvstopped;
                    textBlock2.FontWeight = FontWeights.Bold;
                }
                // Reached for any non-null status, including one not matched above; in that case
                // textBlock2 keeps its previous text.
                rescan.Visibility = Visibility.Visible;
                viewbox1.Visibility = Visibility.Hidden;
            }
            else
            {
                textBlock2.Text = global_data.scanincomplete;
            }
        }

        /// <summary>
        /// Sets IsUpdateSummary so the next set_firewall_table call refreshes the summary; fresh
        /// workers carry no handlers until check_firewall attaches them.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            global_data.IsUpdateSummary = true;
            rescan.Visibility = Visibility.Hidden;

            agentWorker = new BackgroundWorker();
            agentbw = new BackgroundWorker();

            Result = null;

            // Clears items and columns so Window_Loaded can rebuild the grid without adding the
            // columns a second time.
            dataGrid1.Items.Clear();
            dataGrid1.Columns.Clear();
            dataGrid1.Visibility = Visibility.Hidden;

            textBlock2.Text = global_data.fw_textBlock2_retstat;
            Logger.USERMSG("Rescanning to retrieve Firewall Status...");
            textBlock2.Visibility = Visibility.Visible;
            viewbox1.Visibility = Visibility.Visible;
            // Status stays null until agentbw_DoWork writes it, so a failed scan leads to the
            // incomplete message.
            global_data.firewall_status = null;
            global_data.firewall_info.Clear();
            check_firewall();
        }

        /// <summary>
        /// Runs on a worker thread and acts as a watchdog for agentbw, turning its outcome into
        /// this worker's e.Result.
        /// </summary>
        private void agentWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            // The loop sleeps before it checks Result, so completion is seen at least one second
            // late; if agentbw is cancelled, Result stays null and the loop runs until agentWorker
            // itself is cancelled. Example: agentbw reports "Success", the next check copies it to
            // e.Result, resets Result to null and breaks.
            try
            {
                // WorkerSupportsCancellation has to set true to make cancellation works
                agentbw.WorkerSupportsCancellation = true;
                // Event Handler 
                agentbw.DoWork += new DoWorkEventHandler(this.agentbw_DoWork);
                agentbw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(agentbw_RunCompleted);
                // launch another thread 
                agentbw.RunWorkerAsync();

                // While thread not completed yet, monitoring and chech to stop or abort the backgrond thread
                do
                {
                    // if caller cancel our current background worker,
                    // it will cancel another background worker
                    if (agentWorker.CancellationPending)
                    {
                        // Cancelling the outer worker ends the loop; agentWorker_RunCompleted then
                        // cancels agentbw.
                        e.Cancel = true;
                        break;
                    }

                    // otherwise, our thread try to sleep 1 sec and rerun while loop
                    Thread.Sleep(1000);

                    // when background work thread completed, it goes out of while loop
                    // and it goes to agentWorker_RunCompleted() method
                    if (Result == "Success") { e.Result = "Success"; Result = null; break; }
                    else if (Result == "Failure") { e.Result = "Failure"; Result = null; break; }
                } while (Result == null);
            }
            catch (Exception) { e.Result = "Failure"; }
        }

        /// <summary>
        /// e.Cancelled is checked first because reading e.Result after a cancelled run throws.
        /// </summary>
        private void agentWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled) { agentbw.CancelAsync(); }
            else { if (e.Result.ToString() == "Success") {
                    // Icon -1 marks the firewall as disabled; any other status gets 1.
                    if (global_data.firewall_status == "no") { global_data.treeview_icons["firewall"] = -1; }
                    else { global_data.treeview_icons["firewall"] = 1; }
                    // Redraws the window from the newly written global_data status.
                    Window_Loaded(); }
                else { textBlock2.Text = global_data.scanincomplete; rescan.Visibility = Visibility.Visible; viewbox1.Visibility = Visibility.Hidden; }
            }
        }

        /// <summary>
        /// Runs on agentbw's thread and writes firewall_status directly into global_data.
        /// </summary>
        private void agentbw_DoWork(object Sender, DoWorkEventArgs e)
        {
            Logger.DEBUGMSG("@@@@ Inside firewall:agentbw_DoWork @@@@ ");

            try
            {
                if (!agentbw.CancellationPending)
                {
                    // With false, an unregistered ProgID returns null instead of throwing;
                    // CreateInstance(null) then throws, which the catch below reports as
                    // "Failure".
                    Type ty = Type.GetTypeFromProgID("HNetCfg.FwMgr", false /*throw on error*/);
                    NetFwTypeLib.INetFwMgr m = (NetFwTypeLib.INetFwMgr)(Activator.CreateInstance(ty));
                    // Reads only the current profile's enabled flag.
                    Boolean FirewallEnabled = m.LocalPolicy.CurrentProfile.FirewallEnabled;

                    if (FirewallEnabled)
                    {
                        global_data.firewall_status = "yes";
                        // Detailed firewall information is gathered only when the firewall is
                        // enabled.
                        WindowsFirewall wf = new WindowsFirewall();
                        wf.DisplayFirewallInformation();
                    }
                    else
                        global_data.firewall_status = "no";

                    // Only "Success" or "Failure" is ever set, and agentbw_RunCompleted compares
                    // against exactly those strings.
                    e.Result = "Success";
                }
                else { e.Cancel = true; }
            }
            catch (Exception ex) { e.Result = "Failure"; Logger.USERMSG("firewall:agentbw_DoWork -> exception occured : {0} ", ex.Message); }
        }

        /// <summary>
        /// Translates agentbw's outcome into Result for the polling loop; on cancellation Result is
        /// left null.
        /// </summary>
        private void agentbw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled) { }
            else
            {
                if (e.Result.ToString() == "Success") { Result = "Success"; }
                else if (e.Result.ToString() == "Failure") { Result = "Failure"; }
            }
        }

        /// <summary>
        /// Attaches the handlers to the current agentWorker; if agentWorker is null, the resulting
        /// exception is caught by the empty catch and no scan starts.
        /// </summary>
        public void check_firewall()
        {
            try
            {
                agentWorker.WorkerSupportsCancellation = true;
                agentWorker.DoWork += new DoWorkEventHandler(this.agentWorker_DoWork);
                agentWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(agentWorker_RunCompleted);

                // The IsBusy guard prevents RunWorkerAsync from throwing when a run is already in
                // progress.
                if (!agentWorker.IsBusy) { agentWorker.RunWorkerAsync(); }
                else { Logger.USERMSG("Exception"); }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Row type for dataGrid1; its property names are the binding paths set in Window_Loaded.
        /// </summary>
        public struct firewall_info
        {
            public string item { get; set; }
            public string value { get; set; }
        }

        private string set_firewall_table()
        {
            // Removes duplicate rows by item so each setting appears once and fspt is assigned at
            // most once.
            global_data.firewall_info = global_data.RemoveDuplicateRows(global_data.firewall_info, "item");
            string fspt = string.Empty;
            foreach (DataRow dataRow in global_data.firewall_info.Rows)
            {
                // Keys match exactly, including trailing spaces: "Allow Inbound Echo Request "
                // with its space maps to a localized label, while the same text without the space
                // falls to default.
                switch (dataRow["item"].ToString())
                {
                    case "Allow Inbound Echo Request ":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_echoreq,
                            value = dataRow["value"].ToString()
                        });
                        break;
                    case "Allow Inbound Mask Request ":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_maskreq,
                            value = dataRow["value"].ToString()
                        });
                        break;
                    case "Allow Inbound Router Request ":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_routerreq,
                            value = dataRow["value"].ToString()
                        });
                        break;
                    case "Allow Outbound Destination Unreachable ":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_destunreach,
                            value = dataRow["value"].ToString()
                        });
                        break;
                    case "Allow Outbound Packet Too Big ":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_packbig,
                            value = dataRow["value"].ToString()
                        });
                        break;
                    case "Allow Outbound Source Quench ":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_srcqnch,
                            value = dataRow["value"].ToString()
                        });
                        break;
                    case "Allow Outbound Time Exceeded":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_timeexceed,
                            value = dataRow["value"].ToString()
                        });
                        break;
                    case "Allow Outbout Parameter Problem ":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_paramprob,
                            value = dataRow["value"].ToString()
                        });
                        break;
                    case "Allow Redirect":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_redirect,
                            value = dataRow["value"].ToString()
                        });
                        break;
                    case "Exceptions Not Allowed":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_exceptnotallowed,
                            value = dataRow["value"].ToString()
                        });
                        break;
                    case "Firewall Policy Type":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_fwplcytype,
                            value = dataRow["value"].ToString()
                        });
                        // Keeps the policy type so Window_Loaded can append it to the status text.
                        fspt = dataRow["value"].ToString();
                        break;
                    case "Notifications Disabled":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_notificationdisabled,
                            value = dataRow["value"].ToString()
                        });
                        break;
                    case "Number of Authorized Applications":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_numauthapp,
                            value = dataRow["value"].ToString()
                        });
                        break;
                    case "Number of Services":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_numsrv,
                            value = dataRow["value"].ToString()
                        });
                        break;
                    case "Remote Administration Enabled":
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = global_data.fw_datagrid_rmtadminen,
                            value = dataRow["value"].ToString()
                        });
                        break;
                    // Unrecognized items are shown with their raw name.
                    default:
                        dataGrid1.Items.Add(new firewall.firewall_info()
                        {
                            item = dataRow["item"].ToString(),
                            value = dataRow["value"].ToString()
                        });
                        break;
                }
            }

            // Updates the summary once per rescan and not for data loaded from JSON; clearing the
            // flag stops later redraws from repeating it.
            if ((!global_data.IsLoadFromJson) && (global_data.IsUpdateSummary))
            {
                global_data.updateSummary();
                global_data.IsUpdateSummary = false;
            }
            return fspt;
        }
    }
}
