/*
 * Reports details of the running Windows installation for the agent. Build number, SKU, caption
 * and version parts are each read from the Win32_OperatingSystem WMI class, and each of those
 * readers logs and returns a fallback value instead of throwing. GetEdition combines the build
 * number and SKU to look up an edition name in the agent's data\OSDetection.json file.
 * GetWindowsOSType maps Environment.OSVersion, plus a server check through the shlwapi IsOS
 * export, onto WindowsOS values. No state is kept between calls, so every call runs its own query.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Management;
using System.Runtime.InteropServices;

namespace AgentUtil
{
    /// <summary>
    /// Static helpers that can be called in any order; GetEdition is the only one that calls
    /// others, running GetBuildNumber and GetProductType itself before its lookup.
    /// </summary>
    class OSUtil
    {
        /// <summary>
        /// Query value passed to IsOS by IsWindowsServer to ask whether the running system is a
        /// server edition.
        /// </summary>
        private const int OS_ANYSERVER = 29;

        /// <summary>
        /// The export is bound by ordinal through EntryPoint, so IsOS is only the managed alias
        /// used in this class; a failure to load it surfaces as an exception at the first call.
        /// </summary>
        [DllImport("shlwapi.dll", SetLastError = true, EntryPoint = "#437")]
        private static extern bool IsOS(int os);

        /// <summary>
        /// Method which returns Windows Build number
        /// </summary>
        /// <returns></returns>
        public static int GetBuildNumber()
        {
            // -1 stays as the result when the query yields no instance or any step throws, so
            // callers can tell a failed lookup from a real build number.
            int buildNumber = -1;
            string temp = string.Empty;
            try
            {
                // A new searcher is built on every call, so the WMI query is repeated each time
                // rather than cached.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                ManagementObjectCollection collection = searcher.Get();
                // The loop keeps the value from the last instance read; with no instances the -1
                // default is returned unchanged.
                foreach (ManagementObject wmi in collection)
                {
                    temp = (string)wmi["BuildNumber"];
                    // Convert.ToInt32 throws FormatException on non-numeric text, which the catch
                    // below turns into -1.
                    buildNumber = Convert.ToInt32(temp);
                }
            }
            catch (Exception ex)
            {
                buildNumber = -1;
                LoggerUtil.ErrorLog("OSUtil.GetBuildNumber : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            // The final value, including the -1 fallback, is logged on both the success and the
            // failure path.
            LoggerUtil.InfoLog("OSUtil.GetBuildNumber : {0}", buildNumber);
            return buildNumber;
        }

        /// <summary>
        /// Method to get Windows Edition
        /// </summary>
        /// <returns></returns>
        public static string GetEdition()
        {
            // Stays empty if reading or parsing the config throws, because the "Beta" default is
            // only assigned after JToken.Parse succeeds.
            string edition = string.Empty;
            string osVersionInfo = string.Empty;
            string filePath = string.Empty;
            int buildNumber = -1;
            uint productType = 0;
            JToken environmentConfigJsonObj = null;
            try
            {
                // A failed build lookup gives -1 and a failed SKU lookup gives 0; these become the
                // JSON keys "-1" and "0" below, so such machines resolve through whatever entries
                // those keys or "default" hold.
                buildNumber = GetBuildNumber();
                productType = GetProductType();
                // The path is agentDirectoryPath followed by \data\OSDetection.json, joined by
                // plain string concatenation.
                filePath = GlobalVariables.agentDirectoryPath + "\\data\\OSDetection.json";
                osVersionInfo = FileUtil.ConvertFileToString(filePath);
                environmentConfigJsonObj = JToken.Parse(osVersionInfo);//parse to Jtoken object which is case sensitive

                edition = "Beta";//default edition
                // Lookup order, e.g. SKU 7 and build 1234: OSEditionType["7"]["1234"] if present,
                // else OSEditionType["7"]["default"], else the "Beta" set above. A missing
                // WinOSDetection, OSEditionType or SKU node also leaves "Beta".
                if (environmentConfigJsonObj != null && environmentConfigJsonObj["WinOSDetection"] != null
                    && environmentConfigJsonObj["WinOSDetection"]["OSEditionType"] != null
                    && environmentConfigJsonObj["WinOSDetection"]["OSEditionType"][Convert.ToString(productType)] != null)
                {
                    // JSON keys are strings, so the numeric SKU and build are turned into text
                    // with Convert.ToString before indexing.
                    if (environmentConfigJsonObj["WinOSDetection"]["OSEditionType"][Convert.ToString(productType)][Convert.ToString(buildNumber)] != null)
                        edition = Convert.ToString(environmentConfigJsonObj["WinOSDetection"]["OSEditionType"][Convert.ToString(productType)][Convert.ToString(buildNumber)]);
                    else if (environmentConfigJsonObj["WinOSDetection"]["OSEditionType"][Convert.ToString(productType)][("default")] != null)
                        edition = Convert.ToString(environmentConfigJsonObj["WinOSDetection"]["OSEditionType"][Convert.ToString(productType)][("default")]);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("OSUtil.GetEdition : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            LoggerUtil.InfoLog("OSUtil.GetEdition : Edition : {0}", edition);

            return edition;
        }

        /// <summary>
        /// Method to Get the Operating system name
        /// </summary>
        /// <returns></returns>
        public static string GetOsName()
        {
            // Returned empty when the query fails or yields no instance.
            string osName = string.Empty;
            try
            {
                ObjectQuery wql = new ObjectQuery("select * from Win32_OperatingSystem");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(wql);
                ManagementObjectCollection mOSCollection = searcher.Get();

                foreach (ManagementObject wmi in mOSCollection)
                {
                    // Convert.ToString turns a null Caption into an empty string instead of
                    // throwing; the last instance's caption wins.
                    osName = Convert.ToString(wmi["Caption"]);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("OSUtil.GetOsName : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            LoggerUtil.InfoLog("OSUtil.GetOsName : OS name : {0}", osName);
            return osName;
        }

        /// <summary>
        /// Method which returns the product type of the machine agent is installed in
        /// </summary>
        /// <returns></returns>
        public static uint GetProductType()
        {
            // 0 is returned when the query fails or yields nothing; GetEdition then looks up the
            // JSON key "0".
            uint productType = 0;
            string temp = string.Empty;
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                ManagementObjectCollection collection = searcher.Get();
                foreach (ManagementObject wmi in collection)
                {
                    // The boxed numeric SKU is converted with Convert.ToUInt32; as elsewhere, the
                    // last instance's value is kept.
                    productType = Convert.ToUInt32(wmi["OperatingSystemSKU"]);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("OSUtil.GetProductType : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.InfoLog("OSUtil.GetProductType : productType : {0}", productType);
            return productType;
        }

        /// <summary>
        /// Method which returns the major version part from the Windows version string
        /// </summary>
        /// <returns></returns>
        public static int GetWindowsMajorVersion()
        {
            // -1 signals failure, matching GetBuildNumber.
            int major = -1;
            string temp = string.Empty;
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                ManagementObjectCollection collection = searcher.Get();
                foreach (ManagementObject wmi in collection)
                {
                    temp = (string)wmi["Version"];
                    // The text before the first dot is the major part, e.g. "10.0.1234" gives "10"
                    // and so 10. A version without a dot makes IndexOf return -1, so Substring
                    // throws and the result is -1.
                    temp = temp.Substring(0, temp.IndexOf('.'));
                    major = Convert.ToInt32(temp);
                }
            }
            catch (Exception ex)
            {
                major = -1;
                LoggerUtil.ErrorLog("OSUtil.GetWindowsMajorVersion : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.InfoLog("OSUtil.GetWindowsMajorVersion : {0}", major);
            return major;
        }

        /// <summary>
        /// Method which returns the minor version part from the Windows version string
        /// </summary>
        /// <returns></returns>
        public static int GetWindowsMinorVersion()
        {
            string temp = string.Empty;
            int minor = -1;
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                ManagementObjectCollection collection = searcher.Get();
                foreach (ManagementObject wmi in collection)
                {
                    temp = (string)wmi["Version"];
                    // Drops everything up to the first dot, then keeps text up to the next dot,
                    // e.g. "10.0.1234" becomes "0.1234", then "0", giving 0. A version with only
                    // one dot makes the second Substring throw, so the result is -1.
                    temp = temp.Substring(temp.IndexOf('.') + 1);
                    temp = temp.Substring(0, temp.IndexOf('.'));
                    minor = Convert.ToInt32(temp);
                }
            }
            catch (Exception ex)
            {
                minor = -1;
                LoggerUtil.ErrorLog("OSUtil.GetWindowsMinorVersion : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.InfoLog("OSUtil.GetWindowsMinorVersion : {0}", minor);
            return minor;
        }

        /// <summary>
        /// Method which returns the Windows OS types which are enumerated in WindowsOS
        /// </summary>
        /// <returns></returns>
        public static int GetWindowsOSType()
        {
            // 0 is the result for any major version other than 5, 6 or 10, since no branch assigns
            // it then.
            int osType = 0;
            bool isServerOS = false;
            try
            {
                //WindowsOS Detection based on Major version
                OperatingSystem OS_Version = Environment.OSVersion;
                // Diagnostics in this method go to the console rather than through LoggerUtil.
                Console.WriteLine("Current OS Information:\n");
                Console.WriteLine("Platform            : {0}", OS_Version.Platform);
                Console.WriteLine("Version String      : {0}", OS_Version.VersionString);
                Console.WriteLine("Version Information : {0}", OS_Version.Version.ToString());
                Console.WriteLine("   Major : {0}", OS_Version.Version.Major);
                Console.WriteLine("   Minor : {0}", OS_Version.Version.Minor);
                Console.WriteLine("   Build : {0}", OS_Version.Version.Build);
                Console.WriteLine("Service Pack        : '{0}'", OS_Version.ServicePack);
                Console.WriteLine("OS String           : '{0}'", OS_Version.ToString());


                // The server check runs once, before branching, and every minor-version split
                // below reuses it.
                isServerOS = IsWindowsServer();

                // Each major branch first assigns a fallback, so an unrecognised minor keeps it:
                // 5.3 gives WINDOWS_2000, 6.4 gives WINDOWS_VIST and 10.1 gives WINDOWS_10.
                if (OS_Version.Version.Major == 5)
                {
                    osType = (int)WindowsOS.WINDOWS_2000;
                    if (OS_Version.Version.Minor == 0)
                    {
                        osType = (int)WindowsOS.WINDOWS_2000;
                    }
                    else if (OS_Version.Version.Minor == 1)
                    {
                        osType = (int)WindowsOS.WINDOWS_XP;
                    }
                    else if (OS_Version.Version.Minor == 2)
                    {
                        // Minor 2 under major 5 is split by edition: server gives
                        // WINDOWS_SERVER_2003 and client gives WINDOWS_XP_X64.
                        if (isServerOS)
                        {
                            osType = (int)WindowsOS.WINDOWS_SERVER_2003;
                        }
                        else
                        {
                            osType = (int)WindowsOS.WINDOWS_XP_X64;
                        }
                    }


                }
                else if (OS_Version.Version.Major == 6)
                {
                    osType = (int)WindowsOS.WINDOWS_VIST;
                    // Under major 6, each minor 0 to 3 is split by IsWindowsServer: 0 gives
                    // SERVER_2008 or VIST, 1 gives SERVER_2008_R2 or 7, 2 gives SERVER_2012 or 8,
                    // and 3 gives SERVER_2012_R2 or 8_1.
                    if (OS_Version.Version.Minor == 0)
                    {
                        if (isServerOS)
                        {
                            osType = (int)WindowsOS.WINDOWS_SERVER_2008;
                        }
                        else
                        {
                            osType = (int)WindowsOS.WINDOWS_VIST;
                        }
                    }
                    else if (OS_Version.Version.Minor == 1)
                    {
                        if (isServerOS)
                        {
                            osType = (int)WindowsOS.WINDOWS_SERVER_2008_R2;
                        }
                        else
                        {
                            osType = (int)WindowsOS.WINDOWS_7;
                        }

                    }
                    else if (OS_Version.Version.Minor == 2)
                    {
                        if (isServerOS)
                        {
                            osType = (int)WindowsOS.WINDOWS_SERVER_2012;
                        }
                        else
                        {
                            osType = (int)WindowsOS.WINDOWS_8;
                        }

                    }
                    else if (OS_Version.Version.Minor == 3)
                    {
                        if (isServerOS)
                        {
                            osType = (int)WindowsOS.WINDOWS_SERVER_2012_R2;
                        }
                        else
                        {
                            osType = (int)WindowsOS.WINDOWS_8_1;
                        }
                    }
                }
                else if (OS_Version.Version.Major == 10)
                {
                    osType = (int)WindowsOS.WINDOWS_10;

                    // Only minor 0 is distinguished under major 10, and client editions stay
                    // WINDOWS_10 whatever the build.
                    if (OS_Version.Version.Minor == 0)
                    {
                        if (isServerOS)
                        {
                            // Server builds above 14393 map to WINDOWS_SERVER_2019, and builds of
                            // 14393 or lower map to WINDOWS_SERVER_2016; e.g. build 17763 gives
                            // 2019 and 14393 gives 2016.
                            if (OS_Version.Version.Build > 14393)
                            {
                                osType = (int)WindowsOS.WINDOWS_SERVER_2019;
                            }
                            else
                            {
                                osType = (int)WindowsOS.WINDOWS_SERVER_2016;
                            }
                        }
                        else
                        {
                            osType = (int)WindowsOS.WINDOWS_10;
                        }

                    }

                }

                Console.WriteLine("GetWindowsOSType : Windows OS Type : {0}", osType);
                // The integer is cast back to WindowsOS only so the log shows the member name.
                Console.WriteLine("GetWindowsOSType : Windows OS Name : {0}", ((WindowsOS)osType).ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetWindowsOSType : Exception Caught : {0}", ex);
                // Any exception, including one from IsWindowsServer, replaces the partial result
                // with WindowsOS.DEFAULT.
                osType = (int)WindowsOS.DEFAULT;
            }
            return osType;
        }

        /// <summary>
        /// Flag which specifies whether the machine is a server OS or a client OS
        /// </summary>
        /// <returns></returns>
        public static bool IsWindowsServer()
        {
            // No exception handling here: a failure to load or call the shlwapi export propagates
            // to the caller. Inside GetWindowsOSType it is caught and yields DEFAULT.
            return IsOS(OS_ANYSERVER);
        }
    }
}
