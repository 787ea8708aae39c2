using System;
using System.IO;
using System.Threading;

namespace AgentUtil
{
    /// <summary>
    /// Appends timestamped lines to one log file. A process-local lock and a named mutex keep the
    /// writes in order across threads and processes.
    /// </summary>
    class LoggerUtil
    {
        /// <summary>
        /// This field holds the value of the file where the log has to be written into.
        /// </summary>
        static string logFilePath = null;

        /// <summary>
        /// This is an object used to lock the files during the write operation to achieve thread safety.
        /// </summary>
        static private Object writeLock = new Object();

        /// <summary>
        /// This field holds the loggerlevel which will be used to determine the logging range of the agent.
        /// </summary>
        static private int loggerlevel = 2;

        //
        // This field holds the value for number of log file to maintain.
        //
        public static int logFileCount = 5;

        //
        // This field holds the value of log file size to rollover log file.
        //
        public static uint logFileSize = 2 * 1024 * 1024; // Default 2 MB


        //
        // This fieldd to enable or disable logging, based on Global Setting
        // Default disabled
        //
        static bool enable_logging = false;

        //
        // This property will return/set logger level
        //
        public static int loglevel
        {
            get { return loggerlevel; }
            set { loggerlevel = value; }
        }

        /// <summary>
        /// Returns current time as string.
        /// </summary>
        /// <returns>A string containing the current time.</returns>
        static private string DateTimeAsString()
        {
            string retString;
            try
            {
                retString=string.Format("{0:00}-{1:00}-{2:00} {3:00}.{4:00}.{5:00}.{6:000}", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                retString = DateTime.Now.ToString();
            }
            return retString;
        }

        /// <summary>
        /// An overloaded method which takes the arguments and formats the input string with the given arguments.
        /// </summary>
        /// <param name="format">A format string containing the parameters to replace.</param>
        /// <param name="args">An array containing the replacement values to place in the format string.</param>
        static public void DebugLog(string format, params object[] args)
        {
            // Simple wrapper which parses the format and indexes to create final string.
            // Then calls the actual DebugLog(string inputstring) method.
            DebugLog(string.Format(format, args));
        }

        /// <summary>
        /// This method will log the given input string in the log file.
        /// </summary>
        /// <param name="inputstring">The string to be entered into the log file.</param>
        static public void DebugLog(string inputstring)
        {
            if (loggerlevel <= 1)
            {
                // Local scope variables
                string finalstring = "[ " + DateTimeAsString() + " ] [ " + AppDomain.GetCurrentThreadId().ToString() + " ] [ DEBUG ] " + inputstring + "\n";
                // Before initialize runs or after uninitialize, messages are formatted and then
                // dropped.
                if (enable_logging) {
                lock (writeLock) // Using a Lock so that the access to the files can be synchronized
                {
                    // The mutex is named after the log file, so every process writing the same
                    // file name shares it. If the append throws, the mutex is still released and the
                    // exception reaches the caller.
                    using (Mutex fileMutex = new Mutex(false, GlobalVariables.logFileName))
                    { 
                        fileMutex.WaitOne();
                        try
                        {
                            File.AppendAllText(logFilePath, finalstring);
                        }
                        finally
                        {
                            fileMutex.ReleaseMutex();
                        }
                    }
                }
            }
           }
        }

        /// <summary>
        /// An overloaded method which takes the arguments and formats the input string with the given arguments.
        /// </summary>
        /// <param name="format">A format string containing the parameters to replace.</param>
        /// <param name="args">An array containing the replacement values to place in the format string.</param>
        static public void ErrorLog(string format, params object[] args)
        {
            // Simple wrapper which parses the format and indexes to create final string.
            // Then calls the actual ErrorLog(string inputstring) method.
            ErrorLog(string.Format(format, args));
        }

        /// <summary>
        /// This method will log the given input string in the log file as an ERROR string.
        /// </summary>
        /// <param name="inputstring">The string to be entered into the log file.</param>
        static public void ErrorLog(string inputstring)
        {
            if (loggerlevel <= 3)
            {
                // Local scope variables
                string finalstring = "[ " + DateTimeAsString() + " ] "+ "[ "+ AppDomain.GetCurrentThreadId().ToString()+ " ]"+" [ ERROR ] " + inputstring + "\n";
                if (enable_logging) {
                lock (writeLock) // Using a Lock so that the access to the files can be synchronized
                {
                    using (System.Threading.Mutex fileMutex = new System.Threading.Mutex(false, GlobalVariables.logFileName))
                    {
                        fileMutex.WaitOne();
                        try
                        {
                            File.AppendAllText(logFilePath, finalstring);
                        }
                        finally
                        {
                            fileMutex.ReleaseMutex();
                        }
                    }
                }
               }
            }
        }

        /// <summary>
        /// An overloaded method which takes the arguments and formats the input string with the given arguments.
        /// </summary>
        /// <param name="format">A format string containing the parameters to replace.</param>
        /// <param name="args">An array containing the replacement values to place in the format string.</param>
        static public void InfoLog(string format, params object[] args)
        {
            InfoLog(string.Format(format, args));
        }

        /// <summary>
        /// This method will log the given input string in the log file.
        /// </summary>
        /// <param name="inputstring">The string to be entered into the log file.</param>
        static public void InfoLog(string inputstring)
        {
            if (loggerlevel <= 2)
            {
                // Local scope variables
                string finalstring = "[ " + DateTimeAsString() + " ] "+ "[ "+ AppDomain.GetCurrentThreadId().ToString()+ " ]"+" [ INFO ] " + inputstring + "\n";
                if (enable_logging) { 
                    lock (writeLock) // Using a Lock so that the access to the files can be synchronized
                {
                    using (System.Threading.Mutex fileMutex = new System.Threading.Mutex(false, GlobalVariables.logFileName))
                    {
                        fileMutex.WaitOne();
                        try
                        {
                            File.AppendAllText(logFilePath, finalstring);
                        }
                        finally
                        {
                            fileMutex.ReleaseMutex();
                        }
                    }
                }
            }
            }
        }

        /// <summary>
        /// A method which initializes the logfile and other parameters required for logging.
        /// </summary>
        static public void initialize()
        {
            try
            {
                // enable_logging depends on the directory existing after the create attempt. If
                // creation throws, the catch leaves logging disabled.
                if (!Directory.Exists(GlobalVariables.logFilePath))
                {
                    // We need to create the directories...
                    Directory.CreateDirectory(GlobalVariables.logFilePath);
                }

                if (Directory.Exists(GlobalVariables.logFilePath))
                {
                    enable_logging = true; // Allow only if log directory available
                }
                else 
                {
                    enable_logging = false;
                }

                // This is plain concatenation, so GlobalVariables.logFilePath must end with a path
                // separator.
                logFilePath = GlobalVariables.logFilePath + GlobalVariables.logFileName;

                loggerlevel = GlobalVariables.agentLogLevel;

                // Rotation runs only here, at start-up, so one run can grow the file past
                // logFileSize.
                RotateLog();
                
                InfoLog("Started Logging Engine.");
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught while initializing the log : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// This method will check the log file, and roll the log if the size of the log file exceeds beyond limit.
        /// The logs files are maintained as per logFileCount specified, when file count exceeds, it deletes the
        /// old files automatically. By default, it keeps 5 log files in rotation.
        /// </summary>
        static public void RotateLog()
        {
            try
            {
                lock (writeLock) // Using a Lock so that the access to the files can be synchronized
                {
                    // The process-local lock is taken first, then a separate named mutex guards
                    // rotation across processes.
                    if (!File.Exists(logFilePath))  return;

                    FileInfo fi = new FileInfo(logFilePath);

                    // For example, with the default limit the file rotates once it is larger than
                    // 2,097,152 bytes.
                    if (fi.Length > logFileSize)
                    {
                        using (System.Threading.Mutex fileMutex = new System.Threading.Mutex(false, "FileRotate" + GlobalVariables.logFileName))
                        {
                            fileMutex.WaitOne();
                            try
                            {
                                // Only the part before the first "." is used. For example, "agent.log"
                                // gives backups agent1.log to agent5.log.
                                string[] fileNameTokens = GlobalVariables.logFileName.Split('.');
                                                
                                // Backups are handled from highest to lowest so each rename goes to a
                                // free name.
                                for (int i = logFileCount - 1; i >= 1; i--)
                                {
                                    string newLogFullPath = fi.DirectoryName + "\\" + fileNameTokens[0] + i.ToString() + ".log";
                                    string targetLogFullPath = fi.DirectoryName + "\\" + fileNameTokens[0] + (i+1).ToString() + ".log";
                                
                                    if (File.Exists(newLogFullPath))
                                    {
                                        // The deletion and shift numbers are fixed at 4 and 1–3, so
                                        // they only follow logFileCount at its default of 5.
                                        if (i == 4) 
                                        {
                                            File.Delete(newLogFullPath); // Deleting the last file (5)
                                        } 
                                        if (i == 3 || i == 2 || i == 1)
                                        {
                                            File.Move(newLogFullPath, targetLogFullPath);
                                        }
                                    }
                                }

                                // The current log becomes backup 1, and an empty file is created in
                                // its place.
                                File.Move(logFilePath, fi.DirectoryName + "\\" + fileNameTokens[0] + "1.log");

                                FileStream fs = new FileStream(logFilePath, FileMode.Create, FileAccess.ReadWrite);
                                fs.Close();
                            }
                            finally
                            {
                                // Released also when a move fails, so other writers can rotate.
                                fileMutex.ReleaseMutex();
                            }
                        }

                    }

                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught while rotating the log : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// This method will write the stop message and disable the logging when 
        /// the application is about to exit.
        /// </summary>
        static public void uninitialize()
        {
            try
            {
                // Using the Information Log function to ensure that the message
                // is written to the opened log file.
                InfoLog("Stopped Logging Engine.");
                // Logging is turned off after this line, so the stop message is the last entry.
                enable_logging = false; // disable the logs.
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
    }
}
