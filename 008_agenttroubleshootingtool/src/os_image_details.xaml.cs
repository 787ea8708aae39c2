using System.Windows;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Detail page: the OS and image details, as found and as the registry holds them.
    /// </summary>
    public partial class os_image_details : Window
    {
        public os_image_details()
        {
            InitializeComponent();
        }

        public void Window_loaded()
        {
            global_data.LoadRquiredTexts();
            textBlock1.Text = global_data.osid_textBlock1;
            textBlock3.Text = global_data.osid_textBlock3;
            PageTables.ShowTable(dataGrid1, textBlock2, global_data.image_info, global_data.scanincomplete, "item", global_data.parameters, "value", global_data.value);
            PageTables.ShowTable(dataGrid2, null, global_data.reg_image_info, null, "item", global_data.parameters, "value", global_data.value);
        }
    }
}
