// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook), which only Outlook itself
// provides: the interfaces, enums and event the DLP add-in uses, with the members it calls, so that
// the add-in compiles and a host (examples/OutlookHost, the tests) can hand it in-memory mail objects.
// Attachment comes from 010_AgentUtil/src/Microsoft/Office/Interop/Outlook/Attachment.cs.
using System;
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }

    public enum OlAttachmentType { olByValue = 1, olEmbeddeditem = 5, olOLE = 6 }

    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }

    /// <summary>
    /// Outlook's OlItemType has more item kinds than olMailItem.
    /// </summary>
    public enum OlItemType { olMailItem = 0 }

    public enum OlAddressEntryUserType { olExchangeUserAddressEntry = 0, olExchangeDistributionListAddressEntry = 1, olOutlookDistributionListAddressEntry = 11 }

    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);

    public interface Application
    {
        string Version { get; }
        Explorer ActiveExplorer();
        dynamic CreateItem(OlItemType ItemType);
        NameSpace GetNamespace(string Type);
        event ApplicationEvents_11_ItemSendEventHandler ItemSend;
    }

    public interface NameSpace
    {
        Accounts Accounts { get; }
        Recipient CurrentUser { get; }
    }

    public interface Accounts : IEnumerable
    {
    }

    public interface Account
    {
        string SmtpAddress { get; }
    }

    public interface Explorer
    {
        void ClearSelection();
        void AddToSelection(object Item);
        object ActiveInlineResponse { get; }
        Selection Selection { get; }
        MAPIFolder CurrentFolder { get; }
    }

    public interface MAPIFolder
    {
        OlItemType DefaultItemType { get; }
    }

    public interface Selection
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface Inspector
    {
        object CurrentItem { get; }
        Microsoft.Office.Core.CommandBars CommandBars { get; }
    }

    public interface MailItem
    {
        Attachments Attachments { get; }
        Recipients Recipients { get; }
        bool Sent { get; }
        bool Submitted { get; }
        string Subject { get; set; }
        string Body { get; set; }
        string HTMLBody { get; set; }
        OlBodyFormat BodyFormat { get; set; }
        DateTime SentOn { get; }
        DateTime ReceivedTime { get; }
        string SenderEmailAddress { get; }
        string SenderEmailType { get; }
        AddressEntry Sender { get; }
        Account SendUsingAccount { get; }
        NameSpace Session { get; }
        PropertyAccessor PropertyAccessor { get; }
        void Display(object Modal);
    }

    public interface Attachments : IEnumerable
    {
        int Count { get; }
        Attachment this[object Index] { get; }
        Attachment Add(object Source, object Type, object Position, object DisplayName);
        object Parent { get; }
    }

    public interface PropertyAccessor
    {
        dynamic GetProperty(string SchemaName);
        void SetProperty(string SchemaName, object Value);
        void DeleteProperty(string SchemaName);
    }

    /// <summary>
    /// Outlook's Recipients also has Count and Item; this one only enumerates.
    /// </summary>
    public interface Recipients : IEnumerable
    {
    }

    public interface Recipient
    {
        int Type { get; }
        string Address { get; }
        AddressEntry AddressEntry { get; }
        PropertyAccessor PropertyAccessor { get; }
    }

    public interface AddressEntry
    {
        string ID { get; }
        string Address { get; }
        OlAddressEntryUserType AddressEntryUserType { get; }
        AddressEntries Members { get; }
        ExchangeUser GetExchangeUser();
    }

    public interface AddressEntries
    {
        int Count { get; }
        AddressEntry this[object Index] { get; }
    }

    public interface ExchangeUser
    {
        string PrimarySmtpAddress { get; }
    }
}
