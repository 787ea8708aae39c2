/*
 * Wraps an Outlook Inspector and its mail item and re-raises the mail's events with a Cancel flag
 * passed by reference. Unlike OutlookExplorer, most events name the raw Inspector as sender. Only
 * the close, attachment-read and temp-file-write events carry the wrapper. Subscribers that need
 * Mail from a Write, reply, forward or attachment-add event therefore cannot get it from the
 * sender argument.
 */
using Microsoft.Office.Interop.Outlook;

namespace DLPOutlookAddIn
{
    public class OutlookInspector
    {
        /// <summary>
        /// Window and Mail are both get-only, so they are fixed once the object is built.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.Inspector Window
        {
            get;
        }

        public Microsoft.Office.Interop.Outlook.MailItem Mail
        {
            get;
        }

        /// <summary>
        /// The reply, forward, attachment-add and write delegates take the Inspector; only the
        /// close, read and temp-file delegates take OutlookInspector.
        /// </summary>
        public delegate void ReplyHandler(Microsoft.Office.Interop.Outlook.Inspector inspector, object Response, ref bool Cancel);
        public delegate void ReplyAllHandler(Microsoft.Office.Interop.Outlook.Inspector inspector, object Response, ref bool Cancel);
        public delegate void ForwardHandler(Microsoft.Office.Interop.Outlook.Inspector inspector, object Forward, ref bool Cancel);
        public delegate void OutlookInspectorCloseHandler(OutlookInspector outlookInspector);
        public delegate void BeforeAttachmentAddHandler(Microsoft.Office.Interop.Outlook.Inspector inspector, Microsoft.Office.Interop.Outlook.Attachment Attachment, ref bool Cancel);
        public delegate void BeforeAttachmentWriteToTempFileHandler(OutlookInspector sender, Microsoft.Office.Interop.Outlook.Attachment Attachment, ref bool Cancel);
        public delegate void BeforeAttachmentReadHandler(OutlookInspector sender, Microsoft.Office.Interop.Outlook.Attachment Attachment, ref bool Cancel);
        public delegate void WriteHandler(Microsoft.Office.Interop.Outlook.Inspector inspector, ref bool Cancel);

        public event OutlookInspectorCloseHandler OutlookInspectorClose;
        public event BeforeAttachmentAddHandler BeforeAttachmentAdd;
        public event WriteHandler Write;
        public event ReplyHandler Reply;
        public event ReplyAllHandler ReplyAll;
        public event ForwardHandler Forward;
        public event BeforeAttachmentWriteToTempFileHandler BeforeAttachmentWriteToTempFile;
        public event BeforeAttachmentReadHandler BeforeAttachmentRead;

        /// <summary>
        /// With no subscriber the event is skipped and Cancel keeps Outlook's value, so the
        /// attachment read proceeds.
        /// </summary>
        private void Mail_BeforeAttachmentRead(Microsoft.Office.Interop.Outlook.Attachment Attachment, ref bool Cancel)
        {
            if (BeforeAttachmentRead != null)
                BeforeAttachmentRead(this, Attachment, ref Cancel);
        }

        private void Mail_BeforeAttachmentWriteToTempFile(Microsoft.Office.Interop.Outlook.Attachment Attachment, ref bool Cancel)
        {
            if (BeforeAttachmentWriteToTempFile != null)
                BeforeAttachmentWriteToTempFile(this, Attachment, ref Cancel);
        }

        /// <summary>
        /// this.Forward is required because the Forward parameter hides the event; the sender
        /// passed on is Window, not this wrapper.
        /// </summary>
        private void OutlookInspector_Forward(object Forward, ref bool Cancel)
        {
            if (this.Forward != null)
                this.Forward(Window, Forward, ref Cancel);
        }

        private void OutlookInspector_ReplyAll(object Response, ref bool Cancel)
        {
            if (ReplyAll != null)
                ReplyAll(Window, Response, ref Cancel);
        }

        private void OutlookInspector_Reply(object Response, ref bool Cancel)
        {
            if (Reply != null)
                Reply(Window, Response, ref Cancel);
        }

        /// <summary>
        /// Write hands subscribers the Inspector, so a handler that sets Cancel to true stops the
        /// save of this mail.
        /// </summary>
        private void Mail_Write(ref bool Cancel)
        {
            if (Write != null)
                Write(Window, ref Cancel);
        }

        /// <summary>
        /// Attachment additions are forwarded with Window as sender; setting Cancel stops the
        /// attachment from being added.
        /// </summary>
        private void Mail_BeforeAttachmentAdd(Microsoft.Office.Interop.Outlook.Attachment Attachment, ref bool Cancel)
        {
            if (BeforeAttachmentAdd != null)
                BeforeAttachmentAdd(Window, Attachment, ref Cancel);
        }
    }
}
