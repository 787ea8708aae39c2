/*
 * Wraps an Outlook Explorer window and re-raises mail events from its selected and inline mail
 * items as its own events. Most of these events pass the wrapper itself as sender, so a subscriber
 * can reach Window, SelectedMail and InlineMail through one object. Each forwarder hands its
 * Cancel flag on by reference. A subscriber that sets it to true therefore cancels the Outlook
 * action that raised the event. The property-change, custom-action, delete and unload handlers
 * have empty bodies, so those events have no effect here.
 */
using System;
using Microsoft.Office.Interop.Outlook;

namespace DLPOutlookAddIn
{
    public class OutlookExplorer
    {
        /// <summary>
        /// Get-only, so Window can be assigned only while the object is being built, unlike the two
        /// settable mail properties.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.Explorer Window
        {
            get;
        }

        public Microsoft.Office.Interop.Outlook.MailItem SelectedMail
        {
            set;
            get;
        }

        public Microsoft.Office.Interop.Outlook.MailItem InlineMail
        {
            set;
            get;
        }

        /// <summary>
        /// The first three delegates take the raw Explorer as sender, and every later delegate
        /// takes the OutlookExplorer wrapper.
        /// </summary>
        public delegate void InlineResponseHandler(Microsoft.Office.Interop.Outlook.Explorer explorer, object Item);
        public delegate void InlineResponseCloseHandler(Microsoft.Office.Interop.Outlook.Explorer explorer);
        public delegate void SelectionChangeHandler(Microsoft.Office.Interop.Outlook.Explorer explorer);
        public delegate void CloseHandler(OutlookExplorer outlookExplorer);
        /// <summary>
        /// For delegates with a ref Cancel parameter, the value a handler leaves in Cancel flows
        /// back through the private forwarder to Outlook.
        /// </summary>
        public delegate void ReplyHandler(OutlookExplorer outlookExplorer, object Response, ref bool Cancel);
        public delegate void ReplyAllHandler(OutlookExplorer outlookExplorer, object Response, ref bool Cancel);
        public delegate void ForwardHandler(OutlookExplorer outlookExplorer, object Forward, ref bool Cancel);
        public delegate void BeforeAttachmentAddHandler(OutlookExplorer outlookExplorer, Microsoft.Office.Interop.Outlook.Attachment Attachment, ref bool Cancel);
        public delegate void WriteHandler(OutlookExplorer outlookExplorer, ref bool Cancel);
        public delegate void BeforeAttachmentWriteToTempFileHandler(OutlookExplorer sender, Microsoft.Office.Interop.Outlook.Attachment Attachment, ref bool Cancel);
        public delegate void BeforeAttachmentReadHandler(OutlookExplorer sender, Microsoft.Office.Interop.Outlook.Attachment Attachment, ref bool Cancel);
        public delegate void OpenHandler(OutlookExplorer sender, ref bool Cancel);

        public event InlineResponseHandler InlineResponse;
        public event InlineResponseCloseHandler InlineResponseClose;
        public event SelectionChangeHandler SelectionChange;
        public event CloseHandler Close;
        public event ReplyHandler Reply;
        public event ReplyAllHandler ReplyAll;
        public event ForwardHandler Forward;
        public event BeforeAttachmentAddHandler BeforeAttachmentAdd;
        public event WriteHandler Write;
        public event BeforeAttachmentWriteToTempFileHandler BeforeAttachmentWriteToTempFile;
        public event BeforeAttachmentReadHandler BeforeAttachmentRead;
        public event OpenHandler Open;

        /// <summary>
        /// When no handler is attached, the event is null and skipped, so Cancel stays as Outlook
        /// passed it and the open goes ahead.
        /// </summary>
        private void SelectedMail_Open(ref bool Cancel)
        {
            if (Open != null)
                Open(this, ref Cancel);
        }

        /// <summary>
        /// Re-raises the attachment read with this wrapper as sender; a subscriber can block the
        /// read by setting Cancel.
        /// </summary>
        private void SelectedMail_BeforeAttachmentRead(Microsoft.Office.Interop.Outlook.Attachment Attachment, ref bool Cancel)
        {
            if (BeforeAttachmentRead != null)
                BeforeAttachmentRead(this, Attachment, ref Cancel);
        }

        private void SelectedMail_BeforeAttachmentWriteToTempFile(Microsoft.Office.Interop.Outlook.Attachment Attachment, ref bool Cancel)
        {
            if (BeforeAttachmentWriteToTempFile != null)
                BeforeAttachmentWriteToTempFile(this, Attachment, ref Cancel);
        }

        /// <summary>
        /// The empty bodies of this and the next four handlers drop property changes, custom
        /// actions, deletes and unloads without raising anything.
        /// </summary>
        private void InlineMail_PropertyChange(string Name)
        {
        }

        private void InlineMail_CustomPropertyChange(string Name)
        {
        }

        private void InlineMail_CustomAction(object Action, object Response, ref bool Cancel)
        {
        }

        private void InlineMail_BeforeDelete(object Item, ref bool Cancel)
        {
        }

        private void InlineMail_Unload()
        {
        }


        /// <summary>
        /// A save of the inline mail is re-raised as Write, and a subscriber setting Cancel stops
        /// the save.
        /// </summary>
        private void InlineMail_Write(ref bool Cancel)
        {
            if (Write != null)
                Write(this, ref Cancel);
        }

        private void InlineMail_BeforeAttachmentAdd(Microsoft.Office.Interop.Outlook.Attachment Attachment, ref bool Cancel)
        {
            if (BeforeAttachmentAdd != null)
                BeforeAttachmentAdd(this, Attachment, ref Cancel);
        }

        /// <summary>
        /// The parameter named Forward hides the event of the same name, so this.Forward is needed
        /// to reach the event.
        /// </summary>
        private void OutlookExplorer_Forward(object Forward, ref bool Cancel)
        {
            if (this.Forward != null)
                this.Forward(this, Forward, ref Cancel);
        }

        /// <summary>
        /// Reply-all and reply are forwarded the same way, passing the response item through
        /// unchanged.
        /// </summary>
        private void OutlookExplorer_ReplyAll(object Response, ref bool Cancel)
        {
            if (ReplyAll != null)
                ReplyAll(this, Response, ref Cancel);
        }

        private void OutlookExplorer_Reply(object Response, ref bool Cancel)
        {
            if (Reply != null)
                Reply(this, Response, ref Cancel);
        }
    }
}
