using System.Collections;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using agent_troubleshooting_tool;
using Microsoft.Win32;
using Xunit;

namespace AgentClientApps.Tests.TroubleshootingTool
{
    public class TroubleshootingToolTests
    {
        /// <summary>
        /// Registry_Oper writes under the 32-bit view. The native reads below use the WOW6432Node
        /// spelling of the same key.
        /// </summary>
        private const string TestKey = @"ZenvaTix\TroubleshootingToolTest";

        [Fact]
        public void RegistryOperWritesAndReadsUnderBothSpellingsOfThe32BitKey()
        {
            try
            {
                Registry_Oper registry = new Registry_Oper();
                registry.write_intvalue(TestKey, "CrashCount_swmeter", 4);
                registry.write_intvalue(TestKey, "CrashCount_dcagent", -1);
                registry.write_intvalue(TestKey, "Other", 7);

                Assert.Equal(4, registry.get_intvalue(TestKey, "CrashCount_swmeter"));
                // A value that does not exist reads as 0.
                Assert.Equal(0, registry.get_intvalue(TestKey, "Missing"));
                Assert.Equal("4", NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, @"SOFTWARE\WOW6432Node\" + TestKey, "CrashCount_swmeter", 512));
                // This overload returns the given default for a missing value.
                Assert.Equal("none", NativeRegistryInterop.ReadValueAsString(NativeRegistryInterop.HKEY_LOCAL_MACHINE, @"SOFTWARE\WOW6432Node\" + TestKey, "Missing", "none", 512));

                // Only names starting with the prefix come back, so "Other" is left out. Hashtable
                // order is unspecified, which is why the names are sorted.
                Hashtable crashes = registry.Enumerate_Key(TestKey, "CrashCount");
                Assert.Equal(new[] { "CrashCount_dcagent", "CrashCount_swmeter" }, crashes.Keys.Cast<string>().OrderBy(name => name));
                Assert.Equal(3, registry.Enumerate_Key(TestKey).Count);
                // A key that does not exist gives an empty table, not an exception.
                Assert.Empty(registry.Enumerate_Key(TestKey + @"\Absent"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\" + TestKey, false);
            }
        }

        [Fact]
        public void ScanTableKeepsEveryRowAddedFromSeveralWorkers()
        {
            scanDataTable table = new scanDataTable();
            table.Columns.Add("item");
            table.Columns.Add("value");
            // global_data.RemoveDuplicateRows can't be reached here: global_data holds WPF-typed statics.
            Parallel.For(0, 200, i => table.SyncAdd("item" + (i % 50), i.ToString()));
            Assert.Equal(200, table.Rows.Count);
        }

        [Fact]
        public void CrashCountCellsReadAsNumbersAndEmptyOrTextAsZero()
        {
            Assert.Equal(5.0, ((object)"5").ToDouble());
            Assert.Equal(0.0, System.DBNull.Value.ToDouble());
            // Text that is not a number reads as 0, not an exception.
            Assert.Equal(0.0, ((object)"n/a").ToDouble());
        }

        [Fact]
        public void LogIsRotatedOnceItPassesTwoMegabytes()
        {
            using (TempFolder folder = new TempFolder())
            {
                string live = folder.Path + "TroubleshootingTool.log";
                // 3 MB of zeros, above the 2 MB limit.
                File.WriteAllBytes(live, new byte[3 * 1024 * 1024]);
                Logger.CurrentLogPath = folder.Path;
                Logger.logger = new StreamWriter(live, true);
                Logger.enable_logging = true;
                try
                {
                    Logger.CheckLogsize();
                    Logger.USERMSG("after {0}", "rotation");
                }
                finally
                {
                    // Closed before the files are read, so the writer's text reaches the file and
                    // its handle is released.
                    Logger.close();
                    Logger.enable_logging = false;
                }
                // The whole old log moves to TroubleshootingTool1.log.
                Assert.True(new FileInfo(folder.Path + "TroubleshootingTool1.log").Length >= 3 * 1024 * 1024);
                string rest = File.ReadAllText(live);
                // The live log starts fresh and holds only what was written after rotation.
                Assert.True(rest.Length < 1024 * 1024);
                Assert.Contains("[INFO] after rotation", rest);
            }
        }
    }
}
