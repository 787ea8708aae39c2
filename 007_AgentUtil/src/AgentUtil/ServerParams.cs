/*
 * Carries the protocol, host name and port that HttpUtil joins into the request URL.
 */
using System;

namespace AgentUtil
{
    class ServerParams
    {
        #region Public Props/Fields
        public string ServerName { get; set; }
        /// <summary>
        /// Kept as a string and inserted verbatim between ":" and "/" in the URL, so it is not
        /// checked to be numeric.
        /// </summary>
        public string ServerPort { get; set; }
        public string ServerProtocol { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Lists only non-empty fields, one per line, so an object with nothing set yields an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            string retStr = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(ServerName))
                {
                    retStr += "Server Name : "; retStr += ServerName; retStr += "\n";
                }
                if (!string.IsNullOrEmpty(ServerPort))
                {
                    retStr += "Server Port : "; retStr += ServerPort; retStr += "\n";
                }
                if (!string.IsNullOrEmpty(ServerProtocol))
                {
                    // The last entry has no trailing newline.
                    retStr += "Server Protocol : "; retStr += ServerProtocol;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ToString : Exception caught while generating ServerParams : {0}", e);
                retStr = "Exception caught while generating ServerParams.";
            }

            return retStr;
        }
        #endregion
    }
}
