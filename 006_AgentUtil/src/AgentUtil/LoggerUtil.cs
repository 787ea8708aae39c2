/*
 * Writes timestamped, level-tagged lines to one log file that is shared by threads and by other
 * processes, and rolls that file into numbered copies once it grows past a size limit. initialize
 * must run first: it creates the log directory, turns writing on, builds the file path from the
 * configured directory and name, reads the configured level, and rotates an oversized file before
 * the first line is written. DebugLog, InfoLog and ErrorLog each format the message, check the
 * level and the enabled flag, then append under an in-process lock and a named system mutex.
 * uninitialize writes a last line and turns writing off.
 */
using System;
using System.Threading;
using System.IO;

namespace AgentUtil
{
    /// <summary>
    /// Holds all its state in static fields, so every caller in the process shares one log file,
    /// one level and one lock.
    /// </summary>
    class LoggerUtil
    {
        /// <summary>
        /// Full path of the log file, set by initialize by joining the configured directory and
        /// file name.
        /// </summary>
        private static string logFilePath = null;
        /// <summary>
        /// Threshold checked by each write method: DEBUG is written at 1 or below, INFO at 2 or
        /// below, and ERROR at 3 or below. With the default of 2, INFO and ERROR lines go out and
        /// DEBUG lines are dropped; at 4 or above nothing is written.
        /// </summary>
        private static int loggerlevel = 2;
        /// <summary>
        /// Serialises writers and rotation inside this process; the named mutexes do the same job
        /// across processes.
        /// </summary>
        private static Object writeLock = new Object();

        /// <summary>
        /// The rotation loop in RotateLog starts from logFileCount - 1.
        /// </summary>
        public static int logFileCount = 5;
        /// <summary>
        /// 1 &lt;&lt; 21 = 2,097,152 bytes; RotateLog rolls the file only when its length is
        /// strictly greater than this.
        /// </summary>
        public static uint logFileSize = (1 << 21); // 2MB

        /// <summary>
        /// Set only by initialize, when the log directory exists, and cleared by uninitialize;
        /// while it is false every write method returns without touching the file.
        /// </summary>
        private static bool enable_logging = false;

        /// <summary>
        /// Setting this changes the threshold at once for all threads; initialize overwrites it
        /// with the configured level.
        /// </summary>
        public static int loglevel { get => loggerlevel; set => loggerlevel = value; }

        /// <summary>
        /// Builds the line timestamp as day-month-year then hour.minute.second.millisecond, with
        /// two-digit fields and a three-digit millisecond part; on a formatting failure it falls
        /// back to the default DateTime text.
        /// </summary>
        private static string DateTimeAsString()
        {
            string strDateLine;

            try
            {
                strDateLine = string.Format("{0:00}-{1:00}-{2:00} {3:00}.{4:00}.{5:00}.{6:000}", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught : {0}\n{1}", e.Message, e.StackTrace);
                strDateLine = DateTime.Now.ToString();
            }

            return strDateLine;
        }

        /// <summary>
        /// A message that is no format string (a brace in a file name or an exception text) is
        /// written as it is, followed by its arguments.
        /// </summary>
        private static string FormatMessage(string format, object[] args)
        {
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                // Fallback text is the raw format plus each argument after a space, e.g. format
                // "open {x" with arguments 7 and "a" gives "open {x 7 a".
                return format + " " + string.Join(" ", args);
            }
        }

        /// <summary>
        /// The message is formatted before the level check, so the formatting work is done even for
        /// lines that are dropped.
        /// </summary>
        public static void DebugLog(string format, params object[] args)
        {
            DebugLog(FormatMessage(format, args));
        }

        public static void DebugLog(string inputstring)
        {
            string logstr;

            // The lock and mutex are taken only for lines that will actually be written.
            if (loggerlevel <= 1 && enable_logging)
            {
                lock (writeLock)
                {
                    // Line layout is [ timestamp ] [ thread id ] [ DEBUG ] message, ended by a
                    // newline.
                    logstr = "[ " + DateTimeAsString() + " ] [ " + AppDomain.GetCurrentThreadId() + " ] [ DEBUG ] " + inputstring + "\n";
                    // Named after the log file, so every process using the same file name waits on
                    // the same system mutex before appending; a new handle is opened for each line
                    // and disposed after it.
                    Mutex allowOnlyOneApptoWrite = new Mutex(false, GlobalVariables.logFileName);
                    using (allowOnlyOneApptoWrite)
                    {
                        allowOnlyOneApptoWrite.WaitOne();
                        try
                        {
                            System.IO.File.AppendAllText(logFilePath, logstr);
                        }
                        finally
                        {
                            // Released in finally so that a failing append does not leave other
                            // processes blocked; the exception itself is not caught and reaches
                            // the caller.
                            allowOnlyOneApptoWrite.ReleaseMutex();
                        }
                    }
                }
            }
        }

        public static void ErrorLog(string format, params object[] args)
        {
            ErrorLog(FormatMessage(format, args));
        }

