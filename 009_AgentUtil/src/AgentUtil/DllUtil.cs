/*
 * Wraps the native HTTP functions exported by dcpAgentUtil.dll in helpers that return bool and
 * always target the server given by GlobalVariables.serverName and GlobalVariables.serverPort.
 * Each helper parses the port, calls one extern with keep-alive switched on, writes the return
 * code and the reply to LoggerUtil, and counts a return of 0 as success. Any other value, or any
 * exception, gives false. If serverPort is null or not numeric, int.Parse throws before the DLL is
 * reached, so the helper returns false without sending anything. The overloads that take a ref
 * HttpStatus also turn the native result into an HttpStatusCode plus reply text.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Net;

namespace AgentUtil
{
    class DllUtil
    {
       /// <summary>
       /// Every DllImport in this class names this constant, so the DLL file the marshaller loads
       /// on the first extern call is set here alone.
       /// </summary>
       public const string dcpAgentUtil = "dcpAgentUtil.dll";
       public static int DllInitialized = 1;

        /// <summary>
        /// Returns the native result unchanged. None of the wrappers below call it, so callers
        /// decide whether it runs before them.
        /// </summary>
        [DllImport(dcpAgentUtil, CallingConvention = CallingConvention.Cdecl, EntryPoint = "InitializeAgentParametersEx")]
        public static extern int InitializeAgentParametersEx();

        /// <summary>
        /// No CharSet is given, so the string arguments are marshalled as ANSI, the StringBuilder
        /// goes in as a writable buffer sized by its capacity, and each bool as a 4-byte Win32
        /// BOOL. The wrappers read a return of 0 as success.
        /// </summary>
        [DllImport(dcpAgentUtil, CallingConvention = CallingConvention.Cdecl, EntryPoint = "InternetGetDataEx")]
        public static extern int InternetGetDataEx(string serverName, int httpPort, string urlToObtain, StringBuilder responseData, bool isKeepAlive);


        //serverName          : InternetGetDataEx -> Name of the server.
        //httpPort            : InternetGetDataEx -> HTTP Port of the server.
        //urlToObtain         : InternetGetDataEx -> URL to obtain from the server.
        //responseData        : InternetGetDataEx -> Response data from the server.
        //isKeepAlive          : Should the connection be keep alive or not.


        [DllImport(dcpAgentUtil, CallingConvention = CallingConvention.Cdecl, EntryPoint = "InternetSendDataEx")]
        public static extern int InternetSendDataEx(string serverName, int httpPort, string urlToObtain, string dataToPost, StringBuilder responseData, bool isKeepAlive, bool compressionRequired);

        //serverName          : InternetSendDataEx -> Name of the server.
        //httpPort            : InternetSendDataEx -> HTTP Port of the server.
        //urlToObtain         : InternetSendDataEx -> URL to post to the server.
        //dataToPost          : InternetSendDataEx -> Data to post to the server.
        //responseData        : InternetSendDataEx -> Response data from the server.
        //isKeepAlive          : Should the connection be keep alive or not.
        //compressionRequired : Is compression required or not.


        [DllImport(dcpAgentUtil, CallingConvention = CallingConvention.Cdecl, EntryPoint = "InternetUploadFileEx")]
        public static extern int InternetUploadFileEx(string serverName, int httpPort, string urlToObtain, string fileToPost, StringBuilder responseData, bool isKeepAlive, bool isDeleteFile);

        //serverName          : InternedUploadFileEx -> Name of the server.
        //httpPort            : InternedUploadFileEx -> HTTP Port of the server.
        //urlToObtain         : InternedUploadFileEx -> URL to post to the server.
        //fileToPost          : InternedUploadFileEx -> File to post to the server.
        //responseData        : InternedUploadFileEx -> Response data from the server.
        //isKeepAlive          : Should the connection be keep alive or not.

        [DllImport(dcpAgentUtil, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetCreds")]
        public static extern int GetCreds(StringBuilder uName, StringBuilder pWord, StringBuilder dName, Int64 credentialId);

        /// <summary>
        /// Fetches UrlToObtain from the configured server and passes the reply text back through
        /// DataToObtain. Returns true only when the native call returns 0.
        /// </summary>
        public static bool InternetGetData(string UrlToObtain, ref string DataToObtain)
        {
            bool isSuccess = false;
            LoggerUtil.DebugLog("@@@ Inside InternetGetData @@@");
            try
            {
                // The native side receives a buffer of this capacity (500 characters) to write the
                // reply into.
                StringBuilder responseFromServer = new StringBuilder(500);
                // The final true is isKeepAlive. A missing or non-numeric port makes int.Parse
                // throw here, and the catch then returns false.
                int httpStatusCode = InternetGetDataEx(GlobalVariables.serverName, int.Parse(GlobalVariables.serverPort), UrlToObtain, responseFromServer, true);
                // This copy runs before the status check, so the caller gets whatever text the
                // buffer holds even when the return code is non-zero. If an exception comes first,
                // DataToObtain keeps the value the caller passed in.
                DataToObtain = responseFromServer.ToString();

                LoggerUtil.InfoLog("InternetSendData : URL to Obtain : " + UrlToObtain);
                LoggerUtil.InfoLog("InternetGetData : Http Return Code : "   + httpStatusCode);
                LoggerUtil.InfoLog("InternetGetData : Http Response : "      + DataToObtain );

                // Only 0 counts as success. For example, a return of -1 or 404 takes the error
                // branch, and the method returns false.
                if (httpStatusCode == 0)
                {
                    LoggerUtil.InfoLog("InternetGetData : Successfully posted the data to the server.");
                    isSuccess = true;
                }
                else
                {
                    LoggerUtil.InfoLog("InternetGetData : Error posting the data to the server.");
                }
            }
            catch (Exception e)
            {
                // This also catches marshalling failures such as a missing DLL or entry point, so
                // callers only ever see false.
                LoggerUtil.ErrorLog("InternetGetData : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                isSuccess = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetGetData @@@");
            return isSuccess;
        }

        /// <summary>
        /// Posts DataToPost uncompressed with keep-alive on. The server reply goes only to
        /// LoggerUtil and is not returned, so use the HttpStatus overload when the body matters.
        /// </summary>
        public static bool InternetSendData(string UrlToPost, string DataToPost)
        {
            bool isSuccess = false;
            LoggerUtil.DebugLog("@@@ Inside InternetSendData @@@");
            try
            {
                StringBuilder responseFromServer = new StringBuilder(500);
                // The last two arguments are isKeepAlive=true and compressionRequired=false, in
                // the extern's parameter order.
                int httpStatusCode = InternetSendDataEx(GlobalVariables.serverName, int.Parse(GlobalVariables.serverPort), UrlToPost, DataToPost, responseFromServer, true, false);

                LoggerUtil.InfoLog("InternetSendData : Http Return Code : " + httpStatusCode );
                LoggerUtil.InfoLog("InternetSendData : Http Response : " + responseFromServer.ToString());

                if (httpStatusCode == 0)
                {
                    LoggerUtil.InfoLog("InternetSendData : Successfully posted the data to the server.");
                    isSuccess = true;
                }
                else
                {
                    LoggerUtil.InfoLog("InternetSendData : Error posting the data to the server.");
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("InternetSendData : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                isSuccess = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetSendData @@@");
            return isSuccess;
        }

        /// <summary>
        /// Sends the same request as the two-argument overload and also fills httpStatus. A return
        /// of 0 becomes OK with the reply text; any other return becomes BadRequest with an empty
        /// reply.
        /// </summary>
        public static bool InternetSendData(string UrlToPost, string DataToPost, ref HttpStatus httpStatus)
        {
            bool isSuccess = false;
            LoggerUtil.DebugLog("@@@ Inside InternetSendData @@@");
            try
            {
                StringBuilder responseFromServer = new StringBuilder(500);
                int httpStatusCode = InternetSendDataEx(GlobalVariables.serverName, int.Parse(GlobalVariables.serverPort), UrlToPost, DataToPost, responseFromServer, true, false);

                LoggerUtil.InfoLog("InternetSendData : Http Return Code : " + httpStatusCode);

                if (httpStatusCode == 0)
                {
                    LoggerUtil.InfoLog("InternetSendData : Successfully posted the data to the server.");
                    isSuccess = true;
                    // Every success is reported as OK (200). The native return carries no other
                    // status for this method to copy.
                    httpStatus.httpStatusCode = HttpStatusCode.OK;
                    httpStatus.responseFromServer = responseFromServer.ToString();
                }
                else
                {
                    LoggerUtil.InfoLog("InternetSendData : Error posting the data to the server.");
                    httpStatus.httpStatusCode = HttpStatusCode.BadRequest;
                    httpStatus.responseFromServer = string.Empty;
                }
            }
            catch (Exception e)
            {
                // On an exception httpStatus is left as the caller passed it in, so check the bool
                // result before reading it.
                LoggerUtil.ErrorLog("InternetSendData : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                isSuccess = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetSendData @@@");
            return isSuccess;
        }

        /// <summary>
        /// Uploads the file at fileToPost. isDeleteFile is passed straight to the native call,
        /// which alone acts on it. The result is mapped into httpStatus the same way as in the send
        /// overload above: 0 gives OK plus the reply, anything else gives BadRequest plus an empty
        /// reply.
        /// </summary>
        public static bool InternetUploadFile(string UrlToPost, string fileToPost, ref HttpStatus httpStatus, bool isDeleteFile)
        {
            bool isSuccess = false;
            LoggerUtil.DebugLog("@@@ Inside InternetSendData @@@");
            try
            {
                StringBuilder responseFromServer = new StringBuilder(500);
                // Keep-alive is always on, and unlike the send helpers this path has no
                // compression flag.
                int httpStatusCode = InternetUploadFileEx(GlobalVariables.serverName, int.Parse(GlobalVariables.serverPort), UrlToPost, fileToPost, responseFromServer, true, isDeleteFile);

                LoggerUtil.InfoLog("InternetUploadFile : URL to Post : " + UrlToPost);
                LoggerUtil.InfoLog("InternetUploadFile : File to Post : " + fileToPost);

                LoggerUtil.InfoLog("InternetUploadFile : Http Return Code : " + httpStatusCode);
                LoggerUtil.InfoLog("InternetUploadFile : Http Response : " + responseFromServer.ToString());

                if (httpStatusCode == 0)
                {
                    LoggerUtil.InfoLog("InternetUploadFile : Successfully posted the data to the server.");
                    isSuccess = true;
                    httpStatus.httpStatusCode = HttpStatusCode.OK;
                    httpStatus.responseFromServer = responseFromServer.ToString();
                }
                else
                {
                    LoggerUtil.InfoLog("InternetUploadFile : Error posting the data to the server.");
                    httpStatus.httpStatusCode = HttpStatusCode.BadRequest;
                    httpStatus.responseFromServer = string.Empty;
                }
            }
            catch (Exception e)
            {
                // As in the send overload, an exception leaves httpStatus untouched, and the
                // method returns false.
                LoggerUtil.ErrorLog("InternetUploadFile : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                isSuccess = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetUploadFile @@@");
            return isSuccess;
        }
    }
}
