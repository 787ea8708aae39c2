using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DLPOutlookAddIn;
using Microsoft.Office.Interop.Outlook;
using OutlookHost;
using Xunit;

namespace AgentClientApps.Tests.DLPOutlookAddInTests
{
    public class AddInTests
    {
        /// <summary>The add-in started by a stand-in Outlook on the policy above; the user's account is me@corp.example.</summary>
        internal static MemApplication StartAddIn(TempFolder folder, string policyJson = ExamplePolicy.Json, string version = "16.0.5000.1000")
        {
            MemApplication outlook = new MemApplication { Version = version };
            outlook.Namespace.AccountList.Add(new MemAccount { SmtpAddress = "me@corp.example" });
            // The policy file is written before Startup, which reads it from PolicyFilePath.
            new ThisAddIn(outlook) { PolicyFilePath = folder.File("dlp_policy.json", policyJson) }.Startup();
            return outlook;
        }

        [Fact]
        public void StartUpLoadsThePolicyAndABrokenOneLeavesNoAction()
        {
            using (TempFolder folder = new TempFolder())
            {
                MemApplication outlook = StartAddIn(folder);
                // Startup publishes Outlook's namespace and the loaded policy through the static
                // Util, which the other tests read.
                Assert.Same(outlook.Namespace, Util.ns);
                Assert.Equal(42, Util.Policy.PolicyVersion);
                Assert.Equal("corp.example", Util.Policy.emailDomains.Single().emailDomainName);
                Assert.Equal(3, AgentUtil.PolicyUtil.GetSensitiveLabelId(Util.Policy.LabelInfos));
                Assert.True(Util.Policy.AutoClassifyBoundaryData);

                // Reset first, so the Undefined action below comes from the broken file and not
                // from the policy still held.
                Util.Policy = new CommonStructuresNET.OutlookPolicy();
                // A file with only a version leaves the action unset.
                StartAddIn(folder, "{ \"policyVersion\": \"43\" }");
                Assert.Equal(CommonStructuresNET.PolicyAction.Undefined, Util.Policy.action);
            }
        }

        [Fact]
        public void TheRibbonIsGivenForOutlook2013AndLaterAndNamesOnlyCallbacksTheRibbonHas()
        {
            using (TempFolder folder = new TempFolder())
            {
                // Versions 15 and 16 get a ribbon; version 14 below gets none.
                foreach (string version in new[] { "15.0.4569.1506", "16.0.5000.1000" })
                {
                    string ribbonXml = new ThisAddIn(new MemApplication { Version = version }).CreateRibbonExtensibilityObject().GetCustomUI("Microsoft.Outlook.Mail.Compose");
                    IEnumerable<string> callbacks = XDocument.Parse(ribbonXml).Descendants().Attributes()
                        .Where(a => a.Name.LocalName.StartsWith("on") || a.Name.LocalName.StartsWith("get")).Select(a => a.Value);
                    Assert.Contains("SaveAttachAsOverrideWrapper", callbacks);
                    Assert.All(callbacks, name => Assert.NotNull(typeof(Ribbon1).GetMethod(name, BindingFlags.Public | BindingFlags.Instance)));
                }
                Assert.Null(new ThisAddIn(new MemApplication { Version = "14.0.7015.1000" }).CreateRibbonExtensibilityObject().GetCustomUI("Microsoft.Outlook.Mail.Compose"));
            }
        }

        [Fact]
        public void AMailIsWorkWhenAnAddressIsInAWorkDomain()
        {
            using (TempFolder folder = new TempFolder())
            {
                StartAddIn(folder);
                // The CC address has an upper-case domain: domain matching ignores case.
                MemMailItem sent = new MemMailItem { Sent = true, SenderEmailAddress = "me@corp.example" }.To("ann@partner.example").To("bob@CORP.example", OlMailRecipientType.olCC);
                MemMailItem received = new MemMailItem { Sent = true, SenderEmailAddress = "eve@partner.example" }.To("me@corp.example");
                MemMailItem draft = new MemMailItem { Sent = false, SenderEmailAddress = "me@corp.example" }.To("bob@corp.example");
                Dictionary<string, int> labels = new Dictionary<string, int>();

                Assert.True(DLPOutlookAddIn.PolicyUtil.IsUnderWorkDomain(sent, labels, MailType.Unknown));
                // Every recipient address is added to labels as written, case kept.
                Assert.Equal(new Dictionary<string, int> { { "ann@partner.example", 0 }, { "bob@CORP.example", 1 } }, labels);
                // A mail received from outside is not work, even with the user's work address as
                // recipient.
                Assert.False(DLPOutlookAddIn.PolicyUtil.IsUnderWorkDomain(received, null, MailType.Unknown));
                // An unsent mail gives null, neither work nor non-work.
                Assert.Null(DLPOutlookAddIn.PolicyUtil.IsUnderWorkDomain(draft, null, MailType.Unknown));
            }
        }

