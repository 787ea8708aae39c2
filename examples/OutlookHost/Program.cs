using System;
using System.IO;
using DLPOutlookAddIn;
using StandIn;

namespace OutlookHost
{
    /// <summary>
    /// Plays Outlook's part for the DLP add-in against the stand-in agent: starts the add-in, sends a
    /// plain and a sensitive mail, and saves the attachments of a work mail.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The add-in's windows are Windows Forms windows and need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // Each run gets its own folder. It is deleted only after the using blocks have
            // disposed the agent and the user.
            string folder = Path.Combine(Path.GetTempPath(), "OutlookHost_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // These must match ExamplePolicy, whose file the add-in reads.
            using (StandInAgent agent = new StandInAgent { PolicyVersion = ExamplePolicy.Version, SensitiveLabelId = ExamplePolicy.SensitiveLabelId })
            using (User user = new User(folder))
            {
                agent.Start();
                MemApplication outlook = new MemApplication { Version = "16.0.5000.1000" };
                outlook.Namespace.AccountList.Add(new MemAccount { SmtpAddress = "me@corp.example" });

                // The object initializer sets PolicyFilePath before Startup runs, so startup loads
                // this policy.
                ThisAddIn addIn = new ThisAddIn(outlook) { PolicyFilePath = ExamplePolicy.Write(folder) };
                addIn.Startup();
                Ribbon1 ribbon = (Ribbon1)addIn.CreateRibbonExtensibilityObject();
                string ribbonXml = ribbon.GetCustomUI("Microsoft.Outlook.Mail.Compose");
                Console.WriteLine("Add-in started: policy version {0}; ribbon for Outlook {1}: {2}", Util.Policy.PolicyVersion, outlook.Version,
                    ribbonXml == null ? "none" : ribbonXml.Length + " characters of XML");

                MemMailItem plain = new MemMailItem { Subject = "Agenda", Body = "See you at ten." }.To("ann@partner.example");
                plain.AttachmentList.AddFile("agenda.txt", "1. Welcome");
                plain.AttachmentList.AddFile("map.txt", "Second floor");
                // Send returns Cancel, so true means the add-in stopped the mail.
                Console.WriteLine("Send a plain mail with 2 attachments: Cancel={0}", outlook.Send(plain));

                MemMailItem sensitive = new MemMailItem { Subject = "Figures", Body = "Attached." }.To("ann@partner.example");
                sensitive.AttachmentList.AddFile("salaries.txt", "CONFIDENTIAL salary list");
                Console.WriteLine("Send a mail with a sensitive attachment: Cancel={0}", outlook.Send(sensitive));

                // The mail is sent, and both sender and recipient are in corp.example, the
                // policy's work domain.
                MemMailItem work = new MemMailItem { Subject = "Budget", Body = "Budget attached.", Sent = true, SenderEmailAddress = "me@corp.example", SentOn = new DateTime(2026, 12, 14, 9, 30, 0) }.To("bob@corp.example");
                work.AttachmentList.AddFile("budget.txt", "Q1 budget");
                outlook.Explorer.SelectedItems.Add(work);
                bool cancelDefault = false;
                // The save override reads the selection through the explorer passed as the ribbon
                // context.
                ribbon.SaveAttachAsOverrideWrapper(new MemRibbonControl { Context = outlook.Explorer }, ref cancelDefault);
                Console.WriteLine("Save the attachments of a sent work mail: Outlook's own command skipped={0}, saved={1}", cancelDefault, File.Exists(Path.Combine(folder, "budget.txt")));

                System.Threading.Thread.Sleep(500);
                Console.WriteLine("The user: {0}", string.Join("; ", user.Answers));
                Console.WriteLine("The agent scanned: {0}", string.Join(", ", agent.ScannedFiles));
                foreach (var message in agent.SimplexMessages)
                {
                    Console.WriteLine("The agent received command {0}: {1}", message.Key, message.Value);
                }
                addIn.Shutdown();
            }
            // The delete is recursive, removing the saved attachment and the policy file with the
            // folder.
            Directory.Delete(folder, true);
            return 0;
        }
    }
}
