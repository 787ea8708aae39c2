using System;
using AgentUtil;

namespace BitlockerMgmt
{
    /// <summary>
    /// The BitLocker manager that the agent runs headless: loads the policy, reads the TPM and
    /// the volumes' state and recovery keys, records errors in BitLocker_Info and saves it.
    /// </summary>
    class MainProgram
    {
        internal static BitLocker_Info bitLockerInfo = null;

        static void Main(string[] args)
        {
            GlobalVariables.Initialize();
            GlobalVariables.InitializeAgentVariables();
            GlobalVariables.logFilePath = GlobalVariables.agentDirectoryPath + @"logs\";
            GlobalVariables.logFileName = AgentConstants.LOG_BITLOCKER;
            LoggerUtil.initialize();

            try
            {
                Policy policy = Policy.LoadJSON();
                if (policy == null)
                {
                    LoggerUtil.ErrorLog("Main : No BitLocker policy to apply.");
                    LoggerUtil.uninitialize();
                    return;
                }
                policy.PrintPolicy();

                bitLockerInfo = BitLocker_Info.LoadJSON() ?? new BitLocker_Info();

                TpmHandler tpmHandler = new TpmHandler();
                tpmHandler.PrintTpmDetails();

                BitlockerHandler bitlockerHandler = new BitlockerHandler();
                bitlockerHandler.PrintDriveStatus();
                bitlockerHandler.LoadRecoveryKeyInformationList();
                bitlockerHandler.PrintRecoveryKeyInformationList();

                bitLockerInfo.SaveJSON();
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("Main : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            LoggerUtil.uninitialize();
        }

        /// <summary>
        /// The machine type stored with every volume; no value table exists for it, so it stays
        /// at DriveInformation's starting value (unknown).
        /// </summary>
        public static int CheckMachineType()
        {
            return (int)System.IO.DriveType.Unknown;
        }

        /// <summary>
        /// Logs a failed BitLocker call and records it in BitLocker_Info, which Main saves.
        /// </summary>
        public static void SendErrorToServer(ErrorType errorType, uint errorCode)
        {
            LoggerUtil.ErrorLog("SendErrorToServer : {0} : {1}", errorType, ErrorCodes.GetErrorDescription(errorCode));
            bitLockerInfo?.AddOrUpdateErrorDetails(errorType, errorCode);
        }
    }
}
