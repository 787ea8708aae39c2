/*
 * Shows the start screen of the troubleshooting tool and begins a troubleshooting run from it. The
 * constructor sets the window language from the OS locale, loads texts into global_data and picks
 * the intro label by the numeric global_data.pmpordc. A button click, Enter on the button or
 * start_auto_ts then finds the open MainWindow, resets shared state with global_data.initialize,
 * builds the scanning text and image pages, stores both in global_data and shows the image page in
 * MainWindow's frame1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Net.NetworkInformation; 

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for start.xaml
    /// </summary>
    public partial class start : Window
    {
        public start()
        {
            InitializeComponent();
            // Any exception in the setup below is caught and ignored, so the window still opens,
            // keeping whatever texts were assigned before the failure.
            try{
                // applicationLang is set from the OS locale and assigned to the window's Language
                // before any text is loaded.
                global_data.applicationLang = XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
                this.Language = global_data.applicationLang;
                // The label and button assignments below read global_data strings only after this
                // call.
                global_data.LoadRquiredTexts();                
                textBlock2.Text = global_data.start_dc_textBlock2;            
                button1.ToolTip = global_data.start_btn_button1_tooltip;
                button1.Content = global_data.start_button1;

                // The second test holds whenever the first does, so this branch runs only for
                // pmpordc 1, and the label keeps its DC text and original layout.
                if ((global_data.pmpordc == 1) && (global_data.pmpordc != 2))
                {                    
                    textBlock2.Text = global_data.start_dc_textBlock2;
                }
                else
                {
                        // Codes are matched one by one, and paired codes share a text, e.g. 10003
                        // or 10004 give the mpp text. Any unlisted code, such as 0 or 3, falls
                        // back to the vmp text, like 4.
                        if (global_data.pmpordc == 2)
                            textBlock2.Text = global_data.start_pmp_textBlock2;
                        else if (global_data.pmpordc == 10)
                            textBlock2.Text = global_data.start_acp_textBlock2;
                        else if (global_data.pmpordc == 15)
                            textBlock2.Text = global_data.start_dlp_textBlock2;
                        else if (global_data.pmpordc == 4)
                            textBlock2.Text = global_data.start_vmp_textBlock2;
                        else if (global_data.pmpordc == 5)
                            textBlock2.Text = global_data.start_ues_textBlock2;
                        else if (global_data.pmpordc == 11)
                            textBlock2.Text = global_data.start_dcp_textBlock2;

                        else if ((global_data.pmpordc == 10001) || (global_data.pmpordc == 10002))
                            textBlock2.Text = global_data.start_rpp_textBlock2;

                        else if ((global_data.pmpordc == 10003) || (global_data.pmpordc == 10004))
                            textBlock2.Text = global_data.start_mpp_textBlock2;

                        else if ((global_data.pmpordc == 10005) || (global_data.pmpordc == 10006))
                            textBlock2.Text = global_data.start_epp_textBlock2;
                        else if ((global_data.pmpordc == 10007) || (global_data.pmpordc == 10008))
                            textBlock2.Text = global_data.start_ea_textBlock2;

                        else
                            textBlock2.Text = global_data.start_vmp_textBlock2;                              
                        //changes of label dc
                        textBlock2.Height = 23;
                        // Every code other than 1 reaches this restyling: a bold Segoe UI label
                        // 576 wide and 23 high, placed at the top with margin 34,77,25,0.
                        textBlock2.HorizontalAlignment = HorizontalAlignment.Stretch;
                        textBlock2.Margin = new Thickness(34, 77, 25, 0);
                        textBlock2.VerticalAlignment = VerticalAlignment.Top;
                        textBlock2.FontWeight = FontWeights.Bold;
                        textBlock2.Width = 576;
                        textBlock2.FontFamily = new FontFamily("Segoe UI");
                        // end of changes of label dc        
                    }
            }

                
            catch(Exception)
            {
            }               
        }// constructor end
        //auto troubleshooting function
        public void start_auto_ts()
        {
            // Raising ClickEvent on button1 runs button1_Click, so an automatic run takes the same
            // path as a mouse click.
            Logger.USERMSG(("Auto TroubleShooting strated"));
            button1.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        //Function for start button
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Logger.USERMSG(("\n\n Troubleshoot Started"));

            // Every open window is checked, and the run starts in each one whose exact type is
            // MainWindow; GetType equality does not match subclasses.
            foreach (Window win_visible in Application.Current.Windows)
            {
                if (win_visible.GetType() == typeof(MainWindow))
                {
                    (win_visible as MainWindow).unhighlight_background();
                    (win_visible as MainWindow).highlight_background((win_visible as MainWindow).home);
                    #region initializing values

                    // Shared values are reset before the scanning pages are created, so the new
                    // run does not start from the previous run's state.
                    global_data.initialize();
              

                    #endregion
                    #region scanning text and image
                    //scanning text
                    scanning s = new scanning();
                    // The text page is loaded and kept in global_data together with its content,
                    // although only the image page is placed in frame1.
                    s.Window_loaded();
                    var scanning_content = s.Content;
                    global_data.scanning_text_obj = s;
                    global_data.scanning_content = scanning_content;

                    //scanning_image
                    scanning_imageview si= new scanning_imageview();
                    si.WindowLoaded();
                    scanning_content = si.Content;
                    global_data.scanning_image_obj = si;
                    (win_visible as MainWindow).frame1.Content = scanning_content;
                    // main_frame_content records by name which page frame1 now shows.
                    global_data.main_frame_content="scanning_imageview";
                    (win_visible as MainWindow).home.Visibility = Visibility.Visible; 
                    #endregion
                }
            }
        }

        /// <summary>
        /// Repeats the click path when Enter is pressed, but logs the start message for any key.
        /// Unlike the click, it does not change the MainWindow highlight, and it also sets home to
        /// full opacity.
        /// </summary>
        private void button1_KeyDown(object sender, KeyEventArgs e)
        {
            Logger.USERMSG(("\n\n Troubleshoot Started"));

           

            #region if enter key pressed
            // Only Key.Return starts the run; other keys do nothing beyond the log entry above.
            if (e.Key==Key.Return)
          {

              foreach (Window win_visible in Application.Current.Windows)
                        {
                if (win_visible.GetType() == typeof(MainWindow))
                 {
                     #region initializing values

                   global_data.initialize();
              

                    #endregion
                    #region scanning text and image
                    //scanning text
                    scanning s = new scanning();
                    s.Window_loaded();
                    var scanning_content = s.Content;
                    global_data.scanning_text_obj = s;
                    global_data.scanning_content = scanning_content;

                    //scanning_image
                    scanning_imageview si= new scanning_imageview();
                    si.WindowLoaded();
                    scanning_content = si.Content;
                    global_data.scanning_image_obj = si;
                    (win_visible as MainWindow).frame1.Content = scanning_content;
                    global_data.main_frame_content="scanning_imageview";
                    #endregion
                    (win_visible as MainWindow).home.Opacity=1;
                    (win_visible as MainWindow).home.Visibility = Visibility.Visible;
                 }
              }
             
                      
            }
            #endregion
        }
    }
}
