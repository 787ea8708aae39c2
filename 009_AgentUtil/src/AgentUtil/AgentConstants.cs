/*
 * Holds shared names and codes as plain data: numeric codes for tray icon and temporary access
 * events, registry value names, log file names, executable names, and a second set of numeric
 * status codes. Nothing here runs on its own. Other code reads these members when it builds
 * registry lookups, log paths and messages. Keeping the names in one place means each reader of a
 * given registry value uses the same spelling.
 */
namespace AgentUtil
{
    class AgentConstants
    {   

        #region TrayIcon & TemporaryAccess
        /// <summary>
        /// Every member has an explicit value, so its numeric code stays fixed if members are
        /// reordered or new ones are inserted. The gaps between values are part of the code:
        /// members 101 to 106 form the temporary access group, and inserting a member must not
        /// reuse a number already taken.
        /// </summary>
        public enum TrayIconMessage
        {
            Process_Configuration = 1,
            Set_TrayIcon_Status = 4,
            Archive_Logs_Completed = 7,

            Update_TrayIcon_Options = 10,
            
            Show_Device_Alert_Notification = 11,

            Temporary_Access_Apply = 101,
            Temporary_Access_Apply_ByOndemand = 102,
            Temporary_Access_Computer_Mismatch = 103,
            Temporary_Access_Already_Applied = 104,
            Temporary_Access_Expired = 105,
            Temporary_Access_Revoked = 106

        }

        /// <summary>
        /// These are names of registry values, passed as the value name argument, not key paths.
        /// They are public static fields rather than const, so they are read at run time, and any
        /// code in the assembly could assign a different name to them.
        /// </summary>
        public static string REGVAL_AGENT_INSTALLED_DIR = "AgentInstallDir";
        public static string REGVAL_AGENT_SERVICE_NAME = "AgentServiceName";
        public static string REGVAL_AGENT_VERSION = "AgentVersion";
        public static string REGVAL_AGENT_LOG_LEVEL = "AgentLogLevel";
        public static string REGVAL_DC_AGENT_INSTALLED_DIR = "DCAgentInstallDir";
        public static string REGVAL_BASEPATH = "BasePath";
        public static string REGVAL_GV_JSON_PATH = "GlobalJsonPath";

        public static string REGVAL_SHOW_AGENTTRAYICON = "ShowAgentTrayIcon";
        public static string REGVAL_SHOW_CONFIG_MENU = "ShowConfigMenu";
        public static string REGVAL_SHOW_AGENTLOGS_MENU = "ShowAgentLogsMenu";
        public static string REGVAL_SHOW_TEMP_ACCESS = "ShowDeviceTempAccess";
        public static string REGVAL_TRAYICON_DATA = "TrayIconData";

        public static string REGVAL_SHOW_PROCESS_POLICY_BALLOON = "ShowProcessPolicyBalloon";
        public static string REGVAL_SHOW_APPLY_TEMP_ACCESS_BALLOON = "ShowDeviceTempAccessBalloon";

        public static string REGVAL_AGENT_RESOURCEID = "AgentResourceID";
        public static string REGVAL_COMPUTER_NAME = "LocalMachineName";

        public static string REGVAL_DOMAIN_NAME = "LocalDomainName";
        public static string REGVAL_CUSTOMER_ID = "CustomerId";
        public static string REGVAL_REMOTEOFFICE_ID = "RemoteofficeID";
        public static string REGVAL_SERVER_NAME = "ServerName";
        public static string REGVAL_SERVER_FLATNAME = "ServerFlatName";
        public static string REGVAL_SERVER_IPADDRESS = "ServerIPAddress";
        public static string REGVAL_SERVER_SECIPADDRESS = "ServerSecIPAddress";
        public static string REGVAL_SERVER_PORT = "ServerPort";
        public static string REGVAL_SERVER_SECUREPORT = "ServerSecurePort";
        public static string REGVAL_SERVER_PROTOCOL = "ServerProtocol";
        
        public static string REGVAL_AUTH_TOKEN = "AuthToken";
        public static string REGVAL_DYNAMIC_KEY = "DynamicKey";

        public static string REGVAL_SERVER_HASH_TIME = "ServerHashTime";

        /// <summary>
        /// These are bare file names with no directory part, so whatever uses them has to join them
        /// to a folder first.
        /// </summary>
        public static string LOG_AGENTTRAYICON = "ues_AgentTrayIcon.log";
        public static string LOG_DEVICE_NOTIFICATION_ALERT = "ues_DeviceNotificationAlert.log";
        public static string LOG_DEVICE_TEMPORARY_ACCESS = "ues_DeviceTempAccess.log";
        public static string LOG_FILE_SHADOW = "ues_FileShadow.log";
        public static string LOG_BITLOCKER = "ues_BitLockerMgmt.log";
        public static string LOG_ENC_MGR = "ues_EncryptionManager.log";
        public static string LOG_DEVICE_TEMPORARY_ACCESS_UI = "smpTemporaryAccessUI.log";

        /// <summary>
        /// Executable names are also bare, with no path; locating the file is left to the caller.
        /// </summary>
        public static string EXE_DEVICE_TEMPORARYACCESS = "uesDeviceTempAccess.exe";
        public static string EXE_DC_UPLOAD = "dcupload.exe";

        /// <summary>
        /// These codes do not coincide with TrayIconMessage values. For example, applying temporary
        /// access is 101 there and 209 here, so a value of one enum must not be cast to the other.
        /// </summary>
        public enum StatusCodeToAgentService
        {
            Refresh_Policy_Message = 134,
            Archive_Log = 149,
            Temporary_Access_Apply = 209,
            Temporary_Access = 211,
        }
        #endregion 
    }
}
