/*
 * Shows the agent's proxy settings in a two-column grid and can read them again from the registry
 * on demand. The rescan button clears the grid and shared table, then starts an outer
 * BackgroundWorker. That worker starts an inner worker and checks once a second for the result the
 * inner worker leaves in the shared Result field. The inner worker copies each value under the
 * agent's Proxy registry key into global_data.proxy_info. When the outer worker finishes, it
 * updates the tree icon and calls Window_loaded to rebuild the grid from that table.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Management;
using System.Xml.Serialization;
using System.IO.Compression;
using System.DirectoryServices;
using System.Data.SqlClient;
using System.Security.AccessControl;
using System.Data.OleDb;
using System.Web.Script.Serialization;
using System.Web;
using System.ServiceProcess;
using System.Security.Principal;
using System.Security;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for proxy.xaml
    /// </summary>
    public partial class proxy : Window
    {
        /// <summary>
        /// One grid row; item and value are properties rather than fields because WPF bindings
        /// resolve properties only, and the grid columns bind to these two names.
        /// </summary>
        public struct proxy_info
        {
            public string item { get; set; }
            public string value { get; set; }
        }


        /// <summary>
        /// agentWorker is the outer, polling worker and agentbw the inner one that reads the
        /// registry; Button_Click replaces both on each rescan.
        /// </summary>
        private BackgroundWorker agentWorker, agentbw;
        /// <summary>
        /// Handoff between the workers: agentbw_RunCompleted sets it to "Success" or "Failure", and
        /// agentWorker_DoWork reads it and resets it to null.
        /// </summary>
        private string Result;

        /// <summary>
        /// Chooses the product-specific text for textBlock3 by comparing global_data.pmpordc with
        /// each product value; if nothing matches, the text set in XAML stays.
        /// </summary>
        public proxy()
        {
            InitializeComponent();

            
            if (global_data.pmpordc == (int)global_data.product.pmp)
            {
                textBlock3.Text = global_data.proxy_textBlock3_pmp;
            }

            if (global_data.pmpordc == (int)global_data.product.rap)
            {
                textBlock3.Text = global_data.proxy_textBlock3_rap;
            }

            if (global_data.pmpordc == (int)global_data.product.vmp)
            {
                textBlock3.Text = global_data.proxy_textBlock3_vmp;
            }

            if (global_data.pmpordc == (int)global_data.product.dc)
            {
                textBlock3.Text = global_data.proxy_textBlock3_dc;
            }

            if (global_data.pmpordc == (int)global_data.product.acp)
            {
                textBlock3.Text = global_data.proxy_textBlock3_acp;
            }

            if (global_data.pmpordc == (int)global_data.product.dlp)
            {
                textBlock3.Text = global_data.proxy_textBlock3_dlp;
            }

            if (global_data.pmpordc == (int)global_data.product.ues)
            {
                textBlock3.Text = global_data.proxy_textBlock3_ues;
            }

            if (global_data.pmpordc == (int)global_data.product.dcp)
            {
                textBlock3.Text = global_data.proxy_textBlock3_dcp;
            }

            // Windows and Linux variants of one product share the same text, hence the paired
            // comparisons here and below.
            if (global_data.pmpordc == (int)global_data.product.rpp_linux || global_data.pmpordc == (int)global_data.product.rpp_win)
            {
                textBlock3.Text = global_data.proxy_textBlock3_rpp;
            }

            if (global_data.pmpordc == (int)global_data.product.mpp_win || global_data.pmpordc == (int)global_data.product.mpp_linux)
            {
                textBlock3.Text = global_data.proxy_textBlock3_mpp;
            }

            if (global_data.pmpordc == (int)global_data.product.epp_win || global_data.pmpordc == (int)global_data.product.epp_linux)
            {
                textBlock3.Text = global_data.proxy_textBlock3_epp;
            }

            if (global_data.pmpordc == (int)global_data.product.ea_win || global_data.pmpordc == (int)global_data.product.ea_linux)
            {
                textBlock3.Text = global_data.proxy_textBlock3_ea;
            }
        }


        /// <summary>
        /// Puts a space at three kinds of boundary: before the last capital of a capital run that
        /// starts a word, before a capital after a non-capital, and between a letter and a
        /// non-letter. "ProxyServerName" becomes "Proxy Server Name", "HTTPPort" becomes "HTTP
        /// Port" and "Port8080" becomes "Port 8080".
        /// </summary>
        public string splitString(string s)
        {
           return  Regex.Replace(s,
    @"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])",
    " ", RegexOptions.IgnorePatternWhitespace);
        }

        /// <summary>
        /// Sets the language and texts, adds the grid columns and fills the grid from
        /// global_data.proxy_info. It also runs after each rescan, so everything it adds must first
        /// be cleared, which Button_Click does.
        /// </summary>
        public void Window_loaded()
        {

       
            //Setting application language
            global_data.applicationLang = XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
            this.Language = global_data.applicationLang;


            global_data.LoadRquiredTexts();

            //setting text on window 
            textBlock1.Text = global_data.proxy_textBlock1;
            rescan.Content = global_data.btn_rescan;   ////////////Setting Text
            rescan.ToolTip = global_data.btn_rescan_tooltip;


            dataGrid1.IsReadOnly = true;
            //Setting  the header

            DataGridTextColumn c1 = new DataGridTextColumn();
            c1.Header = global_data.parameters;
            // The binding path must match the proxy_info property name, or the column shows
            // nothing.
            c1.Binding = new Binding("item");
            dataGrid1.Columns.Add(c1);

            DataGridTextColumn c2 = new DataGridTextColumn();
            c2.Header = global_data.value;
            c2.Binding = new Binding("value");
            c2.Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dataGrid1.Columns.Add(c2);

            // Keeps one row per item name, so a name read twice appears only once in the grid.
            global_data.proxy_info = global_data.RemoveDuplicateRows(global_data.proxy_info, "item");

            // Three cases, chosen by the row count and the proxy_isenabled flag: data to show, a
            // scan that found nothing, or proxy disabled. The grid and rescan button are made
            // visible only in the first case.
            if (global_data.proxy_info.Rows.Count > 0 && global_data.proxy_isenabled == "yes")
            {
                //Showing all the information
                dataGrid1.Visibility = Visibility.Visible;
                textBlock2.Visibility = Visibility.Hidden;
                viewbox1.Visibility = Visibility.Hidden;
                rescan.Visibility = Visibility.Visible;
                set_proxy_info_table();
            }


            // With proxy enabled but no rows, a scan-incomplete message is shown instead of the
            // grid.
            if (global_data.proxy_info.Rows.Count == 0 && global_data.proxy_isenabled == "yes")
            {
                textBlock2.Visibility = Visibility.Visible;
                textBlock2.Text = global_data.scanincomplete;
            }

            if (global_data.proxy_isenabled == "no")
            {
                textBlock2.Visibility = Visibility.Visible;
                textBlock2.Text = global_data.proxy_textBlock2_notenable;
                textBlock2.FontWeight = FontWeights.Bold;
                
            }

        }


        /// <summary>
        /// Rescan Button Click
        /// </summary>

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Hiding the button stops a second click until Window_loaded shows it again after a
            // successful scan.
            rescan.Visibility = Visibility.Hidden;

            // New worker objects are needed on each rescan because check_proxy and
            // agentWorker_DoWork add event handlers each time; reusing the old ones would stack
            // those handlers.
            agentWorker = new BackgroundWorker();
            agentbw = new BackgroundWorker();

            // Clears any leftover outcome so the poll loop cannot end early on an old result.
            Result = null;

            dataGrid1.Items.Clear();
            // Window_loaded adds both columns again, so they are removed here to avoid duplicates.
            dataGrid1.Columns.Clear();

            dataGrid1.Visibility = Visibility.Hidden;
          

            textBlock2.Text = global_data.proxy_textBlock2;
            Logger.USERMSG("Rescanning to retrieve Proxy Status...");
            textBlock2.Visibility = Visibility.Visible;
          
            viewbox1.Visibility = Visibility.Visible;
            // Emptied before the inner worker appends new registry values, so old rows do not mix
            // with new ones.
            global_data.proxy_info.Clear();

            check_proxy();
        }



        /// <summary>
        /// Runs the inner worker and waits for it by polling. It does not read the registry itself,
        /// and its own e.Result becomes the outcome the completion handler acts on.
        /// </summary>
        private void agentWorker_DoWork(Object Sender, DoWorkEventArgs e)
        {
            try
            {
                //Initiate and run the inner background worker
                agentbw.WorkerSupportsCancellation = true;
                agentbw.DoWork += new DoWorkEventHandler(agentbw_DoWork);
                agentbw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(agentbw_RunCompleted);
                agentbw.RunWorkerAsync();
                // Each pass checks for cancellation first and then, after a one-second sleep,
                // checks Result. The loop is left through one of the returns inside it.
                do
                {
                    if (agentWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    else
                    {
                        Thread.Sleep(1000);
                        if (Result == "Success")
                        {
                            e.Result = "Success";
                            // Reset right after it is copied, so the next rescan starts with a
                            // cleared handoff value.
                            Result = null;
                            return;
                        }
                        else if (Result == "Failure")
                        {
                            e.Result = "Failure";
                            Result = null;
                            return;
                        }
                    }
                }
                while ((Result != "Success" || Result != "Failure"));
            }
            catch (Exception ex)
            {
                Logger.USERMSG(ex.Message);
            }
        }


        /// <summary>
        /// Completed Rescanning
        /// </summary>



        private void agentWorker_RunCompleted(Object Sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelling the outer worker passes the cancellation on to the inner one, which
            // checks for it only once, before reading the registry.
            if (e.Cancelled == true)
            {
                agentbw.CancelAsync();
            }
            else if (e.Result.ToString() == "Success" || e.Result.ToString() == "Failure")
            {
                Logger.USERMSG("Proxy Rescan Complete...");

                global_data.writeResult(global_data.logger);

                // Icon state 1 marks proxy enabled and -1 disabled, based on the flag and not on
                // whether the scan succeeded.
                if (global_data.proxy_isenabled == "yes")
                    global_data.treeview_icons["proxy"] = 1;
                else
                    global_data.treeview_icons["proxy"] = -1;

                // Rebuilds the grid and visibility from the refilled proxy_info table.
                Window_loaded();
            }
        }



        /// <summary>
        /// inner background worker
        /// </summary>

        private void agentbw_DoWork(Object Sender, DoWorkEventArgs e)
        {
            Logger.DEBUGMSG("@@@@ Inside proxy:agentbw_DoWork @@@@ ");

            try
            {
                if (agentbw.CancellationPending == false)
                {
                    // Reads the agent's Proxy registry key; each name/value pair it returns
                    // becomes one item/value row in the shared table.
                    Registry_Oper ro = new Registry_Oper();

                    string location1 = "ZenvaTix\\DesktopCentral\\DCAgent";

                    Hashtable proxy_h = ro.Enumerate_Key(location1, "Proxy");
                    foreach (DictionaryEntry kvp in proxy_h)
                    {
                        string key = kvp.Key.ToString();
                        string value = kvp.Value.ToString();

                        global_data.proxy_info.SyncAdd(new string[] { key, value });
                    }

                    // Set only after every entry is added; an exception while adding skips this
                    // line and the catch reports "Failure" instead.
                    e.Result = "Success";

                    proxy_h.Clear();

                }
                else
                {
                    e.Cancel = true;
                }

            }
            catch (Exception ex)
            {
                e.Result = "Failure";
                Logger.USERMSG("proxy:agentbw_DoWork -> exception occured : {0} ", ex.Message);
            }
        }


        /// <summary>
        /// Inner Background Worker Complete
        /// </summary>

        private void agentbw_RunCompleted(Object Sender, RunWorkerCompletedEventArgs e)
        {
            // Passes the outcome to the outer worker through the Result field; a cancelled run
            // leaves Result null, so the outer loop keeps polling until it is cancelled.
            if (e.Cancelled == false)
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
        /// check the proxy
        /// </summary>

        public void check_proxy()
        {
            try
            {
                // Hooks up the handlers on the worker that Button_Click has just created, then
                // starts it; it must be called only after that worker exists.
                agentWorker.WorkerSupportsCancellation = true;
                agentWorker.DoWork += new DoWorkEventHandler(agentWorker_DoWork);
                agentWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(agentWorker_RunCompleted);

                // If the worker is already running, nothing starts and only a log line is written.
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
                Logger.USERMSG(ex.Message);
            }
        }

        private void set_proxy_info_table()
        {


            string item;


            // Known registry names are replaced with localized labels from global_data. Rows are
            // added straight to Items rather than through ItemsSource, which is why Button_Click
            // clears Items.
            foreach (DataRow row in global_data.proxy_info.Rows)
            {

                item = row["item"].ToString();
                switch (item)
                {
                    case "ProxyByPass":
                        dataGrid1.Items.Add(new proxy_info { item = global_data.proxy_datagrid_bypass, value = row["value"].ToString() });
                        break;

                    case "ProxyUserName":
                        dataGrid1.Items.Add(new proxy_info { item = global_data.proxy_datagrid_username, value = row["value"].ToString() });
                        break;

                    case "ProxyEnabled":
                        dataGrid1.Items.Add(new proxy_info { item = global_data.proxy_datagrid_enable, value = row["value"].ToString() });
                        break;

                    case "ProxyPassword":
                        dataGrid1.Items.Add(new proxy_info { item = global_data.proxy_datagrid_password, value = row["value"].ToString() });
                        break;

                    case "ProxyServerName":
                        dataGrid1.Items.Add(new proxy_info { item = global_data.proxy_datagrid_server, value = row["value"].ToString() });
                        break;

                    // Any other name is shown with spaces added by splitString, for example
                    // "ProxyPort" as "Proxy Port".
                    default:
                        item = splitString(row["item"].ToString());
                        dataGrid1.Items.Add(new proxy_info { item = item, value = row["value"].ToString() });
                        break;
                }
                 
            }
    
               
        }
    }
}
