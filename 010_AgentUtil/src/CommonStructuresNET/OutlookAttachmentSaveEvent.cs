using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json.Linq;

namespace CommonStructuresNET
{
    /// <summary>
    /// Debug output of the add-in, by category.
    /// </summary>
    public static class Dbg
    {
        public static void WriteLine(string message, string category)
        {
            Debug.WriteLine(message, category);
        }
    }

    /// <summary>
    /// Commands of the simplex channel to the agent.
    /// </summary>
    public static class HeaderInfoCommand
    {
        public const int HEADER_COMMAND_OUTLOOK_ATTACHMENTS_SAVE = 301;
    }

    /// <summary>
    /// The envelope of a JSON message to the agent.
    /// </summary>
    public class JsonPacket
    {
        public JObject Message { get; set; }
    }

    /// <summary>
    /// The mail whose attachments were saved; the field names are the JSON keys.
    /// </summary>
    public class OutlookAttachmentsSaveInfo
    {
        public string from = string.Empty;
        public List<string> to = new List<string>();
        public List<string> cc = new List<string>();
        public List<string> bcc = new List<string>();
        public List<string> domainsMatched = new List<string>();
        public string subject = string.Empty;
        // Outlook's body format, kept as its number.
        public object bodyFormat;
        public string body = string.Empty;
        public bool draft;
        public string sentOn = string.Empty;
        public string receivedTime = string.Empty;
    }

    /// <summary>
    /// Attachments of a work mail saved to disk: the mail and where the files went.
    /// </summary>
    public class OutlookAttachmentSaveEvent
    {
        public OutlookAttachmentsSaveInfo m_MailInfo = new OutlookAttachmentsSaveInfo();
        public List<string> m_FilePaths = new List<string>();
    }
}
