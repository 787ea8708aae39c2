using System;
using System.Collections.Generic;
using System.IO;

namespace AgentUtil
{
    /// <summary>
    /// The agent's settings shared by the library and the programs: filled from the agent's
    /// registry key (InitializeAgentVariables) or from its settings JSON (LoadGlobalVariablesJSON).
    /// Paths that callers append "data\..." or a file name to end in '\'.
    /// </summary>
    class GlobalVariables
    {
        #region Agent Variables
        public static bool bIs64Bit = Environment.Is64BitOperatingSystem;
        // Set here as well as in Initialize, because some programs never call Initialize.
        public static string agentRegistryPath = GetAgentRegistryPath();
        public static string agentDirectoryPath = String.Empty;
        public static string logFilePath = String.Empty;
        public static string logFileName = String.Empty;
        public static int agentLogLevel = 2;
        public static string agentResourceID = String.Empty;
        public static string agentServiceName = String.Empty;
        public static string agentVersion = String.Empty;
        public static string computerName = String.Empty;
        public static string domainName = String.Empty;
        public static string customerId = String.Empty;
        public static string remoteOfficeId = String.Empty;
        public static string remoteOfficeAuthKey = String.Empty;
        public static string provKey = String.Empty;
        public static string authToken = String.Empty;
        public static string dynamicKey = String.Empty;
        #endregion

        #region Server Variables
        public static string serverName = String.Empty;
        public static string serverPort = String.Empty;
        public static string serverSecurePort = String.Empty;
        public static string serverProtocol = String.Empty;
        public static string serverIpAddress = String.Empty;
        public static string serverSecIpAddress = String.Empty;
        public static string serverFlatName = String.Empty;
        public static string serverInstalledTime = String.Empty;
        public static long serverHashTime = 0;
        public static List<string> serverIps = new List<string>();
        #endregion

        #region Proxy Variables
        public static bool isProxyEnabled = false;
        public static string ProxyServer = String.Empty;
        public static string ProxyUserName = String.Empty;
        public static string ProxyPassword = String.Empty;
        public static string ProxyByPass = String.Empty;
        #endregion

        public static bool IsAgentVariablesInitialized = false;

        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static string GetAgentRegistryPath()
        {
            return bIs64Bit ? @"SOFTWARE\WOW6432Node\ZenvaTix\DesktopCentral\DCAgent" : @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent";
        }

        public static void Initialize()
        {
            bIs64Bit = Environment.Is64BitOperatingSystem;
            agentRegistryPath = GetAgentRegistryPath();
        }

        private static string ReadAgentValue(string subKey, string valueName)
        {
            return Convert.ToString(RegistryUtil.ReadRegistryValue(@"HKEY_LOCAL_MACHINE\" + agentRegistryPath + subKey, valueName, String.Empty));
        }

        private static string EndWithSeparator(string path)
        {
            if (!String.IsNullOrEmpty(path) && !path.EndsWith("\\"))
            {
                path += "\\";
            }
            return path;
        }

        /// <summary>
        /// Reads the agent's registry key: the install folder and agent values from the key itself,
        /// the server values from its ServerInfo subkey. The server list is ordered as
        /// GlobalVariablesJSON orders it: IP, secondary IP, flat name, name.
        /// </summary>
        public static void InitializeAgentVariables()
        {
            try
            {
                agentDirectoryPath = EndWithSeparator(ReadAgentValue("", AgentConstants.REGVAL_DC_AGENT_INSTALLED_DIR));
                agentResourceID = ReadAgentValue("", AgentConstants.REGVAL_AGENT_RESOURCEID);
                agentServiceName = ReadAgentValue("", AgentConstants.REGVAL_AGENT_SERVICE_NAME);
                agentVersion = ReadAgentValue("", AgentConstants.REGVAL_AGENT_VERSION);
                computerName = ReadAgentValue("", AgentConstants.REGVAL_COMPUTER_NAME);
                domainName = ReadAgentValue("", AgentConstants.REGVAL_DOMAIN_NAME);
                customerId = ReadAgentValue("", AgentConstants.REGVAL_CUSTOMER_ID);
                remoteOfficeId = ReadAgentValue("", AgentConstants.REGVAL_REMOTEOFFICE_ID);
                authToken = ReadAgentValue("", AgentConstants.REGVAL_AUTH_TOKEN);
                dynamicKey = ReadAgentValue("", AgentConstants.REGVAL_DYNAMIC_KEY);
                int logLevel;
                if (int.TryParse(ReadAgentValue("", AgentConstants.REGVAL_AGENT_LOG_LEVEL), out logLevel))
                {
                    agentLogLevel = logLevel;
                }

                serverName = ReadAgentValue(@"\ServerInfo", AgentConstants.REGVAL_SERVER_NAME);
                serverFlatName = ReadAgentValue(@"\ServerInfo", AgentConstants.REGVAL_SERVER_FLATNAME);
                serverIpAddress = ReadAgentValue(@"\ServerInfo", AgentConstants.REGVAL_SERVER_IPADDRESS);
                serverSecIpAddress = ReadAgentValue(@"\ServerInfo", AgentConstants.REGVAL_SERVER_SECIPADDRESS);
                serverPort = ReadAgentValue(@"\ServerInfo", AgentConstants.REGVAL_SERVER_PORT);
                serverSecurePort = ReadAgentValue(@"\ServerInfo", AgentConstants.REGVAL_SERVER_SECUREPORT);
                serverProtocol = ReadAgentValue(@"\ServerInfo", AgentConstants.REGVAL_SERVER_PROTOCOL);
                long.TryParse(ReadAgentValue(@"\ServerInfo", AgentConstants.REGVAL_SERVER_HASH_TIME), out serverHashTime);

                serverIps = new List<string>();
                foreach (string server in new string[] { serverIpAddress, serverSecIpAddress, serverFlatName, serverName })
                {
                    if (!String.IsNullOrEmpty(server) && !serverIps.Contains(server.ToLower()))
                    {
                        serverIps.Add(server.ToLower());
                    }
                }
                IsAgentVariablesInitialized = true;
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("InitializeAgentVariables : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Loads the settings JSON whose path the agent key holds.
        /// </summary>
        public static void LoadGlobalVariablesJSON()
        {
            GlobalVariablesJSON.PopulateFromJSON(ReadAgentValue("", AgentConstants.REGVAL_GV_JSON_PATH));
            IsAgentVariablesInitialized = true;
        }

        /// <summary>
        /// The user's own agent folder, for programs that run as the user before the agent's
        /// folder is known.
        /// </summary>
        public static void SetUserLogFilePath()
        {
            logFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"DesktopCentral_Agent\logs\");
        }

        public static string GetbaseFilePath()
        {
            return EndWithSeparator(ReadAgentValue("", AgentConstants.REGVAL_BASEPATH));
        }

        public static string GetOSLocale()
        {
            return SystemUtil.GetOSLocale();
        }

        public static string CurrentTimeInString()
        {
            return DateTimeToMillisecondsString(DateTime.UtcNow);
        }

        public static string DateTimeToMillisecondsString(DateTime dateTime)
        {
            return ((long)(dateTime.ToUniversalTime() - UnixEpoch).TotalMilliseconds).ToString();
        }

        public static string DateTimeToSecondsString(DateTime dateTime)
        {
            return ((long)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds).ToString();
        }

        public static DateTime MilliSecondsToDateTime(string milliseconds)
        {
            return UnixEpoch.AddMilliseconds(long.Parse(milliseconds));
        }

        public static string PrintSensitiveData(string data)
        {
            return String.IsNullOrEmpty(data) ? "<empty>" : "<hidden>";
        }
    }
}
