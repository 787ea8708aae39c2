/*
 * Holds four duplex port numbers with built-in defaults and keeps them as indented JSON in
 * UserLevelPorts.cfg, in a fixed folder under local application data. Load and save use the same
 * path and the property names as keys, so a saved file loads back unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace AgentUtil
{
    class UserLevelPorts
    {
        public Int32 FirefoxDuplex { get; set; }
        public Int32 MicrosoftEdgeDuplex { get; set; }
        public Int32 GoogleChromeDuplex { get; set; }
        public Int32 MicrosoftOutlookDuplex { get; set; }

        public UserLevelPorts()
        {
            // The defaults are 100 apart, from 20000 to 20300. They remain for any property the
            // file omits, because deserialization starts from this constructor.
            FirefoxDuplex = 20000;
            MicrosoftEdgeDuplex = 20100;
            GoogleChromeDuplex = 20200;
            MicrosoftOutlookDuplex = 20300;
        }

        public static UserLevelPorts GetUserLevelPortsFromFile()
        {
            UserLevelPorts simplexPorts = new UserLevelPorts();

            string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"DesktopCentral_Agent\UserLevelPorts.cfg");

            // Read outside the try, so a missing file throws to the caller instead of giving
            // defaults.
            string content = File.ReadAllText(filePath);

            try
            {
                JObject portObject = JObject.Parse(content);

                simplexPorts = portObject.ToObject<UserLevelPorts>();
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog($"Exception caught while parsing UserLevelPorts.cfg. Exception : {ex}, content : {content}", "GetUserLevelPortsFromFile");
                LoggerUtil.InfoLog("Deleting the damaged file...", "GetUserLevelPortsFromFile");

                // On any parse or conversion failure, the file is deleted and the constructor
                // defaults are returned.
                File.Delete(filePath);
            }

            return simplexPorts;
        }

        public void SaveToFile()
        {
            string directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"DesktopCentral_Agent");

            // Does nothing if the folder already exists.
            Directory.CreateDirectory(directoryPath);

            string filePath = Path.Combine(directoryPath, @"UserLevelPorts.cfg");

            string content = JsonConvert.SerializeObject(this, Formatting.Indented);

            File.WriteAllText(filePath, content);
        }
    }
}
