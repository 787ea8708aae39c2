/*
 * Application startup handler that echoes every command-line argument to the console and opens the
 * BitLocker password manager dialog for each "/bpm" argument; any exception is only written to the
 * console.
 */
using System;
using System.Windows;
using AgentUtil;

namespace EncryptionManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                for (int i = 0; i < e.Args.Length; ++i) 
                {
                    Console.WriteLine("Arg [{0}] : {1}", i, e.Args[i]);
                    
                    if (e.Args[i] == "/bpm") 
                    {
                        BitLockerPwdMgr bitLockerPwdMgr = new BitLockerPwdMgr();
                        // ShowDialog blocks until the dialog closes, so any later arguments are
                        // handled only after that.
                        bitLockerPwdMgr.ShowDialog();
                    }
                }
            }
            catch (Exception e1)
            {
                Console.WriteLine("Exception Caught : {0}", e1);
            }
        }
    }
}
