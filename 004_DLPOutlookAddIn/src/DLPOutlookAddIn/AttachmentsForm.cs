using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DLPOutlookAddIn;

namespace AttachmentsForm
{
    /// <summary>
    /// Lets the user pick which attachments to save: every one that is not hidden (inline), by
    /// name and size, all checked at first.
    /// </summary>
    public class AttachmentsForm : Form
    {
        private readonly CheckedListBox attachmentList = new CheckedListBox();
        private readonly List<AttachmentInfo> shownAttachments;
        public List<AttachmentInfo> selectedAttachmentInfo = new List<AttachmentInfo>();

        public AttachmentsForm(List<AttachmentInfo> attachmentInfos)
        {
            Text = "Save Attachments";
            Width = 420;
            Height = 300;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;

            shownAttachments = attachmentInfos.Where(info => !info.isHidden).ToList();
            attachmentList.CheckOnClick = true;
            attachmentList.SetBounds(10, 10, 385, 200);
            foreach (AttachmentInfo info in shownAttachments)
            {
                attachmentList.Items.Add(string.Format("{0} ({1:N0} KB)", info.fileName, (info.size + 1023) / 1024), true);
            }

            Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            okButton.SetBounds(235, 220, 75, 25);
            okButton.Click += (sender, e) => selectedAttachmentInfo = attachmentList.CheckedIndices.Cast<int>().Select(i => shownAttachments[i]).ToList();
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancelButton.SetBounds(320, 220, 75, 25);

            Controls.Add(attachmentList);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }
    }
}
