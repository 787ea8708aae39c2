/*
 * Decides whether a mail's addresses fall inside the work email domains of the shared Policy, and
 * builds records describing a mail for saving and for event reporting. IsUnderWorkDomain and
 * IsInsideWorkDomain pick which addresses to check from the MailType, and for Unknown from
 * IsSentBetweenAccounts, then pass them to HasWorkDomain, which needs one work address;
 * BoundaryCheck instead requires every address to be in a work domain. All of these give a
 * negative result when Policy is null or its action is Undefined. GetOutlookAttachmentsSaveInfo
 * and GetOutlookMailInfo flatten sender, recipients, subject, body and attachments through the
 * OutlookUtil address helpers.
 */
using CommonStructuresNET;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using static AgentUtil.LoggerUtil;
using static DLPOutlookAddIn.OutlookUtil;
using Exception = System.Exception;
namespace DLPOutlookAddIn
{
    internal class PolicyUtil : Util
    {
        /// <summary>
        /// Full schema name of a custom named property; GetOutlookMailInfo reads it to replace an
        /// attachment's Name when it is present.
        /// </summary>
        private static string FilePathSchemaName = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/FilePath";
        #region helper functions

        #region Policy-related helper functions
        /// <summary>
        /// True only when every address's domain matches a policy work domain, so an empty set,
        /// after blanks are dropped, gives true. When nonWorkDomains is given, each non-matching
        /// domain is added to it. The caller's set is changed by the removals below.
        /// </summary>
        public static bool BoundaryCheck(HashSet<string> emailScanList, HashSet<string> nonWorkDomains = null)
        {
            if (Policy == null)
            {
                return false;
            }

            if (Policy.action == PolicyAction.Undefined)
            {
                Dbg.WriteLine("Skipped. Undefined policy action", "BoundaryCheck");
                return false;
            }

            string domain;
            bool isWork;
            bool result = true;

            // Dropping null and the empty string first keeps IndexOf from running on null and
            // skips blanks; HashSet.Remove of an absent value does nothing.
            emailScanList.Remove(null);
            emailScanList.Remove("");

            foreach (string email in emailScanList)
            {
                try
                {
                    int index = email.IndexOf('@');
                    domain = email.Substring(index + 1);
                }
                catch (Exception e)
                {
                    ErrorLog($"Exception caught : {e}", "BoundaryCheck");
                    continue;
                }

                isWork = false;

                // Domain names are compared ignoring case under the current culture, and the loop
                // stops at the first match.
                foreach (EmailDomain emailDomain in Policy.emailDomains)
                {
                    if (emailDomain.emailDomainName.Equals(domain, StringComparison.CurrentCultureIgnoreCase))
                    {
                        isWork = true;
                        break;
                    }
                }

                if (!isWork)
                {
                    nonWorkDomains?.Add(domain);

                    // The outer loop does not stop at the first miss, so nonWorkDomains collects
                    // every non-work domain.
                    if (result)
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Three-valued: false when there is no usable policy, null for an item that is not Sent or
        /// is already Submitted, otherwise whether any chosen address is in a work domain. When
        /// emailIdLabels is given, HasWorkDomain fills it with 1 or 0 for each checked address.
        /// </summary>
        public static bool? IsUnderWorkDomain(MailItem mailItem,
            Dictionary<string, int> emailIdLabels = null,
            MailType mailType = MailType.Unknown)
        {
            if (Policy == null)
            {
                return false;
            }

            if (Policy.action == PolicyAction.Undefined)
            {
                Dbg.WriteLine("Skipped. Undefined policy action", "IsUnderWorkDomain");
                return false;
            }


            if (!mailItem.Sent)
            {
                Dbg.WriteLine("MailItem is draft", "IsUnderWorkDomain");
                return null;
            }

            if (mailItem.Submitted)
            {
                Dbg.WriteLine("Submitted mailitem", "IsUnderWorkDomain");
                return null;
            }

            HashSet<string> emailScanList = new HashSet<string>();

            // Sent checks every recipient and Receive only the sender. Unknown asks
            // IsSentBetweenAccounts: mail between own accounts checks recipients and sender, mail
            // sent from this Outlook checks recipients other than originators, and anything else
            // checks only the sender.
            if (mailType == MailType.Sent)
            {
                foreach (Recipient atNameRecipient in mailItem.Recipients)
                {
                    string address = GetSMTPAddressOfRecipient(atNameRecipient);
                    if (string.IsNullOrEmpty(address))
                    {
                        ErrorLog("Recipient SMTP address is empty", "IsUnderWorkDomain");
                        continue;
                    }
                    emailScanList.Add(address);
                }
            }
            else if (mailType == MailType.Receive)
            {
                // GetSenderAddress may return an empty string; HasWorkDomain removes it before
                // checking.
                emailScanList.Add(GetSenderAddress(mailItem));
            }
            else if (mailType == MailType.Unknown)
            {
                bool sentFromThisOutlook;
                if (IsSentBetweenAccounts(mailItem, out sentFromThisOutlook))
                {
                    foreach (Recipient atNameRecipient in mailItem.Recipients)
                    {
                        string address = GetSMTPAddressOfRecipient(atNameRecipient);
                        if (string.IsNullOrEmpty(address))
                        {
                            ErrorLog("Recipient SMTP address is empty", "IsUnderWorkDomain");
                            continue;
                        }
                        emailScanList.Add(address);
                    }
                    emailScanList.Add(GetSenderAddress(mailItem));
                }
                else if (sentFromThisOutlook)
                {
                    foreach (Recipient recipient in mailItem.Recipients)
                    {
                        // Only this branch leaves out olOriginator entries; the Sent branch above
                        // includes every recipient.
                        if (recipient.Type != (int)OlMailRecipientType.olOriginator)
                        {
                            string address = GetSMTPAddressOfRecipient(recipient);
                            if (string.IsNullOrEmpty(address))
                            {
                                ErrorLog("Recipient SMTP address is empty", "IsUnderWorkDomain");
                                continue;
                            }
                            emailScanList.Add(address);
                        }
                    }
                }
                else
                {
                    emailScanList.Add(GetSenderAddress(mailItem));
                }
            }
            return HasWorkDomain(emailScanList, emailIdLabels);
        }

        /// <summary>
        /// Chooses addresses exactly as IsUnderWorkDomain does, but returns false rather than null
        /// for unsent and submitted items and collects no labels.
        /// </summary>
        public static bool IsInsideWorkDomain(MailItem mailItem, MailType mailType = MailType.Unknown)
        {
            // Check Policy if there was defined policy
            if (Policy == null)
            {
                return false;
            }

            if (Policy.action == PolicyAction.Undefined)
            {
                Dbg.WriteLine("Skipped. Undefined policy action", "IsInsideWorkDomain");
                return false;
            }

            // Check Draft
            if (!mailItem.Sent)
            {
                return false;
            }

            // Check submitted
            if (mailItem.Submitted)
            {
                return false;
            }

            HashSet<string> emailScanList = new HashSet<string>();

            if (mailType == MailType.Sent)
            {
                foreach (Recipient recipient in mailItem.Recipients)
                {
                    string address = GetSMTPAddressOfRecipient(recipient);
                    if (string.IsNullOrEmpty(address))
                    {
                        ErrorLog("Recipient SMTP address is empty", "IsInsideWorkDomain");
                        continue;
                    }
                    emailScanList.Add(address);
                }
            }
            else if (mailType == MailType.Receive)
            {
                emailScanList.Add(GetSenderAddress(mailItem));
            }
            else if (mailType == MailType.Unknown)
            {
                bool sentFromThisOutlook;
                if (IsSentBetweenAccounts(mailItem, out sentFromThisOutlook))
                {
                    foreach (Recipient recipient in mailItem.Recipients)
                    {
                        string address = GetSMTPAddressOfRecipient(recipient);
                        if (string.IsNullOrEmpty(address))
                        {
                            ErrorLog("Recipient SMTP address is empty", "IsInsideWorkDomain");
                            continue;
                        }
                        emailScanList.Add(address);
                    }
                    emailScanList.Add(GetSenderAddress(mailItem));
                }
                else if (sentFromThisOutlook)
                {
                    foreach (Recipient recipient in mailItem.Recipients)
                    {
                        if (recipient.Type != (int)OlMailRecipientType.olOriginator)
                        {
                            string address = GetSMTPAddressOfRecipient(recipient);
                            if (string.IsNullOrEmpty(address))
                            {
                                ErrorLog("Recipient SMTP address is empty", "IsInsideWorkDomain");
                                continue;
                            }
                            emailScanList.Add(address);
                        }
                    }
                }
                else
                {
                    emailScanList.Add(GetSenderAddress(mailItem));
                }
            }
            return HasWorkDomain(emailScanList);
        }

        /// <summary>
        /// True when the domain of at least one address, meaning the text after its first '@',
        /// matches a policy work domain; an empty set gives false. Without emailIdLabels the loop
        /// stops at the first work address; with it, every address is labelled, so the dictionary
        /// must not already hold any of these addresses, because Dictionary.Add throws on a
        /// duplicate key and nothing here catches it.
        /// </summary>
        private static bool HasWorkDomain(HashSet<string> emailScanList, Dictionary<string, int> emailIdLabels = null)
        {
            // Check Policy if there was defined policy
            if (Policy == null)
            {
                Dbg.WriteLine("Policy is null", "HasWorkDomain");
                return false;
            }

            if (Policy.action == PolicyAction.Undefined)
            {
                Dbg.WriteLine("Skipped. Undefined policy action", "HasWorkDomain");
                return false;
            }

            bool result = false;

            emailScanList.Remove(null);
            emailScanList.Remove("");

            foreach (string email in emailScanList)
            {
                string domain;
                try
                {
                    int index = email.IndexOf('@');
                    domain = email.Substring(index + 1);
                }
                catch (Exception e)
                {
                    ErrorLog($"Exception caught : {e}", "HasWorkDomain");
                    continue;
                }

                bool isWork = false;
                foreach (EmailDomain emailDomain in Policy.emailDomains)
                {
                    // The domain loop has no break and checks every entry; the outcome is the same
                    // as stopping at the first match.
                    if (emailDomain.emailDomainName.Equals(domain, StringComparison.CurrentCultureIgnoreCase))
                    {
                        isWork = true;
                    }
                }

                emailIdLabels?.Add(email, isWork ? 1 : 0);

                if (isWork)
                {
                    result = true;
                    if (emailIdLabels == null)
                    {
                        break;
                    }
                }

            }
            return result;
        }

        #endregion

        /// <summary>
        /// Builds a save record from the mail; any exception while reading the item makes the whole
        /// result null instead of a partial record.
        /// </summary>
        public static OutlookAttachmentsSaveInfo GetOutlookAttachmentsSaveInfo(MailItem mailItem)
        {
            if (mailItem == null)
            {
                return null;
            }

            OutlookAttachmentsSaveInfo saveInfo = new OutlookAttachmentsSaveInfo();

            try
            {
                saveInfo.from = GetSenderAddress(mailItem);
                if (saveInfo.from == null)
                {
                    saveInfo.from = "";
                }

                if (mailItem.Recipients != null)
                {
                    foreach (Recipient to in mailItem.Recipients)
                    {
                        if (to != null)
                        {
                            // The address is resolved before the type switch, so an originator
                            // with no address is still logged as empty; recipients without an
                            // address are left out of every list, and continue inside the switch
                            // moves to the next recipient, so originators never reach a list.
                            string address = GetSMTPAddressOfRecipient(to);
                            if (string.IsNullOrEmpty(address))
                            {
                                ErrorLog("Recipient SMTP address is empty", "GetOutlookAttachmentsSaveInfo");
                                continue;
                            }
                            switch ((OlMailRecipientType)to.Type)
                            {
                                case OlMailRecipientType.olOriginator:
                                    continue;
                                case OlMailRecipientType.olTo:
                                    saveInfo.to.Add(address);
                                    break;
                                case OlMailRecipientType.olCC:
                                    saveInfo.cc.Add(address);
                                    break;
                                case OlMailRecipientType.olBCC:
                                    saveInfo.bcc.Add(address);
                                    break;
                            }
                        }
                    }
                }

                if (mailItem.Subject != null)
                {
                    saveInfo.subject = mailItem.Subject;
                }

                saveInfo.bodyFormat = mailItem.BodyFormat;
                if (mailItem.Body != null)
                {
                    saveInfo.body = mailItem.Body;
                }

                // draft is the inverse of Sent; SentOn and ReceivedTime are stored through
                // DateTime.ToString, so their text follows the current culture.
                saveInfo.draft = !mailItem.Sent;
                DateTime sentOn = mailItem.SentOn;
                saveInfo.sentOn = mailItem.SentOn.ToString();

                DateTime receivedTime = mailItem.ReceivedTime;
                saveInfo.receivedTime = mailItem.ReceivedTime.ToString();

                return saveInfo;
            }
            catch (Exception e)
            {
                ErrorLog($"Exception caught : {e.Message}\nStackTrace : {e.StackTrace}", "GetOutlookAttachmentsSaveInfo");
                return null;
            }
        }
        /// <summary>
        /// Builds the event record for reporting. Unlike GetOutlookAttachmentsSaveInfo it has no
        /// surrounding try, and it resolves recipients with GetSMTPAddressListOfRecipient, so a
        /// distribution list contributes its expanded member addresses.
        /// </summary>
        public static Edlp.Event.Email GetOutlookMailInfo(MailItem mailItem)
        {
            if (mailItem == null)
            {
                return null;
            }
            Edlp.Event.Email emailInfo = new Edlp.Event.Email();

            Account accountSender = mailItem.SendUsingAccount;

            // Sender order: the sending account's SMTP address, then SenderEmailAddress if it
            // contains '@', then the session's current user, replaced by the Exchange primary SMTP
            // address when one can be resolved.
            if (accountSender != null) //for multiple mail account possibility
            {
                emailInfo.From = accountSender.SmtpAddress;
            }
            else if (!string.IsNullOrEmpty(mailItem.SenderEmailAddress) && mailItem.SenderEmailAddress.Contains(@"@"))
            {
                emailInfo.From = mailItem.SenderEmailAddress;
            }
            else if (mailItem.Session != null && mailItem.Session.CurrentUser != null)
            {
                emailInfo.From = mailItem.Session.CurrentUser.Address;
                if (mailItem.Session.CurrentUser.AddressEntry != null)
                {
                    ExchangeUser sender = mailItem.Session.CurrentUser.AddressEntry.GetExchangeUser();
                    if (sender != null)
                    {
                        emailInfo.From = sender.PrimarySmtpAddress;
                    }
                }
            }

            // From is never left null, even when every step above gave nothing.
            if (emailInfo.From == null)
            {
                emailInfo.From = string.Empty;
            }

            // olOriginator recipients are skipped, and recipient types outside the three handled
            // cases match no case and are dropped as well.
            foreach (Recipient recipient in mailItem.Recipients)
            {
                if (recipient != null)
                {
                    HashSet<string> recipientAddressSet = GetSMTPAddressListOfRecipient(recipient);
                    switch ((OlMailRecipientType)recipient.Type)
                    {
                        case OlMailRecipientType.olOriginator:
                            continue;
                        case OlMailRecipientType.olTo:
                            emailInfo.To.AddRange(recipientAddressSet);
                            break;
                        case OlMailRecipientType.olCC:
                            emailInfo.Cc.AddRange(recipientAddressSet);
                            break;
                        case OlMailRecipientType.olBCC:
                            emailInfo.Bcc.AddRange(recipientAddressSet);
                            break;
                    }
                }
            }

            // Subject and body are trimmed of CR, LF and spaces at both ends and only stored when
            // text remains. For example, a subject of two spaces, "Hello" and a line break becomes
            // "Hello", while a subject made only of line breaks is not stored.
            char[] trimCharacters = { '\r', '\n', ' ' };
            if (!string.IsNullOrEmpty(mailItem.Subject))
            {
                string subject = mailItem.Subject.Trim(trimCharacters);
                if (subject.Length != 0)
                {
                    emailInfo.Subject = subject;
                }
            }

            if (!string.IsNullOrEmpty(mailItem.Body))
            {
                string body = mailItem.Body.Trim(trimCharacters);
                if (body.Length != 0)
                {
                    emailInfo.Body = body;
                }
            }

            if (mailItem.Attachments.Count > 0)
            {
                foreach (Attachment attachment in mailItem.Attachments)
                {
                    var edlpAttachment = new Edlp.Event.EmailAttachment();
                    edlpAttachment.Name = attachment.FileName;
                    // The FilePath custom property replaces FileName as the name when it can be
                    // read; GetProperty throws when the property is absent, and the empty catch
                    // then leaves FileName in place.
                    try { edlpAttachment.Name = attachment.PropertyAccessor.GetProperty(FilePathSchemaName); } catch (Exception) { }
                    emailInfo.Attachments.Add(edlpAttachment);
                }
            }

            return emailInfo;
        }
        #endregion
    }
}
