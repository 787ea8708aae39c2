/*
 * Checks whether the agent can reach its management server and turns the outcome into result rows,
 * a summary text and a Success or Failure verdict for the scan window. http_dcbw_DoWork reads the
 * agent's server settings from the registry. It then either asks the agent service and its utility
 * for live results or loads saved ones from JSON, following a cloud path or an on-premises path,
 * and hands each checked address to Http_dcbw_successorfailureStatusUpdate, which records it in
 * global_data.dc_http. http_dcbw_RunCompleted copies the worker's verdict into the window's Result
 * field. The distribution-server check uses a nested worker: http_distWorker_DoWork starts
 * http_distbw and polls Result until a verdict appears, and http_distWorker_RunCompleted updates
 * the tree view and moves the scan to the next component. State is shared through global_data,
 * such as dc_nametext, errors, the route and cloud flags and the banner levels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web.Script.Serialization;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Media.Animation;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for scanning_imageview.xaml
    /// </summary>
    public partial class scanning_imageview : Window
    {
        /// <summary>
        /// Runs on a BackgroundWorker thread, so it reports only through e.Result and global_data
        /// and never touches controls directly. e.Result ends as "Success" or "Failure", which
        /// http_dcbw_RunCompleted reads. A pending cancellation only skips the check loop and the
        /// row updates; the summary and the verdict at the end are still computed, and with Success
        /// left at 0 they give Failure.
        /// </summary>
        private void http_dcbw_DoWork(Object Sender, DoWorkEventArgs e)
        {
            Logger.DEBUGMSG("@@@@ Inside http_dcbw_DoWork @@@@ ");
            // Dcname keeps only the first non-empty line of the current summary, so "srv01\r\nIP:
            // host\r\n" gives "srv01" and the rebuilt summary at the end keeps the same heading.
            // An empty or all-newline dc_nametext makes the index throw here, before the try
            // block, so the worker ends with e.Error set and http_dcbw_RunCompleted records
            // Failure.
            string dcname = null, DCServerPort = null, DCServerProtocol = null, exception_occured = null, Dcname = global_data.dc_nametext.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)[0];
            // Success alone decides the final verdict, and zero means Failure. The cloud path
            // treats it as a flag that any failing block clears, while the on-premises path treats
            // it as a count of reachable entries.
            int Success = 0;
            String proxy_server = null;
            Registry_Oper Registry_Conf;
            string dcregpath, ProxyEnabled = null, proxy_username, TempPath;
            Hashtable values, dcvalues;
            
            
            try
            {
                Registry_Conf = new Registry_Oper();
                // The same base key is read again in the cloud branch, and with \\ServerInfo
                // appended for the server values just below.
                dcregpath = "ZenvaTix\\DesktopCentral\\DCAgent";
                values = Registry_Conf.Enumerate_Key(dcregpath, "Proxy");

                // A null result means nothing was read, so the proxy stays off and ProxyEnabled
                // stays null.
                if (values != null)
                {
                    foreach (DictionaryEntry entry in values)
                    {
                        // The value is lowered before the compare, so "Yes" or "YES" in the
                        // registry also switch the proxy on.
                        if (entry.Key.ToString() == "ProxyEnabled")
                            ProxyEnabled = entry.Value.ToString().ToLower();
                    }
                    if (ProxyEnabled == "yes")
                    {
                        // Marks the proxy as in use for the rest of the scan and sets the proxy
                        // entry of the tree-view icon table to 1.
                        global_data.proxy_isenabled = "yes";
                        global_data.treeview_icons["proxy"] = 1;
                        
                        // Only proxy_server is used later, where it is appended to the summary
                        // after global_data.siv_viaproxy.
                        foreach (DictionaryEntry entry in values)
                        {
                            if (entry.Key.ToString() == "ProxyServerName")
                                proxy_server = entry.Value.ToString();

                            if (entry.Key.ToString() == "ProxyUserName")
                                proxy_username = entry.Value.ToString();

                            if (entry.Key.ToString() == "ProxyByPass")
                                TempPath = entry.Value.ToString();
                        }
                    }
                }

                // The proxy values are no longer needed once proxy_server and ProxyEnabled are
                // taken from them.
                if (values != null)
                    values.Clear();

                // dcPortKey names the registry value that holds the port for the stored protocol.
                // The third pass below fills it, and only the on-premises branch uses it.
                string dcPortKey = null;

                Registry_Conf = new Registry_Oper();
                dcregpath = "ZenvaTix\\DesktopCentral\\DCAgent\\ServerInfo";
                // dcvalues holds every value under the ServerInfo key and is walked in three
                // passes. The first picks the default IP line and the port value names, the second
                // formats the port text and the third settles dcPortKey. Hashtable enumeration
                // order is not defined by .NET.
                dcvalues = Registry_Conf.Enumerate_Key(dcregpath);
                http_oper h_oper = new http_oper();


                // key1 becomes the "IP: ..." line of the summary, and key2 first names the port
                // value and later holds its "Port: ..." text. key3 names the distribution-server
                // port value and is used only while isDSRouteEnabled is "true".
                string key1 = null, key2 = null, key3 = null, dsport = null;
                


                // The default IP line depends on the setup. With isDSRouteEnabled "true" it is
                // DistributionServerIPAddress. With SC_Enabled on a non-cloud, non-MSP setup it is
                // DCServerSecIPAddress, and otherwise it is DCServerIPAddress. A successful live
                // check may replace it later.
                foreach (DictionaryEntry entry in dcvalues)
                {
                    if (global_data.isDSRouteEnabled.Equals("true"))
                    {

                        if (entry.Key.ToString() == "DistributionServerIPAddress")
                        {
                            key1 = "IP: " + entry.Value.ToString();
                        }
                    }
                    else
                    {
                        if (global_data.SC_Enabled && !(global_data.isDSRouteEnabled.Equals("true")) && global_data.isCloud != 1 && !global_data.Is_Msp)
                        {
                            if (entry.Key.ToString() == "DCServerSecIPAddress")
                            {
                                key1 = "IP: " + entry.Value.ToString();
                            }
                        }
                        else
                        {
                            if (entry.Key.ToString() == "DCServerIPAddress")
                            {
                                key1 = "IP: " + entry.Value.ToString();
                            }
                        }
                    }


                    // key2 is reassigned on every entry from the protocol read so far. The last
                    // entry is handled after DCServerProtocol has been read wherever it sits, so
                    // after the loop "http" gives DCServerPort and any other value, or none, gives
                    // DCServerSecurePort.
                    if (entry.Key.ToString() == "DCServerProtocol")
                        DCServerProtocol = entry.Value.ToString();

                    if (DCServerProtocol == "http")
                    {
                        key2 = "DCServerPort";
                    }
                    else
                    {
                        key2 = "DCServerSecurePort";
                    }

                    // key3 follows the DC protocol, not the distribution protocol, so the
                    // distribution port is looked up under its secure name whenever
                    // DCServerProtocol is not "http".
                    if (global_data.isDSRouteEnabled.Equals("true"))
                    {
                        if (entry.Key.ToString() == "DistributionServerProtocol")
                            dsport = entry.Value.ToString();

                        if (DCServerProtocol == "http")
                        {
                            key3 = "DistributionServerPort";
                        }
                        else
                        {
                            key3 = "DistributionServerSecurePort";
                        }
                    }
                }


                // temp1 gathers the ports for the summary line used with isDSRouteEnabled. For
                // example, DCServerSecurePort 8383 and DistributionServerSecurePort 8384 give
                // "Ports: 8383 & 8384", or the reverse order, since Hashtable order decides.
                string temp1 = string.Empty;

                foreach (DictionaryEntry entry in dcvalues)
                {
                    if (entry.Key.ToString() == key2)
                    {
                        // key2 changes here from a value name to display text, so
                        // "DCServerSecurePort" with value 8383 becomes "Port: 8383". That text is
                        // what the non-DS summary shows.
                        key2 = "Port: " + entry.Value.ToString();
                        if (temp1.Equals(string.Empty))
                        {
                            temp1 = "Ports: " + entry.Value.ToString();
                        }
                        else
                        {
                            temp1 += " & " + entry.Value.ToString();
                        }
                    }
                    else if (global_data.isDSRouteEnabled.Equals("true") && entry.Key.ToString() == key3)
                    {
                        // The distribution port is appended only with isDSRouteEnabled "true".
                        // Without it only the DC port enters temp1, and temp1 is then unused.
                        if (temp1.Equals(string.Empty))
                        {
                            temp1 = "Ports: " + entry.Value.ToString();
                        }
                        else
                        {
                            temp1 += " & " + entry.Value.ToString();
                        }
                    }
                }


                // The third pass maps the protocol to dcPortKey: "https" gives DCServerSecurePort
                // and "http" gives DCServerPort. Any other protocol leaves it null, so the
                // on-premises pass never matches a port and DCServerPort stays null.
                foreach (DictionaryEntry entry in dcvalues)
                {
                    if (entry.Key.ToString() == "DCServerProtocol")
                    {
                        DCServerProtocol = entry.Value.ToString();
                        if (DCServerProtocol == "https")
                        {
                            dcPortKey = "DCServerSecurePort";
                        }
                        else if (DCServerProtocol == "http")
                        {
                            dcPortKey = "DCServerPort";
                        }
                    }
                }


                // isCloud == 1 selects the cloud check, and every other value runs the on-premises
                // server check.
                if (global_data.isCloud == 1)
                { 
                    
                // The body runs at most once because both of its ends break. A cancellation
                // already pending here skips it entirely.
                while (!http_dcbw.CancellationPending)
                    {

                        bool enabledc = true;
                        // Cloud rows default to port 443. A DCServerPort value under ServerInfo
                        // replaces it below.
                        DCServerPort = "443"; // no i18n
                        // The cloud branch starts Success at 1 and drops it to 0 whenever a
                        // returned block reports ErrorCode 0, and a missing ErrorCode counts as 0.
                        // So Success survives only if every returned block reports a nonzero code.
                        // The JSON path applies the same rule to the saved codes.
                        Success = 1;
                        string dcname1 = "";
                        string dcserverip = "", CDNserverName = "", CDNPort = "";
                        int success_or_failure = 0, cdn_success_or_failure = 0;
                        string res_str = string.Empty, cdn_res_str = string.Empty;
                        string dserver_name = string.Empty, CDNHost = string.Empty, CDNConfigPath = string.Empty;
                        int dserver_success_or_failure = 0;
                        // The patch database names start from built-in defaults, and only the
                        // utility's blocks replace them. patchdb1_port and patchdb2_port carry the
                        // message text that becomes each row's error string.
                        string patchdb1_name = "patchdb.vendor.example", patchdb1_port = "", patchdb2_name = "patchdatabase.vendor.example", patchdb2_port = "";
                        int patchdb1_success_or_failure = 0, patchdb2_success_or_failure = 0;
                        var patchdb_port = "443";

                        dcregpath = "ZenvaTix\\DesktopCentral\\DCAgent";
                        // Both keys are read again here instead of reusing dcvalues, so these
                        // values reflect the registry at check time.
                        Hashtable dcagentValues = Registry_Conf.Enumerate_Key(dcregpath);
                        Hashtable dcServerInfoValues = Registry_Conf.Enumerate_Key(dcregpath + "\\ServerInfo");

                        // downloadParams supplies the default download server name from its domain
                        // and the port shown on the download row.
                        global_data.DownloadServerParams downloadParams = new global_data.DownloadServerParams();

                        //setting default downloadserver Name as domainName
                        dcserverip = downloadParams.domain;
                        
                        foreach (DictionaryEntry entry in dcagentValues)
                        {
                            // Value names compare case-insensitively here, unlike the exact
                            // compares in the on-premises branch.
                            if (String.Compare(entry.Key.ToString(), "CDNBaseUrl", true) == 0)
                            {
                                try
                                {
                                    // A base URL whose host is H and whose path is /base gives
                                    // CDNHost H and CDNConfigPath "/base/agent/config.txt".
                                    Uri uriValue = new Uri(entry.Value.ToString());
                                    CDNHost = uriValue.Host;
                                    CDNserverName = CDNHost;
                                    
                                    // Uri reports -1 when the URL has no port and its scheme has
                                    // no default port, and the CDN row then shows 443. An explicit
                                    // port such as 8443 is kept as text.
                                    if (uriValue.Port == -1)
                                    {
                                        CDNPort = "443";
                                    }
                                    else
                                    {
                                        CDNPort = Convert.ToString(uriValue.Port);
                                    }
                                    CDNConfigPath = uriValue.PathAndQuery;
                                    CDNConfigPath += "/agent/config.txt";
                                }
                                catch (Exception ex)
                                {
                                    // If the value cannot be parsed as a URI, the host and path
                                    // are cleared and the port stays 443. CDNserverName stays
                                    // empty, so no CDN row appears unless the utility names a CDN
                                    // server.
                                    CDNHost = String.Empty;
                                    CDNPort = "443";
                                    CDNConfigPath = string.Empty;
                                }
                            }
                            // "yes" in any case keeps enabledc true, and any other value sets it
                            // false; a missing value leaves the default true. After the rows,
                            // enabledc decides whether the patch database rows are added.
                            if (String.Compare(entry.Key.ToString(), "EnableDistributionServer", true) == 0)
                            {
                                try
                                {
                                    if (String.Compare(entry.Value.ToString(), "yes", true) == 0)
                                    {
                                        enabledc = true;

                                    }
                                    else
                                    {
                                        enabledc = false;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    enabledc = true;
                                }
                            }
                        }

                        
                            foreach (DictionaryEntry entry in dcServerInfoValues)
                            {
                                // DCServerName and DCServerPort give the defaults for the main
                                // cloud row. In the live path the utility's "Server Name" block
                                // overrides the name.
                                if (String.Compare(entry.Key.ToString(), "DCServerName", true) == 0)
                                {
                                    try
                                    {
                                        dcname1 = entry.Value.ToString();
                                    }
                                    catch (Exception ex)
                                    {
                                        dcname1 = String.Empty;
                                    }
                                }
                                if (String.Compare(entry.Key.ToString(), "DCServerPort", true) == 0)
                                {
                                    try
                                    {
                                        DCServerPort = entry.Value.ToString();
                                    }
                                    catch (Exception ex)
                                    {
                                        DCServerPort = "443";
                                    }
                                }
                            }

                        // Logged so the trace shows whether the results below are live or
                        // replayed.
                        Logger.USERMSG("isloadfromjson: {0}", global_data.IsLoadFromJson);

                        // IsLoadFromJson chooses between a live check through the agent service
                        // and replaying results saved earlier.
                        if (!global_data.IsLoadFromJson)
                        {    
                            // The live check needs the running service. It is sent control code
                            // 215, then getResponseFromATTUtil("-cloud") returns the utility's
                            // answer as text. A null answer or a stopped service gives every row
                            // the same failure message.
                            if (global_data.isServiceRunning()) //No i18n
                             {
                                global_data.SendControlCodeToService(215);
                                string response = global_data.getResponseFromATTUtil("-cloud");
                                
                                if (response != null)
                                {
                                    // global_data.Parse turns the answer into nested dictionaries.
                                    // The as-cast yields null for any other shape, and then no
                                    // block is read.
                                    var dictionaryResult = global_data.Parse(response) as Dictionary<string, object>;
                                    if (dictionaryResult != null)
                                    {
                                        // An "Error" block means the utility itself failed. Its
                                        // ErrorString, or a fixed fallback text, is copied into
                                        // every message field so each row shows it, and
                                        // errors["dc"] records it.
                                        var errorResult = dictionaryResult.ContainsKey("Error") ? dictionaryResult["Error"] as Dictionary<string, object> : null;

                                        if (errorResult != null)
                                        {
                                            exception_occured = errorResult.ContainsKey("ErrorString") ? errorResult["ErrorString"] as string : "Unknown error from TSToolUtil";
                                            e.Result = "Failure";
                                            global_data.errors["dc"] = exception_occured;
                                            Success = 0;
                                            res_str = exception_occured;
                                            cdn_res_str = exception_occured;
                                            dserver_name = exception_occured;
                                            patchdb1_port = exception_occured;
                                            patchdb2_port = exception_occured;
                                        }
                                        else
                                        {
                                            // Each server has its own block keyed by display name,
                                            // holding Name, ErrorString and ErrorCode. A missing
                                            // block leaves that server's registry or built-in
                                            // defaults untouched.
                                            var dcAgentBannerInfo = dictionaryResult.ContainsKey("Server Name") ? dictionaryResult["Server Name"] as Dictionary<string, object> : null;
                                            var CDNAgentBannerInfo = dictionaryResult.ContainsKey("CDN Server Name") ? dictionaryResult["CDN Server Name"] as Dictionary<string, object> : null;
                                            var DServerNameInfo = dictionaryResult.ContainsKey("Download Server Name") ? dictionaryResult["Download Server Name"] as Dictionary<string, object> : null;
                                            var patchdb1Info = dictionaryResult.ContainsKey("Patch DB1 Server Name") ? dictionaryResult["Patch DB1 Server Name"] as Dictionary<string, object> : null;
                                            var patchdb2Info = dictionaryResult.ContainsKey("Patch DB2 Server Name") ? dictionaryResult["Patch DB2 Server Name"] as Dictionary<string, object> : null;

                                            //Loading and setting-up DC server val
                                            if (dcAgentBannerInfo != null)
                                            {
                                                dcname1 = dcAgentBannerInfo.ContainsKey("Name") ? dcAgentBannerInfo["Name"] as string : null;
                                                res_str = dcAgentBannerInfo.ContainsKey("ErrorString") ? dcAgentBannerInfo["ErrorString"] as string : null;

                                                // Convert.ToInt32 accepts a parsed number or numeric
                                                // text. Non-numeric text throws, and the outer catch
                                                // turns that into Failure.
                                                success_or_failure = dcAgentBannerInfo.ContainsKey("ErrorCode") ? Convert.ToInt32(dcAgentBannerInfo["ErrorCode"]) : 0;

                                                if (success_or_failure == 0)
                                                {
                                                    Success = 0;
                                                }
                                            }

                                            // Loading and setting-up CDN server val
                                            if (CDNAgentBannerInfo != null)
                                            {
                                                // The CDN block replaces the host taken from
                                                // CDNBaseUrl, but the row keeps the port derived
                                                // from that URL.
                                                CDNserverName = CDNAgentBannerInfo.ContainsKey("Name") ? CDNAgentBannerInfo["Name"] as string : null;
                                                cdn_res_str = CDNAgentBannerInfo.ContainsKey("ErrorString") ? CDNAgentBannerInfo["ErrorString"] as string : null;

                                                cdn_success_or_failure = CDNAgentBannerInfo.ContainsKey("ErrorCode") ? Convert.ToInt32(CDNAgentBannerInfo["ErrorCode"]) : 0;

                                                if (cdn_success_or_failure == 0)
                                                {
                                                    Success = 0;
                                                }
                                            }
                                            // Loading and setting-up Download server val
                                            if (DServerNameInfo != null)
                                            {
                                                // The download server block replaces the domain
                                                // default in dcserverip.
                                                dcserverip = DServerNameInfo.ContainsKey("Name") ? DServerNameInfo["Name"] as string : null;
                                                dserver_name = DServerNameInfo.ContainsKey("ErrorString") ? DServerNameInfo["ErrorString"] as string : null;
                                                dserver_success_or_failure = DServerNameInfo.ContainsKey("ErrorCode") ? Convert.ToInt32(DServerNameInfo["ErrorCode"]) : 0;

                                                if (dserver_success_or_failure == 0)
                                                {
                                                    Success = 0;
                                                }
                                            }
                                            // Loading and setting-up patch DB server val
                                            if (patchdb1Info != null)
                                            {
                                                // A block without Name sets the name to null, which
                                                // then keeps that patch row out.
                                                patchdb1_name = patchdb1Info.ContainsKey("Name") ? patchdb1Info["Name"] as string : null;
                                                patchdb1_port = patchdb1Info.ContainsKey("ErrorString") ? patchdb1Info["ErrorString"] as string : null;
                                                patchdb1_success_or_failure = patchdb1Info.ContainsKey("ErrorCode") ? Convert.ToInt32(patchdb1Info["ErrorCode"]) : 0;

                                                if (patchdb1_success_or_failure == 0)
                                                {
                                                    Success = 0;
                                                }
                                            }
                                            if (patchdb2Info != null)
                                            {
                                                patchdb2_name = patchdb2Info.ContainsKey("Name") ? patchdb2Info["Name"] as string : null;
                                                patchdb2_port = patchdb2Info.ContainsKey("ErrorString") ? patchdb2Info["ErrorString"] as string : null;
                                                patchdb2_success_or_failure = patchdb2Info.ContainsKey("ErrorCode") ? Convert.ToInt32(patchdb2Info["ErrorCode"]) : 0;

                                                if (patchdb2_success_or_failure == 0)
                                                {
                                                    Success = 0;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A null answer is treated like an Error block, and its
                                    // message fills every row.
                                    Logger.USERMSG("No response received from the TS Tool utility.");
                                    e.Result = "Failure";
                                    exception_occured = "No response received from the TS Tool utility.";
                                    global_data.errors["dc"] = exception_occured;
                                    Success = 0;
                                    res_str = exception_occured;
                                    cdn_res_str = exception_occured;
                                    dserver_name = exception_occured;
                                    patchdb1_port = exception_occured;
                                    patchdb2_port = exception_occured;
                                }
                            }
                            else
                            {
                                // A stopped service fails the check in the same way, since no live
                                // answer can be obtained.
                                Logger.USERMSG("Service is not running; unable to verify EC Cloud connectivity.");
                                e.Result = "Failure";
                                exception_occured = "Service is not running; unable to verify EC Cloud connectivity.";
                                global_data.errors["dc"] = exception_occured;
                                Success = 0;
                                res_str = exception_occured;
                                cdn_res_str = exception_occured;
                                dserver_name = exception_occured;
                                patchdb1_port = exception_occured;
                                patchdb2_port = exception_occured;
                            }
                        }
                        else
                        {
                            Logger.USERMSG("Loading DC Cloud connectivity results from JSON.");
                            // getRetValandError returns the saved code for a row and passes its
                            // message through the out argument. The saved key for the main row is
                            // "DCServerName", not the "Server Name" used in the live answer.
                            success_or_failure = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerName", out res_str);
                            cdn_success_or_failure = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "CDN Server Name", out cdn_res_str);
                            dserver_success_or_failure = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Download Server Name", out dserver_name);
                            patchdb1_success_or_failure = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Patch DB1 Server Name", out patchdb1_port);
                            patchdb2_success_or_failure = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "Patch DB2 Server Name", out patchdb2_port);
                            if (success_or_failure == 0 || cdn_success_or_failure == 0 || dserver_success_or_failure == 0 || patchdb1_success_or_failure == 0 || patchdb2_success_or_failure == 0)
                                Success = 0;

                        }


                        // A row is added only when both its address and its message are non-empty
                        // and no cancellation is pending. For example, an empty DCServerName in
                        // the registry and no "Server Name" block leave out the main row.
                        if (!string.IsNullOrEmpty(dcname1) && !string.IsNullOrEmpty(res_str) && !http_dcbw.CancellationPending)
                        {
                            Http_dcbw_successorfailureStatusUpdate("DCServerName", dcname1, DCServerPort, DCServerProtocol, res_str, success_or_failure);
                        }

                        if (!string.IsNullOrEmpty(CDNserverName) && !string.IsNullOrEmpty(cdn_res_str) && !http_dcbw.CancellationPending)
                        {
                            Http_dcbw_successorfailureStatusUpdate("CDN Server Name", CDNserverName, CDNPort, DCServerProtocol, cdn_res_str, cdn_success_or_failure);
                        }

                        if (!string.IsNullOrEmpty(dcserverip) && !string.IsNullOrEmpty(dserver_name) && !http_dcbw.CancellationPending)
                        {
                            // The download row uses downloadParams.port, while DCServerProtocol
                            // still holds the value read from ServerInfo at the start.
                            Http_dcbw_successorfailureStatusUpdate("Download Server Name", dcserverip, downloadParams.port, DCServerProtocol, dserver_name, dserver_success_or_failure);
                        }
                        // With enabledc true the patch database rows are never added. With it
                        // false they are added only when pmpordc is 1 or 2.
                        if (enabledc)
                        {
                            break;
                        }
                        else
                        {
                            if (global_data.pmpordc == 1 || global_data.pmpordc == 2)
                            {
                                if (!string.IsNullOrEmpty(patchdb1_name) && !string.IsNullOrEmpty(patchdb1_port) && !http_dcbw.CancellationPending)
                                {
                                    // Both patch database rows use the fixed port 443 from
                                    // patchdb_port.
                                    Http_dcbw_successorfailureStatusUpdate("Patch DB1 Server Name", patchdb1_name, patchdb_port, DCServerProtocol, patchdb1_port, patchdb1_success_or_failure);
                                }

                                if (!string.IsNullOrEmpty(patchdb2_name) && !string.IsNullOrEmpty(patchdb2_port) && !http_dcbw.CancellationPending)
                                {
                                    Http_dcbw_successorfailureStatusUpdate("Patch DB2 Server Name", patchdb2_name, patchdb_port, DCServerProtocol, patchdb2_port, patchdb2_success_or_failure);
                                }
                            }
                            break;
                        }
                    }

                }
                else
                {
                    // Each of the five on-premises entries has a name, a message, a code and a
                    // reachability flag, numbered 1 to 5 in this order: last-access name, server
                    // name, server IP, flat name and secondary IP.
                    string dclastaccessname1 = "", dcname1 = "", dcserverip1 = "", flatservername1 = "", endpointDCIP1 = "";
                    string res_str1 = "", res_str2 = "", res_str3 = "", res_str4 = "", res_str5 = "";
                    string serverColumn = "";
                    int success_or_failure1 = 0, success_or_failure2 = 0, success_or_failure3 = 0,
                        success_or_failure4 = 0, success_or_failure5 = 0;
                    bool success1 = false, success2 = false, success3 = false, success4 = false, success5 = false;
                while (!http_dcbw.CancellationPending)
                {
                    // The registry supplies default addresses for the five entries. With
                    // isDSRouteEnabled "true" the same slots are filled from the Distribution*
                    // values instead of the DC* values. The port comes from whichever value
                    // dcPortKey names.
                    foreach (DictionaryEntry entry in dcvalues)
                    {
                        if (!global_data.isDSRouteEnabled.Equals("true"))
                        {
                            if (entry.Key.ToString() == "DCLastAccessName")
                                dclastaccessname1 = entry.Value.ToString();

                            if (entry.Key.ToString() == "DCServerName")
                                dcname1 = entry.Value.ToString();

                            if (entry.Key.ToString() == "DCServerIPAddress")
                                dcserverip1 = entry.Value.ToString();

                            if (entry.Key.ToString() == "DCServerFlatName")
                                flatservername1 = entry.Value.ToString();

                            if (entry.Key.ToString() == "DCServerSecIPAddress")
                                endpointDCIP1 = entry.Value.ToString();
                        }
                        else
                        {
                            if (entry.Key.ToString() == "DistributionLastAccessName")
                                dclastaccessname1 = entry.Value.ToString();

                            if (entry.Key.ToString() == "DistributionServerName")
                                dcname1 = entry.Value.ToString();

                            if (entry.Key.ToString() == "DistributionServerIPAddress")
                                dcserverip1 = entry.Value.ToString();

                            if (entry.Key.ToString() == "DistributionServerFlatName")
                                flatservername1 = entry.Value.ToString();

                            if (entry.Key.ToString() == "DistributionServerSecIPAddress")
                                endpointDCIP1 = entry.Value.ToString();
                        }
                        if (entry.Key.ToString() == dcPortKey)
                            DCServerPort = entry.Value.ToString();
                    }

                    
                    // Logged so the trace shows whether the results below are live or replayed.
                    Logger.USERMSG("isloadfromjson: {0}", global_data.IsLoadFromJson);
                    if (!global_data.IsLoadFromJson)
                    {
                        if (global_data.isServiceRunning())
                        {
                            // This follows the same live sequence as the cloud path, but with
                            // control code 213 and the "-dc" argument.
                            global_data.SendControlCodeToService(213);
                           string response = global_data.getResponseFromATTUtil("-dc");
                           
                            if (response != null)
                            {
                                var dictionaryResult = global_data.Parse(response) as Dictionary<string, object>;
                                if (dictionaryResult != null)
                                {   
                                    var errorResult = dictionaryResult.ContainsKey("Error") ? dictionaryResult["Error"] as Dictionary<string, object> : null;

                                    // The banner block is read before the Error check, so its
                                    // global_data flags update even when the utility reports an
                                    // error. A missing key resets its level to 0 or its flag to
                                    // false.
                                    var dcAuthParamBannerInfo = dictionaryResult.ContainsKey("AuthParamBannerInfo") ? dictionaryResult["AuthParamBannerInfo"] as Dictionary<string, object> : null;

                                    if(dcAuthParamBannerInfo != null)
                                    {
                                        global_data.DCAuthParamBannerErrorLevel = dcAuthParamBannerInfo.ContainsKey("AuthParamBannerErrorLevel") ? Convert.ToUInt32(dcAuthParamBannerInfo["AuthParamBannerErrorLevel"]) : 0;

                                        global_data.IsCSRPresent = dcAuthParamBannerInfo.ContainsKey("isCSRPresent") ? Convert.ToBoolean(dcAuthParamBannerInfo["isCSRPresent"]) : false;
                                        global_data.IsAuthTokenPresent = dcAuthParamBannerInfo.ContainsKey("isAuthTokenPresent") ? Convert.ToBoolean(dcAuthParamBannerInfo["isAuthTokenPresent"]) : false;
                                        global_data.IsDSAuthTokenPresent = dcAuthParamBannerInfo.ContainsKey("isDSAuthTokenPresent") ? Convert.ToBoolean(dcAuthParamBannerInfo["isDSAuthTokenPresent"]) : false;
                                    }

                                    // As in the cloud path, an Error block copies one message into
                                    // all five entries and leaves every flag false.
                                    if (errorResult != null)
                                    {
                                        exception_occured = errorResult.ContainsKey("ErrorString") ? errorResult["ErrorString"] as string : "Unknown error from TSToolUtil";

                                    
                                        e.Result = "Failure";
                                        global_data.errors["dc"] = exception_occured;
                                        Success = 0;
                                        res_str1 = exception_occured;
                                        res_str2 = exception_occured;
                                        res_str3 = exception_occured;
                                        res_str4 = exception_occured;
                                        res_str5 = exception_occured;
                                    }
                                    else
                                    {
                                        // The answer is read only under the DC* key names, even
                                        // with isDSRouteEnabled "true". Each block it returns
                                        // replaces the registry default for its slot.
                                        var dclastaccessname = dictionaryResult.ContainsKey("DCLastAccessName") ? dictionaryResult["DCLastAccessName"] as Dictionary<string, object> : null;
                                        var dcservername = dictionaryResult.ContainsKey("DCServerName") ? dictionaryResult["DCServerName"] as Dictionary<string, object> : null;
                                        var serverip = dictionaryResult.ContainsKey("DCServerIPAddress") ? dictionaryResult["DCServerIPAddress"] as Dictionary<string, object> : null;
                                        var flatservername = dictionaryResult.ContainsKey("DCServerFlatName") ? dictionaryResult["DCServerFlatName"] as Dictionary<string, object> : null;
                                        var endpointDCIP = dictionaryResult.ContainsKey("DCServerSecIPAddress") ? dictionaryResult["DCServerSecIPAddress"] as Dictionary<string, object> : null;


                                        if (dclastaccessname != null)
                                        {
                                            dclastaccessname1 = dclastaccessname.ContainsKey("Name") ? dclastaccessname["Name"] as string : null;
                                            res_str1 = dclastaccessname.ContainsKey("ErrorString") ? dclastaccessname["ErrorString"] as string : null;

                                            success_or_failure1 = dclastaccessname.ContainsKey("ErrorCode") ? Convert.ToInt32(dclastaccessname["ErrorCode"]) : 0;
                                            // In the DC branch Success counts reachable entries.
                                            // It starts at 0 and grows by 1 for each ErrorCode 1,
                                            // so a single reachable entry makes the overall result
                                            // Success. The JSON path sets the same flags and count
                                            // from the saved codes.
                                            if (success_or_failure1 == 1)
                                            {
                                                Success = Success + success_or_failure1;
                                                success1 = true;
                                            }

                                        }

                                        if (dcservername != null)
                                        {
                                            dcname1 = dcservername.ContainsKey("Name") ? dcservername["Name"] as string : null;
                                            res_str2 = dcservername.ContainsKey("ErrorString") ? dcservername["ErrorString"] as string : null;

                                            // The same count applies to each of the other four
                                            // entries. An ErrorCode other than 1, including 0 or a
                                            // missing code, adds nothing and leaves the entry's
                                            // flag false.
                                            success_or_failure2 = dcservername.ContainsKey("ErrorCode") ? Convert.ToInt32(dcservername["ErrorCode"]) : 0;
                                            if (success_or_failure2 == 1)
                                            {
                                                Success = Success + success_or_failure2;
                                                success2 = true;
                                            }
                                        }


                                        if (serverip != null)
                                        {
                                            dcserverip1 = serverip.ContainsKey("Name") ? serverip["Name"] as string : null;
                                            res_str3 = serverip.ContainsKey("ErrorString") ? serverip["ErrorString"] as string : null;

                                            success_or_failure3 = serverip.ContainsKey("ErrorCode") ? Convert.ToInt32(serverip["ErrorCode"]) : 0;
                                            if (success_or_failure3 == 1)
                                            {
                                                Success = Success + success_or_failure3;
                                                success3 = true;
                                            }
                                        }


                                        if (flatservername != null)
                                        {
                                            flatservername1 = flatservername.ContainsKey("Name") ? flatservername["Name"] as string : null;
                                            res_str4 = flatservername.ContainsKey("ErrorString") ? flatservername["ErrorString"] as string : null;

                                            success_or_failure4 = flatservername.ContainsKey("ErrorCode") ? Convert.ToInt32(flatservername["ErrorCode"]) : 0;
                                            if (success_or_failure4 == 1)
                                            {
                                                Success = Success + success_or_failure4;
                                                success4 = true;
                                            }
                                        }


                                        if (endpointDCIP != null)
                                        {
                                            endpointDCIP1 = endpointDCIP.ContainsKey("Name") ? endpointDCIP["Name"] as string : null;
                                            res_str5 = endpointDCIP.ContainsKey("ErrorString") ? endpointDCIP["ErrorString"] as string : null;

                                            success_or_failure5 = endpointDCIP.ContainsKey("ErrorCode") ? Convert.ToInt32(endpointDCIP["ErrorCode"]) : 0;
                                            if (success_or_failure5 == 1)
                                            {
                                                Success = Success + success_or_failure5;
                                                success5 = true;
                                            }
                                        }


                                    }
                                }
                            }
                            else
                            {
                                // A null answer fails all five entries with the same message, as
                                // an Error block does.
                                Logger.USERMSG("No response received from the TS Tool utility.");
                                e.Result = "Failure";
                                exception_occured = "No response received from the TS Tool utility.";
                                global_data.errors["dc"] = exception_occured;
                                Success = 0;
                                res_str1 = exception_occured;
                                res_str2 = exception_occured;
                                res_str3 = exception_occured;
                                res_str4 = exception_occured;
                                res_str5 = exception_occured;
                            }
                        }
                        else
                        {
                            Logger.USERMSG("Service is not running; unable to verify DC connectivity.");
                            e.Result = "Failure";
                            exception_occured = "Service is not running; unable to verify DC connectivity.";
                            global_data.errors["dc"] = exception_occured;
                            Success = 0;
                            res_str1 = exception_occured;
                            res_str2 = exception_occured;
                            res_str3 = exception_occured;
                            res_str4 = exception_occured;
                            res_str5 = exception_occured;
                        }
                    }
                    else
                    {
                        Logger.USERMSG("Loading DC connectivity results from JSON.");
                        success_or_failure1 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCLastAccessName", out res_str1);
                        success_or_failure2 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerName", out res_str2);
                        success_or_failure3 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerIPAddress", out res_str3);
                        success_or_failure4 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerFlatName", out res_str4);
                        success_or_failure5 = global_data.getRetValandError("Endpoint_Central_Server_Connectivity", "DCServerSecIPAddress", out res_str5);
                        success1 = success_or_failure1 == 1;
                        success2 = success_or_failure2 == 1;
                        success3 = success_or_failure3 == 1;
                        success4 = success_or_failure4 == 1;
                        success5 = success_or_failure5 == 1;
                        // For example, saved codes 1, 0, 1, 0, 0 give Success 2 and a Success
                        // verdict, and all zeros give Failure.
                        Success = (success1 ? 1 : 0) + (success2 ? 1 : 0) + (success3 ? 1 : 0) + (success4 ? 1 : 0) + (success5 ? 1 : 0);
                        
                    }

                    // With SC_Enabled on a non-cloud setup and CurrentServCertType 1, three
                    // addresses are blanked so their rows are skipped below. With Is_Msp the
                    // server name, flat name and secondary IP go, leaving the last-access name and
                    // server IP. Otherwise the server name, flat name and server IP go, leaving
                    // the last-access name and secondary IP.
                    if (global_data.SC_Enabled && global_data.isCloud != 1)
                    {
                        if (global_data.CurrentServCertType == 1)
                        {
                            if (global_data.Is_Msp)
                            {
                                endpointDCIP1 = null;
                                dcname1 = null;
                                flatservername1 = null;
                            }
                            else
                            {
                                dcserverip1 = null;
                                dcname1 = null;
                                flatservername1 = null;
                            }
                                
                        }
                    }

                    // Each of the five rows follows the cloud rule: a non-empty address, a
                    // non-empty message and no pending cancellation. All five rows share
                    // DCServerPort and DCServerProtocol, and serverColumn names the row.
                    if (!string.IsNullOrEmpty(dclastaccessname1) && !string.IsNullOrEmpty(res_str1) && !http_dcbw.CancellationPending)
                    {
                        serverColumn = "DCLastAccessName";
                        Http_dcbw_successorfailureStatusUpdate(serverColumn, dclastaccessname1, DCServerPort, DCServerProtocol, res_str1, success_or_failure1);
                    }

                    if (!string.IsNullOrEmpty(dcname1) && !string.IsNullOrEmpty(res_str2) && !http_dcbw.CancellationPending)
                    {
                        serverColumn = "DCServerName";
                        Http_dcbw_successorfailureStatusUpdate(serverColumn, dcname1, DCServerPort, DCServerProtocol, res_str2, success_or_failure2);
                    }

                    if (!string.IsNullOrEmpty(dcserverip1) && !string.IsNullOrEmpty(res_str3) && !http_dcbw.CancellationPending)
                    {     
                        serverColumn = "DCServerIPAddress";
                        Http_dcbw_successorfailureStatusUpdate(serverColumn, dcserverip1, DCServerPort, DCServerProtocol, res_str3, success_or_failure3);
                    }

                    if (!string.IsNullOrEmpty(flatservername1) && !string.IsNullOrEmpty(res_str4) && !http_dcbw.CancellationPending)
                    {
                        serverColumn = "DCServerFlatName";
                        Http_dcbw_successorfailureStatusUpdate(serverColumn, flatservername1, DCServerPort, DCServerProtocol, res_str4, success_or_failure4);
                    }

                    if (!string.IsNullOrEmpty(endpointDCIP1) && !string.IsNullOrEmpty(res_str5) && !http_dcbw.CancellationPending)
                    {
                        serverColumn = "DCServerSecIPAddress";
                        Http_dcbw_successorfailureStatusUpdate(serverColumn, endpointDCIP1, DCServerPort, DCServerProtocol, res_str5, success_or_failure5);
                    }

                    // key1 is recomputed only when at least one entry was reachable. Otherwise it
                    // keeps the default chosen in the first registry pass.
                    if (success1 == true || success2 == true || success3 == true || success4 == true || success5 == true)
                    {

                        key1 = "";
                        // IP entries win over names. For example, success3 and success5 both true
                        // with SC_Enabled, Is_Msp false and isDSRouteEnabled not "true" give "IP:
                        // " plus the secondary IP. The same flags with Is_Msp true give "IP: "
                        // plus the server IP.
                        if ((success3 == true || success5 == true))
                        {
                            if (global_data.SC_Enabled && !(global_data.Is_Msp) && !(global_data.isDSRouteEnabled.Equals("true")) && (success5 == true))
                            {
                                key1 = "IP: " + endpointDCIP1;
                            }
                            else
                            {
                                if ((success3 == true))
                                {
                                    key1 = "IP: " + dcserverip1;
                                }
                                else
                                {
                                    key1 = "IP: " + endpointDCIP1;
                                }
                            }

                        }
                        else
                        {
                            // Without a reachable IP the first reachable name is used, in the
                            // order last-access name, server name, flat name. The label stays "IP:
                            // " even for a name.
                            if (success1 == true)
                            {
                                key1 = "IP: " + dclastaccessname1;
                            }
                            else if (success2 == true)
                            {
                                key1 = "IP: " + dcname1;
                            }
                            else if (success4 == true)
                            {
                                key1 = "IP: " + flatservername1;
                            }


                        }


                        Logger.USERMSG("TS-DS: Updating the UI with the connected address.");
                    }
                    // This ends the single pass, so the loop never repeats.
                    break;
                    }
                }
                
                // The summary is rebuilt from scratch: the heading, the IP line, then a port line
                // for non-cloud setups and an optional proxy suffix. For example, Dcname "srv01",
                // key1 "IP: host", key2 "Port: 8383" and no proxy give "srv01\nIP: host\nPort:
                // 8383\n".
                global_data.dc_nametext = Dcname + "\n" + key1.ToString() + "\n";
                if (global_data.isCloud != 1)
                {
                    if (!global_data.isDSRouteEnabled.Equals("true"))
                    {
                        global_data.dc_nametext = global_data.dc_nametext + key2.ToString() + "\n"; // No I18N
                    }
                    else
                    {
                        // With isDSRouteEnabled "true" the port line lists every port gathered in
                        // temp1, followed by a "[Closed Network]" line.
                        global_data.dc_nametext = global_data.dc_nametext + temp1.ToString() + "\n" + "[Closed Network]" + "\n";
                    }
                }
                if (ProxyEnabled == "yes")
                {
                    // The proxy text has no trailing newline and is the last part of the summary.
                    global_data.dc_nametext += global_data.siv_viaproxy + " " + proxy_server;
                }

                // In the cloud path, codes 1, 1, 1 for the returned blocks keep Success at 1 and
                // give Success, while one block with code 0 gives Failure. errors["dc"] is
                // overwritten only while it still holds "Unknown", and without an
                // exception_occured a generic message is used.
                if (Success == 0)
                {
                    e.Result = "Failure";
                    
                    if (global_data.errors["dc"] == "Unknown")
                    {
                        global_data.errors["dc"] = exception_occured ?? "The attempt to connect to the server failed.";
                    }
                }
                else
                {
                    e.Result = "Success";
                }
                // Releases the ServerInfo snapshot, so the next run reads the registry afresh.
                dcvalues.Clear();
            }
            catch (Exception ex)
            {
                // Any exception from the registry reads, the parse or a Convert call ends the
                // check as Failure. It also adds one Failed row with an empty column name,
                // carrying the last error text recorded in this run.
                e.Result = "Failure";
                global_data.errors["dc"] = exception_occured;
                global_data.dc_http.SyncAdd("", dcname, DCServerPort, DCServerProtocol, "Failed", exception_occured); // no i18n
                Logger.USERMSG("http_dcbw_DoWork -> Exception occrued : {0} ", ex.Message);
            }
        }

        
        /// <summary>
        /// Records one checked address in global_data.dc_http through SyncAdd. Only Errorcode 1
        /// counts as Success. Every other code, including 0 and negative values, is recorded as
        /// Failed along with the help links that GetDcCommunicationKbLinks returns for the message.
        /// Exceptions are logged and swallowed, so one failing row does not stop the remaining rows
        /// or the verdict.
        /// </summary>
        public void Http_dcbw_successorfailureStatusUpdate(string ServerColoumn, string Serveraddress, string Port, string Protocol, string Error_string, int Errorcode)
        {
            try
            {
                if (Errorcode == 1)
                {
                    global_data.dc_http.SyncAdd(ServerColoumn, Serveraddress, Port, Protocol, "Success", Error_string);
                }
                else
                {
                    global_data.dc_http.SyncAdd(ServerColoumn, Serveraddress, Port, Protocol, "Failed", Error_string, global_data.GetDcCommunicationKbLinks(Error_string));
                }
            }
            catch (Exception ex)
            {
                Logger.USERMSG("Http_dcbw_successorfailureStatusUpdate : Exception occured ->" + ex.Message);
            }
        }
        
        /// <summary>
        /// Copies the worker's verdict into the window's Result field. A cancelled run leaves
        /// Result as it was, and an exception in the worker or a null result sets Failure. A result
        /// string other than "Success" or "Failure" leaves Result unchanged.
        /// </summary>
        private void http_dcbw_RunCompleted(Object Sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                if (e.Error == null && e.Result != null)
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
                else
                {
                    Result = "Failure";
                }
            }
        }

        /// <summary>
        /// Runs the distribution-server check on the inner worker http_distbw and waits for its
        /// verdict in the shared Result field, holding the lock the whole time. Once Result holds
        /// "Success", "Failure" or "Disabled", that value is copied to e.Result and Result is reset
        /// to null, so the next check does not see an old verdict.
        /// </summary>
        private void http_distWorker_DoWork(Object Sender, DoWorkEventArgs e)
        {
            // One check at a time waits for the agent service's answer.
            lock (ScanSteps.ServiceAnswerLock)
            {
                try
                {
                    // Cancellation support must be on before CancelAsync is called below, because
                    // BackgroundWorker throws InvalidOperationException otherwise.
                    http_distbw.WorkerSupportsCancellation = true;
                    http_distbw.DoWork += new DoWorkEventHandler(http_distbw_DoWork);
                    http_distbw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(http_distbw_RunCompleted);
                    http_distbw.RunWorkerAsync();
                    // Polls with no timeout, so the loop ends only on a verdict or when this outer
                    // worker is cancelled.
                    while (true)
                    {
                        if (!http_distWorker.CancellationPending)
                        {
                            if (Result == "Success")
                            {
                                if (global_data.DSAuthParamBannerErrorLevel != 0)
                                {
                                    //resetting error-level because connection between ds-tool is established.
                                    global_data.DSAuthParamBannerErrorLevel = 4;
                                    Logger.USERMSG("Removing-banner since connection between DS-Tool is established.");
                                }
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
                            else
                            {
                                // Any other Result, including null, means the inner check has not
                                // finished, so the thread sleeps 500 ms and looks again.
                                Thread.Sleep(500);
                            }
                        }
                        else
                        {
                            // Cancelling the outer worker marks e.Cancel and forwards the request
                            // to the inner worker, whose own handlers decide when it stops.
                            e.Cancel = true;
                            http_distbw.CancelAsync();
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception while starting or polling ends the check as Failure. The lock
                    // is released on leaving its block, whether by break or by exception.
                    e.Result = "Failure";
                    Logger.USERMSG(ex.Message);
                }
            }
        }
        /// <summary>
        /// Maps the outer worker's verdict onto the scan UI. A cancelled run stops the inner worker
        /// and changes nothing else. Success and Failure update the UI and advance the scan only
        /// while is_stopped is "no", whereas Disabled always marks the distribution server
        /// unavailable, shows Disabled and advances.
        /// </summary>
        private void http_distWorker_RunCompleted(Object Sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                http_distbw.CancelAsync();
                return;
            }
            else if (e.Result.ToString() == "Success")
            {
                if (global_data.DSAuthParamBannerErrorLevel != 0)
                {
                    //resetting error-level because connection between ds-tool is established.
                    global_data.DSAuthParamBannerErrorLevel = 4;
                }
                Logger.USERMSG("Removing-banner since connection between DS-Tool is established.");
                // When the scan has been stopped, nothing is updated and scan_nextComponent is not
                // called, so the scan does not move on.
                if (global_data.is_stopped == "no")
                {
                    global_data.dist_isavailable = "yes";
                    // A DNS mapping warning turns a successful check into Warning and records
                    // "Check DNS Mapping" under warnings["dist"].
                    if (global_data.dist_dnsWarning)
                    {
                        global_data.warnings["dist"] = "Check DNS Mapping";
                        update_treeViewIconValue("dist", "Warning");
                        update_result_inUI("dist", "Warning");
                    }
                    else if (!global_data.dist_dnsWarning)
                    {
                        // The tree-view icon and the result text are set together so both show the
                        // same outcome.
                        update_treeViewIconValue("dist", "Success");
                        update_result_inUI("dist", "Success");
                    }
                    // scan_nextComponent starts the next check, and the return keeps the later
                    // branches from running.
                    scan_nextComponent();
                    return;
                }
            }
            else if (e.Result.ToString() == "Failure")
            {
                if (global_data.is_stopped == "no")
                {
                    // A failed check still sets dist_isavailable to "yes"; only Disabled sets it
                    // to "no".
                    global_data.dist_isavailable = "yes";
                    update_treeViewIconValue("dist", "Failure");
                    update_result_inUI("dist", "Failure");
                    scan_nextComponent();
                    return;
                }
            }
            else if (e.Result.ToString() == "Disabled")
            {
                // Disabled ignores is_stopped and leaves the tree-view icon unchanged; only the
                // result text shows Disabled.
                global_data.dist_isavailable = "no";
                update_result_inUI("dist", "Disabled");
                scan_nextComponent();
            }
            
        }
    }
}
