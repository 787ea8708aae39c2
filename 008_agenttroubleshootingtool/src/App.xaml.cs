/*
 * Gates startup of the WPF tool. It checks for a required helper DLL beside the executable, then
 * checks that the executable's own folder is the agent's bin directory. The expected directory
 * comes from an install path read from the local-machine registry, or from a fixed Program Files
 * path on the system drive if that read yields nothing. Any failed check shows an error and ends
 * the process. After that, cached output from earlier runs is deleted.
 */
using System;
using System.Linq;
using System.Windows;
using System.IO;
using System.Reflection;


namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The DLL is looked for only in the folder of the running assembly.
            string dllPath = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "UEMS_Agent_CommonUtilDll.dll"
            );

            if (!File.Exists(dllPath))
            {
                MessageBox.Show(
                    "Required component missing: UEMS_Agent_CommonUtilDll.dll\n" +
                    "Please ensure the application is installed correctly.",
                    "Startup Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
                // Shutdown only asks the application to exit, so the return is needed to skip the
                // remaining checks and cleanup.
                Application.Current.Shutdown();
                return;
            }

            string current_dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string system_folder = Environment.GetFolderPath(Environment.SpecialFolder.System);
            // For a system folder of C:\Windows\system32 this gives C:\, the root the fallback
            // path is built on.
            string ICacls_drive_str = Path.GetPathRoot(system_folder);

            // The expected paths always end in a separator, and the comparison below is a plain
            // case-insensitive string match, so the current folder needs the same ending.
            if (current_dir != null && !current_dir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                current_dir += Path.DirectorySeparatorChar; // end with character "\".
            }

            String expected_agent_bin_dir;
            String expected_agent_bin_dir_from_registry;

            if (Environment.Is64BitOperatingSystem == true)
            {
                // On 64-bit Windows the fallback path and the registry key use the 32-bit
                // locations, Program Files (x86) and WOW6432Node.
                expected_agent_bin_dir = Path.Combine(ICacls_drive_str, @"Program Files (x86)\WelreRel\UEMS_Agent" + "\\" + @"bin\");
                expected_agent_bin_dir_from_registry = this.ReadRegistryPath(@"SOFTWARE\WOW6432Node\ZenvaTix\DesktopCentral\DCAgent", "DCAgentInstallDir");
            }
            else
            {
                expected_agent_bin_dir = Path.Combine(ICacls_drive_str, @"Program Files\WelreRel\UEMS_Agent" + "\\" + @"bin\");
                expected_agent_bin_dir_from_registry = this.ReadRegistryPath(@"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent", "DCAgentInstallDir");
            }

            if (expected_agent_bin_dir_from_registry != null && !expected_agent_bin_dir_from_registry.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                expected_agent_bin_dir_from_registry += Path.DirectorySeparatorChar; // end with character "\".
            }

            // Together with the step above, a registry value of D:\Agent becomes D:\Agent\bin\.
            if (expected_agent_bin_dir_from_registry != null)
            {
                expected_agent_bin_dir_from_registry += @"bin\";
            }

            // A readable registry value always takes priority, and the fixed path is only used
            // when the read returned null.
            if (expected_agent_bin_dir_from_registry == null)
            {
                if (!String.Equals(current_dir, expected_agent_bin_dir, StringComparison.OrdinalIgnoreCase))
                {
                    MessageBox.Show("This application must be run from " + expected_agent_bin_dir, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Environment.Exit ends the process at once, unlike the Shutdown call used for
                    // the missing DLL.
                    Environment.Exit(0);
                }
            }
            else if (!String.Equals(current_dir, expected_agent_bin_dir_from_registry, StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Show("This application must be run from " + expected_agent_bin_dir_from_registry, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Environment.Exit(0);
            }

            // Delete json file if present before restarting the app so that we don't miss cache anywhere.
            global_data.DeleteJson();

            // delete the previous summary file before restarting the app..
            try
            {
                // Any error while deleting is swallowed, so startup still finishes.
                if (File.Exists(connectivity_rds.summaryFilePath))
                {
                    File.Delete(connectivity_rds.summaryFilePath);
                }
            }
            catch (Exception ex)
            {
            }

            return;
        }

        // Using native interop method instead of Microsoft's Umanaged code method
        private string ReadRegistryPath(string subKey, string valueName)
        {
            // Any exception, such as a missing key or value, makes this return null, which sends
            // OnStartup to the fixed-path fallback.
            try
            {
                return NativeRegistryInterop.ReadValueAsString(
                    NativeRegistryInterop.HKEY_LOCAL_MACHINE,
                    subKey,
                    valueName,
                    512);
            }
            catch (Exception ex)
            {
            }

            return null;
        }

    }

}
