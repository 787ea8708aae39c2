/*
 * Runs connectivity checks for a scanning window on background workers and reports each outcome as
 * "Success", "Failure" or "Disabled". The distribution-server check reads agent settings from the
 * registry and then asks the running service, through a helper utility, for per-field results,
 * which it appends as rows to global_data.dist_http. The WMI check either replays stored JSON
 * values or probes the Winmgmt service and the root and root\CIMV2 namespaces. The outer wmiWorker
 * and adWorker each start an inner worker and poll the shared Result field every two seconds; the
 * inner worker's completion handler writes that field. The outer worker copies Result into its own
 * result, resets it to null, and its completion handler then updates the UI and moves the scan on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using Microsoft.Win32;

namespace agent_troubleshooting_tool
{
    public partial class scanning : Window, IComponentConnector
    {
        /// <summary>
        /// Only runs the distribution-server check when the registry value EnableDistributionServer
        /// is exactly "yes"; otherwise the result is "Disabled". When enabled, it produces five
        /// status rows in global_data.dist_http. The result is "Success" when the error codes from
        /// the service response add up to a nonzero number, and "Failure" otherwise.
        /// http_distbw_RunCompleted copies this result into the shared Result field.
        /// </summary>
        private void http_distbw_DoWork(object Sender, DoWorkEventArgs e)
        {
            // Holds the registry's last-access name, which only the exception handler reports.
            // Declared outside the try block so the catch block can still use it.
            string ds_lastaccessname = null;
            // Despite its name, this receives the value stored under the port entry chosen by
            // protocol (see below), and it is copied into every status row.
            string ds_serverip = null;
            string protocol = null;
            // Stays null unless the service or utility checks fail. When set, it becomes the
            // common error text for every row and is the first choice for
            // global_data.errors["dist"].
            string errormsg = null;
            string enable_dist = null;
            string isJsonpolldisabled = null;

            // In JSON mode this block only decides whether to log; the checks below still read the
            // live registry and service. Any enabled value other than "no" writes the log line.
            if (global_data.IsLoadFromJson)
            {
                isJsonpolldisabled = global_data.swcomplist["Distribution_Server_Connectivity"]["enabled"];

                if (isJsonpolldisabled.CompareTo("no") != 0)
                {
                    Logger.USERMSG("Loading DS data from Json...");
                }
            }

            try
            {
                // Running sum of the ErrorCode values from the service response. Zero means the
                // check failed, so any missing or failed response leaves it at zero.
                int returnflag = 0;
                string siv_errmsg_proxy = null;
                Registry_Oper operation = new Registry_Oper();
                string hkey = "ZenvaTix\\DesktopCentral\\DCAgent";
                // Enumerate_Key returns a Hashtable of value names and values found under the
                // agent key for the given name. The loop below takes only ProxyEnabled.
                Hashtable retrieved_data = operation.Enumerate_Key(hkey, "Proxy");
                foreach (DictionaryEntry aobj in retrieved_data)
                {
                    if (aobj.Key.ToString() == "ProxyEnabled")
                    {
                        // Lowercased, so "Yes" and "YES" also count as enabled. The
                        // EnableDistributionServer comparison further down is case-sensitive.
                        siv_errmsg_proxy = aobj.Value.ToString().ToLower();
                    }
                }

                if (siv_errmsg_proxy == "yes")
                {
                    global_data.proxy_isenabled = "yes";
                    // Sets the "proxy" tree-view icon entry to 1 only when the proxy is enabled.
                    // Nothing here resets it when the proxy is off.
                    global_data.treeview_icons["proxy"] = 1;

                    foreach (DictionaryEntry aobj in retrieved_data)
                    {
                        if (aobj.Key.ToString() == "ProxyServerName")
                        {
                            aobj.Value.ToString();
                        }
                        if (aobj.Key.ToString() == "ProxyUserName")
                        {
                            aobj.Value.ToString();
                        }
                        if (aobj.Key.ToString() == "ProxyByPass")
                        {
                            aobj.Value.ToString();
                        }
                    }
                }
                // Emptied before the variable is pointed at the next lookup's table.
                retrieved_data.Clear();

                operation = new Registry_Oper();
                hkey = "ZenvaTix\\DesktopCentral\\DCAgent";
                retrieved_data = operation.Enumerate_Key(hkey, "EnableDistributionServer");
                foreach (DictionaryEntry aobj in retrieved_data)
                {
                    if (aobj.Key.ToString() == "EnableDistributionServer")
                    {
                        enable_dist = aobj.Value.ToString();
                    }
                }
                retrieved_data.Clear();
                // Only the exact string "yes" enables the check. A missing value leaves
                // enable_dist null and leads to the "Disabled" branch.
                if (enable_dist == "yes")
                {
                // One name, error string and error code is kept for each of the five response
                // sections. They are declared outside the loop so the status rows below can read
                // them.
                string errorstr = "";
                string errorstrip = "";
                string errorstrsec = "";
                string errorstrauth = "";
                string errorstrdisc = "";
                string secipadd = "";
                string dsserverflatname = "";
                string dsip = "";
                string dsserveripaddress = "";
                string dslastaccessname = "";
                // Nullable codes start as null. A section absent from the response keeps its code
                // null, which never equals 1, so that section is reported as "Failure".
                int? errorcode = null;
                int? errorcodeip = null;
                int? errorcodesec = null;
                int? errorcodeauth = null;
                int? errorcodedisc = null;
                // The body ends with break, so it runs at most once. If cancellation is already
                // pending, nothing runs, returnflag stays 0 and the result below becomes
                // "Failure".
                while (!http_distbw.CancellationPending)
                {
                    global_data.dist_isavailable = "yes";
                    string port = null;
                    // read distribution details from registry
                    operation = new Registry_Oper();
                    hkey = "ZenvaTix\\DesktopCentral\\DCAgent\\ServerInfo";
                    retrieved_data = operation.Enumerate_Key(hkey, "Distribution");
                    http_oper obj = new http_oper();

                    foreach (DictionaryEntry aobj in retrieved_data)
                    {
                        // Every registry value under ServerInfo\Distribution is stored as a [name,
                        // value] pair for display, before any of them is interpreted.
                        global_data.distserver_info.SyncAdd(new object[]
                        {
                            aobj.Key.ToString(),
                            aobj.Value.ToString()
                        });
                    }
                    foreach (DictionaryEntry aobj in retrieved_data)
                    {
                        // The protocol decides which registry value holds the port: "https" picks
                        // DistributionServerSecurePort and "http" picks DistributionServerPort.
                        // Any other protocol leaves port null, so no entry matches and ds_serverip
                        // stays null.
                        if (aobj.Key.ToString() == "DistributionServerProtocol")
                        {
                            protocol = aobj.Value.ToString();
                            if (protocol == "https")
                            {
                                port = "DistributionServerSecurePort";
                            }
                            else if (protocol == "http")
                            {
                                port = "DistributionServerPort";
                            }
                        }
                    }
                    // This is a separate pass because port must be known first. In a Hashtable the
                    // protocol entry may come after the port entry.
                    foreach (DictionaryEntry aobj in retrieved_data)
                    {
                        if (aobj.Key.ToString() == "DistributionLastAccessName")
                        {
                            ds_lastaccessname = aobj.Value.ToString();
                        }
                        if (aobj.Key.ToString() == port)
                        {
                            ds_serverip = aobj.Value.ToString();
                        }
                    }
                    // The connectivity data comes only from the running service. The code sends
                    // control code 214 first, then reads the utility's "-dist" output.
                    if (global_data.isServiceRunning())
                    {
                        global_data.SendControlCodeToService(214);

                        string response = global_data.getResponseFromATTUtil("-dist");

                        if (response != null)
                        {
                            // The response must parse to a dictionary; any other shape leaves all
                            // codes null and returnflag 0. Each expected key maps to a nested
                            // dictionary with Name, ErrorString and ErrorCode entries.
                            Dictionary<string, object> dataDictionary = global_data.Parse(response) as Dictionary<string, object>;
                            if(dataDictionary != null)
                            {
                                Dictionary<string, object> dslastaccessnameDictionary = dataDictionary.ContainsKey("DSLastAccessName") ? dataDictionary["DSLastAccessName"] as Dictionary<string, object> : null;
                                Dictionary<string, object> dsservernameDictionary = dataDictionary.ContainsKey("DSServerName") ? dataDictionary["DSServerName"] as Dictionary<string, object> : null;
                                Dictionary<string, object> dsserveripaddressDictionary = dataDictionary.ContainsKey("DSServerIPAddress") ? dataDictionary["DSServerIPAddress"] as Dictionary<string, object> : null;
                                Dictionary<string, object> dsserverflatnameDictionary = dataDictionary.ContainsKey("DSServerFlatName") ? dataDictionary["DSServerFlatName"] as Dictionary<string, object> : null;
                                Dictionary<string, object> dsserversecipaddressDictionary = dataDictionary.ContainsKey("DSServerSecIPAddress") ? dataDictionary["DSServerSecIPAddress"] as Dictionary<string, object> : null;
                                if (dslastaccessnameDictionary != null)
                                {
                                    dslastaccessname = dslastaccessnameDictionary.ContainsKey("Name") ? dslastaccessnameDictionary["Name"] as string : null;
                                    errorstr = dslastaccessnameDictionary.ContainsKey("ErrorString") ? dslastaccessnameDictionary["ErrorString"] as string : null;
                                    // A missing ErrorCode counts as 0. A non-numeric one makes
                                    // Convert.ToInt32 throw, which the outer catch turns into
                                    // "Failure".
                                    errorcode = dslastaccessnameDictionary.ContainsKey("ErrorCode") ? Convert.ToInt32(dslastaccessnameDictionary["ErrorCode"]) : 0;
                                    // Codes are added rather than ORed. For example, codes 1, 1,
                                    // 0, 1 and 0 give returnflag 3 and the result is "Success",
                                    // while codes 1 and -1 would cancel out to 0 and give
                                    // "Failure".
                                    returnflag += (int)errorcode;
                                }
                                if (dsservernameDictionary != null)
                                {
                                    // The DSServerName section fills dsip/errorstrip/errorcodeip,
                                    // which are reported under the "DistributionServerName" row.
                                    dsip = dsservernameDictionary.ContainsKey("Name") ? dsservernameDictionary["Name"] as string : null;
                                    errorstrip = dsservernameDictionary.ContainsKey("ErrorString") ? dsservernameDictionary["ErrorString"] as string : null;
                                    errorcodeip = dsservernameDictionary.ContainsKey("ErrorCode") ? Convert.ToInt32(dsservernameDictionary["ErrorCode"]) : 0;
                                    returnflag += (int)errorcodeip;
                                }
                                if (dsserveripaddressDictionary != null)
                                {
                                    // The DSServerIPAddress section fills the ...sec variables,
                                    // which are reported under "DistributionServerIPAddress".
                                    dsserveripaddress = dsserveripaddressDictionary.ContainsKey("Name") ? dsserveripaddressDictionary["Name"] as string : null;
                                    errorstrsec = dsserveripaddressDictionary.ContainsKey("ErrorString") ? dsserveripaddressDictionary["ErrorString"] as string : null;
                                    errorcodesec = dsserveripaddressDictionary.ContainsKey("ErrorCode") ? Convert.ToInt32(dsserveripaddressDictionary["ErrorCode"]) : 0;
                                    returnflag += (int)errorcodesec;
                                }
                                if (dsserverflatnameDictionary != null)
                                {
                                    // The DSServerFlatName section fills the ...auth variables,
                                    // which are reported under "DistributionServerFlatName".
                                    dsserverflatname = dsserverflatnameDictionary.ContainsKey("Name") ? dsserverflatnameDictionary["Name"] as string : null;
                                    errorstrauth = dsserverflatnameDictionary.ContainsKey("ErrorString") ? dsserverflatnameDictionary["ErrorString"] as string : null;
                                    errorcodeauth = dsserverflatnameDictionary.ContainsKey("ErrorCode") ? Convert.ToInt32(dsserverflatnameDictionary["ErrorCode"]) : 0;
                                    returnflag += (int)errorcodeauth;
                                }
                                if (dsserversecipaddressDictionary != null)
                                {
                                    // The DSServerSecIPAddress section fills secipadd and the
                                    // ...disc variables, which are reported under
                                    // "DistributionServerSecIPAddress".
                                    secipadd = dsserversecipaddressDictionary.ContainsKey("Name") ? dsserversecipaddressDictionary["Name"] as string : null;
                                    errorstrdisc = dsserversecipaddressDictionary.ContainsKey("ErrorString") ? dsserversecipaddressDictionary["ErrorString"] as string : null;
                                    errorcodedisc = dsserversecipaddressDictionary.ContainsKey("ErrorCode") ? Convert.ToInt32(dsserversecipaddressDictionary["ErrorCode"]) : 0;
                                    returnflag += (int)errorcodedisc;
                                }
                          }
                        }
                        else
                        {
                            // With no response, every row gets the same error text. The codes stay
                            // null, so all five rows are written as "Failure".
                            Logger.USERMSG("No response received from the TS Tool utility.");
                            e.Result = "Failure";
                            errormsg = "No response received from the TS Tool utility.";
                            // Setting the error here means the "Unknown" fallback below no longer
                            // replaces it, so this message is what the user sees.
                            global_data.errors["dist"] = errormsg;
                            errorstrip = errormsg;
                            errorstrauth = errormsg;
                            errorstrsec = errormsg;
                            errorstr = errormsg;
                            errorstrdisc = errormsg;
                            returnflag = 0;
                        }
                    }
                    else
                    {
                        // Without the service nothing is queried; the same error text goes to all
                        // five rows and the result is forced to "Failure".
                        Logger.USERMSG("Service is not running; unable to verify DS connectivity.");
                        e.Result = "Failure";
                        errormsg = "Service is not running; unable to verify DS connectivity.";
                        global_data.errors["dist"] = errormsg;
                         errorstrip = errormsg;
                        errorstrauth = errormsg;
                        errorstrsec = errormsg;
                        errorstr = errormsg;
                        errorstrdisc = errormsg;
                        returnflag = 0;
                    }


                    // A row is "Success" only when its code is exactly 1. Each row is [label,
                    // name, port value, protocol, status, error string], and the same shape
                    // repeats for all five fields.
                    if (errorcode == 1)
                    {
                        global_data.dist_http.SyncAdd(new object[]
                        {
                            "DistributionLastAccessName",
                            dslastaccessname,
                            ds_serverip,
                            protocol,
                            "Success",
                            errorstr
                            
                        });
                    }
                    else
                    {
                        global_data.dist_http.SyncAdd(new object[]
                        {
                            "DistributionLastAccessName",
                            dslastaccessname,
                            ds_serverip,
                            protocol,
                            "Failure",
                            errorstr
                        });
                    }
                    // Uses the DSServerName section's code and text.
                    if (errorcodeip == 1)
                    {
                        global_data.dist_http.SyncAdd(new object[]
                        {
                            "DistributionServerName",
                            dsip,
                            ds_serverip,
                            protocol,
                            "Success",
                            errorstrip
                        });
                    }
                    else
                    {
                        global_data.dist_http.SyncAdd(new object[]
                        {
                            "DistributionServerName",
                            dsip,
                            ds_serverip,
                            protocol,
                            "Failure",
                            errorstrip
                        });
                    }
                    // Uses the DSServerIPAddress section's code and text.
                    if (errorcodesec == 1)
                    {
                        global_data.dist_http.SyncAdd(new object[]
                        {
                            "DistributionServerIPAddress",
                            dsserveripaddress,
                            ds_serverip,
                            protocol,
                            "Success",
                            errorstrsec
                        });
                    }
                    else
                    {
                        global_data.dist_http.SyncAdd(new object[]
                        {
                            "DistributionServerIPAddress",
                            dsserveripaddress,
                            ds_serverip,
                            protocol,
                            "Failure",
                            errorstrsec
                        });
                    }
                    // Uses the DSServerFlatName section's code and text.
                    if (errorcodeauth == 1)
                    {
                        global_data.dist_http.SyncAdd(new object[]
                        {
                            "DistributionServerFlatName",
                            dsserverflatname,
                            ds_serverip,
                            protocol,
                            "Success",
                            errorstrauth
                        });
                    }
                    else
                    {
                        global_data.dist_http.SyncAdd(new object[]
                        {
                            "DistributionServerFlatName",
                            dsserverflatname,
                            ds_serverip,
                            protocol,
                            "Failure",
                            errorstrauth
                        });
                    }
                    // Uses the DSServerSecIPAddress section's code and text.
                    if (errorcodedisc == 1)
                    {
                        global_data.dist_http.SyncAdd(new object[]
                        {
                            "DistributionServerSecIPAddress",
                            secipadd,
                            ds_serverip,
                            protocol,
                            "Success",
                            errorstrdisc
                        });
                    }
                    else
                    {
                        global_data.dist_http.SyncAdd(new object[]
                        {
                            "DistributionServerSecIPAddress",
                            secipadd,
                            ds_serverip,
                            protocol,
                            "Failure",
                            errorstrdisc
                        });
                    }
                    // Leaves the polling loop after one pass, so the five rows are added only once
                    // per run.
                    break;
                    }
                    // Runs after the loop, so a run cancelled before the loop also ends here with
                    // returnflag 0.
                    if (returnflag == 0)
                    {
                        e.Result = "Failure";
                        // Only a still-"Unknown" error is replaced. Messages already set by the
                        // service or utility branches are kept. When errormsg is null, for example
                        // when the response parsed but all codes were 0, the generic text is used.
                        if (global_data.errors["dist"] == "Unknown")
                        {
                            global_data.errors["dist"] = (errormsg ?? "The attempt to connect to the server failed.");
                        }
                    }
                    else
                    {
                        e.Result = "Success";
                    }
                    // Clears the ServerInfo table that the loop read.
                    retrieved_data.Clear();
                }
                else
                {
                    // Marks the distribution server as unavailable so that other code reading
                    // dist_isavailable sees it as off.
                    global_data.dist_isavailable = "no";
                    e.Result = "Disabled";
                }
            }
            catch (Exception ex)
            {
                Logger.USERMSG(ex.Message);
                // If errormsg holds exactly "Connection established.", an exception is treated as
                // success. Otherwise a single "Failed" row is added, using the registry's
                // last-access name instead of the parsed one.
                if (errormsg != null && errormsg.CompareTo("Connection established.") == 0)
                {
                    e.Result = "Success";
                }
                else
                {
                    e.Result = "Failure";
                    global_data.errors["dist"] = errormsg;
                    global_data.dist_http.SyncAdd(new object[]
                     {
                         "DistributionLastAccessName",
                         ds_lastaccessname,
                         ds_serverip,
                         protocol,
                         "Failed",
                         errormsg
                     });
                }
            }
        }

        /// <summary>
        /// Forwards the worker's outcome to the shared Result field that the outer polling loops
        /// read. Cancelled or faulted runs leave Result untouched, so a poller waiting on it keeps
        /// waiting until it is itself cancelled.
        /// </summary>
        private void http_distbw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled && e.Error == null)
            {
                if (e.Result.ToString() == "Success")
                {
                    Result = "Success";
                    return;
                }
                if (e.Result.ToString() == "Failure")
                {
                    Result = "Failure";
                    return;
                }
                if(e.Result.ToString() == "Disabled")
                {
                    Result = "Disabled";
                }
            }
        }

        /// <summary>
        /// Starts wmibw and waits for it by polling Result every two seconds rather than blocking
        /// on the worker. Only "Success" and "Failure" end the wait.
        /// </summary>
        private void wmiWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            try
            {
                // Cancellation must be enabled on wmibw so that wmiWorker_RunCompleted can stop it
                // with CancelAsync.
                wmibw.WorkerSupportsCancellation = true;
                wmibw.DoWork += wmibw_DoWork;
                wmibw.RunWorkerCompleted += wmibw_RunCompleted;
                wmibw.RunWorkerAsync();
                while (!wmiWorker.CancellationPending)
                {
                    Thread.Sleep(2000);
                    if (Result == "Success")
                    {
                        e.Result = "Success";
                        // Resetting Result to null keeps a stale value from ending the next
                        // component's polling loop at once.
                        Result = null;
                        break;
                    }
                    if (Result == "Failure")
                    {
                        e.Result = "Failure";
                        Result = null;
                        break;
                    }
                }
                // A null result here means the loop ended through cancellation. Setting e.Cancel
                // makes the completion handler see Cancelled and stop wmibw as well.
                if (e.Result == null)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                e.Result = "Failure";
                Logger.USERMSG(ex.Message);
            }
        }

        /// <summary>
        /// On cancellation, stops the inner worker and does nothing else. Otherwise, the UI, tree
        /// icon and scan advance are updated only while global_data.is_stopped is "no"; when
        /// stopped, the handler quietly ends the chain.
        /// </summary>
        private void wmiWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                wmibw.CancelAsync();
                return;
            }
            if (e.Result.ToString() == "Success")
            {
                if (global_data.is_stopped == "no")
                {
                    update_result_inUI("wmi", "Success");
                    update_treeViewIconValue("wmi", "Success");
                    // Starting the next component only after both UI updates keeps the components
                    // scanning one after another.
                    scan_nextComponent();
                    return;
                }
            }
            else
            {
                if (e.Result.ToString() == "Failure" && global_data.is_stopped == "no")
                {
                    update_result_inUI("wmi", "Failure");
                    update_treeViewIconValue("wmi", "Failure");
                    scan_nextComponent();
                }
            }
        }

        /// <summary>
        /// Produces "Success" or "Failure" for WMI and records WMI Service, Connectivity and Sample
        /// Info rows in global_data.wmi_info. In JSON mode the stored values are replayed;
        /// otherwise the service and the two namespaces are checked live.
        /// </summary>
        internal void wmibw_DoWork(object Sender, DoWorkEventArgs e)
        {
            try
            {
                string isJsonpolldisabled_wmi = null;
                if (global_data.IsLoadFromJson)
                {
                    // In JSON mode, missing keys are looked up directly in swcomplist without
                    // checks. Only the "Connectivity" value decides the result; it must be exactly
                    // "Success".
                    isJsonpolldisabled_wmi = global_data.swcomplist["WMI_Connectivity"]["WMI Service"];
                    global_data.wmi_info.SyncAdd(new object[] { "WMI Service", isJsonpolldisabled_wmi });
                    isJsonpolldisabled_wmi = global_data.swcomplist["WMI_Connectivity"]["Connectivity"];
                    global_data.wmi_info.SyncAdd(new object[] { "Connectivity", isJsonpolldisabled_wmi });
                    if (isJsonpolldisabled_wmi.CompareTo("Success") == 0)
                    {
                        e.Result = "Success";
                    }
                    else
                    {
                        e.Result = "Failure";
                    }
                    isJsonpolldisabled_wmi = global_data.swcomplist["WMI_Connectivity"]["Sample Info"];
                    global_data.wmi_info.SyncAdd(new object[] { "Sample Info", isJsonpolldisabled_wmi });
                }
                else
                {
                    service_oper serv_obj = new service_oper();
                    // Winmgmt is the Windows service that hosts WMI. Any status other than
                    // "Running" is reported as "Stopped" with the stored WMI error message.
                    string serv_status = serv_obj.get_status("Winmgmt");
                    if (serv_status == "Running")
                    {
                        global_data.wmi_info.SyncAdd(new object[]
                        {
                            "WMI Service",
                            "Running"
                        });
                        // Connects to the root namespace first and then to root\CIMV2.
                        // Cancellation is checked between steps so a stop request is honoured
                        // before each slower call.
                        ManagementScope scope = new ManagementScope("root");
                        scope.Connect();
                        if (!wmibw.CancellationPending)
                        {
                            if (scope.IsConnected)
                            {
                                ManagementScope wmi_scope = new ManagementScope("root\\CIMV2");
                                wmi_scope.Connect();
                                if (wmi_scope.IsConnected)
                                {
                                    if (!wmibw.CancellationPending)
                                    {
                                        global_data.wmi_info.SyncAdd(new object[]
                                        {
                                            "Connectivity",
                                            "Success"
                                        });
                                        // Reads the OS name as sample data to show that queries,
                                        // and not only connections, work. One row is added for
                                        // each Win32_OperatingSystem instance returned.
                                        WqlObjectQuery oQuery = new WqlObjectQuery("SELECT Name,InstallDate,LastBootUpTime FROM Win32_OperatingSystem");
                                        ManagementObjectSearcher searcher = new ManagementObjectSearcher(oQuery);
                                        foreach (ManagementObject os in searcher.Get())
                                        {
                                            if (!wmibw.CancellationPending)
                                            {
                                                global_data.wmi_info.SyncAdd(new object[]
                                                {
                                                    "Sample Info",
                                                    "OS Name :  " + os["Name"].ToString()
                                                });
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
                                    e.Result = "Success";
                                }
                                else
                                {
                                    global_data.wmi_info.SyncAdd(new object[]
                                    {
                                        "Connectivity",
                                        "Failed"
                                    });
                                    // A scope that connects without throwing but reports
                                    // IsConnected false is still treated as a failed connection.
                                    e.Result = "Failure";
                                }
                            }
                            else
                            {
                                global_data.wmi_info.SyncAdd(new object[]
                                {
                                    "Connectivity",
                                    "Failed"
                                });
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
                        global_data.wmi_info.SyncAdd(new object[]
                        {
                            "WMI Service",
                            "Stopped"
                        });
                        global_data.errors["wmi"] = global_data.siv_errmsg_wmi;
                        e.Result = "Failure";
                    }

                }
            }
            catch (Exception ex)
            {
                // Any WMI error, such as a failed Connect or a query exception, ends up here. It
                // is recorded as a failed connection, with the exception text as the WMI error.
                global_data.wmi_info.SyncAdd(new object[]
                {
                    "Connectivity",
                    "Failed"
                });
                e.Result = "Failure";
                global_data.errors["wmi"] = ex.Message;
            }
        }

        /// <summary>
        /// After a two-second pause, publishes the inner WMI result into the shared Result field
        /// for wmiWorker_DoWork to pick up. A cancelled run publishes nothing.
        /// </summary>
        private void wmibw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                Thread.Sleep(2000);
                if (e.Result.ToString() == "Success")
                {
                    Result = "Success";
                    return;
                }

                if (e.Result.ToString() == "Failure")
                {
                    Result = "Failure";
                }
            }
        }

        /// <summary>
        /// Uses the same start-and-poll pattern as wmiWorker_DoWork, but for adbw, and also accepts
        /// "Disabled" as a final result.
        /// </summary>
        private void adWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            try
            {
                // adbw_DoWork and adbw_RunCompleted are attached here, so each run of this method
                // adds them to adbw before starting it.
                adbw.WorkerSupportsCancellation = true;
                adbw.DoWork += adbw_DoWork;
                adbw.RunWorkerCompleted += adbw_RunCompleted;
                adbw.RunWorkerAsync();
                while (!adWorker.CancellationPending)
                {
                    Thread.Sleep(2000);
                    if (Result == "Success")
                    {
                        e.Result = "Success";
                        // Result is cleared after it is read, as in the WMI loop, so the next
                        // check starts with no leftover value.
                        Result = null;
                        break;
                    }
                    if (Result == "Failure")
                    {
                        e.Result = "Failure";
                        Result = null;
                        break;
                    }
                    if (Result == "Disabled")
                    {
                        e.Result = "Disabled";
                        Result = null;
                        break;
                    }
                }
                // With no result, the loop was ended by cancellation, so the outer run is marked
                // as cancelled.
                if (e.Result == null)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                e.Result = "Failure";
                Logger.USERMSG(ex.Message);
            }
        }
    }

}
