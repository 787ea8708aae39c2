/*
 * Connects the agent's managed code to a native helper library and to local system queries. The
 * HTTP get and send wrappers read the server name and port from GlobalVariables and call a native
 * export with a StringBuilder response buffer. A native return code of 0 becomes true, and the
 * code and response are logged either way. DC_Upload_File starts the upload executable with
 * quoted, escaped arguments and does not wait for it. IsDcExe finds the parent process through WMI
 * and asks the native library to judge its executable, and IsSMPSubProduct reads a registry flag;
 * each public wrapper logs exceptions and returns a failure value instead of throwing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Management;
using System.Linq;

namespace AgentUtil
{
    class AddonUtil
    {
        public static int DllInitialized = 1;


        /// <summary>
        /// Every import uses Cdecl, which must match how the native exports were built.
        /// StringBuilder parameters are marshalled as writable buffers sized by their capacity.
        /// </summary>
        [DllImport("..\\..\\..\\bin\\selfservicedll.dll", EntryPoint = "getCreds", CallingConvention = CallingConvention.Cdecl)]
        public static extern int getCreds(StringBuilder uName, StringBuilder pWord, StringBuilder dName, long credentialId);

        [DllImport("..\\..\\..\\bin\\selfservicedll.dll", EntryPoint = "initializeAgentParam", CallingConvention = CallingConvention.Cdecl)]
        public static extern int initializeAgentParam();

        /// <summary>
        /// No CharSet is given, so serverName, urlToObtain and the StringBuilder are marshalled as
        /// ANSI. isKeepAlive becomes a 4-byte Win32 BOOL by default.
        /// </summary>
        [DllImport("..\\..\\..\\bin\\selfservicedll.dll", EntryPoint = "InternetGetDataEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InternetGetDataEx(string serverName, int httpPort, string urlToObtain, StringBuilder responseData, bool isKeepAlive);

        /// <summary>
        /// Only the URL and the post body are forced to UTF-16 by LPWStr, and serverName stays
        /// ANSI. The explicit Bool on compressionRequired gives the same 4-byte BOOL as the default
        /// on isKeepAlive.
        /// </summary>
        [DllImport("..\\..\\..\\bin\\selfservicedll.dll", EntryPoint = "InternetSendDataEx_W", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InternetSendDataEx_W(string serverName, int httpPort, [MarshalAs(UnmanagedType.LPWStr)]string urlToObtain,
            [MarshalAs(UnmanagedType.LPWStr)]string dataToPost, StringBuilder responseData, bool isKeepAlive, [MarshalAs(UnmanagedType.Bool)]bool compressionRequired);

        /// <summary>
        /// Has the same signature and marshalling as InternetSendDataEx_W; only the entry point
        /// differs.
        /// </summary>
        [DllImport("..\\..\\..\\bin\\selfservicedll.dll", EntryPoint = "InternetSendDataAsUserEx_W", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InternetSendDataAsUserEx_W(string serverName, int httpPort, [MarshalAs(UnmanagedType.LPWStr)]string urlToObtain, 
            [MarshalAs(UnmanagedType.LPWStr)]string dataToPost, StringBuilder responseData, bool isKeepAlive, [MarshalAs(UnmanagedType.Bool)]bool compressionRequired);

        [DllImport("..\\..\\..\\bin\\selfservicedll.dll", EntryPoint = "IsDcExe", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsDcExe(string filePath);

        /// <summary>
        /// Escapes one value for use inside double quotes on a Windows command line. Backslashes
        /// are literal unless they come before a quote, so a run before a quote is doubled plus one
        /// to escape the quote. A trailing run is doubled so it cannot escape the closing quote the
        /// caller adds. Null or empty gives an empty string, which the caller wraps as an empty
        /// quoted argument.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            StringBuilder escaped = new StringBuilder();
            // Holds the backslashes not yet written, because how many to emit depends on the
            // character that follows them.
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    // Example: the input a\" emits a, then three backslashes, then the quote,
                    // which a Windows argument parser reads back as a\".
                    escaped.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    escaped.Append('\\', backslashes);
                }
                backslashes = 0;
                escaped.Append(c);
            }
            // Example: C:\dir\ ends with one pending backslash, which is emitted as two. With the
            // caller's closing quote added, the parser reads one literal backslash and the quote
            // still ends the argument.
            escaped.Append('\\', backslashes * 2);
            return escaped.ToString();
        }

        /// <summary>
        /// Starts the upload executable from the bin folder under the base path to post FileToPost
        /// to UrlToPost, and returns without waiting. The success log only means the process was
        /// launched. If the executable is missing, or starting it fails, an error is logged and
        /// nothing is thrown.
        /// </summary>
        public static void DC_Upload_File(string UrlToPost, string FileToPost, Boolean isDeleteFile = true)
        {
            LoggerUtil.DebugLog("@@@ Inside DC_Upload_File @@@");
            
            try
            {
                //Read uesdcUpload file path from regitry base path and path relative to it.
                string uesdcUploadFilePath = GlobalVariables.GetbaseFilePath() + @"\bin\" + AgentConstants.EXE_DC_UPLOAD;

                if (File.Exists(uesdcUploadFilePath))
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo()
                    {
                        CreateNoWindow = false,
                        FileName = uesdcUploadFilePath,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };

                    // Builds: UploadFileWO "url" "file" "1 or 0" "1024". The first two values are
                    // escaped, so quotes or trailing backslashes in them keep their quoting
                    // intact.
                    string args = "UploadFileWO \"" + EscapeArgument(UrlToPost) + "\" \"" + EscapeArgument(FileToPost) + "\" \"";
                    if (isDeleteFile)
                    {
                        args += "1";
                    }
                    else
                    {
                        args += "0";
                    }

                    args += "\" \"1024\"";

                    startInfo.Arguments = args.Trim();
                    // The returned Process is not kept, so the upload's result and exit code are
                    // never seen here.
                    Process.Start(startInfo);
                    LoggerUtil.InfoLog("DC_Upload_File : Successfully posted the file : {0}", FileToPost);
                }
                else
                {
                    LoggerUtil.ErrorLog("DC_Upload_File : Exception caught : dcupload.exe not found.");
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("DC_Upload_File : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of DC_Upload_File @@@");
        }

        /// <summary>
        /// Fetches UrlToObtain over the plain serverPort and copies the response into DataToObtain
        /// whatever the return code. Returns true only for native code 0. A non-numeric serverPort
        /// makes int.Parse throw before the call; that is caught, the method returns false and
        /// DataToObtain is left unchanged.
        /// </summary>
        public static bool InternetGetData(string UrlToObtain, ref string DataToObtain)
        {
            bool retVal = false;
            LoggerUtil.DebugLog("@@@ Inside InternetGetData @@@");
            try
            {
                StringBuilder sB = new StringBuilder(250);
                int returnCode = InternetGetDataEx(GlobalVariables.serverName, int.Parse(GlobalVariables.serverPort), UrlToObtain, sB, true);
                DataToObtain = sB.ToString();

                LoggerUtil.InfoLog("InternetSendData : URL to Obtain : " + UrlToObtain);
                LoggerUtil.InfoLog("InternetGetData : Http Return Code : " + returnCode.ToString());
                LoggerUtil.InfoLog("InternetGetData : Http Response : " + DataToObtain);

                if (returnCode == 0)
                {
                    LoggerUtil.InfoLog("InternetGetData : Successfully posted the data to the server.");
                    retVal = true;
                }
                else
                {
                    LoggerUtil.InfoLog("InternetGetData : Error posting the data to the server.");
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
        /// Always uses serverPort, even when the protocol is https; the overload that takes
        /// HttpStatus picks the secure port instead. The response is only logged, not returned.
        /// </summary>
        public static bool InternetSendData(string UrlToPost, string DataToPost)
        {
            bool retVal = false;
            LoggerUtil.DebugLog("@@@ Inside InternetSendData @@@");
            try
            {
                StringBuilder sB = new StringBuilder(500);
                int returnCode = InternetSendDataEx_W(GlobalVariables.serverName, int.Parse(GlobalVariables.serverPort), UrlToPost, DataToPost, sB, true, false);

                LoggerUtil.InfoLog("InternetSendData : Http Return Code : " + returnCode.ToString());
                LoggerUtil.InfoLog("InternetSendData : Http Response : " + sB.ToString());

                if (returnCode == 0)
                {
                    LoggerUtil.InfoLog("InternetSendData : Successfully posted the data to the server.");
                    retVal = true;
                }
                else
                {
                    LoggerUtil.InfoLog("InternetSendData : Error posting the data to the server.");
                }

            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetSendData : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                retVal = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetSendData @@@");
            return retVal;
        }

        /// <summary>
        /// Follows the same flow as the two-argument InternetSendData, but calls the AsUser export.
        /// </summary>
        public static bool InternetSendDataAsUser(string UrlToPost, string DataToPost)
        {
            bool retVal = false;
            LoggerUtil.DebugLog("@@@ Inside InternetSendDataAsUser @@@");
            try
            {
                StringBuilder sB = new StringBuilder(500);
                int returnCode = InternetSendDataAsUserEx_W(GlobalVariables.serverName, int.Parse(GlobalVariables.serverPort), UrlToPost, DataToPost, sB, true,false);

                LoggerUtil.InfoLog("InternetSendDataAsUser : Http Return Code : " + returnCode.ToString());
                LoggerUtil.InfoLog("InternetSendDataAsUser : Http Response : " + sB.ToString());

                if (returnCode == 0)
                {
                    LoggerUtil.InfoLog("InternetSendDataAsUser : Successfully posted the data to the server.");
                    retVal = true;
                }
                else
                {
                    LoggerUtil.InfoLog("InternetSendDataAsUser : Error posting the data to the server.");
                }

            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetSendDataAsUser : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                retVal = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetSendDataAsUser @@@");
            return retVal;
        }
        /// <summary>
        /// Uses serverSecurePort when serverProtocol equals https in any letter case, and
        /// serverPort otherwise. An unparsable port becomes 0 rather than throwing. Native code 0
        /// is reported as OK with the response text; any other code is reported as BadRequest with
        /// an empty response, so the real code appears only in the log. If an exception occurs,
        /// httpStatus keeps whatever the caller passed in.
        /// </summary>
        public static bool InternetSendData(string UrlToPost, string DataToPost, ref HttpStatus httpStatus)
        {
            bool retVal = false;
            LoggerUtil.DebugLog("@@@ Inside InternetSendData @@@");
            try
            {
                StringBuilder sB = new StringBuilder(500);
                string serverPrt;
                if (string.Compare(GlobalVariables.serverProtocol, "https", true) == 0)
                {
                    serverPrt = GlobalVariables.serverSecurePort;
                }
                else
                {
                    serverPrt = GlobalVariables.serverPort;
                }
                int portNumber;
                if (!int.TryParse(serverPrt, out portNumber))
                {
                    portNumber = 0;
                }
                int returnCode = InternetSendDataEx_W(GlobalVariables.serverName, portNumber, UrlToPost, DataToPost, sB, true, false);

                LoggerUtil.InfoLog("InternetSendData : Http Return Code : " + returnCode.ToString());

                if (returnCode == 0)
                {
                    LoggerUtil.InfoLog("InternetSendData : Successfully posted the data to the server.");
                    retVal = true;
                    httpStatus.httpStatusCode = System.Net.HttpStatusCode.OK;
                    httpStatus.responseFromServer = sB.ToString();
                }
                else
                {
                    LoggerUtil.InfoLog("InternetSendData : Error posting the data to the server.");
                    httpStatus.httpStatusCode = System.Net.HttpStatusCode.BadRequest;
                    httpStatus.responseFromServer = string.Empty;
                }

            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("InternetSendData : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                retVal = false;
            }
            LoggerUtil.DebugLog("@@@ End of InternetSendData @@@");
            return retVal;
        }

        /// <summary>
        /// Returns true when the native IsDcExe returns 0 for the executable of the current
        /// process's parent. Any failure is logged and gives false, for example no WMI row, a
        /// parent that has exited, or a parent module that cannot be read.
        /// </summary>
        public static bool IsDcExe()
        {
            bool bRunFromDc = false;
            LoggerUtil.DebugLog("@@@ Inside IsDcExe @@@");
            try
            {
                int currentPID = Process.GetCurrentProcess().Id;
                int pParentProcess = 0;
                string pBuffer = string.Empty;

                string wQuery = string.Format("SELECT * FROM Win32_Process WHERE ProcessId=" + currentPID.ToString());
                WmiUtil.CheckAndRepairWmi("Root\\CIMV2", "Win32_Process", "CIMWin32.mof", true);
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(wQuery);
                // First() throws if WMI returns no row, and a null ParentProcessId throws on
                // ToString. Both go to the general catch and give false.
                pBuffer = searcher.Get().OfType<ManagementObject>().First().GetPropertyValue("ParentProcessId").ToString();

                // A parent id that is 0 or not numeric is treated as having no parent.
                if ((!String.IsNullOrEmpty(pBuffer) && (int.TryParse(pBuffer, out pParentProcess) && pParentProcess != 0)))
                {
                    Process pParent = Process.GetProcessById(pParentProcess);

                    // The string argument makes this call resolve to the native import, not to
                    // this method. MainModule can throw Win32Exception, for example when access is
                    // denied, and the first catch logs it.
                    if (pParent != null && AddonUtil.IsDcExe(pParent.MainModule.FileName) == 0)
                    {
                        bRunFromDc = true;
                    }
                }
            }
            catch (Win32Exception ex)
            {
                LoggerUtil.ErrorLog("IsDcExe : Win32Exception Caught : {0}", ex.Message);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("IsDcExe : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of IsDcExe @@@");
            return bRunFromDc;
        }

        /// <summary>
        /// Reads IsSMPSubProduct under HKEY_LOCAL_MACHINE plus the agent registry path, and only
        /// the value 1 gives true. Any other number gives false, and so does a value
        /// Convert.ToInt32 cannot convert, after the exception is logged.
        /// </summary>
        public static bool IsSMPSubProduct()
        {
            bool bIsSMPSubProduct = false;
            LoggerUtil.DebugLog("@@@ Inside IsSMPSubProduct @@@");
            try
            {
                int IsSMPSubProduct = Convert.ToInt32(RegistryUtil.ReadRegistryValue(@"HKEY_LOCAL_MACHINE\" + GlobalVariables.agentRegistryPath, "IsSMPSubProduct", 0));
                if (IsSMPSubProduct == 1)
                {
                    bIsSMPSubProduct = true;
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("IsSMPSubProduct : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of IsSMPSubProduct @@@");
            return bIsSMPSubProduct;
        }
    }
}
