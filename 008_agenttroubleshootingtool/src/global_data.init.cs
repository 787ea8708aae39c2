/*
 * Sets up, resets and reports the shared static state of the agent troubleshooting tool.
 * initialize gives each result table its columns, reads the route settings from the agent's
 * registry key, and checks whether the process runs as the SYSTEM account. If it does, it
 * impersonates a user before the optional domain lookups, then resets the error, warning and read
 * flags. Clear empties the per-scan tables and flags and rebuilds the display name texts from
 * pmpordc, which checkProductCode fills from the registry, so Clear and the link helpers depend on
 * that call having run first. writeResult later walks the tables in a fixed order, dedups each by
 * a key column and writes them as comma-separated lines, while the other helpers resolve install
 * paths, OS locale strings and help links.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Data;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DirectoryEntry = System.DirectoryServices.DirectoryEntry;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace agent_troubleshooting_tool
{
    static partial class global_data
    {
        /// <summary>
        /// Returns true only when the log folder exists and at least one of the two logs can be
        /// read in full. Reading the whole file is what tests read permission: an access failure
        /// throws, and the catch turns it into false. The installer log is tried first, and the
        /// computer log only when the installer log does not exist.
        /// </summary>
        public static bool is_view_logs_allowed()
        {
            try
            {
                // A missing log folder returns false at once, and unlike the other outcomes it
                // writes no log line.
                if (Directory.Exists(logFolder_path))
                {
                    // Becomes true only after a full read has succeeded without throwing.
                    bool flag = false;
                    string instaler_path = Path.Combine(global_data.logFolder_path, "dcagentinstaller.log");
                    string computer_path = Path.Combine(global_data.logFolder_path, "computer.log");
                    if (File.Exists(instaler_path))
                    {
                        string instaler_log_content = File.ReadAllText(instaler_path);
                        flag = true;
                    }
                    else if (File.Exists(computer_path))
                    {
                        string computer_log_content = File.ReadAllText(computer_path);
                        flag = true;
                    }
                    // The outcome is logged either way, so the log records why View Logs was
                    // offered or withheld.
                    if (flag)
                        Logger.USERMSG("User has access to view logs"); //no i18n
                    else
                        Logger.USERMSG("View Logs is restricted as the log folder has no read permission / dcagentinstaller and computer logs are missing"); //no i18n
                    return flag;
                }
                return false;
            }
            catch (Exception)
            {
                // Any failure lands here, including access denial on the folder or on either file,
                // and the option is treated as unavailable.
                Logger.USERMSG("Permission denied to View Logs (Requires Admin Access)"); //no i18n
                return false;
            }
        }

        /// <summary>
        /// Sends a control code to the service rather than ending the process directly. When the
        /// service is not running, nothing is sent and only a log line is written.
        /// </summary>
        public static void KillRunningTSTUtilProcess()
        {
            if (isServiceRunning())
            {
                SendControlCodeToService(223);
            }
            else
            {
                Logger.USERMSG("Service is not running. Cannot kill running TSTUtil process.");
            }
        }
        /// <summary>
        /// Defines the column layout of every result table; the column order set here is the order
        /// in which writeDataTable prints the values on each line. It also sets the route flag, the
        /// SYSTEM identity and the domain names, then resets the errors, warnings and read flags.
        /// </summary>
        public static void initialize() {

            sys_info.Columns.Add("item", typeof(string)); //item no i18n
            sys_info.Columns.Add("value", typeof(string)); //value

            agent_info.Columns.Add("item", typeof(string));
            agent_info.Columns.Add("value", typeof(string));

            crash_info.Columns.Add("item", typeof(string));
            crash_info.Columns.Add("value", typeof(string));

            proxy_info.Columns.Add("item", typeof(string));
            proxy_info.Columns.Add("value", typeof(string));

            service_status.Columns.Add("name", typeof(string));
            service_status.Columns.Add("status", typeof(string));

            process_info.Columns.Add("name", typeof(string));
            process_info.Columns.Add("pid", typeof(string));
            process_info.Columns.Add("desc", typeof(string));

            tcp_nsclient.Columns.Add("domain_name", typeof(string));
            tcp_nsclient.Columns.Add("domain_value", typeof(string));
            // Only this connectivity table types its port as Int32; the other connectivity tables
            // keep the port as a string, so rows added here need integer-convertible ports.
            tcp_nsclient.Columns.Add("port", typeof(Int32));
            tcp_nsclient.Columns.Add("status", typeof(string));
            tcp_nsclient.Columns.Add("remarks", typeof(string));
            // Every connectivity table ends with this column, whose name contains a space.
            tcp_nsclient.Columns.Add("Knowledge Base", typeof(string));

            reg_image_info.Columns.Add("item", typeof(string));
            reg_image_info.Columns.Add("value", typeof(string));

            dc_http.Columns.Add("domain_name", typeof(string));
            dc_http.Columns.Add("domain_value", typeof(string));
            dc_http.Columns.Add("port", typeof(string));
            dc_http.Columns.Add("protocol", typeof(string));
            dc_http.Columns.Add("status", typeof(string));
            dc_http.Columns.Add("remarks", typeof(string));
            dc_http.Columns.Add("Knowledge Base", typeof(string));

            rds_dataTable.Columns.Add("domain_name", typeof(string));
            rds_dataTable.Columns.Add("domain_value", typeof(string));
            rds_dataTable.Columns.Add("port", typeof(string));
            rds_dataTable.Columns.Add("protocol", typeof(string));
            rds_dataTable.Columns.Add("status", typeof(string));
            rds_dataTable.Columns.Add("remarks", typeof(string));
            rds_dataTable.Columns.Add("Knowledge Base", typeof(string));

            distserver_info.Columns.Add("Item", typeof(string));
            distserver_info.Columns.Add("Value", typeof(string));


            dist_http.Columns.Add("domain_name", typeof(string));
            dist_http.Columns.Add("domian_value", typeof(string));
            dist_http.Columns.Add("port", typeof(string));
            dist_http.Columns.Add("protocol", typeof(string));
            dist_http.Columns.Add("status", typeof(string));
            dist_http.Columns.Add("remarks", typeof(string));
            dist_http.Columns.Add("Knowledge Base", typeof(string));

            wmi_info.Columns.Add("item", typeof(string));
            wmi_info.Columns.Add("value", typeof(string));


            image_info.Columns.Add("item", typeof(string));
            image_info.Columns.Add("value", typeof(string));

            ad_data.Columns.Add("item", typeof(string));
            ad_data.Columns.Add("componentType", typeof(string));
            ad_data.Columns.Add("attribute", typeof(string));
            ad_data.Columns.Add("name", typeof(string));
            ad_data.Columns.Add("value", typeof(string));


            firewall_info.Columns.Add("item", typeof(string));
            firewall_info.Columns.Add("value", typeof(string));

            // On a 64-bit OS the agent's settings sit under the WOW6432Node redirection path, so
            // the key path is chosen by OS bitness.
            string DCregDirForDS;
            bool _is64Bit7 = Environment.Is64BitOperatingSystem;
            if (_is64Bit7)
            {
                DCregDirForDS = "SOFTWARE\\WOW6432Node\\ZenvaTix\\DesktopCentral\\DCAgent";
            }
            else
            {
                DCregDirForDS = "SOFTWARE\\ZenvaTix\\DesktopCentral\\DCAgent";
            }
            try
            {
                // The route settings are read only when the key exists; otherwise isDSRouteEnabled
                // keeps whatever value it already had.
                if (NativeRegistryInterop.IsKeyPresent(NativeRegistryInterop.HKEY_LOCAL_MACHINE, DCregDirForDS, 512u))
                {
                    string IsDSRouteEnabledValue = null;
                    string isDSRouteEnabled = null;
                    string agentRouteEnabled = null;

                    string IsDSOonlyRouteEnabled;
                    // The same local variable is reused for three reads; each read yields null
                    // when its value is missing. Only the first result is lowercased here.
                    IsDSOonlyRouteEnabled = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, DCregDirForDS, "IsDSRouteEnabled", 512u);
                    IsDSRouteEnabledValue = (IsDSOonlyRouteEnabled != null ? IsDSOonlyRouteEnabled.ToLower() : null);
                    IsDSOonlyRouteEnabled = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, DCregDirForDS, "IsDSOnlyRouteEnabled", 512u);
                    isDSRouteEnabled = (IsDSOonlyRouteEnabled != null ? IsDSOonlyRouteEnabled.ToString() : null);
                    IsDSOonlyRouteEnabled = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, DCregDirForDS, "AGENT_ROUTE_ENABLED", 512u);
                    agentRouteEnabled = (IsDSOonlyRouteEnabled != null ? IsDSOonlyRouteEnabled.ToString() : null);
                    // A missing AGENT_ROUTE_ENABLED value counts as "false".
                    agentRouteEnabled = agentRouteEnabled ?? "false";
                    // IsDSRouteEnabled equal to "true" in any case wins outright. Otherwise
                    // IsDSOnlyRouteEnabled "true" hands the decision to AGENT_ROUTE_ENABLED, and
                    // anything else gives "false". Example: IsDSRouteEnabled missing,
                    // IsDSOnlyRouteEnabled "True", AGENT_ROUTE_ENABLED missing gives "false".
                    if (!string.IsNullOrEmpty(IsDSRouteEnabledValue) && IsDSRouteEnabledValue.ToLower() == "true")
                        global_data.isDSRouteEnabled = "true";
                    else if (!string.IsNullOrEmpty(isDSRouteEnabled) && isDSRouteEnabled.ToLower() == "true")
                        global_data.isDSRouteEnabled = (!string.IsNullOrEmpty(agentRouteEnabled) && agentRouteEnabled.ToLower() == "true") ? "true" : "false";
                    else
                        global_data.isDSRouteEnabled = "false";

                }
            }
            catch (Exception dsRouteException)
            {
                // On a failure the flag is set to an empty string, which is distinct from both
                // "true" and "false".
                Logger.USERMSG("Exceptiom for ds rout : " + dsRouteException.Message);
                global_data.isDSRouteEnabled = string.Empty;
            }

            // The match is against the exact account name string, and only a zero CompareTo result
            // marks the process as SYSTEM.
            string user_name = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            if (user_name.CompareTo("NT AUTHORITY\\SYSTEM") == 0)
            {
                isSystemProcess = true;
            }
            if (isSystemProcess)
            {
                // If impersonation fails, the application is shut down and initialize returns
                // before the domain lookups, the frame setting and the flag resets.
                if(!Process_util.ProcessExtensions.ImpersonateUserInSystemProc())
                {
                    System.Windows.Application.Current.Shutdown();
                    return;
                }
            }
            if (!Skip_AD_query)
            {

                // The domain controller names drop their double-backslash prefix, so "\\DC01"
                // becomes "DC01".
                userDomainController = GetUserDomain().Replace("\\\\", "");

                computerDomainController = GetComputerDomain().Replace("\\\\", "");
                // Returns to the process's own identity once both domain lookups are done.
                Process_util.ProcessExtensions.RevertToSysProc();

            }

            main_frame_content = "scanning_imageview";

            // These run last, so the error and warning setup happens after the identity and domain
            // values are known.
            init_errors();
            init_warnings();
            init_readKBs();

        }

        /// <summary>
        /// Decodes Base64 text to bytes and reads them as UTF-8. Invalid Base64 throws from
        /// Convert.FromBase64String, and nothing here catches it.
        /// </summary>
        public static string Base64DecodeGlobal(string base64EncodedData)
        {
            byte[] decodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(decodedBytes);
        }

        /// <summary>
        /// Puts all five read-KB flags back to false; initialize calls it, and it can be called
        /// again to re-arm them.
        /// </summary>
        public static void init_readKBs()
        {
            is_dcServer_readKB = false;
            is_distServer_readKB = false;
            is_ns_readKB = false;
            is_os_image_readKB = false; 
            is_wmi_readKB = false;
        }

        /// <summary>
        /// Resets the per-scan tables, availability markers and warning flags, then rebuilds the
        /// display name texts and the RDS support flag from pmpordc.
        /// </summary>
        public static void Clear()
        {

            dc_http.Clear();
            dist_http.Clear();
            tcp_nsclient.Clear();
            ad_data.Clear();
            wmi_info.Clear();
            distserver_info.Clear();
            image_info.Clear();
            reg_image_info.Clear();
            sys_info.Clear();
            crash_info.Clear();
            service_status.Clear();
            process_info.Clear();
            proxy_info.Clear();
            agent_info.Clear();

            // Null in these markers is what writeResult reads as not available or not enabled.
            firewall_status = null;
            dist_isavailable = null;
            ad_isavailable= null;
            proxy_isenabled = null;

            // Progress is tracked with the strings "no" and presumably "yes", not with booleans.
            is_stopped = "no";
            is_completed = "no";

            treeview_icons.Clear();
            processes.Clear();

            // Maps pmpordc to a display name. Paired codes such as 10001 and 10002 share one name.
            // Any unlisted code, including 4 and 0, falls to the final else and gets gd_vmp_name.
            if (pmpordc == 1)
            {
                dc_nametext = global_data.gd_dc_name + Environment.NewLine;
            }
            else if (pmpordc == 2)
            {
                dc_nametext = global_data.gd_pmp_name + Environment.NewLine;
            }
            else if (pmpordc == 10)
            {
                dc_nametext = global_data.gd_acp_name + Environment.NewLine;
            }
            else if (pmpordc == 15)
            {
                dc_nametext = global_data.gd_dlp_name + Environment.NewLine;
            }
            else if (pmpordc == 5)
            {
                dc_nametext = global_data.gd_ues_name + Environment.NewLine;
            }
            else if (pmpordc == 11)
            {
                dc_nametext = global_data.gd_dcp_name + Environment.NewLine;
            }
            else if (pmpordc == 3)
            {
                dc_nametext = global_data.gd_rap_name + Environment.NewLine;
            }
            else if (pmpordc == 10001 || pmpordc == 10002)
            {
                dc_nametext = global_data.gd_rpp_name + Environment.NewLine;
            }
            else if (pmpordc == 10003 || pmpordc == 10004)
            {
                dc_nametext = global_data.gd_mpp_name + Environment.NewLine;
            }
            else if (pmpordc == 10005 || pmpordc == 10006)
            {
                dc_nametext = global_data.gd_epp_name + Environment.NewLine;
            }
            else if (pmpordc == 10007 || pmpordc == 10008)
            {
                dc_nametext = global_data.gd_ea_name + Environment.NewLine;
            }
            else
            {
                dc_nametext = global_data.gd_vmp_name + Environment.NewLine;
            }
            // Every name text ends with a newline, so the texts can be concatenated line by line.
            ns_nametext = global_data.gd_ns_name + Environment.NewLine;
            ds_nametext = global_data.gd_ds_name + Environment.NewLine;
            rds_nametext = global_data.gd_rds_name + Environment.NewLine;
            if_crash = false;
            dc_dnsWarning = false;
            dist_dnsWarning = false;
            ifChecked_dcDNS = false;
            ifChecked_distDNS = false;
            // Codes 1 and 3 enable RDS without touching the registry. Short-circuiting means the
            // two registry checks run only for other codes.
            isRDSSupported = (pmpordc == 1) || (pmpordc == 3) || isSDPIntegrated() || isRAPAddonEnabled();
        }

        /// <summary>
        /// True only when the integer value read is exactly 1. Any exception is logged and yields
        /// false.
        /// </summary>
        public static bool isSDPIntegrated()
        {
            string key = "ZenvaTix\\DesktopCentral\\DCAgent\\";
            string value = "isSDPIntegrated";
            bool isSDPIntegrated = false;
            try
            {
                Registry_Oper reg_oper = new Registry_Oper();

                isSDPIntegrated = reg_oper.get_intvalue(key, value) == 1;
            }
            catch (Exception e)
            {
                Logger.USERMSG("Exception in isSDPIntegrated, ex-" + e.Message);
            }
            return isSDPIntegrated;
        }

        /// <summary>
        /// Reads the Settings subkey and, like isSDPIntegrated, returns true only for an integer
        /// value of exactly 1 and false on any exception.
        /// </summary>
        public static bool isRAPAddonEnabled()
        {
            string key = "ZenvaTix\\DesktopCentral\\DCAgent\\Settings";
            string value = "RDSServiceCreate";
            bool isRAPAddonEnabled = false;
            try
            {
                Registry_Oper reg_oper = new Registry_Oper();
                isRAPAddonEnabled = reg_oper.get_intvalue(key, value) == 1;
            }
            catch (Exception e)
            {
                Logger.USERMSG("Exception in isSDPIntegrated, ex-" + e.Message);
            }
            return isRAPAddonEnabled;

        }

        // To not assume that windows version will be in en_US.. and to calculate locale based on installed version of OS
        public static string GetOSLocale()
        {
            // "0409" is the default when InstallLanguage is missing; read as hexadecimal it equals
            // the 1033 fallback below.
            var installedLang = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, "SYSTEM\\CurrentControlSet\\Control\\Nls\\Language", "InstallLanguage", "0409", 0u);
            uint lcid = (uint)1033;
            int result = 0;
            // The registry string is parsed as hexadecimal: "0409" gives 0x409 = 1033, and "0407"
            // gives 1031.
            sscanf(installedLang, "%X", ref result);
            // A result of zero or less keeps the 1033 fallback.
            if (result > 0)
            {
                // Converts the positive int into the uint that GetLocaleInfo expects.
                lcid = UInt32.Parse(result.ToString());
            }
            // The 5-character capacity bounds how much GetLocaleInfo may write into each buffer.
            StringBuilder ISO3166CountryName = new StringBuilder(5);
            StringBuilder ISO639LanguageName = new StringBuilder(5);
            StringBuilder LocaleInfo = new StringBuilder(50);
            GetLocaleInfo((uint)lcid, 90u, ISO639LanguageName, ISO639LanguageName.Capacity);
            GetLocaleInfo((uint)lcid, 89u, ISO3166CountryName, ISO3166CountryName.Capacity);
            GetLocaleInfo((uint)lcid, 4097u, LocaleInfo, LocaleInfo.Capacity);

            //Country code for Norway should return as "no" instead of "nb" from locale script
            if(ISO3166CountryName.ToString().Contains("nb"))
            {
                ISO3166CountryName = new StringBuilder("no");
            }
            // Joins the two locale parts with an underscore; GetOSLocaleEx differs only in using a
            // hyphen.
            return string.Format("{0}_{1}",ISO3166CountryName.ToString(),ISO639LanguageName.ToString()).ToString();
        }

        /// <summary>
        /// Same lookup and Norway adjustment as GetOSLocale, but the two parts are joined with a
        /// hyphen instead of an underscore.
        /// </summary>
        public static string GetOSLocaleEx()
        {
            var installedLang = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, "SYSTEM\\CurrentControlSet\\Control\\Nls\\Language", "InstallLanguage", "0409", 0u);
            uint lcid = (uint)1033;
            int result = 0;
            sscanf(installedLang, "%X", ref result);
            if (result > 0)
            {
                lcid = UInt32.Parse(result.ToString());
            }
            StringBuilder ISO3166CountryName = new StringBuilder(5);
            StringBuilder ISO639LanguageName = new StringBuilder(5);
            StringBuilder LocaleInfo = new StringBuilder(50);
            GetLocaleInfo((uint)lcid, 90u, ISO639LanguageName, ISO639LanguageName.Capacity);
            GetLocaleInfo((uint)lcid, 89u, ISO3166CountryName, ISO3166CountryName.Capacity);
            GetLocaleInfo((uint)lcid, 4097u, LocaleInfo, LocaleInfo.Capacity);

            //Country code for Norway should return as "no" instead of "nb" from locale script
            if (ISO3166CountryName.ToString().Contains("nb"))
            {
                ISO3166CountryName = new StringBuilder("no");
            }
            return string.Format("{0}-{1}", ISO3166CountryName.ToString(), ISO639LanguageName.ToString()).ToString();
        }

        /// <summary>
        /// Chooses a help link for a server communication error. The three lambdas are evaluated
        /// only in the branch that is taken. errorMessage must not be null, since both branches
        /// call methods on it.
        /// </summary>
        public static string GetDcCommunicationKbLinks(string errorMessage)
        {
            // Used for cloud setups when the error text names a trusted CN; each product code
            // picks a link with a certificate anchor.
            Func<string> getCloudTrustedReadKBResult = () =>
            {
                if (pmpordc == 1)
                    return "https://www.welrerel.com/products/desktop-central/agent-communication-failure.html#third-party-root-certificate-missing";
                else if (pmpordc == 2)
                    return "https://www.welrerel.com/patch-management/agent-communication-failure.html#third-party-root-certificate-missing";
                else if (pmpordc == 3)
                    return "https://www.welrerel.com/remote-desktop-management/knowledge-base/agent-communication-failure.html#third-party-root-certificate-missing";
                else if (pmpordc == 4)
                    return "https://www.welrerel.com/products/desktop-central/agent-communication-failure.html#third-party-root-certificate-missing";
                else
                    return "https://www.welrerel.com/products/desktop-central/agent-communication-failure.html#third-party-root-certificate-missing";
            };
            Func<string> getOnPremTrustedReadKBResult = () =>
            {
                if (pmpordc == 1)
                    return "https://www.welrerel.com/products/desktop-central/agent-communication-failure.html";
                else if (pmpordc == 2)
                    return "https://www.welrerel.com/patch-management/agent-communication-failure.html";
                else if (pmpordc == 3)
                    return "https://www.welrerel.com/remote-desktop-management/knowledge-base/agent-communication-failure.html";
                else if (pmpordc == 4)
                    return "https://www.welrerel.com/products/desktop-central/agent-communication-failure.html";
                else
                    return "https://www.welrerel.com/products/desktop-central/agent-communication-failure.html";
            };
            // Maps the product code to its stored read-KB link; codes 1, 3 and the 10001 to 10008
            // range fall through to dcServer_readKB.
            Func<string> getOnPremKBResult = () =>
            {
                if (pmpordc == 2)
                    return pmp_Server_readKB;
                if (pmpordc == 10)
                    return acp_Server_readKB;
                if (pmpordc == 5)
                    return ues_Server_readKB;
                if (pmpordc == 11)
                    return dcp_Server_readKB;
                if (pmpordc == 4)
                    return vmp_Server_readKB;
                if (pmpordc == 15)
                    return dlp_Server_readKB;
                return dcServer_readKB;
            };
            // In the cloud case the Ping, port and TLS text checks below are never reached.
            if (isCloud == 1)
            {
                // Any entry of the trusted CN list found inside the error text selects the
                // certificate link.
                if (GetTrustedCNList().Any(errorMessage.Contains))
                    return getCloudTrustedReadKBResult();
                return getOnPremTrustedReadKBResult();
            }

            // The checks run in order. "Ping OK, Port not Reachable" fails this first test because
            // it contains "Ping OK", then matches the port test.
            if (errorMessage.Contains("Ping") && !(errorMessage.Contains("Ping OK")))
                return "https://www.welrerel.com/products/desktop-central/agent-communication-failed.html#unsuccessful_ping";
            if (errorMessage.Contains("Port not Reachable"))
                return "https://www.welrerel.com/products/desktop-central/agent-communication-failed.html#port_not_reachable";
            if (errorMessage.Contains("TLS old version") || errorMessage.Contains("SSL crypt keys"))
                return "https://www.welrerel.com/products/desktop-central/agent-communication-failed.html#ssl_version_error";
            // Used when no known error text matched.
            return getOnPremKBResult();
        }

        /// <summary>
        /// Chooses the RDS gateway help link from isCloud and whether pmpordc is 1. Code 1 gets the
        /// same link in both cases.
        /// </summary>
        public static string GetRDSCommunicationKbLinks()
        {
            if (isCloud == 1)
            {
                if (pmpordc == 1)
                    return "https://www.welrerel.com/products/desktop-central/help/rds-gateway-communication-failure.html";
                else
                    return "https://www.welrerel.com/remote-desktop-management/knowledge-base/cloud-rds-gateway-communication-failure.html";
            }
            else
            {
                if (pmpordc == 1)
                    return "https://www.welrerel.com/products/desktop-central/help/rds-gateway-communication-failure.html";
                else
                    return "https://www.welrerel.com/remote-desktop-management/knowledge-base/rds-gateway-communication-failure.html";
            }
        }

        /// <summary>
        /// Reads the agent install directory from the registry under the bitness-specific key path.
        /// When the value is missing, it falls back to a default Program Files folder for that
        /// bitness. Exceptions are only logged, which can leave gv_agent_path unchanged.
        /// </summary>
        public static void GetAgentPath()
        {
            try
            {
                string regDir = string.Empty;
                bool _is64Bit = Environment.Is64BitOperatingSystem;
                if (_is64Bit)
                {   //no i18n
                    regDir = "SOFTWARE\\Wow6432Node\\ZenvaTix\\DesktopCentral\\DCAgent";
                }
                else
                {
                    regDir = "SOFTWARE\\ZenvaTix\\DesktopCentral\\DCAgent"; //no i18n
                }

                gv_agent_path = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, regDir, "DCAgentInstallDir", 512u);
                if (gv_agent_path == null)
                {
                    if (_is64Bit)
                    {
                        // The fallback paths end with a backslash, so file names can be appended
                        // directly.
                        gv_agent_path = "C:\\Program Files (x86)\\UEMS_Agent\\";
                    }
                    else
                    {
                        gv_agent_path = "C:\\Program Files\\UEMS_Agent\\";
                    }
                }

            }
            catch (Exception e)
            {
                Logger.USERMSG("GetAgentPath : Exception occured  -> " + e.Message);
            }
        }

        /// <summary>
        /// Reads the distribution server install directory with the same value name and fallback
        /// rule as GetAgentPath. There is no try/catch here, so registry errors reach the caller.
        /// </summary>
        public static void GetDSPath()
        {
            string regDir = string.Empty;
            bool _is64Bit = Environment.Is64BitOperatingSystem;
            if (_is64Bit)
            {   //no i18n
                regDir = "SOFTWARE\\Wow6432Node\\ZenvaTix\\DesktopCentral\\DCDistributionServer";
            }
            else
            {
                regDir = "SOFTWARE\\ZenvaTix\\DesktopCentral\\DCDistributionServer"; //no i18n
            }
            gv_DS_path = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, regDir, "DCAgentInstallDir", 512u);
            if (gv_DS_path == null)
            {
                if (_is64Bit)
                {
                    gv_DS_path = "C:\\Program Files (x86)\\DesktopCentral_DistributionServer\\";
                }
                else
                {
                    gv_DS_path = "C:\\Program Files\\DesktopCentral_DistributionServer\\";
                }
            }
        }
        /// <summary>
        /// Sets pingEnable from the PingStatus integer: 0 gives false and any other value gives
        /// true. On an exception pingEnable keeps its previous value.
        /// </summary>
        public static void SetPingStatus()
        {
            try
            {
                Registry_Oper retention_objoper = new Registry_Oper();
                String strKeyPath = "ZenvaTix\\DesktopCentral\\DCAgent";
                retention_objoper.Enumerate_Key(strKeyPath);
                int value = 0;
                value = retention_objoper.get_intvalue(strKeyPath, "PingStatus");
                if (value == 0)
                {
                    pingEnable = false;
                }
                else
                {
                    pingEnable = true;
                }
            }
            catch (Exception pingsatus)
            {
                Logger.USERMSG("SetPingStatus : Exception occured -> ", pingsatus.Message);
            }

        }


        /// <summary>
        /// Starts logging before registering the global exception handler and reading the ping
        /// status, so failures in the later steps can be logged.
        /// </summary>
        public static void setpath()
        {
            try
            {
                Logger.InitiateLogging();
                Global_ExceptionHandler.RegisterExceptionHandler();
                SetPingStatus();
            }
            catch (Exception e5)
            {
                Logger.USERMSG("InitiateLogger_Exceptionhandler : Exception occured -> ", e5.Message);

            }

        }

        /// <summary>
        /// Reads ProductCode into pmpordc. If the hashtable held several ProductCode entries, the
        /// last one seen would win.
        /// </summary>
        static public void checkProductCode()
        {
            Registry_Oper reg_oper_installeddate;
            string iess_key_name;
            string store_installeddate = null;
            reg_oper_installeddate = new Registry_Oper();
            iess_key_name = "ZenvaTix\\DesktopCentral\\DCAgent";

            Hashtable hashtable = reg_oper_installeddate.Enumerate_Key(iess_key_name, "ProductCode");
            foreach (DictionaryEntry item in hashtable)
            {
                if (item.Key.ToString() == "ProductCode")
                {
                    store_installeddate = item.Value.ToString();

                }
            }
            hashtable.Clear();

            // Only these exact strings map to their numbers; "04", " 4", "7" and a missing value
            // (null) all give 1.
            if (store_installeddate == "4")
            {
                pmpordc = 4;
            }
            else if (store_installeddate == "2")
            {
                pmpordc = 2;
            }
            else if (store_installeddate == "5")
            {
                pmpordc = 5;
            }
            else if (store_installeddate == "10")
            {
                pmpordc = 10;
            }
            else if (store_installeddate == "11")
            {
                pmpordc = 11;
            }
            else if (store_installeddate == "15")
            {
                pmpordc = 15;
            }
            else if (store_installeddate == "3")
            {
                pmpordc = 3;
            }
            else if (store_installeddate == "10001")
            {
                pmpordc = 10001;
            }
            else if (store_installeddate == "10002")
            {
                pmpordc = 10002;
            }
            else if (store_installeddate == "10003")
            {
                pmpordc = 10003;
            }
            else if (store_installeddate == "10004")
            {
                pmpordc = 10004;
            }
            else if (store_installeddate == "10005")
            {
                pmpordc = 10005;
            }
            else if (store_installeddate == "10006")
            {
                pmpordc = 10006;
            }
            else if (store_installeddate == "10007")
            {
                pmpordc = 10007;
            }
            else if (store_installeddate == "10008")
            {
                pmpordc = 10008;
            }
            else
            {
                pmpordc = 1;
            }
        }

        /// <summary>
        /// Writes a fixed sequence of report sections to the caller's writer and leaves the stream
        /// open. With AutoFlush set, every section written before an exception is already flushed
        /// when the catch logs it.
        /// </summary>
        public static void writeResult(StreamWriter sw)
        {
            try
            {
                sw.AutoFlush = true;
                sw.Write(Environment.NewLine);
                sw.Write(Environment.NewLine);
                sw.Write("Agent Troubleshooting Tool Result Summary at " + DateTime.Now);
                sw.Write(Environment.NewLine);
                sw.Write("Agent_Last_Scan : " + last_scan_time);
                sw.Write(Environment.NewLine);

                sw.Write("System Information:");
                sw.Write(Environment.NewLine);
                // The deduplicated table replaces the stored one, so the global tables stay
                // deduplicated after the report is written.
                sys_info = RemoveDuplicateRows(sys_info, "item");
                writeDataTable(sw, sys_info);
                sw.Write(Environment.NewLine);

                sw.Write("Agent Information:");
                sw.Write(Environment.NewLine);
                agent_info = RemoveDuplicateRows(agent_info, "item");
                writeDataTable(sw, agent_info);
                sw.Write(Environment.NewLine);

                sw.Write("OS & Image Details :");
                sw.Write(Environment.NewLine);
                image_info = RemoveDuplicateRows(image_info, "item");
                writeDataTable(sw, image_info);
                sw.Write(Environment.NewLine);


                sw.Write("OS & Image Details from registry:");
                sw.Write(Environment.NewLine);
                reg_image_info = RemoveDuplicateRows(reg_image_info, "item");
                writeDataTable(sw, reg_image_info);
                sw.Write(Environment.NewLine);

                sw.Write("Notification Server Connectivity Info :");
                sw.Write(Environment.NewLine);
                tcp_nsclient = RemoveDuplicateRows(tcp_nsclient, "domain_name");
                writeDataTable(sw, tcp_nsclient);
                sw.Write(Environment.NewLine);

                sw.Write("Endpoint Central Server Connectivity Info :");
                sw.Write(Environment.NewLine);
                // The Trusted Communication line appears only when SC is enabled and the CN is
                // non-empty; Equals is called on SC_ServerCN only when SC_Enabled is true.
                if (global_data.SC_Enabled && !SC_ServerCN.Equals(""))
                {
                    sw.Write("Trusted Communication :");
                    sw.Write(global_data.SC_ServerCN);
                    sw.Write(Environment.NewLine);
                }
                dc_http = RemoveDuplicateRows(dc_http, "domain_name");
                writeDataTable(sw, dc_http);
                sw.Write(Environment.NewLine);
                // The RDS section is written only when Clear set isRDSSupported, and this table is
                // written without deduplication.
                if(isRDSSupported)
                {
                    sw.Write(Environment.NewLine);
                    sw.Write("RDS Connectivity Info :");
                    sw.Write(Environment.NewLine);
                    writeDataTable(sw, rds_dataTable);
                    sw.Write(Environment.NewLine);
                }

               


                sw.Write("Distribution Server Connectivity Info :");
                sw.Write(Environment.NewLine);
                // Only the exact string "yes" counts as available; null, which Clear sets, prints
                // the not-enabled message.
                if (dist_isavailable == "yes")
                {
                    if (global_data.SC_Enabled && !global_data.SC_DSCN.Equals(""))
                    {
                        sw.Write("Trusted Communication :");
                        sw.Write(global_data.SC_DSCN);
                        sw.Write(Environment.NewLine);
                    }
                    dist_http = RemoveDuplicateRows(dist_http, "domain_name");
                    writeDataTable(sw, dist_http);
                }
                else
                {
                    sw.Write("Distribution Server not enabled");
                    sw.Write(Environment.NewLine);
                }
                sw.Write(Environment.NewLine);

                sw.Write("WMI Connectivity Info :");
                sw.Write(Environment.NewLine);
                wmi_info = RemoveDuplicateRows(wmi_info, "item");
                writeDataTable(sw, wmi_info);
                sw.Write(Environment.NewLine);

                sw.Write("Active Directory Connectivity Info :");
                sw.Write(Environment.NewLine);
                sw.Write("Getting UserDomainControllerName: ");
                sw.Write(userDomainController);
                sw.Write(Environment.NewLine);
                sw.Write("Getting ComputerDomainControllerName: ");
                // An empty or null computer domain controller is written as "Error", while the
                // user domain controller is written as it stands.
                if (!string.IsNullOrEmpty(computerDomainController))
                {
                    sw.Write(computerDomainController);
                }
                else
                {
                    sw.Write("Error");
                }
                sw.Write(Environment.NewLine);
                ad_data = RemoveDuplicateRows(ad_data, "item");
                writeDataTable(sw, ad_data);
                sw.Write(Environment.NewLine);

                sw.Write("Service  Info :");
                sw.Write(Environment.NewLine);
                service_status = RemoveDuplicateRows(service_status, "name");
                writeDataTable(sw, service_status);
                sw.Write(Environment.NewLine);

                sw.Write("Process Info :");
                sw.Write(Environment.NewLine);		            
                process_info = RemoveDuplicateRows(process_info, "name");
                writeDataTable(sw, process_info);
                sw.Write(Environment.NewLine);

                sw.Write("Firewall Info :");
                sw.Write(Environment.NewLine);
                // A null firewall_status, as left by Clear, prints "Not Available" and skips the
                // firewall table.
                if(firewall_status!=null)
                {
                sw.Write(firewall_status);
                sw.Write(Environment.NewLine);
                firewall_info = RemoveDuplicateRows(firewall_info, "item");
                writeDataTable(sw, firewall_info);
                }
                else
                {
                sw.Write("Not Available");
                sw.Write(Environment.NewLine);
                }
                sw.Write(Environment.NewLine);

                // The crash section is written last, and no blank line follows it.
                sw.Write("Crash Info :");
                sw.Write(Environment.NewLine);
                crash_info = RemoveDuplicateRows(crash_info, "item");
                writeDataTable(sw, crash_info);
            }
			catch(Exception e6)
            {
                Logger.USERMSG("writeResult -> Exception occured  : " + e6.Message);
            }
        }

        /// <summary>
        /// Writes each row on one line, with values in column order separated by ", " and written
        /// as they are, with no quoting. An empty table writes "Not Available" instead.
        /// </summary>
        public static void writeDataTable(StreamWriter sw, scanDataTable table)
        {
            if (table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    bool firstColumn = true;
                    foreach (DataColumn col in table.Columns)
                    {
                        if (!firstColumn)
                            sw.Write(", ");
                        // A DBNull value prints as an empty string, leaving an empty slot between
                        // separators.
                        sw.Write(row[col].ToString());
                        firstColumn = false;
                    }
                    sw.Write(Environment.NewLine);
                }
            }
            else
            {
                sw.Write("Not Available");
                sw.Write(Environment.NewLine);
            }
        }

        /// <summary>
        /// Returns the milliseconds since the Unix epoch in UTC as a decimal string, with the
        /// fraction truncated: a span of 1.9 ms becomes "1".
        /// </summary>
        public static string GetCurrentTimeInMillisecond()
        {
            var span = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1));
            long milisec = (long)(span.TotalMilliseconds);
            return Convert.ToString(milisec);
        }
        /// <summary>
        /// Returns false only for an NT platform below version 6.0; 5.1 gives false, 6.1 gives
        /// true, and any non-NT platform gives true.
        /// </summary>
        public static bool IsVisataandAbove()
        {
            OperatingSystem os = Environment.OSVersion;
            Version vista = new Version(6, 0);
            if (os.Platform == PlatformID.Win32NT && os.Version < vista) return false;
            return true;

        }

        /// <summary>
        /// Writes the JSON summary to a fixed file under the common documents folder, replacing any
        /// existing file. All failures are swallowed with nothing logged.
        /// </summary>
        public static void updateSummary()
        {
            string progData = null;
            try
            {
                progData = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                progData += @"\UEMS_Agent\Agent_Troubleshoot_Summary.json"; //NO I18N
            }
            catch (Exception e7)
            {
            
            }
            try
            {
                // progData stays null only when GetFolderPath threw, in which case nothing is
                // written.
                if (progData != null)
                {
                    StreamWriter sw = new StreamWriter(progData);
                    writeResultAsJson(sw);
                    sw.Close();
                }
            }
            catch (Exception e8)
            {
             
            }
        }
    }
}
