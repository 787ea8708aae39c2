/*
 * Holds the proxy address and credentials that HttpUtil turns into a WebProxy with
 * NetworkCredential when proxying is enabled.
 */
using System;

namespace AgentUtil
{
    class ProxyParams
    {
        #region Public Props/Fields
        public string ProxyPassword { get; set; }
        public string ProxyServer { get; set; }
        public string ProxyUserName { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Lists only non-empty fields, one per line, so an object with all three unset yields an
        /// empty string.
        /// </summary>
        public override string ToString()
        {
            string retStr = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(ProxyServer))
                {
                    retStr += "Proxy Server : "; retStr += ProxyServer; retStr += "\n";
                }
                if (!string.IsNullOrEmpty(ProxyUserName))
                {
                    retStr += "Proxy UserName : "; retStr += ProxyUserName; retStr += "\n";
                }
                if (!string.IsNullOrEmpty(ProxyPassword))
                {
                    // The last entry has no trailing newline, so the text ends without a line
                    // break when a password is set.
                    retStr += "Proxy Password : "; retStr += ProxyPassword;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("ToString : Exception caught while generating Proxy Params : {0}", e);
                retStr = "Exception caught while generating ProxyParams.";
            }

            return retStr;
        }
        #endregion
    }
}
