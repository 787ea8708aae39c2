/*
 * A modal WPF prompt in which the user enters and confirms a new BitLocker PIN, enhanced PIN or
 * passphrase, checks the pair against rules chosen by the protector type, and hands the accepted
 * value back in passwordText. The parameterized constructor stores paths, flags and the protector
 * type before the XAML loads. Window_Initialized then sets up global variables and the logger,
 * loads localized labels and warnings, and shows both fields masked. Each eye button swaps its
 * field between a masked PasswordBox and a plain TextBox, carrying the typed text across and
 * flipping a flag that tells Button_Reset_Click which control to read. The close button, a valid
 * reset and a 30 minute timer all end the dialog by setting DialogResult to true, and
 * Window_Closing cancels any other attempt to close.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using AgentUtil;

namespace EncryptionManager
{
    /// <summary>
    /// Interaction logic for BitLockerPwdResetMgr.xaml
    /// </summary>
    public partial class BitLockerPwdResetMgr : Window
    {   
        // paths, flags
        public string AgentDirectoryPath = string.Empty;
        /// <summary>
        /// Selects which localized labels InitializeFileProperties loads and which validator
        /// Button_Reset_Click applies. TPM_And_Pin, TPM_And_EnhancedPin and Passphrase each have a
        /// validator, and any other value fails validation.
        /// </summary>
        public BitlockerPasswordType protectorType;
        /// <summary>
        /// When true, Window_Initialized fills global variables from the JSON file at
        /// VariableJsonFilePath. When false, that step is skipped.
        /// </summary>
        public bool LoadVariablesFromJson;
        
        public string VariableJsonFilePath = string.Empty;

        // variables
        public bool isShowConfirmPasswordDisabled = true;
        /// <summary>
        /// True while the masked PasswordBox is the shown control for the password field, false
        /// while the plain TextBox is. Button_Reset_Click reads the password from the control this
        /// flag names. The confirm field has its own flag above with the same meaning.
        /// </summary>
        public bool isShowPasswordDisabled = true;
        /// <summary>
        /// The accepted value, set only after a valid reset. It stays empty when the prompt ends
        /// through the close button or the timer, which is the only difference those closes leave
        /// from a reset.
        /// </summary>
        public string passwordText = string.Empty;
        /// <summary>
        /// These four warnings are filled by InitializeFileProperties with PIN or password wording
        /// and shown in TextBlock_Error. Until then they are empty, so a failed check would clear
        /// the error text instead of showing a warning.
        /// </summary>
        public string tb_warning_empty = string.Empty;
        public string tb_warning_cfm_empty = string.Empty;
        public string tb_warning_mismatch = string.Empty;
        public string tb_warning_invalid = string.Empty;

        /// <summary>
        /// Constructor for this class
        /// </summary>
        public BitLockerPwdResetMgr()
        {
            // Without parameters the paths stay empty, the JSON load is skipped, protectorType
            // keeps its default value and no close timer is started.
            InitializeComponent();
        }

        /// <summary>
        /// constructor with parameters. use it to initialize the class
        /// </summary>
        /// <param name="protectorType"></param>
        /// <param name="agentDirectoryPath"></param>
        /// <param name="loadVariablesFromJson"></param>
        /// <param name="variableJsonFilePath"></param>
        public BitLockerPwdResetMgr(BitlockerPasswordType protectorType, string agentDirectoryPath, bool loadVariablesFromJson, string variableJsonFilePath)
        {
            // The fields are assigned before InitializeComponent. This way anything raised while
            // the XAML loads, such as the window's Initialized event, already sees the agent path,
            // the JSON settings and the protector type.
            this.AgentDirectoryPath = agentDirectoryPath;
            LoadVariablesFromJson = loadVariablesFromJson;
            VariableJsonFilePath = variableJsonFilePath;
            this.protectorType = protectorType;
            InitializeComponent();
            // The 30 minute limit counts from construction, not from when the window is shown.
            StartCloseTimer();
        }

        /// <summary>
        /// To Close the Password prompt
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoggerUtil.InfoLog("BitLockerPwdResetMgr.Button_Close_Click : Close Button clicked, Going to close the prompt");

                // Setting DialogResult ends a modal dialog. Because the value is true,
                // Window_Closing lets the close go through. passwordText stays empty here.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetMgr.Button_Close_Click : Exception caught : {0}\n{1}",ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// To verify the Passwords and verify and to close the prompt
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Reset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string password = string.Empty;

                // Reads from whichever control is currently visible. The eye buttons copy text
                // only at the moment of switching, so the hidden control is never read.
                if (isShowPasswordDisabled)
                {
                    password = PasswordBox_Password.Password.ToString();
                }
                else
                {
                    password = TextBox_Password.Text;
                }

                //check if password1 is null,return
                if (string.IsNullOrEmpty(password))
                {
                    TextBlock_Error.Text = tb_warning_empty;
                    LoggerUtil.ErrorLog("BitLockerPwdResetMgr.Button_Reset_Click : Password is empty.");
                    return;
                }
                else
                {
                    TextBlock_Error.Text = string.Empty;
                }

                string confirmPassword = string.Empty;

                // Same rule as for the password: the confirm flag picks
                // PasswordBox_ConfirmPassword or TextBox_ConfPassword.
                if (isShowConfirmPasswordDisabled)
                {
                    confirmPassword = PasswordBox_ConfirmPassword.Password.ToString();
                }
                else
                {
                    confirmPassword = TextBox_ConfPassword.Text;
                }

                //check if password2 is null,return
                if (string.IsNullOrEmpty(confirmPassword))
                {
                    TextBlock_Error.Text = tb_warning_cfm_empty;
                    LoggerUtil.ErrorLog("BitLockerPwdResetMgr.Button_Reset_Click : Confirm Password is empty.");
                    return;
                }

                //check if passwords match
                if (string.CompareOrdinal(password, confirmPassword) != 0)
                {
                    TextBlock_Error.Text = tb_warning_mismatch;
                    LoggerUtil.ErrorLog("BitLockerPwdResetMgr.Button_Reset_Click : Password does not match.");
                    return;
                }
                else
                {
                    // validate password
                    TextBlock_Error.Text = "";
                    bool bRet = false;
                    string ErrorMsg = string.Empty;
                    // The validator is chosen by protectorType. For TPM_And_Pin, "123456" passes,
                    // "12345" fails the 6 to 20 length rule and "12a456" fails the digits-only
                    // rule. Either failure shows tb_warning_invalid.
                    if (protectorType == BitlockerPasswordType.TPM_And_Pin)
                    {
                        bRet = ValidatePIN(password, out ErrorMsg);
                    }
                    else if (protectorType == BitlockerPasswordType.TPM_And_EnhancedPin)
                    {
                        bRet = ValidateEnhancedPIN(password, out ErrorMsg);
                    }
                    else if (protectorType == BitlockerPasswordType.Passphrase)
                    {
                        bRet = ValidatePassphrase(password, out ErrorMsg);
                    }
                    else
                    {
                        // A protector type outside the three handled ones can never be accepted.
                        // The dialog stays open with the invalid warning until it is closed
                        // another way.
                        bRet = false;
                        LoggerUtil.ErrorLog("Button_enter_Click : Invalid protector type");
                    }

                    // The validator's message names only the first rule the input broke and goes
                    // to the log. The user sees only the localized tb_warning_invalid.
                    LoggerUtil.InfoLog("BitLockerPwdResetMgr.Button_Reset_Click : Error Msg : {0}", ErrorMsg);

                    if (!bRet)
                    {
                        TextBlock_Error.Text = tb_warning_invalid;
                        LoggerUtil.ErrorLog("BitLockerPwdResetMgr.Button_Reset_Click : Password is not valid.");
                        return;
                    }

                    LoggerUtil.InfoLog("BitLockerPwdResetMgr.Button_Reset_Click : Password matched.");

                    // Stored before DialogResult is set, because setting DialogResult closes the
                    // window.
                    passwordText = password;

                    DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the window stays open, so the user can try again.
                LoggerUtil.ErrorLog("BitLockerPwdResetMgr.Button_Reset_Click : Exception Caught : {0}\n{1}",ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// To show and hide the password on the password field based on the eye button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_ShowPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoggerUtil.InfoLog("BitLockerPwdResetMgr.Button_ShowPassword_Click Old isShowPasswordDisabled : {0}", isShowPasswordDisabled);
                // The flag is flipped before the swap so that Button_Reset_Click reads from the
                // newly visible control. The current text is passed across so nothing typed is
                // lost when the field changes from masked to plain or back.
                if (isShowPasswordDisabled)
                {
                    isShowPasswordDisabled = false;
                    SetPasswordBoxOrTextBox(false, PasswordBox_Password.Password.ToString());
                }
                else
                {
                    isShowPasswordDisabled = true;
                    SetPasswordBoxOrTextBox(true, TextBox_Password.Text);
                }
                LoggerUtil.InfoLog("BitLockerPwdResetMgr.Button_ShowPassword_Click  New isShowPasswordDisabled : {0}", isShowPasswordDisabled);
            }
            catch (Exception)
            {
                // A failure is logged with the flag value only, and that value may already be
                // flipped even if the swap did not finish.
                LoggerUtil.InfoLog("BitLockerPwdResetMgr.Button_ShowPassword_Click : {0}", isShowPasswordDisabled);
            }
        }

        /// <summary>
        /// To show and hide the confirm password on the confirm password field based on the eye button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_ShowConfPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoggerUtil.InfoLog("BitLockerPwdResetMgr.Button_ShowConfPassword_Click Old isShowConfirmPasswordDisabled : {0}", isShowConfirmPasswordDisabled);
                // Mirrors Button_ShowPassword_Click for the confirm field, using its own flag so
                // each field can be shown or masked separately.
                if (isShowConfirmPasswordDisabled)
                {
                    isShowConfirmPasswordDisabled = false;
                    SetConfirmPasswordBoxOrTextBox(false, PasswordBox_ConfirmPassword.Password.ToString());
                }
                else
                {
                    isShowConfirmPasswordDisabled = true;
                    SetConfirmPasswordBoxOrTextBox(true, TextBox_ConfPassword.Text);
                }
                LoggerUtil.InfoLog("BitLockerPwdResetMgr.Button_ShowConfPassword_Click New isShowConfirmPasswordDisabled : {0}", isShowConfirmPasswordDisabled);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetMgr.Button_ShowConfPassword_Click : Exception Caught : {0}\n{1}",ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// To move the prompt window 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove moves the window while the left mouse button is held. WPF throws
                // InvalidOperationException when the button is not pressed, and the catch logs it.
                DragMove();
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetMgr.Grid_MouseLeftButtonDown : Exception caught : {0}\n{1}",ex.Message, ex.StackTrace);
            }
        }
        
        /// <summary>
        /// To Initialize the localized strings into the UI
        /// </summary>
        private void InitializeFileProperties()
        {
            LoggerUtil.DebugLog("@@@ Inside BitLockerPwdResetMgr.InitializeFileProperties @@@");

            try
            {
                LoggerUtil.InfoLog("BitLockerPwdResetMgr.InitializeFileProperties : Going to load Props file.");

                // The localized resources are loaded first so every GetI18NValue call below can
                // resolve its key. This runs after Window_Initialized has set
                // GlobalVariables.agentDirectoryPath.
                AgentUtil.I18Handler.LoadI18FilesFromAgentDirectoryPath();

                // Regex.Unescape turns escape sequences stored in the resource text, such as \n,
                // into real characters before they are shown.
                TextBlock_Title.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.title"));
                // TPM_And_Pin uses the PIN texts. Every other protector type, including ones with
                // no validator, gets the password texts.
                if (protectorType == BitlockerPasswordType.TPM_And_Pin)
                {
                    TextBlock_Description.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.reset.pin.desc"));
                    TextBlock_Criteria.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.reset.pin.criteria"));
                    TextBlock_Password.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.reset.pin.new_password"));
                    TextBlock_ConfirmPassword.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.reset.pin.confirm_password"));
                    Button_Reset.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.reset.pin.reset_button"));
                    tb_warning_empty = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pin.warning.empty"));
                    tb_warning_cfm_empty = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pin.warning.cfm_empty"));
                    tb_warning_mismatch = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pin.warning.mismatch"));
                    tb_warning_invalid = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pin.warning.invalid"));
                }
                else
                {
                    TextBlock_Description.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.reset.pswd.desc"));
                    TextBlock_Password.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.reset.pswd.new_password"));
                    TextBlock_ConfirmPassword.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.reset.pswd.confirm_password"));
                    Button_Reset.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.reset.pswd.reset_button"));

                    // Within the password texts only the criteria line differs:
                    // TPM_And_EnhancedPin gets the enhanced PIN criteria and every other type gets
                    // the password criteria.
                    if (protectorType == BitlockerPasswordType.TPM_And_EnhancedPin)
                    {
                        TextBlock_Criteria.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.enhanced_pin.criteria"));
                    }
                    else
                    {
                        TextBlock_Criteria.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.reset.pswd.criteria"));
                    }

                    tb_warning_empty = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.warning.empty"));
                    tb_warning_cfm_empty = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.warning.cfm_empty"));
                    tb_warning_mismatch = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.warning.mismatch"));
                    tb_warning_invalid = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.warning.invalid"));
                }
            }
            catch (Exception ex)
            {
                // If loading fails part way, the labels set so far keep their new text and the
                // rest, including any unset warnings, keep their earlier values.
                LoggerUtil.ErrorLog("BitLockerPwdResetMgr.InitializeFileProperties : Exception Caught : {0}\n{1}",ex.Message, ex.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of BitLockerPwdResetMgr.InitializeFileProperties @@@");
        }

        /// <summary>
        /// To Enable Password or TextBox based on the eye button clicked 
        /// </summary>
        /// <param name="enablePasswordBox"></param>
        /// <param name="textToSet"></param>
        private void SetConfirmPasswordBoxOrTextBox(bool enablePasswordBox, string textToSet = "")
        {
            try
            {
                LoggerUtil.InfoLog("BitLockerPwdResetMgr.SetConfirmPasswordBoxOrTextBox : Input : {0}", enablePasswordBox);

                // In masked mode the given text goes into the PasswordBox and focus moves there.
                // The eye shows the disabled icon with a tooltip offering to show the password.
                if (enablePasswordBox)
                {
                    PasswordBox_ConfirmPassword.Visibility = Visibility.Visible;
                    TextBox_ConfPassword.Visibility = Visibility.Hidden;
                    // textToSet defaults to an empty string, so a call with no text clears the
                    // field.
                    PasswordBox_ConfirmPassword.Password = textToSet;
                    PasswordBox_ConfirmPassword.Focus();
                    Image_ShowConfPasswordEye.Source = new BitmapImage(new Uri("/EncryptionManager;component/CommonImages/eye_disable.png", UriKind.Relative));
                    Image_ShowConfPasswordEye.ToolTip = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.show_pswd"));
                }
                else
                {
                    // Hidden, rather than Collapsed, keeps the space of the hidden control
                    // reserved in the layout. The text then moves into the plain TextBox.
                    PasswordBox_ConfirmPassword.Visibility = Visibility.Hidden;
                    TextBox_ConfPassword.Visibility = Visibility.Visible;
                    TextBox_ConfPassword.Text = textToSet;
                    TextBox_ConfPassword.Focus();
                    Image_ShowConfPasswordEye.Source = new BitmapImage(new Uri("/EncryptionManager;component/CommonImages/eye_enable.png", UriKind.Relative));
                    Image_ShowConfPasswordEye.ToolTip = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.hide_pswd"));
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetMgr.SetConfirmPasswordBoxOrTextBox : Exception Caught : {0}\n{1}",ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// To Enable Password or TextBox based on the eye button clicked 
        /// </summary>
        /// <param name="enablePasswordBox"></param>
        /// <param name="textToSet"></param>
        private void SetPasswordBoxOrTextBox(bool enablePasswordBox, string textToSet = "")
        {
            try
            {
                LoggerUtil.InfoLog("BitLockerPwdResetMgr.SetPasswordBoxOrTextBox : Input : {0}", enablePasswordBox);

                // Same swap as SetConfirmPasswordBoxOrTextBox, but for the password field. It is
                // called from Window_Initialized with the default empty text and from
                // Button_ShowPassword_Click with the text to carry over.
                if (enablePasswordBox)
                {
                    PasswordBox_Password.Visibility = Visibility.Visible;
                    TextBox_Password.Visibility = Visibility.Hidden;
                    // With the default empty textToSet this clears the field, which is how the
                    // prompt opens.
                    PasswordBox_Password.Password = textToSet;
                    PasswordBox_Password.Focus();
                    Image_ShowPasswordEye.Source = new BitmapImage(new Uri("/EncryptionManager;component/CommonImages/eye_disable.png", UriKind.Relative));
                    Image_ShowPasswordEye.ToolTip = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.show_pswd"));
                }
                else
                {
                    PasswordBox_Password.Visibility = Visibility.Hidden;
                    TextBox_Password.Visibility = Visibility.Visible;
                    TextBox_Password.Text = textToSet;
                    TextBox_Password.Focus();
                    Image_ShowPasswordEye.Source = new BitmapImage(new Uri("/EncryptionManager;component/CommonImages/eye_enable.png", UriKind.Relative));
                    Image_ShowPasswordEye.ToolTip = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.hide_pswd"));
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetMgr.SetPasswordBoxOrTextBox : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// To Start the 30 Minutes timer to close the prompt 
        /// </summary>
        private void StartCloseTimer()
        {
            DispatcherTimer timer = new DispatcherTimer();
            // A DispatcherTimer ticks on the window's dispatcher thread. Its only job is to end
            // the prompt once after 30 minutes.
            timer.Interval = TimeSpan.FromMinutes(30);
            timer.Tick += TimerTick;
            // If the window closes first, the timer is stopped and unhooked so TimerTick does not
            // run for a window that is already closed.
            this.Closed += (s, args) => { timer.Stop(); timer.Tick -= TimerTick; };
            timer.Start();
        }
        
        /// <summary>
        /// To Close the window after 30 minutes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerTick(object sender, EventArgs e)
        {
            // The timer is taken from sender, so the handler needs no field for it. Stopping and
            // unhooking here makes the tick fire only once.
            DispatcherTimer timer = (DispatcherTimer)sender;
            timer.Stop();
            timer.Tick -= TimerTick;
            LoggerUtil.InfoLog("BitLockerPwdResetMgr.Timer : Going to close the window as it crossed 30 mins.");
            // Close the window
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                DialogResult = true;
            }));
        }

        /// <summary>
        /// To Validate EnhancedPIN
        /// </summary>
        /// <param name="password"></param>
        /// <param name="ErrorMessage"></param>
        /// <returns></returns>
        private bool ValidateEnhancedPIN(string password, out string ErrorMessage)
        {
            ErrorMessage = string.Empty;
            string input = password;            
            bool bRet = false;
            try
            {
                // All four rules must match for the result to be true. For example, "Abc#12" has a
                // lower case b, an upper case A, the special # and six characters, so it passes.
                // "abc#12" fails for lack of an upper case letter. Each pattern may match anywhere
                // in the input except the length one, which is anchored.
                Regex hasUpperChar = new Regex(@"[A-Z]+");
                Regex hasminimum6Chars = new Regex(@"^.{6,20}$");
                Regex hasLowerChar = new Regex("[a-z]+");
                // The character class lists the accepted special characters, and the trailing
                // hyphen is literal. A space or any character outside this list does not count.
                Regex hasSpecialChar = new Regex("[!@#$%^&*()_+=\\[{\\]};:<>|./?,-]");

                bRet = (hasLowerChar.IsMatch(input) && hasUpperChar.IsMatch(input) &&
                hasminimum6Chars.IsMatch(input) && hasSpecialChar.IsMatch(input)) ? true : false;

                LoggerUtil.InfoLog("BitLockerPwdResetMgr.ValidateEnhancedPIN : Is EnhancedPIN Valid : {0}", bRet);

                // The else-if chain records only the first broken rule, in the order lower case,
                // upper case, length, special character. A valid input leaves ErrorMessage empty.
                if (!hasLowerChar.IsMatch(input))
                {
                    ErrorMessage += "EnhancedPIN should contain At least one lower case letter.\n";
                }
                else if (!hasUpperChar.IsMatch(input))
                {
                    ErrorMessage += "EnhancedPIN should contain At least one upper case letter.\n";
                }
                else if (!hasminimum6Chars.IsMatch(input))
                {
                    ErrorMessage += "EnhancedPIN should not be greater than 20 numbers and less than 6 numbers.\n";
                }
                else if (!hasSpecialChar.IsMatch(input))
                {
                    ErrorMessage += "EnhancedPIN should contain At least one special case characters.\n";
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetMgr.ValidateEnhancedPIN : Exception Caught : {0}\n{1}",ex.Message, ex.StackTrace);
            }

            return bRet;
        }

        /// <summary>
        /// To Validate passphrase
        /// </summary>
        /// <param name="password"></param>
        /// <param name="ErrorMessage"></param>
        /// <returns></returns>
        private bool ValidatePassphrase(string password, out string ErrorMessage)
        {
            ErrorMessage = string.Empty;
            string input = password;
            bool bRet = false;
            try
            {
                Regex hasUpperChar = new Regex(@"[A-Z]+");
                // Length here is 8 to 256 characters, and the other three rules match the enhanced
                // PIN. For example, "Abcdef#1" has eight characters and passes, while "Abc#12" has
                // six and fails.
                Regex hasminimum6Chars = new Regex(@"^.{8,256}$");
                Regex hasLowerChar = new Regex("[a-z]+");
                Regex hasSpecialChar = new Regex("[!@#$%^&*()_+=\\[{\\]};:<>|./?,-]");

                bRet = (hasLowerChar.IsMatch(input) && hasUpperChar.IsMatch(input) &&
                hasminimum6Chars.IsMatch(input) && hasSpecialChar.IsMatch(input)) ? true : false;

                LoggerUtil.InfoLog("BitLockerPwdResetMgr.ValidatePassword : Is Password Valid : {0}", bRet);

                // As in ValidateEnhancedPIN, only the first broken rule is appended to
                // ErrorMessage.
                if (!hasLowerChar.IsMatch(input))
                {
                    ErrorMessage += "Password should contain At least one lower case letter.\n";
                }
                else if (!hasUpperChar.IsMatch(input))
                {
                    ErrorMessage += "Password should contain At least one upper case letter.\n";
                }
                else if (!hasminimum6Chars.IsMatch(input))
                {
                    ErrorMessage += "Password should not be greater than 8 characters and less than 30 characters.\n";
                }
                else if (!hasSpecialChar.IsMatch(input))
                {
                    ErrorMessage += "Password should contain At least one special case characters.\n"; 
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetMgr.ValidatePassword : Exception Caught : {0}\n{1}",ex.Message, ex.StackTrace);
            }

            return bRet;
        }

        /// <summary>
        /// To Validate PIN
        /// </summary>
        /// <param name="password"></param>
        /// <param name="ErrorMessage"></param>
        /// <returns></returns>
        private bool ValidatePIN(string password, out string ErrorMessage)
        {
            ErrorMessage = string.Empty;
            string input = password;
            bool bRet = false;
            try
            {
                // Both patterns are anchored, so the input must be only ASCII digits and 6 to 20
                // characters long. The digit pattern alone would also accept an empty string, but
                // Button_Reset_Click rejects empty input before this is called.
                Regex regexAlphaNumericPattern = new Regex("^[0-9]*$");
                Regex hasmimimum6Chars = new Regex(@"^.{6,20}$");

                bRet = (regexAlphaNumericPattern.IsMatch(input) && hasmimimum6Chars.IsMatch(input)) ? true : false;

                LoggerUtil.InfoLog("BitLockerPwdResetMgr.ValidatePIN : Is PIN Valid : {0}", bRet);

                // The digit rule is reported before the length rule, so "12a" logs only the digits
                // message.
                if (!regexAlphaNumericPattern.IsMatch(input))
                {
                    ErrorMessage += "EnhancedPIN should only numbers.\n";
                }
                else if (!hasmimimum6Chars.IsMatch(input))
                {
                    ErrorMessage += "EnhancedPIN should not be greater than 20 numbers and less than 6 numbers.\n";
                }

            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetMgr.ValidatePIN : Exception Caught : {0}\n{1}",ex.Message, ex.StackTrace);
            }
            return bRet;
        }

        /// <summary>
        /// To Close the window 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // A close goes through only when DialogResult is true, which the close button, a
                // valid reset and the timer set. Closing from the title bar or with Alt+F4 leaves
                // it unset and is canceled here.
                if (DialogResult == true)
                {
                    LoggerUtil.uninitialize();
                }
                else
                {
                    e.Cancel = true;
                    LoggerUtil.InfoLog("BitLockerPwdResetMgr.Window_Closing : window closing canceled");
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BitLockerPwdResetMgr.Window_Closing : Exception caught : {0}\n{1}",ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Initialize the necessary information,paths,globalVariables and logger files
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Initialized(object sender, EventArgs e)
        {
            try
            {
                // Global variables are reset and given agent defaults first. The agent path is
                // assigned after them, so it replaces any default value.
                GlobalVariables.Initialize();

                GlobalVariables.InitializeAgentVariables();

                GlobalVariables.agentDirectoryPath = AgentDirectoryPath;

                if(LoadVariablesFromJson)
                {
                    // This runs before the log path and file name are assigned below, so those two
                    // values are set by this method whatever the JSON contains.
                    GlobalVariablesJSON.PopulateFromJSON(VariableJsonFilePath);
                }
                else
                {
                    LoggerUtil.ErrorLog("BitLockerPwdResetMgr.Window_Initialized : Skipping to load the Global Variables Json.");
                }

                // The log folder is the agent directory plus a logs subfolder with a trailing
                // backslash. For an agent directory of C:\Agent it becomes C:\Agent\logs\.
                GlobalVariables.logFilePath = GlobalVariables.agentDirectoryPath + string.Format(@"\{0}\", @"logs");

                GlobalVariables.logFileName = AgentConstants.LOG_ENC_MGR;

                {
                    // The logger starts only after the log path and file name are set. The labels
                    // and fields are set up after it, so their steps can be logged.
                    LoggerUtil.initialize();

                    LoggerUtil.InfoLog("BitLockerPwdResetMgr.Window_Initialized : Log started for password reset prompt");
                }

                // InitializeFileProperties depends on protectorType, which the constructor assigns
                // before InitializeComponent.
                InitializeFileProperties();

                // Both fields open masked and empty, matching the initial true value of both
                // flags.
                SetPasswordBoxOrTextBox(true);

                SetConfirmPasswordBoxOrTextBox(true);
            }
            catch (Exception ex)
            {
                // A failure here is logged and the window still opens, possibly without localized
                // labels or warnings.
                LoggerUtil.ErrorLog("BitLockerPwdResetMgr.Window_Initialized : Exception caught : {0}\n{1}",ex.Message, ex.StackTrace);
            }
        }
    }
}
