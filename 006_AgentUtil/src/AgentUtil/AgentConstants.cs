/*
 * Holds the agent's shared constants: two enums of numeric message codes, one for messages to the
 * agent service and one for tray icon messages, plus the names of registry values, log files and
 * executables. The class has no instance state, so every member is reached through the class name.
 * The enum values are written in hexadecimal, so a logged decimal code has to be converted before
 * it can be matched here.
 */
using System;

namespace AgentUtil
{
    class AgentConstants
    {
        #region Public Enum Declartions.
        /// <summary>
        /// Codes sent to the agent service, e.g. 0x0086 is 134 and 0x00D3 is 211.
        /// Temporary_Access_Apply here is 0xD1 while the tray enum's member of the same name is
        /// 0x65, so a value must never be cast from one enum to the other.
        /// </summary>
        public enum StatusCodeToAgentService
        {
            Refresh_Policy_Message =                    0X0086,
            Archive_Log =                               0X0095,
            Temporary_Access_Apply =                    0x00D1,
            Temporary_Access =                          0X00D3
        }

        /// <summary>
        /// General tray messages sit at low values with gaps (0x02, 0x03 and others are unused
        /// here), while the six temporary access results run consecutively from 0x65 to 0x6A, that
        /// is 101 to 106.
        /// </summary>
        public enum TrayIconMessage
        {
            Process_Configuration =                             0x01,
            Set_TrayIcon_Status =                               0x04,
            Archive_Logs_Completed =                            0x07,
            Update_TrayIcon_Options =                           0x0A,
            Show_Device_Alert_Notification =                    0x0B,
            Temporary_Access_Apply =                            0x65,
            Temporary_Access_Apply_ByOndemand =                 0x66,
            Temporary_Access_Computer_Mismatch =                0x67,
            Temporary_Access_Already_Applied =                  0x68,
            Temporary_Access_Expired =                          0x69,
            Temporary_Access_Revoked =                          0x6A
        }
        #endregion

        #region RegistrationConstants
        /// <summary>
        /// These are registry value names, not the values themselves, so each must match the name
        /// under which the value was written for a lookup to find it.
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
        #endregion

        #region Agent Exe File and Log File Names.
        /// <summary>
        /// Bare file names with no directory, so a folder has to be joined to them before use; most
        /// carry the ues_ prefix, but the temporary access UI log does not.
        /// </summary>
        public static string LOG_AGENTTRAYICON = "ues_AgentTrayIcon.log";
        public static string LOG_DEVICE_NOTIFICATION_ALERT = "ues_DeviceNotificationAlert.log";
        public static string LOG_DEVICE_TEMPORARY_ACCESS = "ues_DeviceTempAccess.log";
        public static string LOG_FILE_SHADOW = "ues_FileShadow.log";
        public static string LOG_BITLOCKER = "ues_BitLockerMgmt.log";
        public static string LOG_ENC_MGR = "ues_EncryptionManager.log";
        public static string LOG_DEVICE_TEMPORARY_ACCESS_UI = "smpTemporaryAccessUI.log";
        /// <summary>
        /// Executable file names, likewise without a path.
        /// </summary>
        public static string EXE_DEVICE_TEMPORARYACCESS = "uesDeviceTempAccess.exe";
        public static string EXE_DC_UPLOAD = "dcupload.exe";
        #endregion
    }
}
