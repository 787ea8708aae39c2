/*
 * Static helpers for the troubleshooting tool. ReadWSConnectionFromJson loads a JSON summary from
 * the common documents folder into the shared swcomplist, and getRetValandError later reads that
 * field, so the read must run first. getRetValandError turns each stored status string into a
 * pass, fail or unknown code, using GetErrorString to cut out the message. Other helpers delete an
 * agent registry value or the summary file, check a DLL's signer, read a timeout from the
 * registry, wait on a named pipe for a helper's reply, and check whether the agent service is
 * running.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows;

namespace agent_troubleshooting_tool
{
    static partial class global_data
    {
        /// <summary>
        /// Fills the shared swcomplist and returns the web-socket error code and message from its
        /// WSConnection entry. If the file is missing, both outputs stay empty and swcomplist keeps
        /// its earlier value. last_scan_time is reset to "NA" on every call.
        /// </summary>
        public static void ReadWSConnectionFromJson(out string ErrCode, out string ErrMsg)
        {
            string path = null;
            string json_data = null;
            last_scan_time = "NA";

            ErrCode = "";
            ErrMsg = "";

            try
            {
                // If GetFolderPath throws, path stays null, and File.Exists(null) returns false,
                // so nothing is read.
                path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments);
                path += "\\UEMS_Agent\\Agent_Troubleshoot_Summary.json";
            }
            catch (Exception)
            {
            }
            if (File.Exists(path))
            {
                StreamReader sr;
                using (sr = new StreamReader(path, System.Text.Encoding.UTF8))
                {
                    json_data = sr.ReadToEnd();
                }
                sr.Close();

                System.Web.Script.Serialization.JavaScriptSerializer serialize = new System.Web.Script.Serialization.JavaScriptSerializer();
                // JavaScriptSerializer returns JSON objects as nested dictionaries keyed by
                // property name, which the two-level lookups below index into.
                swcomplist = serialize.Deserialize<Object>(json_data);

                if (swcomplist != null)
                {
                    try
                    {
                        // A missing key throws and is caught below, leaving ErrCode as "".
                        ErrCode = swcomplist["WSConnection"]["WSerrorCode"];
                        Console.WriteLine("ErrCode :" + ErrCode);
                        // The message is copied only when the code is not "0". A "0" code leaves
                        // ErrMsg empty.
                        if (!String.Equals(ErrCode,"0"))
                        {
                            ErrMsg = swcomplist["WSConnection"]["WSerrorMsg"];
                        }
                    
                    }
                    catch (Exception)
                    {
                        Console.WriteLine("ReadWSConnectionFromJson :Exception occured");
                    }
                }
            }
        }

        /// <summary>
        /// Deletes one value under the agent's HKLM key, or under a subkey of it. An empty or null
        /// subkey targets the agent key itself.
        /// </summary>
        public static void DeleteRegValue(String subkey, String value)
        {
            try
            {
                String strRegPath = String.Empty;
                String strProductName = String.Empty;

                strProductName = @"ZenvaTix\DesktopCentral\DCAgent";

                // On a 64-bit OS the path goes through Wow6432Node, so the 32-bit copy of the key
                // is used.
                if (Environment.Is64BitOperatingSystem)
                {
                    strRegPath = @"SOFTWARE\Wow6432Node\";
                }
                else
                {
                    strRegPath = @"SOFTWARE\";
                }
                strRegPath += strProductName;

                if (!String.IsNullOrEmpty(subkey))
                {
                    strRegPath += "\\";
                    strRegPath += subkey;
                }

                try
                {
                    // The inner catch swallows a failed delete without logging, so the success
                    // message is logged only when DeleteValue returns normally.
                    NativeRegistryInterop.DeleteValue(NativeRegistryInterop.HKEY_LOCAL_MACHINE, strRegPath, value, 512u);
                    Logger.USERMSG("Key successfully deleted");
                }
                catch{ }
            }
            catch (Exception ex)
            {
                Logger.USERMSG("DeleteRegValue -> Exception Occured :" + ex.Message);
            }
        }

        /// <summary>
        /// Removes the same summary file that ReadWSConnectionFromJson reads. A missing file does
        /// nothing, and any error is ignored.
        /// </summary>
        public static void DeleteJson()
        {
            string path = null;

            try
            {
                path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments);
                path += "\\UEMS_Agent\\Agent_Troubleshoot_Summary.json";

                if (File.Exists(path))
                {
                    File.Delete(path);
                    Logger.USERMSG("File successfully deleted");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the message part of a status string. Normally that is the text after the last "
        /// , " separator, provided the status word appears before that separator. Otherwise it is
        /// the text after the last occurrence of the status word. For example, "Failed , Unable to
        /// connect" gives "Unable to connect". actual_json_data is reassigned only at the end, so
        /// any exception in the index arithmetic returns the input unchanged.
        /// </summary>
        public static string GetErrorString(string json_data,string status)
        {
            string actual_json_data = json_data;

            try
            {
                string seperater = null;

                int json_data_seperate_location = 0;
                int contain_status_location = 0;

                int offset_len = 0;

                offset_len = status.Length;
                seperater = " , ";
                json_data_seperate_location = json_data.LastIndexOf(seperater, json_data.Length - 1);
                // LastIndexOf with a start index searches backward from that index, so this finds
                // a status word lying before the last separator.
                contain_status_location = json_data.LastIndexOf(status, json_data_seperate_location);

                if (contain_status_location != -1)
                {
                    offset_len = seperater.Length;
                }
                else
                { 
                    // Without a status word before the separator, the cut is made just after the
                    // status word's last occurrence. For "x , y Failed z", LastIndexOf gives 6,
                    // and adding the length 6 leaves " z".
                    json_data_seperate_location = json_data.LastIndexOf(status);
                }

                json_data = json_data.Substring(json_data_seperate_location + offset_len);


                // When the message contains "http", the cut moves one separator earlier and the
                // trailing " , http..." part is dropped. For "Failed , timeout , http-x" the first
                // pass gives "http-x". This pass finds the separator at 6, takes "timeout ,
                // http-x", and trims it to "timeout".
                if (json_data.Contains("http"))
                {
                    offset_len = status.Length;
                    seperater = " , ";

                    // The search starts at the separator found before, and a match must fit before
                    // that index, so this finds the separator before it.
                    json_data_seperate_location = actual_json_data.LastIndexOf(seperater, json_data_seperate_location);
                    contain_status_location = actual_json_data.LastIndexOf(status, json_data_seperate_location);

                    if (contain_status_location != -1)
                    {
                        offset_len = seperater.Length;
                    }
                    else
                    {
                        json_data_seperate_location = actual_json_data.LastIndexOf(status);
                    }

                    json_data = actual_json_data.Substring(json_data_seperate_location + offset_len);
                    json_data_seperate_location = json_data.LastIndexOf(" , http", json_data.Length - 1);
                    // The expression reduces to Substring(0, location). If " , http" is absent,
                    // location is -1, the call throws, and the full input is returned.
                    json_data = json_data.Substring(0, json_data.Length - (json_data.Length - json_data_seperate_location));
                }

                actual_json_data = json_data;
            }
            catch (Exception)
            {

            }
            return actual_json_data;
        }



        /// <summary>
        /// Looks up swcomplist[arg1][arg2] and returns 1 for a success word, 0 for a failure word,
        /// or -1. error_string gets the extracted message. It stays "Data not found" when the
        /// lookup throws or no keyword matches.
        /// </summary>
        public static int getRetValandError(string arg1,string arg2, out string error_string)
        {
            int return_value = -1;
            error_string = "Data not found";

            try
            {
                string json_data = swcomplist[arg1][arg2];
                // "Successful" is tested before "Success" because it contains it. Passing
                // "Success" for such a string would make the fallback cut start at "ful". Success
                // words are tested before failure words, so a string containing both counts as
                // success.
                if (json_data.Contains("Successful"))
                {
                    return_value = 1;
                    error_string = GetErrorString(json_data, "Successful");
                }
                else if (json_data.Contains("Success"))
                {
                    return_value = 1;
                    error_string =  GetErrorString(json_data, "Success");
                }
                else if (json_data.Contains("Failed"))
                {
                    return_value = 0;
                    error_string = GetErrorString(json_data, "Failed");

                }
                else if (json_data.Contains("Failure"))
                {
                    return_value = 0;
                    error_string = GetErrorString(json_data, "Failure");
                }
                
            }
            catch (Exception)
            {
                // This also covers swcomplist not yet being loaded, and a missing key.
                Logger.USERMSG("[{0}][{1}] not found", arg1,arg2);
            }
            return return_value;
        }

        public static bool GetIsSystemSession()
        {
            bool isSystemSession = false;
            // The account name is compared case-sensitively with the culture-aware CompareTo.
            string current_username = WindowsIdentity.GetCurrent().Name;

            if (current_username.CompareTo("NT AUTHORITY" + "\\" + "SYSTEM") == 0)
            {
                isSystemSession = true;
            }
            return isSystemSession;
        }

        /// <summary>
        /// Checks the file's signing certificate, once its signature is valid for the file's
        /// content. Only the first CN part of the subject is examined, because of the break, and
        /// both the CN and the serial must match one of the listed values.
        /// </summary>
        public static bool IsSignatureMatchesForDll(string Dllname)
        {
            try
            {
                // installation_path is joined without a separator, so it must already end with
                // one.
                string fileName = installation_path + "bin\\" + Dllname;
                bool IsApplicationSigned = false;
                string serialNumber = string.Empty;
                string subjectname = string.Empty;
                string organization = "EVDEZA Corporation Private Limited";
                string organizationAD = "EVDEZA CORPORATION";

                // Lowercased so it can be compared with the serial, which is lowercased below.
                string serialNo840 = "00D19DB1A542FFD3D99B83208FE9E80FE3".ToLower();
                string serialNo841 = "327a0edc4e6f47dabd749f6e";
                string serialNo842 = "448559e8d59fe056299e6e8f";
                string serialNo843 = "5132af90cc551e685b1b6bab";
                string newserialNo843 = "038e7152bc9a78a07a39af47";
                string ext = "280d39a8b623da40dca585f1";
                string newsignature11 = "0c6b25f21af2679b67cf8874";
                string newsignature12 = "24bb119ce7e71d5989e0c6f6";


                // The certificate block says nothing of the file's integrity: a file altered
                // after signing keeps it.
                if (!AgentUtil.WinTrustUtil.IsFileSignatureValid(fileName))
                {
                    Logger.USERMSG("Signature not valid for exe : " + fileName);
                    return IsApplicationSigned;
                }

                X509Certificate certInformation = null;
                certInformation = X509Certificate.CreateFromSignedFile(fileName);

                if (certInformation.Equals(null))
                {
                    return IsApplicationSigned;
                }
                serialNumber = certInformation.GetSerialNumberString().ToLower();
                subjectname = certInformation.Subject.ToString();

                if (!string.IsNullOrEmpty(subjectname))
                {
                    // Each subject part is split at '=' into a name and a value. Both the CN value
                    // and the serial must match exactly, and the CN comparison is case-sensitive.
                    foreach (String subject in subjectname.Split(','))
                    {
                        String[] data = subject.Split('=');
                        if (data.Length >= 2 && data[0].ToUpper().Equals("CN"))
                        {
                            if (data[1].Equals(organization) || data[1].Equals(organizationAD))
                            {
                                if (serialNumber.Equals(serialNo840) || serialNumber.Equals(serialNo841) || serialNumber.Equals(serialNo842) || serialNumber.Equals(serialNo843) || serialNumber.Equals(newserialNo843) || serialNumber.Equals(ext) || serialNumber.Equals(newsignature11) || serialNumber.Equals(newsignature12))
                                {
                                    Logger.USERMSG("Serial number matches for exe : " + fileName);
                                    IsApplicationSigned = true;
                                }
                                else
                                {
                                    Logger.USERMSG("Serial number not matches for exe : " + fileName);
                                }
                            }
                            else
                            {
                                Logger.USERMSG("Subject name not matches for exe : " + fileName);
                            }
                            break;
                        }
                    }
                }
                return IsApplicationSigned;
            }
            catch (Exception ex)
            {
                Logger.USERMSG("Exception occurred while processing signature verification " + ex.Message);
                // Any exception, including one from reading the certificate, counts as not signed.
                return false;
            }

        }

        /// <summary>
        /// Returns the NS re-registration timeout in seconds from the agent's NSStatusDetails key.
        /// It falls back to 600 when the value is missing or int.Parse throws, because
        /// ReconcileTimeOut is assigned only after a successful parse.
        /// </summary>
        public static int GetNSTimeOut() // Following Time In Seconds
        {
            int ReconcileTimeOut = 600; // Default 10Mins in Sec
            try
            {
                string path;
                if (Environment.Is64BitOperatingSystem)
                {
                    path = @"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent\NSStatusDetails";
                }
                else
                {
                    path = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent\NSStatusDetails";
                }

                string timeout_reg_str_value = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, path, "NSLANReRegTimeOut", 512u);
                if (timeout_reg_str_value != null)
                {
                    ReconcileTimeOut = int.Parse(timeout_reg_str_value);
                }
            }
            catch { }
            return ReconcileTimeOut;
        }

        /// <summary>
        /// Creates a single-instance named pipe server and waits for one client to connect and send
        /// a reply. It returns the reply as UTF-8 text, or null on timeout, empty input or any
        /// error.
        /// </summary>
        public static string getResponseFromATTUtil(string param)
        {
            Logger.USERMSG("Waiting for getResponseFromATTUtil");

            // Named pipe name (must match exactly on both sides)
            string pipeName = "coreagent\\attutil_response";

            // The default wait is 180000 ms, three minutes.
            int attutil_timeout = 180000;

            // For "-nsidle" the wait is the registry timeout plus 60 seconds. With the 600-second
            // default that is (600 + 60) * 1000 = 660000 ms.
            if (String.Compare(param, "-nsidle", StringComparison.OrdinalIgnoreCase) == 0)
            {
                int remaining_time_in_sec = global_data.GetNSTimeOut();
                attutil_timeout = (remaining_time_in_sec + 60) * 1000;
            }

            try
            {
                // The name is created under the local pipe namespace. If another server instance
                // already holds it, the constructor throws and the outer catch returns null.
                using (NamedPipeServerStream pipeServer = new NamedPipeServerStream(
                    pipeName,
                    PipeDirection.InOut,
                    1,                      // maxNumberOfServerInstances
                    PipeTransmissionMode.Byte,
                    PipeOptions.Asynchronous,
                    16384,
                    16384))
                {
                    IAsyncResult ar = pipeServer.BeginWaitForConnection(null, null);
                    // When the wait times out, leaving the using block disposes the server, which
                    // ends the pending connection wait.
                    if (!ar.AsyncWaitHandle.WaitOne(attutil_timeout))
                    {
                        Logger.USERMSG("Connection timeout - no client connected within " + attutil_timeout + "ms");
                        return null;
                    }

                    // NOW complete the connection
                    pipeServer.EndWaitForConnection(ar);
                    Logger.USERMSG("Util Connected");
                    try
                    {
                        // Read from client — may return 0 if client closed immediately
                        byte[] buffer = new byte[4096];
                        // Only one Read is made, so at most 4096 bytes of the reply are returned.
                        int bytesRead = pipeServer.Read(buffer, 0, buffer.Length);

                        if (bytesRead > 0)
                        {
                            string received = Encoding.UTF8.GetString(buffer, 0, bytesRead);
                            Logger.USERMSG("Received from client: " + received);
                            return received;
                        }
                        else
                        {
                            Logger.USERMSG("Client sent no data.");
                        }
                    }
                    catch (IOException ex)
                    {
                        Logger.USERMSG("ERROR reading pipe: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.USERMSG(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Checks if agent service is running
        /// </summary>
        /// <returns></returns>
        public static bool isServiceRunning()
        {
            bool status = false;
            string service_name = null;
            string service_status = null;
            string path;
            if (Environment.Is64BitOperatingSystem)
            {
                // Registry key names are case-insensitive, so this WOW6432Node spelling reaches
                // the same key as the other helpers.
                path = @"SOFTWARE\WOW6432Node\ZenvaTix\DesktopCentral\DCAgent";
            }
            else
            {
                path = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent";
            }
            string reg_service_name = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, path, "AgentServiceName", 512u);
            service_name = string.IsNullOrWhiteSpace(reg_service_name) ? "WelreRel UEMS - Agent" : reg_service_name;
            service_oper p = new service_oper();
            service_status = p.get_status(service_name);
            if (service_status.Equals("Running", StringComparison.CurrentCultureIgnoreCase))
            {
                status = true;
            }

            return status;
        }
    }
}
