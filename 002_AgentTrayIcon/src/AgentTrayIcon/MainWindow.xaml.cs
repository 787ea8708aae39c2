/*
 * Shows a read-only details window for the agent: on load it fills paired label and value text
 * blocks, taking each label from the localized strings in NativeUtil and each value from the
 * agent's registry key under HKEY_LOCAL_MACHINE and its ServerInfo subkey, and the close button
 * dismisses it.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Interop;

using AgentUtil;

namespace AgentTrayIcon
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Any exception from building the XAML tree is written to the console and swallowed, so
        /// the window object is still created even if its named elements were not.
        /// </summary>
        public MainWindow()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exc)
            {
                Console.WriteLine("Exception caught : {0}", exc.ToString());
            }
        }

        /// <summary>
        /// Runs from the Loaded handler, after the named text blocks exist. The labels are empty
        /// strings until a NativeUtil initializer has filled its fields.
        /// </summary>
        void InitializeValue()
        {
            string appKeyPath = "HKEY_LOCAL_MACHINE\\" + GlobalVariables.agentRegistryPath;

            Txt_Blk_AgentVersion.Text = NativeUtil.I18N_agent_version;
            Txt_Blk_AgentVersionValue.Text = RegistryUtil.ReadRegistryValue(appKeyPath, "AgentVersion", string.Empty).ToString();

            #region agentInfo
            Txt_Blk_Information.Text = NativeUtil.I18N_status;
            long agentSyncFlag = Convert.ToInt64(RegistryUtil.ReadRegistryValue(appKeyPath, "AgentSyncFlag", 0));
            // Only a value of exactly 1 shows as reachable. The default argument 0, or any other
            // number such as 2, shows as not reachable.
            if (agentSyncFlag == 1)
            {
                Txt_Blk_InformationValue.Text = NativeUtil.I18N_reachable;
            }
            else
            {
                Txt_Blk_InformationValue.Text = NativeUtil.I18N_not_reachable;
            }

            Txt_Blk_AgentInstalledDate.Text = NativeUtil.I18N_install_date;
            // The install date is not read from the registry; it always shows a dash placeholder.
            Txt_Blk_AgentInstalledDateValue.Text = Convert.ToString("--");

            // Every read after this point goes to the ServerInfo subkey, so the agent-level reads
            // must stay above this line.
            appKeyPath += "\\ServerInfo";

            Txt_Blk_ServerName.Text = NativeUtil.I18N_server_name;
            Txt_Blk_ServerNameValue.Text = RegistryUtil.ReadRegistryValue(appKeyPath, "ServerName", string.Empty).ToString();

            Txt_Blk_ServerIP.Text = NativeUtil.I18N_server_ip_addr;
            Txt_Blk_ServerIPValue.Text = RegistryUtil.ReadRegistryValue(appKeyPath, "ServerIPAddress", string.Empty).ToString();

            Txt_Blk_ServerPort.Text = NativeUtil.I18N_server_port;
            string protocol = RegistryUtil.ReadRegistryValue(appKeyPath, "ServerProtocol", string.Empty).ToString();
            // This is a case-sensitive match: only "https" picks ServerSecurePort, while "HTTPS",
            // "http" or an empty value fall back to ServerPort.
            if (protocol == "https")
            {
                Txt_Blk_ServerPortValue.Text = RegistryUtil.ReadRegistryValue(appKeyPath, "ServerSecurePort", string.Empty).ToString();
            }
            else
            {
                Txt_Blk_ServerPortValue.Text = RegistryUtil.ReadRegistryValue(appKeyPath, "ServerPort", string.Empty).ToString();
            }

            Txt_Blk_ServerSecondaryIP.Text = NativeUtil.I18N_server_sec_ip_addr;
            Txt_Blk_ServerSecondaryIPValue.Text = RegistryUtil.ReadRegistryValue(appKeyPath, "ServerSecIPAddress", string.Empty).ToString();
            #endregion
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeValue();
        }
    }
}
