#pragma warning disable 1591

using System;

namespace DeviceTempAccess {
    /// <summary>
    /// ApplyCode
    /// </summary>
    public partial class ApplyCode : System.Windows.Controls.UserControl {

        private bool process_request_in_progress;
        private static string drop_file_string = "Drop Files Here...";
        private static bool isLoadedAlready = false;
        private static string textblock_dropfileName_defaultTxt = @"Example: C:\Users\User1\Downloads\TA.tac";
           


        /// <summary>
        /// ApplyCode
        /// </summary>
        public ApplyCode() {
              
            this.InitializeComponent();
        }
               
        private void ApplyCode_Loaded( object sender, System.Windows.RoutedEventArgs e) {
            if (isLoadedAlready == false) {
                AgentUtil.I18Handler.LoadI18Files();
                ApplyCode.drop_file_string = System.Text.RegularExpressions.Regex.Unescape(AgentUtil.I18Handler.GetI18NValue("smp.device.temporaryaccess.drop_files_here"));
                lbl_TmpAccessFilePath.Content = System.Text.RegularExpressions.Regex.Unescape(AgentUtil.I18Handler.GetI18NValue("smp.device.temporaryaccess.lbl_temp_access_file_path"));
                button_ApplyCode.Content = System.Text.RegularExpressions.Regex.Unescape(AgentUtil.I18Handler.GetI18NValue("smp.agent.common.apply"));
                textblock_dropfileName.ToolTip = System.Text.RegularExpressions.Regex.Unescape(AgentUtil.I18Handler.GetI18NValue("smp.device.temporaryaccess.txt_temp_access_file_path_tool_tip"));
                textblock_dropfileName.Text = ApplyCode.textblock_dropfileName_defaultTxt;
                textblock_dropfileName.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
            }
        }
        
