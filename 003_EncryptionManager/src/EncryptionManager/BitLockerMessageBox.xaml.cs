/*
 * Modal confirmation prompt shown after a BitLocker password or PIN change. The constructor stores
 * the agent paths and protector type, then starts a five-minute auto-close timer. On
 * initialization the window sets up global variables and logging, then fills its localized texts,
 * choosing a PIN or password description. Closing is refused unless DialogResult is true, which
 * only the OK button or the timer sets; that accepted close stops the timer and shuts logging
 * down.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using AgentUtil;

namespace EncryptionManager
{
    /// <summary>
    /// Interaction logic for BitLockerMessageBox.xaml
    /// </summary>
    public partial class BitLockerMessageBox : Window
    {
        public BitlockerPasswordType protectorType;

        public string AgentDirectoryPath = string.Empty;
        public bool LoadVariablesFromJson;
        public string VariableJsonFilePath = string.Empty;

        /// <summary>
        /// Leaves the paths empty, LoadVariablesFromJson false and protectorType at its default,
        /// and starts no auto-close timer.
        /// </summary>
        public BitLockerMessageBox()
        {
            InitializeComponent();
        }

        public BitLockerMessageBox(BitlockerPasswordType protectorType, string agentDirectoryPath, bool loadVariablesFromJson, string variableJsonFilePath)
        {
            // Assigned before InitializeComponent so the values are already in place when the
            // initialization handler reads them.
            this.AgentDirectoryPath = agentDirectoryPath;
            this.LoadVariablesFromJson = loadVariablesFromJson;
            this.VariableJsonFilePath = variableJsonFilePath;
            this.protectorType = protectorType;
            InitializeComponent();
            StartCloseTimer();
        }

        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoggerUtil.InfoLog("BitLockerMessageBox.Button_Ok_Click : Button ok clicked");
                // Setting DialogResult on a modal window closes it, and Window_Closing lets the
                // close through because the value is true.
                DialogResult = true;
            }
            catch (Exception e1)
            {
                LoggerUtil.ErrorLog("BitLockerMessageBox.Button_Ok_Click : Exception Caught : {0}\n{1}", e1.Message, e1.StackTrace);
            }
        }

        /// <summary>
        /// Wanted the window to behave same as the native windows one which allows you to drag the window
        /// just by holding the left button on any part including blank space on the main grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is no longer down when it runs; that
                // exception is logged and ignored.
                this.DragMove();
            }
            catch (Exception e1)
            {
                LoggerUtil.ErrorLog("BitLockerMessageBox.Grid_MouseLeftButtonDown : Exception caught : {0}\n{1}", e1.Message, e1.StackTrace);
            }
        }

        private void InitializeFileProperties()
        {
            LoggerUtil.DebugLog("@@@ Inside BitLockerMessageBox.InitializeFileProperties @@@");
            
            try {
                LoggerUtil.InfoLog("BitLockerMessageBox.InitializeFileProperties : Going to load Props file.");
                // Each text is looked up by key and passed through Regex.Unescape, so escape
                // sequences stored in the resource values become real characters.
                I18Handler.LoadI18FilesFromAgentDirectoryPath();
                
                TextBlock_Title.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.title"));
                Button_Ok.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.msgbox.okay"));
                // Every protector type other than TPM_And_Pin gets the password description.
                if (protectorType == BitlockerPasswordType.TPM_And_Pin)
                {
                    TextBlock_Desc.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.msgbox.pin.desc"));
                }
                else
                {
                    TextBlock_Desc.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.msgbox.pwd.desc"));
                }
            } catch (Exception e) {
                LoggerUtil.ErrorLog("BitLockerMessageBox.InitializeFileProperties : Exception Caught : {0}\n{1}", e.Message, e.StackTrace);
            }
            
            LoggerUtil.DebugLog("@@@ End of BitLockerMessageBox.InitializeFileProperties @@@");
        }

        private DispatcherTimer closeTimer;

        private void StartCloseTimer()
        {
            closeTimer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(5) };
            closeTimer.Tick += new EventHandler(this.TimerTick);
            closeTimer.Start();
        }
        private void TimerTick(object sender, EventArgs e)
        {
            // The timer fires only once: it is stopped and unsubscribed before the window is
            // closed.
            var timer = (DispatcherTimer)sender;
            timer.Stop();
            // A new delegate for the same method on the same instance compares equal, so this
            // removes the handler added in StartCloseTimer.
            timer.Tick -= new EventHandler(this.TimerTick);
            LoggerUtil.InfoLog("BitLockerPwdMgr.Timer : Going to close the window as it crossed 30 mins.");
            // Queued through the dispatcher so the close runs after the tick handler returns.
            Dispatcher.BeginInvoke((Action)(()=>{
                DialogResult = true;
            }));
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // DialogResult is still null when the user tries to close from the title bar or with
            // Alt+F4, so those attempts are cancelled.
            if (DialogResult == true) 
            {
                if (closeTimer != null)
                {
                    closeTimer.Stop();
                    closeTimer.Tick -= new EventHandler(this.TimerTick);
                }
                LoggerUtil.uninitialize();
                return;
            }
            
            e.Cancel = true;
            
            LoggerUtil.InfoLog("Window_Closing : window closing canceled");
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            try
            {
                GlobalVariables.Initialize();
                GlobalVariables.InitializeAgentVariables();
                // The agent directory set in the constructor replaces whatever
                // GlobalVariables.Initialize put there, before the optional JSON load runs.
                GlobalVariables.agentDirectoryPath = this.AgentDirectoryPath;
                if (LoadVariablesFromJson) {
                    GlobalVariablesJSON.PopulateFromJSON(this.VariableJsonFilePath);
                } else {
                    LoggerUtil.ErrorLog("BitLockerMessageBox.Window_Initialized : Skipping to load the Global Variables Json.");
                }
                // For example, an agent directory of C:\Agent gives the log path C:\Agent\logs\.
                GlobalVariables.logFilePath = GlobalVariables.agentDirectoryPath + $"\\logs\\";
                GlobalVariables.logFileName = AgentConstants.LOG_ENC_MGR;

                LoggerUtil.initialize();
                LoggerUtil.InfoLog("BitLockerMessageBox.Window_Initialized : Log started for password reset confirmation prompt");
                
                // If anything above throws, this is skipped and the window keeps the texts defined
                // in its XAML.
                InitializeFileProperties();
            }
            catch (Exception e1)
            {
                LoggerUtil.ErrorLog("BitLockerMessageBox.Window_Initialized : Exception caught : {0}\n{1}", e1.Message, e1.StackTrace);
            }
            
        }
    }
}
