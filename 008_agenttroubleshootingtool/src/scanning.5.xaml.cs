/*
 * Runs the server connectivity checks for a scanning window on BackgroundWorker threads and hands
 * the outcome back to the UI. http_dcbw_DoWork reads agent settings from the registry. It then
 * takes the cloud branch or the other branch depending on global_data.isCloud. Each branch gets
 * per-host results either live from the running service, through getResponseFromATTUtil, or from
 * previously loaded JSON. It adds one row per host to global_data.dc_http and ends with e.Result
 * set to "Success" or "Failure". http_dcbw_RunCompleted copies that outcome into the shared field
 * this.Result. http_distWorker_DoWork starts http_distbw and polls this.Result until it holds a
 * known status, resetting it to null once read. http_distWorker_RunCompleted then updates the
 * "dist" entries in the tree view and result pane and advances the scan with scan_nextComponent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Threading;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Web.UI;
using System.Net.NetworkInformation;
using agent_troubleshooting_tool;
using agent_troubleshooting_tool.Scannings;
namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for scanning.xaml
    /// </summary>
    public partial class scanning : System.Windows.Window
    {
        /// <summary>
        /// Collects the connectivity status of every configured host and reduces it to the single
        /// "Success" or "Failure" string in e.Result. The cloud branch treats connected as a 1/0
        /// flag that any failing entry clears. The other branch counts passing checks, so one pass
        /// is enough for "Success". Any exception from registry access, parsing or SyncAdd is
        /// caught at the end and reported as "Failure".
        /// </summary>
        private void http_dcbw_DoWork(object Sender, DoWorkEventArgs e) {
            string peer_name = null;
            string port = null;
            string ipAdd = null;
            string error_msg = null;
            // Read once after both branches finish: zero means failure and any other value means
            // success. The cloud branch leaves it at 0 or 1, and the other branch leaves it
            // between 0 and 5.
            int connected = 0;
            Registry_Oper regOperObj;
            string regPath;
            Hashtable hstable;
            string proxyEnabled = null;
            string portKeyStrs;

            // Covers the whole scan, so a throw at any step still leaves e.Result set, and the
            // worker's completion handler sees a value instead of a faulted run.
            try {
                connected = 0;

                /* Read Proxy Information from registry

                 */
                regOperObj = new Registry_Oper();
                regPath = "ZenvaTix\\DesktopCentral\\DCAgent";
                // Enumerate_Key is called with the extra "Proxy" argument here, and with only a
                // path below; the Hashtable it returns maps registry value names to their values.
                hstable = regOperObj.Enumerate_Key(regPath, "Proxy");

                // The value is lowercased before it is compared, so "Yes", "YES" and "yes" all
                // count as enabled; a missing value leaves proxyEnabled null, which fails the test
                // below.
                foreach (DictionaryEntry hstableEntry in hstable) {
                    if (hstableEntry.Key.ToString() == "ProxyEnabled")
                        proxyEnabled = hstableEntry.Value.ToString().ToLower();
                }
                if (proxyEnabled == "yes") {
                    foreach (DictionaryEntry hstableEntry in hstable) {
                        if (hstableEntry.Key.ToString() == "ProxyServerName") {
                            hstableEntry.Value.ToString();
                        }
                        if (hstableEntry.Key.ToString() == "ProxyUserName") {
                            hstableEntry.Value.ToString();
                        }
                        if (hstableEntry.Key.ToString() == "ProxyByPass") {
                            hstableEntry.Value.ToString();
                        }
                    }
                }
                // Emptied before the variable is reused for the ServerInfo table, which the
                // non-cloud loop reads on each pass and which is cleared again after both
                // branches.
                hstable.Clear();


                /*
                 * Reading Server Name, Port and protocol
                 */


                portKeyStrs = null;
                regOperObj = new Registry_Oper();
                regPath = "ZenvaTix\\DesktopCentral\\DCAgent\\ServerInfo";
                hstable = regOperObj.Enumerate_Key(regPath);
                http_oper httpObj = new http_oper();

                // DCServerProtocol decides which port value the non-cloud branch reads later:
                // "https" selects DCServerSecurePort and "http" selects DCServerPort. Any other
                // value leaves portKeyStrs null, so no entry matches at the port lookup and port
                // stays null. ipAdd keeps the protocol string and is passed unchanged into every
                // SyncAdd call below.
                foreach (DictionaryEntry hstableEntry in hstable) {

                    if (hstableEntry.Key.ToString() == "DCServerProtocol") {
                        ipAdd = hstableEntry.Value.ToString();
                        if (ipAdd == "https") {
                            portKeyStrs = "DCServerSecurePort";
                        } else if (ipAdd == "http") {
                            portKeyStrs = "DCServerPort";
                        }
                    }
                }


                // Only the exact value 1 selects the cloud checks; every other value runs the
                // checks against the last-accessed server names and addresses.
                if (global_data.isCloud == 1) {
                    // The body ends with break, so it runs at most once; if cancellation is
                    // already pending when the branch starts, nothing is checked and connected
                    // stays 0.
                    while (!http_dcbw.CancellationPending) {
                        bool execute_connectivity = true;

                        // Fallback port for the server row; it is replaced if the ServerInfo table
                        // holds DCServerPort.
                        port = "443";
                        connected = 0;

                        string serverNameString = "";
                        string serverError = "";
                        int serverErr = 0;
                        string cdnNameString = "";
                        string cdnErrString = "";
                        int cdnErr = 0;
                        string dsNameString = "";
                        string dsErrString = "";
                        int dsErr = 0;
                        // Fixed port given to both patch database rows; it is not read from the
                        // registry.
                        string dsPort = "443";

                        // The patch database names start from fixed defaults, unlike the other
                        // names, which start empty; these rows can therefore pass the non-empty
                        // name test even when no JSON entry sets a name.
                        string patchDB1NameStr = "patchdb.updates.example";
                        string patchDB1ErrStr = "";
                        int patchDB1Err = 0;
                        string patchDB2NameStr = "patchdatabase.updates.example";
                        string patchDB2ErrStr = "";
                        int patchDB2Err = 0;




                        regPath = "ZenvaTix\\DesktopCentral\\DCAgent";
                        string cdnServerName = string.Empty, cdnServerPort = string.Empty, cdnServerUrlPath = string.Empty;

                        // Both tables are read fresh from the agent key and its ServerInfo subkey
                        // with the reader created above, and both are cleared before the loop
                        // breaks.
                        Hashtable agentRegTable = regOperObj.Enumerate_Key(regPath);
                        Hashtable dcServerInfoTable = regOperObj.Enumerate_Key(regPath + @"\ServerInfo");

                        global_data.DownloadServerParams downloadServerParams = new global_data.DownloadServerParams();
                        
                        // Names are compared with ignoreCase set to true, so "cdnbaseurl" also
                        // matches; if a key occurs more than once in the table, the last one
                        // enumerated wins.
                        foreach (DictionaryEntry regEntry in agentRegTable)
                        {
                            if (string.Compare(regEntry.Key.ToString(), "CDNBaseUrl", true) == 0)
                            {
                                try
                                {
                                    Uri cdnBaseUrl = new Uri(regEntry.Value.ToString());
                                    cdnServerName = cdnBaseUrl.Host;
                                    if (cdnBaseUrl.Port == -1)
                                    {
                                        cdnServerPort = "443";
                                    }
                                    else
                                    {
                                        cdnServerPort = Convert.ToString(cdnBaseUrl.Port);
                                    }
                                    cdnServerUrlPath = cdnBaseUrl.PathAndQuery;
                                    cdnServerUrlPath = cdnServerUrlPath + "/agent/config.txt";
                                }
                                catch (Exception ex)
                                {
                                    cdnServerName = string.Empty;
                                    cdnServerPort = "443";
                                    cdnServerUrlPath = string.Empty;
                                }
                            }
                            // A value of "yes" in any letter case sets execute_connectivity to
                            // true, and any other value sets it false. If the value is absent, the
                            // default true set at the top of the pass stays. The patch database
                            // rows further down are added only when this flag is false.
                            if (string.Compare(regEntry.Key.ToString(), "EnableDistributionServer", true) == 0)
                            {
                                try
                                {
                                    if (string.Compare(regEntry.Value.ToString(), "yes", true) == 0)
                                    {
                                        execute_connectivity = true;
                                    }
                                    else
                                    {
                                        execute_connectivity = false;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    execute_connectivity = true;
                                }
                            }
                        }

                        // Fetch DC Server properties

                        foreach (DictionaryEntry dcServerDetials in dcServerInfoTable)
                        {
                            // peer_name is used only by the outer catch, which names the peer in
                            // its failure row.
                            if (string.Compare(dcServerDetials.Key.ToString(), "DCServerName", true) == 0)
                            {
                                try
                                {
                                    peer_name = dcServerDetials.Value.ToString();
                                }
                                catch (Exception ex)
                                {
                                    peer_name = string.Empty;
                                }
                            }
                            // Overrides the 443 default with the registered port, which is then
                            // shown on the server name row.
                            if (string.Compare(dcServerDetials.Key.ToString(), "DCServerPort", true) == 0)
                            {
                                try
                                {
                                    port = dcServerDetials.Value.ToString();
                                }
                                catch (Exception ex)
                                {
                                    port = "443";
                                }
                            }
                        }

                        Logger.USERMSG("isloadfromjson: {0}", global_data.IsLoadFromJson);
                        // False means the results are produced live through the service; true
                        // means they are read back from the loaded JSON, and the service is not
                        // contacted at all.
                        if (global_data.IsLoadFromJson == false)
                        {
                            if (global_data.isServiceRunning())
                            {
                                // The control code is sent to the service before the utility is
                                // queried with "-cloud", and the reply is parsed as a JSON object.
                                global_data.SendControlCodeToService(215);
                                string res = global_data.getResponseFromATTUtil("-cloud");
                                if (res != null)
                                {
                                    // If the reply is not a JSON object, the cast yields null:
                                    // connected stays 0 and none of the five entries is read.
                                    var jsonData = global_data.Parse(res) as Dictionary<string, object>;
                                    if (jsonData != null)
                                    {
                                        // Starts at 1 and is cleared by any present entry whose
                                        // ErrorCode is not 1, so success needs every reported
                                        // entry to pass. Example: server 1, CDN 1, download server
                                        // 3 leaves 0. Entries missing from the JSON do not count
                                        // against the result.
                                        connected = 1;

                                        Dictionary<string, object> serverNameDict = jsonData.ContainsKey("Server Name") ? jsonData["Server Name"] as Dictionary<string, object> : null;
                                        Dictionary<string, object> cdnServerJsonDict = jsonData.ContainsKey("CDN Server Name") ? jsonData["CDN Server Name"] as Dictionary<string, object> : null;
                                        Dictionary<string, object> dsServerJsonDict = jsonData.ContainsKey("Download Server Name") ? jsonData["Download Server Name"] as Dictionary<string, object> : null;
                                        Dictionary<string, object> patchDB1ServerNameDict = jsonData.ContainsKey("Patch DB1 Server Name") ? jsonData["Patch DB1 Server Name"] as Dictionary<string, object> : null;
                                        Dictionary<string, object> patchDB2ServerNameDict = jsonData.ContainsKey("Patch DB2 Server Name") ? jsonData["Patch DB2 Server Name"] as Dictionary<string, object> : null;




                                        if (serverNameDict != null)
                                        {
                                            // A missing Name or ErrorString becomes null, and a
                                            // missing ErrorCode becomes 0, which counts as a
                                            // failure. A non-numeric ErrorCode makes
                                            // Convert.ToInt32 throw into the outer catch.
                                            serverNameString = serverNameDict.ContainsKey("Name") ? serverNameDict["Name"] as string : null;
                                            serverError = serverNameDict.ContainsKey("ErrorString") ? (serverNameDict["ErrorString"] as string) : null;
                                            serverErr = serverNameDict.ContainsKey("ErrorCode") ? Convert.ToInt32(serverNameDict["ErrorCode"]) : 0;
                                            if (serverErr != 1)
                                            {
                                                connected = 0;
                                            }

                                        }
                                        if (cdnServerJsonDict != null)
                                        {
                                            cdnNameString = cdnServerJsonDict.ContainsKey("Name") ? cdnServerJsonDict["Name"] as string : null;
                                            cdnErrString = cdnServerJsonDict.ContainsKey("ErrorString") ? (cdnServerJsonDict["ErrorString"] as string) : null;
                                            cdnErr = cdnServerJsonDict.ContainsKey("ErrorCode") ? Convert.ToInt32(cdnServerJsonDict["ErrorCode"]) : 0;
                                            if (cdnErr != 1)
                                            {
                                                connected = 0;
                                            }
                                        }
                                        if (dsServerJsonDict != null)
                                        {
                                            dsNameString = dsServerJsonDict.ContainsKey("Name") ? dsServerJsonDict["Name"] as string : null;
                                            dsErrString = dsServerJsonDict.ContainsKey("ErrorString") ? (dsServerJsonDict["ErrorString"] as string) : null;
                                            dsErr = dsServerJsonDict.ContainsKey("ErrorCode") ? Convert.ToInt32(dsServerJsonDict["ErrorCode"]) : 0;
                                            if (dsErr != 1)
                                            {
                                                connected = 0;
                                            }
                                        }
                                        if (patchDB1ServerNameDict != null)
                                        {
                                            patchDB1NameStr = patchDB1ServerNameDict.ContainsKey("Name") ? patchDB1ServerNameDict["Name"] as string : null;
                                            patchDB1ErrStr = patchDB1ServerNameDict.ContainsKey("ErrorString") ? (patchDB1ServerNameDict["ErrorString"] as string) : null;
                                            patchDB1Err = patchDB1ServerNameDict.ContainsKey("ErrorCode") ? Convert.ToInt32(patchDB1ServerNameDict["ErrorCode"]) : 0;
                                            if (patchDB1Err != 1)
                                            {
                                                connected = 0;
                                            }
                                        }
                                        if (patchDB2ServerNameDict != null)
                                        {
                                            patchDB2NameStr = patchDB2ServerNameDict.ContainsKey("Name") ? patchDB2ServerNameDict["Name"] as string : null;
                                            patchDB2ErrStr = patchDB2ServerNameDict.ContainsKey("ErrorString") ? (patchDB2ServerNameDict["ErrorString"] as string) : null;
                                            patchDB2Err = patchDB2ServerNameDict.ContainsKey("ErrorCode") ? Convert.ToInt32(patchDB2ServerNameDict["ErrorCode"]) : 0;
                                            if (patchDB2Err != 1)
                                            {
                                                connected = 0;
                                            }
                                        }
                                    }
                                    

                                } else
                                {
                                    // With no reply, the same message becomes the overall error
                                    // and every per-host error string. The server, CDN and
                                    // download names stay empty, so those rows are skipped below.
                                    Logger.USERMSG("No response received from the TS Tool utility.");
                                    e.Result = "Failure";
                                    error_msg = "No response received from the TS Tool utility.";
                                    global_data.errors["dc"] = error_msg;
                                    connected = 0;

                                    serverError = error_msg;
                                    cdnErrString = error_msg;
                                    dsErrString = error_msg;
                                    patchDB1ErrStr = error_msg;
                                    patchDB2ErrStr = error_msg;
                                }
                            } else
                            {
                                // Same handling as an empty reply, but with the message for a
                                // stopped service; no control code is sent.
                                Logger.USERMSG("Service is not running; unable to verify EC Cloud connectivity.");
                                e.Result = "Failure";
                                error_msg = "Service is not running; unable to verify EC Cloud connectivity.";
                                global_data.errors["dc"] = error_msg;
                                connected = 0;

                                serverError = error_msg;
                                cdnErrString = error_msg;
                                dsErrString = error_msg;
                                patchDB1ErrStr = error_msg;
                                patchDB2ErrStr = error_msg;
                            }
                        } else
                        {
                            Logger.USERMSG("Loading DC Cloud connectivity results from JSON.");
                            // Saved mode reads each host's code and error text from the stored
                            // results. It does not fill the host name strings, so the server, CDN
                            // and download rows below are skipped because their names are empty.
                            // connected is 1 only when all five saved codes are 1.
                            serverErr = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerName", out serverError);
                            cdnErr = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "CDN Server Name", out cdnErrString);
                            dsErr = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Download Server Name", out dsErrString);
                            patchDB1Err = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Patch DB1 Server Name", out patchDB1ErrStr);
                            patchDB2Err = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Patch DB2 Server Name", out patchDB2ErrStr);
                            connected = (serverErr == 1 && cdnErr == 1 && dsErr == 1 && patchDB1Err == 1 && patchDB2Err == 1) ? 1 : 0;
                        }
                        
                        // EC server name resolution
                        if (!string.IsNullOrEmpty(serverNameString) && !http_dcbw.CancellationPending)
                        {
                            if (serverErr != 1)
                            {
                                global_data.dc_http.SyncAdd("Server Name", serverNameString, port, ipAdd, "Failed", serverError, global_data.GetDcCommunicationKbLinks(error_msg));
                            }
                            else
                            {
                                global_data.dc_http.SyncAdd("Server Name", serverNameString, port, ipAdd, "Successful", serverError);
                            }
                        }
                        // The CDN row shows the port taken from CDNBaseUrl instead of the server
                        // port.
                        if (!string.IsNullOrEmpty(cdnNameString) && !http_dcbw.CancellationPending)
                        {
                            if (cdnErr != 1)
                            {
                                global_data.dc_http.SyncAdd("CDN Server Name", cdnNameString, cdnServerPort, ipAdd, "Failed", cdnErrString, global_data.GetDcCommunicationKbLinks(error_msg));
                            }
                            else
                            {
                                global_data.dc_http.SyncAdd("CDN Server Name", cdnNameString, cdnServerPort, ipAdd, "Successful", cdnErrString);
                            }
                        }
                        // The download server row uses the port of the DownloadServerParams
                        // instance created at the start of this pass.
                        if (!string.IsNullOrEmpty(dsNameString) && !http_dcbw.CancellationPending)
                        {
                            if (dsErr != 1)
                            {
                                global_data.dc_http.SyncAdd("Download Server Name", dsNameString, downloadServerParams.port, ipAdd, "Failed", dsErrString, global_data.GetDcCommunicationKbLinks(error_msg));
                            }
                            else
                            {
                                global_data.dc_http.SyncAdd("Download Server Name", dsNameString, downloadServerParams.port, ipAdd, "Successful", dsErrString);
                            }
                        }

                        // The patch database rows are shown only when execute_connectivity is
                        // false and pmpordc is 1 or 2; both rows use the fixed dsPort.
                        if (!execute_connectivity)
                        {
                            if (global_data.pmpordc == 1 || global_data.pmpordc == 2)
                            {
                                if (!string.IsNullOrEmpty(patchDB1NameStr) && !http_dcbw.CancellationPending)
                                {
                                    if (patchDB1Err != 1)
                                    {
                                        global_data.dc_http.SyncAdd("Patch DB1 Server Name", patchDB1NameStr, dsPort, ipAdd, "Failed", patchDB1ErrStr, global_data.GetDcCommunicationKbLinks(error_msg));
                                    }
                                    else
                                    {
                                        global_data.dc_http.SyncAdd("Patch DB1 Server Name", patchDB1NameStr, dsPort, ipAdd, "Successful", patchDB1ErrStr);
                                    }
                                }
                                if (!string.IsNullOrEmpty(patchDB2NameStr) && !http_dcbw.CancellationPending)
                                {
                                    if (patchDB2Err != 1)
                                    {
                                        global_data.dc_http.SyncAdd("Patch DB2 Server Name", patchDB2NameStr, dsPort, ipAdd, "Failed", patchDB2ErrStr, global_data.GetDcCommunicationKbLinks(error_msg));
                                    }
                                    else
                                    {
                                        global_data.dc_http.SyncAdd("Patch DB2 Server Name", patchDB2NameStr, dsPort, ipAdd, "Successful", patchDB2ErrStr);
                                    }
                                }
                            }
                        }
                        

                        

                        // The tables are cleared, and break leaves the loop, so this branch never
                        // runs a second pass.
                        agentRegTable.Clear();
                        dcServerInfoTable.Clear();

                        break;
                    }
                } else {
                    // Per-check state for five checks. The codes are nullable, and a code that
                    // stays null never equals 1, so it is shown as failed. Any host whose name
                    // stays empty gets no row.
                    string rhost1 = "";
                    string rhost2 = "";
                    string rhost3 = "";
                    string rhost4 = "";
                    string rhost5 = "";
                    string rerr1 = "";
                    string rerr2 = "";
                    string rerr3 = "";
                    string rerr4 = "";
                    string rerr5 = "";
                    int? err1 = null;
                    int? err2 = null;
                    int? err3 = null;
                    int? err4 = null;
                    int? err5 = null;
                    string iInfo = "";

                    // Single pass like the cloud loop; the break at its end means cancellation is
                    // checked only on entry and again before each row.
                    while (!http_dcbw.CancellationPending) {
                        foreach (DictionaryEntry hstableEntry in hstable) {
                            // An isDSRouteEnabled of exactly "true" (a case-sensitive Equals)
                            // takes the peer name from DistributionLastAccessName; any other value
                            // takes it from DCLastAccessName.
                            if (global_data.isDSRouteEnabled.Equals("true")) {
                                if (hstableEntry.Key.ToString() == "DistributionLastAccessName") {
                                    peer_name = hstableEntry.Value.ToString();
                                }
                            } else {
                                if (hstableEntry.Key.ToString() == "DCLastAccessName") {
                                    peer_name = hstableEntry.Value.ToString();
                                }
                            }

                            // The port comes from whichever value the protocol check selected
                            // earlier; when portKeyStrs is null this never matches, and port keeps
                            // its previous value.
                            if (hstableEntry.Key.ToString() == portKeyStrs) {
                                port = hstableEntry.Value.ToString();
                            }
                        }
                        Logger.USERMSG("isloadfromjson: {0}", global_data.IsLoadFromJson);
                        if (global_data.IsLoadFromJson == false) {
                            if (global_data.isServiceRunning()) {
                                // Same order as the cloud path, but with control code 213 and the
                                // "-dc" argument to the utility.
                                global_data.SendControlCodeToService(213);
                                string res = global_data.getResponseFromATTUtil("-dc");
                                if (res != null) {
                                    var jsonData = global_data.Parse(res) as Dictionary<string, object>;
                                    if (jsonData != null) {
                                        // Each of the five entries adds 1 to connected only when
                                        // its ErrorCode is exactly 1. Example: three passing
                                        // entries out of five give 3, which later yields
                                        // "Success".
                                        Dictionary<string, object> retDict = jsonData.ContainsKey("DCLastAccessName") ? jsonData["DCLastAccessName"] as Dictionary<string, object> : null;
                                        Dictionary<string, object> errDict = jsonData.ContainsKey("DCServerName") ? jsonData["DCServerName"] as Dictionary<string, object> : null;
                                        Dictionary<string, object> ipDict = jsonData.ContainsKey("DCServerIPAddress") ? jsonData["DCServerIPAddress"] as Dictionary<string, object> : null;
                                        Dictionary<string, object> flatNameDict = jsonData.ContainsKey("DCServerFlatName") ? jsonData["DCServerFlatName"] as Dictionary<string, object> : null;
                                        Dictionary<string, object> ipDict2 = jsonData.ContainsKey("DCServerSecIPAddress") ? jsonData["DCServerSecIPAddress"] as Dictionary<string, object> : null;
                                        if (retDict != null) {
                                            rhost1 = retDict.ContainsKey("Name") ? retDict["Name"] as string : null;
                                            rerr1 = retDict.ContainsKey("ErrorString") ? retDict["ErrorString"] as string : null;
                                            // A missing ErrorCode becomes 0, so the entry counts
                                            // as failed both in connected and in the row shown
                                            // below.
                                            err1 = retDict.ContainsKey("ErrorCode") ? Convert.ToInt32(retDict["ErrorCode"]) : new Nullable<int>(0);
                                            if (err1 == 1) {
                                                connected += (int)err1;
                                            }
                                        }
                                        if (errDict != null) {
                                            rhost2 = errDict.ContainsKey("Name") ? errDict["Name"] as string : null;
                                            rerr2 = errDict.ContainsKey("ErrorString") ? errDict["ErrorString"] as string : null;
                                            err2 = errDict.ContainsKey("ErrorCode") ? Convert.ToInt32(errDict["ErrorCode"]) : new Nullable<int>(0);
                                            if (err2 == 1) {
                                                connected += (int)err2;
                                            }
                                        }
                                        if (ipDict != null) {
                                            rhost3 = ipDict.ContainsKey("Name") ? ipDict["Name"] as string : null;
                                            rerr3 = ipDict.ContainsKey("ErrorString") ? ipDict["ErrorString"] as string : null;
                                            err3 = ipDict.ContainsKey("ErrorCode") ? Convert.ToInt32(ipDict["ErrorCode"]) : new Nullable<int>(0);
                                            if (err3 == 1) {
                                                connected += (int)err3;
                                            }
                                        }
                                        if (flatNameDict != null) {
                                            rhost4 = flatNameDict.ContainsKey("Name") ? flatNameDict["Name"] as string : null;
                                            rerr4 = flatNameDict.ContainsKey("ErrorString") ? flatNameDict["ErrorString"] as string : null;
                                            err4 = flatNameDict.ContainsKey("ErrorCode") ? Convert.ToInt32(flatNameDict["ErrorCode"]) : new Nullable<int>(0);
                                            if (err4 == 1) {
                                                connected += (int)err4;
                                            }
                                        }
                                        if (ipDict2 != null) {
                                            rhost5 = ipDict2.ContainsKey("Name") ? ipDict2["Name"] as string : null;
                                            rerr5 = ipDict2.ContainsKey("ErrorString") ? ipDict2["ErrorString"] as string : null;
                                            err5 = ipDict2.ContainsKey("ErrorCode") ? Convert.ToInt32(ipDict2["ErrorCode"]) : new Nullable<int>(0);
                                            if (err5 == 1) {
                                                connected += (int)err5;
                                            }
                                        }
                                    }
                                } else {
                                    // With no reply, every check gets this message as its error
                                    // text. No host names are filled in, so no rows are added
                                    // below.
                                    Logger.USERMSG("No response received from the TS Tool utility.");
                                    e.Result = "Failure";
                                    error_msg = "No response received from the TS Tool utility.";
                                    global_data.errors["dc"] = error_msg;
                                    connected = 0;

                                    rerr1 = error_msg;
                                    rerr2 = error_msg;
                                    rerr3 = error_msg;
                                    rerr4 = error_msg;
                                    rerr5 = error_msg;
                                }
                            } else {
                                // A stopped service is handled the same way, with its own message;
                                // the utility is not queried.
                                Logger.USERMSG("Service is not running; unable to verify DC connectivity.");
                                e.Result = "Failure";
                                error_msg = "Service is not running; unable to verify DC connectivity.";
                                global_data.errors["dc"] = error_msg;
                                connected = 0;

                                rerr1 = error_msg;
                                rerr2 = error_msg;
                                rerr3 = error_msg;
                                rerr4 = error_msg;
                                rerr5 = error_msg;
                            }
                        } else {
                            Logger.USERMSG("Loading DC connectivity results from JSON.");
                            // Saved mode fills only the codes and error texts. connected is the
                            // number of codes equal to 1, from 0 to 5. The host names stay empty,
                            // so the rows below are skipped.
                            err1 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCLastAccessName", out rerr1);
                            err2 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerName", out rerr2);
                            err3 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerIPAddress", out rerr3);
                            err4 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerFlatName", out rerr4);
                            err5 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerSecIPAddress", out rerr5);
                            connected = (err1 == 1 ? 1 : 0) + (err2 == 1 ? 1 : 0) + (err3 == 1 ? 1 : 0) + (err4 == 1 ? 1 : 0) + (err5 == 1 ? 1 : 0);
                        }
                        

                        // UI update only
                        if (!string.IsNullOrEmpty(rhost1) && !http_dcbw.CancellationPending) {
                            iInfo = "DCLastAccessName";
                            if (err1 == 1) {
                                global_data.dc_http.SyncAdd(iInfo, rhost1, port, ipAdd, "Success", rerr1);
                            } else {
                                global_data.dc_http.SyncAdd(iInfo, rhost1, port, ipAdd, "Failed", rerr1, global_data.GetDcCommunicationKbLinks(rerr1));
                            }
                        }
                        if (!string.IsNullOrEmpty(rhost2) && !http_dcbw.CancellationPending) {
                            iInfo = "DCServerName";
                            if (err2 == 1) {
                                global_data.dc_http.SyncAdd(iInfo, rhost2, port, ipAdd, "Success", rerr2);
                            } else {
                                global_data.dc_http.SyncAdd(iInfo, rhost2, port, ipAdd, "Failed", rerr2, global_data.GetDcCommunicationKbLinks(rerr2));
                            }
                        }
                        if (!string.IsNullOrEmpty(rhost3) && !http_dcbw.CancellationPending) {
                            iInfo = "DCServerIPAddress";
                            if (err3 == 1) {
                                global_data.dc_http.SyncAdd(iInfo, rhost3, port, ipAdd, "Success", rerr3);
                            } else {
                                global_data.dc_http.SyncAdd(iInfo, rhost3, port, ipAdd, "Failed", rerr3, global_data.GetDcCommunicationKbLinks(rerr3));
                            }
                        }
                        if (!string.IsNullOrEmpty(rhost4) && !http_dcbw.CancellationPending) {
                            iInfo = "DCServerFlatName";
                            if (err4 == 1) {
                                global_data.dc_http.SyncAdd(iInfo, rhost4, port, ipAdd, "Success", rerr4);
                            } else {
                                global_data.dc_http.SyncAdd(iInfo, rhost4, port, ipAdd, "Failed", rerr4, global_data.GetDcCommunicationKbLinks(rerr4));
                            }
                        }
                        if (!string.IsNullOrEmpty(rhost5) && !http_dcbw.CancellationPending) {
                            iInfo = "DCServerSecIPAddress";
                            if (err5 == 1) {
                                global_data.dc_http.SyncAdd(iInfo, rhost5, port, ipAdd, "Success", rerr5);
                            } else {
                                global_data.dc_http.SyncAdd(iInfo, rhost5, port, ipAdd, "Failed", rerr5, global_data.GetDcCommunicationKbLinks(rerr5));
                            }
                        }
                        // Ends the single pass; control continues with the shared result check
                        // below.
                        break;
                    }
                }

                // The overall message is replaced only while it still reads "Unknown". The failure
                // paths above have already written their own message, and when error_msg is null
                // the generic text is used instead.
                if (connected == 0) {
                    e.Result = "Failure";
                    if (global_data.errors["dc"] == "Unknown") {
                        global_data.errors["dc"] = error_msg ?? "The attempt to connect to the server failed.";
                    }
                } else {
                    e.Result = "Success";
                }

                // Empties the ServerInfo table, which both branches read in this run.
                hstable.Clear();
            } catch (Exception) {
                // Any exception ends the scan as "Failure". error_msg is copied into this.error,
                // and a single failed row is added through the overload that takes peer_name
                // instead of a label.
                e.Result = "Failure";
                this.error = error_msg;
                global_data.dc_http.SyncAdd(peer_name, port, ipAdd, "Failed", error_msg);
            }
        }//* End of http_dcDoWork 

        /// <summary>
        /// Result is read only when the run was neither cancelled nor faulted, because
        /// RunWorkerCompletedEventArgs.Result throws in those cases. Any string other than the two
        /// known ones leaves this.Result unchanged.
        /// </summary>
        private void http_dcbw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e) {
            if (!e.Cancelled && e.Error == null) {
                if (e.Result.ToString() == "Success") {
                    this.Result = "Success";
                } else if (e.Result.ToString() == "Failure") {
                    this.Result = "Failure";
                }
            }
        }

        /// <summary>
        /// this.Result is the handoff: the loop waits until it holds "Success", "Failure" or
        /// "Disabled", passes that value on as e.Result, and resets the field to null so a later
        /// run does not pick up a stale status.
        /// </summary>
        private void http_distWorker_DoWork(object Sender, DoWorkEventArgs e) {
            try {
                // Set before the worker starts, because CancelAsync on a worker without
                // cancellation support throws InvalidOperationException. RunWorkerAsync also
                // throws if the worker is still busy, and that exception reaches the catch below.
                this.http_distbw.WorkerSupportsCancellation = true;
                this.http_distbw.RunWorkerAsync();

                while (true) {
                    if (!http_distWorker.CancellationPending) {
                        if (this.Result == "Success") {
                            e.Result = "Success";
                            this.Result = null;
                            break;
                        } else if (this.Result == "Failure") {
                            e.Result = "Failure";
                            this.Result = null;
                            break;
                        } else if (this.Result == "Disabled") {
                            e.Result = "Disabled";
                            this.Result = null;
                            break;
                        } else {
                            // Polls twice per second with no time limit, so this worker ends only
                            // when a known status arrives or cancellation is requested.
                            Thread.Sleep(500);
                        }
                    } else {
                        // Marks the run as cancelled, so the completion handler takes its
                        // Cancelled branch, and passes the cancellation on to the inner worker.
                        e.Cancel = true;
                        this.http_distbw.CancelAsync();
                        break;
                    }
                }
            } catch (Exception ex) {
                // Exceptions are logged and the run is reported as "Failure".
                Logger.USERMSG(ex.Message);
                // Any exception ends this run as "Failure", which the completion handler shows as
                // a failed "dist" check.
                e.Result = "Failure";
            }
        }
        /// <summary>
        /// Status changes happen only while global_data.is_stopped is "no". After a cancelled run,
        /// only the inner worker is cancelled again, and the scan does not move on to the next
        /// component.
        /// </summary>
        private void http_distWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e) {
            if (e.Cancelled)
            {
                this.http_distbw.CancelAsync();
            } else if (e.Result.ToString() == "Success") {
                // A successful check marks the component available. If dist_dnsWarning is set, it
                // records the "Check DNS Mapping" warning and shows "Warning"; otherwise it shows
                // "Success". The scan then continues.
                if (global_data.is_stopped == "no") {
                    global_data.dist_isavailable = "yes";
                    if (global_data.dist_dnsWarning) {
                        global_data.warnings["dist"] = "Check DNS Mapping";
                        this.update_treeViewIconValue("dist", "Warning");
                        this.update_result_inUI("dist", "Warning");
                    } else if (!global_data.dist_dnsWarning) {
                        this.update_treeViewIconValue("dist", "Success");
                        this.update_result_inUI("dist", "Success");
                    }
                    this.scan_nextComponent();
                }
            } else if (e.Result.ToString() == "Failure") {
                // A failure still marks the component available, shows "Failed" in both the result
                // pane and the tree, and continues the scan.
                if (global_data.is_stopped == "no") {
                    global_data.dist_isavailable = "yes";
                    this.update_result_inUI("dist", "Failed");
                    this.update_treeViewIconValue("dist", "Failed");
                    this.scan_nextComponent();
                }
            } else if (e.Result.ToString() == "Disabled") {
                // "Disabled" marks the component unavailable and continues the scan without
                // changing the "dist" icon or result text.
                if (global_data.is_stopped == "no") {
                    global_data.dist_isavailable = "no";
                    this.scan_nextComponent();
                }
            }
        }
    }
}
