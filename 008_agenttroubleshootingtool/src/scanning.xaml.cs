/*
 * Runs the server-connectivity checks of the scan window on background workers. http_dcbw_DoWork
 * reads the agent's registry settings. It then gets per-server results, either live by sending a
 * control code to the agent service and parsing the JSON returned by getResponseFromATTUtil, or
 * from saved results. It adds a row to global_data.dc_http for each named server and reports
 * "Success" or "Failure", which http_dcbw_RunCompleted copies into the shared Result field.
 * http_distWorker_DoWork starts http_distbw and polls Result every half second while holding
 * ScanSteps.ServiceAnswerLock. http_distWorker_RunCompleted turns that outcome into availability
 * flags and UI status, then advances the scan.
 */
namespace agent_troubleshooting_tool
{
    public partial class scanning : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Runs on the http_dcbw worker thread. global_data.isCloud chooses between the cloud and
        /// on-premises paths. Both paths add dc_http rows and end by setting e.Result to "Success"
        /// or "Failure" from ret_value. Any exception in the body goes to the final catch. One
        /// example is a non-numeric ErrorCode that makes Convert.ToInt32 throw.
        /// </summary>
        private void http_dcbw_DoWork(object Sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // IP, port and proto are declared outside the try so the catch can report whatever was
            // read before a failure. Each one stays null if its registry value was never found.
            string IP = null;
            string port = null;
            string proto = null;
            // err is set only on the service-not-running and no-reply paths. Elsewhere it stays
            // null, and the final failure branch then falls back to a generic message.
            string err = null;
            // The meaning of ret_value differs by path. The cloud path starts it at 1 and drops it
            // to 0 on any code 0, while the on-premises path counts the codes equal to 1. On both
            // paths, 0 at the end means Failure.
            int ret_value;
            Registry_Oper reg;
            string keypath;
            System.Collections.Hashtable ret_hash;
            string proxyset = null;
            string dckey;
            bool isDSEnabled;
            // Name, error string and code for each cloud server. Each group is reset at the top of
            // the cloud loop, then filled from the service reply or from saved results.
            string errMsg_tcp = "", inCloudDC = "";
            int ret_valueDC_tcp = 0;
            string errMsg_tcpCDN = "", inCloudDCCDN = "";
            int ret_valueDCCDN_tcp = 0;
            int ret_valueDCPatch1_tcp = 0, ret_valueDCPatch2_tcp = 0;
            string strErrorPatch2 = "", strErrorPatch1 = "";
            string dlserver = "", dlErrorString_defined = "";
            int ret_valueDownload_tcp = 0;

            try
            {

                // Starting at 0 makes the on-premises path, which only adds to ret_value, fail
                // unless some server reports code 1. It also makes the cloud path fail if
                // cancellation is already pending before its loop body runs.
                ret_value = 0;
                proxyset = null;
                reg = new agent_troubleshooting_tool.Registry_Oper();
                keypath = @"ZenvaTix\DesktopCentral\DCAgent";
                ret_hash = reg.Enumerate_Key(keypath, "Proxy");
                string id = null;
                foreach (System.Collections.DictionaryEntry de in ret_hash)
                {
                    // The value is lowercased first, so "Yes" and "YES" also satisfy the "yes"
                    // test below.
                    if (de.Key.ToString() == "ProxyEnabled") proxyset = de.Value.ToString().ToLower();
                }
                if (proxyset == "yes")
                {
                    foreach (System.Collections.DictionaryEntry de in ret_hash)
                    {
                        if (de.Key.ToString() == "ProxyServerName") id = de.Value.ToString();
                        if (de.Key.ToString() == "ProxyUserName") id = de.Value.ToString();
                        if (de.Key.ToString() == "ProxyByPass") id = de.Value.ToString();
                    }
                }
                ret_hash.Clear();

                dckey = null;
                reg = new agent_troubleshooting_tool.Registry_Oper();
                keypath = @"ZenvaTix\DesktopCentral\DCAgent\ServerInfo";
                // These ServerInfo values feed both paths: the protocol picked here, and on the
                // on-premises path the last-access name and port read inside the loop.
                ret_hash = reg.Enumerate_Key(keypath);
                agent_troubleshooting_tool.http_oper ho = new agent_troubleshooting_tool.http_oper();
                foreach (System.Collections.DictionaryEntry de in ret_hash)
                {
                    // dckey names the registry value holding the port for the protocol. The
                    // protocol test is case-sensitive, so any value other than exactly "http" or
                    // "https" leaves dckey null. In that case the on-premises loop never matches a
                    // port key and port stays null.
                    if (de.Key.ToString() == "DCServerProtocol")
                    {
                        proto = de.Value.ToString();
                        if (proto == "https") dckey = "DCServerSecurePort";
                        else if (proto == "http") dckey = "DCServerPort";
                    }
                }

                // The cloud path checks the CDN, download and patch DB servers as well as the main
                // server.
                if (global_data.isCloud == 1)
                {
                    // The loop body always ends in break, so it runs at most once. The while
                    // condition only decides whether the check runs at all when cancellation is
                    // already requested.
                    while (!http_dcbw.CancellationPending)
                    {
                        // Every per-server value is reset here. isDSEnabled defaults to true,
                        // which keeps the patch DB rows hidden unless the registry disables the
                        // distribution server.
                        isDSEnabled = true;
                        port = "443";
                        ret_value = 1;
                        inCloudDC = "";
                        errMsg_tcp = "";
                        ret_valueDC_tcp = 0;
                        dlserver = "";
                        dlErrorString_defined = "";
                        ret_valueDownload_tcp = 0;
                        inCloudDCCDN = "";
                        errMsg_tcpCDN = "";
                        ret_valueDCCDN_tcp = 0;
                        // The patch DB names start as fixed host names and keep them unless a
                        // reply section replaces them. Both patch rows use port 443 from
                        // porttestpatplan.
                        string patchdb1 = "patchdb.vendor.example";
                        strErrorPatch1 = "";
                        ret_valueDCPatch1_tcp = 0;
                        string porttestpatplan = "443", patchdb2 = "patchdatabase.vendor.example", cdn_server = "", cdnvport = "", url = "";
                        strErrorPatch2 = "";
                        ret_valueDCPatch2_tcp = 0;
                        reg = new Registry_Oper();
                        keypath = @"ZenvaTix\DesktopCentral\DCAgent";
                        // Both the agent key and its ServerInfo subkey are read again on each pass
                        // rather than reusing ret_hash.
                        System.Collections.Hashtable agentinfo = reg.Enumerate_Key(keypath);
                        System.Collections.Hashtable serverinfo = reg.Enumerate_Key(keypath + @"\ServerInfo");
                        global_data.DownloadServerParams _downloadServer = new global_data.DownloadServerParams();
                        foreach (System.Collections.DictionaryEntry values in agentinfo)
                        {
                            // Keys are compared case-insensitively inside the cloud loop, unlike
                            // the exact comparisons made outside it.
                            if (string.Compare(values.Key.ToString(), "CDNBaseUrl", true) == 0)
                            {
                                try
                                {
                                    // For an https URL with no explicit port, Uri.Port already
                                    // returns 443. -1 is returned only for a scheme with no known
                                    // default port, and that case is also mapped to 443.
                                    System.Uri uri = new System.Uri(values.Value.ToString());
                                    cdn_server = uri.Host;
                                    if (uri.Port == -1)
                                    {
                                        cdnvport = "443";
                                    }
                                    else
                                    {
                                        cdnvport = System.Convert.ToString(uri.Port);
                                    }
                                    url = uri.PathAndQuery;
                                    url += "/agent/config.txt";
                                }
                                catch (global::System.Exception)
                                {
                                    cdn_server = string.Empty;
                                    cdnvport = "443";
                                    url = string.Empty;
                                }
                            }

                            if (string.Compare(values.Key.ToString(), "EnableDistributionServer", true) == 0)
                            {
                                try
                                {
                                    // Any value other than a case-insensitive "yes" disables the
                                    // distribution server. If the key is absent, isDSEnabled keeps
                                    // its default of true.
                                    if (string.Compare(values.Value.ToString(), "yes", true) == 0)
                                    {
                                        isDSEnabled = true;
                                    }
                                    else
                                    {
                                        isDSEnabled = false;
                                    }
                                }
                                catch (global::System.Exception)
                                {
                                    // Value.ToString() throws here only for a null value, and that
                                    // case is treated as enabled.
                                    isDSEnabled = true;
                                }
                            }

                        }
                        foreach (System.Collections.DictionaryEntry values in serverinfo)
                        {
                            if (string.Compare(values.Key.ToString(), "DCServerName", true) == 0)
                            {
                                try
                                {
                                    // On the cloud path IP is used only by the outer catch. The
                                    // rows below show the names taken from the service reply.
                                    IP = values.Value.ToString();
                                }
                                catch (global::System.Exception)
                                {
                                    IP = string.Empty;
                                }
                            }
                            if (string.Compare(values.Key.ToString(), "DCServerPort", true) == 0)
                            {
                                try
                                {
                                    // This port is the one shown in the Server Name row. It stays
                                    // 443 when ServerInfo has no DCServerPort value.
                                    port = values.Value.ToString();
                                }
                                catch (global::System.Exception)
                                {
                                    port = "443";
                                }
                            }
                        }
                        Logger.USERMSG("isloadfromjson: {0}", new object[1] { agent_troubleshooting_tool.global_data.IsLoadFromJson });
                        // IsLoadFromJson chooses between a live check through the agent service
                        // and previously saved results.
                        if (!agent_troubleshooting_tool.global_data.IsLoadFromJson)
                        {
                            if (agent_troubleshooting_tool.global_data.isServiceRunning())
                            {
                                // The control code is sent before the reply is read. The cloud
                                // path pairs code 215 with the "-cloud" argument, while the
                                // on-premises path pairs 213 with "-dc".
                                agent_troubleshooting_tool.global_data.SendControlCodeToService(215);
                                string cloudRes = agent_troubleshooting_tool.global_data.getResponseFromATTUtil("-cloud");
                                if (cloudRes != null)
                                {
                                    // If the reply does not parse into a dictionary, no section is
                                    // read. No rows are added, and ret_value keeps its value of 1.
                                    var cloudJson = agent_troubleshooting_tool.global_data.Parse(cloudRes) as System.Collections.Generic.Dictionary<string, object>;
                                    if (cloudJson != null)
                                    {
                                        // Each section is looked up by its display key and must be
                                        // a JSON object. A missing key, or a value that is not an
                                        // object, leaves the section null, and that server is
                                        // skipped entirely.
                                        var serverNameSection = cloudJson.ContainsKey("Server Name") ? cloudJson["Server Name"] as System.Collections.Generic.Dictionary<string, object> : null;
                                        var cdnServerSection = cloudJson.ContainsKey("CDN Server Name") ? cloudJson["CDN Server Name"] as System.Collections.Generic.Dictionary<string, object> : null;
                                        var downloadServerSection = cloudJson.ContainsKey("Download Server Name") ? cloudJson["Download Server Name"] as System.Collections.Generic.Dictionary<string, object> : null;
                                        var patchDb1Section = cloudJson.ContainsKey("Patch DB1 Server Name") ? cloudJson["Patch DB1 Server Name"] as System.Collections.Generic.Dictionary<string, object> : null;
                                        var patchDb2Section = cloudJson.ContainsKey("Patch DB2 Server Name") ? cloudJson["Patch DB2 Server Name"] as System.Collections.Generic.Dictionary<string, object> : null;

                                        if (serverNameSection != null)
                                        {
                                            // Inside a section, a missing Name or ErrorString
                                            // becomes null and a missing ErrorCode counts as 0.
                                            // Convert.ToInt32 accepts numbers of any numeric type
                                            // and numeric strings. A non-numeric string throws
                                            // into the outer catch.
                                            inCloudDC = serverNameSection.ContainsKey("Name") ? serverNameSection["Name"] as string : null;
                                            errMsg_tcp = serverNameSection.ContainsKey("ErrorString") ? serverNameSection["ErrorString"] as string : null;
                                            ret_valueDC_tcp = serverNameSection.ContainsKey("ErrorCode") ? System.Convert.ToInt32(serverNameSection["ErrorCode"]) : 0;
                                            // A code of 0 in any present section fails the whole
                                            // cloud check. For example, codes 1, 1, 0, 1, 1 leave
                                            // ret_value at 0 and give "Failure". A code such as 2
                                            // marks only its own row as Failed and leaves
                                            // ret_value at 1.
                                            if (ret_valueDC_tcp == 0) ret_value = 0;
                                        }
                                        if (cdnServerSection != null)
                                        {
                                            inCloudDCCDN = cdnServerSection.ContainsKey("Name") ? cdnServerSection["Name"] as string : null;
                                            errMsg_tcpCDN = cdnServerSection.ContainsKey("ErrorString") ? cdnServerSection["ErrorString"] as string : null;
                                            ret_valueDCCDN_tcp = cdnServerSection.ContainsKey("ErrorCode") ? System.Convert.ToInt32(cdnServerSection["ErrorCode"]) : 0;
                                            if (ret_valueDCCDN_tcp == 0) ret_value = 0;
                                        }
                                        if (downloadServerSection != null)
                                        {
                                            dlserver = downloadServerSection.ContainsKey("Name") ? downloadServerSection["Name"] as string : null;
                                            dlErrorString_defined = downloadServerSection.ContainsKey("ErrorString") ? downloadServerSection["ErrorString"] as string : null;
                                            ret_valueDownload_tcp = downloadServerSection.ContainsKey("ErrorCode") ? System.Convert.ToInt32(downloadServerSection["ErrorCode"]) : 0;
                                            if (ret_valueDownload_tcp == 0) ret_value = 0;
                                        }
                                        if (patchDb1Section != null)
                                        {
                                            // A Patch DB section without a Name replaces the
                                            // default host with null, which hides that row below.
                                            patchdb1 = patchDb1Section.ContainsKey("Name") ? patchDb1Section["Name"] as string : null;
                                            strErrorPatch1 = patchDb1Section.ContainsKey("ErrorString") ? patchDb1Section["ErrorString"] as string : null;
                                            ret_valueDCPatch1_tcp = patchDb1Section.ContainsKey("ErrorCode") ? System.Convert.ToInt32(patchDb1Section["ErrorCode"]) : 0;
                                            if (ret_valueDCPatch1_tcp == 0) ret_value = 0;
                                        }
                                        if (patchDb2Section != null)
                                        {
                                            patchdb2 = patchDb2Section.ContainsKey("Name") ? patchDb2Section["Name"] as string : null;
                                            strErrorPatch2 = patchDb2Section.ContainsKey("ErrorString") ? patchDb2Section["ErrorString"] as string : null;
                                            ret_valueDCPatch2_tcp = patchDb2Section.ContainsKey("ErrorCode") ? System.Convert.ToInt32(patchDb2Section["ErrorCode"]) : 0;
                                            if (ret_valueDCPatch2_tcp == 0) ret_value = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    // With no reply, every error string is set to err and
                                    // ret_value to 0. The names stay empty, so no rows are added.
                                    // errors["dc"] already holds err, so the final branch leaves
                                    // it as it is.
                                    Logger.USERMSG("No response received from the TS Tool utility.");
                                    e.Result = "Failure";
                                    err = "No response received from the TS Tool utility.";
                                    agent_troubleshooting_tool.global_data.errors["dc"] = err;
                                    ret_value = 0;
                                    errMsg_tcp = err;
                                    errMsg_tcpCDN = err;
                                    dlErrorString_defined = err;
                                    strErrorPatch1 = err;
                                    strErrorPatch2 = err;
                                }
                            }
                            else
                            {
                                // Handled like the no-reply case, but with its own message.
                                Logger.USERMSG("Service is not running; unable to verify EC Cloud connectivity.");
                                e.Result = "Failure";
                                err = "Service is not running; unable to verify EC Cloud connectivity.";
                                agent_troubleshooting_tool.global_data.errors["dc"] = err;
                                ret_value = 0;
                                errMsg_tcp = err;
                                errMsg_tcpCDN = err;
                                dlErrorString_defined = err;
                                strErrorPatch1 = err;
                                strErrorPatch2 = err;
                            }
                        }
                        else
                        {
                            Logger.USERMSG("Loading DC Cloud connectivity results from JSON.");
                            // On this path only the codes and error strings are loaded from the
                            // saved results. The names are left as reset above, and a saved code 0
                            // fails the check as on the live path.
                            ret_valueDC_tcp = agent_troubleshooting_tool.global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerName", out errMsg_tcp);
                            ret_valueDCCDN_tcp = agent_troubleshooting_tool.global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "CDN Server Name", out errMsg_tcpCDN);
                            ret_valueDownload_tcp = agent_troubleshooting_tool.global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Download Server Name", out dlErrorString_defined);
                            ret_valueDCPatch1_tcp = agent_troubleshooting_tool.global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Patch DB1 Server Name", out strErrorPatch1);
                            ret_valueDCPatch2_tcp = agent_troubleshooting_tool.global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Patch DB2 Server Name", out strErrorPatch2);
                            // A saved code of 0 fails the check here too. On this path only the
                            // patch DB names still hold values, so only patch rows can be added,
                            // and only under the distribution-server condition below.
                            if (ret_valueDC_tcp == 0 || ret_valueDCCDN_tcp == 0 || ret_valueDownload_tcp == 0 || ret_valueDCPatch1_tcp == 0 || ret_valueDCPatch2_tcp == 0) ret_value = 0;
                        }
                        // A row is added only when its server name is non-empty and cancellation
                        // has not been requested. Only code 1 counts as reachable, and 0, 2 or any
                        // other code produces a "Failed" row.
                        if (!string.IsNullOrEmpty(inCloudDC) && !http_dcbw.CancellationPending)
                        {
                            if (ret_valueDC_tcp != 1)
                            {
                                // Cloud rows use the status text "Successful", while on-premises
                                // rows use "Success". Anything that matches on this text must
                                // handle both.
                                global_data.dc_http.SyncAdd("Server Name", inCloudDC, port, proto, "Failed", errMsg_tcp, global_data.GetDcCommunicationKbLinks(err));
                            }
                            else
                            {
                                global_data.dc_http.SyncAdd("Server Name", inCloudDC, port, proto, "Successful", errMsg_tcp);
                            }
                        }
                        if (!string.IsNullOrEmpty(inCloudDCCDN) && !http_dcbw.CancellationPending)
                        {
                            if (ret_valueDCCDN_tcp != 1)
                            {
                                // The CDN row shows cdnvport, taken from CDNBaseUrl, rather than
                                // the ServerInfo port.
                                global_data.dc_http.SyncAdd("CDN Server Name", inCloudDCCDN, cdnvport, proto, "Failed", errMsg_tcpCDN, global_data.GetDcCommunicationKbLinks(err));
                            }
                            else
                            {
                                global_data.dc_http.SyncAdd("CDN Server Name", inCloudDCCDN, cdnvport, proto, "Successful", errMsg_tcpCDN);
                            }
                        }
                        if (!string.IsNullOrEmpty(dlserver) && !http_dcbw.CancellationPending)
                        {
                            if (ret_valueDownload_tcp != 1)
                            {
                                // The port comes from a newly constructed DownloadServerParams,
                                // and nothing in this method assigns it.
                                global_data.dc_http.SyncAdd("Download Server Name", dlserver, _downloadServer.port, proto, "Failed", dlErrorString_defined, global_data.GetDcCommunicationKbLinks(err));
                            }
                            else
                            {
                                global_data.dc_http.SyncAdd("Download Server Name", dlserver, _downloadServer.port, proto, "Successful", dlErrorString_defined);
                            }
                        }
                        // Patch DB rows appear only when the distribution server is disabled and
                        // pmpordc is 1 or 2. Their codes still change ret_value above even when
                        // the rows are not shown.
                        if (!isDSEnabled)
                        {
                            if (global_data.pmpordc == 1 || global_data.pmpordc == 2)
                            {
                                if (!string.IsNullOrEmpty(patchdb1) && !http_dcbw.CancellationPending)
                                {
                                    if (ret_valueDCPatch1_tcp != 1)
                                    {
                                        global_data.dc_http.SyncAdd("Patch DB1 Server Name", patchdb1, porttestpatplan, proto, "Failed", strErrorPatch1, global_data.GetDcCommunicationKbLinks(err));
                                    }
                                    else
                                    {
                                        global_data.dc_http.SyncAdd("Patch DB1 Server Name", patchdb1, porttestpatplan, proto, "Successful", strErrorPatch1);
                                    }
                                }

                                if (!string.IsNullOrEmpty(patchdb2) && !http_dcbw.CancellationPending)
                                {
                                    if (ret_valueDCPatch2_tcp != 1)
                                    {
                                        global_data.dc_http.SyncAdd("Patch DB2 Server Name", patchdb2, porttestpatplan, proto, "Failed", strErrorPatch2, global_data.GetDcCommunicationKbLinks(err));
                                    }
                                    else
                                    {
                                        global_data.dc_http.SyncAdd("Patch DB2 Server Name", patchdb2, porttestpatplan, proto, "Successful", strErrorPatch2);
                                    }
                                }
                            }
                        }
                        agentinfo.Clear();
                        serverinfo.Clear();
                        break;
                    }
                }
                else
                {
                    // Per-key results for the on-premises path. A code stays null when its section
                    // is missing, and null never equals 1. Such a server neither counts toward
                    // ret_value nor gets a row, because its name also stays empty.
                    string lastAccessName = "";
                    string serveraddress = "";
                    string serveripaddress = "";
                    string Dlflatname = "";
                    string DlServerSecipaddress = "";
                    string errString_URLAccess = "";
                    string errString_serveraddress = "";
                    string errString_serveripaddress = "";
                    string errString_Dlflatname = "";
                    string errString_Dlsecip = "";
                    int? ret_value_URLAccess = null;
                    int? retvalue_serveraddress = null;
                    int? retvalue_serveripaddress = null;
                    int? retvalue_Dlflatname = null;
                    int? retvalue_Dlsecip = null;
                    while (!http_dcbw.CancellationPending)
                    {
                        // ret_hash still holds the ServerInfo values read before the branch.
                        foreach (System.Collections.DictionaryEntry values in ret_hash)
                        {
                            // isDSRouteEnabled is compared with an exact, case-sensitive "true".
                            // When it matches, the distribution server's last access name is read
                            // into IP instead of the server's.
                            if (!global_data.isDSRouteEnabled.Equals("true"))
                            {
                                if (values.Key.ToString() == "DCLastAccessName")
                                {
                                    IP = values.Value.ToString();
                                }
                            }
                            else
                            {
                                if (values.Key.ToString() == "DistributionLastAccessName")
                                {
                                    IP = values.Value.ToString();
                                }
                            }
                            // Takes the port from DCServerPort or DCServerSecurePort, as chosen by
                            // the protocol earlier.
                            if (values.Key.ToString() == dckey)
                                port = values.Value.ToString();

                        }
                        Logger.USERMSG("isloadfromjson: {0}", new object[1] { agent_troubleshooting_tool.global_data.IsLoadFromJson });
                        if (!agent_troubleshooting_tool.global_data.IsLoadFromJson)
                        {

                            if (agent_troubleshooting_tool.global_data.isServiceRunning())
                            {
                                agent_troubleshooting_tool.global_data.SendControlCodeToService(213);
                                string response = agent_troubleshooting_tool.global_data.getResponseFromATTUtil("-dc");
                                if (response != null)
                                {
                                    var json = agent_troubleshooting_tool.global_data.Parse(response) as System.Collections.Generic.Dictionary<string, object>;
                                    if (json != null)
                                    {
                                        // The reply is keyed by registry-style names. Each section
                                        // is an object with Name, ErrorString and ErrorCode,
                                        // handled with the same defaults as on the cloud path.
                                        var urlAccessSection = json.ContainsKey("DCLastAccessName") ? json["DCLastAccessName"] as System.Collections.Generic.Dictionary<string, object> : null;

                                        var serverNameSection = json.ContainsKey("DCServerName") ? json["DCServerName"] as System.Collections.Generic.Dictionary<string, object> : null;

                                        var serverIPAddressSection = json.ContainsKey("DCServerIPAddress") ? json["DCServerIPAddress"] as System.Collections.Generic.Dictionary<string, object> : null;

                                        var serverFlatNameSection = json.ContainsKey("DCServerFlatName") ? json["DCServerFlatName"] as System.Collections.Generic.Dictionary<string, object> : null;

                                        var DlServerSecipaddressSection = json.ContainsKey("DCServerSecIPAddress") ? json["DCServerSecIPAddress"] as System.Collections.Generic.Dictionary<string, object> : null;

                                        if (urlAccessSection != null)
                                        {
                                            lastAccessName = urlAccessSection.ContainsKey("Name") ? urlAccessSection["Name"] as string : null;
                                            errString_URLAccess = urlAccessSection.ContainsKey("ErrorString") ? urlAccessSection["ErrorString"] as string : null;
                                            ret_value_URLAccess = urlAccessSection.ContainsKey("ErrorCode") ? System.Convert.ToInt32(urlAccessSection["ErrorCode"]) : 0;
                                            // Each code of 1 adds 1, so ret_value ends as the
                                            // number of reachable entries, from 0 to 5. One
                                            // reachable entry is enough for Success. For example,
                                            // codes 1, 0, 1, 0, 2 give ret_value 2 and "Success",
                                            // even though three rows show Failed.
                                            if (ret_value_URLAccess == 1) ret_value = (int)(ret_value + ret_value_URLAccess);
                                        }

                                        if (serverNameSection != null)
                                        {
                                            serveraddress = serverNameSection.ContainsKey("Name") ? serverNameSection["Name"] as string : null;
                                            errString_serveraddress = serverNameSection.ContainsKey("ErrorString") ? serverNameSection["ErrorString"] as string : null;
                                            retvalue_serveraddress = serverNameSection.ContainsKey("ErrorCode") ? System.Convert.ToInt32(serverNameSection["ErrorCode"]) : 0;
                                            if (retvalue_serveraddress == 1) ret_value = (int)(ret_value + retvalue_serveraddress);
                                        }

                                        if (serverIPAddressSection != null)
                                        {
                                            serveripaddress = serverIPAddressSection.ContainsKey("Name") ? serverIPAddressSection["Name"] as string : null;
                                            errString_serveripaddress = serverIPAddressSection.ContainsKey("ErrorString") ? serverIPAddressSection["ErrorString"] as string : null;
                                            retvalue_serveripaddress = serverIPAddressSection.ContainsKey("ErrorCode") ? System.Convert.ToInt32(serverIPAddressSection["ErrorCode"]) : 0;
                                            if (retvalue_serveripaddress == 1) ret_value = (int)(ret_value + retvalue_serveripaddress);
                                        }

                                        if (serverFlatNameSection != null)
                                        {
                                            Dlflatname = serverFlatNameSection.ContainsKey("Name") ? serverFlatNameSection["Name"] as string : null;
                                            errString_Dlflatname = serverFlatNameSection.ContainsKey("ErrorString") ? serverFlatNameSection["ErrorString"] as string : null;
                                            retvalue_Dlflatname = serverFlatNameSection.ContainsKey("ErrorCode") ? System.Convert.ToInt32(serverFlatNameSection["ErrorCode"]) : 0;
                                            if (retvalue_Dlflatname == 1) ret_value = (int)(ret_value + retvalue_Dlflatname);
                                        }

                                        if (DlServerSecipaddressSection != null)
                                        {
                                            DlServerSecipaddress = DlServerSecipaddressSection.ContainsKey("Name") ? DlServerSecipaddressSection["Name"] as string : null;
                                            errString_Dlsecip = DlServerSecipaddressSection.ContainsKey("ErrorString") ? DlServerSecipaddressSection["ErrorString"] as string : null;
                                            retvalue_Dlsecip = DlServerSecipaddressSection.ContainsKey("ErrorCode") ? System.Convert.ToInt32(DlServerSecipaddressSection["ErrorCode"]) : 0;
                                            if (retvalue_Dlsecip == 1) ret_value = (int)(ret_value + retvalue_Dlsecip);
                                        }
                                    }
                                }
                                else
                                {
                                    // Every error string is set to err. The names stay empty, so
                                    // no rows are added, and the later ret_value check keeps
                                    // "Failure".
                                    Logger.USERMSG("No response received from the TS Tool utility.");
                                    e.Result = "Failure";
                                    err = "No response received from the TS Tool utility.";
                                    agent_troubleshooting_tool.global_data.errors["dc"] = err;
                                    ret_value = 0;
                                    errString_URLAccess = err;
                                    errString_serveraddress = err;
                                    errString_serveripaddress = err;
                                    errString_Dlflatname = err;
                                    errString_Dlsecip = err;
                                }
                            }
                            else
                            {
                                Logger.USERMSG("Service is not running; unable to verify DC connectivity.");
                                e.Result = "Failure";
                                err = "Service is not running; unable to verify DC connectivity.";
                                agent_troubleshooting_tool.global_data.errors["dc"] = err;
                                ret_value = 0;
                                errString_URLAccess = err;
                                errString_serveraddress = err;
                                errString_serveripaddress = err;
                                errString_Dlflatname = err;
                                errString_Dlsecip = err;
                            }
                        }
                        else
                        {
                            Logger.USERMSG("Loading DC connectivity results from JSON.");


                            // Only the codes and error strings are loaded here; ret_value counts
                            // the saved codes 1, as on the live path.
                            ret_value_URLAccess = agent_troubleshooting_tool.global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCLastAccessName", out errString_URLAccess);
                            retvalue_serveraddress = agent_troubleshooting_tool.global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerName", out errString_serveraddress);
                            retvalue_serveripaddress = agent_troubleshooting_tool.global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerIPAddress", out errString_serveripaddress);
                            retvalue_Dlflatname = agent_troubleshooting_tool.global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerFlatName", out errString_Dlflatname);
                            retvalue_Dlsecip = agent_troubleshooting_tool.global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerSecIPAddress", out errString_Dlsecip);
                            ret_value = (ret_value_URLAccess == 1 ? 1 : 0) + (retvalue_serveraddress == 1 ? 1 : 0) + (retvalue_serveripaddress == 1 ? 1 : 0) + (retvalue_Dlflatname == 1 ? 1 : 0) + (retvalue_Dlsecip == 1 ? 1 : 0);

                        }
                        // On-premises rows use "Success" and look up KB links from the row's own
                        // error string. The row key is the registry-style name, not a display
                        // label.
                        if (!string.IsNullOrEmpty(lastAccessName) && !http_dcbw.CancellationPending)
                        {
                            string keyvalue = "DCLastAccessName";
                            if (ret_value_URLAccess == 1)
                            {
                                global_data.dc_http.SyncAdd(keyvalue, lastAccessName, port, proto, "Success", errString_URLAccess);
                            }
                            else
                            {
                                global_data.dc_http.SyncAdd(keyvalue, lastAccessName, port, proto, "Failed", errString_URLAccess, global_data.GetDcCommunicationKbLinks(errString_URLAccess));
                            }
                        }

                        if (!string.IsNullOrEmpty(serveraddress) && !http_dcbw.CancellationPending)
                        {
                            string keyvalue = "DCServerName";
                            if (retvalue_serveraddress == 1)
                            {
                                global_data.dc_http.SyncAdd(keyvalue, serveraddress, port, proto, "Success", errString_serveraddress);
                            }
                            else
                            {
                                global_data.dc_http.SyncAdd(keyvalue, serveraddress, port, proto, "Failed", errString_serveraddress, global_data.GetDcCommunicationKbLinks(errString_serveraddress));
                            }
                        }

                        if (!string.IsNullOrEmpty(serveripaddress) && !http_dcbw.CancellationPending)
                        {
                            string keyvalue = "DCServerIPAddress";
                            if (retvalue_serveripaddress == 1)
                            {
                                global_data.dc_http.SyncAdd(keyvalue, serveripaddress, port, proto, "Success", errString_serveripaddress);
                            }
                            else
                            {
                                global_data.dc_http.SyncAdd(keyvalue, serveripaddress, port, proto, "Failed", errString_serveripaddress, global_data.GetDcCommunicationKbLinks(errString_serveripaddress));
                            }
                        }

                        if (!string.IsNullOrEmpty(Dlflatname) && !http_dcbw.CancellationPending)
                        {
                            string keyvalue = "DCServerFlatName";
                            if (retvalue_Dlflatname == 1)
                            {
                                global_data.dc_http.SyncAdd(keyvalue, Dlflatname, port, proto, "Success", errString_Dlflatname);
                            }
                            else
                            {
                                global_data.dc_http.SyncAdd(keyvalue, Dlflatname, port, proto, "Failed", errString_Dlflatname, global_data.GetDcCommunicationKbLinks(errString_Dlflatname));
                            }
                        }

                        if (!string.IsNullOrEmpty(DlServerSecipaddress) && !http_dcbw.CancellationPending)
                        {
                            string keyvalue = "DCServerSecIPAddress";
                            if (retvalue_Dlsecip == 1)
                            {
                                global_data.dc_http.SyncAdd(keyvalue, DlServerSecipaddress, port, proto, "Success", errString_Dlsecip);
                            }
                            else
                            {
                                global_data.dc_http.SyncAdd(keyvalue, DlServerSecipaddress, port, proto, "Failed", errString_Dlsecip, global_data.GetDcCommunicationKbLinks(errString_Dlsecip));
                            }
                        }
                        // Leaves the loop after one pass, as on the cloud path.
                        break;
                    }
                }

                // ret_value 0 means failure on both paths. errors["dc"] is replaced only while it
                // still holds "Unknown", so a message stored earlier in this run is kept. When err
                // is null, the generic text is used.
                if (ret_value == 0)
                {
                    e.Result = "Failure";
                    if (agent_troubleshooting_tool.global_data.errors["dc"] == "Unknown")
                        agent_troubleshooting_tool.global_data.errors["dc"] = err != null ? err : "The attempt to connect to the server failed.";
                }
                else
                {
                    e.Result = "Success";
                }
                ret_hash.Clear();
            }
            catch (global::System.Exception)
            {
                // Any exception ends the check as Failure. It adds a row through the five-argument
                // SyncAdd overload, keyed by the raw IP rather than a server label. IP, port and
                // proto may still be null if the exception came before they were read.
                e.Result = "Failure";
                error = err;
                agent_troubleshooting_tool.global_data.dc_http.SyncAdd(IP, port, proto, "Failed", err);
            }
        }

        /// <summary>
        /// Runs when http_dcbw finishes. Reading e.Result throws when the worker was cancelled or
        /// raised an error, so both cases are checked first. Only "Success" or "Failure" is copied
        /// into Result, and any other outcome leaves the previous value.
        /// </summary>
        private void http_dcbw_RunCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (!(e.Cancelled) && (e.Error == null))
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
        /// Runs on the http_distWorker thread. It starts the inner worker http_distbw and waits for
        /// an outcome by polling the shared Result field, rather than by waiting on the inner
        /// worker.
        /// </summary>
        private void http_distWorker_DoWork(object Sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // One check at a time waits for the agent service's answer.
            lock (ScanSteps.ServiceAnswerLock)
            {
                try
                {
                    // This must be set before CancelAsync is called, or CancelAsync throws
                    // InvalidOperationException. RunWorkerAsync also throws if http_distbw is still
                    // busy; that exception ends up in the catch below, which fails the check.
                    http_distbw.WorkerSupportsCancellation = true;
                    // Handlers must be attached before RunWorkerAsync, or the inner worker would
                    // start with no work to do and no completion handler.
                    http_distbw.DoWork += http_distbw_DoWork;
                    http_distbw.RunWorkerCompleted += http_distbw_RunCompleted;
                    http_distbw.RunWorkerAsync();
                    // Polls every 500 ms. Only "Success", "Failure" or "Disabled" ends the wait,
                    // and null or any other value keeps polling until cancellation. Result is
                    // reset to null after each read, so the next check starting on this shared
                    // field does not see a stale outcome.
                    while (true)
                    {
                        if (!http_distWorker.CancellationPending)
                        {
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
                                e.Result = "Disabled";
                                Result = null;
                                break;
                            }                       
                        }
                        else
                        {
                            // Marks this worker as cancelled and asks the inner worker to stop. It
                            // returns at once without waiting for http_distbw to finish.
                            e.Cancel = true;
                            http_distbw.CancelAsync();
                            break;
                        }
                        System.Threading.Thread.Sleep(500);
                    }
                }
                catch (System.Exception ex)
                {
                    // The lock statement releases ServiceAnswerLock when the block exits,
                    // including through this catch.
                    e.Result = "Failure";
                    Logger.USERMSG(ex.Message);
                }
            }
        }

