/*
 * Loads agent settings from a JSON file into the static GlobalVariables store. Json.NET maps each
 * key onto a field of GlobalVariablesJSON, and PopulateFromJSON copies those fields across. Along
 * the way it applies the log level to LoggerUtil at once, picks one of two registry paths by OS
 * bitness, turns the proxy flag text into a bool, builds the ordered serverIps list that
 * HttpWrapper iterates, and decrypts the proxy password last. Failures are logged and swallowed,
 * so GlobalVariables keeps whatever was set before the failing step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace AgentUtil
{
    /// <summary>
    /// Every field has an initializer, and Json.NET leaves a field at that value when its key is
    /// absent from the file. So a file without agent_log_level still yields LogLevel.Info, and
    /// missing strings stay empty rather than null. A key that is present with a JSON null value
    /// can still set a string field to null.
    /// </summary>
    class GlobalVariablesJSON
    {
        #region Variables
        [JsonProperty("agent_installed_dir")]
        public string agentDirectoryPath = String.Empty;


        /// <summary>
        /// Held as the integer value of LogLevel; PopulateFromJSON copies it into both
        /// GlobalVariables and LoggerUtil.loglevel.
        /// </summary>
        [JsonProperty("agent_log_level")]
        public int agentLogLevel = (int) LogLevel.Info;

        /// <summary>
        /// Both registry paths are read, but PopulateFromJSON keeps only one of them: this path
        /// when GlobalVariables.bIs64Bit is false, and the 64-bit path otherwise.
        /// </summary>
        [JsonProperty("agent_registry_path_32")]
        public string agentRegistryPath32 = String.Empty;

        [JsonProperty("agent_registry_path_64")]
        public string agentRegistryPath64 = String.Empty;

        [JsonProperty("agent_resource_id")]
        public string agentResourceID = String.Empty;

        [JsonProperty("agent_service_name")]
        public string agentServiceName = String.Empty;

        [JsonProperty("agent_version")]
        public string agentVersion = String.Empty;

        [JsonProperty("auth_token")]
        public string authToken = String.Empty;

        [JsonProperty("computer_name")]
        public string computerName = String.Empty;

        [JsonProperty("customer_id")]
        public string customerId = String.Empty;

        [JsonProperty("domain_name")]
        public string domainName = String.Empty;

        [JsonProperty("dynamic_key")]
        public string dynamicKey = String.Empty;
        [JsonProperty("prov_key")]
        public string provKey = String.Empty;

        [JsonProperty("ProxyByPass")]
        public string proxyByPass = String.Empty;

        /// <summary>
        /// Kept as text. Only "yes", in any letter case, enables the proxy: "Yes" or "YES" give
        /// true, while "true", "1" or an empty value give false.
        /// </summary>
        [JsonProperty("ProxyEnabled")]
        public string proxyEnabled = String.Empty;

        /// <summary>
        /// Holds the password in encrypted form. PopulateFromJSON passes a non-empty value through
        /// ClientAuthHandlerUtil.Aes256Decrypt and turns an empty or missing value into an empty
        /// string.
        /// </summary>
        [JsonProperty("ProxyPassword")]
        public string proxyPassword = String.Empty;

        [JsonProperty("ProxyServerName")]
        public string proxyServerName = String.Empty;

        [JsonProperty("ProxyUserName")]
        public string proxyUserName = String.Empty;

        [JsonProperty("remoteOffice_auth_key")]
        public string remoteOfficeAuthKey = String.Empty;

        [JsonProperty("remoteOffice_id")]
        public string remoteOfficeId = String.Empty;

        [JsonProperty("server_flatName")]
        public string serverFlatName = String.Empty;

        [JsonProperty("server_hash_time")]
        public long serverHashTime = 0;

        [JsonProperty("server_installed_time")]
        public string serverInstalledTime = String.Empty;

        [JsonProperty("server_ip_address")]
        public string serverIpAddress = String.Empty;

        [JsonProperty("server_name")]
        public string serverName = String.Empty;

        [JsonProperty("server_port")]
        public string serverPort = String.Empty;

        [JsonProperty("server_protocol")]
        public string serverProtocol = String.Empty;

        [JsonProperty("server_sec_ip_address")]
        public string serverSecIpAddress = String.Empty;

        [JsonProperty("server_sec_port")]
        public string serverSecurePort = String.Empty;
        #endregion Variables

        /// <summary>
        /// Precondition: GlobalVariables.bIs64Bit must already be set, because it picks the
        /// registry path. A missing file returns without logging or changing anything. A JSON null
        /// document leaves GlobalVariables untouched. Malformed JSON is logged through the catch.
        /// Each call rebuilds serverIps from the file's values.
        /// </summary>
        public static void PopulateFromJSON(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    String fileData = FileUtil.ConvertFileToString(path);
                    GlobalVariablesJSON globalVariablesJson = JsonConvert.DeserializeObject<GlobalVariablesJSON>(fileData);
                    if(globalVariablesJson != null)
                    {
                        GlobalVariables.agentDirectoryPath = globalVariablesJson.agentDirectoryPath;
                        GlobalVariables.agentLogLevel = globalVariablesJson.agentLogLevel;
                        // Set right after the level is copied, so later logging already follows
                        // the configured level.
                        LoggerUtil.loglevel = GlobalVariables.agentLogLevel;

                        if (!GlobalVariables.bIs64Bit) //Check if OS is 64 bit and choose registry 
                        {
                            GlobalVariables.agentRegistryPath = globalVariablesJson.agentRegistryPath32;
                        }else
                        {
                            GlobalVariables.agentRegistryPath = globalVariablesJson.agentRegistryPath64;
                        }

                        GlobalVariables.agentResourceID = globalVariablesJson.agentResourceID;
                        GlobalVariables.agentServiceName = globalVariablesJson.agentServiceName;

                        GlobalVariables.agentVersion = globalVariablesJson.agentVersion;
                        GlobalVariables.authToken = globalVariablesJson.authToken;
                        GlobalVariables.computerName = globalVariablesJson.computerName;
                        GlobalVariables.customerId = globalVariablesJson.customerId;
                        GlobalVariables.domainName = globalVariablesJson.domainName;
                        GlobalVariables.dynamicKey = globalVariablesJson.dynamicKey;
                        GlobalVariables.provKey = globalVariablesJson.provKey;
                        GlobalVariables.ProxyByPass = globalVariablesJson.proxyByPass;
                        String proxyEnabled = globalVariablesJson.proxyEnabled;
                        if (!String.IsNullOrEmpty(proxyEnabled) && String.Compare(proxyEnabled, "yes", true) == 0)
                        {
                            GlobalVariables.isProxyEnabled = true;
                        }
                        else
                        {
                            GlobalVariables.isProxyEnabled = false;
                        }
                        // The encrypted password waits in a local and is decrypted only after
                        // every other field is copied. If the decrypt throws, the earlier
                        // assignments stay in place and only ProxyPassword keeps its previous
                        // value.
                        string proxyPwd = globalVariablesJson.proxyPassword;
                        GlobalVariables.ProxyServer = globalVariablesJson.proxyServerName;
                        GlobalVariables.ProxyUserName = globalVariablesJson.proxyUserName;
                        GlobalVariables.remoteOfficeAuthKey = globalVariablesJson.remoteOfficeAuthKey;
                        GlobalVariables.remoteOfficeId = globalVariablesJson.remoteOfficeId;
                        GlobalVariables.serverFlatName = globalVariablesJson.serverFlatName;
                        GlobalVariables.serverHashTime = globalVariablesJson.serverHashTime;
                        GlobalVariables.serverInstalledTime = globalVariablesJson.serverInstalledTime;
                        GlobalVariables.serverIpAddress = globalVariablesJson.serverIpAddress;
                        GlobalVariables.serverName = globalVariablesJson.serverName;
                        GlobalVariables.serverPort = globalVariablesJson.serverPort;
                        GlobalVariables.serverProtocol = globalVariablesJson.serverProtocol;
                        GlobalVariables.serverSecIpAddress = globalVariablesJson.serverSecIpAddress;
                        GlobalVariables.serverSecurePort = globalVariablesJson.serverSecurePort;
                        // A new list replaces the old one on each call. It is filled in this
                        // order: primary address, secondary address, flat name, server name. Each
                        // entry is lowercased, and it is skipped when empty or when the value as
                        // read is already in the list. HttpWrapper tries servers in this order.
                        // Example: primary "Alpha", secondary empty, flat name "Beta" and server
                        // name "beta.corp" give ["alpha", "beta", "beta.corp"].
                        GlobalVariables.serverIps = new List<String>();
                        if (!String.IsNullOrEmpty(GlobalVariables.serverIpAddress))
                            GlobalVariables.serverIps.Add(GlobalVariables.serverIpAddress.ToLower());
                        if (!GlobalVariables.serverIps.Contains(GlobalVariables.serverSecIpAddress) && !String.IsNullOrEmpty(GlobalVariables.serverSecIpAddress))
                            GlobalVariables.serverIps.Add(GlobalVariables.serverSecIpAddress.ToLower());
                        if (!GlobalVariables.serverIps.Contains(GlobalVariables.serverFlatName) && !String.IsNullOrEmpty(GlobalVariables.serverFlatName))
                            GlobalVariables.serverIps.Add(GlobalVariables.serverFlatName.ToLower());
                        if (!GlobalVariables.serverIps.Contains(GlobalVariables.serverName) && !String.IsNullOrEmpty(GlobalVariables.serverName))
                            GlobalVariables.serverIps.Add(GlobalVariables.serverName.ToLower());

                        if (!String.IsNullOrEmpty(proxyPwd))
                        {
                            GlobalVariables.ProxyPassword = ClientAuthHandlerUtil.Aes256Decrypt(proxyPwd);
                        }
                        else
                        {
                            GlobalVariables.ProxyPassword = String.Empty;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                LoggerUtil.ErrorLog("PopulateFromJSON : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }
    }
}
