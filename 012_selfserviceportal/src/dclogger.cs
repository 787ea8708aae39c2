/*
 * Static file logger that writes timestamped lines to logs\dcselfServicePortal.log under the agent
 * path, gated by a numeric level. initialize must run first: until it succeeds, enable_logging
 * stays false and every log call writes nothing. The level defaults to 2 and can be replaced by
 * the DCAgentLogLevel registry value, and a shared lock serializes writes across threads.
 */
using System;
using System.IO;
using Microsoft.Win32;


namespace selfserviceportal
{
    static class dclogger
    {
        /// <summary>
        /// Thresholds are 1 or more for ErrorLog, 2 for InfoLog and 3 for DebugLog. At the default
        /// of 2, error and info lines are written and debug lines are dropped.
        /// </summary>
        static int loggerlevel = 2;
        public static StreamWriter logger;
        static bool enable_logging;
        static object writeLock = new object();
        public static string Dcagent_regpath;
      
        public static void initialize()
        {
            try
            {
                // The writer is created before the directory check. If the log file can't be
                // opened, the constructor throws and the catch skips the rest, so logging stays
                // disabled with the default level.
                logger = new StreamWriter(global_data.gv_agent_path+ @"\logs\dcselfServicePortal.log", true);
                logger.AutoFlush = true;
                if (Directory.Exists(global_data.gv_agent_path))
                {
                    enable_logging = true;
                }else
                    { enable_logging = false; }

                if (System.Environment.Is64BitOperatingSystem)
                {
                    Dcagent_regpath = @"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent";
                }
                else
                {
                    Dcagent_regpath = @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent";
                }

                using (RegistryKey dckey = Registry.LocalMachine.OpenSubKey(Dcagent_regpath))
                {
                    if (dckey != null)
                    {
                        Object levelObj = dckey.GetValue("DCAgentLogLevel");
                        if (levelObj != null)
                        {
                            // A value such as 3 turns on debug output. A non-numeric value throws,
                            // the catch below swallows it, and the previous level stays.
                            loggerlevel = Convert.ToInt32(levelObj.ToString());
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    
        public static void ErrorLog(string inputstring)
        {
            if (loggerlevel >= 1 && enable_logging)
            {
                lock (writeLock)
                {
                    logger.WriteLine(DateTime.Now.ToString() + "     " + inputstring);
                }
            }
        }

        public static void InfoLog(string inputstring)
        {
            if (loggerlevel >= 2 && enable_logging)
            {
                lock (writeLock)
                {
                    logger.WriteLine(DateTime.Now.ToString() + "     " + inputstring);
                }
            }
        }


        public static void DebugLog(string inputstring)
        {
            if (loggerlevel >= 3 && enable_logging)
            {
                lock (writeLock)
                {
                    logger.WriteLine(DateTime.Now.ToString() + "     " + inputstring);
                }
            }
        }

        /// <summary>
        /// Writes each row as its column values joined with commas, at debug level, or "Not
        /// Available" for a table with no rows.
        /// </summary>
        public static void writeDataTable(System.Data.DataTable table)
        {
            if (table.Rows.Count > 0)
            {
                foreach (System.Data.DataRow dr in table.Rows)
                {
                    bool firstColumn = true;
                    string rowData = null;

                    foreach (System.Data.DataColumn dc in table.Columns)
                    {
                        if (!firstColumn)
                            rowData += ",";

                        rowData += dr[dc].ToString();
                        firstColumn = false;
                    }

                    dclogger.DebugLog(rowData);
                    rowData = "";
                }
            }
            else
                dclogger.DebugLog("Not Available");
        }
    }
}
