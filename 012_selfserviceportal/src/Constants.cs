/*
 * Holds integer codes for Windows releases, numbered from 0 upward from oldest to newest so they
 * can be compared, with -1 for an unrecognised system and a build-number threshold.
 */
namespace selfserviceportal
{
    static class Constants
    {
        // Operating System
        public const int WINDOWS_2000 = 0;
        public const int WINDOWS_XP = 1;
        public const int WINDOWS_VISTA = 2;
        public const int WINDOWS_7 = 3;
        public const int WINDOWS_8 = 4;
        public const int WINDOWS_8_1 = 5;
        public const int WINDOWS_10 = 6;
        public const int WINDOWS_LATEST = 7;
        public const int UNKNOWN_OS = -1;
        //WS server 2016/Windows 10 version 1703 
        public const int WINDOWS_CREATOR_BUILD = 15063;
    }
}
