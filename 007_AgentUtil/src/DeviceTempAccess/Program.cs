/*
 * Entry point: sets up global settings and logging, shows the main window modally until it closes,
 * logs any exception, then shuts the logger down.
 */
using System;
using AgentUtil;
using System.Windows;
namespace DeviceTempAccess
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            GlobalVariables.Initialize();
            GlobalVariables.SetUserLogFilePath();
            // The file name is set before LoggerUtil.initialize so logging starts in this tool's
            // own log file.
            GlobalVariables.logFileName = AgentUtil.AgentConstants.LOG_DEVICE_TEMPORARY_ACCESS;
            LoggerUtil.initialize();
            GlobalVariables.LoadGlobalVariablesJSON();
            try
            {
                using (MainWindow mainWindow = new MainWindow())
                {
                    mainWindow.ShowDialog();
                }
                LoggerUtil.InfoLog("Main : End of Application");
            }
            catch (Exception exc)
            {
                LoggerUtil.ErrorLog(string.Format("Main : Exception Caught : {0}\n{1}", exc.Message, exc.StackTrace));
            }

            LoggerUtil.uninitialize();
        }
    }
}
