/*
 * Holds the portal's process-wide state and runs its startup checks. The state covers paths,
 * registry hive handles, data tables, localized strings, filter counters, work queues and
 * signalling events. initialize must run first. It demands administrator rights and finds the
 * agent directory. From that directory it builds the DLL and catalog JSON paths. It flags the
 * catalog for reset when stored file hashes disagree, and ends the process if either DLL is
 * missing or badly signed. It then loads localized strings and gives the five tables their
 * columns. SetDllPath and SetCatalogPath only append to gv_agent_path, so SetAgentPath must run
 * before them, and SetCatalogPath also needs both SIDs.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using System.Windows;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Markup;
using System.Globalization;
using UIControls;

namespace selfserviceportal
{
    /// <summary>
    /// Every member is static, so each field exists once per process and is shared by all threads
    /// that touch it; the class itself takes no locks.
    /// </summary>
    static class global_data
    {
        /// <summary>
        /// Nothing in this class assigns it, so it stays null unless other code sets it.
        /// </summary>
        public static XmlLanguage applicationLang = null;
        /// <summary>
        /// Set by SetAgentPath, from the registry or from a fixed fallback. The path builders
        /// append "bin\\..." and "Software_Catalog\\..." with no separator, so the value has to end
        /// in a backslash.
        /// </summary>
        public static string gv_agent_path;
        public static string SelfServiceDllPath;
        public static string uiControlsDllPath;
        /// <summary>
        /// Native handles returned by processutils during initialize; they remain UIntPtr.Zero
        /// until that step runs.
        /// </summary>
        public static UIntPtr gv_UserHive = UIntPtr.Zero;
        public static UIntPtr gv_MachineHive = UIntPtr.Zero;
        public static int curapprovePackType;
        public static long curapprovePackId;
        /// <summary>
        /// Session of the running process, read in initialize and written to the log there.
        /// </summary>
        public static int gv_CursessionID;
        public static IntPtr gv_UserToken = IntPtr.Zero;
        /// <summary>
        /// These five JSON paths are null until SetCatalogPath composes them from gv_agent_path and
        /// the two SIDs.
        /// </summary>
        public static string UserHistfilePath;
        public static string SystemfilePath;
        public static string SystemHistfilePath;
        public static string UserfilePath;
        public static string UserApprovalfilePath;
        /// <summary>
        /// The tables are created empty with no columns at type load. initialize adds a
        /// string-typed column for each name in the matching *dbcolumns array, so rows can be added
        /// only after that.
        /// </summary>
        public static sspdatatable swListtable = new sspdatatable();
        public static sspdatatable swHistorytable = new sspdatatable();
        public static sspdatatable swApprovaltable = new sspdatatable();
        public static sspdatatable swHist_Approvetable = new sspdatatable();
        public static sspdatatable swCatalogtable = new sspdatatable();
        /// <summary>
        /// Becomes true in initialize when either catalog file fails hash validation; nothing here
        /// sets it back to false.
        /// </summary>
        public static bool resetCatalog = false;
        public static string activeCollnId;
        /// <summary>
        /// The user SID comes from processutils. The machine SID is fixed in initialize to
        /// S-1-5-18, the well-known LocalSystem SID, which names the machine-wide catalog files.
        /// </summary>
        public static string gv_CurUser_SID;
        public static string gv_machine_SID;
        /// <summary>
        /// These dialog strings, like the button names below, are null until initialize fills them
        /// from I18Handler.
        /// </summary>
        public static string reason;
        public static string requested_time;
        public static string responded_time;
        public static string sendrequest;
        public static string cancelrequest;
        public static string resendrequest;
        public static string close;
        public static string swName_heading;
        public static string swName_request_cancel;
        public static string approval_title;
        public static string requested_title;
        public static string request_cancel_message;
        public static swRequest_Hist requestHistory;
        public static swRequest_Hist[] swRequest_HistArray;
        /// <summary>
        /// Value-type counters whose members all start at zero; each member pairs with one label in
        /// swstatusFilter, swAppsFilter or swDaysFilter, in the same order.
        /// </summary>
        public static Status_filter Status_filter_count;
        public static Apps_filter Apps_filter_count;
        public static Days_filter Days_filter_count;
        /// <summary>
        /// Two separate string queues created at type load and shared by every thread that reads
        /// this class.
        /// </summary>
        public static dcqueue<string> resetqueue = new dcqueue<string>();
        public static dcqueue<string> installqueue = new dcqueue<string>();
        /// <summary>
        /// All events start unsignalled. A ManualResetEvent stays signalled for every waiter until
        /// Reset is called. setprogressdonenotify is an AutoResetEvent: it releases one waiter and
        /// then resets itself.
        /// </summary>
        public static ManualResetEvent mainthreadnotify = new ManualResetEvent(false);
        public static ManualResetEvent queuenotify = new ManualResetEvent(false);
        public static ManualResetEvent updatenotify = new ManualResetEvent(false);
        public static ManualResetEvent setprogressviewnotify = new ManualResetEvent(false);
        public static AutoResetEvent setprogressdonenotify = new AutoResetEvent(false);
        public static ManualResetEvent resetprogressviewnotify = new ManualResetEvent(false);
        public static ManualResetEvent Updatecatalognotify = new ManualResetEvent(false);
        public static ManualResetEvent Request_cancel_notify = new ManualResetEvent(false);
        public static ManualResetEvent exitthread = new ManualResetEvent(false);
        /// <summary>
        /// LCID of en-US; GetOSLocale and GetOSLocaleEx fall back to it when the installed language
        /// is zero or can't be parsed.
        /// </summary>
        public static int en_UsCode = 0x409;
        /// <summary>
        /// Ten headers: indexes 0 to 8 are localized in initialize, and index 9 is the fixed
        /// literal "CollectionID_PackID".
        /// </summary>
        public static string[] swCatalogColumnHeader = new string[10];
        /// <summary>
        /// Seventeen column names for swListtable. A few differ from the swList property names only
        /// in letter case, for example Published_at and Published_At.
        /// </summary>
        public static string[] swListdbcolumns = { "AppName", "AppDesc", "AppVendor", "Action", "CollID", "PackID", "PackType", "Packpath", "Approval_req", "PackID_ConfigType", "iOperation","packMode","packVersion", "ButtonCode", "Published_at","NewApp", "PackageLongTime" };
        /// <summary>
        /// The history table has nine columns: the eight shared with the approval tables below plus
        /// lastOperation.
        /// </summary>
        public static string[] swHistorydbcolumns = { "last_RespondedAt", "PackID_ConfigType", "InstAt", "Remarks", "last_request_reason", "last_RequestAt", "Status_int", "Status", "lastOperation" };
        /// <summary>
        /// swApprovaltable and swHist_Approvetable use the same eight column names, in the same
        /// order.
        /// </summary>
        public static string[] swApprovaldbcolumns = { "last_RespondedAt", "PackID_ConfigType", "InstAt", "Remarks", "last_request_reason", "last_RequestAt", "Status_int", "Status" };
        public static string[] swHist_Approvedbcolumns = { "last_RespondedAt", "PackID_ConfigType", "InstAt", "Remarks", "last_request_reason", "last_RequestAt", "Status_int", "Status" };
        /// <summary>
        /// Nineteen catalog columns. Unlike swListdbcolumns, this set has no PackID column;
        /// identification goes through CollID and PackID_ConfigType.
        /// </summary>
        public static string[] swCatalogdbcolumns = { "AppName", "AppDesc", "AppVendor", "InstAt", "Status_int", "Status", "Action", "Remarks", "CollID", "PackType", "Packpath", "Approval_req", "PackID_ConfigType", "last_RespondedAt", "last_RequestAt", "last_request_reason", "iOperation", "packMode", "lastOperation" };
        /// <summary>
        /// The lengths 8, 4 and 6 match the member counts of Status_filter, Apps_filter and
        /// Days_filter; initialize fills every slot.
        /// </summary>
        public static string[] swstatusFilter = new string[8];
        public static string[] swAppsFilter = new string[4];
        public static string[] swDaysFilter = new string[6];
        /// <summary>
        /// These start as empty strings rather than null, so reading them before initialize yields
        /// "".
        /// </summary>
        public static string success = string.Empty;
        public static string failure = string.Empty;
        public static string notapplicable = string.Empty;
        public static string installbuttonName;
        public static string updatebuttonName;
        public static string installedbuttonName;
        public static string raiserequestbuttonName;
        public static string requestedbuttonName;
        public static string rejectedbuttonName;
        public static string RequestingbuttonName;
        public static string CancellingbuttonName;
        public static string uninstallbuttonName;
        public static string modifybuttonName;
        public static string user_icon_tip = string.Empty;
        public static string comp_icon_tip = string.Empty;
        public static string update_error_message = string.Empty;
        public static string window_close_message = string.Empty;
        public static string info_heading = string.Empty;
        /// <summary>
        /// A mutable static rather than a const, so other code can change it at run time.
        /// </summary>
        public static int MAX_REQUEST_COUNT = 2;
        // A package's last operation (lastOperation) and its result (Status_int).
        public const int ins_operation = 0;
        /// <summary>
        /// ins_operation and success_operation share the value 0. They are compared against
        /// different fields, lastOperation and Status_int, so the overlap never collides.
        /// </summary>
        public const int mode_operation = 1;
        public const int unins_operation = 2;
        public const int success_operation = 0;
        public const int failed_operation = 1;
        #region UMAgentNativeInterface DLL Import
        /// <summary>
        /// Every entry point is looked up by name in selfservicedll.dll on first call, using the
        /// Cdecl convention. CharSet.Unicode marshals strings as UTF-16.
        /// </summary>
        [DllImport("selfservicedll.dll", EntryPoint = "LoadI18NProps", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LoadI18NProps();

        [DllImport("selfservicedll.dll", EntryPoint = "UnLoadI18NProps", CallingConvention = CallingConvention.Cdecl)]
        public static extern int UnLoadI18NProps();

        /// <summary>
        /// A string return value makes the marshaler copy the native buffer and then release it
        /// with CoTaskMemFree. The native side has to allocate the result so that this call can
        /// free it.
        /// </summary>
        [DllImport("selfservicedll.dll", EntryPoint = "GetI18NValueForKey", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetI18NValueForKey(string str);

        /// <summary>
        /// The same lookup as GetI18NValueForKey, but CharSet.Ansi marshals the key and the result
        /// as ANSI strings.
        /// </summary>
        [DllImport("selfservicedll.dll", EntryPoint = "GetI18NValueForKeyA", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetI18NValueForKeyA(string str);

        /// <summary>
        /// No CharSet is given, so this and the three EX variants marshal their strings as ANSI,
        /// the DllImport default.
        /// </summary>
        [DllImport("selfservicedll.dll", EntryPoint = "GETI18NSTATUSREMARK", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GETI18NSTATUSREMARK(string str);

        /// <summary>
        /// The EX_1 to EX_3 variants take a key and a format string, then one, two or three
        /// argument strings respectively.
        /// </summary>
        [DllImport("selfservicedll.dll", EntryPoint = "GETI18NSTATUSREMARKEX_1", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GETI18NSTATUSREMARKEX_1(string str, string format, string val1);

        [DllImport("selfservicedll.dll", EntryPoint = "GETI18NSTATUSREMARKEX_2", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GETI18NSTATUSREMARKEX_2(string str, string format, string val1, string val2);

        [DllImport("selfservicedll.dll", EntryPoint = "GETI18NSTATUSREMARKEX_3", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GETI18NSTATUSREMARKEX_3(string str, string format, string val1, string val2, string val3);
        #endregion
        /// <summary>
        /// A value type, so assigning or passing it copies every property. It carries the catalog
        /// columns plus PackID, PackVersion, ButtonCode, Published_At, NewApp and PackageLongTime.
        /// Its ids and flags are typed long and int, while every column in the tables is a string.
        /// </summary>
        public struct swCatalog
        {
            public long CollID { get; set; }
            public long PackID { get; set; }
            public int PackType { get; set; }
            public string PackID_ConfigType { get; set; }
            public string AppName { get; set; }
            public string AppDesc { get; set; }
            public string AppVendor { get; set; }
            public string Approval_req { get; set; }
            public string Packpath { get; set; }
            public string InstAt { get; set; }
            public string Status { get; set; }
            public string Status_int { get; set; }
            public string Action { get; set; }
            public string last_RequestAt { get; set; }
            public string last_RespondedAt { get; set; }
            public string last_request_reason { get; set; }
            public string Remarks { get; set; }
            public int iOperation { get; set; }
            public int packMode { get; set; }
            public int lastOperation { get; set; }
            public string PackVersion { get; set; }
            public int ButtonCode { get; set; }
            public string Published_At { get; set; }
            public int NewApp { get; set; }
            public string PackageLongTime { get; set; }
        }
        /// <summary>
        /// Holds the fields of one swListtable row. Its ids and codes are numeric, while the table
        /// stores them as strings.
        /// </summary>
        public struct swList
        {
            public long CollID { get; set; }
            public long PackID { get; set; }
            public int PackType { get; set; }
            public string PackID_ConfigType { get; set; }
            public string AppName { get; set; }
            public string AppDesc { get; set; }
            public string AppVendor { get; set; }
            public string Approval_req { get; set; }
            public string Packpath { get; set; }
            public int packMode { get; set; }
            public string packVersion { get; set; }
            public int ButtonCode { get; set; }
            public string Published_At { get; set; }
            public int NewApp { get; set; }
            public string PackageLongTime { get; set; }
        }
        /// <summary>
        /// The per-package subset of history data; lastOperation is meant to be compared against
        /// ins_operation, mode_operation and unins_operation.
        /// </summary>
        public struct swHistory
        {
            public string PackID_ConfigType { get; set; }
            public string InstAt { get; set; }
            public string Status_int { get; set; }
            public string Status { get; set; }
            public string Remarks { get; set; }
            public int lastOperation { get; set; }
        }
        /// <summary>
        /// Holds the latest request and response in the last_* fields. The three arrays hold the
        /// earlier requests, reasons and response times.
        /// </summary>
        public struct swApproval
        {
            public string PackID_ConfigType { get; set; }
            public string InstAt { get; set; }
            public string Status_int { get; set; }
            public string Status { get; set; }
            public string Remarks { get; set; }
            public string last_RequestAt { get; set; }          
            public string last_RespondedAt { get; set; }
            public string last_request_reason { get; set; }
            public string[] RequestAt { get; set; }
            public string[] Request_Reason { get; set; }
            public string[] RespondedAt { get; set; }
        }
        /// <summary>
        /// The shown code does not tie Request_count or Respond_count to the lengths of the arrays;
        /// anyone indexing the arrays has to check their bounds directly.
        /// </summary>
        public struct swRequest_Hist
        {
            public int Request_count { get; set; }
            public int Respond_count { get; set; }
            public string PackID_ConfigType { get; set; }
            public string[] RequestAt { get; set; }
            public string[] Request_Reason { get; set; }
            public string[] RespondedAt { get; set; }
        }

        public struct Status_filter
        {
            public int status_all { get; set; }
            public int status_Install { get; set; }
            public int status_Installed { get; set; }
            public int status_Failed { get; set; }
            public int status_Request { get; set; }
            public int status_Request_pending { get; set; }
            public int status_Request_approved { get; set; }
            public int status_Request_rejected { get; set; }
        }
        public struct Apps_filter
        {
            public int Apps_all { get; set; }
            public int Apps_Latest { get; set; }
            public int Updates_Pending { get; set; }
            public int Apps_Uninstall { get; set; }
        }
        public struct Days_filter
        {
            public int Days_all { get; set; }
            public int Today { get; set; }
            public int Last_3_days { get; set; }
            public int Last_7_days { get; set; }
            public int Last_15_days { get; set; }
            public int Last_30_days { get; set; }
        }
        /// <summary>
        /// Plain concatenation with no separator added. With gv_agent_path "C:\\Agent\\" the
        /// results are "C:\\Agent\\bin\\selfservicedll.dll" and "C:\\Agent\\bin\\UIControls.dll".
        /// If gv_agent_path is still null, C# concatenation treats it as empty and the paths become
        /// relative.
        /// </summary>
        public static void SetDllPath()
        {
            SelfServiceDllPath = gv_agent_path;
            SelfServiceDllPath += "bin\\selfservicedll.dll";
            uiControlsDllPath = gv_agent_path;
            uiControlsDllPath += "bin\\UIControls.dll";
        }

        /// <summary>
        /// On a 64-bit OS the key is read under Wow6432Node, where 32-bit registry data is stored.
        /// On a 32-bit OS it is read from the plain SOFTWARE path.
        /// </summary>
        public static void SetAgentPath()
        {
            string path_reg = string.Empty;
            if (Environment.Is64BitOperatingSystem)
            {
                path_reg = "SOFTWARE\\Wow6432Node\\ZenvaTix\\DesktopCentral\\DCAgent";
            }
            else
            {
                path_reg = "SOFTWARE\\ZenvaTix\\DesktopCentral\\DCAgent";
            }
            // The key is opened with write access. initialize calls this method only after the
            // administrator check has passed.
            using (RegistryKey dcAgentRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path_reg, true))
            {
                // A missing value returns null, which sends control to the fallback below.
                gv_agent_path = (string)dcAgentRegKey.GetValue("DCAgentInstallDir");
            }

            // The fallback directory follows the same bitness rule: Program Files (x86) on a
            // 64-bit OS, Program Files otherwise. Both fallback paths end in a backslash, as the
            // path builders expect.
            if(gv_agent_path == null)
            {
                if(Environment.Is64BitOperatingSystem)
                {
                    gv_agent_path = "C:\\Program Files (x86)\\DesktopCentral_Agent\\";
                }
                else
                {
                    gv_agent_path = "C:\\Program Files\\DesktopCentral_Agent\\";
                }
            }
        }

        /// <summary>
        /// Hashes the whole file and returns lowercase hex with no separators. For example, bytes
        /// AB CD become "AB-CD" from BitConverter and then "abcd". The result is always 64
        /// characters.
        /// </summary>
        private static string CalculateSHA256(string filename)
        {
            using (SHA256 sha256 = SHA256.Create())
            using (FileStream fileStream = System.IO.File.OpenRead(filename))
                return BitConverter.ToString(sha256.ComputeHash(fileStream)).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// Same formatting as CalculateSHA256, but the MD5 result is 32 characters. It is used only
        /// to recognise and migrate older stored hashes.
        /// </summary>
        private static string CalculateMD5(string filename)
        {
            using (MD5 sha256 = MD5.Create())
            using (FileStream fileStream = System.IO.File.OpenRead(filename))
                return BitConverter.ToString(sha256.ComputeHash(fileStream)).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// Checks a file against a hash stored under the FileHashes key, in a value named by the
        /// file's full path. A missing file passes. A missing key, a missing value, a mismatch or
        /// any exception fails. A 32-character stored value counts as MD5: if it matches, it is
        /// replaced by the file's SHA-256 hash and the comparison continues.
        /// </summary>
        private static bool ValidateHashFromReg(string filePath)
        {
            bool ret = false;
            RegistryKey dcAgentRegKey = null;
            // There is nothing to check, so a file that does not exist is accepted. When both
            // catalog files are absent, initialize leaves resetCatalog false.
            if(!System.IO.File.Exists(filePath))
            {
                return true;
            }
            if (Environment.Is64BitOperatingSystem)
            {
                dcAgentRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\ZenvaTix\\DesktopCentral\\DCAgent\\FileHashes", true);
            }
            else
            {
                dcAgentRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\ZenvaTix\\DesktopCentral\\DCAgent\\FileHashes", true);
            }
            // When the key is absent the block is skipped, and ret is still false at the end.
            if(dcAgentRegKey != null)
            {
                try
                {
                    // A missing value makes GetValue return null, so ToString throws; the catch
                    // below turns that into false.
                    string StoredHash = dcAgentRegKey.GetValue(filePath).ToString();
                    string CalculatedHash = CalculateSHA256(filePath);

                    // Length 32 is the hex length of an MD5 digest; a SHA-256 entry has 64
                    // characters and skips this migration block.
                    if (!StoredHash.Equals(String.Empty) && StoredHash.Length == 32)
                    {
                        string CalculatedMD5Hash = CalculateMD5(filePath);
                        if (!CalculatedMD5Hash.Equals(StoredHash, StringComparison.OrdinalIgnoreCase))
                        {
                            dclogger.ErrorLog("ValidateHashFromReg: MD5 migration check failed – file may have been tampered: " + filePath);
                            return false;
                        }
                        // This write is why the key is opened writable. Once the value is
                        // rewritten, later runs compare SHA-256 directly and skip the migration.
                        dcAgentRegKey.SetValue(filePath, CalculatedHash);
                        StoredHash = CalculatedHash;
                    }

                    // Both sides are lowercased, so a stored uppercase hex value still matches.
                    if (!StoredHash.Equals(String.Empty) && !CalculatedHash.Equals(String.Empty) && StoredHash.ToLower().Equals(CalculatedHash.ToLower()))
                    {
                       return true;
                    }
                }
                catch(Exception Ex)
                {
                    // Covers both registry errors and failures to open or read the file while
                    // hashing.
                    return false;
                }
            }
            // Reached only when the key is missing or the hashes differ; ret was never changed, so
            // the result is false.
            return ret;
        }

        /// <summary>
        /// Builds five paths in agent\Software_Catalog\: &lt;userSID&gt;.json,
        /// &lt;userSID&gt;_Hist.json and &lt;userSID&gt;_Approval.json for the user, and
        /// &lt;machineSID&gt;.json and &lt;machineSID&gt;_Hist.json for the machine. With the
        /// machine SID "S-1-5-18", the machine catalog is "...\\Software_Catalog\\S-1-5-18.json".
        /// </summary>
        public static void SetCatalogPath()
        {
            /*Users Software_History file path*/
            UserHistfilePath = gv_agent_path;
            UserHistfilePath += "Software_Catalog\\";
            UserHistfilePath += gv_CurUser_SID;
            UserHistfilePath += "_Hist.json";
            /*Machine Software_Catalog file path*/
            SystemfilePath = gv_agent_path;
            SystemfilePath += "Software_Catalog\\";
            SystemfilePath += gv_machine_SID;
            SystemfilePath += ".json";
            /*Machine Software_History file path*/
            SystemHistfilePath = gv_agent_path;
            SystemHistfilePath += "Software_Catalog\\";
            SystemHistfilePath += gv_machine_SID;
            SystemHistfilePath += "_Hist.json";
            /*Users Software_Catalog file path*/
            UserfilePath = gv_agent_path;
            UserfilePath += "Software_Catalog\\";
            UserfilePath += gv_CurUser_SID;
            UserfilePath += ".json";

            UserApprovalfilePath = gv_agent_path;
            UserApprovalfilePath += "Software_Catalog\\";
            UserApprovalfilePath += gv_CurUser_SID;
            UserApprovalfilePath += "_Approval.json";
        }

        /// <summary>
        /// Return true if the user is admin
        /// </summary>
        public static bool IsUserAdministrator()
        {
            //bool value to hold our return value
            bool isAdmin;
            // IsInRole checks group membership of the current process token. Under UAC, an
            // unelevated token of an administrator account usually tests false. Either catch
            // returns false rather than letting the error escape.
            try
            {
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException ex)
            {
                isAdmin = false;
            }
            catch (Exception ex)
            {
                isAdmin = false;
            }
            return isAdmin;
        }

        /// <summary>
        /// On Windows 7 and later, the file's signature must be valid for its content, and then the
        /// result depends only on the CN entry of the signer subject.
        /// An unmatched serial number is logged and does not change the result. On older or non-NT
        /// systems the method returns true without reading the file. Any exception, including an
        /// unsigned file, gives false.
        /// </summary>
        public static bool IsSignatureMatches(string DllPath)
        {
            try
            {
                // On systems older than Windows 7 this block is skipped and the method returns
                // true at the end of the try.
                if (IsWindows7AndAbove())
                {
                    bool ret = false;
                    string serialNumber = string.Empty;
                    string commonName = string.Empty;
                    string subject = string.Empty;
                    // The CN value must equal one of these two strings exactly, matching case and
                    // spacing.
                    string evdezaCorpName = "EVDEZA Corporation Private Limited";
                    string evdezaCorpName1 = "EVDEZA CORPORATION";
                    string market = "00D19DB1A542FFD3D99B83208FE9E80FE3";
                    string gopark = "327a0edc4e6f47dabd749f6e";
                    string adManager = "448559e8d59fe056299e6e8f";
                    string DMP = "5132af90cc551e685b1b6bab";
                    string snDp = "038e7152bc9a78a07a39af47";
                    string pbDr = "280d39a8b623da40dca585f1";
                    string endputil = "0c6b25f21af2679b67cf8874";
                    string entUtil = "24bb119ce7e71d5989e0c6f6";
                    // The certificate block says nothing of the file's integrity: a file altered
                    // after signing keeps it.
                    if (!AgentUtil.WinTrustUtil.IsFileSignatureValid(DllPath))
                    {
                        dclogger.ErrorLog("Signature not valid for the file \n");
                        return ret;
                    }
                    X509Certificate certificate = null;
                    // Reads the signer certificate from the file's Authenticode signature. An
                    // unsigned file makes this throw, and the catch returns false.
                    certificate = X509Certificate.CreateFromSignedFile(DllPath);
                    if (certificate.Equals(null))
                    {
                        dclogger.ErrorLog("Cannot get certificate from the file \n");
                        return ret;
                    }
                    serialNumber = certificate.GetSerialNumberString();
                    if (!(serialNumber.Equals(market) || serialNumber.Equals(gopark) || serialNumber.Equals(adManager)
                        || serialNumber.Equals(DMP) || serialNumber.Equals(snDp) || serialNumber.Equals(pbDr) || serialNumber.Equals(endputil)
                        || serialNumber.Equals(entUtil)))
                        dclogger.ErrorLog("Serial number not matches \n");
                    // Takes the subject as "KEY=value, KEY=value" text. For "CN=Example Ltd,
                    // O=Example Ltd", the first piece "CN=Example Ltd" splits into "CN" and
                    // "Example Ltd". That value is then compared with the two accepted names.
                    subject = certificate.Subject.ToString();
                    if (!string.IsNullOrEmpty(subject))
                    {
                        string[] subjectArray = subject.Split(new char[] { ',' });
                        foreach (string split in subjectArray)
                        {
                            string[] keyValue = split.Split(new char[] { '=' });
                            if (keyValue.Length >= 2 && keyValue[0].ToUpper().Equals("CN"))
                            {
                                if (keyValue[1].Equals(evdezaCorpName) || keyValue[1].Equals(evdezaCorpName1))
                                {
                                    ret = true;
                                }
                                // The loop stops at the first CN entry whether or not it matched,
                                // so later CN entries are never examined.
                                break;
                            }
                        }
                    }
                    // The subject and serial number are logged on every path that reaches the end,
                    // pass or fail.
                    dclogger.InfoLog("Subject: " + subject);
                    dclogger.InfoLog("SerialNumber: " + serialNumber);
                    return ret;
                }
                // Reached only when IsWindows7AndAbove is false.
                return true;
            }
            catch (Exception Ex)
            {
                dclogger.ErrorLog("Exception occurred while processing signature verification " + Ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Get current Operating System version family
        /// </summary>
        /// <returns>OS Family in int</returns>
        private static int GetOSFamily()
        {
            // Turns the reported version into a small code. Major.minor 5.0 gives 0, 5.1 and above
            // give 1, 6.0 to 6.3 give 2 to 5, 10.0 gives 6, any other NT version gives 7, and a
            // non-NT platform gives -1.
            OperatingSystem osInfo = Environment.OSVersion;
            Version version = osInfo.Version;


            if (osInfo.Platform == PlatformID.Win32NT)
            {
                if (version.Major == 6 && version.Minor == 0)
                    return 2; // Windows Vista
                else if (version.Major == 6 && version.Minor == 1)
                    return 3; // Windows 7
                else if (version.Major == 6 && version.Minor == 2)
                    return 4; // Windows 8
                else if (version.Major == 6 && version.Minor == 3)
                    return 5; // Windows 8.1
                else if (version.Major == 10 && version.Minor == 0)
                    return 6; // Windows 10
                else if (version.Major == 5 && version.Minor == 0)
                    return 0; // Windows 2000
                else if (version.Major == 5 && version.Minor >= 1)
                    return 1; // Windows XP
                else
                    return 7;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Return true if the OS is windows 7 and above
        /// </summary>
        /// <returns>boolean</returns>
        private static bool IsWindows7AndAbove()
        {
            // Codes -1, 0, 1 and 2 count as older than Windows 7. An unrecognised NT version (code
            // 7) counts as Windows 7 or later.
            if (GetOSFamily() < 3)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads InstallLanguage as hex text, for example "0409" gives 0x409 and the culture
        /// "en-US", which this method returns as "en_US". Zero, unparsable text, values above
        /// 0xFFFF, and LCIDs that CultureInfo rejects all fall back to en-US.
        /// </summary>
        public static string GetOSLocale()
        {
            string szOSInstallLang = "";
            uint iOSInstallLang = 0;
            CultureInfo osLock;

            // This registry read sits outside the try, so a missing key or value throws to the
            // caller instead of falling back.
            szOSInstallLang = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Nls\\Language").GetValue("InstallLanguage").ToString();
            try
            {
                iOSInstallLang = Convert.ToUInt16(szOSInstallLang, 16);
                if (iOSInstallLang > 0)
                {
                    osLock = new CultureInfo((int)iOSInstallLang);
                }
                else
                {
                    osLock = new CultureInfo(en_UsCode);
                }
            }
            catch (Exception Ex)
            {
                osLock = new CultureInfo(en_UsCode);
            }
            // The "{0}" format just passes the name through; replacing '-' with '_' is the only
            // change.
            return (string.Format("{0}", osLock.Name.Replace('-', '_')));
        }
        /// <summary>
        /// Works exactly like GetOSLocale, but returns the culture name with its hyphen kept, for
        /// example "en-US".
        /// </summary>
        public static string GetOSLocaleEx()
        {
            string szOSInstallLang = "";
            uint iOSInstallLang = 0;
            CultureInfo osLock;

            szOSInstallLang = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Nls\\Language").GetValue("InstallLanguage").ToString();
            try
            {
                iOSInstallLang = Convert.ToUInt16(szOSInstallLang, 16);
                if (iOSInstallLang > 0)
                {
                    osLock = new CultureInfo((int)iOSInstallLang);
                }
                else
                {
                    osLock = new CultureInfo(en_UsCode);
                }
            }
            catch (Exception Ex)
            {
                osLock = new CultureInfo(en_UsCode);
            }
            return (string.Format("{0}", osLock.Name));
        }

        public static void initialize()
        {
            // Kill ends the process, so no line after a failed check runs. Logging has not started
            // yet, so this failure appears only in the message box.
            if(!IsUserAdministrator())
            {
                MessageBox.Show("Application needs Higher permission to run", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                Process.GetCurrentProcess().Kill();
            }
            // The order is required: SetDllPath needs gv_agent_path, and SetCatalogPath needs
            // gv_agent_path and both SIDs, which are set just before it runs.
            SetAgentPath();
            SetDllPath();
            dclogger.initialize();
            dclogger.InfoLog("########## Initializing Self Service Portal ############ ");
            gv_CursessionID = Process.GetCurrentProcess().SessionId;
            gv_UserHive = processutils.GetCurrentUserHive();
            gv_MachineHive = processutils.GetMachineHive();
            dclogger.InfoLog("Agent installation Path     " + gv_agent_path);
            dclogger.InfoLog("Current Session ID     " + gv_CursessionID.ToString());
            gv_CurUser_SID = processutils.GetCurrentUserSID();
            gv_machine_SID = "S-1-5-18";
            SetCatalogPath();

            // The || short-circuits, so when the user catalog fails the machine catalog is neither
            // checked nor migrated to SHA-256 in this run.
            if (!ValidateHashFromReg(UserfilePath) || !ValidateHashFromReg(SystemfilePath))
            {
                resetCatalog = true;
            }
            // For each DLL, the signature is checked only if the file exists. Either failure shows
            // a message and ends the process before any localized text is loaded.
            if (!System.IO.File.Exists(SelfServiceDllPath))
            {
                dclogger.ErrorLog("Global data - initialize : selfservicedll.dll Not found");
                MessageBox.Show("selfservicedll.dll Not Found", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                Process.GetCurrentProcess().Kill();
            }
            else if (!IsSignatureMatches(SelfServiceDllPath))
            {
                dclogger.ErrorLog("Global data - initialize : selfservicedll.dll Signature mismatched");
                MessageBox.Show("Invalid selfservicedll.dll Found", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                Process.GetCurrentProcess().Kill();
            }
            if(! System.IO.File.Exists(uiControlsDllPath))
            {
                dclogger.ErrorLog("Global data - initialize : UIControls.dll Not found");
                MessageBox.Show("UIControls.dll Not Found", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                Process.GetCurrentProcess().Kill();
            }
            else if (!IsSignatureMatches(uiControlsDllPath))
            {
                dclogger.ErrorLog("Global data - initialize : UIControls.dll Signature mismatched");
                MessageBox.Show("Invalid UIControls.dll Found", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                Process.GetCurrentProcess().Kill();
            }

            // The keys must be loaded before any GetValueForKey call below.
            I18Handler.LoadI18Keys();
            installbuttonName = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.install");
            updatebuttonName = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.update");
            installedbuttonName = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.ReInstall");
            raiserequestbuttonName = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.raiserequest");
            requestedbuttonName = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.requested");
            rejectedbuttonName = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.rejected");
            RequestingbuttonName = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.Requesting"); 
            CancellingbuttonName = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.Cancelling"); 
            uninstallbuttonName = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.Uninstall"); 
            modifybuttonName = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.Modify"); 
            success = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.success");
            failure = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.failure");
            notapplicable = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.notapplicable");
            requested_time = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.requested_time");
            responded_time = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.responded_time");
            reason = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.request_reason");
            sendrequest = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.send_request");
            cancelrequest = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.cancel_request");
            resendrequest = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.resend_request");
            close = I18Handler.GetValueForKey("dc.agent.inv.prohibitedSW.close");
            approval_title = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.approval_title");
            swName_heading = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.application_name");
            requested_title = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.requested_title");
            request_cancel_message = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.request_cancel_message");
            user_icon_tip = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.usericontip");
            comp_icon_tip = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.compicontip");
            update_error_message = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.update_error");
            window_close_message = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.window_close");
            info_heading = I18Handler.GetValueForKey("dc.agent.tray.common.information");

            // Index 0 uses the same key as swName_heading.
            swCatalogColumnHeader[0] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.application_name");
            swCatalogColumnHeader[1] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.description");
            swCatalogColumnHeader[2] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.vendor");
            swCatalogColumnHeader[3] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.installed_at");
            swCatalogColumnHeader[4] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.status");
            swCatalogColumnHeader[5] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.action");
            swCatalogColumnHeader[6] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.remarks");
            swCatalogColumnHeader[7] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.version");
            swCatalogColumnHeader[8] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.published_at");
            swCatalogColumnHeader[9] = "CollectionID_PackID";

            // These fill in the same order as the Status_filter, Apps_filter and Days_filter
            // members, so index i in each array labels the i-th counter.
            swstatusFilter[0] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.status_all");
            swstatusFilter[1] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.yet_to_install");
            swstatusFilter[2] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.installed");
            swstatusFilter[3] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.Install_Failed");
            swstatusFilter[4] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.Requests_needed");
            swstatusFilter[5] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.pending_requests");
            swstatusFilter[6] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.requests_Approved");
            swstatusFilter[7] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.requests_rejected");
            swAppsFilter[0] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.apps_all");
            swAppsFilter[1] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.apps_latest");
            swAppsFilter[2] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.apps_Updates");
            swAppsFilter[3] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.apps_uninstallonly");
            swDaysFilter[0] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.Days_all");
            swDaysFilter[1] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.Today");
            swDaysFilter[2] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.last_3_days");
            swDaysFilter[3] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.last_7_days");
            swDaysFilter[4] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.last_15_days");
            swDaysFilter[5] = I18Handler.GetValueForKey("dc.agent.ssp.swcatalog.last_30_days");

            // Adding a column whose name already exists throws. initialize must therefore run only
            // once per process, since these tables are never recreated.
            for (int i = 0; i < swListdbcolumns.Length; i++)
                swListtable.Columns.Add(swListdbcolumns[i], typeof(string));

            for (int i = 0; i < swHistorydbcolumns.Length; i++)
                swHistorytable.Columns.Add(swHistorydbcolumns[i], typeof(string));

            for (int i = 0; i < swApprovaldbcolumns.Length; i++)
                swApprovaltable.Columns.Add(swApprovaldbcolumns[i], typeof(string));

            for (int i = 0; i < swHist_Approvedbcolumns.Length; i++)
                swHist_Approvetable.Columns.Add(swHist_Approvedbcolumns[i], typeof(string));

            for (int i = 0; i < swCatalogdbcolumns.Length; i++)
                swCatalogtable.Columns.Add(swCatalogdbcolumns[i], typeof(string));
        }
        /// <summary>
        /// DataTable.Clear removes the rows but keeps the columns. Only the catalog table is
        /// cleared; the other four keep their rows.
        /// </summary>
        public static void Clear()
        {
            swCatalogtable.Clear();
        }
    }
}
