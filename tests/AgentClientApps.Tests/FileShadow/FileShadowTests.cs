using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using AgentServer;
using AgentUtil;
using FileShadow;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AgentClientApps.Tests.FileShadowTests
{
    public class FileShadowTests
    {
        /// <summary>
        /// The agent's settings JSON named by the agent key, pointing the program at the stand-in server.
        /// </summary>
        private static void AgentSettings(AgentRegistryKey key, TempFolder agent, int serverPort)
        {
            // The program finds its settings through the path stored under this registry value, so
            // this is set before it runs.
            key.Set(AgentConstants.REGVAL_GV_JSON_PATH, agent.File("agent_variables.json", new JObject(
                new JProperty("agent_installed_dir", agent.Path), new JProperty("agent_resource_id", "301"),
                new JProperty("computer_name", "PC1"), new JProperty("customer_id", "5"),
                new JProperty("server_ip_address", "127.0.0.1"), new JProperty("server_port", serverPort.ToString()),
                new JProperty("server_protocol", "http")).ToString()));
        }

        private static void RunProgram(params string[] args)
        {
            // Runs the program's entry point in-process, so its statics (detector, GlobalData) are
            // reachable from the test.
            typeof(FileShadow.Program).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        /// <summary>
        /// What Windows sends when the watched drive is about to be removed (DBT_DEVICEQUERYREMOVE on the hooked handle).
        /// </summary>
        private static void QueryRemove()
        {
            // Unmanaged because the handler reads the header through LParam. It is freed only
            // after WndProc returns.
            IntPtr header = Marshal.AllocHGlobal(64);
            Marshal.WriteInt32(header, 4, 6);
            System.Windows.Forms.Message message = System.Windows.Forms.Message.Create(IntPtr.Zero, 0x219, (IntPtr)0x8001, header);
            // Goes to the detector the running program created, which ends the watch and lets
            // RunProgram return.
            FileShadow.Program.detector.WndProc(ref message);
            Marshal.FreeHGlobal(header);
        }

        [Fact]
        public void FilesCopiedToTheDriveAreShadowedAndTheirRecordsPostedOnTheNextStop()
        {
            int port = LoopbackHttpServer.FreePort();
            using (TempFolder agent = new TempFolder())
            using (TempFolder drive = new TempFolder())
            using (AgentRegistryKey key = new AgentRegistryKey())
            using (StandInAgentServer server = new StandInAgentServer(port))
            {
                AgentSettings(key, agent, port);
                // EXT_EXC excludes setup.exe, MAX_FS_SIZE is exceeded by big.bin's 2048 bytes, and
                // CR_UUID names the server credential below.
                agent.File(@"device\fs\policy.json_tmp", "{\"EN_FS\":true,\"MAX_FS_SIZE\":1,\"EXT_EXC\":[\"exe\"],\"INC_SUB_DIR\":true,\"CR_UUID\":[\"c-1\"],\"RSP\":[\"\\\\\\\\files\\\\shadow\"]}");
                server.Credentials = JArray.Parse("[{\"added_time\":1,\"domain_netbios_name\":\"CORP\",\"crd_enc_type\":1,\"credential_id\":4,\"credential_uuid\":\"c-1\",\"last_modified_time\":1,\"credential_name\":\"share\",\"crd_password\":\"x\",\"credential_type\":1,\"crd_username\":\"svc\"}]");
                string root = drive.Path.TrimEnd('\\');

                // RunProgram blocks this thread in a message loop, so drive changes are made from
                // Forms timer ticks. They then happen after watching has begun.
                int ticks = 0;
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (sender, e) =>
                {
                    if (++ticks == 2)
                    {
                        // The subfolder exists before notes.txt is written into it.
                        Directory.CreateDirectory(Path.Combine(root, "sub"));
                    }
                    else if (ticks == 4)
                    {
                        File.WriteAllText(Path.Combine(root, "report.txt"), "quarterly figures");
                        File.WriteAllText(Path.Combine(root, "sub", "notes.txt"), "notes");
                        File.WriteAllText(Path.Combine(root, "setup.exe"), "MZ");
                        File.WriteAllText(Path.Combine(root, "big.bin"), new string('x', 2048));
                    }
                    else if (ticks == 15)
                    {
                        // 15 ticks of 200 ms, about 3 s, give the copies time before the drive is
                        // reported as leaving.
                        timer.Stop();
                        QueryRemove();
                    }
                };
                timer.Start();
                RunProgram("1", root);

                // The share credential is fetched by the uuid the policy names.
                Assert.Contains(server.Posts, p => p.Key.StartsWith("//permission?") && p.Value.Contains("\"c-1\""));
                // Exactly one shadow folder, its name ending in " - " and the drive folder's name.
                string shadowFolder = Directory.GetDirectories(agent.Path + @"device\fs\data\").Single();
                Assert.EndsWith(" - " + Path.GetFileName(root), shadowFolder);
                Assert.Equal("quarterly figures", File.ReadAllText(Path.Combine(shadowFolder, "report.txt")));
                Assert.Equal("notes", File.ReadAllText(Path.Combine(shadowFolder, "sub", "notes.txt")));
                Assert.False(File.Exists(Path.Combine(shadowFolder, "setup.exe")));
                Assert.True(File.Exists(Path.Combine(shadowFolder, "FileData.json")));
                // Nothing is posted while watching; records wait for the stop command.
                Assert.DoesNotContain(server.Posts, p => p.Key.StartsWith("//devicecontroller"));

                // A second run given only the stop command posts the records kept from the first.
                RunProgram(((int)Command.FileShadow_Stop).ToString());

                KeyValuePair<string, string> post = server.Posts.Single(p => p.Key.StartsWith("//devicecontroller?&actionToCall=11&resourceid=301&computer=PC1&customerId=5"));
                JObject records = JObject.Parse(post.Value);
                Assert.Equal("PC1", (string)records["CN"]);
                Dictionary<string, JToken> byName = records["FI"].ToDictionary(r => (string)r["FN"]);
                Assert.Equal((int)FileStatus.Success, (int)byName["report.txt"]["LST"]);
                // notes.txt was copied locally, but its remote copy is still pending.
                Assert.Equal("[i18n]smp.agent.fs.LOCAL_SUCCESS_REMOTE_PENDING[/i18n]", (string)byName["notes.txt"]["RM"]);
                Assert.Equal("[i18n]smp.agent.fs.FILE_EXTENSION_EXCLUDED[/i18n]", (string)byName["setup.exe"]["RM"]);
                Assert.Equal("[i18n]smp.agent.fs.FILE_SIZE_EXCEEDED[/i18n]", (string)byName["big.bin"]["RM"]);
            }
        }

        [Fact]
        public void ATrustedDeviceTakesItsOwnSettingsAndAnyOtherThePolicysOnes()
        {
            using (TempFolder agent = new TempFolder())
            {
                GlobalVariables.agentDirectoryPath = agent.Path;
                agent.File(@"data\device-whitelists\7.json", "{\"WHITELIST_ID\":7,\"WHITELISTTODEVICE\":{\"" + (int)WhiteListType.TRUSTED + "\":[" +
                    "{\"VENDORID\":\"0951\",\"PRODID\":\"1666\",\"SERIALNO\":\"ABC123\"},{\"DIP\":\"USBSTOR\\\\DISK&VEN_X\\\\01\"}]}}");
                Policy policy = Newtonsoft.Json.JsonConvert.DeserializeObject<Policy>(
                    "{\"EN_FS\":false,\"MAX_FS_SIZE\":10,\"TD_FSS\":[{\"WHITELIST_ID\":7,\"EN_FS\":true,\"MAX_FS_SIZE\":500,\"EXT_EXC\":[\"iso\"]}]}");
                // Links TD_FSS entries to whitelist 7, whose file must already be under
                // data\device-whitelists.
                policy.ProcessFileShadowSettings();

                // The serial number matches despite its lower case.
                PolicySettings byIds = policy.LoadPolicySettings(new FileData { VendorId = "0951", ProductId = "1666", SerialNumber = "abc123" });
                // The device instance path also matches ignoring case.
                PolicySettings byPath = policy.LoadPolicySettings(new FileData { DeviceInstancePath = @"usbstor\disk&ven_x\01" });
                // Matching vendor and product ids with another serial don't match, so the
                // policy-wide settings apply.
                PolicySettings other = policy.LoadPolicySettings(new FileData { VendorId = "0951", ProductId = "1666", SerialNumber = "XYZ", DeviceInstancePath = @"USBSTOR\DISK&VEN_Y\02" });

                Assert.True(byIds.EnableFileShadow);
                Assert.Equal(500, byIds.FileSizeLimit);
                Assert.Equal(new List<string> { "iso" }, byIds.FileExtensionsExclude);
                Assert.Equal(500, byPath.FileSizeLimit);
                Assert.False(other.EnableFileShadow);
                Assert.Equal(10, other.FileSizeLimit);
            }
        }

        [Fact]
        public void AHiddenFileIsRejectedUnlessHiddenFilesAreShadowed()
        {
            using (TempFolder agent = new TempFolder())
            using (TempFolder drive = new TempFolder())
            {
                string root = drive.Path.TrimEnd('\\');
                string hidden = Path.Combine(root, ".secret");
                File.WriteAllText(hidden, "x");
                FileData data = new FileData { DeviceLetter = root, LocalShadowPath = agent.Path };
                // ShadowFile reads the static GlobalData.DevicePolicy, so it is set first and
                // changed between calls.
                GlobalData.DevicePolicy = new PolicySettings { EnableFileShadow = true, FileSizeLimit = 1, IncludeHiddenFiles = false };

                FileShadow.Program.ShadowFile(data, hidden, FileType.Created);
                GlobalData.DevicePolicy.IncludeHiddenFiles = true;
                File.WriteAllText(Path.Combine(root, ".profile"), "y");
                FileShadow.Program.ShadowFile(data, Path.Combine(root, ".profile"), FileType.Created);

                // Both files are hidden by their leading dot alone; only the setting differs
                // between the calls.
                Assert.Equal(FileStatus.Rejected, data.RejectedFiles[hidden].LocalShadowStatus);
                Assert.Equal(FileStatus.Success, data.LocalSuccessFiles[Path.Combine(root, ".profile")].LocalShadowStatus);
            }
        }

        [Fact]
        public void TheRemarkTellsWhichCopyFailedAndWhy()
        {
            File_Info remoteInUse = new File_Info { LocalShadowStatus = FileStatus.Success, RemoteShadowStatus = FileStatus.Error, LastErrorCode = ErrorCode.FILE_IN_USE };
            File_Info localDenied = new File_Info { LocalShadowStatus = FileStatus.Error, LastErrorCode = ErrorCode.ACCESS_DENIED };
            File_Info both = new File_Info { LocalShadowStatus = FileStatus.Success, RemoteShadowStatus = FileStatus.Success, LocalShadowPath = "p", RemoteShadowPath = "q" };
            foreach (File_Info info in new[] { remoteInUse, localDenied, both })
            {
                info.SetStatusAndRemarks();
            }

            // A local success with a remote error leaves the whole status InProgress, and the
            // remark names both sides.
            Assert.Equal(FileStatus.InProgress, remoteInUse.Status);
            Assert.Equal("[i18n]smp.agent.fs.LS_RF_FILE_IN_USE[/i18n]", remoteInUse.Remarks);
            Assert.Equal(FileStatus.Error, localDenied.Status);
            Assert.Equal("[i18n]smp.agent.fs.LOCAL_FAILED_ACCESS_DENIED[/i18n]", localDenied.Remarks);
            // With the local copy failed, the remote path shows "-".
            Assert.Equal("-", localDenied.RemoteShadowPath);
            Assert.Equal(FileStatus.Success, both.Status);
        }
    }
}
