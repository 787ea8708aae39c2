using System;
using System.Linq;
using DLPOutlookAddIn;
using Edlp.DataClassification;
using Newtonsoft.Json.Linq;
using OutlookHost;
using StandIn;
using Xunit;

namespace AgentClientApps.Tests.DLPOutlookAddInTests
{
    public class AgentExchangeTests
    {
        [Fact]
        public void APlainMailIsSentAndASensitiveOneStoppedWhenTheUserCancels()
        {
            using (TempFolder folder = new TempFolder())
            using (StandInAgent agent = new StandInAgent { PolicyVersion = ExamplePolicy.Version, SensitiveLabelId = ExamplePolicy.SensitiveLabelId })
            using (User user = new User(folder.Path))
            {
                agent.Start();
                MemApplication outlook = AddInTests.StartAddIn(folder);
                MemMailItem plain = new MemMailItem { Subject = "Agenda", Body = "See you at ten." }.To("ann@partner.example");
                plain.AttachmentList.AddFile("agenda.txt", "1. Welcome");
                MemMailItem sensitive = new MemMailItem { Subject = "Figures" }.To("ann@partner.example");
                sensitive.AttachmentList.AddFile("notes.txt", "lunch at noon");
                sensitive.AttachmentList.AddFile("salaries.txt", "CONFIDENTIAL salary list");

                // Send returns true when the send is cancelled, so the plain mail goes and the
                // sensitive one is stopped.
                Assert.False(outlook.Send(plain));
                Assert.True(outlook.Send(sensitive));

                // Each part is scanned under an index prefix, attachments first, then body and
                // subject. With no body, the subject takes index 2, and scanning goes on past the
                // attachment that matched.
                Assert.Equal(new[] { "0_agenda.txt", "1_Body", "2_Subject", "0_notes.txt", "1_salaries.txt", "2_Subject" }, agent.ScannedFiles);
                Assert.Equal("told the mail is sensitive (salaries.txt), cancelled it", user.Answers.Single());
            }
        }

        [Fact]
        public void AFileIsWorkByTheLabelTheAgentHasForItUnderTheCurrentPolicy()
        {
            using (TempFolder folder = new TempFolder())
            using (StandInAgent agent = new StandInAgent { PolicyVersion = ExamplePolicy.Version })
            {
                agent.Start();
                AddInTests.StartAddIn(folder);
                // The label is set after start-up; 3 is the sensitive label of the policy.
                agent.FileLabel = path => path.EndsWith("plan.docx") ? 3 : 0;
                ClassificationWrapper1 fileInfo;

                Assert.True(CommonUtil.IsFileWork("/home/me/plan.docx", out fileInfo));
                Assert.Equal(3, fileInfo.MetaData.LabelId);
                Assert.False(CommonUtil.IsFileWork("/home/me/lunch.txt", out fileInfo));
                // A network path gives null, meaning no decision, not non-work.
                Assert.Null(CommonUtil.IsFileWork(@"\\files\share\plan.docx", out fileInfo));
                // Once the agent reports another policy version, the answer is null.
                agent.PolicyVersion = 41;
                Assert.Null(CommonUtil.IsFileWork("/home/me/plan.docx", out fileInfo));
            }
        }

        [Fact]
        public void TheAgentIsToldWhereAWorkMailsAttachmentsWereSaved()
        {
            using (TempFolder folder = new TempFolder())
            using (StandInAgent agent = new StandInAgent { PolicyVersion = ExamplePolicy.Version })
            using (User user = new User(folder.Path.TrimEnd('\\')))
            {
                agent.Start();
                MemApplication outlook = AddInTests.StartAddIn(folder);
                MemMailItem work = new MemMailItem { Subject = "Budget", Sent = true, SenderEmailAddress = "me@corp.example" }.To("bob@corp.example").To("ann@partner.example");
                work.AttachmentList.AddFile("budget.txt", "Q1 budget");
                outlook.Explorer.SelectedItems.Add(work);
                bool cancelDefault = false;

                // The folder path is trimmed so this path matches where Save As writes.
                string savedPath = System.IO.Path.Combine(folder.Path.TrimEnd('\\'), "budget.txt");
                // Under Mono, NetMQ can drop a message whose socket closes before its connection is made: save again (the file removed first, else Save As asks to overwrite it).
                for (int save = 0; save < 3 && agent.SimplexMessages.Count == 0; save++)
                {
                    System.IO.File.Delete(savedPath);
                    new Ribbon1().SaveAttachAsOverrideWrapper(new MemRibbonControl { Context = outlook.Explorer }, ref cancelDefault);
                    // Waits up to 5 s (50 × 100 ms) for the message before saving again.
                    for (int i = 0; i < 50 && agent.SimplexMessages.Count == 0; i++)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }

                Assert.True(cancelDefault);
                Assert.Equal("Q1 budget", System.IO.File.ReadAllText(savedPath));
                // The simplex message is a JSON envelope whose Message property holds the save
                // event.
                JObject saveEvent = (JObject)JObject.Parse(agent.SimplexMessages.Single().Value)["Message"];
                Assert.Equal(CommonStructuresNET.HeaderInfoCommand.HEADER_COMMAND_OUTLOOK_ATTACHMENTS_SAVE, agent.SimplexMessages.Single().Key);
                // Only the matched work domain is listed, while all To recipients are kept in
                // order.
                Assert.Equal(new JArray("corp.example"), saveEvent["m_MailInfo"]["domainsMatched"]);
                Assert.Equal(new JArray("bob@corp.example", "ann@partner.example"), saveEvent["m_MailInfo"]["to"]);
                Assert.EndsWith("budget.txt", (string)saveEvent["m_FilePaths"].Single());
            }
        }
    }
}
