using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CommonStructuresNET;
using Edlp.DataClassification;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DotNetUI
{
    public enum ContentScanningStatus
    {
        Waiting,
        NotSensitive,
        Sensitive,
        Failed
    }

    /// <summary>
    /// One scanned piece of a mail: an attachment (SourceIndex is its 1-based Attachment.Index),
    /// or the body or subject (SourceIndex -1).
    /// </summary>
    public class AttachmentScan
    {
        public int SourceIndex;
        public string FileName;
        public ContentScanningStatus Status = ContentScanningStatus.Waiting;
        public ClassificationWrapper2 FileInfo;
    }

    /// <summary>
    /// Ids under which the agent publishes the ports of its channels.
    /// </summary>
    public static class Ports
    {
        public static readonly string EXTERNAL_INPUTPORT = "{9E2B7C41-5D36-4F8A-B0E7-3C1D6A92F458}";
    }

    /// <summary>
    /// Has the agent's content scanner classify the attachments, body and subject of a mail being
    /// sent. With nothing sensitive it closes by itself; else it lists what is sensitive and the
    /// user sends the mail anyway or cancels it (Result false).
    /// </summary>
    public class OutlookContentScanWindow : Form
    {
        private static readonly TimeSpan ScanTimeout = TimeSpan.FromSeconds(30);
        private readonly List<Outlook.Attachment> files;
        private readonly string body;
        private readonly string subject;
        private readonly List<AttachmentScan> scanList = new List<AttachmentScan>();
        private readonly Label message = new Label();
        private readonly ListBox sensitiveList = new ListBox();
        private readonly Button sendButton = new Button();
        private readonly Button cancelButton = new Button();

        public string ContentScanPort;
        public OutlookPolicy Policy;
        public bool Result = true;

        public int ScanCount { get { return scanList.Count; } }
        public IEnumerable<AttachmentScan> ScanList { get { return scanList; } }

        public OutlookContentScanWindow(List<Outlook.Attachment> files, string body, string subject)
        {
            this.files = files;
            this.body = body;
            this.subject = subject;
            foreach (Outlook.Attachment file in files)
            {
                scanList.Add(new AttachmentScan { SourceIndex = file.Index, FileName = file.FileName });
            }
            if (!string.IsNullOrEmpty(body))
            {
                scanList.Add(new AttachmentScan { SourceIndex = -1, FileName = "Body" });
            }
            if (!string.IsNullOrEmpty(subject))
            {
                scanList.Add(new AttachmentScan { SourceIndex = -1, FileName = "Subject" });
            }

            Text = "Content Scan";
            Width = 440;
            Height = 280;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            message.SetBounds(10, 10, 405, 40);
            message.Text = "Scanning the mail for sensitive content...";
            sensitiveList.SetBounds(10, 55, 405, 140);
            sendButton.Text = "Send";
            sendButton.SetBounds(255, 205, 75, 25);
            sendButton.Enabled = false;
            sendButton.Click += (sender, e) => { Result = true; DialogResult = DialogResult.OK; };
            cancelButton.Text = "Cancel";
            cancelButton.SetBounds(340, 205, 75, 25);
            cancelButton.Click += (sender, e) => Close();
            Controls.AddRange(new Control[] { message, sensitiveList, sendButton, cancelButton });
            Shown += OnShown;
            FormClosing += (sender, e) => { if (DialogResult != DialogResult.OK) { Result = false; } };
        }

        private void OnShown(object sender, EventArgs e)
        {
            Refresh();
            Scan();
            List<AttachmentScan> sensitive = scanList.Where(scan => scan.Status == ContentScanningStatus.Sensitive).ToList();
            if (sensitive.Count == 0)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            message.Text = "This mail holds sensitive content. Send it anyway?";
            sensitiveList.Items.AddRange(sensitive.Select(scan => (object)scan.FileName).ToArray());
            sendButton.Enabled = true;
        }

        /// <summary>
        /// Writes each piece to a temporary file, asks the scanner about it and deletes the file.
        /// Without a scanner every piece stays not sensitive.
        /// </summary>
        private void Scan()
        {
            int port;
            if (!AgentUtil.NetMQUtil.ReadPortNumberFromSharedMemory(ContentScanPort, -1, out port))
            {
                AgentUtil.LoggerUtil.ErrorLog("Content scanner not available", "Scan");
                return;
            }
            int sensitiveLabelId = AgentUtil.PolicyUtil.GetSensitiveLabelId(Policy.LabelInfos);
            string tempFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempFolder);
            AgentUtil.DuplexClient client = new AgentUtil.DuplexClient();
            try
            {
                if (!client.Initialize(port))
                {
                    return;
                }
                for (int i = 0; i < scanList.Count; i++)
                {
                    AttachmentScan scan = scanList[i];
                    string tempFile = Path.Combine(tempFolder, i + "_" + Path.GetFileName(scan.FileName));
                    if (scan.SourceIndex >= 0)
                    {
                        files.First(file => file.Index == scan.SourceIndex).SaveAsFile(tempFile);
                    }
                    else
                    {
                        File.WriteAllText(tempFile, scan.FileName == "Body" ? body : subject, Encoding.UTF8);
                    }
                    byte[] request = Encoding.UTF8.GetBytes(tempFile);
                    byte[] response;
                    if (client.SendWithPoller((int)ContentScanAdsId.ScanRequest, ref request, out response, (long)ScanTimeout.TotalMilliseconds))
                    {
                        scan.FileInfo = ClassificationWrapper2.Parser.ParseFrom(response);
                        bool isSensitive = scan.FileInfo.MetaData != null && sensitiveLabelId != 0 && scan.FileInfo.MetaData.LabelId == sensitiveLabelId;
                        scan.Status = isSensitive ? ContentScanningStatus.Sensitive : ContentScanningStatus.NotSensitive;
                    }
                    else
                    {
                        scan.Status = ContentScanningStatus.Failed;
                    }
                    File.Delete(tempFile);
                }
            }
            catch (Exception ex)
            {
                AgentUtil.LoggerUtil.ErrorLog("Exception caught : " + ex.Message + "\nStackTrace : " + ex.StackTrace, "Scan");
            }
            finally
            {
                client.Close();
                Directory.Delete(tempFolder, true);
            }
        }
    }
}
