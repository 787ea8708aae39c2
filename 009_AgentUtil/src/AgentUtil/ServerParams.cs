/*
 * Holds the protocol, host name and port that HttpUtil joins into request URLs, and renders them
 * as text. The port is kept as a string and inserted as-is, so nothing here checks that it is
 * numeric.
 */
using System;

namespace AgentUtil
{
    class ServerParams
    {
        public string ServerName
        {
            get;
            set;
        }

        public string ServerPort
        {
            get;
            set;
        }

        /// <summary>
        /// HttpUtil compares this case-insensitively with "https". Any other value skips the
        /// certificate setup but is still used as the URL scheme.
        /// </summary>
        public string ServerProtocol
        {
            get;
            set;
        }

        /// <summary>
        /// Lists the non-empty fields in the order name, port, protocol, each followed by "\n"
        /// except the protocol. For example, name "srv" and port "443" give "Server Name :
        /// srv\nServer Port : 443\n".
        /// </summary>
        public override string ToString()
        {
            string serverParamsString = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(ServerName))
                {
                    serverParamsString += "Server Name : ";
                    serverParamsString += ServerName;
                    serverParamsString += "\n";
                }

                if (!string.IsNullOrEmpty(ServerPort))
                {
                    serverParamsString += "Server Port : ";
                    serverParamsString += ServerPort;
                    serverParamsString += "\n";
                }

                if (!string.IsNullOrEmpty(ServerProtocol))
                {
                    serverParamsString += "Server Protocol : ";
                    serverParamsString += ServerProtocol;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ToString : Exception caught while generating ServerParams : {0}", e);
                serverParamsString = "Exception caught while generating ServerParams.";
            }
            return serverParamsString;
        }
    }
}
