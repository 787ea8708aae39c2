/*
 * Writes timestamped lines to a log file under the agent path, filtered by a numeric level.
 * initialize must run first: it opens the file for appending with autoflush, turns logging on only
 * if the agent directory exists, and reads the level from the registry. ErrorLog, InfoLog and
 * DebugLog need a level of at least 1, 2 and 3 respectively, and they share one lock.
 * writeDataTable writes each table row as one comma-joined line through DebugLog.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.IO;
using Microsoft.Win32;

namespace selfserviceportal
{
    static class dclogger
    {
        /// <summary>
        /// Shared by all three log methods so that lines from different threads do not interleave
        /// on the single writer.
        /// </summary>
        private static Object writeLock = new Object();
        public static System.IO.StreamWriter logger;
        /// <summary>
        /// The default of 2 writes error and info lines but not debug lines, unless the registry
        /// value overrides it.
        /// </summary>
        private static int loggerlevel = 2;
        /// <summary>
        /// While this is false every log call does nothing, so calls made before initialize
        /// succeeds write nothing.
        /// </summary>
        private static bool enable_logging = false;
        public static string Dcagent_regpath;

        public static void initialize()
        {
            try
            {
                // If this constructor throws, for example because the logs folder is missing, the
                // catch swallows the error and logging stays disabled.
                logger = new System.IO.StreamWriter(global_data.gv_agent_path + "\\logs\\dcselfServicePortal.log", true);
                logger.AutoFlush = true;

                if (Directory.Exists(global_data.gv_agent_path))
                {
                    enable_logging = true;
                }
                else
                {
                    enable_logging = false;
                }

                // On 64-bit systems the agent's key is read through the Wow6432Node branch.
                if (Environment.Is64BitOperatingSystem)
                {
                    Dcagent_regpath = "SOFTWARE\\Wow6432Node\\ZenvaTix\\DesktopCentral\\DCAgent";
                }
                else
                {
                    Dcagent_regpath = "SOFTWARE\\ZenvaTix\\DesktopCentral\\DCAgent";
                }

                using (RegistryKey Dcagentregkey = Registry.LocalMachine.OpenSubKey(Dcagent_regpath))
                {

                    if (Dcagentregkey != null)
                    {
                        Object loggerlev = Dcagentregkey.GetValue("DCAgentLogLevel");
                        if (loggerlev != null)
                        {
                            // A value that is not an integer throws here, and the catch leaves the
                            // level at its default while logging stays enabled.
                            loggerlevel = Convert.ToInt32 (loggerlev.ToString());
                        }
                    }
                }


            }
            catch (Exception)
            {
            }
        }

        public static void ErrorLog(String inputstring)
        {
            if (loggerlevel >= 1 && enable_logging==true)
            {
                lock (writeLock)
                {
                    logger.WriteLine(System.DateTime.Now + "     " + inputstring);
                }
            }
        }

        public static void InfoLog(String inputstring)
        {
            if (loggerlevel >= 2 && enable_logging == true)
            {
                lock (writeLock)
                {
                    logger.WriteLine(System.DateTime.Now + "     " + inputstring);
                }
            }
        }

        public static void DebugLog(String inputstring)
        {
            if (loggerlevel >= 3 && enable_logging == true)
            {
                lock (writeLock)
                {
                    logger.WriteLine(System.DateTime.Now + "     " + inputstring);
                }
            }
        }

        public static void writeDataTable(DataTable table)
        {
            // An empty table is logged as a single "Not Available" line.
            if (table.Rows.Count > 0)
            {
                foreach (DataRow row in table.Rows)
                {
                    bool firstValue = true;
                    string li_output = null;
                    foreach (DataColumn column in table.Columns)
                    {
                        if (!firstValue)
                        {
                            li_output += ",";
                        }

                        // For example, a row holding 5 and "abc" becomes "5,abc".
                        li_output += row[column].ToString();
                        firstValue = false;
                    }

                    DebugLog(li_output);
                    li_output = "";
                }
            }
            else
            {
                DebugLog("Not Available");
            }

        }




    }
}
