/*
 * Shows a modal WPF dialog that collects a BitLocker PIN, enhanced PIN or passphrase, typed twice,
 * and returns it to the caller through PasswordText, or reports a postponement through
 * isPostponed. The constructor stores the agent path, the JSON settings and the protector type,
 * then picks one of two modes: an enforced mode that stays on top, cannot stay minimized and times
 * out after 85 minutes, or a movable mode that times out after 30 minutes. Window_Initialized sets
 * up global variables and logging, then loads localized labels and warning texts into static
 * fields that Button_enter_Click later shows. An entry passes through empty, confirm and match
 * checks, then a rule check chosen by protector type. Each path that ends the dialog sets
 * DialogResult to true, and Window_Closing cancels any close where it is not.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;


using AgentUtil;
using BitlockerProtector;

namespace EncryptionManager
{
    /// <summary>
    /// Interaction logic for BitLockerPwdMgr.xaml
    /// </summary>
    public partial class BitLockerPwdMgr : Window, IDisposable
    {
        /// <summary>
        /// These are static, so these settings and the protector type below are shared by every
        /// instance of the dialog in the process; the parameterized constructor overwrites them.
        /// </summary>
        private static bool LoadVariablesFromJson = false;
        private static string VariableJsonFilePath = string.Empty;
        /// <summary>
        /// Selects which validator Button_enter_Click runs and which label set
        /// InitializeFileProperties loads; with None, every entry is rejected.
        /// </summary>
        private static BitlockerPasswordType protectorType = BitlockerPasswordType.None;
        /// <summary>
        /// True while the matching field is masked. Button_enter_Click reads these to know whether
        /// the PasswordBox or the plain TextBox holds the current text, so they must stay in step
        /// with whichever control is visible.
        /// </summary>
        private static bool isShowConfirmPasswordDisabled = true;
        private static bool isShowPasswordDisabled = true;
        private string AgentDirectoryPath = string.Empty;

        /// <summary>
        /// Localized warning texts that InitializeFileProperties fills for the current protector
        /// type; they stay empty until it runs.
        /// </summary>
        private static string tb_warning_empty = string.Empty;
        private static string tb_warning_cfm_empty = string.Empty;
        private static string tb_warning_mismatch = string.Empty;
        private static string tb_warning_invalid = string.Empty;
        /// <summary>
        /// Set by the postpone button and by the close timer; after the dialog returns, the caller
        /// can check it to tell a postponement from an entered password.
        /// </summary>
        public bool isPostponed = false;
        /// <summary>
        /// Holds the entry only after every check in Button_enter_Click passes; otherwise it stays
        /// empty.
        /// </summary>
        public string PasswordText = string.Empty;
        private bool disposedValue;

        public BitLockerPwdMgr()
        {
            InitializeComponent();
            // This parameterless form starts only a 30-minute close timer. It skips the
            // enforcement setup and the settings the other constructor stores, so the static
            // fields keep whatever an earlier instance left in them.
            StartCloseTimer(30);
        }



        /// <summary>
        /// IsPostPoneEnabled both enables the postpone button and, when false, keeps the window
        /// topmost. isEnablePasswordEnforcement picks the enforced or movable mode and, with it,
        /// the timeout length.
        /// </summary>
        public BitLockerPwdMgr(bool IsPostPoneEnabled, bool isEnablePasswordEnforcement, BitlockerPasswordType protectorType, string agentDirectoryPath, bool loadVariablesFromJson, string variableJsonFilePath)
        {
            // These are stored before InitializeComponent builds the window, so they are in place
            // when the initialization handler reads them to set up globals and logging.
            AgentDirectoryPath = agentDirectoryPath;
            LoadVariablesFromJson = loadVariablesFromJson;
            VariableJsonFilePath = variableJsonFilePath;
            BitLockerPwdMgr.protectorType = protectorType;
            InitializeComponent();
            button_postpone.IsEnabled = IsPostPoneEnabled;
            this.Topmost = !IsPostPoneEnabled;
            // When enforcement is on, this sets Topmost to true whatever value was just assigned
            // from the postpone flag.
            EnablePasswordEnforcement(isEnablePasswordEnforcement);
        }

        #region Widget Events
        /// <summary>
        /// Closes the dialog with a true result but sets neither PasswordText nor isPostponed, so
        /// the caller sees an empty password and no postponement.
        /// </summary>
        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }


        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, writing the matching
        /// localized warning into the single warning text block: empty password, empty
        /// confirmation, mismatch, then the protector-specific rules. Only when all of them pass
        /// does it store the password and close the dialog.
        /// </summary>
        private void Button_enter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string EnteresPassword = string.Empty;
                // Reads from whichever control is shown now; the show/hide toggle copies text
                // between the two, so only the visible one holds the current text.
                if (isShowPasswordDisabled)
                {
                    EnteresPassword = passwordBox_password.Password.ToString();
                }
                else
                {
                    EnteresPassword = textBox_password.Text;
                }

                if (string.IsNullOrEmpty(EnteresPassword))
                {
                    textBlock_warning_pasword.Text = tb_warning_empty;
                    LoggerUtil.ErrorLog("Button_enter_Click : Password is empty.");
                    return;
                }
                else
                {

                    textBlock_warning_pasword.Text = "";
                }

                string cnfmEnteresPassword = string.Empty;
                if (isShowConfirmPasswordDisabled)
                {
                    cnfmEnteresPassword = passwordBox_confirmpassword.Password.ToString();
                }
                else
                {
                    cnfmEnteresPassword = textBox_confirmpassword.Text;
                }

                if (string.IsNullOrEmpty(cnfmEnteresPassword))
                {
                    textBlock_warning_pasword.Text = tb_warning_cfm_empty;
                    LoggerUtil.ErrorLog("Button_enter_Click : Confirm Password is empty.");
                    return;
                }

                // The comparison is ordinal, so case matters: "Abc" and "abc" count as a mismatch.
                if (string.Compare(EnteresPassword, cnfmEnteresPassword, StringComparison.Ordinal) != 0)
                {
                    textBlock_warning_pasword.Text = tb_warning_mismatch;
                    LoggerUtil.ErrorLog("Button_enter_Click : Password does not match.");
                    return;
                }
                else
                {
                    textBlock_warning_pasword.Text = string.Empty;
                }

                bool validatePassword = false;
                string inputErrorMessage = string.Empty;
                // For example, with TPM_And_Pin the entry "123456" passes ValidatePIN, while with
                // Passphrase the same entry fails because it has no letters and no special
                // character.
                if (protectorType == BitlockerPasswordType.TPM_And_Pin)
                {
                    validatePassword = ValidatePIN(EnteresPassword, out inputErrorMessage);
                }
                else if (protectorType == BitlockerPasswordType.TPM_And_EnhancedPin)
                {
                    validatePassword = ValidateEnhancedPIN(EnteresPassword, out inputErrorMessage);
                }
                else if (protectorType == BitlockerPasswordType.Passphrase)
                {
                    validatePassword = ValidatePassphrase(EnteresPassword, out inputErrorMessage);
                }
                else
                {
                    validatePassword = false;
                    LoggerUtil.ErrorLog("Button_enter_Click : Invalid protector type");
                }

                // The detailed rule message goes only to the log; the user sees the generic
                // invalid warning.
                LoggerUtil.InfoLog("Button_enter_Click : Error Msg : {0}", inputErrorMessage);
                if (!validatePassword)
                {
                    textBlock_warning_pasword.Text = tb_warning_invalid;
                    LoggerUtil.ErrorLog("Button_enter_Click : Password is not valid.");
                    return;
                }

                LoggerUtil.InfoLog("Button_enter_Click : Password matched.");
                PasswordText = EnteresPassword;
                // Setting DialogResult closes a window shown with ShowDialog, and the true value
                // lets Window_Closing allow the close.
                DialogResult = true;
            }

            catch (Exception ex)
            {
                // Any exception, including one from setting DialogResult, is only logged, and the
                // dialog stays open.
                LoggerUtil.ErrorLog("Button_enter_Click : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }


        private void Button_minimize_Click(object sender, RoutedEventArgs e)
        {
            // In enforced mode Window_StateChanged restores the window at once, so minimizing has
            // no lasting effect there.
            WindowState = WindowState.Minimized;
        }


        /// <summary>
        /// Closes with a true result and isPostponed set, leaving PasswordText empty.
        /// </summary>
        private void button_postpone_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoggerUtil.InfoLog("button_postpone_Click : Password postponed.");
                isPostponed = true;
                DialogResult = true;
                return;
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("button_postpone_Click : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }


        /// <summary>
        /// Toggles masking of the confirm field and carries the typed text over to the control that
        /// becomes visible, so nothing is lost. The flag is flipped before the swap, so it always
        /// names the visible control.
        /// </summary>
        private void Button_show_Confirmpassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoggerUtil.InfoLog("Old isShowConfirmPasswordDisabled : {0}", isShowConfirmPasswordDisabled);
                if (isShowConfirmPasswordDisabled)
                {
                    isShowConfirmPasswordDisabled = false;
                    SetConfirmPasswordBoxOrTextBox(false, passwordBox_confirmpassword.Password.ToString());
                }
                else
                {
                    isShowConfirmPasswordDisabled = true;
                    SetConfirmPasswordBoxOrTextBox(true, textBox_confirmpassword.Text);
                }
                LoggerUtil.InfoLog("New isShowConfirmPasswordDisabled : {0}", isShowConfirmPasswordDisabled);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("Button_show_Confirmpassword_Click : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }


        /// <summary>
        /// Same toggle as the confirm field, applied to the main password field.
        /// </summary>
        private void Button_show_password_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoggerUtil.InfoLog("Old isShowPasswordDisabled : {0}", isShowPasswordDisabled);
                if (isShowPasswordDisabled)
                {
                    isShowPasswordDisabled = false;
                    SetPasswordBoxOrTextBox(false, passwordBox_password.Password.ToString());
                }
                else
                {
                    isShowPasswordDisabled = true;
                    SetPasswordBoxOrTextBox(true, textBox_password.Text);
                }
                LoggerUtil.InfoLog("New isShowPasswordDisabled : {0}", isShowPasswordDisabled);
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("Button_show_password_Click : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        #endregion

        /// <summary>
        /// Enforced mode keeps the window on top, restores it on load and whenever it is minimized,
        /// and allows 85 minutes before the timer closes it as postponed. Otherwise any left-button
        /// press on the window lets the user drag it, and it closes after 30 minutes.
        /// </summary>
        private void EnablePasswordEnforcement(bool isEnablePasswordEnforcement)
        {
            try
            {
                if (isEnablePasswordEnforcement)
                {
                    this.Topmost = true;
                    this.Loaded += Window_Loaded;
                    this.StateChanged += Window_StateChanged;
                    StartCloseTimer(85);
                }
                else
                {
                    this.MouseLeftButtonDown += Grid_Header_MouseLeftButtonDown;
                    StartCloseTimer(30);
                }
            }

            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BitLockerPwdMgr.EnablePasswordEnforcement : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }


        /// <summary>
        /// DragMove throws if the left button is no longer down when it runs; the error text is
        /// then shown in a message box rather than logged.
        /// </summary>
        private void Grid_Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Loads the localized strings from the agent directory and fills the labels and the four
        /// warning fields. Enhanced PIN and passphrase share the password wording and differ only
        /// in the criteria text; TPM_And_Pin and any other type get the PIN wording. Each value
        /// passes through Regex.Unescape, so escape sequences in the stored text become real
        /// characters.
        /// </summary>
        private void InitializeFileProperties()
        {
            LoggerUtil.DebugLog("@@@ Inside BitLockerPwdMgr.InitializeFileProperties @@@");
            try
            {
                LoggerUtil.InfoLog("InitializeFileProperties : Going to load Props file.");
                I18Handler.LoadI18FilesFromAgentDirectoryPath();
                title_text.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.title"));
                button_enter.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.encrypt"));
                button_postpone.Content = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.postpone"));

                LoggerUtil.InfoLog("InitializeFileProperties : Protector type : {0}", protectorType);
                if (protectorType == BitlockerPasswordType.TPM_And_EnhancedPin || protectorType == BitlockerPasswordType.Passphrase)
                {
                    LoggerUtil.InfoLog("InitializeFileProperties : Going to load Password keys.");
                    textBlock_general.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.desc"));
                    textblock_password.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.enter_pswd"));
                    textblock_confirmpassword.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.enter_cfm_pswd"));
                    if (protectorType == BitlockerPasswordType.TPM_And_EnhancedPin)
                    {
                        TextBlock_Criteria.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.enhanced_pin.criteria"));
                    }
                    else
                    {
                        TextBlock_Criteria.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.criteria"));
                    }
                    tb_warning_empty = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.warning.empty"));
                    tb_warning_cfm_empty = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.warning.cfm_empty"));
                    tb_warning_mismatch = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.warning.mismatch"));
                    tb_warning_invalid = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.warning.invalid"));
                }
                else
                {
                    LoggerUtil.InfoLog("InitializeFileProperties : Going to load PIN keys.");
                    textBlock_general.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pin.desc"));
                    textblock_password.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pin.enter_pswd"));
                    textblock_confirmpassword.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pin.enter_cfm_pswd"));
                    // This value is unescaped twice, so escape sequences written with a doubled
                    // backslash in the stored text also become real characters.
                    TextBlock_Criteria.Text = Regex.Unescape(Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pin.criteria")));
                    tb_warning_empty = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pin.warning.empty"));
                    tb_warning_cfm_empty = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pin.warning.cfm_empty"));
                    tb_warning_mismatch = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pin.warning.mismatch"));
                    tb_warning_invalid = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pin.warning.invalid"));
                }
            }

            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BitLockerPwdMgr.InitializeFileProperties : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            LoggerUtil.DebugLog("@@@ End of BitLockerPwdMgr.InitializeFileProperties @@@");
        }


        /// <summary>
        /// Swaps the confirm field between the masked PasswordBox and the plain TextBox, puts
        /// textToSet into the control made visible, focuses it, and updates the eye icon and its
        /// tooltip. The hidden control keeps its old text, which is why callers pass the current
        /// text across.
        /// </summary>
        private void SetConfirmPasswordBoxOrTextBox(bool enablePasswordBox, string textToSet = "")
        {
            try
            {
                LoggerUtil.InfoLog("SetConfirmPasswordBoxOrTextBox : Input : {0}", enablePasswordBox);
                if (enablePasswordBox)
                {
                    passwordBox_confirmpassword.Visibility = Visibility.Visible;
                    textBox_confirmpassword.Visibility = Visibility.Collapsed;
                    passwordBox_confirmpassword.Password = textToSet;
                    passwordBox_confirmpassword.Focus();
                    // The closed-eye image with a "show" tooltip marks the masked state; the
                    // open-eye image with a "hide" tooltip marks the visible state.
                    show_confirmpassword_eye_img.Source = new BitmapImage(new Uri(@"/EncryptionManager;component/CommonImages/eye_disable.png", UriKind.Relative));
                    show_confirmpassword_eye_img.ToolTip = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.show_pswd"));
                }
                else
                {
                    passwordBox_confirmpassword.Visibility = Visibility.Collapsed;
                    textBox_confirmpassword.Visibility = Visibility.Visible;
                    textBox_confirmpassword.Text = textToSet;
                    textBox_confirmpassword.Focus();
                    show_confirmpassword_eye_img.Source = new BitmapImage(new Uri(@"/EncryptionManager;component/CommonImages/eye_enable.png", UriKind.Relative));
                    show_confirmpassword_eye_img.ToolTip = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.hide_pswd"));
                }
            }

            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("SetConfirmPasswordBoxOrTextBox : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }


        /// <summary>
        /// Same swap as SetConfirmPasswordBoxOrTextBox, applied to the main password field and its
        /// eye icon.
        /// </summary>
        private void SetPasswordBoxOrTextBox(bool enablePasswordBox, string textToSet = "")
        {
            try
            {
                LoggerUtil.InfoLog("SetPasswordBoxOrTextBox : Input : {0}", enablePasswordBox);
                if (enablePasswordBox)
                {
                    passwordBox_password.Visibility = Visibility.Visible;
                    textBox_password.Visibility = Visibility.Collapsed;
                    passwordBox_password.Password = textToSet;
                    passwordBox_password.Focus();
                    show_password_eye_img.Source = new BitmapImage(new Uri(@"/EncryptionManager;component/CommonImages/eye_disable.png", UriKind.Relative));
                    show_password_eye_img.ToolTip = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.show_pswd"));
                }
                else
                {
                    passwordBox_password.Visibility = Visibility.Collapsed;
                    textBox_password.Visibility = Visibility.Visible;
                    textBox_password.Text = textToSet;
                    textBox_password.Focus();
                    show_password_eye_img.Source = new BitmapImage(new Uri(@"/EncryptionManager;component/CommonImages/eye_enable.png", UriKind.Relative));
                    show_password_eye_img.ToolTip = Regex.Unescape(I18Handler.GetI18NValue("smp.agent.blm.pswd.hide_pswd"));
                }
            }

            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("SetPasswordBoxOrTextBox : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }


        /// <summary>
        /// All four rules must hold: at least one lowercase and one uppercase ASCII letter, one
        /// character from the special set, and a length of 6 to 20. For example, "Abc#12" passes,
        /// while "abcd#12" fails because it has no uppercase letter. ErrorMessage names only the
        /// first failing rule in that order, and an exception leaves the result false.
        /// </summary>
        private bool ValidateEnhancedPIN(string password, out string ErrorMessage)
        {
            ErrorMessage = string.Empty;
            string EnhancedPIN = password;
            bool isValidEnhancedPIN = false;

            try
            {
                Regex upperCaseRegEx = new Regex("[A-Z]+");
                // The dot does not match a newline, so a value containing one fails this length
                // check.
                Regex containsCharRegEx = new Regex("^.{6,20}$");
                Regex lowerCaseRegEx = new Regex("[a-z]+");
                // The class holds ! @ # $ % ^ & * ( ) _ + = [ { ] } ; : < > | . / ? , and a
                // trailing hyphen taken literally; a space, quote, tilde or backslash does not
                // count.
                Regex specialCharRegEx = new Regex("[!@#$%^&*()_+=\\[{\\]};:<>|./?,-]");
                isValidEnhancedPIN = lowerCaseRegEx.IsMatch(EnhancedPIN) && upperCaseRegEx.IsMatch(EnhancedPIN) && containsCharRegEx.IsMatch(EnhancedPIN) && specialCharRegEx.IsMatch(EnhancedPIN);
                LoggerUtil.InfoLog("ValidateEnhancedPIN : Is EnhancedPIN Valid : {0}", isValidEnhancedPIN);

                if (!lowerCaseRegEx.IsMatch(EnhancedPIN))
                {
                    ErrorMessage = ErrorMessage + "EnhancedPIN should contain At least one lower case letter.\n";
                }
                else if (!upperCaseRegEx.IsMatch(EnhancedPIN))
                {
                    ErrorMessage = ErrorMessage + "EnhancedPIN should contain At least one upper case letter.\n";
                }
                else if (!containsCharRegEx.IsMatch(EnhancedPIN))
                {
                    ErrorMessage = ErrorMessage + "EnhancedPIN should not be greater than 20 and less than 6 characters.\n";
                }
                else if (!specialCharRegEx.IsMatch(EnhancedPIN))
                {
                    ErrorMessage = ErrorMessage + "EnhancedPIN should contain At least one special case characters.\n";
                }
            }

            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ValidateEnhancedPIN : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return isValidEnhancedPIN;
        }


        /// <summary>
        /// Same four rules as ValidateEnhancedPIN, but the length must be 8 to 256 characters.
        /// "Passw0rd!" (nine characters) passes, while "Pass#1" fails on length. Only the first
        /// failing rule is written to ErrorMessage.
        /// </summary>
        private bool ValidatePassphrase(string password, out string ErrorMessage)
        {
            ErrorMessage = string.Empty;
            string Passphrase = password;
            bool isPassword = false;
            try
            {
                Regex upperCaseRegEx = new Regex("[A-Z]+");
                Regex containsCharRegEx = new Regex("^.{8,256}$");
                Regex lowerCaseRegEx = new Regex("[a-z]+");
                Regex specialCharRegEx = new Regex("[!@#$%^&*()_+=\\[{\\]};:<>|./?,-]");
                isPassword = lowerCaseRegEx.IsMatch(Passphrase) && upperCaseRegEx.IsMatch(Passphrase) && containsCharRegEx.IsMatch(Passphrase) && specialCharRegEx.IsMatch(Passphrase);
                LoggerUtil.InfoLog("ValidatePassword : Is Password Valid : {0}", isPassword);

                if (!lowerCaseRegEx.IsMatch(Passphrase))
                {
                    ErrorMessage = ErrorMessage + "Password should contain At least one lower case letter.\n";
                }
                else if (!upperCaseRegEx.IsMatch(Passphrase))
                {
                    ErrorMessage = ErrorMessage + "Password should contain At least one upper case letter.\n";
                }
                else if (!containsCharRegEx.IsMatch(Passphrase))
                {
                    ErrorMessage = ErrorMessage + "Password should not be greater than 8 characters and less than 30 characters.\n";
                }
                else if (!specialCharRegEx.IsMatch(Passphrase))
                {
                    ErrorMessage = ErrorMessage + "Password should contain At least one special case characters.\n";
                }
            }

            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ValidatePassword : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return isPassword;
        }


        /// <summary>
        /// Accepts only ASCII digits, with a length of 6 to 20. "123456" passes, "12345" fails on
        /// length and "12a456" fails on digits. The digit pattern alone would accept an empty
        /// string, but Button_enter_Click rejects empty input before calling this.
        /// </summary>
        private bool ValidatePIN(string password, out string ErrorMessage)
        {
            ErrorMessage = string.Empty;
            string PIN = password;
            bool isValidPIN = false;

            try
            {
                //Ensures that the string only contains numbers and has between 6 and 20 characters.
                Regex appliedRegEx = new Regex("^[0-9]*$");
                Regex containsLengthRegEx = new Regex("^.{6,20}$");
                isValidPIN = appliedRegEx.IsMatch(PIN) && containsLengthRegEx.IsMatch(PIN);
                LoggerUtil.InfoLog("ValidatePIN : Is PIN Valid : {0}", isValidPIN);

                if (!appliedRegEx.IsMatch(PIN))
                {
                    ErrorMessage = ErrorMessage + "PIN should only numbers.\n";
                }
                else if (!containsLengthRegEx.IsMatch(PIN))
                {
                    ErrorMessage = ErrorMessage + "PIN should not be greater than 20 numbers and less than 6 numbers.\n";
                }
            }

            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("ValidatePIN : Exception Caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return isValidPIN;
        }
        

        /// <summary>
        /// Lets the window close only when DialogResult is true, which the close, enter, postpone
        /// and timer paths set. Any other close, such as from the system menu or Alt+F4, is
        /// cancelled and logged. On an allowed close the logger is shut down, so nothing should log
        /// after this point.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (DialogResult == true)
            {
                LoggerUtil.uninitialize();
            }
            else
            {
                e.Cancel = true;
                LoggerUtil.InfoLog("Window_Closing : window closing canceled");
            }
        }


        /// <summary>
        /// Order matters here. The agent path must be set, and the optional JSON applied, before
        /// the log path is built from it. The logger must start before InitializeFileProperties
        /// logs, and the strings must be loaded before the field swaps fetch their tooltips. For an
        /// agent path P, the log folder is P followed by \logs\.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            try
            {
                GlobalVariables.Initialize();

                GlobalVariables.InitializeAgentVariables();
                GlobalVariables.agentDirectoryPath = AgentDirectoryPath;
                // When false, only the values set by the two initialize calls above apply.
                if (LoadVariablesFromJson)
                    GlobalVariablesJSON.PopulateFromJSON(VariableJsonFilePath);
                else
                    LoggerUtil.ErrorLog("BitLockerPwdMgr.Window_Initialized : Skipping to load the Global Variables Json.");
                GlobalVariables.logFilePath = GlobalVariables.agentDirectoryPath + string.Format(@"\logs\");
                GlobalVariables.logFileName = AgentConstants.LOG_ENC_MGR;

                LoggerUtil.initialize();
                InitializeFileProperties();

                // Both fields start masked and empty. This resets the controls and the static
                // show flags.
                isShowPasswordDisabled = true;
                isShowConfirmPasswordDisabled = true;
                SetPasswordBoxOrTextBox(true, "");
                SetConfirmPasswordBoxOrTextBox(true, "");
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("BitLockerPwdMgr.Window_Initialized : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Used only in enforced mode: forces the window to normal size and on top when it
                // first loads.
                this.WindowState = WindowState.Normal;
                this.Topmost = true;
                return;
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("Window_Loaded : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            try
            {
                LoggerUtil.InfoLog("Window_StateChanged : stateChanged : {0}", WindowState.ToString());
                // Used only in enforced mode: any minimize is undone at once and the window goes
                // back on top, so the dialog cannot be hidden that way.
                if (this.WindowState == WindowState.Minimized)
                {
                    this.WindowState = WindowState.Normal;
                    this.Topmost = true;
                    LoggerUtil.InfoLog("Window_StateChanged : Window state set to normal and Topmost set");
                }
                return;
            }
            catch (Exception ex)
            {
                LoggerUtil.ErrorLog("Window_StateChanged : Exception caught : {0}\n{1}", ex.Message, ex.StackTrace);
            }
        }


        private void StartCloseTimer(double closingTimeInMins)
        {
            // Each call creates its own one-shot DispatcherTimer that closes the dialog after the
            // given number of minutes; its ticks run on the window's dispatcher thread. The Closed
            // handler stops and detaches it, so a dialog that closed earlier is not closed again
            // later.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMinutes(closingTimeInMins);
            timer.Tick += TimerTick;
            this.Closed += (s, args) =>
            {
                timer.Stop();
                timer.Tick -= TimerTick;
            };
            timer.Start();
        }


        private void TimerTick(object sender, EventArgs e)
        {
            // Expiry counts as a postponement. The timer is stopped and detached so it fires only
            // once, isPostponed is set, and the close is queued through BeginInvoke, so
            // DialogResult is set after this handler returns. Removing the handler again in the
            // Closed lambda is harmless.
            DispatcherTimer dispatcherTimer = (DispatcherTimer)sender;
            dispatcherTimer.Stop();
            dispatcherTimer.Tick -= TimerTick;
            LoggerUtil.InfoLog("BitLockerPwdMgr.Timer : Going to close the window as it crossed {0} mins.", dispatcherTimer.Interval.TotalMinutes);
            isPostponed = true;
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                DialogResult = true;
                return;
            }));
        }


        // This code added to correctly implement the disposable pattern.
        protected virtual void Dispose(bool disposing)
        {
            // Only records that disposal happened; thanks to the check, repeated calls do nothing
            // further.
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

     
        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
    }
}
