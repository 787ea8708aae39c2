/*
 * Holds the proxy address and credentials that HttpUtil hands to WebProxy and NetworkCredential
 * when a proxy is enabled, and renders them as text. ToString lists only the non-empty fields, in
 * the order server, user name, password.
 */
using System;

namespace AgentUtil
{
    class ProxyParams
    {
        public string ProxyPassword
        {
            get;
            set;
        }

        public string ProxyServer
        {
            get;
            set;
        }

        public string ProxyUserName
        {
            get;
            set;
        }

        /// <summary>
        /// Example: server "proxy:8080" and user name "u" with no password give "Proxy Server :
        /// proxy:8080\nProxy UserName : u\n". Only the password line lacks a trailing newline, and
        /// with all fields empty the result is an empty string.
        /// </summary>
        public override string ToString()
        {
            string proxyParamsString = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(ProxyServer))
                {
                    proxyParamsString += "Proxy Server : ";
                    proxyParamsString += ProxyServer;
                    proxyParamsString += "\n";
                }

                if (!string.IsNullOrEmpty(ProxyUserName))
                {
                    proxyParamsString += "Proxy UserName : ";
                    proxyParamsString += ProxyUserName;
                    proxyParamsString += "\n";
                }

                if (!string.IsNullOrEmpty(ProxyPassword))
                {
                    proxyParamsString += "Proxy Password : ";
                    proxyParamsString += ProxyPassword;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ToString : Exception caught while generating Proxy Params : {0}", e);
                proxyParamsString = "Exception caught while generating ProxyParams.";
            }
            return proxyParamsString;
        }
    }
}
