/*
 * Identifies the running Windows release and the system's install locale, and tells whether a path
 * points to a network location. GetCurrentOS maps the Environment.OSVersion major and minor
 * numbers onto the OS enum. IsWindowsVistaOrGreater compares against that result, so it depends on
 * the enum values rising with each release. GetOSLocale reads the install language from the
 * registry, parses it as a hexadecimal LCID, and asks kernel32's GetLocaleInfo for the ISO
 * language and country codes.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;

namespace AgentUtil
{ 
    class SystemUtil
    {
        /// <summary>
        /// Values increase in release order, which IsWindowsVistaOrGreater relies on. Unknown is 0,
        /// so it ranks below every release.
        /// </summary>
        public enum OS
        {
            Unknown = 0,
            WindowsXp = 1,
            WindowsVista = 2,
            Windows7 = 3,
            Windows8 = 4,
            Windows8_1 = 5,
            Windows10 = 6
        }

        private const uint LOCALE_SISO639LANGNAME = 0x59;
        private const uint LOCALE_SISO3166CTRYNAME = 0x5A;
        private const uint LOCALE_SENGLANGUAGE = 0x1001;
        
        [DllImport("kernel32.Dll")]
        private static extern int GetLocaleInfo(uint Locale, uint LCType, [Out] StringBuilder lpLCData, int cchData);

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int sscanf(string buffer, string format, ref int arg0);
        
        public static OS GetCurrentOS()
        {
			OS currentOS;
			try{			
	            var major = Environment.OSVersion.Version.Major;
				var minor = Environment.OSVersion.Version.Minor;
	
				// Any 5.x version with a minor number of 1 or more maps to WindowsXp, while 5.0
				// falls through to Unknown.
				if( major == 5 && minor >= 1 ){
					currentOS = OS.WindowsXp;
				}else if( major == 6 && minor == 0 ){
					currentOS = OS.WindowsVista;
				}else if( major == 6 && minor == 1 ){
					currentOS = OS.Windows7;
				}else if( major == 6 && minor == 2 ){
					currentOS = OS.Windows8;
				}else if (major == 6 && minor == 3) {
					currentOS = OS.Windows8_1;
				}else if (major == 10 && minor == 0) {
					currentOS = OS.Windows10;
				}else{
					currentOS = OS.Unknown;
				}
			}catch( Exception e ){				
				LoggerUtil.ErrorLog("Exception caught : " + e.Message + "\nStackTrace : " + e.StackTrace, "GetCurrentOS");
				currentOS = OS.Unknown;
			}
			return currentOS;			
        }

        // Vista以降のシステム上で稼働してしているか確認
        public static bool IsWindowsVistaOrGreater()
        {
            var currentOS = GetCurrentOS();
			// Unknown counts as below Vista, so any version not matched in GetCurrentOS, including
			// a newer one, returns false.
			if (currentOS < OS.WindowsVista)
            {
                return false;
            }
            return true;
        }
        
        // OSロケールを取得
        public static string GetOSLocale()
        {
            string systemLocale = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Nls\\Language").GetValue("InstallLanguage").ToString();
            // This default is kept when the registry value does not parse to a positive number.
            uint __lcid = 0x0409; //LCID of ENU

            int lcid = 0;
            // %X reads the string as hexadecimal, so "0409" becomes 0x409 (1033). When nothing
            // matches, sscanf leaves lcid at 0.
            sscanf(systemLocale, "%X", ref lcid);
            if (lcid > 0)
            {
                // The value is positive here, so this round-trip through a string converts it to
                // uint unchanged.
                __lcid = uint.Parse(lcid.ToString());
            }
            
            // A capacity of 5 fits a two- or three-letter ISO code plus the terminating null, and
            // the capacity is passed to GetLocaleInfo as the buffer size in characters.
            StringBuilder localeResult = new StringBuilder(5);
            StringBuilder countryResult = new StringBuilder(5);
            StringBuilder localeCodePage = new StringBuilder(50);

            GetLocaleInfo(__lcid, LOCALE_SISO3166CTRYNAME, countryResult, countryResult.Capacity);
            GetLocaleInfo(__lcid, LOCALE_SISO639LANGNAME, localeResult, localeResult.Capacity);
            GetLocaleInfo(__lcid, LOCALE_SENGLANGUAGE, localeCodePage, localeCodePage.Capacity);

            // ISO の NO はダイアログ文字列で NB になっているので変更
            if (localeResult.ToString().Contains("nb"))
            {
                // Any language code containing "nb" is replaced by "no" before formatting.
                localeResult = new StringBuilder("no");
            }
            
            // The result joins the language and country with an underscore, for example "en_US"
            // for LCID 0x0409.
            return string.Format("{0}_{1}", localeResult.ToString(), countryResult.ToString()).ToString();
        }
        
        // UNCパスか判定
        public static bool IsNetworkPath(string filePath)
        {
            // テキストがUNCパスの場合
            if (filePath.StartsWith(@"\\"))
            {
                return true;
            }
            
            // ネットワークドライブの場合
            char driveName = char.ToUpperInvariant(filePath[0]);
            // Otherwise, the first character is treated as a drive letter and compared
            // case-insensitively with each drive's first letter. The first matching drive decides
            // the result, and no match returns false. For example, "z:\data" is checked against
            // drive Z:.
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (char.ToUpperInvariant(drive.Name[0]) == driveName)
                {
                    return drive.DriveType == DriveType.Network;
                }
            }
            return false;
        }
    }
}
