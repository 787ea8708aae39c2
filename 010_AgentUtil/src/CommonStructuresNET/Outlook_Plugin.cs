/*
 * Numbers requests to an Outlook add-in and its responses; response codes share the request codes'
 * names and values, with zero meaning an unknown request.
 */
using System.Windows.Forms;

namespace CommonStructuresNET
{
    public enum OutlookAddInRequestId : int
    {
        Undefined = 0,
        ClipboardQuery = 1,
        CurrentItemLabelId = 2,
    }

    public enum OutlookAddInResponseId : int
    {
        UnknownRequest = 0,
        ClipboardQuery = 1,
        CurrentItemLabelId = 2,
    }
}
