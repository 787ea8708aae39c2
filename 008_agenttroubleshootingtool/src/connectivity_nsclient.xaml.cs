using System.Windows;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Detail page: reaching the notification server.
    /// </summary>
    public partial class connectivity_nsclient : Window
    {
        public connectivity_nsclient()
        {
            InitializeComponent();
        }

        public void Window_loaded()
        {
            // This must run before the texts below are read, because each text starts as an empty
            // string.
            global_data.LoadRquiredTexts();
            textBlock1.Text = global_data.cns_textBlock1;
            textBlock3.Text = global_data.cns_textBlock3;
            // Unlike the distribution page, this page always uses cns_textBlock2 as the
            // empty-table message, whatever the scan state.
            PageTables.ShowTable(dataGrid1, textBlock2, global_data.tcp_nsclient, global_data.cns_textBlock2, "domain_name", global_data.dn, "domain_value", global_data.IP,
                "port", global_data.port, "status", global_data.status, "remarks", global_data.remarks);
        }
    }
}
