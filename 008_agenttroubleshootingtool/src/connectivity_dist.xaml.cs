using System.Windows;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Detail page: reaching the distribution server, and its details.
    /// </summary>
    public partial class connectivity_dist : Window
    {
        public connectivity_dist()
        {
            InitializeComponent();
        }

        public void Window_loaded()
        {
            // This must run before the texts below are read. Until a text field is assigned, it
            // reads as an empty string.
            global_data.LoadRquiredTexts();
            textBlock1.Text = global_data.cds_textBlock1;
            textBlock3.Text = global_data.cds_textBlock3;
            // Only the exact text "no" selects the not-enabled message. Null, which is the value
            // before any scan, selects scanincomplete.
            string emptyMessage = global_data.dist_isavailable == "no" ? global_data.cds_distinfo_isavailable_notenable : global_data.scanincomplete;
            PageTables.ShowTable(dataGrid1, textBlock2, global_data.dist_http, emptyMessage, "domain_name", global_data.dn, "domian_value", global_data.IP,
                "port", global_data.port, "protocol", global_data.protocol, "status", global_data.status, "remarks", global_data.remarks);
            PageTables.ShowTable(dataGrid2, null, global_data.distserver_info, null, "Item", global_data.parameters, "Value", global_data.value);
        }
    }
}
