// In-memory Outlook objects on the stand-in interfaces of stubs/Outlook, playing Outlook's part
// for the DLP add-in in this example and in the tests: mails, recipients, attachments (1-based, as
// Outlook numbers them), MAPI properties (reading a missing one throws, as in Outlook), the
// explorer's selection and the ItemSend event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    public class MemApplication : Application
    {
        public string Version { get; set; } = "16.0.0.0";
        public MemNameSpace Namespace = new MemNameSpace();
        public MemExplorer Explorer = new MemExplorer();
        public List<MemMailItem> CreatedItems = new List<MemMailItem>();
        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;

        public Explorer ActiveExplorer() { return Explorer; }
        /// <summary>
        /// ItemType is ignored, so every created item is a mail. It is sharing this application's
        /// namespace and is recorded in CreatedItems.
        /// </summary>
        public dynamic CreateItem(OlItemType ItemType) { MemMailItem item = new MemMailItem { Session = Namespace }; CreatedItems.Add(item); return item; }
        public NameSpace GetNamespace(string Type) { return Namespace; }

        /// <summary>Sends a mail as Outlook does: the add-in's handlers may cancel it.</summary>
        public bool Send(MailItem item)
        {
            // With no ItemSend handler attached, cancel stays false and the mail counts as sent.
            bool cancel = false;
            ItemSend?.Invoke(item, ref cancel);
            return cancel;
        }
    }

    public class MemNameSpace : NameSpace
    {
        public MemAccounts AccountList = new MemAccounts();
        public Accounts Accounts { get { return AccountList; } }
        public Recipient CurrentUser { get; set; }
    }

    public class MemAccounts : List<Account>, Accounts
    {
    }

    public class MemAccount : Account
    {
        public string SmtpAddress { get; set; }
    }

    public class MemExplorer : Explorer
    {
        public MemSelection SelectedItems = new MemSelection();
        public MemFolder Folder = new MemFolder();
        public void ClearSelection() { SelectedItems.Clear(); }
        public void AddToSelection(object Item) { SelectedItems.Add(Item); }
        public object ActiveInlineResponse { get; set; }
        public Selection Selection { get { return SelectedItems; } }
        public MAPIFolder CurrentFolder { get { return Folder; } }
    }

    public class MemFolder : MAPIFolder
    {
        public OlItemType DefaultItemType { get; set; } = OlItemType.olMailItem;
    }

    public class MemSelection : List<object>, Selection
    {
        /// <summary>
        /// Outlook numbers from 1, so Index 1 gives the first element and 0 throws. Index must be a
        /// boxed int, or the unboxing cast throws.
        /// </summary>
        public object this[object Index] { get { return base[(int)Index - 1]; } }
    }

    public class MemInspector : Inspector
    {
        public object CurrentItem { get; set; }
        public CommandBars CommandBars { get; set; }
    }

    public class MemMailItem : MailItem
    {
        public MemAttachments AttachmentList;
        public MemRecipients RecipientList = new MemRecipients();
        public MemPropertyAccessor Properties = new MemPropertyAccessor();
        public bool Displayed;

        /// <summary>
        /// The collection needs this mail as its Parent, so it cannot be built in a field
        /// initializer.
        /// </summary>
        public MemMailItem() { AttachmentList = new MemAttachments(this); }

        /// <summary>
        /// Each read hands out a new proxy over the same AttachmentList.
        /// </summary>
        public Attachments Attachments { get { return AttachmentList.AsAttachments(); } }
        public Recipients Recipients { get { return RecipientList; } }
        public bool Sent { get; set; }
        public bool Submitted { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string HTMLBody { get; set; } = "";
        public OlBodyFormat BodyFormat { get; set; } = OlBodyFormat.olFormatPlain;
        public DateTime SentOn { get; set; }
        public DateTime ReceivedTime { get; set; }
        public string SenderEmailAddress { get; set; }
        public string SenderEmailType { get; set; } = "SMTP";
        public AddressEntry Sender { get; set; }
        public Account SendUsingAccount { get; set; }
        public NameSpace Session { get; set; }
        public PropertyAccessor PropertyAccessor { get { return Properties; } }
        public void Display(object Modal) { Displayed = true; }

        public MemMailItem To(string address, OlMailRecipientType type = OlMailRecipientType.olTo)
        {
            RecipientList.Add(new MemRecipient { Address = address, Type = (int)type });
            return this;
        }
    }

    /// <summary>
    /// Outlook's Attachment interface is an embedded interop type of the add-in (010's
    /// Attachment.cs), which no other assembly can name or implement, and Mono does not treat
    /// copies of it as one type. So attachments, and the collections that hand them out, reach
    /// the add-in as proxies of its own interface types forwarding each call to these classes.
    /// </summary>
    public class InterfaceForwarder : RealProxy
    {
        private readonly object target;

        private InterfaceForwarder(Type interfaceType, object target) : base(interfaceType) { this.target = target; }

        public static object Create(Type interfaceType, object target) { return new InterfaceForwarder(interfaceType, target).GetTransparentProxy(); }

        public override IMessage Invoke(IMessage message)
        {
            IMethodCallMessage call = (IMethodCallMessage)message;
            try
            {
                // Property reads arrive as get_Count or get_Item calls, so the target needs
                // members with those names. GetMethod sees only public methods, so the private
                // Add(MemAttachment) causes no ambiguity. A second public overload of a called
                // name would.
                object result = target.GetType().GetMethod(call.MethodName).Invoke(target, call.Args);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException ex)
            {
                // The add-in gets the target's own exception, such as the COMException from
                // GetProperty, not the reflection wrapper.
                return new ReturnMessage(ex.InnerException, call);
            }
        }
    }

    public class MemAttachments : IEnumerable
    {
        /// <summary>The add-in's own Attachment interface.</summary>
        public static readonly Type AttachmentType = typeof(Attachments).GetProperty("Item").PropertyType;
        private readonly MailItem parent;
        private readonly List<object> proxies = new List<object>();
        public readonly List<MemAttachment> Items = new List<MemAttachment>();

        public MemAttachments(MailItem parent) { this.parent = parent; }

        public Attachments AsAttachments() { return (Attachments)InterfaceForwarder.Create(typeof(Attachments), this); }

        public int Count { get { return Items.Count; } }
        /// <summary>
        /// This is 1-based like Outlook and yields the proxy, not the MemAttachment; so does
        /// enumeration.
        /// </summary>
        public object this[object Index] { get { return proxies[(int)Index - 1]; } }
        public object Parent { get { return parent; } }
        public IEnumerator GetEnumerator() { return proxies.GetEnumerator(); }

        /// <summary>A file (path) by value, or a mail embedded as an item.</summary>
        public object Add(object Source, object Type, object Position, object DisplayName = null)
        {
            // Items and proxies are only appended to in pairs, which keeps Count and the indexer
            // in step.
            MemAttachment attachment = new MemAttachment { Type = (OlAttachmentType)Type };
            if (Source is string path)
            {
                attachment.FileName = Path.GetFileName(path);
                // The bytes are copied when the attachment is added, so later edits to the file do
                // not change the attachment. A missing file throws here.
                attachment.Content = File.ReadAllBytes(path);
            }
            else
            {
                attachment.EmbeddedItem = Source;
                // A source that is not a path must be a MailItem, or this cast throws. The
                // embedded mail has no bytes, so its Size is 0.
                attachment.FileName = ((MailItem)Source).Subject + ".msg";
                attachment.Content = new byte[0];
            }
            // A null or non-string DisplayName falls back to the file name.
            attachment.DisplayName = DisplayName as string ?? attachment.FileName;
            return Add(attachment);
        }

        public object AddFile(string fileName, string text)
        {
            // Type keeps its default, olByValue.
            return Add(new MemAttachment { FileName = fileName, DisplayName = fileName, Content = System.Text.Encoding.UTF8.GetBytes(text) });
        }

        private object Add(MemAttachment attachment)
        {
            // Index is 1-based: the first attachment gets 1, the third gets 3.
            attachment.Index = Items.Count + 1;
            Items.Add(attachment);
            object proxy = InterfaceForwarder.Create(AttachmentType, attachment);
            proxies.Add(proxy);
            return proxy;
        }
    }

    public class MemAttachment
    {
        public byte[] Content;
        public object EmbeddedItem;
        public MemPropertyAccessor Properties = new MemPropertyAccessor();
        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public int Index { get; set; }
        public void SaveAsFile(string Path) { File.WriteAllBytes(Path, Content); }
        public PropertyAccessor PropertyAccessor { get { return Properties; } }
        public int Size { get { return Content.Length; } }
        public OlAttachmentType Type { get; set; } = OlAttachmentType.olByValue;
    }

    public class MemPropertyAccessor : PropertyAccessor
    {
        public Dictionary<string, object> Values = new Dictionary<string, object>();

        public dynamic GetProperty(string SchemaName)
        {
            if (!Values.ContainsKey(SchemaName))
            {
                // As in Outlook, reading a property that was never set throws. Callers that probe
                // must catch COMException.
                throw new System.Runtime.InteropServices.COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
            }
            return Values[SchemaName];
        }

        public void SetProperty(string SchemaName, object Value) { Values[SchemaName] = Value; }
        /// <summary>
        /// Deleting a name that was never set does nothing.
        /// </summary>
        public void DeleteProperty(string SchemaName) { Values.Remove(SchemaName); }
    }

    public class MemRecipients : List<Recipient>, Recipients
    {
    }

    public class MemRecipient : Recipient
    {
        public MemPropertyAccessor Properties = new MemPropertyAccessor();
        public int Type { get; set; }
        public string Address { get; set; }
        public AddressEntry AddressEntry { get; set; }
        public PropertyAccessor PropertyAccessor { get { return Properties; } }
    }

    public class MemAddressEntry : AddressEntry, ExchangeUser
    {
        public List<AddressEntry> MemberList = new List<AddressEntry>();
        /// <summary>
        /// This is a fresh GUID per entry, as 32 hex digits without dashes.
        /// </summary>
        public string ID { get; } = Guid.NewGuid().ToString("N");
        public string Address { get; set; }
        public OlAddressEntryUserType AddressEntryUserType { get; set; }
        /// <summary>
        /// The wrapper is new on each read but shares MemberList, so later additions show through.
        /// </summary>
        public AddressEntries Members { get { return new MemAddressEntries(MemberList); } }
        public string PrimarySmtpAddress { get; set; }
        /// <summary>
        /// The default AddressEntryUserType is 0, olExchangeUserAddressEntry, so a new entry counts
        /// as an Exchange user unless the type is set.
        /// </summary>
        public ExchangeUser GetExchangeUser() { return AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry ? this : null; }
    }

    public class MemAddressEntries : AddressEntries
    {
        private readonly List<AddressEntry> entries;
        public MemAddressEntries(List<AddressEntry> entries) { this.entries = entries; }
        public int Count { get { return entries.Count; } }
        public AddressEntry this[object Index] { get { return entries[(int)Index - 1]; } }
    }

    public class MemRibbonControl : IRibbonControl
    {
        public object Context { get; set; }
    }
}
