/*
 * Thin wrappers over System.IO that read or write a whole file as one string and never let an
 * exception escape. Each failure goes to LoggerUtil.ErrorLog; the read methods then return
 * string.Empty and the write methods simply return. As a result, a caller cannot tell a missing or
 * unreadable file from an empty one, and a failed write looks the same as a successful one. Every
 * write replaces the whole file; none of them appends.
 */
using System;
using System.Text;
using System.IO;

namespace AgentUtil
{
    class FileUtil
    {
        /// <summary>
        /// Uses File.ReadAllText's default detection: a byte order mark selects the encoding,
        /// otherwise UTF-8 is assumed.
        /// </summary>
        public static string ConvertFileToString (string fileName)
        {
            string fileData = string.Empty;

            LoggerUtil.DebugLog("@@@ Inside ConvertStringToFile @@@");
            try
            {
                fileData = File.ReadAllText(fileName);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ConvertFileToString : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of ConvertStringToFile @@@");
            return fileData;
        }

        /// <summary>
        /// StreamReader still checks for a byte order mark first when given an encoding, so the
        /// encoding passed in applies only to files that have none.
        /// </summary>
        public static string ConvertFileToString (string fileName, Encoding encoding)
        {
            string fileData = string.Empty;

            LoggerUtil.DebugLog("@@@ Inside ConvertFileToString @@@");
            try
            {
                using (StreamReader sr = new StreamReader(fileName, encoding))
                {
                    fileData = sr.ReadToEnd();
                    sr.Close();
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ConvertFileToString : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of ConvertFileToString @@@");
            return fileData;
        }

        /// <summary>
        /// The argument order here is (fileData, fileName), the reverse of the encoding overload
        /// below. Swapping them writes the text to a file named after the data. StreamWriter(path)
        /// overwrites the file and writes UTF-8 without a byte order mark.
        /// </summary>
        public static void ConvertStringToFile (string fileData, string fileName)
        {
            LoggerUtil.DebugLog("@@@ Inside ConvertStringToFile @@@");

            try
            {
                using (StreamWriter sw = new StreamWriter(fileName))
                {
                    sw.Write(fileData);
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ConvertStringToFile : Exception caught : {0}\n{1}", e.Message, e.StackTrace );
            }

            LoggerUtil.DebugLog("@@@ End of ConvertStringToFile @@@");
        }

        /// <summary>
        /// The false argument turns off appending, so an existing file is truncated first. Passing
        /// Encoding.UTF8 writes a byte order mark at the start.
        /// </summary>
        public static void ConvertStringToFile(string fileName, string fileData, Encoding encoding)
        {
            LoggerUtil.DebugLog("@@@ Inside ConvertStringToFile @@@");

            try
            {
                using (StreamWriter sw = new StreamWriter(fileName, false, encoding))
                {
                    sw.Write(fileData);
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ConvertStringToFile : Exception caught : {0}\n{1}", e.Message, e.StackTrace );
            }

            LoggerUtil.DebugLog("@@@ End of ConvertStringToFile @@@");
        }

        /// <summary>
        /// Gives the same result as ConvertFileToString(fileName, encoding), but reads through
        /// File.ReadAllText, which also lets a byte order mark override the encoding.
        /// </summary>
        public static string ReadAllText(string fileName, Encoding encoding)
        {
            string fileData = string.Empty;

            LoggerUtil.DebugLog("@@@ Inside ReadAllText @@@");
            try
            {
                fileData = File.ReadAllText(fileName, encoding);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("ReadAllText : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of ReadAllText @@@");
            return fileData;
        }

        /// <summary>
        /// Creates or overwrites fileName. A missing directory throws inside and is only logged.
        /// </summary>
        public static void WriteAllText(string fileName, string fileData, Encoding encoding)
        {
            LoggerUtil.DebugLog("@@@ Inside WriteAllText @@@");

            try
            {
                File.WriteAllText(fileName, fileData, encoding);
            }
            catch (Exception e)
            {
                LoggerUtil.ErrorLog("WriteAllText : Exception caught : {0}\n{1}", e.Message, e.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of WriteAllText @@@");
        }
    }
}