        [Fact]
        public void RecipientsResolveToTheirSmtpAddressesAndListsToTheirMembers()
        {
            MemRecipient bySmtpProperty = new MemRecipient { Address = "/o=Corp/cn=ann" };
            // The Address is not SMTP, so the SMTP address is read from this property instead.
            bySmtpProperty.Properties.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E", "ann@corp.example");
            MemRecipient exchangeUser = new MemRecipient { Address = "/o=Corp/cn=bob", AddressEntry = new MemAddressEntry { PrimarySmtpAddress = "bob@corp.example" } };
            MemAddressEntry innerList = new MemAddressEntry { AddressEntryUserType = OlAddressEntryUserType.olOutlookDistributionListAddressEntry };
            // The cast value is not a named user type; the member is still resolved by its
            // Address.
            innerList.MemberList.Add(new MemAddressEntry { AddressEntryUserType = (OlAddressEntryUserType)30, Address = "carl@partner.example" });
            MemAddressEntry list = new MemAddressEntry { AddressEntryUserType = OlAddressEntryUserType.olExchangeDistributionListAddressEntry };
            list.MemberList.Add(new MemAddressEntry { PrimarySmtpAddress = "dan@corp.example" });
            list.MemberList.Add(innerList);
            // The inner list contains the outer one, and the assertion below shows that expansion
            // still ends.
            innerList.MemberList.Add(list);

            Assert.Equal("ann@corp.example", OutlookUtil.GetSMTPAddressOfRecipient(bySmtpProperty));
            Assert.Equal("bob@corp.example", OutlookUtil.GetSMTPAddressOfRecipient(exchangeUser));
            // The list's own Address is included alongside its members.
            Assert.Equal(new HashSet<string> { "dan@corp.example", "carl@partner.example", "all-staff" },
                         OutlookUtil.GetSMTPAddressListOfRecipient(new MemRecipient { Address = "all-staff", AddressEntry = list }));
        }

        [Fact]
        public void ForwardingSeveralMailsMakesOneMailWithEachAttached()
        {
            using (TempFolder folder = new TempFolder())
            {
                MemApplication outlook = StartAddIn(folder);
                MemMailItem work = new MemMailItem { Subject = "Budget", Sent = true, SenderEmailAddress = "bob@corp.example" }.To("me@corp.example");
                MemMailItem other = new MemMailItem { Subject = "Lunch", Sent = true, SenderEmailAddress = "eve@partner.example" }.To("me@corp.example");
                outlook.Explorer.SelectedItems.AddRange(new object[] { work, other });
                bool cancelDefault = false;

                // The override replaces Outlook's own forward, so cancelDefault must come back
                // true.
                new Ribbon1().ForwardOverrideWrapper(new MemRibbonControl { Context = outlook.Explorer }, ref cancelDefault);

                Assert.True(cancelDefault);
                MemMailItem forward = outlook.CreatedItems.Single();
                // Attachment order is not asserted: the sort puts the non-Budget mail first before
                // comparing.
                Assert.Equal(new object[] { other, work }, forward.AttachmentList.Items.Select(a => a.EmbeddedItem).OrderBy(m => ((MailItem)m).Subject == "Budget").ToArray());
                // The forward records that a parent mail was work mail and the policy version in
                // force (a long).
                Assert.Equal(true, forward.Properties.GetProperty("http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/IsParentUnderWorkDomain"));
                Assert.Equal(42L, forward.Properties.GetProperty("http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/PolicyVersion"));
                Assert.True(forward.Displayed);
            }
        }
    }
}
