/*
 * Sends and fetches agent data over HTTP with the settings held in GlobalVariables. Each public
 * *Ex method sends its call to AddonUtil when IsSMPSubProduct() holds and AddonUtil.DllInitialized
 * is 0, otherwise to DllUtil when its DllInitialized is 0, otherwise to the HttpUtil-based methods
 * in this class. InternetUploadFileEx has only the DllUtil branch. The HttpUtil-based methods
 * initialize the globals if needed and choose the port from the protocol. They build auth and
 * proxy parameters once, then try each entry of GlobalVariables.serverIps in order and stop at the
 * first 200 or 100 response. GetUrl composes request paths and uses URLencode and ToHex for the
 * computer and domain names. Exceptions are logged and become false or empty results.
 */
using System;
using System.Text;
using System.Net;

namespace AgentUtil
{
    class HttpWrapper
    {
        /// <summary>
        /// Builds the credentials for every request: the user name is the fixed string "1", and the
        /// password is the client key decrypted from the stored auth token with the dynamic key.
        /// </summary>
        private static AuthParams GetAuthParams()
        {
            AuthParams authParams = new AuthParams();
            string clientKey = string.Empty;
            LoggerUtil.DebugLog("@@@ Inside GetAuthParams @@@");
            try
            {
                // Cleared before the decryption, so a throwing decrypt returns params with both
                // fields empty instead of half-filled ones.
                authParams.AuthUserName = string.Empty;
                authParams.AuthPassword = string.Empty;
                clientKey = ClientAuthHandlerUtil.CloudDecryptAuthToken(GlobalVariables.authToken, GlobalVariables.dynamicKey);
                // Logs only whether a key came back, never the key itself.
                LoggerUtil.DebugLog("Key Value obtained : " + !String.IsNullOrEmpty(clientKey));
                authParams.AuthUserName = "1";
                authParams.AuthPassword = clientKey;
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetAuthParams : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of GetAuthParams @@@");
            return authParams;
        }

        /// <summary>
        /// Returns empty params when the proxy is off. When the flag is on but no proxy server is
        /// set, it also switches the shared flag off. Callers read GlobalVariables.isProxyEnabled
        /// after this call, so that change takes effect at once.
        /// </summary>
        private static ProxyParams GetProxyParams()
        {
            ProxyParams proxyParams = new ProxyParams();
            LoggerUtil.DebugLog("@@@ Inside GetProxyParams @@@"); 
            try
            {                
                if (GlobalVariables.isProxyEnabled)
                {
                    if (!String.IsNullOrEmpty(GlobalVariables.ProxyServer))
                    {
                        // This leaves the flag true whenever the server is set; the user name and
                        // password are optional. Otherwise the shared global is switched off, and that
                        // change persists for every later request.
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
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("GetProxyParams : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of GetProxyParams @@@");
            return proxyParams;
        }

        /// <summary>
        /// Builds a path and query of the form "/path?&amp;name=value...", appending each parameter
        /// only when it is non-empty. For example, "agent/status" with actionToCall "run" and
        /// computer name "PC 1", all other values empty, gives
        /// "/agent/status?&amp;actionToCall=run&amp;computer=PC+1". Only the computer and domain
        /// names pass through URLencode; the other values are appended as they are.
        /// </summary>
        public static string GetUrl(string UrlPath, string actionToCall=null, string actions=null)
        {
            string theRequest = string.Empty, computerName = string.Empty, domainName = string.Empty;
            LoggerUtil.DebugLog("@@@ Inside GetUrl @@@");
            try
            {
                #region get requesting url
                // An empty path returns String.Empty, not "/".
                if (String.IsNullOrEmpty(UrlPath))
                {
                    LoggerUtil.ErrorLog("GetUrl : Given Url path is empty.");
                    return String.Empty;
                }
                theRequest = "/";
                theRequest += UrlPath;
                theRequest += "?";
                if(!String.IsNullOrEmpty(actionToCall))
                {
                    theRequest += "&actionToCall=";
                    theRequest += actionToCall;
                }
                if (!String.IsNullOrEmpty(actions))
                {
                    theRequest += "&actions=";
                    theRequest += actions;
                }
                if (!String.IsNullOrEmpty(GlobalVariables.agentResourceID))
                {
                    theRequest += "&resourceid=";
                    theRequest += GlobalVariables.agentResourceID;
                }
                if (!String.IsNullOrEmpty(GlobalVariables.computerName))
                {
                    theRequest += "&computer=";
                    computerName = HttpWrapper.URLencode(GlobalVariables.computerName);
                    theRequest += computerName;
                }
                if (!String.IsNullOrEmpty(GlobalVariables.domainName))
                {
                    theRequest += "&domain=";
                    domainName = HttpWrapper.URLencode(GlobalVariables.domainName);
                    theRequest += domainName;
                }
                if (!String.IsNullOrEmpty(GlobalVariables.customerId))
                {
                    theRequest += "&customerId=";
                    theRequest += GlobalVariables.customerId;
                }
                if (!String.IsNullOrEmpty(GlobalVariables.remoteOfficeId))
                {
                    theRequest += "&remoffId=";
                    theRequest += GlobalVariables.remoteOfficeId;
                }
                LoggerUtil.DebugLog("GetUrl : URL Path : " + theRequest);
                #endregion
            }
            catch (Exception ex)
            {
                // After an exception the string built so far is returned, so a caller can get a
                // partial query.
                LoggerUtil.ErrorLog("GetUrl : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of GetUrl @@@");
            return theRequest;
        }

        /// <summary>
        /// Fetches UrlToObtain into DataToObtain from the first server host that answers 200 or
        /// 100. It returns false when every host fails, when the host list is empty (no request is
        /// made) or when an exception occurs.
        /// </summary>
        public static bool InternetGetData(string UrlToObtain, ref string DataToObtain)
        {
            bool isInternetDataObtained = false;
            LoggerUtil.DebugLog("@@@ Inside InternetGetData @@@");
            try
            {                
                HttpUtil hUtil = new HttpUtil();
                HttpStatus hStatus = new HttpStatus();
                ServerParams sParams = new ServerParams();
                AuthParams authParams = new AuthParams();
                ProxyParams pParams = new ProxyParams();
                #region validate agent variables and object initialization
                // Fills the globals lazily, so a caller need not load the settings before the
                // first request.
                if (!GlobalVariables.IsAgentVariablesInitialized)
                {
                    GlobalVariables.InitializeAgentVariables();
                }
                sParams.ServerProtocol = GlobalVariables.serverProtocol;
                // Only the protocol "http", in any case, uses the plain port. Every other value,
                // including an empty one, selects the secure port.
                if (String.Compare(GlobalVariables.serverProtocol, "http", true) == 0)
                {
                    sParams.ServerPort = GlobalVariables.serverPort;
                }
                else
                {
                    sParams.ServerPort = GlobalVariables.serverSecurePort;
                }
                // Added to the caller's URL, which is expected to already hold a query string such
                // as GetUrl's output, since the parameter begins with '&'.
                if (!String.IsNullOrEmpty(GlobalVariables.agentResourceID))
                {
                    UrlToObtain += "&agentResourceIdentifier=";
                    UrlToObtain += GlobalVariables.agentResourceID;
                }
                // Computed once and reused for every host, so the token is decrypted once per
                // call.
                authParams = GetAuthParams();
                pParams = GetProxyParams();                
                #endregion                
                

                // Hosts are tried in the order PopulateFromJSON built them. A failed host only
                // moves the loop on to the next one.
                foreach (string ip in GlobalVariables.serverIps)
                {
                    sParams.ServerName = ip;
                    // The proxy flag is read after GetProxyParams, which may have cleared it.
                    hStatus = hUtil.DownloadString(sParams, GlobalVariables.isProxyEnabled, pParams, UrlToObtain, ref DataToObtain, "DesktopCentralAgent", authParams);
                    LoggerUtil.InfoLog("InternetGetData : Http Status Code : " + hStatus.httpStatusCode);
                    LoggerUtil.InfoLog("InternetGetData : Http Status Desc : " + hStatus.httpStatusDescription);
                    LoggerUtil.InfoLog("InternetGetData : Http Response : " + hStatus.responseFromServer);
                    // Only 200 and 100 count as success. Any other status, such as 401 or 500,
                    // falls through to the next host.
                    if (hStatus.httpStatusCode == HttpStatusCode.OK || hStatus.httpStatusCode == HttpStatusCode.Continue)
                    {
                        LoggerUtil.InfoLog("InternetGetData : Successfully obtained the data from the server : " + ip);
                        LoggerUtil.InfoLog("InternetGetData : Data Obtained : " + DataToObtain);
                        isInternetDataObtained = true;
                        break;
                    }
                }                
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetGetData : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                isInternetDataObtained = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetGetData @@@");
            return isInternetDataObtained;
        }

        /// <summary>
        /// Chooses the transport by the flags: AddonUtil needs both the sub-product check and its
        /// DllInitialized being 0, and DllUtil needs only its own flag being 0. When neither
        /// applies, it uses the HttpUtil-based InternetGetData in this class.
        /// </summary>
        public static bool InternetGetDataEx(string UrlToObtain, ref string DataToObtain)
        {
            bool isInternetDataObtained = false;
            LoggerUtil.DebugLog("@@@ Inside InternetGetDataEx @@@");
            try {
                if (AddonUtil.IsSMPSubProduct() && AddonUtil.DllInitialized==0)
                {
                    isInternetDataObtained = AddonUtil.InternetGetData(UrlToObtain, ref DataToObtain);
                }
                else if (DllUtil.DllInitialized == 0)
                {
                    isInternetDataObtained = DllUtil.InternetGetData(UrlToObtain, ref DataToObtain);
                }
                else
                {
                    isInternetDataObtained = InternetGetData(UrlToObtain, ref DataToObtain);
                }
            }
            catch(Exception ex)
            {
                LoggerUtil.ErrorLog("InternetGetDataEx : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                isInternetDataObtained = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetGetDataEx @@@");
            return isInternetDataObtained;
        }

        /// <summary>
        /// Posts DataToPost to each server host in turn with HttpUtil.UploadString until one
        /// answers 200 or 100. It shares the setup and success rule of InternetGetData and returns
        /// only whether some host accepted the data.
        /// </summary>
        public static bool InternetSendData(string UrlToPost, string DataToPost)
        {
            bool isDataSentToServer = false;
            LoggerUtil.DebugLog("@@@ Inside InternetGetData @@@");
            try
            {
                HttpUtil hUtil = new HttpUtil();
                HttpStatus hStatus = new HttpStatus();
                ServerParams sParams = new ServerParams();
                AuthParams authParams = new AuthParams();
                ProxyParams pParams = new ProxyParams();
                #region validate agent variables and object initialization
                if (!GlobalVariables.IsAgentVariablesInitialized)
                {
                    GlobalVariables.InitializeAgentVariables();
                }
                sParams.ServerProtocol = GlobalVariables.serverProtocol;
                if (String.Compare(GlobalVariables.serverProtocol, "http", true) == 0)
                {
                    sParams.ServerPort = GlobalVariables.serverPort;
                }
                else
                {
                    sParams.ServerPort = GlobalVariables.serverSecurePort;
                }
                if (!String.IsNullOrEmpty(GlobalVariables.agentResourceID))
                {
                    UrlToPost += "&agentResourceIdentifier=";
                    UrlToPost += GlobalVariables.agentResourceID;
                }
                authParams = GetAuthParams();
                pParams = GetProxyParams();
                #endregion


                // With an empty host list the loop does not run and the method returns false
                // without sending anything.
                foreach (string ip in GlobalVariables.serverIps)
                {
                    sParams.ServerName = ip;
                    // Begin the HTTP POST with Authorization
                    hStatus = hUtil.UploadString(sParams, GlobalVariables.isProxyEnabled, pParams, UrlToPost, DataToPost, "DesktopCentralAgent", authParams);
                    LoggerUtil.InfoLog("InternetSendData : Http Status Code : " + hStatus.httpStatusCode);
                    LoggerUtil.InfoLog("InternetSendData : Http Status Desc : " + hStatus.httpStatusDescription);
                    LoggerUtil.InfoLog("InternetSendData : Http Response : " + hStatus.responseFromServer);
                    if (hStatus.httpStatusCode == HttpStatusCode.OK || hStatus.httpStatusCode == HttpStatusCode.Continue)
                    {
                        LoggerUtil.InfoLog("InternetSendData : Successfully posted the data to the server : " + ip);
                        isDataSentToServer = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetSendData : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of InternetGetData @@@");
            return isDataSentToServer;
        }

        /// <summary>
        /// Uses the same three-way choice as InternetGetDataEx, for posting data.
        /// </summary>
        public static bool InternetSendDataEx(string UrlToPost, string DataToPost)
        {
            bool isDataSentToServer = false;
            LoggerUtil.DebugLog("@@@ Inside InternetGetDataEx @@@");
            try
            {
                if (AddonUtil.IsSMPSubProduct() && AddonUtil.DllInitialized==0)
                {
                    isDataSentToServer = AddonUtil.InternetSendData(UrlToPost, DataToPost);
                }
                else if(DllUtil.DllInitialized==0)
                {
                    isDataSentToServer = DllUtil.InternetSendData(UrlToPost, DataToPost);
                }
                else
                {
                    isDataSentToServer = InternetSendData(UrlToPost, DataToPost);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetGetDataEx : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                isDataSentToServer = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetGetDataEx @@@");
            return isDataSentToServer;
        }

        /// <summary>
        /// Only the AddonUtil branch calls a separate as-user send. The DllUtil branch and the
        /// fallback call the same plain send that InternetSendDataEx uses.
        /// </summary>
        public static bool InternetSendDataAsUserEx(string UrlToPost, string DataToPost)
        {
            bool isDataSentToServer = false;
            LoggerUtil.DebugLog("@@@ Inside InternetSendDataAsUserEx @@@");
            try
            {
                if (AddonUtil.IsSMPSubProduct() && AddonUtil.DllInitialized == 0)
                {
                    isDataSentToServer = AddonUtil.InternetSendDataAsUser(UrlToPost, DataToPost);
                }
                else if (DllUtil.DllInitialized == 0)
                {
                    isDataSentToServer = DllUtil.InternetSendData(UrlToPost, DataToPost);
                }
                else
                {
                    isDataSentToServer = InternetSendData(UrlToPost, DataToPost);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetSendDataAsUserEx : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                isDataSentToServer = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetSendDataAsUserEx @@@");
            return isDataSentToServer;
        }

        /// <summary>
        /// Behaves like the two-argument InternetSendData but also hands back the HTTP status.
        /// httpStatus is replaced by a fresh object at the start and then by each attempt's result.
        /// The caller sees the successful status, the last failed host's status, or an empty status
        /// when no host was tried.
        /// </summary>
        public static bool InternetSendData(string UrlToPost, string DataToPost, ref HttpStatus httpStatus)
        {
            bool isDataSentToServer = false;
            LoggerUtil.DebugLog("@@@ Inside InternetGetData @@@");
            try
            {
                HttpUtil hUtil = new HttpUtil();
                // Replacing the caller's object up front means a status passed in is never read,
                // only overwritten.
                httpStatus = new HttpStatus();
                ServerParams sParams = new ServerParams();
                AuthParams authParams = new AuthParams();
                ProxyParams pParams = new ProxyParams();
                #region validate agent variables and object initialization
                if (!GlobalVariables.IsAgentVariablesInitialized)
                {
                    GlobalVariables.InitializeAgentVariables();
                }
                sParams.ServerProtocol = GlobalVariables.serverProtocol;
                if (String.Compare(GlobalVariables.serverProtocol, "http", true) == 0)
                {
                    sParams.ServerPort = GlobalVariables.serverPort;
                }
                else
                {
                    sParams.ServerPort = GlobalVariables.serverSecurePort;
                }
                if (!String.IsNullOrEmpty(GlobalVariables.agentResourceID))
                {
                    UrlToPost += "&agentResourceIdentifier=";
                    UrlToPost += GlobalVariables.agentResourceID;
                }
                authParams = GetAuthParams();
                pParams = GetProxyParams();
                #endregion


                foreach (string ip in GlobalVariables.serverIps)
                {
                    sParams.ServerName = ip;
                    // Begin the HTTP POST with Authorization
                    httpStatus = hUtil.UploadString(sParams, GlobalVariables.isProxyEnabled, pParams, UrlToPost, DataToPost, "DesktopCentralAgent", authParams);
                    LoggerUtil.InfoLog("InternetSendData : Http Status Code : " + httpStatus.httpStatusCode);
                    LoggerUtil.InfoLog("InternetSendData : Http Status Desc : " + httpStatus.httpStatusDescription);
                    if (httpStatus.httpStatusCode == HttpStatusCode.OK || httpStatus.httpStatusCode == HttpStatusCode.Continue)
                    {
                        LoggerUtil.InfoLog("InternetSendData : Successfully posted the data to the server : " + ip);
                        isDataSentToServer = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetSendData : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of InternetGetData @@@");
            return isDataSentToServer;
        }

        /// <summary>
        /// Uses the same three-way choice as InternetSendDataEx and passes the status reference
        /// through to the chosen transport.
        /// </summary>
        public static bool InternetSendDataEx(string UrlToPost, string DataToPost, ref HttpStatus httpStatus)
        {
            bool isDataSentToServer = false;
            LoggerUtil.DebugLog("@@@ Inside InternetGetDataEx @@@");
            try
            {
                if (AddonUtil.IsSMPSubProduct() && AddonUtil.DllInitialized == 0)
                {
                    isDataSentToServer = AddonUtil.InternetSendData(UrlToPost, DataToPost, ref httpStatus);
                }
                else if (DllUtil.DllInitialized == 0)
                {
                    isDataSentToServer = DllUtil.InternetSendData(UrlToPost, DataToPost, ref httpStatus);
                }
                else
                {
                    isDataSentToServer = InternetSendData(UrlToPost, DataToPost, ref httpStatus);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetGetDataEx : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                isDataSentToServer = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetGetDataEx @@@");
            return isDataSentToServer;
        }

        /// <summary>
        /// Uploads only through DllUtil. When its DllInitialized flag is not 0, the method returns
        /// false without trying, and httpStatus stays as the caller passed it. isDeleteFile is
        /// passed through unchanged.
        /// </summary>
        public static bool InternetUploadFileEx(string UrlToPost,string fileToPost,ref HttpStatus httpStatus, bool isDeleteFile)
        {
            bool isFileUploadedToServer = false;
            LoggerUtil.DebugLog("@@@ Inside InternetUploadFileEx @@@");
            try
            {
                if (DllUtil.DllInitialized == 0)
                {
                    isFileUploadedToServer = DllUtil.InternetUploadFile(UrlToPost, fileToPost, ref httpStatus, isDeleteFile);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetUploadFileEx : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                isFileUploadedToServer = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetUploadFileEx @@@");
            return isFileUploadedToServer;
        }
        /// <summary>
        /// URL encoding of the UTF-8 bytes of a string: alphanumerics and - _ . ~ are kept,
        /// a space becomes '+', every other byte is percent-encoded.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string URLencode(String str)
        {
            string forreturn = String.Empty;
            LoggerUtil.DebugLog("@@@ Inside URLencode @@@");
            try
            {
                // Works on bytes, so a character outside ASCII becomes several escapes. For
                // example, "a b/é" gives "a+b%2F%C3%A9". A null string makes GetBytes throw, and
                // the catch returns an empty string.
                byte[] bytes = Encoding.UTF8.GetBytes(str);
                foreach (byte chv in bytes)
                {
                    // Escaped bytes are split into nibbles: 0x2F gives 47 / 16 = 2 and 47 % 16 =
                    // 15, which ToHex turns into "%2F".
                    if (chv == 0x20)
                        forreturn += '+';
                    // alphanumeric or - _ . ~
                    else if ((chv >= '0' && chv <= '9')
                         || (chv >= 'A' && chv <= 'Z')
                         || (chv >= 'a' && chv <= 'z')
                         || (chv == '-' || chv == '_' || chv == '.' || chv == '~')
                    )
                        forreturn += (char)chv;
                    else
                        forreturn += '%' + HttpWrapper.ToHex(chv / 16) + HttpWrapper.ToHex(chv % 16);
                }
            }
            catch (Exception ex)
            {
                // After an exception the output encoded so far is returned.
                LoggerUtil.ErrorLog("URLencode : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of URLencode @@@");
            return forreturn;
        }

        /// <summary>
        /// Turns one nibble (0–15) into an uppercase hex digit. Values below 10 get 0x30 added, so
        /// 7 becomes '7'. Values of 10 and above get 0x37 added, so 10 becomes 0x41 'A' and 15
        /// becomes 'F'. Inputs above 15 yield letters past 'F', but URLencode only ever passes
        /// 0–15.
        /// </summary>
        public static string ToHex(int value)
        {
            if (value >= 10)
            {
                char hexChar = (char)((int)value + 0x37);
                return hexChar.ToString();
            }
            else
            {
                char hexChar = (char)((int)value + 0x30);
                return hexChar.ToString();
            }
        }
    }
}
