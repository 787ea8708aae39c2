/*
 * Shows a modal prompt offering to reset a BitLocker password or PIN now, postpone it, or stop
 * being asked, and reports the choice through the public result field. The constructor stores its
 * arguments before InitializeComponent. Window_Initialized then sets up global variables, optional
 * JSON values, logging and localized texts from those fields. Each exit path writes result and
 * then sets DialogResult to true: the Reset button, the Close button, or the thirty-minute timer.
 * Window_Closing cancels any close that did not set DialogResult to true. Checking the checkbox
 * disables Reset, so Close gives 2 when it is checked and 0 when it is not.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using AgentUtil;

namespace EncryptionManager
{
    public partial class BitLockerPwdResetConfMgr : Window
    {
        /// <summary>
        /// Copied into GlobalVariables.agentDirectoryPath, which is the base of the log folder.
        /// </summary>
        public string AgentDirectoryPath = string.Empty;
        public string VariableJsonFilePath = string.Empty;
        /// <summary>
        /// Chooses the description text: TPM_And_Pin shows the PIN description, and every other
        /// value shows the password description.
        /// </summary>
        public BitlockerPasswordType protectorType;
        /// <summary>
        /// When false, no JSON is read and the global variables keep the values set by their
        /// initializers.
        /// </summary>
        public bool LoadVariablesFromJson = false;
        public int result; //1 - reset, 2 - close, 0 - none

        /// <summary>
        /// This constructor starts no close timer, and the path fields stay empty.
        /// </summary>
        public BitLockerPwdResetConfMgr()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Fields are assigned before InitializeComponent because Window_Initialized reads them
        /// while setting up logging and globals.
        /// </summary>
        public BitLockerPwdResetConfMgr(BitlockerPasswordType protectorType, string agentDirectoryPath, bool loadVariablesFromJson, string variableJsonFilePath)
        {
            this.AgentDirectoryPath = agentDirectoryPath;
            this.LoadVariablesFromJson = loadVariablesFromJson;
            this.VariableJsonFilePath = variableJsonFilePath;
            this.protectorType = protectorType;
            this.InitializeComponent();
            this.StartCloseTimer();
        }

        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoggerUtil.InfoLog("BitLockerPwdResetConfMgr.Button_Close_Click : Close now clicked");
                // Reset is disabled while this box is checked, so checked Close is the only way to
                // record 2.
                if (CheckBox_Show.IsChecked == true)
                {
                    LoggerUtil.InfoLog("BitLockerPwdResetConfMgr.Button_Close_Click : Dont show again checked, considering as close");
                    result = 2;// close
                }
                else
                {
                    LoggerUtil.InfoLog("BitLockerPwdResetConfMgr.Button_Close_Click : Dont show again not cheked, considering as reset later");
                    result = 0; // skip
                }

                // Setting DialogResult ends the dialog and lets Window_Closing accept the close.
                // WPF throws if the window was not opened with ShowDialog, and the catch logs
                // that.
                DialogResult = true;
            }
            catch (Exception exception)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetConfMgr.Button_Close_Click : Exception caught : {0}\n{1}", exception.Message, exception.StackTrace);
            }
        }

        private void Button_Reset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoggerUtil.InfoLog("BitLockerPwdResetConfMgr.Button_Reset_Click : Reset now clicked");
                result = 1;// reset

                DialogResult = true;
            }
            catch (Exception exception)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetConfMgr.Button_Reset_Click : Exception caught : {0}\n{1}", exception.Message, exception.StackTrace);
            }
        }

        /// <summary>
        /// Keeps the user from picking "don't show again" and "reset now" together.
        /// </summary>
        private void CheckBox_Show_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                LoggerUtil.InfoLog("BitLockerPwdResetConfMgr.CheckBox_Show_Checked : Dont show again checked, So disabling Reset Now");
                Button_Reset.IsEnabled = false;
            }
            catch (Exception exception)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetConfMgr.CheckBox_Show_Checked : Exception caught : {0}\n{1}", exception.Message, exception.StackTrace);
            }
        }

        private void CheckBox_Show_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                LoggerUtil.InfoLog("BitLockerPwdResetConfMgr.CheckBox_Show_Unchecked : Dont show again unchecked, So enabling Reset Now");
                Button_Reset.IsEnabled = true;
            }
            catch (Exception exception)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetConfMgr.CheckBox_Show_Unchecked : Exception caught : {0}\n{1}", exception.Message, exception.StackTrace);
            }
        }

        /// <summary>
        /// DragMove throws if the left button is no longer pressed, and the catch logs that instead
        /// of crashing.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch (Exception exception)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetConfMgr.Grid_MouseLeftButtonDown : Exception caught : {0}\n{1}", exception.Message, exception.StackTrace);
            }
        }

        /// <summary>
        /// Fills the title, checkbox, buttons and description from the localized strings. Any
        /// failure leaves the remaining texts as the XAML defined them.
        /// </summary>
        private void InitializeFileProperties()
        {
            LoggerUtil.DebugLog("@@@ Inside BitLockerPwdResetConfMgr.InitializeFileProperties @@@");
            try
            {
                LoggerUtil.InfoLog("BitLockerPwdResetConfMgr.InitializeFileProperties : Going to load Props file.");
                I18Handler.LoadI18FilesFromAgentDirectoryPath();
                // Regex.Unescape turns escape sequences stored in the strings into real
                // characters, so a stored "\n" becomes a line break.
                TextBlock_Title.Text = System.Text.RegularExpressions.Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.title"));

                CheckBox_Show.Content = System.Text.RegularExpressions.Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.conf.dont_show_again"));
                Button_Reset.Content = System.Text.RegularExpressions.Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.conf.reset"));
                Button_Close.Content = System.Text.RegularExpressions.Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.conf.close"));

                if (protectorType == BitlockerPasswordType.TPM_And_Pin)
                {
                    TextBlock_Description.Text = System.Text.RegularExpressions.Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.conf.pin.desc"));
                }
                else
                {
                    TextBlock_Description.Text = System.Text.RegularExpressions.Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.conf.pwd.desc"));
                }
            }
            catch (Exception exception)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetConfMgr.InitializeFileProperties : Exception Caught : {0}\n{1}", exception.Message, exception.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of BitLockerPwdResetConfMgr.InitializeFileProperties @@@");
        }

        /// <summary>
        /// The timer is stopped when the window closes; the thirty-minute timeout
        /// only applies while the dialog is still open.
        /// </summary>
        private void StartCloseTimer()
        {
            // The timer is local. The Closed lambda captures it, which lets the window stop it
            // later.
            var timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMinutes(30);
            timer.Tick += TimerTick;
            // Detaching Tick stops an already closed window from running TimerTick.
            this.Closed += (s, args) => { timer.Stop(); timer.Tick -= TimerTick; };
            timer.Start();
        }

        /// <summary>
        /// Runs once: the handler stops and detaches its own timer before answering.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            // Stop the timer
            var timer = (DispatcherTimer)sender;
            timer.Stop();
            timer.Tick -= TimerTick;
            LoggerUtil.InfoLog("BitLockerPwdResetConfMgr.Timer : Going to close the window as it crossed 30 mins and consider as reset later.");
            // Times out as "later", the same as Close with the checkbox cleared.
            result = 0; //reset later

            // BeginInvoke queues the close on the dispatcher, so the window closes after this
            // handler has returned.
            this.Dispatcher.BeginInvoke(new Action(() => { this.DialogResult = true; }));
        }

        /// <summary>
        /// Only a close that comes after DialogResult was set to true goes through, and only then
        /// is the logger shut down. A close from the title bar or Alt+F4 is cancelled, so the
        /// prompt stays up until a button or the timer answers.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (DialogResult == true)
                {
                    LoggerUtil.uninitialize();
                }
                else
                {
                    e.Cancel = true;
                    LoggerUtil.InfoLog("BitLockerPwdResetConfMgr.Window_Closing : window closing canceled");
                }
            }
            catch (Exception exception)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetConfMgr.Window_Closing : Exception caught : {0}\n{1}", exception.Message, exception.StackTrace);
            }
        }

        /// <summary>
        /// The order matters. Global variables come first, then the agent path, then the optional
        /// JSON, then the log path, logger and texts. An exception skips every step after it.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            try
            {
                GlobalVariables.Initialize();
                GlobalVariables.InitializeAgentVariables();
                // Overrides whatever value the initializers set, using the path the caller passed
                // in.
                GlobalVariables.agentDirectoryPath = this.AgentDirectoryPath;
                if (LoadVariablesFromJson)
                {
                    GlobalVariablesJSON.PopulateFromJSON(this.VariableJsonFilePath); // No I18N
                }
                else
                {
                    LoggerUtil.ErrorLog("BitLockerPwdResetConfMgr.Window_Initialized : Skipping to load the Global Variables Json.");
                }

                // With an agent path of C:\Agent, logs go to C:\Agent\logs\.
                GlobalVariables.logFilePath = GlobalVariables.agentDirectoryPath + String.Format(@"\logs\");
                GlobalVariables.logFileName = AgentConstants.LOG_ENC_MGR;
                LoggerUtil.initialize();

                LoggerUtil.InfoLog("BitLockerPwdResetConfMgr.Window_Initialized : Log started for password reset confirmation prompt");

                // Runs only after the logger is initialized, so its messages are written to the
                // log file.
                InitializeFileProperties();
            }
            catch (Exception exception)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetConfMgr.Window_Initialized : Exception caught : {0}\n{1}", exception.Message, exception.StackTrace);
            }
        }
    }
}