        private void Button_ApplyCode_Click (object sender, System.Windows.RoutedEventArgs e) {
            
            try {
                if (process_request_in_progress) {
                    return;
                }
                process_request_in_progress = true;
                
                if (!string.IsNullOrEmpty(textblock_dropfileName.Text) && System.IO.File.Exists(textblock_dropfileName.Text)) {
                    
                    //validating file extension.
                    System.IO.FileInfo filInfo = new System.IO.FileInfo(textblock_dropfileName.Text);
                    if (filInfo.Extension.ToLower().Equals(".tac") || filInfo.Extension.ToLower().Equals(".txt")) {
                        
                        // hiding file verification alert 
                        textblock_FileAlert.Visibility = System.Windows.Visibility.Hidden;

                        if (String.Compare(textblock_dropfileName.Text, ApplyCode.drop_file_string) == 0) {
                            System.Windows.MessageBox.Show(System.Text.RegularExpressions.Regex.Unescape(AgentUtil.I18Handler.GetI18NValue("smp.device.temporaryaccess.apply_alert")));
                        } else {
                            Int64 currentTimeStamp = (Int64)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds;
                            string timeStamp_milli = currentTimeStamp.ToString();
                            AgentUtil.LoggerUtil.InfoLog("[Button_ApplyCode_Click] : Time in String : " + timeStamp_milli);

                            string dataToWrite = null;
                            dataToWrite = textblock_dropfileName.Text;
                            string response = TemporaryAccess.LoadJSON(dataToWrite);
                            if (response != null) {
                                AgentUtil.LoggerUtil.InfoLog("[Button_ApplyCode_Click] : File loaded");
                                AgentUtil.ServiceUtil.SendStatusToService(AgentUtil.GlobalVariables.agentServiceName, 209, dataToWrite);
                                AgentUtil.LoggerUtil.InfoLog("[Button_ApplyCode_Click] : Temporary Access Code Applied Successfully. ");
                                ShowAlert(System.Text.RegularExpressions.Regex.Unescape(AgentUtil.I18Handler.GetI18NValue("smp.device.temporaryaccess.applied_status")), false);
                            } else {
                                AgentUtil.LoggerUtil.ErrorLog("[Button_ApplyCode_Click] : Uploaded file is invalid");
                                ShowAlert(System.Text.RegularExpressions.Regex.Unescape(AgentUtil.I18Handler.GetI18NValue("smp.device.temporaryaccess.invalid_file_alert")), true);
                            }
                        }
                    } else {
                        AgentUtil.LoggerUtil.ErrorLog("[Button_ApplyCode_Click] : Invalid Extention");
                        
                        // Show alert to upload .tac file
                        ShowAlert(System.Text.RegularExpressions.Regex.Unescape(AgentUtil.I18Handler.GetI18NValue("smp.device.temporaryaccess.not_valid_file_alert")), true);
                    }

                } else {
                    AgentUtil.LoggerUtil.ErrorLog("[Button_ApplyCode_Click] : Empty or file not exists");

                    // Show alert to select a file in the path
                    ShowAlert(System.Text.RegularExpressions.Regex.Unescape(AgentUtil.I18Handler.GetI18NValue("smp.device.temporaryaccess.file_not_exist_alert")), true);
                }

                process_request_in_progress = false;
            } catch (Exception ex) {
                AgentUtil.LoggerUtil.ErrorLog("[Button_ApplyCode_Click] : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
                process_request_in_progress = false;
                ShowAlert(System.Text.RegularExpressions.Regex.Unescape(AgentUtil.I18Handler.GetI18NValue("smp.device.temporaryaccess.invalid_file_alert")), true);
            }
        }
        
        private void Button_browse_file_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                CreateTempSystemProfile();
                // Getting current user name and adding it to the initial folder path
                string currentSID = AgentUtil.ProcessUtil.GetCurrentUserSID();

                System.Security.Principal.SecurityIdentifier _sid = new System.Security.Principal.SecurityIdentifier(currentSID);
                System.Security.Principal.NTAccount _account = (System.Security.Principal.NTAccount)_sid.Translate(typeof(System.Security.Principal.NTAccount));
                string currentUser = _account.ToString(); //gets the current user ActiveDirectoryDomain\ADUser
                
                // Split the user name as we need just the username and add it to the initial path
                int index = currentUser.IndexOf(@"\");
                string DownloadsFolderPath = (currentUser.Substring(index + 1)) + @"\" + "Downloads";
                
                //adding file path.
                System.Windows.Forms.OpenFileDialog browseFileDialog = new System.Windows.Forms.OpenFileDialog();
                browseFileDialog.Filter = "Temporary Access Code (*.tac)|*.tac";
                browseFileDialog.FilterIndex = 1;
                browseFileDialog.RestoreDirectory = true;
                if (System.IO.Directory.Exists(System.Environment.ExpandEnvironmentVariables(System.IO.Path.Combine(@"%SYSTEMDRIVE%\USERS", DownloadsFolderPath)))){ // verifies that the folder exists
                    browseFileDialog.InitialDirectory = System.Environment.ExpandEnvironmentVariables(System.IO.Path.Combine(@"%SYSTEMDRIVE%\USERS", DownloadsFolderPath));
                }else{
                    browseFileDialog.InitialDirectory = System.Environment.ExpandEnvironmentVariables(@"%SYSTEMDRIVE%");
                }
                
                if (browseFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    string filePath = browseFileDialog.FileName;
                    textblock_dropfileName.Text = filePath;
                    textblock_dropfileName.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                }
            } catch (Exception ex) {
                AgentUtil.LoggerUtil.ErrorLog("[Button_browse_file_Click] : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        private void CreateTempSystemProfile() {
            string SYSTEM_WINDOWS_PROFILE_PATH = @"C:\Windows\System32\config\systemprofile";
            try {
                //Resolving browse issue.
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(SYSTEM_WINDOWS_PROFILE_PATH, "Downloads"))) {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(SYSTEM_WINDOWS_PROFILE_PATH, "Downloads"));
                }
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(SYSTEM_WINDOWS_PROFILE_PATH, "Documents"))) {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(SYSTEM_WINDOWS_PROFILE_PATH, "Documents"));
                }
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(SYSTEM_WINDOWS_PROFILE_PATH, "Pictures"))){
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(SYSTEM_WINDOWS_PROFILE_PATH, "Pictures"));
                }
                if (!System.IO.Directory.Exists(System.IO.Path.Combine(SYSTEM_WINDOWS_PROFILE_PATH, "Desktop"))){
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(SYSTEM_WINDOWS_PROFILE_PATH, "Desktop"));
                }
            }catch (Exception ex){
                Console.WriteLine(ex.Message);
            }
        }
        
        private void ShowAlert(string content, bool isError) {
            try {
                if (isError) {
                    //set font color to red for error notifaction
                    textblock_FileAlert.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                }else{
                    //set font color to Green for success notifaction
                    textblock_FileAlert.Foreground = (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom("#6ac259"));
                }
                textblock_FileAlert.Text = content;
                textblock_FileAlert.Visibility = System.Windows.Visibility.Visible;
            } catch (Exception ex) {
                AgentUtil.LoggerUtil.ErrorLog("[ShowAlert] : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }
        
        private void textblock_dropfileName_GotFocus(object sender , System.Windows.RoutedEventArgs e){
            try{
                if(textblock_dropfileName.Text == textblock_dropfileName_defaultTxt){ // remove default txt n change font color when user clicks the box for the first time
                    textblock_dropfileName.Text = "";
                    textblock_dropfileName.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                    AgentUtil.LoggerUtil.InfoLog("textblock_dropfileName_GotFocus : first click, default txt removed");
                }else{
                    AgentUtil.LoggerUtil.InfoLog("textblock_dropfileName_GotFocus : Text box clicked");
                }
            }catch(Exception ex){
                AgentUtil.LoggerUtil.ErrorLog("textblock_dropfileName_GotFocus : Exception caught : {0}", ex.Message);
            }
        }

    }
}
