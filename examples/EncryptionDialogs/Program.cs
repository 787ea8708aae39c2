using System;
using AgentUtil;
using EncryptionManager;

namespace EncryptionDialogs
{
    /// <summary>
    /// Does the caller's part for EncryptionManager's dialogs: takes the agent folder from the agent
    /// key, opens each dialog with its settings, one after another, and prints what it gives back.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The dialogs are Windows Forms windows, which need the calling thread to be in a
        /// single-threaded apartment.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // InitializeAgentVariables runs after Initialize, and agentDirectoryPath is read only
            // once both have run.
            GlobalVariables.Initialize();
            GlobalVariables.InitializeAgentVariables();
            string agentFolder = GlobalVariables.agentDirectoryPath;
            Console.WriteLine("Agent folder: {0}", agentFolder);

            BitLockerPwdMgr pinWindow = new BitLockerPwdMgr(true, false, BitlockerPasswordType.TPM_And_Pin, agentFolder, false, string.Empty);
            // ShowDialog blocks until the window closes. So the dialogs open one at a time, and
            // each result is read after its window is gone.
            pinWindow.ShowDialog();
            Console.WriteLine("PIN window: PIN of {0} digits, postponed={1}", pinWindow.PasswordText.Length, pinWindow.isPostponed);

            BitLockerMessageBox messageBox = new BitLockerMessageBox(BitlockerPasswordType.TPM_And_Pin, agentFolder, false, string.Empty);
            Console.WriteLine("Information box: DialogResult={0}", messageBox.ShowDialog());

            BitLockerPwdResetConfMgr confirmation = new BitLockerPwdResetConfMgr(BitlockerPasswordType.Passphrase, agentFolder, false, string.Empty);
            confirmation.ShowDialog();
            Console.WriteLine("Reset confirmation: result={0} (1 reset now, 2 close and don't show again, 0 reset later)", confirmation.result);

            BitLockerPwdResetMgr resetEntry = new BitLockerPwdResetMgr(BitlockerPasswordType.Passphrase, agentFolder, false, string.Empty);
            resetEntry.ShowDialog();
            Console.WriteLine("Reset entry: passphrase of {0} characters (0: closed without one)", resetEntry.passwordText.Length);

            BitLockerRestartMgr restartPrompt = new BitLockerRestartMgr(agentFolder, false, string.Empty, true);
            Console.WriteLine("Restart prompt: restart now={0}", restartPrompt.ShowDialog());
            return 0;
        }
    }
}
