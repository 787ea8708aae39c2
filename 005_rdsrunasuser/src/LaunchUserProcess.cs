/*
 * Starts a program for a command-line caller, optionally under another account's credentials. Main
 * reads four or five arguments and cuts the requested command line down to its last
 * backslash-separated segment. It runs that segment through cmd.exe /C, with two exceptions:
 * firewall.cpl goes through control.exe, and a bare cmd.exe path opens an interactive shell.
 * decrypt turns the password argument into plain text, which is then copied into a SecureString;
 * the five-argument form and a few control-panel targets skip credentials. After hidden launches,
 * KillProcessAndChildren removes cmd processes below this process, and any exception ends Main
 * silently with the exit code as last set.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.Security;

using System.IO;

namespace rdsrunasuser
{
    class LaunchUserProcess
    {
        public const string QL_ControlPanel = "control.exe";
        public const string QL_Explorer = "explorer.exe";
        public const string QL_AddOrRemove = "appwiz.cpl";
        public const string QL_Firewall = "firewall.cpl";
        public const string QL_DisplaySettings = "desk.cpl";
        public const string QL_CMD_PATH = "\\cmd.exe";
        public const string QL_NSLOOKUP = "Nslookup.exe";
        public const string QL_SAGERUN = "sagerun";
        public const string QL_SAGESET = "sageset";
        public const string QL_SAGERUN_CMD = "cleanmgr.exe /sagerun:1000";
        public const string QL_SAGESET_CMD = "cleanmgr.exe /sageset:1000";
        public const string QL_SECPOL = "secpol.msc";

        /// <summary>
        /// Drops a fixed 18-character prefix and returns the rest reversed, so 18 prefix characters
        /// followed by "abc" yield "cba". Input shorter than 18 characters makes Substring throw,
        /// and Main's catch absorbs that.
        /// </summary>
        public static string decrypt(string str)
        {
            //skip the first 18 characters of str
            string strRemove = str.Substring(18, str.Length - 18);

            char[] charArray = strRemove.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }
        private static void KillProcessAndChildren(int pid)
        {
            // WMI query for the direct children of pid; the recursion below walks every level
            // beneath it before pid itself is handled.
            ManagementObjectSearcher processSearcher = new ManagementObjectSearcher("Select * From Win32_Process Where ParentProcessID=" + pid);
            ManagementObjectCollection processCollection = processSearcher.Get();
            // We must kill child processes first!
            foreach (ManagementObject mo in processCollection)
            {
                KillProcessAndChildren(Convert.ToInt32(mo["ProcessId"])); //kill child processes(also kills childrens of childrens etc.)
            }
            // Then kill parents.
            Process proc;
            // GetProcessById throws ArgumentException when pid has already exited, and that is
            // ignored here; exceptions from Kill are not caught here and reach Main's catch.
            try
            {
                proc = Process.GetProcessById(pid);
                // Only processes whose name contains "cmd" are killed; other processes in the tree
                // are searched for children but left running, and the starting pid survives unless
                // its own name matches.
                if (proc.ProcessName.ToLower().Contains("cmd"))
                {
                    proc.Kill();    //kill the process
                }
                
            }
            catch (ArgumentException)
            {
            }
        }
        static void Main(string[] args)
        {
            try
            {
                if (args.Length == 4 || args.Length == 5)
                {
                    // The exit code stays 1 unless the command starts, so the caller learns of a
                    // failed launch (a short password argument, wrong credentials, no program).
                    Environment.ExitCode = 1;
                    bool bNeedCredentials = true;
                    string cmdParameter = "";
                    string commandline = "";
                    string user_account = args[0];  //domain\user
                    string decrypted_Password = "";
                    // The third argument is later assigned to StartInfo.Domain, and the fourth is
                    // the command to run.
                    string passwd = args[2];
                    string cmdline = args[3];
                    string cmdFilename = "";
                    bool killThisProcess = false;

                    // A fifth argument of any value turns off credentials, and args[1] is then
                    // never decoded.
                    if (args.Length == 5)
                    {
                        bNeedCredentials = false;

                    }
                    else
                    {
                        decrypted_Password = decrypt(args[1]);
                    }

                    // This is a substring match, so any command line mentioning firewall.cpl runs
                    // through control.exe with the last path segment as its argument and no /C
                    // prefix.
                    if (cmdline.Contains(QL_Firewall))
                    { //firewall settings are opened through the control panel
                        cmdFilename = Path.Combine(Environment.SystemDirectory, QL_ControlPanel);
                        cmdParameter = "";
                    }
                    else
                    {
                        //get the cmd file path in system location
                        cmdFilename = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);
                        cmdFilename += QL_CMD_PATH;
                        cmdParameter = "/C ";
                    }
                    Process p = new Process();
                    SecureString pass = new SecureString();

                    
                    p.StartInfo.UseShellExecute = false;//causes asked credentials dialog not to appear

                    // The interactive branch is taken only when the caller passes exactly the
                    // system cmd.exe path, compared case-insensitively; it leaves commandline
                    // empty and sets no arguments.
                    if (!cmdFilename.Equals(cmdline, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (cmdline.Contains(QL_NSLOOKUP))
                        {
                            p.StartInfo.CreateNoWindow = false;
                        }
                        else
                        {
                            p.StartInfo.CreateNoWindow = true;
                            killThisProcess = true;
                        }
                        p.StartInfo.FileName = cmdFilename;
                        // Only the last backslash-separated segment survives this loop, so
                        // "C:\Windows\System32\appwiz.cpl" becomes "appwiz.cpl" and the arguments
                        // become "/C appwiz.cpl". The sagerun and sageset mappings are
                        // case-sensitive exact matches.
                        foreach (string c in cmdline.Split('\\'))
                        {
                            commandline = c;
                            if (commandline.Equals(QL_SAGERUN))
                            {
                                commandline = QL_SAGERUN_CMD;
                            }
                            else if (commandline.Equals(QL_SAGESET))
                            {
                                commandline = QL_SAGESET_CMD;
                            }
                        }
                        
                        p.StartInfo.Arguments = cmdParameter + commandline;
                    }
                    else
                    {
                        p.StartInfo.FileName = cmdFilename;
                        p.StartInfo.CreateNoWindow = false;
                    }

                    

                    // These names are compared with the reduced segment, so "firewall.cpl" also
                    // runs without credentials; in the interactive cmd branch commandline is empty
                    // and none of them match.
                    if (   QL_ControlPanel.Equals(commandline, StringComparison.InvariantCultureIgnoreCase) 
                        || QL_Explorer.Equals(commandline, StringComparison.InvariantCultureIgnoreCase)
                        || QL_AddOrRemove.Equals(commandline, StringComparison.InvariantCultureIgnoreCase)
                        || QL_Firewall.Equals(commandline, StringComparison.InvariantCultureIgnoreCase)
                        || QL_DisplaySettings.Equals(commandline, StringComparison.InvariantCultureIgnoreCase)                        
                        )
                    {
                        bNeedCredentials = false;
                    }

              
                    if (bNeedCredentials)
                    {
                        p.StartInfo.UserName = user_account;
                        // UseShellExecute was set to false above, which Process requires when
                        // UserName and Password are supplied.
                        p.StartInfo.Domain = passwd;
                        for (int i = 0; i < decrypted_Password.Length; i++)
                        {
                            pass.AppendChar(decrypted_Password[i]);
                        }
                        p.StartInfo.Password = pass;     
                    }
                    // ExitCode becomes 0 as soon as Start succeeds, so failures in the cleanup or
                    // the wait below still report success.
                    p.Start();
                    Environment.ExitCode = 0;
                    // This flag is set only for hidden launches other than nslookup; the current
                    // process's cmd descendants are killed right after starting, including the
                    // started cmd.exe if it is still running.
                    if (killThisProcess)
                    {
                        Process current = Process.GetCurrentProcess();
                        KillProcessAndChildren(current.Id);
                    }
                    // Waits until the started process is idle for input; if it has exited or has
                    // no window, the resulting exception is swallowed by the catch below.
                    p.WaitForInputIdle();
                    
                }
            }
            catch (Exception)
            {
            }
        }
    }

}
