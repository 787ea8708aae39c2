/*
 * Runs the distribution-server and WMI connectivity checks of the scan window on BackgroundWorker
 * threads and passes their outcomes back through the shared Result field. Each outer worker
 * (wmiWorker, adWorker) wires up and starts an inner worker (wmibw, adbw), then polls Result every
 * two seconds. The inner worker's completion handler writes "Success", "Failure" or, for some
 * checks, "Disabled" into Result. The poller copies that into its own e.Result and resets Result
 * to null, and the outer completion handler updates the result view and tree icon and calls
 * scan_nextComponent, so checks run one after another. Readings and error texts are stored in
 * global_data collections keyed by component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Management;

namespace agent_troubleshooting_tool
{
	/// <summary>
	/// Interaction logic for scanning.xaml
	/// </summary>
	public partial class scanning : Window
	{
        /// <summary>
        /// Checks distribution server reachability: it reads the agent's proxy and distribution
        /// settings from the registry, asks the agent service to probe the server, and parses the
        /// returned JSON for five name forms (last access name, server name, IP, flat name,
        /// secondary IP). Each form's ErrorCode is added to total_err and one row per form is added
        /// to global_data.dist_http. e.Result becomes "Disabled" when distribution is not enabled,
        /// "Success" when total_err is nonzero and "Failure" otherwise; http_distbw_RunCompleted
        /// copies it into Result.
        /// </summary>
        private void http_distbw_DoWork(object Sender, DoWorkEventArgs e)
        {
            // gdoamode holds the JSON config's enabled flag; siviewmode holds the registry
            // EnableDistributionServer value that decides whether the check runs at all.
            string gdoamode = null, siviewmode = null;

            if (global_data.IsLoadFromJson)
            {
                gdoamode = global_data.swcomplist["Distribution_Server_Connectivity"]["enabled"];
                // Any value other than exactly "no" logs the message; within this method the JSON
                // mode only adds this log line, and the registry reads and service probe below
                // still run.
                if (gdoamode.CompareTo("no") != 0)
                {
                    Logger.USERMSG("Loading DS data from Json...");
                }
            }

            string ep = null, urlToPing = null, ups_tmp_url, win_tmp_url;
            string errs = null, gt = null, sn1 = null, sn2 = null, dslastaccess_name = null;
            int res = 0, res_sec = 0, res_flat = 0, res_host = 0, res_ipsec = 0, total_err = 0;
            string wName = null, wErrorString = null, ipName = null, ipErrorString = null;
            string fnName = null, fnErrorString = null, hostName = null, hostErrorString = null;
            string ipsecName = null, ipsecErrorString = null;
            // Codes start at 0, so a JSON section that is missing adds nothing to total_err and
            // its row is shown as Failure.
            int? wErrorCode = 0, ipErrorCode = 0, fnErrorCode = 0, hostErrorCode = 0, ipsecErrorCode = 0;
            try
            {
                total_err = 0;
                ep = null;
                Registry_Oper registry_oper = new Registry_Oper();
                string regkey = @"ZenvaTix\DesktopCentral\DCAgent";
                // The returned Hashtable is read as value name to value; each loop below scans all
                // of its entries for the names it needs.
                Hashtable keys = registry_oper.Enumerate_Key(regkey, @"Proxy");
                foreach (DictionaryEntry a in keys)
                {
                    if (a.Key.ToString() == "ProxyEnabled")
                    {
                        // Lowercased so that "Yes" or "YES" in the registry still matches the
                        // "yes" test below.
                        ep = a.Value.ToString().ToLower();
                    }
                }
                if (ep == "yes")
                {
                    // Marks proxy use for the rest of the tool and sets the proxy tree icon value
                    // to 1.
                    global_data.proxy_isenabled = "yes";
                    global_data.treeview_icons["proxy"] = 1;
                    string s1 = null, s2 = null, s3 = null;
                    foreach (DictionaryEntry a in keys)
                    {
                        if (a.Key.ToString() == "ProxyServerName")
                        {
                            s1 = a.Value.ToString();
                        }
                        if (a.Key.ToString() == "ProxyUserName")
                        {
                            s2 = a.Value.ToString();
                        }
                        if (a.Key.ToString() == "ProxyByPass")
                        {
                            s3 = a.Value.ToString();
                        }
                    }
                }

                keys.Clear();
                registry_oper = new Registry_Oper();
                regkey = @"ZenvaTix\DesktopCentral\DCAgent";
                keys = registry_oper.Enumerate_Key(regkey, @"EnableDistributionServer");
                foreach (DictionaryEntry a in keys)
                {
                    if (a.Key.ToString() == "EnableDistributionServer")
                    {
                        // Compared case-sensitively with "yes" below, unlike ProxyEnabled, which
                        // is lowercased first.
                        siviewmode = a.Value.ToString();
                    }
                }
                keys.Clear();
                if (siviewmode == "yes")
                {
                    // Every name and error string is reset to empty text, so rows added later
                    // carry "" rather than null unless the JSON sets a field to null.
                    wName = ""; wErrorString = ""; ipName = "";ipErrorString = ""; fnName = ""; fnErrorString = ""; hostName = ""; hostErrorString = ""; ipsecName = ""; ipsecErrorString = "";
                    urlToPing = ""; ups_tmp_url=""; win_tmp_url="";
                    wErrorCode = 0; ipErrorCode = 0; fnErrorCode = 0; hostErrorCode = 0; ipsecErrorCode = 0;
                    // The body ends with an unconditional break, so it runs at most once; if
                    // cancellation is already pending the probe is skipped, total_err stays 0 and
                    // the result is Failure.
                    while (!http_distbw.CancellationPending)
                    {
                        global_data.dist_isavailable = "yes";
                        urlToPing = null;
                        registry_oper = new Registry_Oper();
                        regkey = @"ZenvaTix\DesktopCentral\DCAgent\ServerInfo";
                        keys = registry_oper.Enumerate_Key(regkey, @"Distribution");
                        http_oper hp = new http_oper();
                        foreach (DictionaryEntry a in keys)
                        {
                            // Every value under ServerInfo is copied into distserver_info before
                            // the protocol and port are picked out.
                            global_data.distserver_info.SyncAdd(a.Key.ToString(), a.Value.ToString());
                        }
                        foreach (DictionaryEntry a in keys)
                        {
                            // urlToPing holds the name of a registry value, not a URL: https
                            // selects the secure port value and http the plain port value. Any
                            // other protocol leaves it null, so sn1 is not set by the next loop.
                            if (a.Key.ToString() == "DistributionServerProtocol")
                            {
                                gt = a.Value.ToString();
                                if (gt == "https")
                                {
                                    urlToPing = "DistributionServerSecurePort";
                                }
                                else if (gt == "http")
                                {
                                    urlToPing = "DistributionServerPort";
                                }
                            }
                        }

                        foreach (DictionaryEntry aenumerator in keys)
                        {
                            if (aenumerator.Key.ToString() == "DistributionLastAccessName")
                            {
                                // The last access name is only used for the row written when an
                                // exception is caught.
                                dslastaccess_name = aenumerator.Value.ToString();
                            }
                            if (aenumerator.Key.ToString() == urlToPing)
                            {
                                // sn1 receives the port number for the chosen protocol and is
                                // shown in every dist_http row.
                                sn1 = aenumerator.Value.ToString();
                            }
                        }

                        // distribution server communication : attendance.exe file is executed
                        if (global_data.isServiceRunning())
                        {
                            // Sends control code 214 to the running agent service, then asks the
                            // utility for its "-dist" JSON; the two calls are made in this order.
                            global_data.SendControlCodeToService(214);

                            string sampleJsonDataForDS = global_data.getResponseFromATTUtil("-dist");
                            if (sampleJsonDataForDS != null)
                            {
                                // If the parsed root is not a JSON object, the as-cast yields
                                // null, nothing is read and every code stays at its reset value of
                                // 0.
                                var val = global_data.Parse(sampleJsonDataForDS);
                                Dictionary<string, object> root = val as Dictionary<string, object>;

                                if (root != null)
                                {
                                    // Each section is optional: ContainsKey and the as-cast turn a
                                    // missing or non-object section into null, and that section is
                                    // skipped.
                                    Dictionary<string, object> lastaccessdata = root.ContainsKey("DSLastAccessName") ? root["DSLastAccessName"] as Dictionary<string, object> : null;
                                    Dictionary<string, object> serverdata = root.ContainsKey("DSServerName") ? root["DSServerName"] as Dictionary<string, object> : null;
                                    Dictionary<string, object> ipdata = root.ContainsKey("DSServerIPAddress") ? root["DSServerIPAddress"] as Dictionary<string, object> : null;
                                    Dictionary<string, object> fnamedata = root.ContainsKey("DSServerFlatName") ? root["DSServerFlatName"] as Dictionary<string, object> : null;
                                    Dictionary<string, object> ipsecdata = root.ContainsKey("DSServerSecIPAddress") ? root["DSServerSecIPAddress"] as Dictionary<string, object> : null;

                                    if (lastaccessdata != null)
                                    {
                                        wName = lastaccessdata.ContainsKey("Name") ? (lastaccessdata["Name"] as string) : null;
                                        wErrorString = lastaccessdata.ContainsKey("ErrorString") ? (lastaccessdata["ErrorString"] as string) : null;
                                        // Convert.ToInt32 accepts a numeric or numeric-string JSON
                                        // value; a non-numeric string throws a FormatException
                                        // that ends up in the catch below. The code is added to
                                        // total_err, so codes 1,0,1,0,0 give total_err 2.
                                        wErrorCode = lastaccessdata.ContainsKey("ErrorCode") ? Convert.ToInt32(lastaccessdata["ErrorCode"]) : 0;
                                        total_err += wErrorCode.GetValueOrDefault();
                                    }

                                    if (serverdata != null)
                                    {
                                        hostName = serverdata.ContainsKey("Name") ? (serverdata["Name"] as string) : null;
                                        hostErrorString = serverdata.ContainsKey("ErrorString") ? (serverdata["ErrorString"] as string) : null;
                                        hostErrorCode = serverdata.ContainsKey("ErrorCode") ? Convert.ToInt32(serverdata["ErrorCode"]) : 0;
                                        total_err += hostErrorCode.GetValueOrDefault();
                                    }

                                    if (ipdata != null)
                                    {
                                        ipName = ipdata.ContainsKey("Name") ? (ipdata["Name"] as string) : null;
                                        ipErrorString = ipdata.ContainsKey("ErrorString") ? (ipdata["ErrorString"] as string) : null;
                                        ipErrorCode = ipdata.ContainsKey("ErrorCode") ? Convert.ToInt32(ipdata["ErrorCode"]) : 0;
                                        total_err += ipErrorCode.GetValueOrDefault();
                                    }

                                    if (fnamedata != null)
                                    {
                                        fnName = fnamedata.ContainsKey("Name") ? (fnamedata["Name"] as string) : null;
                                        fnErrorString = fnamedata.ContainsKey("ErrorString") ? (fnamedata["ErrorString"] as string) : null;
                                        fnErrorCode = fnamedata.ContainsKey("ErrorCode") ? Convert.ToInt32(fnamedata["ErrorCode"]) : 0;
                                        total_err += fnErrorCode.GetValueOrDefault();
                                    }

                                    if (ipsecdata != null)
                                    {
                                        ipsecName = ipsecdata.ContainsKey("Name") ? (ipsecdata["Name"] as string) : null;
                                        ipsecErrorString = ipsecdata.ContainsKey("ErrorString") ? (ipsecdata["ErrorString"] as string) : null;
                                        ipsecErrorCode = ipsecdata.ContainsKey("ErrorCode") ? Convert.ToInt32(ipsecdata["ErrorCode"]) : 0;
                                        total_err += ipsecErrorCode.GetValueOrDefault();
                                    }
                                }
                            }
                            else
                            {
                                // Without JSON output, every row gets this same message and
                                // total_err is forced to 0, so the check ends as Failure.
                                Logger.USERMSG("No response received from the TS Tool utility.");
                                e.Result = "Failure";
                                errs = "No response received from the TS Tool utility.";

                                // errors["dist"] holds the message shown for the distribution
                                // check.
                                global_data.errors["dist"] = errs;
                                wErrorString = errs;
                                hostErrorString = errs;
                                fnErrorString = errs;
                                ipErrorString = errs;
                                ipsecErrorString = errs;
                                total_err = 0;
                            }
                        }
                        else
                        {
                            // Same handling as a missing utility response, but with the
                            // service-not-running message.
                            Logger.USERMSG("Service is not running; unable to verify DS connectivity.");
                            e.Result = "Failure";
                            errs = "Service is not running; unable to verify DS connectivity.";

                            global_data.errors["dist"] = errs;
                            wErrorString = errs;
                            hostErrorString = errs;
                            fnErrorString = errs;
                            ipErrorString = errs;
                            ipsecErrorString = errs;
                            total_err = 0;
                        }

                        // add result to UI
                        if (wErrorCode.GetValueOrDefault() == 1)
                        {
                            // An ErrorCode of exactly 1 marks a row Success; 0, a missing code or
                            // any other value marks it Failure. Each row carries the name, the
                            // port sn1 and the protocol gt, and the same rule applies to the four
                            // rows below.
                            global_data.dist_http.SyncAdd("DistributionLastAccessName", wName, sn1, gt, "Success", wErrorString);
                        }
                        else
                        {
                            global_data.dist_http.SyncAdd("DistributionLastAccessName", wName, sn1, gt, "Failure", wErrorString);
                        }
                        if (hostErrorCode.GetValueOrDefault() == 1)
                        {
                            global_data.dist_http.SyncAdd("DistributionServerName", hostName, sn1, gt, "Success", hostErrorString);
                        }
                        else
                        {
                            global_data.dist_http.SyncAdd("DistributionServerName", hostName, sn1, gt, "Failure", hostErrorString);
                        }
                        if (ipErrorCode.GetValueOrDefault() == 1)
                        {
                            global_data.dist_http.SyncAdd("DistributionServerIPAddress", ipName, sn1, gt, "Success", ipErrorString);
                        }
                        else
                        {
                            global_data.dist_http.SyncAdd("DistributionServerIPAddress", ipName, sn1, gt, "Failure", ipErrorString);
                        }
                        if (fnErrorCode.GetValueOrDefault() == 1)
                        {
                            global_data.dist_http.SyncAdd("DistributionServerFlatName", fnName, sn1, gt, "Success", fnErrorString);
                        }
                        else
                        {
                            global_data.dist_http.SyncAdd("DistributionServerFlatName", fnName, sn1, gt, "Failure", fnErrorString);
                        }
                        if (ipsecErrorCode.GetValueOrDefault() == 1)
                        {
                            global_data.dist_http.SyncAdd("DistributionServerSecIPAddress", ipsecName, sn1, gt, "Success", ipsecErrorString);
                        }
                        else
                        {
                            global_data.dist_http.SyncAdd("DistributionServerSecIPAddress", ipsecName, sn1, gt, "Failure", ipsecErrorString);
                        }

                        // Leaves the loop after one pass.
                        break;
                    }//while ends here
                    // total_err is the sum of the reported codes; if all five sections report 0,
                    // or none was read, the check is Failure, and if any reports 1 it is Success.
                    if (total_err == 0)
                    {
                        e.Result = "Failure";
                        // Only the "Unknown" placeholder is replaced, so a specific message
                        // already stored is kept; when errs is null a generic connection-failure
                        // text is used.
                        if (global_data.errors["dist"] == "Unknown")
                        {
                            global_data.errors["dist"] = errs ?? "The attempt to connect to the server failed.";
                        }
                    }
                    else
                    {
                        e.Result = "Success";
                    }
                    keys.Clear();
                }
                else
                {
                    // Distribution is not enabled in the registry, so no probe runs and the check
                    // is reported as Disabled.
                    global_data.dist_isavailable = "no";
                    e.Result = "Disabled";
                    return;
                }
            }
            catch (Exception exc)
            {
                Logger.USERMSG(exc.Message);
                // The check still counts as Success if errs holds the connection-established text.
                // Otherwise the exception becomes a Failure, and a "Failed" row is recorded under
                // the registry's last access name with errs, which may be null, as its message.
                if (errs != null && errs.CompareTo("Connection established.") == 0)
                {
                    e.Result = "Success";
                }
                else
                {
                    e.Result = "Failure";
                    global_data.errors["dist"] = errs;
                    global_data.dist_http.SyncAdd("DistributionLastAccessName", dslastaccess_name, sn1, gt, "Failed", errs);
                }
            }
        }

        /// <summary>
        /// Copies the worker's outcome into the shared Result field that the polling outer worker
        /// reads. A cancelled or faulted run leaves Result unchanged, so the poller keeps waiting
        /// until it is cancelled itself.
        /// </summary>
        private void http_distbw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (!(e.Cancelled))
            {
                if (!(e.Error == null))
                {

                }
                else
                {
                    if (e.Result.ToString() == "Success")
                    {
                        Result = "Success";
                    }
                    else if (e.Result.ToString() == "Failure")
                    {
                        Result = "Failure";
                    }
                    else if (e.Result.ToString() == "Disabled")
                    {
                       Result = "Disabled";
                    }
                }

            }

        }

        /// <summary>
        /// Outer worker for the WMI check: it starts wmibw and blocks until wmibw_RunCompleted
        /// publishes an outcome through Result.
        /// </summary>
        private void wmiWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            try
            {
                wmibw.WorkerSupportsCancellation = true;
                // The handlers are attached before RunWorkerAsync, so the inner run's completion
                // reaches wmibw_RunCompleted.
                wmibw.DoWork += new DoWorkEventHandler(wmibw_DoWork);
                wmibw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(wmibw_RunCompleted);

                wmibw.RunWorkerAsync();

                // The loop ends only on cancellation, "Success" or "Failure"; a null or "Disabled"
                // Result keeps it waiting. For example, if the inner worker publishes after three
                // seconds, the first two-second poll sees null and the second sees the result.
                while (true)
                {
                    if (wmiWorker.CancellationPending)
                    {
                        // Setting e.Cancel makes Cancelled true in wmiWorker_RunCompleted, which
                        // then cancels wmibw.
                        e.Cancel = true;
                        break;
                    }
                    else
                    {
                        //Wait for the backgroundworker to complete the execution
                        Thread.Sleep(2000);
                        if (Result == "Success")
                        {
                            e.Result = "Success";
                            // Result is cleared so the next component's poller does not pick up
                            // this check's outcome.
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
                Logger.USERMSG(ex.Message);
            }
        }

        /// <summary>
        /// Passes cancellation on to the inner worker, or shows the WMI outcome and moves the scan
        /// to the next component. Nothing is updated or advanced once global_data.is_stopped is no
        /// longer "no".
        /// </summary>
        private void wmiWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                // wmibw checks CancellationPending between its WMI steps, so it stops at its next
                // check.
                wmibw.CancelAsync();
            }
            else
            {
                if (e.Result.ToString() == "Success")
                {
                    if (global_data.is_stopped == "no")
                    {
                        update_result_inUI("wmi", "Success");
                        update_treeViewIconValue("wmi", "Success");
                        scan_nextComponent();
                    }
                }
                else if (e.Result.ToString() == "Failure")
                {
                    if (global_data.is_stopped == "no")
                    {
                        update_result_inUI("wmi", "Failure");
                        update_treeViewIconValue("wmi", "Failure");
                        scan_nextComponent();
                    }
                }
            }
        }
        /// <summary>
        /// Inner WMI check. In JSON mode it copies the service, connectivity and sample values from
        /// the loaded data; otherwise it requires the Winmgmt service to be running, connects to
        /// the root and root\CIMV2 namespaces, and reads the operating system name as sample data.
        /// Every failure path sets e.Result to "Failure" and records "Failed" or "Stopped" in
        /// wmi_info.
        /// </summary>
        private void wmibw_DoWork(object Sender, DoWorkEventArgs e)
        {
            string wName = null, pId = null, pAccessLevel = null, DefaultGateway = null,
                TCPPort = null, pConnectionTime = null, pDesPath = null, pDesProtocol = null, normaldownload_name;
            Boolean wStatusOk = false, pConnetionStatus = false;
            try
            {
                if (global_data.IsLoadFromJson)
                {
                    pId = global_data.swcomplist["WMI_Connectivity"]["WMI Service"];
                    global_data.wmi_info.SyncAdd("WMI Service", pId);

                    wName = global_data.swcomplist["WMI_Connectivity"]["Connectivity"];
                    global_data.wmi_info.SyncAdd("Connectivity", wName);

                    // Only the exact text "Success" passes; any other connectivity value is
                    // reported as Failure.
                    if (wName.CompareTo("Success") == 0)
                    {
                        e.Result = "Success";
                    }
                    else
                    {
                        e.Result = "Failure";
                    }

                    DefaultGateway = global_data.swcomplist["WMI_Connectivity"]["Sample Info"];
                    global_data.wmi_info.SyncAdd("Sample Info", DefaultGateway);
                }
                else
                {
                    service_oper service = new service_oper();
                    string str20 = service.get_status("Winmgmt");
                    // Only a status of exactly "Running" goes on to the namespace connections;
                    // anything else is treated as a stopped service.
                    if (str20 == "Running")
                    {
                        global_data.wmi_info.SyncAdd("WMI Service", "Running");
                        ManagementScope scoped1 = new ManagementScope(@"root");
                        // ManagementScope.Connect throws when the namespace cannot be reached,
                        // which lands in the catch and records the message in errors["wmi"].
                        scoped1.Connect();


                        if (!wmibw.CancellationPending)
                        {
                            if (scoped1.IsConnected == true)
                            {
                                ManagementScope scoped2 = new ManagementScope(@"root\CIMV2");
                                // root\CIMV2 is the namespace holding Win32_OperatingSystem, which
                                // the query below needs.
                                scoped2.Connect();
                                if (scoped2.IsConnected == true)
                                {
                                    if (!wmibw.CancellationPending)
                                    {
                                        global_data.wmi_info.SyncAdd("Connectivity", "Success");
                                        ObjectQuery qry = new ObjectQuery("SELECT Name,InstallDate,LastBootUpTime FROM Win32_OperatingSystem");
                                        ManagementObjectSearcher qry1 = new ManagementObjectSearcher(qry);
                                        ManagementObjectCollection qry2 = qry1.Get();
                                        foreach (ManagementObject share in qry2)
                                        {
                                            if (!wmibw.CancellationPending)
                                            {
                                                // One "Sample Info" entry is added for each
                                                // operating system instance returned.
                                                global_data.wmi_info.SyncAdd("Sample Info", "OS Name :  " + share["Name"].ToString());
                                                e.Result = "Success";
                                            }
                                            else
                                            {
                                                e.Cancel = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        e.Cancel = true;
                                    }
                                    // Set after the query block, so a connected root\CIMV2 scope
                                    // gives Success even when the query returns no instances.
                                    e.Result = "Success";
                                }
                                else
                                {
                                    global_data.wmi_info.SyncAdd("Connectivity", "Failed");
                                    e.Result = "Failure";
                                }
                            }
                            else
                            {
                                global_data.wmi_info.SyncAdd("Connectivity", "Failed");
                                e.Result = "Failure";
                            }
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                    else
                    {
                        global_data.wmi_info.SyncAdd("WMI Service", "Stopped");
                        // The stopped-service message comes from global_data.siv_errmsg_wmi
                        // instead of an exception text.
                        global_data.errors["wmi"] = global_data.siv_errmsg_wmi;
                        e.Result = "Failure";
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception from the service query, a connection or the WMI query is reported
                // as failed connectivity, with the exception text as the error.
                global_data.wmi_info.SyncAdd("Connectivity", "Failed");
                e.Result = "Failure";
                global_data.errors["wmi"] = exc.Message;
            }
        }
        /// <summary>
        /// Publishes the WMI outcome to Result after a two-second delay; a cancelled run writes
        /// nothing, and no "Disabled" value is produced here.
        /// </summary>
        private void wmibw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (!(e.Cancelled))
            {
                Thread.Sleep(2000);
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
        /// Outer worker for the check run by adbw; it follows the WMI pattern but also accepts
        /// "Disabled" from Result.
        /// </summary>
        private void adWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            try
            {
                adbw.WorkerSupportsCancellation = true;
                // Handlers are attached before the inner worker starts, so its completion handler
                // can publish to Result.
                adbw.DoWork += new DoWorkEventHandler(adbw_DoWork);
                adbw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(adbw_RunCompleted);

                adbw.RunWorkerAsync();

                while (true)
                {
                    // On cancellation the outer run is marked cancelled and stops polling.
                    if (adWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }
                    else
                    {
                        //Wait for the backgroundworker to complete the execution
                        Thread.Sleep(2000);
                        // Polls every two seconds; each accepted outcome is copied to e.Result and
                        // Result is cleared for the next check.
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
                        else if (Result == "Disabled")
                        {
                            // "Disabled" is passed through as its own outcome rather than being
                            // folded into Success or Failure.
                            e.Result = "Disabled";
                            Result = null;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception while starting or polling is only logged, so e.Result stays unset.
                Logger.USERMSG(ex.Message);
            }
        }
    }
}
