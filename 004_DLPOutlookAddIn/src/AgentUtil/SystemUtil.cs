/*
 * Provides three host checks: the Windows release from Environment.OSVersion, the install locale
 * read from the registry and formatted through the Win32 GetLocaleInfo call, and whether a path is
 * a UNC path or on a network drive. The locale lookup parses the registry text with the C
 * runtime's sscanf before passing it to GetLocaleInfo. IsWindowsVistaOrGreater relies on
 * GetCurrentOS and on the declared order of the OS enum.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace AgentUtil
{
    class SystemUtil
    {
        /// <summary>
        /// Members are declared from oldest to newest, with Unknown as 0, and
        /// IsWindowsVistaOrGreater compares them by value. New releases must therefore be added in
        /// order, and Unknown counts as older than every release.
        /// </summary>
        public enum OS
        {
            Unknown = 0,
            WindowsXp,
            WindowsVista,
            Windows7,
            Windows8,
            Windows8_1,
            Windows10
        };

        [DllImport("kernel32.dll")]
        private static extern int GetLocaleInfo(uint Locale, uint LCType, [Out] StringBuilder lpLCData, int cchData);

        [DllImport("msvcrt.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        private static extern int sscanf(String buffer, String format, ref Int32 arg0);

        public static OS GetCurrentOS()
        {
            try
            {
                int versionMajor = Environment.OSVersion.Version.Major;
                int versionMinor = Environment.OSVersion.Version.Minor;

                // Major 5 with a minor of 1 or higher counts as XP. 5.0, and any pair not listed
                // below, falls through to Unknown.
                if (versionMajor == 5 && versionMinor >= 1)
                {
                    return OS.WindowsXp;
                }
                else if (versionMajor == 6 && versionMinor == 0)
                {
                    return OS.WindowsVista;
                }
                else if (versionMajor == 6 && versionMinor == 1)
                {
                    return OS.Windows7;
                }
                else if (versionMajor == 6 && versionMinor == 2)
                {
                    return OS.Windows8;
                }
                else if (versionMajor == 6 && versionMinor == 3)
                {
                    return OS.Windows8_1;
                }
                else if (versionMajor == 10 && versionMinor == 0)
                {
                    return OS.Windows10;
                }

                return OS.Unknown;
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("Exception caught : " + ex.Message + "\nStackTrace : " + ex.StackTrace, "GetCurrentOS");
                return OS.Unknown;
            }
        }

        /// <summary>
        /// Windows Vista OS or greater (Windows 7/ 8/ 8.1 and later)
        /// </summary>
        /// <returns></returns>
        public static bool IsWindowsVistaOrGreater()
        {
            if (GetCurrentOS() >= OS.WindowsVista)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get OS Locale
        /// </summary>
        /// <returns>The OS locale in the format of ISO639_ISO3166 eg: en_us, fr_fr, ja_JP ...</returns>
        public static String GetOSLocale()
        {
            // Throws if the key or the InstallLanguage value is missing, since this method catches
            // nothing.
            String installLanguage = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Nls\Language").GetValue("InstallLanguage").ToString();
            uint defaultLocale = 0x0409;
            Int32 locale = 0;
            // Parses the registry text as hexadecimal, so "1F" gives 31. Text that does not parse
            // leaves locale at 0, and the default above is kept.
            sscanf(installLanguage, "%X", ref locale);

            if (locale > 0)
            {
                // The positive int becomes a uint through its decimal text; for example, 31
                // becomes 31.
                defaultLocale = uint.Parse(locale.ToString());
            }

            // The two short buffers hold four characters plus the terminator.
            StringBuilder country = new StringBuilder(5);
            StringBuilder language = new StringBuilder(5);
            StringBuilder localeValue = new StringBuilder(50);

            GetLocaleInfo(defaultLocale, 0x005a, language, language.Capacity);
            GetLocaleInfo(defaultLocale, 0x0059, country, country.Capacity);
            GetLocaleInfo(defaultLocale, 0x1001, localeValue, localeValue.Capacity);
            if (country.ToString().Contains("nb")) //nb means norwegian "BokmÃ¥l" that is equal to "no" country code
            {
                country = new StringBuilder("no");
            }
            // Joins the country buffer first, then the language buffer, with an underscore.
            return String.Format("{0}_{1}", country.ToString(), language.ToString()).ToString();
        }
        /// <summary>
        /// Check that file path is an unc path or mapped drive location.
        /// </summary>
        /// <param name="filePath">file path to check.</param>
        /// <returns>true if the file path is in unc format or mapped drive location or else false.</returns>  
        public static bool IsNetworkPath(string filePath)
        {
            char driveLetter;

            /* Checking unc path */
            if (filePath.StartsWith(@"\\"))
            {
                return true;
            }
            else
            {
                // filePath must be non-empty, because an empty string throws here.
                driveLetter = filePath[0];
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    if (drive.Name[0] == driveLetter)
                    {
                        // The first drive whose name starts with the same character decides the
                        // result. If no drive matches, the method falls through to false.
                        return drive.DriveType == DriveType.Network;
                    }
                }
            }

            return false;
        }
    }
}
