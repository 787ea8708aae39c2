/*
 * Reads the installed agent's folder and server settings from its HKLM registry key into static
 * fields, builds the server URL from them, and lists the proxies found for that URL in
 * gv_ProxyList under the keys "system" and "auto". Initialize fills these fields, so
 * gv_ServerAddressArgs must be set before it is called for an address override to take effect.
 * UpdateAgentProxyDetails writes a chosen proxy back into the agent's ServerInfo subkey.
 */
using System;
using System.Collections.Generic;
using DCProxyFinder.Model;
using Microsoft.Win32;

namespace DCProxyFinder
{
    /// <summary>
    /// The agent's server (from its registry key) and the proxies found for it. No WPF type here.
    /// </summary>
    internal static class Global_Data
    {
        public static RegistryKey r_AgentRegistry = null;
        public static bool isRebranded = false;
        public static string agent_InstalledPath = string.Empty;
        public static Dictionary<string, ProxyDetails> gv_ProxyList = new Dictionary<string, ProxyDetails>();
        public static int gv_WindowCount = 0;
        public static string gv_ServerAddressArgs = string.Empty;
        public static string gv_serverProtocol = string.Empty;
        public static string gv_serverPort = string.Empty;
        public static string gv_DCUrl = string.Empty;

        /// <summary>
        /// On a 64-bit OS the key is read through WOW6432Node, the 32-bit registry view.
        /// </summary>
        private static readonly string AgentKeyPath = Environment.Is64BitOperatingSystem
            ? @"SOFTWARE\WOW6432Node\ZenvaTix\DesktopCentral\DCAgent" : @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent";

        /// <summary>
        /// Reads the install folder and the server from the agent's key, then detects the system
        /// proxy and the automatic one for the server's URL; a proxy that is not found is not listed.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                r_AgentRegistry = Registry.LocalMachine.OpenSubKey(AgentKeyPath);
                if (r_AgentRegistry != null)
                {
                    agent_InstalledPath = Convert.ToString(r_AgentRegistry.GetValue("DCAgentInstallDir", string.Empty));
                    // Adds a trailing backslash so file names can be appended directly; an empty
                    // path stays empty.
                    if (agent_InstalledPath != string.Empty && !agent_InstalledPath.EndsWith("\\"))
                    {
                        agent_InstalledPath += "\\";
                    }
                    using (RegistryKey serverInfo = r_AgentRegistry.OpenSubKey("ServerInfo"))
                    {
                        if (serverInfo != null)
                        {
                            string protocol = Convert.ToString(serverInfo.GetValue("DCServerProtocol", "https"));
                            bool isHttp = string.Equals(protocol, "http", StringComparison.OrdinalIgnoreCase);
                            gv_serverProtocol = protocol + "://";
                            gv_serverPort = Convert.ToString(serverInfo.GetValue(isHttp ? "DCServerPort" : "DCServerSecurePort", string.Empty));
                            gv_DCUrl = gv_serverProtocol + Convert.ToString(serverInfo.GetValue("DCServerName", string.Empty)) + ":" + gv_serverPort + "/";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only written to the console; the proxy detection below still runs
                // with whatever fields were filled.
                Console.WriteLine("Global_Data.Initialize : Exception caught : {0}", ex.Message);
            }

            ProxyDetails systemProxy = ProxyHelper.FetchSystemProxy();
            if (systemProxy != null)
            {
                gv_ProxyList["system"] = systemProxy;
            }

            // The URL CheckConnectivity will test.
            string serverUrl = gv_ServerAddressArgs.Equals(string.Empty) ? gv_DCUrl : gv_serverProtocol + gv_ServerAddressArgs + ":" + gv_serverPort;
            Uri serverUri;
            // A non-empty gv_ServerAddressArgs replaces only the host name, keeping the registry's
            // protocol and port and adding no trailing slash; a URL that does not parse skips the
            // automatic proxy lookup.
            if (Uri.TryCreate(serverUrl, UriKind.Absolute, out serverUri))
            {
                ProxyDetails autoProxy = ProxyHelper.CheckAutoGlobalProxyForRequest(serverUri);
                if (autoProxy != null)
                {
                    gv_ProxyList["auto"] = autoProxy;
                }
            }
        }

        /// <summary>
        /// Stores the working proxy in the agent's proxy values (ServerInfo subkey). The password is
        /// not stored. Needs administrator rights.
        /// </summary>
        public static void UpdateAgentProxyDetails(ProxyDetails proxyDetails)
        {
            try
            {
                // CreateSubKey opens the subkey or makes it when absent; any failure, such as
                // missing rights, is only logged, so the caller is not told.
                using (RegistryKey serverInfo = Registry.LocalMachine.CreateSubKey(AgentKeyPath + @"\ServerInfo"))
                {
                    serverInfo.SetValue("ProxyEnabled", "yes");
                    // The value is ProxyAddress and Prot joined by a colon.
                    serverInfo.SetValue("ProxyServerName", proxyDetails.ProxyAddress + ":" + proxyDetails.Prot);
                    serverInfo.SetValue("ProxyUserName", proxyDetails.Username ?? string.Empty);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Global_Data.UpdateAgentProxyDetails : Exception caught : {0}", ex.Message);
            }
        }
    }
}
