using Outlook = Microsoft.Office.Interop.Outlook;

namespace DLPOutlookAddIn
{
    /// <summary>
    /// State shared by the add-in's helpers: the policy (read and replaced under PolicyLock) and
    /// Outlook's MAPI namespace.
    /// </summary>
    internal class Util
    {
        public static readonly object PolicyLock = new object();
        public static CommonStructuresNET.OutlookPolicy Policy = new CommonStructuresNET.OutlookPolicy();
        public static Outlook.NameSpace ns = null;
    }
}
