using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// The tool's window: a navigation bar (home, view details, view logs, export) over a frame
    /// that shows the start page, then the scan views and the detail pages.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // In this order: the log needs the session kind, the start page the product code, and
            // the AD step what the last summary says.
            global_data.isSystemProcess = global_data.GetIsSystemSession();
            global_data.setpath();
            global_data.checkProductCode();
            global_data.ReadJson();
            global_data.agent_installed = NativeRegistryInterop.IsKeyPresent(NativeRegistryInterop.HKEY_LOCAL_MACHINE, @"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent", 512u);

            start startPage = new start();
            frame1.Content = startPage.Content;
            textBlock1.Text = global_data.mw_textBlock1;
            home.Content = global_data.mw_home;
            home.ToolTip = global_data.mw_home_tooltip;
            view_details.Content = global_data.mw_ts1 + " " + global_data.mw_ts2;
            view_details.ToolTip = global_data.mw_ts_tooltip;
            logs.Content = global_data.mw_logs1 + " " + global_data.mw_logs2;
            logs.ToolTip = global_data.mw_logs_tooltip;
            export.Content = global_data.mw_export;
            export.ToolTip = global_data.mw_export_tooltip;

            // Started with arguments (by the agent), the tool scans at once and ends when done.
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length > 1)
            {
                global_data.commandLineArgs = string.Join(" ", args.Skip(1));
                Loaded += (sender, e) => startPage.start_auto_ts();
            }
        }

        public void unhighlight_background()
        {
            foreach (Button button in new[] { home, view_details, logs, export })
            {
                button.Background = Brushes.Transparent;
            }
        }

        public void highlight_background(Control control)
        {
            control.Background = (Brush)new BrushConverter().ConvertFromString(global_data.button_selectedColour);
        }

        /// <summary>
        /// Back to the scan view that was shown last (the start page is not shown again).
        /// </summary>
        private void home_Click(object sender, RoutedEventArgs e)
        {
            unhighlight_background();
            highlight_background(home);
            if (global_data.main_frame_content == "scanning_text")
            {
                frame1.Content = global_data.scanning_content;
            }
            else
            {
                frame1.Content = global_data.scanning_image_content ?? global_data.scanning_image_obj?.Content;
                global_data.main_frame_content = "scanning_imageview";
            }
        }

        /// <summary>
        /// The results summary, built once and then reused.
        /// </summary>
        private void view_details_Click(object sender, RoutedEventArgs e)
        {
            unhighlight_background();
            highlight_background(view_details);
            if (global_data.result_summary_obj == null)
            {
                global_data.result_summary_obj = new details();
                global_data.result_summary = global_data.result_summary_obj.Content;
            }
            if (global_data.main_frame_content != "view_details")
            {
                global_data.scanning_content = global_data.main_frame_content == "scanning_text" ? frame1.Content : global_data.scanning_content;
            }
            global_data.main_frame_content = "view_details";
            frame1.Content = global_data.result_summary;
        }

        private void view_logs_Click(object sender, RoutedEventArgs e)
        {
            if (global_data.is_view_logs_allowed())
            {
                global_data.log_viewer_obj = new view_logs();
                global_data.log_viewer_obj.load_fileNames();
                global_data.log_viewer_obj.Show();
            }
        }

        /// <summary>
        /// Writes the results summary to a text file the user picks.
        /// </summary>
        private void export_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "Text files (*.txt)|*.txt";
            saveFileDialog.FileName = "Agent_Troubleshoot_Summary.txt";
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                using (StreamWriter writer = new StreamWriter(saveFileDialog.FileName))
                {
                    global_data.writeResult(writer);
                }
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            global_data.KillRunningTSTUtilProcess();
            Application.Current.Shutdown();
        }
    }
}
