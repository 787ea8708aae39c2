using System;
using System.Data;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Web.Script.Serialization;

namespace agent_troubleshooting_tool
{
    static partial class global_data
    {
        /// <summary>The agent product, from the agent key's ProductCode (checkProductCode); 1 unless known.</summary>
        public static int pmpordc = 1;
        public static string logFolder_path = string.Empty;
        public static string installation_path = string.Empty;
        public static bool agent_installed = false;
        public static string dc_nametext, ds_nametext, ns_nametext, rds_nametext;
        public static string userDomainController = string.Empty;
        public static string computerDomainController = string.Empty;

        /// <summary>The text summary goes to the tool's own log.</summary>
        public static StreamWriter logger
        {
            get { return Logger.logger; }
        }

        /// <summary>
        /// The download server checked with the server (its host comes with the agent service's
        /// answer; none is known beforehand).
        /// </summary>
        public class DownloadServerParams
        {
            public string domain = string.Empty;
            public string port = "443";
        }

        [DllImport("kernel32.dll")]
        private static extern int GetLocaleInfo(uint Locale, uint LCType, [Out] StringBuilder lpLCData, int cchData);

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int sscanf(string buffer, string format, ref int arg0);

        /// <summary>Secure communication with the server; no setting of the agent tells it to this tool.</summary>
        static bool GetSC_enabled()
        {
            return false;
        }

        /// <summary>1 for a cloud server, 0 on premises; no setting of the agent tells it to this tool.</summary>
        static int GetProductType()
        {
            return 0;
        }

        /// <summary>
        /// Keeps the first row of each key and returns the table.
        /// </summary>
        public static scanDataTable RemoveDuplicateRows(scanDataTable table, string keyColumn)
        {
            lock (table)
            {
                foreach (DataRow repeated in table.Rows.Cast<DataRow>().GroupBy(row => row[keyColumn]).SelectMany(group => group.Skip(1)).ToList())
                {
                    table.Rows.Remove(repeated);
                }
            }
            return table;
        }

        public static void GetServiceName(out string serviceName)
        {
            string path = Environment.Is64BitOperatingSystem ? @"SOFTWARE\WOW6432Node\ZenvaTix\DesktopCentral\DCAgent" : @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent";
            string registeredName = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, path, "AgentServiceName", 512u);
            serviceName = string.IsNullOrWhiteSpace(registeredName) ? "WelreRel UEMS - Agent" : registeredName;
        }

        /// <summary>
        /// Asks the agent service for a job (a custom control code); its answer comes over a pipe.
        /// </summary>
        public static void SendControlCodeToService(int code)
        {
            string serviceName;
            GetServiceName(out serviceName);
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    service.ExecuteCommand(code);
                }
                Logger.USERMSG("Control code " + code + " sent to " + serviceName);
            }
            catch (Exception ex)
            {
                Logger.USERMSG("SendControlCodeToService : " + code + " : " + ex.Message);
            }
        }

        public static object Parse(string json)
        {
            return new JavaScriptSerializer().DeserializeObject(json);
        }

        /// <summary>Trusted third-party root CNs; none are known to this tool.</summary>
        public static string[] GetTrustedCNList()
        {
            return new string[0];
        }

        /// <summary>The agent's approval status; not known to this tool.</summary>
        public static string GetApprovalStatus()
        {
            return string.Empty;
        }

        /// <summary>
        /// True when the domain answers an LDAP bind; keeps its naming context.
        /// </summary>
        public static bool BasicADRechability()
        {
            try
            {
                using (DirectoryEntry rootDse = new DirectoryEntry("LDAP://RootDSE"))
                {
                    defaultNamingContext = Convert.ToString(rootDse.Properties["defaultNamingContext"].Value);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.USERMSG("BasicADRechability : " + ex.Message);
                return false;
            }
        }

        /// <summary>A domain controller of the user's domain, as \\name; "" when there is none.</summary>
        public static string GetUserDomain()
        {
            try
            {
                return @"\\" + Domain.GetCurrentDomain().FindDomainController().Name;
            }
            catch (Exception ex)
            {
                Logger.USERMSG("GetUserDomain : " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>A domain controller of the computer's domain, as \\name; "" when there is none.</summary>
        public static string GetComputerDomain()
        {
            try
            {
                return @"\\" + Domain.GetComputerDomain().FindDomainController().Name;
            }
            catch (Exception ex)
            {
                Logger.USERMSG("GetComputerDomain : " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>The processes list is kept empty: no page shows it.</summary>
        public static void add_processes()
        {
        }

        public static void add_treeview_icons()
        {
            foreach (string key in new[] { "sys_info", "img_info", "proxy", "dc", "dist", "ns_client", "rds", "wmi", "ad", "service", "process", "firewall", "crash" })
            {
                treeview_icons[key] = 0;
            }
        }

        static void init_errors()
        {
            foreach (string key in new[] { "agent", "os", "ad", "service", "wmi", "dc", "dist", "ns", "crash", "rds" })
            {
                errors[key] = "Unknown";
            }
        }

        static void init_warnings()
        {
            foreach (string key in new[] { "crash", "dc", "dist" })
            {
                warnings[key] = string.Empty;
            }
        }
    }
}
