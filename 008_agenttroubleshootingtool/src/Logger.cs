/*
 * Writes the troubleshooting tool's text log, placing it under the agent install directory read
 * from the registry or, failing that, in a public documents folder. InitiateLogging must run
 * first: it resolves the paths, reads the debug level, opens the shared StreamWriter and sets
 * enable_logging, which USERMSG and DEBUGMSG check under one lock before writing. CheckLogsize
 * measures the current log and, above 2 MB, calls rotateATTLog, which shifts numbered copies and
 * then truncates and reopens the live file. close flushes and releases the writer.
 */
using System;
using System.IO;
using System.Threading;

namespace agent_troubleshooting_tool
{
    internal static class Logger
    {
        public static string AgentLogPath = null;
        public static string InstalledDir = null;
        public static string PublicLogPath = null;
        public static string publicDocumentsPath = null;
        public static StreamWriter logger;
        public static bool enable_logging = false;
        public static bool Debuglogs_enabled = false;
        private static readonly Object lockObj = new Object();
        public static string CurrentLogPath = null;
        /// <summary>
        /// Debug output is switched on only when the registry log level reads exactly "3". A
        /// missing value falls back to the "0" default argument, and any read failure turns debug
        /// logging off.
        /// </summary>
        public static void CheckIfDebugenabled()
        {
            try
            {
                String keyPath = "SOFTWARE\\ZenvaTix\\DesktopCentral\\DCAgent";
                uint BUFFERSIZE = 512;
                String loglevel = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, keyPath, "DCAgentLogLevel", "0", BUFFERSIZE);
                if (loglevel.Equals("3"))
                {
                    Debuglogs_enabled = true;
                }
            }
            catch (Exception)
            {
                Debuglogs_enabled = false;
            }
        }
        /// <summary>
        /// SetAgentFolderLogPath must run before the Directory.Exists check, because InstalledDir
        /// stays null until then. Directory.Exists(null) returns false, so nothing would be opened.
        /// If the install directory is missing, no exception occurs and logging stays disabled with
        /// no fallback.
        /// </summary>
        public static void InitiateLogging()
        {
            try
            {
                SetAgentFolderLogPath();
                CheckIfDebugenabled();
                if (Directory.Exists(InstalledDir))
                {
                    if (global_data.isSystemProcess)
                    {
                        // Returning early on an empty path leaves enable_logging false, so every
                        // later USERMSG call writes nothing.
                        if (String.IsNullOrEmpty(AgentLogPath))
                        {
                            return;
                        }
                        // The writer opens in append mode, so earlier runs' lines are kept until
                        // CheckLogsize rotates the file.
                        logger = new StreamWriter(AgentLogPath, true); 
                    }//process is user level. Because user agent can't create file level under installdir/logs directory
                    else
                    {
                        SetpublicFolderLogPath();
                        if (String.IsNullOrEmpty(PublicLogPath))
                        {
                            return;
                        }
                        logger = new StreamWriter(PublicLogPath, true);

                    }
                    // AutoFlush pushes each line to disk without an explicit close. enable_logging
                    // is set only after the writer exists, so the write methods never see it true
                    // with a null writer here.
                    logger.AutoFlush = true;
                    enable_logging = true;
                    logger.WriteLine("Log open time :" + DateTime.Now);
                }
            }
            catch (Exception e)
            {
                // This fallback runs when opening the chosen file throws, for example on access
                // denied. It retries the public path. If PublicLogPath came back null, the
                // StreamWriter constructor throws and logging is disabled. The original error is
                // logged once the fallback writer is open.
                try
                {
                    SetpublicFolderLogPath();
                    logger = new StreamWriter(PublicLogPath, true);
                    logger.AutoFlush = true;
                    enable_logging = true;
                    logger.WriteLine("Log open time :" + DateTime.Now);
                    USERMSG("InitiateLogging: Exception occured" + e.Message);
                }
                catch (Exception)
                {
                    enable_logging = false;
                }

            }

        }
        /// <summary>
        /// The paths are built by plain concatenation, so the registry value must end with a
        /// backslash. For example, "C:\Agent\" gives "C:\Agent\logs\TroubleshootingTool.log". If
        /// the value is empty, the path fields keep whatever values they had before.
        /// </summary>
        public static void SetAgentFolderLogPath()
        {
            try
            {
                String keyPath = "SOFTWARE\\ZenvaTix\\DesktopCentral\\DCAgent";
                uint BUFFERSIZE = 512;
                InstalledDir = NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, keyPath, "DCAgentInstallDir", "", BUFFERSIZE);
                global_data.installation_path = InstalledDir;
                if(!String.IsNullOrEmpty(InstalledDir))
                {
                    CurrentLogPath = InstalledDir + "logs\\";
                    global_data.installation_path = InstalledDir;
                    global_data.logFolder_path = InstalledDir + "logs\\";
                    AgentLogPath = InstalledDir + "logs\\TroubleshootingTool.log";

                }
             }
            catch (Exception) 
            {
                // dont log anything because the Logger is not yet open
 
            }
        }
        /// <summary>
        /// Creates the UEMS_Agent folder under the common documents folder when it is missing. It
        /// also repoints CurrentLogPath there, so CheckLogsize and rotateATTLog then act on the
        /// public log. On failure PublicLogPath becomes null, which callers treat as having no log.
        /// </summary>
        public static void SetpublicFolderLogPath()
        {
            try
            {
                publicDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments); 
                if (!Directory.Exists(publicDocumentsPath + "\\UEMS_Agent"))
                {
                    Directory.CreateDirectory(publicDocumentsPath + "\\UEMS_Agent");
                }
                PublicLogPath = publicDocumentsPath + "\\UEMS_Agent\\TroubleshootingTool.log";
                CurrentLogPath = publicDocumentsPath + "\\UEMS_Agent\\";
            }
            catch (Exception)
            {
                PublicLogPath = null;
            }
        }
        
        /// <summary>
        /// Lines take the form "[ time ] [thread id] [INFO] message". args go through WriteLine's
        /// composite formatting only when present, so braces in a message without args are written
        /// literally. The lock serializes writes to the shared writer, and any exception, including
        /// a bad format string, is swallowed.
        /// </summary>
        public static void USERMSG(string Msg, params Object[] args)
        {
            int tid = 0;
            tid = Thread.CurrentThread.ManagedThreadId;
            try
            {
				lock (lockObj)
				{
                    tid = Thread.CurrentThread.ManagedThreadId;
					if (enable_logging)
					{
						if (args != null && args.Length > 0)
						{
							logger.WriteLine("[ " + DateTime.Now + " ] [" + tid + "] [INFO] " + Msg, args);
						}
						else
						{
							logger.WriteLine("[ " + DateTime.Now + " ] [" + tid + "] [INFO] " + Msg);
						}
					}
				}
            }
            catch(Exception){}

        }
        /// <summary>
        /// Same format and locking as USERMSG with a [DEBUG] tag. It writes only when both logging
        /// and the debug level are enabled.
        /// </summary>
        public static void DEBUGMSG(string DebugMsg, params Object[] args)
        {
            int tid = 0;
            try
            {
				lock (lockObj)
				{
                    tid = Thread.CurrentThread.ManagedThreadId;
					if (enable_logging && Debuglogs_enabled)
					{
						if (args != null && args.Length > 0)
						{
							logger.WriteLine("[ " + DateTime.Now + " ] [" + tid + "] [DEBUG] " + DebugMsg, args);
						}
						else
						{
							logger.WriteLine("[ " + DateTime.Now + " ] [" + tid + "] [DEBUG] " + DebugMsg);
						}
					}
				}
            }
            catch(Exception){}
        }
        /// <summary>
        /// enable_logging is left unchanged here. Once logger is null, later write calls throw
        /// inside their try blocks and write nothing.
        /// </summary>
        public static void close()
        {
            try
            {
                if (logger != null)
                {
                    logger.Flush();
                    logger.Close();
                    logger.Dispose();
                    logger = null;
                }
            }
            catch (Exception) { }

        }
        /// <summary>
        /// With autoRotateLogsMax at 3, the loop runs i = 1 and then i = 0.
        /// TroubleshootingTool1.log is copied over TroubleshootingTool2.log and deleted. Then the
        /// live TroubleshootingTool.log is copied to TroubleshootingTool1.log. The live file is
        /// never deleted; it is truncated to zero bytes and reopened.
        /// </summary>
        public static void rotateATTLog()
        {
            USERMSG("Rotating log file");
            int autoRotateLogsMax = 3;
            string logFileName = "TroubleshootingTool";
            string srcFile = CurrentLogPath;
            string destFile = CurrentLogPath;
            bool shifFile1to0 = false;
            
            try
            {
                // Going from the highest number down moves each file up before its old slot is
                // refilled.
                for (int i = autoRotateLogsMax - 2; i >= 0; i--)
                {
                    USERMSG("i value :" + i); 
                    if (i > 0)
                    {
                        srcFile = CurrentLogPath + logFileName + i.ToString() + ".log";

                    }
                    else
                    {
                        srcFile = CurrentLogPath + logFileName + ".log";
                        shifFile1to0 = true;
                    }
                    USERMSG("Src file name to rotate files: " + srcFile);
                    if (File.Exists(srcFile))
                    {
                        destFile = CurrentLogPath + logFileName + (i + 1).ToString() + ".log";
                        USERMSG("Rotating ATT logs : Srcfile : {0} to Destfile : {1} ", srcFile, destFile);
                        File.Copy(srcFile, destFile, true);
                        USERMSG("Rotating ATT logs : File copied successfully");
                        if (!shifFile1to0)
                        {
                            File.Delete(srcFile);
                        }
                        else
                        {
                            // The writer is closed first so its open handle does not conflict with
                            // the File.Open used for truncation.
                            logger.Close();

                            //resize the file (File size can be reduced) 
                            using (FileStream fs = File.Open(srcFile, FileMode.OpenOrCreate, FileAccess.Write))
                            {
                                fs.SetLength(0);
                            }
                            try
                            {
                                logger = new StreamWriter(srcFile, true);
                                logger.AutoFlush = true;
                            }
                            catch (Exception)
                            {
                                // If reopening fails, logging is turned off rather than left
                                // pointing at a closed writer.
                                enable_logging = false;
                            }
                               
                            USERMSG("File content reset to 0 bytes successfully.");
                        }
                        USERMSG("Rotating ATT logs :The file {0} deleted successfully ", srcFile);
                    } 
                }
            }
            catch (Exception e)
            {
                // On any failure, the live log under CurrentLogPath is deleted by its fixed name.
                USERMSG("Logger:rotateATTLog -> exception occured : {0} ", e.Message);
                File.Delete(CurrentLogPath + "TroubleshootingTool.log");
            }
        }
        /// <summary>
        /// Bytes become megabytes by dividing by 1024 twice. For example, 3,145,728 bytes gives
        /// 3072 KB and then 3.0 MB, which exceeds 2 and triggers rotation. A missing file leaves
        /// f_size at 0, so nothing rotates. The check uses CurrentLogPath, so it looks in whichever
        /// folder was set last.
        /// </summary>
        public static void CheckLogsize()//Allowing maximum file size as 2MB
        {
            DEBUGMSG("Inside check log size");
            string filename = null;
            long length = 0;
            double f_size = 0;
            try
            {
                filename = CurrentLogPath + "TroubleshootingTool.log";
                if (File.Exists(filename))
                {
                    FileInfo info = new FileInfo(filename);
                    length = info.Length;
                    USERMSG("File size in bytes :" + length);
                    float fileSizeInKb = length / 1024f;
                    USERMSG("File size in kb :" +fileSizeInKb);
                    f_size = (float)fileSizeInKb / 1024f;
                }
                USERMSG("FIle size -> {0} is {1}", filename, f_size);
                if (f_size > 2)
                {
                    rotateATTLog();
                }
            }
            catch (Exception e)
            {
                USERMSG("Logger:CheckLogsize -> exception occured : {0} ", e.Message);
            }
        }
    }
}
