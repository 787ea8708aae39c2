/*
 * Shell window for the temporary access tool: a header that drags the window, close and minimize
 * buttons, and two tab buttons that load RequestTab.xaml or ApplyCode.xaml into a frame. On load
 * it reads the localization files, fills the header and tab headings from them, then clicks the
 * request tab in code. Each tab click sets the frame source, resets both tabs' look and highlights
 * the clicked one. The shared BrushConverter turns the color strings into brushes.
 */
using System;
using System.Text.RegularExpressions;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Diagnostics;
using AgentUtil;

namespace DeviceTempAccess
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IDisposable
    {
        #region Disposable Fields
        /// <summary>
        /// Set by the first Dispose call, so any later call finds it true and does nothing more.
        /// </summary>
        private bool disposedValue = false;
        #endregion

        #region variables
        /// <summary>
        /// Turns the color names and hex strings used by the highlight methods into brushes.
        /// </summary>
        private readonly BrushConverter converter = new BrushConverter();
        #endregion

        #region class_methods
        public MainWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
        }
        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_minimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Grid_Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Moves the window while the header is dragged; WPF throws if the left button is
                // no longer down, and any such exception is shown in a message box instead of
                // ending the app.
                this.DragMove();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        #region Disposable Methods
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }
        /// <summary>
        /// Explicit interface implementation, so it runs only through IDisposable, as in the using
        /// block in Main that shows this window.
        /// </summary>
        void IDisposable.Dispose()
        {
         
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Application Initialization Method
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Localization files must be loaded before InitializeText reads any values from
                // them.
                I18Handler.LoadI18Files();
                InitializeText();
                // Raising Click runs the request tab's click handling, so the first page and its
                // highlight take the same path as a user click.
                Button_RequestTab.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                Button_RequestTab.Focus();
            }
            catch (Exception exc)
            {
                LoggerUtil.ErrorLog(String.Format("[Window_Loaded] : Exception caught : {0}\n{1}", exc.Message, exc.StackTrace));
            }
        }
        /// <summary>
        /// The tab texts live inside each button's template, so they are looked up by name there,
        /// which works once the templates are applied by the time Loaded fires. A missing name
        /// gives null from the as cast, and the next assignment throws, which is logged and leaves
        /// the remaining headings unset.
        /// </summary>
        private void InitializeText()
        {
            try
            {
                // Unescape turns escape sequences stored in the localized strings, such as \n,
                // into the actual characters.
                smp_header_text.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.device.temporaryaccess.title"));

                // request_tab heading
                TextBlock textBlock_taRequest = Button_RequestTab.Template.FindName("textBlock_taRequest", Button_RequestTab) as TextBlock;
                textBlock_taRequest.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.device.temporaryaccess.request_title"));

                // Description of request tab
                TextBlock textBlock_taRequest_Desc = Button_RequestTab.Template.FindName("textBlock_taRequest_Desc", Button_RequestTab) as TextBlock;
                textBlock_taRequest_Desc.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.device.temporaryaccess.request_desc"));

                // Apply Code tab heading
                TextBlock textBlock_applyCode = Button_ApplyCode.Template.FindName("textBlock_applyCode", Button_ApplyCode) as TextBlock;
                textBlock_applyCode.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.device.temporaryaccess.apply_title"));

                // Description of apply tab
                TextBlock textBlock_applyCode_Desc = Button_ApplyCode.Template.FindName("textBlock_applyCode_Desc", Button_ApplyCode) as TextBlock;
                textBlock_applyCode_Desc.Text = Regex.Unescape(I18Handler.GetI18NValue("smp.device.temporaryaccess.apply_desc"));

            }
            catch (Exception exc)
            {
                LoggerUtil.ErrorLog(String.Format("InitializeText : Exception caught : {0}\n{1}", exc.Message, exc.StackTrace));
            }
        }
        #endregion

        #region Buttons Events
        private void Button_RequestTab_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoggerUtil.InfoLog("[Button_RequestTab_Click] : Going to load the Request Page.");
                frame_mainArea.Source = new Uri("RequestTab.xaml", UriKind.RelativeOrAbsolute);
                // Both tabs are reset before the clicked one is highlighted; in the other order
                // the reset would wipe the new highlight.
                unhighlight_background();
                highlight_background(Button_RequestTab);                
            }
            catch (Exception exc)
            {
                LoggerUtil.ErrorLog(String.Format("[Button_RequestTab_Click] : Exception caught : {0}\n{1}", exc.Message, exc.StackTrace));
            }
        }

        private void Button_ApplyCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LoggerUtil.InfoLog("[Button_ApplyCode_Click] : Going to load the Apply Code Page.");
                frame_mainArea.Source = new Uri("ApplyCode.xaml", UriKind.RelativeOrAbsolute);
                unhighlight_background();
                highlight_background(Button_ApplyCode);
            }
            catch (Exception exc)
            {
                LoggerUtil.ErrorLog(String.Format("[Button_ApplyCode_Click] : Exception caught : {0}\n{1}", exc.Message, exc.StackTrace));
            }
        }
        #endregion

        #region UI search events
        /// <summary>
        /// Shows a tab as selected with a white background on the StackPanel named sp in its
        /// template and a blue foreground; each tab template needs that panel, or the cast gives
        /// null and setting Background throws.
        /// </summary>
        public void highlight_background(Button button_name)
        {
            ((StackPanel)button_name.Template.FindName("sp", button_name)).Background = (System.Windows.Media.Brush)converter.ConvertFromString("White");
            button_name.Foreground = (System.Windows.Media.Brush)converter.ConvertFromString("#0978b8");

        } 
        /// <summary>
        /// Returns both tabs to the unselected look, light grey panel and black text, so only the
        /// tab highlighted afterwards stands out.
        /// </summary>
        public void unhighlight_background()
        {
            ((StackPanel)Button_RequestTab.Template.FindName("sp", Button_RequestTab)).Background = (System.Windows.Media.Brush)converter.ConvertFromString("#F4F4F4");
            Button_RequestTab.Foreground = (System.Windows.Media.Brush)converter.ConvertFromString("Black");

            ((StackPanel)Button_ApplyCode.Template.FindName("sp", Button_ApplyCode)).Background = (System.Windows.Media.Brush)converter.ConvertFromString("#F4F4F4");
            Button_ApplyCode.Foreground = (System.Windows.Media.Brush)converter.ConvertFromString("Black");
        }
        #endregion

        #endregion

    }
}
