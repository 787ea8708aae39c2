using System.Windows;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Detail page: the agent's processes.
    /// </summary>
    public partial class process_status : Window
    {
        public process_status()
        {
            InitializeComponent();
        }

        public void Window_loaded()
        {
            // The texts are loaded first, so the fields read below already hold them when they are
            // assigned.
            global_data.LoadRquiredTexts();
            textBlock1.Text = global_data.procstat_textBlock1;
            textBlock3.Text = global_data.procstat_textBlock3_dc;
            // textBlock2 gets the no-process text. The pairs that follow give each column's name
            // and the field that fills it.
            PageTables.ShowTable(dataGrid1, textBlock2, global_data.process_info, global_data.procstat_textBlock2_nodcproc, "name", global_data.procname, "pid", global_data.pid, "desc", global_data.remarks);
        }
    }
}
