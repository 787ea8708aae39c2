/*
 * Runs the rdsrunasuser program's entry point inside this process with the given arguments and
 * reads the exit code it leaves in Environment.ExitCode.
 */
using System;
using System.Reflection;
using Xunit;

namespace AgentClientApps.Tests.RdsRunAsUserTests
{
    public class LaunchTests
    {
        private static int ExitCodeOf(params string[] args)
        {
            try
            {
                Assembly.Load("rdsrunasuser").EntryPoint.Invoke(null, new object[] { args });
                return Environment.ExitCode;
            }
            finally
            {
                // Resetting the exit code keeps one launch's failure from leaking into the next
                // call or becoming the test process's own exit code.
                Environment.ExitCode = 0;
            }
        }

        [Fact]
        public void ALaunchThatCannotStartExitsWithOne()
        {
            // A password argument shorter than its 18-character prefix.
            Assert.Equal(1, ExitCodeOf(@"CORP\alice", "short", "CORP", "explorer.exe"));
            // Without credentials: no cmd.exe to start here.
            Assert.Equal(1, ExitCodeOf(@"CORP\alice", "x", "CORP", "explorer.exe", "nocred"));
        }
    }
}
