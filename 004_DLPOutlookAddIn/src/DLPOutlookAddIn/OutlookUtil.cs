/*
 * Wraps Outlook object-model calls used by the add-in: reading, writing and deleting MAPI
 * properties through a PropertyAccessor, turning senders and recipients into SMTP addresses, and
 * running the content scan on a mail's attachments, body and subject. The property helpers join a
 * fixed prefix to the caller's key and turn every failure into null, false or an error code. The
 * address helpers build on one another: recipient lookups fall back from a property read to the
 * address entry to Recipient.Address, and IsSentItem and IsSentBetweenAccounts compare results
 * against the accounts under ns. ScanAttachments reads Policy under PolicyLock and appends hits to
 * caller-owned lists.
 */
using DotNetUI;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using static AgentUtil.LoggerUtil;
using Exception = System.Exception;

namespace DLPOutlookAddIn
{
    internal class OutlookUtil : Util
    {
        #region -------- Property Setting Function Collections --------

        /// <summary>
        /// Set propertyAccessor's custom property
        /// Custom property is a property which key name is starting with 'http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/' 
        /// </summary>
        /// <param name="propertyAccessor">MailItem, Attachment and so on..</param>
        /// <param name="key">PropertyName without prefix (eg> 'http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/' )</param>
        /// <param name="value">string, int, blob and so on..</param>
        /// <returns>success or failure</returns>
        public static bool SetPropertyAccessorCustomProperty(PropertyAccessor propertyAccessor, string key, object value)
        {
            // Each guard returns false before any COM call is made, so a false result covers both
            // rejected input and a failed write.
            if (propertyAccessor == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            if (value == null)
            {
                return false;
            }

            // The key is appended unescaped to the fixed named-property prefix, so the same key
            // string must be used with GetPropertyAccessorCustomProperty and
            // DeletePropertyAccessorCustomProperty to reach the same property.
            string schemaName = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/" + key;
            try
            {
                propertyAccessor.SetProperty(schemaName, value);
                return true;
            }
            catch (Exception exception)
            {
                // The failure is logged with its stack trace and falls through to the false result
                // below; the exception does not reach the caller.
                ErrorLog("Exception caught : " + exception.Message + "\nStackTrace : " + exception.StackTrace, "SetPropertyAccessorCustomProperty");
            }

            return false;

        }

        /// <summary>
        /// Delete custom property of propertyAccessor
        /// You can use this function to remove property registed by  SetPropertyAccessorCustomProperty function 
        /// </summary> 
        /// <param name="propertyAccessor">MailItem, Attachment and so on..</param>
        /// <param name="key">PropertyName without prefix (eg> 'http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/' )</param>
        /// <returns>Success is 0, error is 1(ex property is not data). Nonwork is 2 or 3</returns>
        public static int DeletePropertyAccessorCustomProperty(PropertyAccessor propertyAccessor, string key)
        {
            // The codes separate rejected input (2 for a null accessor, 3 for an empty key) from a
            // failed delete (1); any exception from DeleteProperty, including one for a property
            // that was never set, maps to 1.
            if (propertyAccessor == null)
            {
                return 2; // Nonwork is 2 or 3
            }

            if (string.IsNullOrEmpty(key))
            {
                return 3; // Nonwork is 2 or 3
            }

            string schemaName = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/" + key;
            try
            {
                propertyAccessor.DeleteProperty(schemaName);
                return 0; // Success is 0 error is 1
            }
            catch (Exception)
            {
                return 1; // Success is 0 error is 1
            }
        }


        /// <summary>
        /// Get property value which is stored by MAPI mail item's PropertyAccessor by MAPI schema
        /// </summary>
        /// <param name="propertyAccessor">MailItem's PropertyAccessor</param>
        /// <param name="propTag">PropertyName without prefix (eg> 'http://schemas.microsoft.com/mapi/proptag/' )</param>
        /// <returns>proterty</returns>
        public static object GetPropertyByPropTag(PropertyAccessor propertyAccessor, string propTag)
        {
            // Null here means a null accessor, an empty tag, a thrown GetProperty or a property
            // whose value is null, and callers cannot tell these apart.
            if (propertyAccessor == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(propTag))
            {
                return null;
            }

            // propTag is appended exactly as given, so callers pass the tag in the text form they
            // want in the schema name, as the recipient helpers do with "0x39FE001E".
            string schemaName = "http://schemas.microsoft.com/mapi/proptag/" + propTag;
            try
            {
                object property = propertyAccessor.GetProperty(schemaName);
                return property;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Get custom property
        /// Custom property is a property whitch schema name is starting with 'http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/' 
        /// </summary>
        public static object GetPropertyAccessorCustomProperty(PropertyAccessor propertyAccessor, string key)
        {
            // Reads back what SetPropertyAccessorCustomProperty wrote under the same key; any
            // exception, such as one for a property not set on the item, is swallowed and yields
            // null.
            if (propertyAccessor == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            string schemaName = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/" + key;
            try
            {
                return propertyAccessor.GetProperty(schemaName);
            }
            catch (Exception)
            {

            }

            return null;
        }


        /// <summary>
        /// Get proterty value which is stored by MAPI mail item's PropertyAccessor
        /// </summary> 
        /// <param name="propertyAccessor">MailItem's PropertyAccessor</param>
        /// <param name="schemaName">PropertyName with prefix (eg> 'http://schemas.microsoft.com/mapi/proptag/' )</param>
        /// <returns>proterty</returns>
        public static object GetPropertyAccessorProperty(PropertyAccessor propertyAccessor, string schemaName)
        {
            if (propertyAccessor == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(schemaName))
            {
                return null;
            }

            // Unlike the other getters, schemaName is used as given with no prefix added, so
            // callers pass a complete schema name, as IsInlineAttachment does with full proptag
            // strings.
            try
            {
                return propertyAccessor.GetProperty(schemaName);
            }
            catch (Exception)
            {

            }

            return null;
        }

        #endregion

        #region -------- Other Function Collections --------
        /// <summary>
        /// Parse groups into users, and get email Adderss list
        /// </summary>
        private static HashSet<string> ParseDistributionList(AddressEntry distListEntry)
        {
            // Starts a fresh visited set so each top-level expansion walks its nested lists on its
            // own.
            return ParseDistributionList(distListEntry, new HashSet<string>());
        }

        private static HashSet<string> ParseDistributionList(AddressEntry distListEntry, HashSet<string> visitedLists)
        {
            HashSet<string> AddressSet = new HashSet<string>();
            // visitedLists.Add returns false for an ID already seen, which ends that branch of the
            // recursion; the visited set is shared down the whole walk, while AddressSet is a new
            // set per call whose contents the caller merges into its own.
            if (distListEntry != null && visitedLists.Add(distListEntry.ID ?? string.Empty))
            {
                AddressEntries distMembers = distListEntry.Members;
                if (distMembers != null)
                {
                    // Outlook collections are 1-based, so the loop runs from 1 to Count inclusive.
                    for (int recipientIndex = 1; recipientIndex <= distMembers.Count; recipientIndex++)
                    {
                        AddressEntry oneRecipient = distMembers[recipientIndex];
                        OlAddressEntryUserType addrType = oneRecipient.AddressEntryUserType;
                        // Members fall into three cases: Exchange users give their primary SMTP
                        // address, nested lists are expanded by recursion, and any other entry
                        // gives its raw Address when that is not empty.
                        if (addrType == OlAddressEntryUserType.olExchangeUserAddressEntry)
                        {
                            ExchangeUser exchUser = oneRecipient.GetExchangeUser();
                            if (exchUser != null)
                            {
                                if (!string.IsNullOrEmpty(exchUser.PrimarySmtpAddress))
                                {
                                    AddressSet.Add(exchUser.PrimarySmtpAddress);
                                }
                            }
                        }
                        else if (addrType == OlAddressEntryUserType.olExchangeDistributionListAddressEntry ||
                            addrType == OlAddressEntryUserType.olOutlookDistributionListAddressEntry)
                        {
                            // Nested lists are expanded by recursion with a visited set, so a
                            // list that contains itself directly or indirectly is expanded once.
                            HashSet<string> resultSet = ParseDistributionList(oneRecipient, visitedLists);
                            // The union collapses duplicates, but the default string comparer is
                            // case-sensitive, so one address in two letter cases is kept twice.
                            AddressSet.UnionWith(resultSet);
                        }
                        else if (!string.IsNullOrEmpty(oneRecipient.Address))
                        {
                            AddressSet.Add(oneRecipient.Address);
                        }
                    }
                }
            }
            return AddressSet;
        }



        /// <summary>
        /// Get SMTP address from recipient
        /// </summary> 
        /// <param name="recipient">Recipient</param>
        /// <returns>SMTP address set, if nonwork or failue, return empty set</returns>
        public static HashSet<string> GetSMTPAddressListOfRecipient(Recipient recipient)
        {
            // The set is created first so that null input and failures return an empty set, never
            // null.
            HashSet<string> addressSet = new HashSet<string>();
            if (recipient == null)
            {
                return addressSet;
            }

            // The property read sits outside the try because GetPropertyByPropTag already returns
            // null on failure, and the as cast yields null for a non-string value.
            string EmailAddress = GetPropertyByPropTag(recipient.PropertyAccessor, "0x39FE001E") as string;
            try
            {
                // The address entry is only consulted when the property read gave nothing, and the
                // branch is chosen by the entry's user type.
                if (string.IsNullOrEmpty(EmailAddress) && recipient.AddressEntry != null)
                {
                    OlAddressEntryUserType addrType = recipient.AddressEntry.AddressEntryUserType;
                    if (addrType == OlAddressEntryUserType.olExchangeUserAddressEntry)
                    {
                        ExchangeUser exchUser = recipient.AddressEntry.GetExchangeUser();
                        if (exchUser != null)
                        {
                            EmailAddress = exchUser.PrimarySmtpAddress;
                        }
                    }
                    else if (addrType == OlAddressEntryUserType.olExchangeDistributionListAddressEntry ||
                        addrType == OlAddressEntryUserType.olOutlookDistributionListAddressEntry)
                    {
                        // distribution list
                        HashSet<string> resultHashSet = ParseDistributionList(recipient.AddressEntry);
                        // For a distribution list EmailAddress stays empty, so the '@' check below
                        // replaces it with recipient.Address, which is then added alongside the
                        // expanded members.
                        addressSet.UnionWith(resultHashSet);
                    }
                    else
                    {
                        EmailAddress = recipient.AddressEntry.Address;
                    }
                }

                // Any value without '@', including an empty string, is replaced by
                // recipient.Address, and that replacement is used without the same check; for
                // example, an entry address with no '@' becomes whatever recipient.Address holds.
                if (EmailAddress == null || !EmailAddress.Contains('@'))
                {
                    EmailAddress = recipient.Address;
                }
            }
            catch (Exception e)
            {
                // The exception is logged at info level and does not abort: whatever EmailAddress
                // held when it was thrown is still added below.
                InfoLog($"Exception caught : {e}", "GetSMTPAddressListOfRecipient");
            }

            if (!string.IsNullOrEmpty(EmailAddress))
            {
                addressSet.Add(EmailAddress);
            }

            return addressSet;

        }

        /// <summary>
        /// Follows the same lookup order as GetSMTPAddressListOfRecipient but yields one string:
        /// distribution lists are not expanded and fall into the else branch, taking the entry's
        /// own Address. Returns null for a null recipient, and can also return null or an empty
        /// string when every step gives nothing.
        /// </summary>
        public static string GetSMTPAddressOfRecipient(Recipient recipient)
        {
            if (recipient == null)
            {
                return null;
            }

            string EmailAddress = GetPropertyByPropTag(recipient.PropertyAccessor, "0x39FE001E") as string;
            try
            {
                if (string.IsNullOrEmpty(EmailAddress) && recipient.AddressEntry != null)
                {
                    if (recipient.AddressEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry)
                    {
                        ExchangeUser exchUser = recipient.AddressEntry.GetExchangeUser();
                        if (exchUser != null)
                        {
                            EmailAddress = exchUser.PrimarySmtpAddress;
                        }
                    }
                    else
                    {
                        EmailAddress = recipient.AddressEntry.Address;
                    }
                }

                if (EmailAddress == null || !EmailAddress.Contains('@'))
                {
                    EmailAddress = recipient.Address;
                }
            }
            catch (Exception e)
            {
                InfoLog($"Exception caught : {e}", "GetSMTPAddressOfRecipient");
            }

            return EmailAddress;

        }

        /// <summary>
        /// True only when the sender matches an account under ns and at least one recipient matches
        /// an account as well; the two matches need not be the same account. The out flag is set
        /// before the recipient walk, so it holds the IsSentItem result even when the method
        /// returns false, and PolicyUtil uses it to choose which addresses to check.
        /// </summary>
        public static bool IsSentBetweenAccounts(MailItem mailItem, out bool sentFromThisOutlook)
        {
            sentFromThisOutlook = false;
            if (ns == null)
            {
                return false;
            }

            sentFromThisOutlook = IsSentItem(mailItem);
            bool mailToMe = false;
            foreach (Account account in ns.Accounts)
            {
                foreach (Recipient recipient in mailItem.Recipients)
                {
                    string address = GetSMTPAddressOfRecipient(recipient);
                    if (string.IsNullOrEmpty(address))
                    {
                        ErrorLog("Recipient SMTP address is empty", "IsSentBetweenAccounts");
                        continue;
                    }
                    // The comparison ignores case under the current culture; the inner break ends
                    // the recipient walk and the check below then ends the account walk.
                    if (address?.Equals(account.SmtpAddress, StringComparison.CurrentCultureIgnoreCase) == true)
                    {
                        mailToMe = true;
                        break;
                    }
                }
                if (mailToMe)
                {
                    break;
                }
            }
            return sentFromThisOutlook && mailToMe;
        }

        /// <summary>
        /// True when the sender address equals, ignoring case, the SmtpAddress of any account under
        /// ns; false when ns is null or no sender address is found.
        /// </summary>
        public static bool IsSentItem(MailItem mailItem)
        {
            if (ns == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(GetSenderAddress(mailItem)))
            {
                return false;
            }
            foreach (Account account in ns.Accounts)
            {
                string str = GetSenderAddress(mailItem);

                if (!string.IsNullOrEmpty(str)
                    && !string.IsNullOrEmpty(account.SmtpAddress)
                    && str?.Equals(account.SmtpAddress, StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Decides inline status from MAPI properties by body format: for HTML the
        /// RenderingPosition value is tested as a bit mask, for rich text the AttachMethod value
        /// must equal RichTextInlineAttach; plain text, unspecified and other formats are never
        /// inline.
        /// </summary>
        public static bool IsInlineAttachment(Attachment attachment, OlBodyFormat bodyFormat)
        {
            const string RenderingPosition = "http://schemas.microsoft.com/mapi/proptag/0x37140003";
            const string AttachMethod = "http://schemas.microsoft.com/mapi/proptag/0x37050003";

            const int RichTextInlineAttach = 6;

            bool isInlineAttachment = false;

            switch (bodyFormat)
            {
                case OlBodyFormat.olFormatHTML:
                    // The as int? cast yields null when the read fails or returns a non-integer,
                    // which leaves the attachment treated as not inline.
                    int? hProperty = GetPropertyAccessorProperty(attachment.PropertyAccessor, RenderingPosition) as int?;

                    // Example: a value of 12 gives 12 & 8 = 8 and is inline, while 4 gives 0 and
                    // is not.
                    const int isHiddenAttachment = 8;
                    // Masking with 8 leaves only 0 or 8; an HTML attachment with the bit set is
                    // treated as inline here.
                    if (hProperty.HasValue && ((hProperty.Value & isHiddenAttachment) == isHiddenAttachment))
                    {
                        isInlineAttachment = true;
                    }
                    break;

                case OlBodyFormat.olFormatRichText:
                    int? AttachMethodValue
                        = GetPropertyAccessorProperty(attachment.PropertyAccessor, AttachMethod) as int?;

                    // Comparing a null int? with an int is false, so a missing AttachMethod means
                    // not inline.
                    if (AttachMethodValue == RichTextInlineAttach)
                    {
                        isInlineAttachment = true;
                    }

                    break;
                default:
                    break;
            }

            return isInlineAttachment;
        }

        /// <summary>
        /// Returns NonWork when attachments is null, when there is nothing to scan, or when the
        /// policy action is Undefined; Work when any scanned item comes back Sensitive; and
        /// UserCanceled whenever the dialog's Result is false, which overrides Work. Sensitive file
        /// names and their FileInfo are appended to the caller's sensitiveContents and filesInfo.
        /// </summary>
        public static ScanAttachmentsResult ScanAttachments(Attachments attachments,
            IList<Edlp.DataClassification.ClassificationWrapper2> filesInfo,
            string mailBody, string subject,
            List<string> sensitiveContents)
        {
            // This function scans the attachments it receives,
            // If there any sensitive attachments form the POV of the currently enfaced policy in this scope,
            // The DLP Content Scanner window will be called and let the user decide what to do

            if (attachments == null)
            {
                return ScanAttachmentsResult.NonWork;
            }

            ScanAttachmentsResult result = ScanAttachmentsResult.NonWork;
            List<Attachment> filesToScan = new List<Attachment>();

            // If Parent is not a MailItem the format stays unspecified, and IsInlineAttachment
            // then treats no attachment as inline, so every attachment is scanned.
            OlBodyFormat bodyFormat = OlBodyFormat.olFormatUnspecified;
            MailItem mailItem = attachments.Parent as MailItem;

            if (mailItem != null)
            {
                bodyFormat = mailItem.BodyFormat;
            }

            foreach (Attachment atch in attachments)
            {
                InfoLog($"Attachment : {atch.FileName}", "ScanAttachments");

                if (IsInlineAttachment(atch, bodyFormat))
                {
                    InfoLog("Inline attachment. So ignoried.", "ScanAttachments");
                    continue;
                }
                filesToScan.Add(atch);
            }

            // Scanning runs when there is at least one non-inline attachment or a non-empty body
            // or subject.
            if (filesToScan.Count != 0 || !string.IsNullOrEmpty(mailBody) || !string.IsNullOrEmpty(subject))
            {
                // Policy is read under PolicyLock here and again below; returning from inside the
                // lock block releases the lock.
                lock (PolicyLock)
                {
                    if (Policy.action == CommonStructuresNET.PolicyAction.Undefined)
                    {
                        CommonStructuresNET.Dbg.WriteLine("Content scanning skipped. Policy Undefined", "ScanAttachments");
                        return result;
                    }
                }

                DotNetUI.OutlookContentScanWindow dlg
                    = new DotNetUI.OutlookContentScanWindow(filesToScan, mailBody, subject);

                dlg.ContentScanPort = Ports.EXTERNAL_INPUTPORT;
                lock (PolicyLock)
                {
                    dlg.Policy = Policy;
                    InfoLog($"SensitiveLabel : {AgentUtil.PolicyUtil.GetSensitiveLabelId(Policy.LabelInfos)}", "ScanAttachments");
                }

                // The dialog is only shown when it reports items to scan, but ScanList and Result
                // are read below in either case.
                if (dlg.ScanCount != 0)
                {
                    dlg.ShowDialog();
                }

                foreach (AttachmentScan attachmentScan in dlg.ScanList)
                {
                    int index = attachmentScan.SourceIndex;
                    InfoLog($"AttachmentScan.FileName : {attachmentScan.FileName}", "ScanAttachments");

                    // A negative SourceIndex only skips this log line; the status handling below
                    // still runs.
                    if (index >= 0)
                    {
                        InfoLog($"Attachment.FileName : {attachments[index].FileName}", "ScanAttachments");

                    }
                    InfoLog($"AttachmentScan.Status : {attachmentScan.Status}", "ScanAttachments");

                    if (attachmentScan.Status == ContentScanningStatus.Sensitive)
                    {
                        sensitiveContents.Add(attachmentScan.FileName);
                        filesInfo.Add(attachmentScan.FileInfo);

                    }

                }

                // This second pass sets Work on the first Sensitive item; it runs after the
                // collecting pass, so every sensitive item has already been appended.
                foreach (AttachmentScan attachmentScan in dlg.ScanList)
                {
                    if (attachmentScan.Status == ContentScanningStatus.Sensitive)
                    {
                        result = ScanAttachmentsResult.Work;
                        break;
                    }
                }

                // The cancel check comes last so that it overrides a Work result.
                if (!dlg.Result)
                {
                    result = ScanAttachmentsResult.UserCanceled;
                }
            }
            return result;
        }

        /// <summary>
        /// Get Sender's SMTP address
        /// </summary> 
        /// <param name="mailItem">MailItm</param>
        /// <returns>Sender's SMTP address</returns>
        public static string GetSenderAddress(MailItem mailItem)
        {
            // A null item gives an empty string, never null.
            if (mailItem == null)
            {
                return "";
            }

            string sender = "";

            if (!string.IsNullOrEmpty(mailItem.SenderEmailAddress))
            {
                sender = mailItem.SenderEmailAddress;
            }
            // For an Exchange sender type the address is resolved through the Sender entry: the
            // ExchangeUser's primary SMTP address when one is found, otherwise the entry's
            // Address. When ns or Sender is null, the raw SenderEmailAddress is returned as it is.
            if (mailItem.SenderEmailType == "EX")
            {
                // When sender is Microsoft  Exchange user
                if (ns == null)
                {
                    return sender;
                }

                AddressEntry senderAddressEntry = mailItem.Sender;

                if (senderAddressEntry == null)
                {
                    return sender;
                }
                ExchangeUser user = senderAddressEntry.GetExchangeUser();
                if (user == null)
                {
                    return senderAddressEntry.Address;
                }
                return user.PrimarySmtpAddress;
            }
            return sender;
        }
        #endregion

    }
}
