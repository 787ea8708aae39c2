/*
 * Loads the agent's settings from a JSON file into the static GlobalVariables fields that the rest
 * of the agent reads. Json.NET maps each JSON key onto a public field of this class through its
 * JsonProperty name, and PopulateFromJSON then copies the fields across one by one. On the way it
 * picks the 32- or 64-bit registry path, turns the proxy-enabled text into a boolean and builds
 * the ordered server host list that HttpWrapper walks. It decrypts the proxy password last. Keys
 * missing from the file keep the field defaults below: empty strings, log level 2 and a hash time
 * of zero.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AgentUtil
{
    /// <summary>
    /// Only a deserialization target: one instance lives just long enough for its values to be
    /// copied into GlobalVariables.
    /// </summary>
    class GlobalVariablesJSON
    {
        #region Agent Variable
        [JsonProperty("agent_installed_dir")]
        public string agentDirectoryPath = String.Empty;
        /// <summary>
        /// Used as the log level, and pushed into LoggerUtil, whenever the file has no
        /// agent_log_level key.
        /// </summary>
        [JsonProperty("agent_log_level")]
        public Int32 agentLogLevel = 2;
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
        /// <summary>
        /// The proxy keys are PascalCase while the other keys are snake_case, so the JsonProperty
        /// names must match the file exactly or these fields silently stay empty.
        /// </summary>
        [JsonProperty("ProxyByPass")]
        public string proxyByPass = String.Empty;
        [JsonProperty("ProxyEnabled")]
        public string proxyEnabled = String.Empty;
        /// <summary>
        /// Holds the encrypted form. GlobalVariables.ProxyPassword gets the decrypted text at the
        /// end of PopulateFromJSON.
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
        /// <summary>
        /// Has no initializer, so a file without server_hash_time yields 0.
        /// </summary>
        [JsonProperty("server_hash_time")]
        public Int64 serverHashTime;
        #endregion
        
        /// <summary>
        /// Overwrites the GlobalVariables fields listed here with the file's values. It returns
        /// without changes when the path does not exist or the JSON deserializes to null. Errors
        /// are only logged, so a caller cannot tell success from failure.
        /// </summary>
        public static void PopulateFromJSON(string path)
        {
            try
            {
                if (System.IO.File.Exists(path))
                {
                    string jsonString = FileUtil.ConvertFileToString(path);
                    // Any key left out of the file overwrites the matching global with this
                    // class's default, not with the global's previous value.
                    GlobalVariablesJSON agentVarsJson = JsonConvert.DeserializeObject<GlobalVariablesJSON>(jsonString);
                    if (agentVarsJson != null)
                    {
                        #region Agent Variables
                        GlobalVariables.agentDirectoryPath = agentVarsJson.agentDirectoryPath;
                        GlobalVariables.agentLogLevel = agentVarsJson.agentLogLevel;
                        // Applied at once, so the logging in the rest of this method, including
                        // the catch block, already follows the file's level.
                        LoggerUtil.loglevel = GlobalVariables.agentLogLevel;
                        // Only one of the two registry paths is kept, chosen by the process
                        // bitness flag.
                        if (!GlobalVariables.bIs64Bit)
                        {
                            GlobalVariables.agentRegistryPath = agentVarsJson.agentRegistryPath32;
                        }
                        else
                        {
                            GlobalVariables.agentRegistryPath = agentVarsJson.agentRegistryPath64;
                        }
                        GlobalVariables.agentResourceID = agentVarsJson.agentResourceID;
                        GlobalVariables.agentServiceName = agentVarsJson.agentServiceName;
                        GlobalVariables.agentVersion = agentVarsJson.agentVersion;
                        GlobalVariables.authToken = agentVarsJson.authToken;
                        GlobalVariables.computerName = agentVarsJson.computerName;
                        GlobalVariables.customerId = agentVarsJson.customerId;
                        GlobalVariables.domainName = agentVarsJson.domainName;
                        GlobalVariables.dynamicKey = agentVarsJson.dynamicKey;
                        GlobalVariables.provKey = agentVarsJson.provKey;
                        GlobalVariables.ProxyByPass = agentVarsJson.proxyByPass;
                        string proxyEnabled = agentVarsJson.proxyEnabled;
                        // The comparison ignores case, so "yes" or "YES" enables the proxy, while
                        // "true", "1" or an empty value disable it.
                        if (!String.IsNullOrEmpty(proxyEnabled) && String.Compare(proxyEnabled, "yes", true) == 0)
                        {
                            GlobalVariables.isProxyEnabled = true;
                        }
                        else
                        {
                            GlobalVariables.isProxyEnabled = false;
                        }
                        // Kept aside and decrypted only after every plain field has been copied.
                        string enteredEncryptedString = agentVarsJson.proxyPassword;
                        GlobalVariables.ProxyServer = agentVarsJson.proxyServerName;
                        GlobalVariables.ProxyUserName = agentVarsJson.proxyUserName;
                        GlobalVariables.remoteOfficeAuthKey = agentVarsJson.remoteOfficeAuthKey;
                        GlobalVariables.remoteOfficeId = agentVarsJson.remoteOfficeId;
                        GlobalVariables.serverFlatName = agentVarsJson.serverFlatName;
                        GlobalVariables.serverHashTime = agentVarsJson.serverHashTime;
                        GlobalVariables.serverInstalledTime = agentVarsJson.serverInstalledTime;
                        GlobalVariables.serverIpAddress = agentVarsJson.serverIpAddress;
                        GlobalVariables.serverName = agentVarsJson.serverName;
                        GlobalVariables.serverPort = agentVarsJson.serverPort;
                        GlobalVariables.serverProtocol = agentVarsJson.serverProtocol;
                        GlobalVariables.serverSecIpAddress = agentVarsJson.serverSecIpAddress;
                        GlobalVariables.serverSecurePort = agentVarsJson.serverSecurePort;
                        // A new list replaces the old one, so calling the method again does not
                        // add hosts twice. HttpWrapper tries the entries in this order: primary
                        // IP, secondary IP, flat name, server name.
                        GlobalVariables.serverIps = new List<string>();
                        if (!String.IsNullOrEmpty(GlobalVariables.serverIpAddress))
                        {
                            GlobalVariables.serverIps.Add(GlobalVariables.serverIpAddress.ToLower());
                        }
                        // Each later host is added, lowercased, only when it is non-empty and not
                        // already in the list.
                        if (!GlobalVariables.serverIps.Contains(GlobalVariables.serverSecIpAddress) && !String.IsNullOrEmpty(GlobalVariables.serverSecIpAddress))
                        {
                            GlobalVariables.serverIps.Add(GlobalVariables.serverSecIpAddress.ToLower());
                        }
                        if (!GlobalVariables.serverIps.Contains(GlobalVariables.serverFlatName) && !String.IsNullOrEmpty(GlobalVariables.serverFlatName))
                        {
                            GlobalVariables.serverIps.Add(GlobalVariables.serverFlatName.ToLower());
                        }
                        if (!GlobalVariables.serverIps.Contains(GlobalVariables.serverName) && !String.IsNullOrEmpty(GlobalVariables.serverName))
                        {
                            GlobalVariables.serverIps.Add(GlobalVariables.serverName.ToLower());
                        }
                        #endregion

                        #region Decrypt Strings
                        // An empty value skips the decryption call and clears the password. If
                        // Aes256Decrypt throws, every other field has already been set, and
                        // ProxyPassword keeps its earlier value.
                        if (!String.IsNullOrEmpty(enteredEncryptedString))
                        {
                            GlobalVariables.ProxyPassword = ClientAuthHandlerUtil.Aes256Decrypt(enteredEncryptedString);
                        }
                        else
                        {
                            GlobalVariables.ProxyPassword = String.Empty;
                        }
                        #endregion
                    }
                }

            }
            catch (Exception e)
            {
                // Swallows every failure, including unreadable files and malformed JSON. Globals
                // assigned before the failure keep their new values.
                LoggerUtil.ErrorLog("PopulateFromJSON : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
    }
}
