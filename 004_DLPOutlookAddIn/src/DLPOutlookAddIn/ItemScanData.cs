/*
 * Pairs an Outlook item's entry id with a label id; the default instance has an empty id and label
 * -1.
 */
using Microsoft.Office.Interop.Outlook;

namespace DLPOutlookAddIn
{
    public class ItemScanData
    {
        public string EntryId { get; set; }
        public int LabelId { get; set; }

        public ItemScanData()
        {
            EntryId = "";
            LabelId = -1;
        }

        public ItemScanData(string entryId, int labelId)
        {
            EntryId = entryId;
            LabelId = labelId;
        }
    }
}
