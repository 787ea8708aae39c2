/*
 * Runs the server-connectivity step of the scan window on background workers and turns its outcome
 * into UI state. http_dcbw_DoWork reads proxy and server values from the registry. It gets one
 * result per address either from the running service (a control code, then the utility's response)
 * or from saved JSON results. It adds one row per address to global_data.dc_http through
 * Http_dcbw_successorfailureStatusUpdate and rebuilds global_data.dc_nametext.
 * http_dcbw_RunCompleted copies the worker's "Success"/"Failure" into the shared Result field.
 * http_distWorker_DoWork starts http_distbw and polls that same field every 500 ms, resetting it
 * to null once read. http_distWorker_RunCompleted then updates the tree view and result panel and
 * calls scan_nextComponent.
 */
#pragma warning disable 1591

namespace agent_troubleshooting_tool
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for scanning_imageview.xaml
    /// </summary>
    public partial class scanning_imageview : Window
    {
        /// <summary>
        /// Runs on the http_dcbw worker thread and ends with e.Result set to "Success" or
        /// "Failure". It also leaves dc_http rows, global_data.errors["dc"] and a rebuilt
        /// dc_nametext for the UI. The cloud branch and the on-premises branch each wrap their work
        /// in a while loop that always breaks after one pass, so the loop only serves to skip the
        /// work when cancellation is already pending on entry.
        /// </summary>
        private void http_dcbw_DoWork(object Sender, DoWorkEventArgs e)
        {
            Logger.DEBUGMSG("@@@@ Inside http_dcbw_DoWork @@@@ ");
            // p is the port shown in every row, adv is the protocol text shown in every row, and
            // message is the last error text, which the final check and the catch block copy into
            // errors["dc"].
            string p = null;
            string host = null;
            string adv = null;
            string message = null;

            // Keeps the first non-empty line of the current dc_nametext as the heading line of the
            // rebuilt text. This runs before the try, so an empty or null dc_nametext throws out
            // of DoWork and reaches http_dcbw_RunCompleted as e.Error, which it maps to "Failure".
            string dcPort = global_data.dc_nametext.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)[0];

            try
            {
                // s is the success tally, and its meaning differs by branch. The cloud branch
                // starts it at 1 and zeroes it on any failing probe. The on-premises branch counts
                // succeeded addresses. The end of the method only tests s == 0.
                int s = 0;
                String proxy_enabled = null;
                String proxyServername = null;
                String proxyUsername = null;
                String proxyByPass = null;

                Registry_Oper oReg = new Registry_Oper();
                string ad_key = "ZenvaTix\\DesktopCentral\\DCAgent";

                // Enumerate_Key returns value names mapped to values. ProxyEnabled is lowercased
                // so "Yes" and "YES" both match "yes".
                Hashtable sKeyValues = oReg.Enumerate_Key(ad_key, "Proxy");
                foreach (DictionaryEntry de in sKeyValues)
                {
                    if (de.Key.ToString() == "ProxyEnabled")
                        proxy_enabled = de.Value.ToString().ToLower();
                }

                // The table is scanned a second time because Hashtable order is unspecified, so
                // the enabled flag is only known after a full pass. The other proxy values are
                // read only when it is "yes".
                if (proxy_enabled == "yes")
                {
                    global_data.proxy_isenabled = "yes";
                    global_data.treeview_icons["proxy"] = 1;
                    foreach (DictionaryEntry de in sKeyValues)
                    {
                        if (de.Key.ToString() == "ProxyServerName")
                            proxyServername = de.Value.ToString();
                        if (de.Key.ToString() == "ProxyUserName")
                            proxyUsername = de.Value.ToString();
                        if (de.Key.ToString() == "ProxyByPass")
                            proxyByPass = de.Value.ToString();
                    }
                }
                // Empties the proxy table before the variable is pointed at the ServerInfo values.
                sKeyValues.Clear();

                oReg = new Registry_Oper();
                ad_key = "ZenvaTix\\DesktopCentral\\DCAgent\\ServerInfo";

                // This ServerInfo table is read by the three passes below and again inside the
                // on-premises loop, and it is cleared only at the end of the try.
                sKeyValues = oReg.Enumerate_Key(ad_key);
                http_oper ohttp = new http_oper();
                string S = null;
                String port_key = null;
                String serverPort = null;
                String serverPortDs = null;
                String protocol = null;

                // First pass: picks a registry address for S and the port value names. Because
                // protocol keeps its value once DCServerProtocol is seen, port_key ends as
                // "DCServerPort" only for "http" and as "DCServerSecurePort" for any other value,
                // including when the protocol value is absent.
                foreach (DictionaryEntry de in sKeyValues)
                {
                    // Address rule: with the DS route on, the distribution server IP is used.
                    // Otherwise, with SC_Enabled on a non-cloud, non-MSP setup, the secondary IP
                    // is used, and in every other case the primary IP. S is only a fallback; the
                    // on-premises branch replaces it when any probe succeeds.
                    if (global_data.isDSRouteEnabled.Equals("true"))
                    {
                        if (de.Key.ToString() == "DistributionServerIPAddress")
                            S = "IP: " + de.Value.ToString();
                    }
                    else if (global_data.SC_Enabled && !global_data.isDSRouteEnabled.Equals("true") && global_data.isCloud != 1 && !global_data.Is_Msp)
                    {
                        if (de.Key.ToString() == "DCServerSecIPAddress")
                            S = "IP: " + de.Value.ToString();
                    }
                    else
                    {
                        if (de.Key.ToString() == "DCServerIPAddress")
                            S = "IP: " + de.Value.ToString();
                    }

                    if (de.Key.ToString() == "DCServerProtocol")
                        protocol = de.Value.ToString();

                    if (protocol == "http")
                        port_key = "DCServerPort";
                    else
                        port_key = "DCServerSecurePort";

                    // With the DS route on, the distribution server port value name follows the
                    // same http/else rule, driven by the DC protocol value.
                    if (global_data.isDSRouteEnabled.Equals("true"))
                    {
                        if (de.Key.ToString() == "DistributionServerProtocol")
                            de.Value.ToString();

                        if (protocol == "http")
                            serverPortDs = "DistributionServerPort";
                        else
                            serverPortDs = "DistributionServerSecurePort";
                    }
                }

                // allCommunicationPorts joins the DC and DS port values. For example, 8383 and
                // 8384 give "Ports: 8383 & 8384", in whatever order the Hashtable enumerates them.
                String allCommunicationPorts = String.Empty;

                foreach (DictionaryEntry de in sKeyValues)
                {
                    if (de.Key.ToString() == port_key)
                    {
                        // port_key now holds display text such as "Port: 8383", so it no longer
                        // equals any value name and cannot match again. This text is what gets
                        // appended to dc_nametext when the DS route is off.
                        port_key = "Port: " + de.Value.ToString();

                        if (allCommunicationPorts.Equals(String.Empty))
                            allCommunicationPorts = "Ports: " + de.Value.ToString();
                        else
                            allCommunicationPorts = allCommunicationPorts + " & " + de.Value.ToString();
                    }
                    else if (global_data.isDSRouteEnabled.Equals("true") && de.Key.ToString() == serverPortDs)
                    {
                        if (allCommunicationPorts.Equals(String.Empty))
                            allCommunicationPorts = "Ports: " + de.Value.ToString();
                        else
                            allCommunicationPorts = allCommunicationPorts + " & " + de.Value.ToString();
                    }
                }

                // Third pass: adv takes the DCServerProtocol value, and serverPort names the value
                // the on-premises loop reads into p. A protocol other than "http" or "https"
                // leaves serverPort null, so no key matches it and p stays null in that branch.
                foreach (DictionaryEntry de in sKeyValues)
                {
                    if (de.Key.ToString() == "DCServerProtocol")
                    {
                        adv = de.Value.ToString();
                        if (adv == "https")
                            serverPort = "DCServerSecurePort";
                        else if (adv == "http")
                            serverPort = "DCServerPort";
                    }
                }

                // Cloud branch: the address checks are fixed service probes rather than the
                // registry's address list, and no port line is added to dc_nametext afterwards.
                if (global_data.isCloud == 1)
                {
                    while (!this.http_dcbw.CancellationPending)
                    {
                        bool isDistributionServer = true;
                        // Defaults for the single pass. p is 443 until DCServerPort is found. s is
                        // 1, so the branch succeeds unless a probe reports code 0 or an error path
                        // zeroes it. The patch database names stay as literals unless a live
                        // result replaces them.
                        p = "443";
                        s = 1;
                        string serverName = "";
                        string serverMessage = ""; int retVal1 = 0;
                        string cdnServerName = ""; string cdnServerMessage = ""; int retVal2 = 0;
                        string cdnServerPort = String.Empty; string cdnServerLocation = String.Empty;
                        string dsServerName = ""; string dsServerMessage = ""; int retVal3 = 0;
                        string patchdbServer1Name = "patchdb.example"; string patchdbServer1Message = ""; int retVal4 = 0;
                        string patchdbServer2Name = "patchdatabase.example"; string patchdbServer2Message = ""; int retVal5 = 0;
                        string patchdb1Port = "443";

                        ad_key = "ZenvaTix\\DesktopCentral\\DCAgent";
                        // Re-reads the agent key (for CDN and distribution settings) and its
                        // ServerInfo subkey through the same Registry_Oper instance.
                        Hashtable sKeyValues1 = oReg.Enumerate_Key(ad_key);
                        Hashtable sKeyValues2 = oReg.Enumerate_Key(ad_key + "\\ServerInfo");

                        global_data.DownloadServerParams dsparams = new global_data.DownloadServerParams();
                        // The download server row falls back to the DownloadServerParams domain
                        // for its name and always uses dsparams.port for its port.
                        dsServerName = dsparams.domain;
                        foreach (DictionaryEntry de in sKeyValues1)
                        {
                            if (String.Compare(de.Key.ToString(), "CDNBaseUrl", true) == 0)
                            {
                                try
                                {
                                    Uri cdnBaseUri = new Uri(de.Value.ToString());
                                    cdnServerName = cdnBaseUri.Host;
                                    // Uri.Port is -1 only when the scheme has no default port and
                                    // none is given; that case is treated as 443. An https URL
                                    // without a port already yields 443 from the scheme default.
                                    if (cdnBaseUri.Port == -1)
                                        cdnServerPort = "443";
                                    else
                                        cdnServerPort = Convert.ToString(cdnBaseUri.Port);
                                    cdnServerLocation = cdnBaseUri.PathAndQuery;
                                    cdnServerLocation = cdnServerLocation + "/agent/config.txt";
                                }
                                catch (Exception)
                                {
                                    cdnServerName = String.Empty;
                                    cdnServerPort = "443";
                                    cdnServerLocation = String.Empty;
                                }
                            }
                            // A case-insensitive "yes" sets true and any other value sets false; a
                            // missing value keeps the default true. The flag decides below whether
                            // the patch database rows are reported.
                            if (String.Compare(de.Key.ToString(), "EnableDistributionServer", true) == 0)
                            {
                                try
                                {
                                    if (String.Compare(de.Value.ToString(), "yes", true) == 0)
                                        isDistributionServer = true;
                                    else
                                        isDistributionServer = false;
                                }
                                catch (Exception)
                                {
                                    isDistributionServer = true;
                                }
                            }
                        }
                        foreach (DictionaryEntry de in sKeyValues2)
                        {
                            if (String.Compare(de.Key.ToString(), "DCServerName", true) == 0)
                            {
                                try
                                {
                                    serverName = de.Value.ToString();
                                }
                                catch (Exception)
                                {
                                    serverName = String.Empty;
                                }
                            }
                            if (String.Compare(de.Key.ToString(), "DCServerPort", true) == 0)
                            {
                                try
                                {
                                    p = de.Value.ToString();
                                }
                                catch (Exception)
                                {
                                    p = "443";
                                }
                            }
                        }

                        Logger.USERMSG("isloadfromjson: {0}", global_data.IsLoadFromJson);

                        // Live results come from the service only when IsLoadFromJson is false;
                        // otherwise codes and messages are read from the saved results.
                        if (!global_data.IsLoadFromJson)
                        {
                            if (global_data.isServiceRunning())
                            {
                                // Control code 215 is sent before the utility's "-cloud" response
                                // is read. The on-premises branch pairs 213 with "-dc" in the same
                                // order.
                                global_data.SendControlCodeToService(215);
                                string cloudConnectivityResult = global_data.getResponseFromATTUtil("-cloud");

                                if (cloudConnectivityResult != null)
                                {
                                    IDictionary<string, object> cloudConnectivity;

                                    // The parsed response must be a Dictionary<string, object>.
                                    // Any other shape gives null and skips both blocks below,
                                    // which leaves every message empty, so no cloud rows are
                                    // added.
                                    cloudConnectivity = global_data.Parse(cloudConnectivityResult) as Dictionary<string, object>;

                                    if (cloudConnectivity != null)
                                    {
                                        // A top-level "Error" object means the check itself did
                                        // not run. Its text is copied into every status so that
                                        // each probe with a name still gets a "Failed" row with
                                        // code 0.
                                        var errorResult = cloudConnectivity.ContainsKey("Error") ? cloudConnectivity["Error"] as Dictionary<String, object> : null;

                                        if (errorResult != null)
                                        {
                                            message = errorResult.ContainsKey("ErrorString") ? errorResult["ErrorString"] as String : "Unknown error from TSToolUtil";
                                            e.Result = "Failure";
                                            global_data.errors["dc"] = message;
                                            s = 0;
                                            serverMessage = message;
                                            cdnServerMessage = message;
                                            dsServerMessage = message;
                                            patchdbServer1Message = message;
                                            patchdbServer2Message = message;
                                        }
                                        else
                                        {
                                            // Each probe result is a nested object under its label
                                            // with "Name", "ErrorString" and "ErrorCode". A
                                            // missing object leaves that probe's defaults
                                            // untouched.
                                            var serverResult = cloudConnectivity.ContainsKey("Server Name") ? cloudConnectivity["Server Name"] as Dictionary<String, object> : null;
                                            var cdnResult = cloudConnectivity.ContainsKey("CDN Server Name") ? cloudConnectivity["CDN Server Name"] as Dictionary<String, object> : null;
                                            var dsResult = cloudConnectivity.ContainsKey("Download Server Name") ? cloudConnectivity["Download Server Name"] as Dictionary<String, object> : null;
                                            var db1Result = cloudConnectivity.ContainsKey("Patch DB1 Server Name") ? cloudConnectivity["Patch DB1 Server Name"] as Dictionary<String, object> : null;
                                            var db2Result = cloudConnectivity.ContainsKey("Patch DB2 Server Name") ? cloudConnectivity["Patch DB2 Server Name"] as Dictionary<String, object> : null;

                                            if (serverResult != null)
                                            {
                                                serverName = serverResult.ContainsKey("Name") ? serverResult["Name"] as String : null;
                                                serverMessage = serverResult.ContainsKey("ErrorString") ? serverResult["ErrorString"] as String : null;
                                                retVal1 = serverResult.ContainsKey("ErrorCode") ? Convert.ToInt32(serverResult["ErrorCode"]) : 0;
                                                // A missing ErrorCode reads as 0. Any single probe
                                                // with code 0 zeroes s for the whole branch. For
                                                // example, server code 1 and CDN code 0 give s = 0
                                                // and a final "Failure".
                                                if (retVal1 == 0)
                                                {
                                                    s = 0;
                                                }
                                            }

                                            if (cdnResult != null)
                                            {
                                                cdnServerName = cdnResult.ContainsKey("Name") ? cdnResult["Name"] as String : null;
                                                cdnServerMessage = cdnResult.ContainsKey("ErrorString") ? cdnResult["ErrorString"] as String : null;
                                                retVal2 = cdnResult.ContainsKey("ErrorCode") ? Convert.ToInt32(cdnResult["ErrorCode"]) : 0;
                                                if (retVal2 == 0)
                                                {
                                                    s = 0;
                                                }
                                            }

                                            if (dsResult != null)
                                            {
                                                dsServerName = dsResult.ContainsKey("Name") ? dsResult["Name"] as String : null;
                                                dsServerMessage = dsResult.ContainsKey("ErrorString") ? dsResult["ErrorString"] as String : null;
                                                retVal3 = dsResult.ContainsKey("ErrorCode") ? Convert.ToInt32(dsResult["ErrorCode"]) : 0;
                                                if (retVal3 == 0)
                                                {
                                                    s = 0;
                                                }
                                            }

                                            if (db1Result != null)
                                            {
                                                patchdbServer1Name = db1Result.ContainsKey("Name") ? db1Result["Name"] as String : null;
                                                patchdbServer1Message = db1Result.ContainsKey("ErrorString") ? db1Result["ErrorString"] as String : null;
                                                retVal4 = db1Result.ContainsKey("ErrorCode") ? Convert.ToInt32(db1Result["ErrorCode"]) : 0;
                                                if (retVal4 == 0)
                                                {
                                                    s = 0;
                                                }
                                            }

                                            if (db2Result != null)
                                            {
                                                patchdbServer2Name = db2Result.ContainsKey("Name") ? db2Result["Name"] as String : null;
                                                patchdbServer2Message = db2Result.ContainsKey("ErrorString") ? db2Result["ErrorString"] as String : null;
                                                retVal5 = db2Result.ContainsKey("ErrorCode") ? Convert.ToInt32(db2Result["ErrorCode"]) : 0;
                                                if (retVal5 == 0)
                                                {
                                                    s = 0;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With no response text, every probe gets the same message and
                                    // s is zeroed, so each probe that has a name gets a "Failed"
                                    // row.
                                    Logger.USERMSG("No response received from the TS Tool utility.");
                                    e.Result = "Failure";
                                    message = "No response received from the TS Tool utility.";
                                    global_data.errors["dc"] = message;
                                    s = 0;
                                    serverMessage = message;
                                    cdnServerMessage = message;
                                    dsServerMessage = message;
                                    patchdbServer1Message = message;
                                    patchdbServer2Message = message;
                                }
                            }
                            else
                            {
                                // Same handling when the service is not running, with its own
                                // message; no control code is sent.
                                Logger.USERMSG("Service is not running; unable to verify EC Cloud connectivity.");
                                e.Result = "Failure";
                                message = "Service is not running; unable to verify EC Cloud connectivity.";
                                global_data.errors["dc"] = message;
                                s = 0;
                                serverMessage = message;
                                cdnServerMessage = message;
                                dsServerMessage = message;
                                patchdbServer1Message = message;
                                patchdbServer2Message = message;
                            }
                        }
                        else
                        {
                            Logger.USERMSG("Loading DC Cloud connectivity results from JSON.");
                            // getRetValandError looks up each probe label in the saved
                            // connectivity section and returns its code, with the status text
                            // through out. Names keep their registry values or defaults, because
                            // only codes and messages come from the saved data.
                            retVal1 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerName", out serverMessage);
                            retVal2 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "CDN Server Name", out cdnServerMessage);
                            retVal3 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Download Server Name", out dsServerMessage);
                            retVal4 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Patch DB1 Server Name", out patchdbServer1Message);
                            retVal5 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Patch DB2 Server Name", out patchdbServer2Message);
                            // Same rule as the live path: any code of 0 marks the branch as
                            // failed.
                            if (retVal1 == 0 || retVal2 == 0 || retVal3 == 0 || retVal4 == 0 || retVal5 == 0)
                                s = 0;
                        }

                        // A row is added only when both the name and the message are non-empty and
                        // no cancellation is pending. A probe missing from the live response keeps
                        // an empty message and so produces no row.
                        if (!String.IsNullOrEmpty(serverName) && !String.IsNullOrEmpty(serverMessage) && !this.http_dcbw.CancellationPending)
                        {
                            Http_dcbw_successorfailureStatusUpdate("DCServerName", serverName, p, adv, serverMessage, retVal1);
                        }

                        if (!String.IsNullOrEmpty(cdnServerName) && !String.IsNullOrEmpty(cdnServerMessage) && !this.http_dcbw.CancellationPending)
                        {
                            // The CDN row uses the port parsed from CDNBaseUrl, not p.
                            Http_dcbw_successorfailureStatusUpdate("CDN Server Name", cdnServerName, cdnServerPort, adv, cdnServerMessage, retVal2);
                        }

                        if (!String.IsNullOrEmpty(dsServerName) && !String.IsNullOrEmpty(dsServerMessage) && !this.http_dcbw.CancellationPending)
                        {
                            Http_dcbw_successorfailureStatusUpdate("Download Server Name", dsServerName, dsparams.port, adv, dsServerMessage, retVal3);
                        }

                        // Patch database rows are reported only when the distribution server is
                        // disabled and pmpordc is 1 or 2. Both rows use the fixed port 443.
                        if (!isDistributionServer && (global_data.pmpordc == 1 || global_data.pmpordc == 2))
                        {
                            if (!String.IsNullOrEmpty(patchdbServer1Name) && !String.IsNullOrEmpty(patchdbServer1Message) && !this.http_dcbw.CancellationPending)
                            {
                                Http_dcbw_successorfailureStatusUpdate("Patch DB1 Server Name", patchdbServer1Name, patchdb1Port, adv, patchdbServer1Message, retVal4);
                            }

                            if (!String.IsNullOrEmpty(patchdbServer2Name) && !String.IsNullOrEmpty(patchdbServer2Message) && !this.http_dcbw.CancellationPending)
                            {
                                Http_dcbw_successorfailureStatusUpdate("Patch DB2 Server Name", patchdbServer2Name, patchdb1Port, adv, patchdbServer2Message, retVal5);
                            }
                        }
                        break;
                    }
                }
                else
                {
                    // On-premises branch state covers five addresses, each with a name, a status
                    // text, a nullable code and a success flag. A code stays null when its probe
                    // is missing from the live response, and GetValueOrDefault then turns it into
                    // 0, which produces a "Failed" row.
                    string lastAccessName = "", lastAccessNameStatus = "", serverName = "", serverNameStatus = "";
                    string ipAddress = "", ipStatus = "", flatName = "", flatNameStatus = "";
                    string secIpAddress = "", secIpStatus = "", serverColumn = "";

                    int? lastAccessRetVal = null;
                    int? serverNameRetVal = null;
                    int? ipRetVal = null;
                    int? flatNameRetVal = null;
                    int? secIpRetVal = null;

                    bool bLastAccessSuccess = false;
                    bool bServerNameSuccess = false;
                    bool bIPAddrSuccess = false;
                    bool bFlatNameSuccess = false;
                    bool bSecIPAddrSuccess = false;

                    // Single pass again. It exits through the break when no address succeeded, or
                    // through the final break after S is chosen.
                    while (!this.http_dcbw.CancellationPending)
                    {
                        foreach (DictionaryEntry de in sKeyValues)
                        {
                            // With the DS route on, the names come from the Distribution* values,
                            // but the probe labels and row columns below still use the DC* names.
                            if (!global_data.isDSRouteEnabled.Equals("true"))
                            {
                                if (de.Key.ToString() == "DCLastAccessName")
                                    lastAccessName = de.Value.ToString();
                                if (de.Key.ToString() == "DCServerName")
                                    serverName = de.Value.ToString();
                                if (de.Key.ToString() == "DCServerIPAddress")
                                    ipAddress = de.Value.ToString();
                                if (de.Key.ToString() == "DCServerFlatName")
                                    flatName = de.Value.ToString();
                                if (de.Key.ToString() == "DCServerSecIPAddress")
                                    secIpAddress = de.Value.ToString();
                            }
                            else
                            {
                                if (de.Key.ToString() == "DistributionLastAccessName")
                                    lastAccessName = de.Value.ToString();
                                if (de.Key.ToString() == "DistributionServerName")
                                    serverName = de.Value.ToString();
                                if (de.Key.ToString() == "DistributionServerIPAddress")
                                    ipAddress = de.Value.ToString();
                                if (de.Key.ToString() == "DistributionServerFlatName")
                                    flatName = de.Value.ToString();
                                if (de.Key.ToString() == "DistributionServerSecIPAddress")
                                    secIpAddress = de.Value.ToString();
                            }
                            // p comes from the port value named by serverPort in the third pass,
                            // and every row in this branch shares that port.
                            if (de.Key.ToString() == serverPort)
                                p = de.Value.ToString();
                        }

                        Logger.USERMSG("isloadfromjson: {0}", global_data.IsLoadFromJson);

                        if (!global_data.IsLoadFromJson)
                        {
                            if (global_data.isServiceRunning())
                            {
                                // Control code 213 is sent before the "-dc" response is read.
                                global_data.SendControlCodeToService(213);
                                string dcConnectivityResult = global_data.getResponseFromATTUtil("-dc");

                                if (dcConnectivityResult != null)
                                {
                                    IDictionary<string, object> dcConnectivity;

                                    dcConnectivity = global_data.Parse(dcConnectivityResult) as Dictionary<string, object>;

                                    if (dcConnectivity != null)
                                    {
                                        var errorResult = dcConnectivity.ContainsKey("Error") ? dcConnectivity["Error"] as Dictionary<String, object> : null;

                                        // Banner data is read before the Error check, so the
                                        // banner level and token flags are updated even when the
                                        // response also carries an error. Missing fields default
                                        // to level 0 and false.
                                        var authparamBannerDC = dcConnectivity.ContainsKey("AuthParamBannerInfo") ? dcConnectivity["AuthParamBannerInfo"] as Dictionary<String, object> : null;
                                        if (authparamBannerDC != null)
                                        {
                                            global_data.DCAuthParamBannerErrorLevel = (uint)(authparamBannerDC.ContainsKey("AuthParamBannerErrorLevel") ? Convert.ToUInt32(authparamBannerDC["AuthParamBannerErrorLevel"]) : 0);

                                            global_data.IsCSRPresent = authparamBannerDC.ContainsKey("isCSRPresent") ? Convert.ToBoolean(authparamBannerDC["isCSRPresent"]) : false;
                                            global_data.IsAuthTokenPresent = authparamBannerDC.ContainsKey("isAuthTokenPresent") ? Convert.ToBoolean(authparamBannerDC["isAuthTokenPresent"]) : false;
                                            global_data.IsDSAuthTokenPresent = authparamBannerDC.ContainsKey("isDSAuthTokenPresent") ? Convert.ToBoolean(authparamBannerDC["isDSAuthTokenPresent"]) : false;
                                        }

                                        // The error text becomes every address's status and s is
                                        // zeroed; the names keep their registry values, so rows
                                        // are still produced.
                                        if (errorResult != null)
                                        {
                                            message = errorResult.ContainsKey("ErrorString") ? errorResult["ErrorString"] as String : "Unknown error from TSToolUtil";
                                            e.Result = "Failure";
                                            global_data.errors["dc"] = message;
                                            s = 0;
                                            lastAccessNameStatus = message;
                                            serverNameStatus = message;
                                            ipStatus = message;
                                            flatNameStatus = message;
                                            secIpStatus = message;
                                        }
                                        else
                                        {
                                            // A live result's "Name" replaces the registry name. A
                                            // result without "Name" sets the name to null, which
                                            // suppresses its row.
                                            var lastAccessNameResult = dcConnectivity.ContainsKey("DCLastAccessName") ? dcConnectivity["DCLastAccessName"] as Dictionary<String, object> : null;
                                            var serverNameResult = dcConnectivity.ContainsKey("DCServerName") ? dcConnectivity["DCServerName"] as Dictionary<String, object> : null;
                                            var ipResult = dcConnectivity.ContainsKey("DCServerIPAddress") ? dcConnectivity["DCServerIPAddress"] as Dictionary<String, object> : null;
                                            var flatNameResult = dcConnectivity.ContainsKey("DCServerFlatName") ? dcConnectivity["DCServerFlatName"] as Dictionary<String, object> : null;
                                            var secIpResult = dcConnectivity.ContainsKey("DCServerSecIPAddress") ? dcConnectivity["DCServerSecIPAddress"] as Dictionary<String, object> : null;

                                            if (lastAccessNameResult != null)
                                            {
                                                lastAccessName = lastAccessNameResult.ContainsKey("Name") ? lastAccessNameResult["Name"] as String : null;
                                                lastAccessNameStatus = lastAccessNameResult.ContainsKey("ErrorString") ? lastAccessNameResult["ErrorString"] as String : null;
                                                lastAccessRetVal = lastAccessNameResult.ContainsKey("ErrorCode") ? Convert.ToInt32(lastAccessNameResult["ErrorCode"]) : 0;
                                                // Only code 1 counts as success here. Each success
                                                // adds 1 to s, so s ends as the number of succeeded
                                                // addresses; for example, IP and server name
                                                // succeeding give s = 2.
                                                if (lastAccessRetVal == 1)
                                                {
                                                    s += lastAccessRetVal.GetValueOrDefault();
                                                    bLastAccessSuccess = true;
                                                }
                                            }

                                            if (serverNameResult != null)
                                            {
                                                serverName = serverNameResult.ContainsKey("Name") ? serverNameResult["Name"] as String : null;
                                                serverNameStatus = serverNameResult.ContainsKey("ErrorString") ? serverNameResult["ErrorString"] as String : null;
                                                serverNameRetVal = serverNameResult.ContainsKey("ErrorCode") ? Convert.ToInt32(serverNameResult["ErrorCode"]) : 0;
                                                if (serverNameRetVal == 1)
                                                {
                                                    s += serverNameRetVal.GetValueOrDefault();
                                                    bServerNameSuccess = true;
                                                }
                                            }

                                            if (ipResult != null)
                                            {
                                                ipAddress = ipResult.ContainsKey("Name") ? ipResult["Name"] as String : null;
                                                ipStatus = ipResult.ContainsKey("ErrorString") ? ipResult["ErrorString"] as String : null;
                                                ipRetVal = ipResult.ContainsKey("ErrorCode") ? Convert.ToInt32(ipResult["ErrorCode"]) : 0;
                                                if (ipRetVal == 1)
                                                {
                                                    s += ipRetVal.GetValueOrDefault();
                                                    bIPAddrSuccess = true;
                                                }
                                            }

                                            if (flatNameResult != null)
                                            {
                                                flatName = flatNameResult.ContainsKey("Name") ? flatNameResult["Name"] as String : null;
                                                flatNameStatus = flatNameResult.ContainsKey("ErrorString") ? flatNameResult["ErrorString"] as String : null;
                                                flatNameRetVal = flatNameResult.ContainsKey("ErrorCode") ? Convert.ToInt32(flatNameResult["ErrorCode"]) : 0;
                                                if (flatNameRetVal == 1)
                                                {
                                                    s += flatNameRetVal.GetValueOrDefault();
                                                    bFlatNameSuccess = true;
                                                }
                                            }

                                            if (secIpResult != null)
                                            {
                                                secIpAddress = secIpResult.ContainsKey("Name") ? secIpResult["Name"] as String : null;
                                                secIpStatus = secIpResult.ContainsKey("ErrorString") ? secIpResult["ErrorString"] as String : null;
                                                secIpRetVal = secIpResult.ContainsKey("ErrorCode") ? Convert.ToInt32(secIpResult["ErrorCode"]) : 0;
                                                if (secIpRetVal == 1)
                                                {
                                                    s += secIpRetVal.GetValueOrDefault();
                                                    bSecIPAddrSuccess = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With no response text, every status gets the message and
                                    // every flag stays false, so the loop breaks before choosing
                                    // S.
                                    Logger.USERMSG("No response received from the TS Tool utility.");
                                    e.Result = "Failure";
                                    message = "No response received from the TS Tool utility.";
                                    global_data.errors["dc"] = message;
                                    s = 0;
                                    lastAccessNameStatus = message;
                                    serverNameStatus = message;
                                    ipStatus = message;
                                    flatNameStatus = message;
                                    secIpStatus = message;
                                }
                            }
                            else
                            {
                                Logger.USERMSG("Service is not running; unable to verify DC connectivity.");
                                e.Result = "Failure";
                                message = "Service is not running; unable to verify DC connectivity.";
                                global_data.errors["dc"] = message;
                                s = 0;
                                lastAccessNameStatus = message;
                                serverNameStatus = message;
                                ipStatus = message;
                                flatNameStatus = message;
                                secIpStatus = message;
                            }
                        }
                        else
                        {
                            Logger.USERMSG("Loading DC connectivity results from JSON.");
                            // Saved results supply only codes and status texts; names stay as read
                            // from the registry above.
                            lastAccessRetVal = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCLastAccessName", out lastAccessNameStatus);
                            serverNameRetVal = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerName", out serverNameStatus);
                            ipRetVal = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerIPAddress", out ipStatus);
                            flatNameRetVal = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerFlatName", out flatNameStatus);
                            secIpRetVal = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerSecIPAddress", out secIpStatus);
                            // The flags and s are derived from the saved codes the same way the
                            // live path derives them: code 1 is success, and s is the count of
                            // successes.
                            bLastAccessSuccess = lastAccessRetVal == 1;
                            bServerNameSuccess = serverNameRetVal == 1;
                            bIPAddrSuccess = ipRetVal == 1;
                            bFlatNameSuccess = flatNameRetVal == 1;
                            bSecIPAddrSuccess = secIpRetVal == 1;
                            s = (bLastAccessSuccess ? 1 : 0) + (bServerNameSuccess ? 1 : 0) + (bIPAddrSuccess ? 1 : 0) + (bFlatNameSuccess ? 1 : 0) + (bSecIPAddrSuccess ? 1 : 0);
                        }

                        // With SC_Enabled on a non-cloud setup and CurrentServCertType 1, some
                        // names are cleared after the flags are set. An MSP keeps only the primary
                        // IP and the last access name. Others keep only the secondary IP and the
                        // last access name. Cleared names produce no rows, but their success flags
                        // stay as they were.
                        if (global_data.SC_Enabled && global_data.isCloud != 1 && global_data.CurrentServCertType == 1)
                        {
                            if (global_data.Is_Msp)
                            {
                                secIpAddress = null;
                                serverName = null;
                                flatName = null;
                            }
                            else
                            {
                                ipAddress = null;
                                serverName = null;
                                flatName = null;
                            }
                        }

                        // Rows are added in a fixed order: last access name, server name, IP, flat
                        // name, secondary IP. Each row uses the shared p and adv.
                        if (!String.IsNullOrEmpty(lastAccessName) && !String.IsNullOrEmpty(lastAccessNameStatus) && !this.http_dcbw.CancellationPending)
                        {
                            serverColumn = "DCLastAccessName";
                            Http_dcbw_successorfailureStatusUpdate(serverColumn, lastAccessName, p, adv, lastAccessNameStatus, lastAccessRetVal.GetValueOrDefault());
                        }

                        if (!String.IsNullOrEmpty(serverName) && !String.IsNullOrEmpty(serverNameStatus) && !this.http_dcbw.CancellationPending)
                        {
                            serverColumn = "DCServerName";
                            Http_dcbw_successorfailureStatusUpdate(serverColumn, serverName, p, adv, serverNameStatus, serverNameRetVal.GetValueOrDefault());
                        }

                        if (!String.IsNullOrEmpty(ipAddress) && !String.IsNullOrEmpty(ipStatus) && !this.http_dcbw.CancellationPending)
                        {
                            serverColumn = "DCServerIPAddress";
                            Http_dcbw_successorfailureStatusUpdate(serverColumn, ipAddress, p, adv, ipStatus, ipRetVal.GetValueOrDefault());
                        }

                        if (!String.IsNullOrEmpty(flatName) && !String.IsNullOrEmpty(flatNameStatus) && !this.http_dcbw.CancellationPending)
                        {
                            serverColumn = "DCServerFlatName";
                            Http_dcbw_successorfailureStatusUpdate(serverColumn, flatName, p, adv, flatNameStatus, flatNameRetVal.GetValueOrDefault());
                        }

                        if (!String.IsNullOrEmpty(secIpAddress) && !String.IsNullOrEmpty(secIpStatus) && !this.http_dcbw.CancellationPending)
                        {
                            serverColumn = "DCServerSecIPAddress";
                            Http_dcbw_successorfailureStatusUpdate(serverColumn, secIpAddress, p, adv, secIpStatus, secIpRetVal.GetValueOrDefault());
                        }

                        // When no address succeeded, the loop leaves before S is reset, so S keeps
                        // the registry address picked in the first pass. s is 0 here, so the final
                        // check reports "Failure".
                        if (!bLastAccessSuccess && !bServerNameSuccess && !bIPAddrSuccess && !bFlatNameSuccess && !bSecIPAddrSuccess)
                        {
                            break;
                        }

                        S = "";
                        // S preference: IP addresses come first. The secondary IP wins when
                        // SC_Enabled is on, the setup is not MSP, the DS route is off and the
                        // secondary IP succeeded. Otherwise the primary IP is used if it
                        // succeeded, else the secondary IP. After the IPs come the last access
                        // name, then the server name, then the flat name.
                        if (bIPAddrSuccess || bSecIPAddrSuccess)
                        {
                            if (global_data.SC_Enabled && !global_data.Is_Msp && !global_data.isDSRouteEnabled.Equals("true") && bSecIPAddrSuccess != false)
                            {
                                S = "IP: " + secIpAddress;
                            }
                            else if (bIPAddrSuccess)
                            {
                                S = "IP: " + ipAddress;
                            }
                            else
                            {
                                S = "IP: " + secIpAddress;
                            }
                        }
                        else if (bLastAccessSuccess)
                        {
                            S = "IP: " + lastAccessName;
                        }
                        else if (bServerNameSuccess)
                        {
                            S = "IP: " + serverName;
                        }
                        else if (bFlatNameSuccess)
                        {
                            S = "IP: " + flatName;
                        }

                        Logger.USERMSG("TS-DS: Updating the UI with the connected address.");
                        break;
                    }
                }

                // Rebuilds the summary as the kept heading line, then the chosen address line,
                // each ending with a newline.
                global_data.dc_nametext = dcPort + "\n" + S.ToString() + "\n";

                // Cloud summaries get no port line. Otherwise the DS route off adds port_key's
                // "Port: N" text, and the DS route on adds the combined port list followed by a
                // "[Closed Network]" line.
                if (global_data.isCloud != 1)
                {
                    if (!global_data.isDSRouteEnabled.Equals("true"))
                    {
                        global_data.dc_nametext = global_data.dc_nametext + port_key.ToString() + "\n";
                    }
                    else
                    {
                        global_data.dc_nametext = global_data.dc_nametext + allCommunicationPorts.ToString() + "\n[Closed Network]\n";
                    }
                }

                if (proxy_enabled == "yes")
                {
                    // The proxy line is appended last, without a trailing newline, using the
                    // siv_viaproxy text and the proxy server name.
                    global_data.dc_nametext = global_data.dc_nametext + global_data.siv_viaproxy + " " + proxyServername;
                }

                // The final verdict depends only on s and overrides any e.Result set earlier.
                // errors["dc"] is filled here only while it still reads "Unknown", so a specific
                // message stored earlier is kept; otherwise it takes message, or a generic text
                // when message is null.
                if (s == 0)
                {
                    e.Result = "Failure";
                    if (global_data.errors["dc"] == "Unknown")
                        global_data.errors["dc"] = message != null ? message : "The attempt to connect to the server failed.";
                }
                else
                {
                    e.Result = "Success";
                }
                sKeyValues.Clear();
            }

            catch (Exception ex)
            {
                // Any exception inside the try ends as "Failure" with a single "Failed" row whose
                // column is empty. errors["dc"] and the row's text take whatever message held when
                // the exception occurred, which can be null.
                e.Result = "Failure";
                global_data.errors["dc"] = message;
                global_data.dc_http.SyncAdd(new object[] { "", host, p, adv, "Failed", message });
                Logger.USERMSG("http_dcbw_DoWork -> Exception occrued : {0} ", ex.Message);
            }
        }

        /// <summary>
        /// Adds one row to dc_http in the order column, address, port, protocol, status, text. Code
        /// 1 gives a six-item "Success" row. Any other code gives a "Failed" row with a seventh
        /// item from GetDcCommunicationKbLinks for the error text. Exceptions are logged and not
        /// rethrown, so one bad row does not abort the scan.
        /// </summary>
        public void Http_dcbw_successorfailureStatusUpdate(String ServerColoumn, String Serveraddress, String Port, String Protocol, String Error_string, int Errorcode)
        {
            try
            {
                if (Errorcode == 1)
                {
                    global_data.dc_http.SyncAdd(new object[] { ServerColoumn, Serveraddress, Port, Protocol, "Success", Error_string });
                }
                else
                {
                    global_data.dc_http.SyncAdd(new object[] { ServerColoumn, Serveraddress, Port, Protocol, "Failed", Error_string, global_data.GetDcCommunicationKbLinks(Error_string) });
                }
            }
            catch (Exception Ex)
            {
                Logger.USERMSG("Http_dcbw_successorfailureStatusUpdate : Exception occured ->" + Ex.Message);
            }
        }

        /// <summary>
        /// Copies the worker outcome into the shared Result field. Cancelled and Error are checked
        /// before Result is read, because RunWorkerCompletedEventArgs.Result throws when the worker
        /// was cancelled or threw.
        /// </summary>
        void http_dcbw_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                if (e.Error == null && e.Result != null)
                {
                    // A result string other than "Success" or "Failure" leaves Result unchanged,
                    // and so does a cancelled run.
                    if (e.Result.ToString() == "Success")
                    {
                        Result = "Success";
                    }
                    else if (e.Result.ToString() == "Failure")
                    {
                        Result = "Failure";
                    }
                }
                else
                {
                    // A thrown exception or a null result counts as "Failure". This covers an
                    // exception raised before the try in http_dcbw_DoWork.
                    Result = "Failure";
                }
            }
        }

        /// <summary>
        /// Wrapper worker: it starts http_distbw and blocks its own thread polling the shared
        /// Result field until a known outcome or a cancellation arrives. The handlers are attached
        /// to http_distbw on every call before RunWorkerAsync.
        /// </summary>
        private void http_distWorker_DoWork(object Sender, DoWorkEventArgs e)
        {
            try
            {
                // Cancellation must be enabled before the CancelAsync call below, because
                // BackgroundWorker.CancelAsync throws InvalidOperationException when
                // WorkerSupportsCancellation is false.
                http_distbw.WorkerSupportsCancellation = true;

                http_distbw.DoWork += new DoWorkEventHandler(http_distbw_DoWork);
                http_distbw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(http_distbw_RunCompleted);

                http_distbw.RunWorkerAsync();

                // There is no timeout. Only "Success", "Failure" or "Disabled" in Result, or a
                // cancellation of http_distWorker, ends the loop; any other value keeps it
                // waiting.
                while (true)
                {
                    if (!http_distWorker.CancellationPending)
                    {
                        if (Result == "Success")
                        {
                            // A non-zero banner level is set to 4 once the connection is
                            // confirmed; a level of 0 is left as it is.
                            if (global_data.DSAuthParamBannerErrorLevel != 0)
                            {
                                global_data.DSAuthParamBannerErrorLevel = 4;
                                Logger.USERMSG("Removing-banner since connection between DS-Tool is established.");
                            }
                            e.Result = "Success";
                            // Result is reset to null after it is consumed so the shared field
                            // does not carry into the next wait. A stale "Success" would otherwise
                            // end the next poll at once.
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
                        // Setting e.Cancel marks this worker's completion as cancelled. The inner
                        // worker is only asked to stop and is not waited for.
                        e.Cancel = true;
                        http_distbw.CancelAsync();
                        break;
                    }
                    // With a 500 ms poll, results and cancellation requests are noticed within
                    // about half a second.
                    Thread.Sleep(500);
                }
            }
            catch (Exception Ex)
            {
                Logger.USERMSG(Ex.Message);
                // Any exception in starting or polling reports "Failure" for the wrapper.
                e.Result = "Failure";
            }

        }

        /// <summary>
        /// Acts on the wrapper worker's outcome. Cancelled is checked first because e.Result throws
        /// on a cancelled run; the inner worker is asked to stop again.
        /// </summary>
        private void http_distWorker_RunCompleted(object Sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                http_distbw.CancelAsync();
                return;
            }

            // "Success" and "Failure" update the UI and call scan_nextComponent only when
            // is_stopped is "no"; otherwise nothing further runs, so the scan does not advance.
            // "Disabled" always advances.
            if (e.Result.ToString() == "Success")
            {
                if (global_data.DSAuthParamBannerErrorLevel != 0)
                {
                    global_data.DSAuthParamBannerErrorLevel = 4;
                }
                Logger.USERMSG("Removing-banner since connection between DS-Tool is established.");
                if (global_data.is_stopped == "no")
                {
                    global_data.dist_isavailable = "yes";
                    // A pending DNS warning turns a success into a warning: a warnings["dist"]
                    // text plus "Warning" for both the tree view icon and the result panel.
                    if (global_data.dist_dnsWarning)
                    {
                        global_data.warnings["dist"] = "Check DNS Mapping";
                        update_treeViewIconValue("dist", "Warning");
                        update_result_inUI("dist", "Warning");
                    }
                    else if (!global_data.dist_dnsWarning)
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
                    // A failed check still sets dist_isavailable to "yes"; only "Disabled" sets it
                    // to "no".
                    global_data.dist_isavailable = "yes";
                    update_treeViewIconValue("dist", "Failure");
                    update_result_inUI("dist", "Failure");
                    scan_nextComponent();
                }
            }
            else if (e.Result.ToString() == "Disabled")
            {
                // "Disabled" marks the distribution server unavailable and updates only the result
                // panel, leaving the tree view icon unchanged.
                global_data.dist_isavailable = "no";
                update_result_inUI("dist", "Disabled");
                scan_nextComponent();
            }
        }
    }
}
#pragma warning restore 1591
