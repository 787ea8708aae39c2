/*
 * Shows the outcome of each diagnostic check in a scanning window and then switches the window
 * into its finished state. stop_animation takes a component key and a result string, stops that
 * component's storyboard, and sets its result icon, tooltip, opacities and connector-line colour
 * and end point. It also keeps running tallies in the window's failed and warnings counters and
 * remembers the first component that failed or warned. update_scancomplete_inUI reads those
 * tallies to fill the summary and warning buttons, enables MainWindow's export and details
 * controls, and shuts the application down when command-line arguments are present. Every
 * stop_animation call must come before update_scancomplete_inUI for its result to appear in the
 * counts.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for scanning_imageview.xaml
    /// </summary>
    public partial class scanning_imageview : Window
    {

        /// <summary>
        /// Keys and results are matched exactly, with case: components "agent", "os", "ad",
        /// "service", "wmi", "crash", "dc", "dist", "ns" and "rds"; results "Success", "Failure",
        /// "Warning", lower-case "stopped", "Disabled" and "Not Processed". Not every component
        /// handles every result. Any pair with no branch still gets the name text and opacity set
        /// at the top of that case, but its icon and line stay as they were. Each branch looks up
        /// its storyboard by key with FindResource, which throws if the key is not among the
        /// window's resources.
        /// </summary>
        public void stop_animation(string component, string result)
        {
            // A failure is counted before the switch runs, so it is counted for every component
            // key, including a key that matches no case and changes nothing on screen.
            if (result == "Failure")
            {
                failed += 1;
                // Only the first failing component is kept. For example, failures for "wmi" then
                // "dc" leave first_error as "wmi", and that value later becomes the summary
                // button's Tag.
                if (first_error == null)
                {
                    first_error = component;
                }
            }


            switch (component)
            {
                // The agent case changes only its icon, tooltip, button and opacity. It has no
                // connector line and no name label, and it has no "Warning" branch, so an agent
                // warning is neither shown nor counted.
                case "agent":
                    if (result == "Success")
                    {
                        Storyboard st0 = (Storyboard)FindResource("anim0");
                        st0.Stop();
                        agent_res.Source = new BitmapImage(global_data.success_icon);
                        agent_res.Opacity = 1;
                        agent.Opacity = 1;
                        agent_res.ToolTip = global_data.siv_noissues_tooltip;
                        // For the agent, a success hides the result button. The other components
                        // show their button on success as well.
                        agent_res_bt.Visibility = Visibility.Hidden;
                    }

                    else if (result == "Failure")
                    {
                        Storyboard st0 = (Storyboard)FindResource("anim0");
                        st0.Stop();
                        agent_res.Source = new BitmapImage(global_data.failed_icon);
                        agent_res_bt.Visibility = Visibility.Visible;
                        // The failure tooltip is the message held under this component's key in
                        // global_data.errors.
                        agent_res.ToolTip = global_data.errors["agent"];
                        agent.Opacity = 1;
                    }

                    else if (result == "stopped")
                    {
                        // "stopped" here only halts the animation. The agent's icon, tooltip and
                        // opacity are left as they were.
                        Storyboard st0 = (Storyboard)FindResource("anim0");
                        st0.Stop();
                    }
                    break;

                case "os":
                    // The name label is made fully opaque before the result is checked, so it
                    // becomes visible for any result, even an unrecognised one.
                    os_name.Opacity = 1;
                    if (result == "Success")
                    {
                        Storyboard st7 = (Storyboard)FindResource("anim7");
                        st7.Stop();
                        os_res.Source = new BitmapImage(global_data.success_icon);
                        os_res.Opacity = 1;
                        os.Opacity = 1;
                        // Each result gives the connector its own stroke: "#7fd37f" for success,
                        // "#ff0000" for failure, and gray for stopped.
                        line12.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                        // All three branches set the same end point, so the connector is drawn to
                        // full length whatever the outcome; only its colour differs.
                        line12.X2 = 160;
                        line12.Y2 = 431;
                        os_res.ToolTip = global_data.siv_noissues_tooltip;
                        os_res_bt.Visibility = Visibility.Visible;
                    }

                    else if (result == "Failure")
                    {
                        Storyboard st7 = (Storyboard)FindResource("anim7");
                        st7.Stop();
                        os_res.Source = new BitmapImage(global_data.failed_icon);
                        os_res.Opacity = 1;
                        os.Opacity = 1;
                        line12.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                        line12.X2 = 160;
                        line12.Y2 = 431;
                        os_res_bt.Visibility = Visibility.Visible;
                        // The tooltip comes from the errors entry for "os", the key that selected
                        // this case.
                        os_res.ToolTip = global_data.errors["os"];
                    }

                    else if (result == "stopped")
                    {
                        Storyboard st7 = (Storyboard)FindResource("anim7");
                        st7.Stop();
                        // Gray is given by colour name through the converter. The other cases use
                        // Brushes.Gray for the same colour.
                        line12.Stroke = (Brush)converter.ConvertFromString("Gray");
                        os.Opacity = 1;
                        os_res.Opacity = 1;
                        line12.X2 = 160;
                        line12.Y2 = 431;
                    }
                    break;
                // "ad" is the only case with both "Disabled" and "Not Processed" branches. Those
                // two branches dim the element instead of marking it passed or failed.
                case "ad":
                    ad_name.Opacity = 1;
                    if (result == "Success")
                    {
                        Storyboard st2 = (Storyboard)FindResource("anim2");
                        st2.Stop();
                        line2.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                        ad.Opacity = 1;
                        ad_res.Opacity = 1;
                        line2.X2 = 335;
                        line2.Y2 = 432;
                        ad_res.Source = new BitmapImage(global_data.success_icon);
                        ad_res_bt.Visibility = Visibility.Visible;
                        // The tooltip shows the shared no-issues text, and the button stays
                        // visible so the user can still open this component.
                        ad_res.ToolTip = global_data.siv_noissues_tooltip;

                    }

                    else if (result == "Failure")
                    {
                        Storyboard st2 = (Storyboard)FindResource("anim2");
                        st2.Stop();
                        line2.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                        ad.Opacity = 1;
                        ad_res.Opacity = 1;
                        line2.X2 = 335;
                        line2.Y2 = 432;
                        ad_res.Source = new BitmapImage(global_data.failed_icon);
                        ad_res_bt.Visibility = Visibility.Visible;
                        ad_res.ToolTip = global_data.errors["ad"];
                    }

                    else if (result == "stopped")
                    {
                        Storyboard st2 = (Storyboard)FindResource("anim2");
                        st2.Stop();
                        // A stopped check keeps the element at full opacity and draws the
                        // connector in gray, with no result icon assigned.
                        line2.Stroke = (Brush)System.Windows.Media.Brushes.Gray;
                        ad.Opacity = 1;
                        ad_res.Opacity = 1;
                        line2.X2 = 335;
                        line2.Y2 = 432;
                    }
                    else if (result == "Disabled")
                    {
                        // "Disabled" fades the element and its label to 0.1 and the connector to
                        // 0.3, and leaves ad_res_bt alone. It sets a tooltip on the element
                        // itself, not on the result icon, and it is not counted as a failure or a
                        // warning.
                        Storyboard st2 = (Storyboard)FindResource("anim2");
                        st2.Stop();
                        line2.Stroke = (Brush)System.Windows.Media.Brushes.Gray;
                        ad.Opacity = 0.1;
                        ad_res.Opacity = 1;
                        ad.ToolTip = global_data.cad_textBlock2_wguser;
                        line2.Opacity = 0.3;
                        ad_name.Opacity = 0.1;
                        line2.X2 = 335;
                        line2.Y2 = 432;
                    }
                    else if (result == "Not Processed")
                    {
                        // "Not Processed" draws exactly like "Disabled". Only the tooltip text
                        // differs, so the user can tell the two reasons apart.
                        Storyboard st2 = (Storyboard)FindResource("anim2");
                        st2.Stop();
                        line2.Stroke = (Brush)System.Windows.Media.Brushes.Gray;
                        ad.Opacity = 0.1;
                        ad_res.Opacity = 1;
                        ad.ToolTip = global_data.cad_textBlock2_adnulldata;
                        line2.Opacity = 0.3;
                        ad_name.Opacity = 0.1;
                        line2.X2 = 335;
                        line2.Y2 = 432;
                    }
                    break;


                case "service":
                    // Like the other cases, the label is revealed before the result is checked.
                    service_name.Opacity = 1;
                    if (result == "Success")
                    {
                        Storyboard st8 = (Storyboard)FindResource("anim8");
                        st8.Stop();
                        service.Opacity = 1;
                        line13.X2 = 150;
                        line13.Y2 = 365;
                        line13.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                        service_res.Source = new BitmapImage(global_data.success_icon);
                        service_res.Opacity = 1;
                        service_res.ToolTip = global_data.siv_noissues_tooltip;
                        service_res_bt.Visibility = Visibility.Visible;



                    }

                    else if (result == "Failure")
                    {
                        Storyboard st8 = (Storyboard)FindResource("anim8");
                        st8.Stop();
                        line13.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                        service.Opacity = 1;
                        line13.X2 = 150;
                        line13.Y2 = 365;
                        // On failure the button is made visible before the icon is swapped. The
                        // order does not matter because all of these are plain property sets on
                        // the UI thread.
                        service_res_bt.Visibility = Visibility.Visible;
                        service_res.Source = new BitmapImage(global_data.failed_icon);
                        service_res.Opacity = 1;
                        service_res.ToolTip = global_data.errors["service"];
                    }

                    else if (result == "stopped")
                    {
                        Storyboard st8 = (Storyboard)FindResource("anim8");
                        st8.Stop();
                        line13.Stroke = (Brush)System.Windows.Media.Brushes.Gray;
                        service.Opacity = 1;
                        line13.X2 = 150;
                        line13.Y2 = 365;
                    }
                    break;


                case "wmi":
                    // wmi follows the same pattern as service, with its own storyboard and line3
                    // end point.
                    wmi_name.Opacity = 1;
                    if (result == "Success")
                    {
                        Storyboard st3 = (Storyboard)FindResource("anim3");
                        st3.Stop();
                        line3.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                        wmi.Opacity = 1;
                        wmi_res.Opacity = 1;
                        line3.X2 = 350;
                        line3.Y2 = 365;
                        wmi_res.Source = new BitmapImage(global_data.success_icon);
                        wmi_res_bt.Visibility = Visibility.Visible;
                        wmi_res.ToolTip = global_data.siv_noissues_tooltip;

                    }

                    else if (result == "Failure")
                    {
                        Storyboard st3 = (Storyboard)FindResource("anim3");
                        st3.Stop();
                        line3.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                        wmi.Opacity = 1;
                        wmi_res.Opacity = 1;
                        line3.X2 = 350;
                        line3.Y2 = 365;
                        wmi_res.Source = new BitmapImage(global_data.failed_icon);
                        wmi_res_bt.Visibility = Visibility.Visible;
                        wmi_res.ToolTip = global_data.errors["wmi"];
                    }
                    else if (result == "stopped")
                    {
                        Storyboard st3 = (Storyboard)FindResource("anim3");
                        st3.Stop();
                        // Stopped wmi: the storyboard halts and line3 turns gray at its final
                        // length, with no icon change.
                        line3.Stroke = (Brush)System.Windows.Media.Brushes.Gray;
                        wmi.Opacity = 1;
                        wmi_res.Opacity = 1;
                        line3.X2 = 350;
                        line3.Y2 = 365;
                    }

                    break;
                case "crash":
                    // The crash case is one of only three, with dc and dist, that accept
                    // "Warning". The shared block sets opacity and the line end point once, then
                    // branches on the result for colour, icon and tooltip.
                    crash_name.Opacity = 1;
                    if (result == "Success" || result == "Warning")
                    {
                        Storyboard st1 = (Storyboard)FindResource("anim1");
                        st1.Stop();
                        crash.Opacity = 1;
                        crash_res.Opacity = 1;
                        line1.X2 = 250;
                        line1.Y2 = 470;

                        if (result == "Success")
                        {
                            crash_res.Source = new BitmapImage(global_data.success_icon);
                            line1.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                        }
                        else if (result == "Warning")
                        {
                            // A warning uses the "#f58a00" stroke and the warning icon. It adds to
                            // the warnings tally here, because warnings are counted per case and
                            // not before the switch as failures are.
                            line1.Stroke = (Brush)converter.ConvertFromString("#f58a00");
                            crash_res.Source = new BitmapImage(global_data.warning_icon);
                            warnings += 1;
                            // Only the first warning component is remembered. If "crash" warns
                            // before "dc", first_warning stays "crash" and later becomes the
                            // warning button's Tag.
                            if (first_warning == null)
                            {
                                first_warning = component;
                            }
                        }

                        // The button is shown for both success and warning, so either outcome can
                        // be opened.
                        crash_res_bt.Visibility = Visibility.Visible;

                        if (result == "Success")
                        {
                            crash_res.ToolTip = global_data.siv_noissues_tooltip;
                        }
                        else if (result == "Warning")
                        {
                            // The warning tooltip is looked up in global_data.warnings under the
                            // component key, which is "crash" in this case.
                            crash_res.ToolTip = global_data.warnings[component];
                        }

                    }

                    else if (result == "Failure")
                    {
                        Storyboard st1 = (Storyboard)FindResource("anim1");
                        st1.Stop();
                        line1.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                        crash.Opacity = 1;
                        crash_res.Opacity = 1;
                        line1.X2 = 250;
                        line1.Y2 = 470;
                        crash_res.Source = new BitmapImage(global_data.failed_icon);
                        crash_res_bt.Visibility = Visibility.Visible;
                        // Uses the component variable as the errors key; here that is always
                        // "crash".
                        crash_res.ToolTip = global_data.errors[component];
                    }
                    else if (result == "stopped")
                    {
                        Storyboard st1 = (Storyboard)FindResource("anim1");
                        st1.Stop();
                        line1.Stroke = (Brush)System.Windows.Media.Brushes.Gray;
                        crash.Opacity = 1;
                        crash_res.Opacity = 1;
                        line1.X2 = 250;
                        line1.Y2 = 470;
                    }

                    break;
                case "dc":
                    // The DC label text is taken from global_data before the result is checked, so
                    // whatever value has been stored there shows up even for a result with no
                    // branch.
                    dc_name.Text = global_data.dc_nametext;
                    dc_name.Opacity = 1;
                    // line10 is made opaque here, but its visibility is not touched. If the "dist"
                    // case later hides line10 with "Disabled", it stays hidden.
                    line10.Opacity = 1;
                    if (result == "Success" || result == "Warning")
                    {
                        Storyboard st5 = (Storyboard)FindResource("anim5");
                        st5.Stop();
                        dc_server.Opacity = 1;
                        dc_res.Opacity = 1;
                        // The DC element has two connectors, line5 and line6. Both get the same X2
                        // and stroke and differ only in Y2.
                        line5.X2 = 75;
                        line5.Y2 = 335;
                        line6.X2 = 75;
                        line6.Y2 = 125;

                        if (result == "Success")
                        {
                            line5.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                            line6.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                            dc_res.Source = new BitmapImage(global_data.success_icon);


                        }
                        else if (result == "Warning")
                        {
                            line5.Stroke = (Brush)converter.ConvertFromString("#f58a00");
                            line6.Stroke = (Brush)converter.ConvertFromString("#f58a00");
                            dc_res.Source = new BitmapImage(global_data.warning_icon);
                            // Same warning tally and first-warning rule as the crash case.
                            warnings += 1;
                            if (first_warning == null)
                            {
                                first_warning = component;
                            }
                        }

                        dc_res_bt.Visibility = Visibility.Visible;
                        if (result == "Success")
                            dc_res.ToolTip = global_data.siv_noissues_tooltip;
                        else if (result == "Warning")
                        {
                            // The warning tooltip comes from the warnings entry for "dc".
                            dc_res.ToolTip = global_data.warnings[component];
                        }

                    }
                    else if (result == "Failure")
                    {
                        Storyboard st5 = (Storyboard)FindResource("anim5");
                        st5.Stop();
                        line5.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                        line6.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                        dc_server.Opacity = 1;
                        dc_res.Opacity = 1;
                        line5.X2 = 75;
                        line5.Y2 = 335;
                        line6.X2 = 75;
                        line6.Y2 = 125;
                        dc_res.Source = new BitmapImage(global_data.failed_icon);
                        dc_res_bt.Visibility = Visibility.Visible;
                        // Failure colours both DC connectors with "#ff0000" and shows the errors
                        // entry for "dc".
                        dc_res.ToolTip = global_data.errors["dc"];
                    }
                    else if (result == "stopped")
                    {
                        Storyboard st5 = (Storyboard)FindResource("anim5");
                        st5.Stop();
                        // When stopped, both connectors turn gray and reach full length, and the
                        // DC element stays fully visible.
                        line5.Stroke = (Brush)System.Windows.Media.Brushes.Gray;
                        line6.Stroke = (Brush)System.Windows.Media.Brushes.Gray;
                        dc_server.Opacity = 1;
                        dc_res.Opacity = 1;
                        line5.X2 = 75;
                        line5.Y2 = 335;
                        line6.X2 = 75;
                        line6.Y2 = 125;
                    }


                    break;

                case "dist":
                    // Only the label's opacity is set unconditionally. Its text is assigned inside
                    // the Success/Warning and Failure branches, so a stopped or disabled check
                    // keeps whatever text the label already had.
                    ds_name.Opacity = 1;
                    if (result == "Success" || result == "Warning")
                    {
                        ds_name.Text = global_data.ds_nametext;
                        Storyboard st4 = (Storyboard)FindResource("anim4");
                        st4.Stop();
                        dist_server.Opacity = 1;
                        line4.X2 = 250;
                        line4.Y2 = 240;
                        dist_res.Opacity = 1;

                        if (result == "Success")
                        {
                            line4.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                            dist_res.Source = new BitmapImage(global_data.success_icon);
                        }
                        else if (result == "Warning")
                        {
                            line4.Stroke = (Brush)converter.ConvertFromString("#f58a00");
                            dist_res.Source = new BitmapImage(global_data.warning_icon);
                            // Same warning tally and first-warning rule as the crash and dc cases.
                            warnings += 1;
                            if (first_warning == null)
                            {
                                first_warning = component;
                            }
                        }
                        dist_res_bt.Visibility = Visibility.Visible;
                        if (result == "Success")
                            dist_res.ToolTip = global_data.siv_noissues_tooltip;
                        else if (result == "Warning")
                        {
                            // The warning tooltip is looked up with the literal key "dist".
                            dist_res.ToolTip = global_data.warnings["dist"];
                        }

                    }
                    else if (result == "Failure")
                    {
                        ds_name.Text = global_data.ds_nametext;
                        Storyboard st4 = (Storyboard)FindResource("anim4");
                        st4.Stop();
                        line4.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                        dist_res.Source = new BitmapImage(global_data.failed_icon);
                        dist_res_bt.Visibility = Visibility.Visible;
                        dist_res.ToolTip = global_data.errors["dist"];
                        dist_server.Opacity = 1;
                        line4.X2 = 250;
                        line4.Y2 = 240;
                        dist_res.Opacity = 1;
                    }
                    else if (result == "stopped")
                    {
                        Storyboard st4 = (Storyboard)FindResource("anim4");
                        st4.Stop();
                        line4.Stroke = (Brush)System.Windows.Media.Brushes.Gray;
                        // Unlike the other stopped branches, this one makes the distribution
                        // server element fully transparent while keeping line4 visible in gray. It
                        // also sets line10's Y2 to 180, which changes a line the dc case also
                        // uses.
                        dist_server.Opacity = 0;
                        line4.Visibility = Visibility.Visible;
                        dist_res.Opacity = 1;
                        line10.Y2 = 180;
                    }
                    else if (result == "Disabled")
                    {
                        // "Disabled" hides the server element, its button and line10 through
                        // Visibility, without recolouring line4 or touching dist_res. Because the
                        // dc case sets only line10's opacity, line10 stays hidden afterwards.
                        Storyboard st4 = (Storyboard)FindResource("anim4");
                        st4.Stop();
                        dist_server.Visibility = Visibility.Hidden;
                        dist_res_bt.Visibility = Visibility.Hidden;
                        line10.Visibility = Visibility.Hidden;
                    }
                    break;
                case "ns":
                    // As with dc, the label text comes from global_data and is set before the
                    // result is checked.
                    ns_name.Text = global_data.ns_nametext;
                    ns_name.Opacity = 1;
                    if (result == "Success")
                    {
                        // On success the icon, tooltip and button are set before the storyboard is
                        // stopped. The failure branch does these in the other order; both end in
                        // the same state.
                        ns_res.Source = new BitmapImage(global_data.success_icon);
                        ns_res.Opacity = 1;
                        ns_res.ToolTip = global_data.siv_noissues_tooltip;
                        ns_res_bt.Visibility = Visibility.Visible;
                        Storyboard st6 = (Storyboard)FindResource("anim6");
                        st6.Stop();
                        // ns has two connectors, line8 and line9, that share X2 = 425 and always
                        // get the same stroke.
                        line8.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                        line9.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                        ns.Opacity = 1;
                        line8.X2 = 425;
                        line8.Y2 = 335;
                        line9.X2 = 425;
                        line9.Y2 = 125;
                    }
                    else if (result == "Failure")
                    {
                        Storyboard st6 = (Storyboard)FindResource("anim6");
                        st6.Stop();
                        line8.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                        line9.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                        ns.Opacity = 1;
                        line8.X2 = 425;
                        line8.Y2 = 335;
                        line9.X2 = 425;
                        line9.Y2 = 125;
                        ns_res.Source = new BitmapImage(global_data.failed_icon);
                        ns_res.Opacity = 1;
                        ns_res.ToolTip = global_data.errors["ns"];
                        ns_res_bt.Visibility = Visibility.Visible;
                    }
                    else if (result == "stopped")
                    {
                        Storyboard st6 = (Storyboard)FindResource("anim6");
                        st6.Stop();
                        // Stopped: both ns connectors turn gray at full length, and the icon is
                        // not changed.
                        line8.Stroke = (Brush)System.Windows.Media.Brushes.Gray;
                        line9.Stroke = (Brush)System.Windows.Media.Brushes.Gray;
                        ns.Opacity = 1;
                        line8.X2 = 425;
                        line8.Y2 = 335;
                        line9.X2 = 425;
                        line9.Y2 = 125;
                    }


                    break;
                case "rds":
                    // The gateway label text comes from global_data.rds_nametext. The "Disabled"
                    // branch below hides the whole label.
                    rds_name.Text = global_data.rds_nametext;
                    rds_name.Opacity = 1;
                    if (result == "Success")
                    {
                        rds_res.Source = new BitmapImage(global_data.success_icon);
                        rds_res.Opacity = 1;
                        rds_res.ToolTip = global_data.siv_noissues_tooltip;
                        rds_res_bt.Visibility = Visibility.Visible;
                        Storyboard st10 = (Storyboard)FindResource("anim10");
                        st10.Stop();
                        // Both gateway connectors share X2 = 150 and get the same success stroke.
                        line20.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                        line21.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                        rds_gateway.Opacity = 1;
                        line20.X2 = 150;
                        line20.Y2 = 335;
                        line21.X2 = 150;
                        line21.Y2 = 125;
                    }
                    else if (result == "Failure")
                    {
                        Storyboard st10 = (Storyboard)FindResource("anim10");
                        st10.Stop();
                        line20.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                        line21.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                        rds_gateway.Opacity = 1;
                        line20.X2 = 150;
                        line20.Y2 = 335;
                        line21.X2 = 150;
                        line21.Y2 = 125;
                        rds_res.Source = new BitmapImage(global_data.failed_icon);
                        rds_res.Opacity = 1;
                        rds_res.ToolTip = global_data.errors["rds"];
                        rds_res_bt.Visibility = Visibility.Visible;
                    }
                    else if (result == "stopped")
                    {
                        Storyboard st10 = (Storyboard)FindResource("anim10");
                        st10.Stop();
                        line20.Stroke = (Brush)System.Windows.Media.Brushes.Gray;
                        line21.Stroke = (Brush)System.Windows.Media.Brushes.Gray;
                        rds_gateway.Opacity = 1;
                        line20.X2 = 150;
                        line20.Y2 = 335;
                        line21.X2 = 150;
                        line21.Y2 = 125;
                    }
                    else if (result == "Disabled")
                    {
                        // "Disabled" hides the gateway, its button, its label and both connectors
                        // through Visibility, so this component drops out of the view entirely. It
                        // is not counted as a failure.
                        Storyboard st10 = (Storyboard)FindResource("anim10");
                        st10.Stop();
                        rds_gateway.Visibility = Visibility.Hidden;
                        rds_res_bt.Visibility = Visibility.Hidden;
                        rds_name.Visibility = Visibility.Hidden;
                        line20.Visibility = Visibility.Hidden;
                        line21.Visibility = Visibility.Hidden;
                    }
                    break;
            }
        }





        /// <summary>
        /// Called once the checks have reported through stop_animation. It logs completion, records
        /// the scan time, turns the progress area into a rescan/details area, and writes the error
        /// and warning counts onto the summary and warning buttons. The first failing and first
        /// warning component go into the buttons' Tags. It then enables the main window's export
        /// and details controls, and ends the application when it was started with command-line
        /// arguments.
        /// </summary>
        public void update_scancomplete_inUI()
        {
            Logger.USERMSG("Troubleshoot complete...");
            // The summary is refreshed only for a live scan that asked for it; results loaded from
            // JSON skip it.
            if(!global_data.IsLoadFromJson && global_data.IsUpdateSummary)
                global_data.updateSummary();
            textBlock5.Text = "Last scan time : ";
            textBlock5.Text += global_data.last_scan_time;
            textBlock5.Visibility = Visibility.Visible;
            // Both flags are cleared after use, so a later completion does not update the summary
            // again unless IsUpdateSummary is set once more.
            global_data.IsLoadFromJson = false;
            global_data.IsUpdateSummary = false;
            // Completion is recorded as the string "yes", not as a boolean.
            global_data.is_completed = "yes";

            // The progress area and the stop control are hidden, and the rescan, view-details and
            // separator controls are shown in their place.
            viewbox1.Visibility = Visibility.Hidden;
            textblock1.Visibility = Visibility.Hidden;
            stop.Visibility = Visibility.Hidden;
            Rescan.Visibility = Visibility.Visible;
            ViewDetails.Visibility = Visibility.Visible;
            slash.Visibility = Visibility.Visible;

            // The completion heading, its "#13b04c" foreground and the completion icon are set
            // whatever the error count is.
            troubleshoot_complete.Text = global_data.scanning_troubleshoot_complete_comp;
            troubleshoot_complete.Foreground = (Brush)converter.ConvertFromString("#13b04c");
            result_img.Source = new BitmapImage(global_data.diagnosis_completeIcon);
            result_img.Visibility = Visibility.Visible;

            Grid gd = new Grid();
            ColumnDefinition column1 = new ColumnDefinition();
            column1.Width = new GridLength(20);
            column1.Width = GridLength.Auto;
            gd.ColumnDefinitions.Add(column1);
            ColumnDefinition column2 = new ColumnDefinition();
            column2.Width = GridLength.Auto;
            gd.ColumnDefinitions.Add(column2);

            Image img = new Image();
            img.Source = new BitmapImage(global_data.failed_icon);
            img.Height = 17;
            img.Width = 17;
            img.Visibility = Visibility.Visible;
            img.VerticalAlignment = VerticalAlignment.Top;

            TextBlock x = new TextBlock();

            Grid.SetColumn(img, 0);
            Grid.SetColumn(x, 1);
            gd.Children.Add(img);
            gd.Children.Add(x);

            // The summary button is top-aligned before its content is chosen.
            summary.VerticalAlignment = VerticalAlignment.Top;

            // One failure uses the singular error text. For example, failed = 1 gives "[ 1 " +
            // scanning_btn_err + " ]".
            if (failed == 1)
            {
                x.Text = "1 " + global_data.scanning_btn_err;
                summary.Content = "[ 1 " + global_data.scanning_btn_err + " ]";
                summary.Foreground = (Brush)converter.ConvertFromString("#ff0000");


            }
            else if (failed > 0)
            {
                x.Text = failed + " " + global_data.scanning_btn_errs + " ]";
                // Two or more failures use the plural text. For example, failed = 3 gives "[ 3 " +
                // scanning_btn_errs + " ]" with the "#ff0000" foreground.
                summary.Content = "[ " + failed + " " + global_data.scanning_btn_errs + " ]";
                summary.Foreground = (Brush)converter.ConvertFromString("#ff0000");

            }
            else
            {
                // Zero failures show the no-errors text in "#13b04c".
                summary.Content = "[ " + global_data.scanning_btn_noerrs + " ]";
                summary.Foreground = (Brush)converter.ConvertFromString("#13b04c");
            }

            // The Tag holds the first failing component key, or null when no failure was reported.
            summary.Tag = first_error;



            Grid gd1 = new Grid();
            column1 = new ColumnDefinition();
            column1.Width = new GridLength(30);
            column1.Width = GridLength.Auto;
            gd1.ColumnDefinitions.Add(column1);
            column2 = new ColumnDefinition();
            column2.Width = GridLength.Auto;
            gd1.ColumnDefinitions.Add(column2);

            Image img1 = new Image();
            img1.Source = new BitmapImage(global_data.warning_icon);
            img1.Height = 17;
            img1.Width = 17;
            img1.Visibility = Visibility.Visible;
            img1.VerticalAlignment = VerticalAlignment.Top;

            TextBlock x1 = new TextBlock();

            Grid.SetColumn(img1, 0);
            Grid.SetColumn(x1, 1);
            gd1.Children.Add(img1);
            gd1.Children.Add(x1);


            // The warning button follows the same pattern as the summary button, using the warning
            // counters.
            warning.VerticalAlignment = VerticalAlignment.Top;

            // One warning uses the singular text, two or more the plural text, and zero the
            // no-warnings text in "#13b04c". For example, warnings = 2 gives "[ 2 " +
            // scanning_btn_warns + " ]" in "#f58a00".
            if (warnings == 1)
            {
                x1.Text = "1 " + global_data.scanning_btn_warn;
                warning.Content = "[ 1 " + global_data.scanning_btn_warn + " ]";
                warning.Foreground = (Brush)converter.ConvertFromString("#f58a00");

            }
            else if (warnings > 1)
            {
                x1.Text = warnings + " " + global_data.scanning_btn_warns + " ]";
                warning.Content = "[ " + warnings + " " + global_data.scanning_btn_warns + " ]";
                warning.Foreground = (Brush)converter.ConvertFromString("#f58a00");
            }
            else
            {
                warning.Content = "[ " + global_data.scanning_btn_nowarns + " ]";
                warning.Foreground = (Brush)converter.ConvertFromString("#13b04c");
            }

            // The Tag holds the first warning component. Only crash, dc and dist ever set it, so
            // it is null when none of them warned.
            warning.Tag = first_warning;


            // The in-progress text and progress control are hidden so only the finished state
            // remains on screen.
            textBlock2.Visibility = Visibility.Hidden;
            progress.Visibility = Visibility.Hidden;
            // Every open window of the application is checked, and any MainWindow gets its export
            // and view_details controls enabled now that results exist.
            foreach (Window item in System.Windows.Application.Current.Windows)
            {
                // The exact type is compared, so a window of a type derived from MainWindow would
                // not match.
                if (item.GetType() == typeof(MainWindow))
                {
                    (item as MainWindow).export.IsEnabled = true;
                    (item as MainWindow).view_details.IsEnabled = true;
                }
            }
            // A non-null commandLineArgs means the application was started with arguments, and it
            // shuts down as soon as the scan finishes.
            if (global_data.commandLineArgs != null)
            {
                // Any exception thrown by Shutdown is swallowed, so this method still returns
                // normally.
                try
                {
                    System.Windows.Application.Current.Shutdown();
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