        /// <summary>
        /// Turns the distributed-server check's outcome into availability flags and UI status.
        /// Every non-cancelled outcome then calls scan_nextComponent.
        /// </summary>
        private void http_distWorker_RunCompleted(object Sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                // Cancellation is passed on to the inner worker again. No UI update and no
                // scan_nextComponent call happen here, so the scan sequence does not advance from
                // this path.
                http_distbw.CancelAsync();
            }
            else if (e.Result.ToString() == "Success")
            {
                // is_stopped must be exactly "no". Once the scan is stopped, no status is shown
                // and scan_nextComponent is not called, which ends the chain of component checks.
                if (global_data.is_stopped == "no")
                {
                    global_data.dist_isavailable = "yes";
                    // A reachable distribution server with a DNS warning is shown as Warning
                    // instead of Success. The warning text is stored under "dist" before the icon
                    // and result are updated.
                    if (global_data.dist_dnsWarning == true)
                    {
                        global_data.warnings["dist"] = "Check DNS Mapping";
                        update_treeViewIconValue("dist", "Warning");
                        update_result_inUI("dist", "Warning");
                    }
                    else if (global_data.dist_dnsWarning == false)
                    {
                        update_treeViewIconValue("dist", "Success");
                        update_result_inUI("dist", "Success");
                    }
                    scan_nextComponent();
                }
            }
            else if (e.Result.ToString() == "Failure")
            {
                if (global_data.is_stopped == "no")
                {
                    // A failed check still sets dist_isavailable to "yes". Only the "Disabled"
                    // outcome sets it to "no".
                    global_data.dist_isavailable = "yes";
                    update_result_inUI("dist", "Failed");
                    update_treeViewIconValue("dist", "Failed");
                    scan_nextComponent();
                }
            }
            else if (e.Result.ToString() == "Disabled")
            {
                if (global_data.is_stopped == "no")
                {
                    // "Disabled" shows no result or icon for "dist" and moves straight on to the
                    // next component.
                    global_data.dist_isavailable = "no";
                    scan_nextComponent();
                }
            }
        }
    }
}
