using System;
using AgentUtil;

namespace AgentTrayIcon
{
    static class Program
    {
        /// <summary>
        /// Shows the agent details window: settings and log first, then the localized texts the
        /// window's labels take.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            GlobalVariables.Initialize();
            GlobalVariables.SetUserLogFilePath();
            GlobalVariables.logFileName = AgentConstants.LOG_AGENTTRAYICON;
            LoggerUtil.initialize();
            NativeUtil.Initialize();
            try
            {
                new MainWindow().ShowDialog();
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
