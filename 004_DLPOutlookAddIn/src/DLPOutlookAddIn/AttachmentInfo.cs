namespace DLPOutlookAddIn
{
    /// <summary>
    /// An attachment offered for saving; index is Outlook's (1-based) Attachment.Index.
    /// </summary>
    public class AttachmentInfo
    {
        public int index;
        public string fileName;
        public int size;
        public bool isHidden;

        public AttachmentInfo(int index, string fileName, int size, bool isHidden)
        {
            this.index = index;
            this.fileName = fileName;
            this.size = size;
            this.isHidden = isHidden;
        }
    }
}