        public static void ErrorLog(string inputstring)
        {
            string logstr;

            // ERROR lines pass at any level up to 3, so they are the last to be silenced.
            if (loggerlevel <= 3 && enable_logging)
            {
                lock (writeLock)
                {
                    logstr = "[ " + DateTimeAsString() + " ] [ " + AppDomain.GetCurrentThreadId() + " ] [ ERROR ] " + inputstring + "\n";
                    Mutex allowOnlyOneApptoWrite = new Mutex(false, GlobalVariables.logFileName);
                    using (allowOnlyOneApptoWrite)
                    {
                        allowOnlyOneApptoWrite.WaitOne();
                        try
                        {
                            System.IO.File.AppendAllText(logFilePath, logstr);
                        }
                        finally
                        {
                            allowOnlyOneApptoWrite.ReleaseMutex();
                        }
                    }
                }
            }
        }

        public static void InfoLog(string format, params object[] args)
        {
            InfoLog(FormatMessage(format, args));
        }

        public static void InfoLog(string inputstring)
        {
            string logstr;

            // INFO passes at the default level of 2.
            if (loggerlevel <= 2 && enable_logging)
            {
                lock (writeLock)
                {
                    logstr = "[ " + DateTimeAsString() + " ] [ " + AppDomain.GetCurrentThreadId() + " ] [ INFO ] " + inputstring + "\n";
                    Mutex allowOnlyOneApptoWrite = new Mutex(false, GlobalVariables.logFileName);
                    using (allowOnlyOneApptoWrite)
                    {
                        allowOnlyOneApptoWrite.WaitOne();
                        try
                        {
                            System.IO.File.AppendAllText(logFilePath, logstr);
                        }
                        finally
                        {
                            allowOnlyOneApptoWrite.ReleaseMutex();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Must run before any line can be written, because it is the only place that turns logging
        /// on and sets the file path.
        /// </summary>
        public static void initialize()
        {
            try
            {
                if (Directory.Exists(GlobalVariables.logFilePath) == false)
                {
                    Directory.CreateDirectory(GlobalVariables.logFilePath);
                }

                // Re-checked after the create attempt rather than assumed, so logging is on only
                // when the directory is really there.
                if (Directory.Exists(GlobalVariables.logFilePath) == true)
                {
                    enable_logging = true;
                }
                else
                {
                    enable_logging = false;
                }

                // Plain concatenation: the configured directory must end with a path separator, or
                // the file name is glued onto the last folder name.
                logFilePath = GlobalVariables.logFilePath + GlobalVariables.logFileName;
                loggerlevel = GlobalVariables.agentLogLevel;
                // Rotation runs before the start message, so that message opens a fresh file when
                // the old one was oversized.
                RotateLog();
                InfoLog("Started Logging Engine.");
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught while initializing the log : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Rolls the log once it exceeds logFileSize, holding the in-process lock and a second
        /// named mutex ("FileRotate" plus the file name). Worked case with file name "agent.log"
        /// and the default count 5: the loop visits 4, 3, 2, 1; agent4.log is deleted, agent3,
        /// agent2 and agent1 move to 4, 3 and 2, the live file becomes agent1.log, and an empty
        /// agent.log is created.
        /// </summary>
        public static void RotateLog()
        {
            try
            {
                lock (writeLock)
                {
                    // With no file yet there is nothing to rotate.
                    if (File.Exists(logFilePath) == false)
                    {
                        return;
                    }
                    FileInfo fi = new FileInfo(logFilePath);
                    // Log File Size greater than 2 MB
                    if (fi.Length > logFileSize)
                    {
                        // Make logfiles
                        Mutex allowOnlyOneApptoWrite = new Mutex(false, "FileRotate" + GlobalVariables.logFileName);
                        using (allowOnlyOneApptoWrite)
                        {
                            allowOnlyOneApptoWrite.WaitOne();
                            try
                            {
                                // Copy names use the text before the first dot of the file name,
                                // so "agent.log" yields "agent1.log" and so on, always with a
                                // ".log" extension.
                                string[] strsplit = GlobalVariables.logFileName.Split('.');
                                string src, dest;

                                for (int i = logFileCount - 1; i >= 1; i--)
                                {
                                    src = fi.DirectoryName + "\\" + strsplit[0] + i + ".log";
                                    dest = fi.DirectoryName + "\\" + strsplit[0] + (i + 1) + ".log";

                                    if (File.Exists(src) == true)
                                    {
                                        // The cases are tied to the fixed numbers 4 to 1 rather
                                        // than to logFileCount; copy 4 is dropped to free its name
                                        // for copy 3.
                                        if (i == 4)
                                        {
                                            File.Delete(src);
                                        }

                                        // Shifting from the highest index down frees each
                                        // destination name before it is used.
                                        if ((i == 3) || (i == 2) || (i == 1))
                                        {
                                            File.Move(src, dest);
                                        }
                                    }
                                }

                                File.Move(logFilePath, fi.DirectoryName + "\\" + strsplit[0] + 1 + ".log");

                                // Recreates the live file empty, so the next append starts a new
                                // log.
                                FileStream fsx = new FileStream(logFilePath, FileMode.Create, FileAccess.ReadWrite);
                                fsx.Close();
                            }
                            finally
                            {
                                // Released also when a move fails, so other writers can rotate.
                                allowOnlyOneApptoWrite.ReleaseMutex();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are printed to the console and not rethrown, so initialize still goes
                // on to write its start line.
                Console.WriteLine("Exception caught while rotating the log : {0}\n{1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Writes the stop line while logging is still on, then turns writing off; the file path
        /// and level are kept.
        /// </summary>
        public static void uninitialize()
        {
            try
            {
                InfoLog("Stopped Logging Engine.");
                enable_logging = false;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
        }
    }
}
