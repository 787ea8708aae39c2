using AgentUtil;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using System.Management;
using System.Text.RegularExpressions;
using static AgentUtil.AgentConstants;

namespace EncryptionManager
{
    /// <summary>
    /// Interaction logic for BitLockerRestartMgr.xaml
    /// </summary>
    public partial class BitLockerRestartMgr : Window, IDisposable
    {
        #region Private Members
        private string AgentDirectoryPath = string.Empty;
        /// <summary>
        /// Static, so a later instance built with the parameterless constructor still sees the
        /// values the last parameterised constructor stored here.
        /// </summary>
        private static bool LoadVariablesFromJson = false;
        private static string VariableJsonFilePath = String.Empty;
        #endregion

        #region Public Methods
        public BitLockerRestartMgr()
        {
            // This path leaves AgentDirectoryPath empty, so the log folder becomes "\logs\" and
            // the Restart later button stays enabled.
            InitializeComponent();
            this.StartCloseTimer();
        }

        public BitLockerRestartMgr(string agentDirectoryPath, Boolean loadVariablesFromJson, string variableJsonFilePath, bool isPostPoneEnabled)
        {
            AgentDirectoryPath = agentDirectoryPath;
            LoadVariablesFromJson = loadVariablesFromJson;
            VariableJsonFilePath = variableJsonFilePath;

            // The fields above must be set before InitializeComponent, because it raises
            // Initialized, whose handler reads them straight away.
            InitializeComponent();

            // Must run after InitializeComponent, since the button field is only assigned once the
            // XAML has loaded.
            button_restart_later.IsEnabled = isPostPoneEnabled;

            this.StartCloseTimer(); //Restart timer is extended to 30 mins
        }

        private bool disposedValue;
        #endregion

        #region EventHandlers
        /// <summary>
        /// Restart later button will be callback when click on the restart button
        /// Expected to close the popup window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_restart_later_Click(object sender, RoutedEventArgs e)
        {
            LoggerUtil.InfoLog("Button_restart_later_Click : Restrt Later.");
            DialogResult = false;

            Close();
        }

        /// <summary>
        /// Restart now button callback when click restart button.
        /// Expected to close the popup window and start restart of the system without any more delay.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_restart_now_Click(object sender, RoutedEventArgs e)
        {
            LoggerUtil.InfoLog("Button_restart_now_Click : Restrt now.");
            DialogResult = true;

            Close();
        }

        /// <summary>
        /// Grid header mouse click that drag the window across.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the left mouse button is held
                // down, so the exception is caught here.
                DragMove();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Intialize Popup window components.
        /// </summary>
        private void InitializeFileProperties()
        {
            LoggerUtil.DebugLog("@@@ Inside BitLockerRestartMgr.InitializeFileProperties @@@");
            try
            {
                // The text files must be loaded before any key is looked up; on a failure the
                // remaining labels stay blank and only a log entry is written.
                I18Handler.LoadI18FilesFromAgentDirectoryPath();
                // Regex.Unescape turns escape sequences stored in the resource text, such as \n,
                // into real characters.
                title_text.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.rst.title"));
                textBlock_general.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.rst.desc"));
                button_restart_now.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.rst.rst_now"));
                button_restart_later.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.rst.rst_later"));
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BitLockerRestartMgr.InitializeFileProperties : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
            LoggerUtil.DebugLog("@@@ End of BitLockerRestartMgr.InitializeFileProperties @@@");
        }

        /// <summary>
        /// While closing the window we should uninitialize all the logs and properly uninitialize everything.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // This runs on every close path: either button, the timeout, or any other Close call.
            LoggerUtil.uninitialize();
        }

        /// <summary>
        /// This will do all the initialization from a window.
        /// Once the new window has been load all its attributes can be uniquely identified and can be singled out. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Initialized(object sender, EventArgs e)
        {
            try
            {
                // The order matters: defaults are set first, then the agent directory, then the
                // optional JSON overrides it, and only then are the log path and log name taken.
                GlobalVariables.Initialize();
                GlobalVariables.InitializeAgentVariables();

                GlobalVariables.agentDirectoryPath = AgentDirectoryPath;

                //we will try to load variable from json only when we have been asked.
                if (LoadVariablesFromJson == true)
                {
                    GlobalVariablesJSON.PopulateFromJSON(VariableJsonFilePath);
                }
                else
                {
                    // Written before LoggerUtil.initialize below, so where this line ends up
                    // depends on the logger's earlier state.
                    LoggerUtil.ErrorLog("BitLockerRestartMgr.Window_Initialized : Skipping to load the Global Variables Json.");
                }

                // With agentDirectoryPath "C:\Agent" this gives "C:\Agent\logs\".
                GlobalVariables.logFilePath = GlobalVariables.agentDirectoryPath + string.Format(@"\logs\");

                GlobalVariables.logFileName = AgentConstants.LOG_ENC_MGR;
                LoggerUtil.initialize();

                InitializeFileProperties();
            }
            catch(Exception ex)
            {
                LoggerUtil.ErrorLog("BitLockerRestartMgr.Window_Initialized : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }
        #endregion EventHandlers

        #region IDisposable Support
        /// <summary>
        /// Each window starts one timer in its constructor; the timer is stopped when the window
        /// closes.
        /// </summary>
        private void StartCloseTimer()
        {
            // DispatcherTimer ticks on the dispatcher thread, so TimerTick can touch the window
            // directly.
            DispatcherTimer timer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMinutes(30)
            };

            timer.Tick += TimerTick;
            this.Closed += (s, args) => { timer.Stop(); timer.Tick -= TimerTick; };
            timer.Start();
        }

        /// <summary>
        /// To enable 30mins default timer if user doesn't interact with system within 30mins the window will be closed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerTick(object sender, EventArgs e)
        {
            DispatcherTimer timer = (DispatcherTimer)sender;
            timer.Stop();
            // Stopping the timer and unhooking the handler makes the timeout fire at most once.
            timer.Tick -= TimerTick;
            LoggerUtil.InfoLog("BitLockerRestartMgr.Timer : Going to close the window as it crossed 30 mins.");

            // Ensure this runs on the UI thread. The result is set before the window closes, so
            // the caller gets false (restart later).
            Dispatcher.BeginInvoke(new Action(() =>
            {
                 DialogResult = false;
                 this.Close();
            }));
        }

        // This code added to correctly implement the disposable pattern.
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
