/*
 * Wraps whole-file reads and writes so that no I/O exception reaches the caller. Each method
 * brackets its work with debug log lines, catches any exception, logs its message and stack trace,
 * and carries on. Reads return String.Empty on failure, so a missing file and an empty file look
 * the same to the caller. Writes give no signal of failure at all. Some overloads take an explicit
 * Encoding; the others use the framework defaults.
 */
using System.IO;
using System.Text;
using System;

namespace AgentUtil
{
    class FileUtil
    {
        /// <summary>
        /// Reads through File.ReadAllText's default handling, which detects a byte order mark and
        /// otherwise decodes as UTF-8.
        /// </summary>
        public static String ConvertFileToString(String fileName)
        {
            // Stays String.Empty if the read throws, and that is what the caller then receives.
            String fileData = String.Empty;

            LoggerUtil.DebugLog("@@@ Inside ConvertStringToFile @@@");
            try
            {
                fileData = File.ReadAllText(fileName);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog(
                    "ConvertFileToString : Exception caught : {0}\n{1}",
                    e.Message,
                    e.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of ConvertStringToFile @@@");

            return fileData;
        }

        /// <summary>
        /// Gives the same result as ReadAllText below, but reads through a StreamReader with the
        /// given encoding. The using block disposes the reader even if ReadToEnd throws.
        /// </summary>
        public static String ConvertFileToString(String fileName, Encoding encoding)
        {
            String fileData = String.Empty;

            LoggerUtil.DebugLog("@@@ Inside ConvertFileToString @@@");
            try
            {
                using (StreamReader reader = new StreamReader(fileName, encoding))
                {
                    fileData = reader.ReadToEnd();
                        
                    reader.Close();
                }
                    
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog(
                    "ConvertFileToString : Exception caught : {0}\n{1}",
                    e.Message,
                    e.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of ConvertFileToString @@@");

            return fileData;
        }

        /// <summary>
        /// Takes the text first and the path second, the reverse of the Encoding overload. Swapped
        /// string arguments therefore compile without complaint. This StreamWriter constructor
        /// replaces any existing file and writes UTF-8 without a byte order mark.
        /// </summary>
        public static void ConvertStringToFile(String fileData, String fileName)
        {
            LoggerUtil.DebugLog("@@@ Inside ConvertStringToFile @@@");
            try
            {
                using (StreamWriter writer = new StreamWriter(fileName))
                {
                    writer.Write(fileData);

                    writer.Close();
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog(
                    "ConvertStringToFile : Exception caught : {0}\n{1}",
                    e.Message,
                    e.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of ConvertStringToFile @@@");
        }

        public static void ConvertStringToFile(String fileName, String fileData, Encoding encoding)
        {
            LoggerUtil.DebugLog("@@@ Inside ConvertStringToFile @@@");
            try
            {
                // The false argument selects overwrite rather than append, so afterwards the file
                // holds only fileData.
                using (StreamWriter writer = new StreamWriter(fileName, false, encoding))
                {
                    writer.Write(fileData);
                
                    writer.Close();
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog(
                    "ConvertStringToFile : Exception caught : {0}\n{1}",
                    e.Message,
                    e.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of ConvertStringToFile @@@");
        }

        /// <summary>
        /// Same contract as ConvertFileToString with an encoding: the decoded text, or String.Empty
        /// if anything throws.
        /// </summary>
        public static String ReadAllText(String fileName, Encoding encoding)
        {
            String fileData = String.Empty;

            LoggerUtil.DebugLog("@@@ Inside ReadAllText @@@");
            try
            {
                fileData =  File.ReadAllText(fileName, encoding);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog(
                    "ReadAllText : Exception caught : {0}\n{1}",
                    e.Message,
                    e.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of ReadAllText @@@");

            return fileData;
        }

        /// <summary>
        /// Creates the file or overwrites it. A failure is only logged: nothing is returned or
        /// rethrown.
        /// </summary>
        public static void WriteAllText(String fileName, String fileData, Encoding encoding)
        {
            LoggerUtil.DebugLog("@@@ Inside WriteAllText @@@");
            try
            {
                File.WriteAllText(fileName, fileData, encoding);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog(
                    "WriteAllText : Exception caught : {0}\n{1}",
                    e.Message,
                    e.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of WriteAllText @@@");
        }
    }
}
