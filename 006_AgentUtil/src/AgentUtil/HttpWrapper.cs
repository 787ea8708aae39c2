/*
 * Sends requests to the agent's configured server over HTTP. GetUrl builds a query path from
 * global identity fields, and URLencode and ToHex escape the values that go into it. The local get
 * and send methods lazily initialize GlobalVariables, pick the port from the protocol, append the
 * resource id and read credentials and proxy settings once. They then try each entry of
 * GlobalVariables.serverIps until one answers 200 or 100. The Ex methods first hand the call to
 * AddonUtil or DllUtil when that module's DllInitialized flag is 0. Exceptions are logged and
 * become false or a partial result.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.Text;
using System.Linq;

namespace AgentUtil
{
    class HttpWrapper
    {
        #region Methods
        /// <summary>
        /// Builds the credentials sent with each request: the stored authToken is decrypted with
        /// dynamicKey and used as the password under the fixed user name "1". If decryption throws,
        /// the error is logged, both values stay empty strings, and callers still send the request
        /// with them. The debug log records only whether the token is empty.
        /// </summary>
        private static AuthParams GetAuthParams()
        {
            AuthParams authParams = new AuthParams();
            string token = String.Empty;
            LoggerUtil.DebugLog("@@@ Inside GetAuthParams @@@");
            try
            {
                authParams.AuthUserName = String.Empty;
                authParams.AuthPassword = String.Empty;
                token = ClientAuthHandlerUtil.CloudDecryptAuthToken(GlobalVariables.authToken, GlobalVariables.dynamicKey);
                LoggerUtil.DebugLog("Key Value : " + (String.IsNullOrEmpty(token) ? "<empty>" : "<hidden>"));
                authParams.AuthUserName = "1";
                authParams.AuthPassword = token;
            }
            catch(Exception ex)
            {
                LoggerUtil.ErrorLog("GetAuthParams : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of GetAuthParams @@@");
            return authParams;
        }

        /// <summary>
        /// Has a side effect: it clears GlobalVariables.isProxyEnabled when the server is missing;
        /// the user name and password are optional. Callers read that flag only after calling this, so the returned
        /// params and the flag agree.
        /// </summary>
        private static ProxyParams GetProxyParams()
        {
            // When the proxy is off, or on without a server name, a new ProxyParams is returned
            // with none of its values set here.
            ProxyParams proxyParams = new ProxyParams();
            LoggerUtil.DebugLog("@@@ Inside GetProxyParams @@@");
            try
            {
                if(GlobalVariables.isProxyEnabled == true)
                {
                    if(!String.IsNullOrEmpty(GlobalVariables.ProxyServer))
                    {
                        GlobalVariables.isProxyEnabled = true;
                        proxyParams.ProxyPassword = GlobalVariables.ProxyPassword;
                        proxyParams.ProxyServer = GlobalVariables.ProxyServer;
                        proxyParams.ProxyUserName = GlobalVariables.ProxyUserName;
                    }
                    else
                    {
                        GlobalVariables.isProxyEnabled = false;
                    }
                }
            }
            catch(Exception ex)
            {
                LoggerUtil.ErrorLog("GetProxyParams : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of GetProxyParams @@@");
            return proxyParams;
        }

        /// <summary>
        /// Returns "/" + UrlPath + "?" followed by "&amp;name=value" for each non-empty argument
        /// and global id, in a fixed order. Only the computer and domain values pass through
        /// URLencode; the others are appended as given. Example: UrlPath "agent/status",
        /// actionToCall "ping", resource id "7" and computer "PC 1", with nothing else set, give
        /// "/agent/status?&amp;actionToCall=ping&amp;resourceid=7&amp;computer=PC+1". An empty
        /// UrlPath logs an error and returns an empty string. An exception returns whatever was
        /// built so far.
        /// </summary>
        public static string GetUrl(string UrlPath, string actionToCall = null, string actions = null)
        {
            string url = String.Empty;
            string computerName = String.Empty;
            string domainName = String.Empty;
            LoggerUtil.DebugLog("@@@ Inside GetUrl @@@");
            try
            {
                if (String.IsNullOrEmpty(UrlPath))
                {
                    LoggerUtil.ErrorLog("GetUrl : Given Url path is empty.");
                    return String.Empty;
                }
                url = "/";
                url += UrlPath;
                // The "?" is appended even when no parameter follows, and every parameter starts
                // with "&". So a query with parameters begins "?&", and one without ends in a bare
                // "?".
                url += "?";
                if (!string.IsNullOrEmpty(actionToCall))
                {
                    url += "&actionToCall=" + actionToCall;
                }

                if (!string.IsNullOrEmpty(actions))
                {
                    url += "&actions=" + actions;
                }

                if (!String.IsNullOrEmpty(GlobalVariables.agentResourceID))
                {
                    url += "&resourceid=" + GlobalVariables.agentResourceID;
                }
                if (!String.IsNullOrEmpty(GlobalVariables.computerName))
                {
                    url += "&computer=";
                    computerName = URLencode(GlobalVariables.computerName);
                    url += computerName;
                }
                if (!String.IsNullOrEmpty(GlobalVariables.domainName))
                {
                    url += "&domain=";
                    domainName = URLencode(GlobalVariables.domainName);
                    url += domainName;
                }

                if (!String.IsNullOrEmpty(GlobalVariables.customerId))
                {
                    url += "&customerId=";
                    url += GlobalVariables.customerId;
                }
                if (!String.IsNullOrEmpty(GlobalVariables.remoteOfficeId))
                {
                    url += "&remoffId=";
                    url += GlobalVariables.remoteOfficeId;
                }
                LoggerUtil.DebugLog("GetUrl : URL Path : " + url);
            }
            catch(Exception ex)
            {
                LoggerUtil.ErrorLog("GetUrl : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of GetUrl @@@");
            return url;
        }
        /// <summary>
        /// Fetches UrlToObtain from the first server that answers 200 OK or 100 Continue and
        /// returns true. DataToObtain is passed by ref to every attempt, so after a false result it
        /// holds whatever the last DownloadString call left there. An empty serverIps list returns
        /// false without sending anything.
        /// </summary>
        public static bool InternetGetData(string UrlToObtain, ref string DataToObtain)
        {
            bool retVal = false;
            LoggerUtil.DebugLog("@@@ Inside InternetGetData @@@");
            try
            {
                HttpUtil httpUtil = new HttpUtil();
                HttpStatus httpStatus = new HttpStatus();
                ServerParams serverParams = new ServerParams();
                AuthParams authParams = new AuthParams();
                ProxyParams proxyParams = new ProxyParams();
                // Initialization runs only while the flag is false, and it must come before the
                // server fields below are read.
                if(GlobalVariables.IsAgentVariablesInitialized == false)
                {
                    GlobalVariables.InitializeAgentVariables();
                }
                serverParams.ServerProtocol = GlobalVariables.serverProtocol;
                // The comparison is case-insensitive: "http" or "HTTP" selects serverPort. Any
                // other protocol, including "https" or an empty value, selects serverSecurePort.
                if (String.Compare(GlobalVariables.serverProtocol, "http", true) == 0)
                {
                    serverParams.ServerPort = GlobalVariables.serverPort;
                }
                else
                {
                    serverParams.ServerPort = GlobalVariables.serverSecurePort;
                }

                if (!String.IsNullOrEmpty(GlobalVariables.agentResourceID))
                {
                    // Added with a leading "&", so UrlToObtain must already contain a "?", as
                    // GetUrl output does.
                    UrlToObtain += "&agentResourceIdentifier=" + GlobalVariables.agentResourceID;
                }

                // Credentials and proxy settings are read once and reused for every server in the
                // loop, so one call decrypts the token only once.
                authParams = HttpWrapper.GetAuthParams();
                proxyParams = HttpWrapper.GetProxyParams();

                // The same ServerParams is reused and only ServerName changes per attempt, so
                // protocol and port are identical for every server tried.
                foreach (string serverIp in GlobalVariables.serverIps)
                {
                    serverParams.ServerName = serverIp;
                    httpStatus = httpUtil.DownloadString(serverParams, GlobalVariables.isProxyEnabled, proxyParams, UrlToObtain, ref DataToObtain, "DesktopCentralAgent", authParams);
                    LoggerUtil.InfoLog("InternetGetData : Http Status Code : " + httpStatus.httpStatusCode);
                    LoggerUtil.InfoLog("InternetGetData : Http Status Desc : " + httpStatus.httpStatusDescription);
                    LoggerUtil.InfoLog("InternetGetData : Http Response : " + httpStatus.responseFromServer);
                    // Any other status, for example 404 or 500, moves on to the next server. The
                    // loop stops at the first success.
                    if (httpStatus.httpStatusCode == System.Net.HttpStatusCode.OK || httpStatus.httpStatusCode == System.Net.HttpStatusCode.Continue)
                    {
                        LoggerUtil.InfoLog("InternetGetData : Successfully obtained the data from the server : " + serverIp);
                        LoggerUtil.InfoLog("InternetGetData : Data Obtained : " + DataToObtain);
                        retVal = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetGetData : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                retVal = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetGetData @@@");
            return retVal;
        }

        /// <summary>
        /// Chooses one transport by priority. AddonUtil is used when IsSMPSubProduct is true and
        /// its DllInitialized is 0. Otherwise DllUtil is used when its DllInitialized is 0, and
        /// otherwise the local InternetGetData. For example, with no sub product and
        /// DllUtil.DllInitialized 0 the call goes to DllUtil, and no other transport is tried even
        /// if it returns false.
        /// </summary>
        public static bool InternetGetDataEx(string UrlToObtain, ref string DataToObtain)
        {
            bool retVal = false;
            LoggerUtil.DebugLog("@@@ Inside InternetGetDataEx @@@");
            try
            {
                if (AddonUtil.IsSMPSubProduct() && AddonUtil.DllInitialized == 0)
                {
                    retVal = AddonUtil.InternetGetData(UrlToObtain, ref DataToObtain);
                }
                else if (DllUtil.DllInitialized == 0)
                {
                    retVal = DllUtil.InternetGetData(UrlToObtain, ref DataToObtain);
                }
                else
                {
                    retVal = HttpWrapper.InternetGetData(UrlToObtain, ref DataToObtain);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetGetDataEx : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                retVal = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetGetDataEx @@@");
            return retVal;
        }

        /// <summary>
        /// Posts DataToPost to the first server answering 200 or 100, with the same setup as
        /// InternetGetData. The server's response is only logged and is not returned.
        /// </summary>
        public static bool InternetSendData(string UrlToPost, string DataToPost)
        {
            bool retVal = false;
            LoggerUtil.DebugLog("@@@ Inside InternetGetData @@@");
            try
            {
                HttpUtil httpUtil = new HttpUtil();
                HttpStatus httpStatus = new HttpStatus();
                ServerParams serverParams = new ServerParams();
                AuthParams authParams = new AuthParams();
                ProxyParams proxyParams = new ProxyParams();
                if (GlobalVariables.IsAgentVariablesInitialized == false)
                {
                    GlobalVariables.InitializeAgentVariables();
                }
                serverParams.ServerProtocol = GlobalVariables.serverProtocol;
                if (String.Compare(GlobalVariables.serverProtocol, "http", true) == 0)
                {
                    serverParams.ServerPort = GlobalVariables.serverPort;
                }
                else
                {
                    serverParams.ServerPort = GlobalVariables.serverSecurePort;
                }

                if (!String.IsNullOrEmpty(GlobalVariables.agentResourceID))
                {
                    UrlToPost += "&agentResourceIdentifier=" + GlobalVariables.agentResourceID;
                }

                authParams = HttpWrapper.GetAuthParams();
                proxyParams = HttpWrapper.GetProxyParams();

                foreach (string serverIp in GlobalVariables.serverIps)
                {
                    serverParams.ServerName = serverIp;
                    httpStatus = httpUtil.UploadString(serverParams, GlobalVariables.isProxyEnabled, proxyParams, UrlToPost, DataToPost, "DesktopCentralAgent", authParams);
                    LoggerUtil.InfoLog("InternetSendData : Http Status Code : " + httpStatus.httpStatusCode);
                    LoggerUtil.InfoLog("InternetSendData : Http Status Desc : " + httpStatus.httpStatusDescription);
                    LoggerUtil.InfoLog("InternetSendData : Http Response : " + httpStatus.responseFromServer);
                    if (httpStatus.httpStatusCode == System.Net.HttpStatusCode.OK || httpStatus.httpStatusCode == System.Net.HttpStatusCode.Continue)
                    {
                        LoggerUtil.InfoLog("InternetSendData : Successfully posted the data to the server : " + serverIp);
                        retVal = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetSendData : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of InternetGetData @@@");
            return retVal;
        }

        /// <summary>
        /// Same dispatch order as InternetGetDataEx, used for posting.
        /// </summary>
        public static bool InternetSendDataEx(string UrlToPost, string DataToPost)
        {
            bool retVal = false;
            LoggerUtil.DebugLog("@@@ Inside InternetGetDataEx @@@");
            try
            {
                if (AddonUtil.IsSMPSubProduct() && AddonUtil.DllInitialized == 0)
                {
                    retVal = AddonUtil.InternetSendData(UrlToPost, DataToPost);
                }
                else if (DllUtil.DllInitialized == 0)
                {
                    retVal = DllUtil.InternetSendData(UrlToPost, DataToPost);
                }
                else
                {
                    retVal = HttpWrapper.InternetSendData(UrlToPost, DataToPost);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetGetDataEx : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                retVal = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetGetDataEx @@@");
            return retVal;
        }

        /// <summary>
        /// Only the AddonUtil branch uses a separate as-user call. The DllUtil and local branches
        /// perform the same plain send as InternetSendDataEx.
        /// </summary>
        public static bool InternetSendDataAsUserEx(string UrlToPost, string DataToPost)
        {
            bool retVal = false;
            LoggerUtil.DebugLog("@@@ Inside InternetSendDataAsUserEx @@@");
            try
            {
                if (AddonUtil.IsSMPSubProduct() && AddonUtil.DllInitialized == 0)
                {
                    retVal = AddonUtil.InternetSendDataAsUser(UrlToPost, DataToPost);
                }
                else if (DllUtil.DllInitialized == 0)
                {
                    retVal = DllUtil.InternetSendData(UrlToPost, DataToPost);
                }
                else
                {
                    retVal = HttpWrapper.InternetSendData(UrlToPost, DataToPost);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetSendDataAsUserEx : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                retVal = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetSendDataAsUserEx @@@");
            return retVal;
        }

        /// <summary>
        /// Like the two-argument overload, but it also reports status. httpStatus is replaced by a
        /// fresh HttpStatus at the start and overwritten by each attempt. On success it holds the
        /// winning server's status; after every server fails it holds the last server's status;
        /// with an empty server list it keeps the fresh default. The response body is not logged
        /// here.
        /// </summary>
        public static bool InternetSendData(string UrlToPost, string DataToPost, ref HttpStatus httpStatus)
        {
            bool retVal = false;
            LoggerUtil.DebugLog("@@@ Inside InternetGetData @@@");
            try
            {
                HttpUtil httpUtil = new HttpUtil();
                httpStatus = new HttpStatus();
                ServerParams serverParams = new ServerParams();
                AuthParams authParams = new AuthParams();
                ProxyParams proxyParams = new ProxyParams();
                if (GlobalVariables.IsAgentVariablesInitialized == false)
                {
                    GlobalVariables.InitializeAgentVariables();
                }
                serverParams.ServerProtocol = GlobalVariables.serverProtocol;
                if (String.Compare(GlobalVariables.serverProtocol, "http", true) == 0)
                {
                    serverParams.ServerPort = GlobalVariables.serverPort;
                }
                else
                {
                    serverParams.ServerPort = GlobalVariables.serverSecurePort;
                }

                if (!String.IsNullOrEmpty(GlobalVariables.agentResourceID))
                {
                    UrlToPost += "&agentResourceIdentifier=" + GlobalVariables.agentResourceID;
                }

                authParams = HttpWrapper.GetAuthParams();
                proxyParams = HttpWrapper.GetProxyParams();

                foreach (string serverIp in GlobalVariables.serverIps)
                {
                    serverParams.ServerName = serverIp;
                    httpStatus = httpUtil.UploadString(serverParams, GlobalVariables.isProxyEnabled, proxyParams, UrlToPost, DataToPost, "DesktopCentralAgent", authParams);
                    LoggerUtil.InfoLog("InternetSendData : Http Status Code : " + httpStatus.httpStatusCode);
                    LoggerUtil.InfoLog("InternetSendData : Http Status Desc : " + httpStatus.httpStatusDescription);
                    if (httpStatus.httpStatusCode == System.Net.HttpStatusCode.OK || httpStatus.httpStatusCode == System.Net.HttpStatusCode.Continue)
                    {
                        LoggerUtil.InfoLog("InternetSendData : Successfully posted the data to the server : " + serverIp);
                        retVal = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetSendData : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of InternetGetData @@@");
            return retVal;
        }
        
        /// <summary>
        /// Dispatches like InternetSendDataEx and passes httpStatus through to whichever transport
        /// is chosen.
        /// </summary>
        public static bool InternetSendDataEx(string UrlToPost, string DataToPost, ref HttpStatus httpStatus)
        {
            bool retVal = false;
            LoggerUtil.DebugLog("@@@ Inside InternetGetDataEx @@@");
            try
            {
                if (AddonUtil.IsSMPSubProduct() && AddonUtil.DllInitialized == 0)
                {
                    retVal = AddonUtil.InternetSendData(UrlToPost, DataToPost, ref httpStatus);
                }
                else if (DllUtil.DllInitialized == 0)
                {
                    retVal = DllUtil.InternetSendData(UrlToPost, DataToPost, ref httpStatus);
                }
                else
                {
                    retVal = HttpWrapper.InternetSendData(UrlToPost, DataToPost, ref httpStatus);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetGetDataEx : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                retVal = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetGetDataEx @@@");
            return retVal;
        }

        /// <summary>
        /// Uploads only through DllUtil. When DllUtil.DllInitialized is not 0, it returns false
        /// without an attempt and leaves httpStatus as the caller passed it.
        /// </summary>
        public static bool InternetUploadFileEx(string UrlToPost, string fileToPost, ref HttpStatus httpStatus, bool isDeleteFile)
        {
            bool retVal = false;
            LoggerUtil.DebugLog("@@@ Inside InternetUploadFileEx @@@");
            try
            {
                if (DllUtil.DllInitialized == 0)
                {
                    retVal = DllUtil.InternetUploadFile(UrlToPost, fileToPost, ref httpStatus, isDeleteFile);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetUploadFileEx : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                retVal = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetUploadFileEx @@@");
            return retVal;
        }

        /// <summary>
        /// Percent-encodes the UTF-8 bytes of str in form style. A space becomes "+", ASCII
        /// letters, digits and - _ . ~ pass through, and every other byte becomes "%" plus two
        /// uppercase hex digits. Example: "a b/é" gives "a+b%2F%C3%A9", because "é" is the two
        /// bytes C3 A9. A null str makes GetBytes throw, which is logged and yields an empty
        /// string.
        /// </summary>
        public static string URLencode(string str)
        {
            string encodedString = String.Empty;
            LoggerUtil.DebugLog("@@@ Inside URLencode @@@");
            try
            {
                byte[] buff = System.Text.Encoding.UTF8.GetBytes(str);
                foreach (byte value in buff)
                {
                    if (value == 32)
                    {
                        encodedString += "+";
                    }
                    else if (
                        (value >= 48 && value <= 57) ||
                        (value >= 65 && value <= 90) ||
                        (value >= 97 && value <= 122) ||
                        (value == '-') || (value == '_') ||
                        (value == '.') || (value == '~'))
                    {
                        // Casting the byte back to char is exact here, because only ASCII values
                        // reach this branch.
                        encodedString += (char)value;
                    }
                    else
                    {
                        // Splits the byte into high and low nibbles: 47 ("/") gives 47 / 16 = 2
                        // and 47 % 16 = 15, written as "%2F".
                        encodedString = encodedString + "%" + ToHex(value / 16) + ToHex(value % 16);
                    }
                }
            }
            catch(Exception ex)
            {
                LoggerUtil.ErrorLog("URLencode : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of URLencode @@@");
            return encodedString;
        }

        /// <summary>
        /// Maps 0–15 to one hex digit. Values 0–9 add 48 to land on "0"–"9", and values 10–15 add
        /// 55 to land on "A"–"F", so 10 gives 65, which is "A". Inputs outside 0–15 are not
        /// range-checked and yield other characters; URLencode passes only nibbles.
        /// </summary>
        public static string ToHex(int value)
        {
            if (value >= 10)
            {
                char c = (char)(value + 55);
                return c.ToString();
            }
            return ((char)(value + 48)).ToString();
        }
        #endregion Methods
    }
}
