using System.Windows;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Detail page: the status of the agent's services.
    /// </summary>
    public partial class service_status : Window
    {
        public service_status()
        {
            InitializeComponent();
        }

        public void Window_loaded()
        {
            // The texts are loaded first, so the fields read below already hold them when they are
            // assigned.
            global_data.LoadRquiredTexts();
            textBlock1.Text = global_data.ss_textBlock1;
            textBlock3.Text = global_data.ss_textBlock3_line2;
            // textBlock2 gets the empty-table text. The pairs that follow give each column's name
            // and the field that fills it.
            PageTables.ShowTable(dataGrid1, textBlock2, global_data.service_status, global_data.ss_textBlock2, "name", global_data.srvname, "status", global_data.status);
        }
    }
}
