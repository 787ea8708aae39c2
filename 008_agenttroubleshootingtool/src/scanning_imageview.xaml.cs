/*
 * Shows the outcome of each troubleshooting component on an animated diagram, then switches the
 * window to its finished state. As each component reports back, stop_animation stops that
 * component's storyboard and sets its final look: node, connector line, result icon, tooltip and
 * detail button. It also adds to the failed and warnings counters and records the first failing
 * and first warning component in fields shared with the completion step. update_scancomplete_inUI
 * then turns those counters into the error and warning summary labels, swaps the progress controls
 * for the rescan and details controls, enables export on any open MainWindow and, when
 * command-line arguments were given, shuts the application down. Both methods touch WPF elements,
 * so they must run on the window's dispatcher thread, and the summary counts only the results
 * reported before the completion call.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.DirectoryServices;
using System;
using System.ServiceProcess;
using System.Windows.Media.Effects;



namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for scanning_imageview.xaml
    /// </summary>
    public partial class scanning_imageview : Window
    {
        /// <summary>
        /// Applies one component's outcome to the diagram. component picks a case by exact key, and
        /// result is compared case-sensitively against "Success", "Failure", "Warning", "stopped",
        /// "Disabled" and "Not Processed". Each case handles only the outcomes it lists. A result a
        /// case does not list leaves that component's visuals unchanged, apart from any name text
        /// or opacity the case sets before testing the result.
        /// </summary>
        public void stop_animation(string component, string result)
        {
            // Failures are counted before the switch, so a failure for a component key no case
            // matches still adds to the error total. Reporting the same failure twice counts it
            // twice: two "Failure" calls for "os" leave failed at 2, and the summary then uses the
            // plural label.
            if (result == "Failure")
            {
                failed++;
                // Only the first failing component is kept, and later failures never replace it;
                // update_scancomplete_inUI copies this value into summary.Tag.
                if (first_error == null)
                {
                    first_error = component;
                }
            }
            // Each handled outcome looks up the component's storyboard by resource key, stops it
            // and then sets the final state. FindResource throws if the key is missing, and the
            // cast throws if the resource is not a Storyboard. The steps after Stop differ from
            // case to case.
            switch (component)
            {
                // The agent node has no connector line in any branch. On success its detail button
                // is hidden, while the other components show theirs on success, so a failed agent
                // is the only agent outcome that offers the button.
                case "agent":
                    {
                    if (result == "Success")
                        {
                            {
                                // Stopping the storyboard releases the values it was animating, so
                                // the local values set after this are the ones that remain on
                                // screen.
                                Storyboard agent_suc = (Storyboard)this.FindResource("anim0");
                                agent_suc.Stop();
                                agent_res.Source = new BitmapImage(global_data.success_icon);
                                agent_res.Opacity = 1.0;
                                agent.Opacity = 1.0;
                                agent_res.ToolTip = global_data.siv_noissues_tooltip;
                                agent_res_bt.Visibility = System.Windows.Visibility.Hidden;
                            }
                        }
                        else if (result == "Failure")
                        {
                            // The failure branch sets the failed icon, error tooltip and button,
                            // but does not set agent_res.Opacity as the success branch does; the
                            // icon keeps whatever opacity it already had.
                            Storyboard agent_fail = (Storyboard)this.FindResource("anim0");
                            agent_fail.Stop();
                            agent_res.Source = new BitmapImage(global_data.failed_icon);
                            agent_res_bt.Visibility = System.Windows.Visibility.Visible;
                            agent_res.ToolTip = global_data.errors["agent"];
                            agent.Opacity = 1.0;
                        }
                        else if (result == "stopped")
                        {
                            // A stopped agent check only halts the animation; the icon, tooltip
                            // and button keep their previous state.
                            Storyboard agent1 = (Storyboard)this.FindResource("anim0");
                            agent1.Stop();
                        }
                        break;
                    }
                // os_name becomes fully visible for any result, including results this case does
                // not handle.
                case "os":
                    {
                        os_name.Opacity = 1.0;

                        if (result == "Success")
                        {

                            {
                                // The success and failure branches for os set the same node
                                // opacity, connector end point and visible button; they differ
                                // only in colour, icon and tooltip.
                                Storyboard agent_suc = (Storyboard)this.FindResource("anim7");
                                agent_suc.Stop();
                                os_res.Source = new BitmapImage(global_data.success_icon);
                                os_res.Opacity = 1.0;
                                os.Opacity = 1.0;
                                // Connector colours are fixed strings reused across all cases:
                                // "#7fd37f" for success, "#ff0000" for failure, "#f58a00" for
                                // warning, and gray when stopped. The converter turns each string
                                // into a Brush.
                                line12.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                                // The connector's end point is set to fixed coordinates, the same
                                // values in every branch of this case, so the line ends in the
                                // same place whatever the outcome.
                                line12.X2 = 160;
                                line12.Y2 = 431;
                                os_res.ToolTip = global_data.siv_noissues_tooltip;
                                os_res_bt.Visibility = System.Windows.Visibility.Visible;
                            }
                        }
                        else if (result == "Failure")
                        {
                            Storyboard agent_fail = (Storyboard)this.FindResource("anim7");
                            agent_fail.Stop();
                            os_res.Source = new BitmapImage(global_data.failed_icon);
                            os_res.Opacity = 1.0;
                            os.Opacity = 1.0;
                            line12.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                            line12.X2 = 160;
                            line12.Y2 = 431;
                            os_res_bt.Visibility = System.Windows.Visibility.Visible;
                            // The failure tooltip is read from global_data.errors under the
                            // component's own key, here "os".
                            os_res.ToolTip = global_data.errors["os"];
                        }
                        else if (result == "stopped")
                        {
                            {
                                // A stopped os check draws a gray connector and shows the node and
                                // result image at full opacity, but changes no icon source,
                                // tooltip or button.
                                Storyboard agent_suc = (Storyboard)this.FindResource("anim7");
                                agent_suc.Stop();
                                line12.Stroke = (Brush)converter.ConvertFromString("Gray");
                                os.Opacity = 1.0;
                                os_res.Opacity = 1.0;
                                line12.X2 = 160;
                                line12.Y2 = 431;

                            }
                        }
                        break;
                    }
                case "ad":
                    {
                        // ad_name is made visible first; the Disabled and Not Processed branches
                        // below lower it again to 0.1.
                        ad_name.Opacity = 1.0;
                        if (result == "Success")
                        {

                            {
                                // The success and failure branches use line2 ending at 335, 432
                                // and differ only in colour, icon and tooltip.
                                Storyboard agent_suc = (Storyboard)this.FindResource("anim2");
                                agent_suc.Stop();
                                line2.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                                ad.Opacity = 1.0;
                                ad_res.Opacity = 1.0;
                                line2.X2 = 335;
                                line2.Y2 = 432;
                                ad_res.Source = new BitmapImage(global_data.success_icon);
                                ad_res_bt.Visibility = System.Windows.Visibility.Visible;
                                ad_res.ToolTip = global_data.siv_noissues_tooltip;
                            }
                        }
                        else if (result == "Failure")
                        {
                            Storyboard agent_fail = (Storyboard)this.FindResource("anim2");
                            agent_fail.Stop();
                            line2.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                            ad.Opacity = 1.0;
                            ad_res.Opacity = 1.0;
                            line2.X2 = 335;
                            line2.Y2 = 432;
                            ad_res.Source = new BitmapImage(global_data.failed_icon);
                            ad_res_bt.Visibility = System.Windows.Visibility.Visible;
                            ad_res.ToolTip = global_data.errors["ad"];
                        }
                        else if (result == "stopped")
                        {
                            {

                                Storyboard agent_suc = (Storyboard)this.FindResource("anim2");
                                agent_suc.Stop();
                                // Brushes.Gray is used directly here, while the os stopped branch
                                // converts the string "Gray"; both give a gray stroke.
                                line2.Stroke = Brushes.Gray;
                                ad.Opacity = 1.0;
                                ad_res.Opacity = 1.0;
                                line2.X2 = 335;
                                line2.Y2 = 432;
                            }
                        }
                        else if (result == "Disabled")
                        {
                            {
                                // Disabled dims the ad node and its name to 0.1 and the connector
                                // to 0.3, and sets a tooltip on the node itself rather than on
                                // ad_res. No icon or button is set. No branch of this case raises
                                // line2.Opacity again, so a later Success for ad would leave the
                                // connector at 0.3.
                                Storyboard agent_suc = (Storyboard)this.FindResource("anim2");
                                agent_suc.Stop();
                                line2.Stroke = Brushes.Gray;
                                ad.Opacity = 0.1;
                                ad_res.Opacity = 1.0;
                                ad.ToolTip = global_data.cad_textBlock2_wguser;
                                line2.Opacity = 0.3;
                                ad_name.Opacity = 0.1;
                                line2.X2 = 335;
                                line2.Y2 = 432;
                            }
                        }
                        else if (result == "Not Processed")
                        {
                            {
                                // Not Processed gives the same dimmed layout as Disabled; the only
                                // difference is the tooltip text taken from global_data.
                                Storyboard agent_suc = (Storyboard)this.FindResource("anim2");
                                agent_suc.Stop();
                                line2.Stroke = Brushes.Gray;
                                ad.Opacity = 0.1;
                                ad_res.Opacity = 1.0;
                                ad.ToolTip = global_data.cad_textBlock2_adnulldata;
                                line2.Opacity = 0.3;
                                ad_name.Opacity = 0.1;
                                line2.X2 = 335;
                                line2.Y2 = 432;
                            }
                        }
                        break;
                    }
                case "service":
                    {
                        // service_name becomes visible for any result before the outcome is
                        // tested.
                        service_name.Opacity = 1.0;
                        if (result == "Success")
                        {
                            {
                                // Service results follow the os layout, using anim8 and line13
                                // ending at 150, 365.
                                Storyboard agent_suc = (Storyboard)this.FindResource("anim8");
                                agent_suc.Stop();
                                service.Opacity = 1.0;
                                line13.X2 = 150;
                                line13.Y2 = 365;
                                line13.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                                service_res.Source = new BitmapImage(global_data.success_icon);
                                service_res.Opacity = 1.0;
                                service_res.ToolTip = global_data.siv_noissues_tooltip;
                                service_res_bt.Visibility = System.Windows.Visibility.Visible;
                            }
                        }
                        else if (result == "Failure")
                        {
                            Storyboard agent_fail = (Storyboard)this.FindResource("anim8");
                            agent_fail.Stop();
                            line13.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                            service.Opacity = 1.0;
                            line13.X2 = 150;
                            line13.Y2 = 365;
                            service_res_bt.Visibility = System.Windows.Visibility.Visible;
                            service_res.Source = new BitmapImage(global_data.failed_icon);
                            service_res.Opacity = 1.0;
                            service_res.ToolTip = global_data.errors["service"];
                        }
                        else if (result == "stopped")
                        {
                            // A stopped service changes only the connector and node; unlike the os
                            // and wmi stopped branches, it leaves service_res opacity unchanged.
                            Storyboard agent_suc = (Storyboard)this.FindResource("anim8");
                            agent_suc.Stop();
                            line13.Stroke = Brushes.Gray;
                            service.Opacity = 1.0;
                            line13.X2 = 150;
                            line13.Y2 = 365;
                        }
                        break;
                    }
                case "wmi":
                    {
                        // wmi follows the same four-step pattern as the success, failure and
                        // stopped branches of ad, using anim3 and line3 ending at 350, 365.
                        wmi_name.Opacity = 1.0;
                        if (result == "Success")
                        {
                            {
                                Storyboard agent_suc = (Storyboard)this.FindResource("anim3");
                                agent_suc.Stop();
                                line3.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                                wmi.Opacity = 1.0;
                                wmi_res.Opacity = 1.0;
                                line3.X2 = 350;
                                line3.Y2 = 365;
                                wmi_res.Source = new BitmapImage(global_data.success_icon);
                                wmi_res_bt.Visibility = System.Windows.Visibility.Visible;
                                wmi_res.ToolTip = global_data.siv_noissues_tooltip;
                            }
                        }
                        else if (result == "Failure")
                        {
                            Storyboard agent_fail = (Storyboard)this.FindResource("anim3");
                            agent_fail.Stop();
                            line3.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                            wmi.Opacity = 1.0;
                            wmi_res.Opacity = 1.0;
                            line3.X2 = 350;
                            line3.Y2 = 365;
                            wmi_res.Source = new BitmapImage(global_data.failed_icon);
                            wmi_res_bt.Visibility = System.Windows.Visibility.Visible;
                            wmi_res.ToolTip = global_data.errors["wmi"];
                        }
                        else if (result == "stopped")
                        {
                            // The local Storyboard variable here is named agent, but it holds the
                            // wmi storyboard anim3.
                            Storyboard agent = (Storyboard)this.FindResource("anim3");
                            agent.Stop();
                            line3.Stroke = Brushes.Gray;
                            wmi.Opacity = 1.0;
                            wmi_res.Opacity = 1.0;
                            line3.X2 = 350;
                            line3.Y2 = 365;
                        }
                        break;
                    }
                // crash, dc and dist are the only components that accept "Warning". A warning uses
                // the success layout with the warning icon, colour and tooltip, and adds to the
                // warnings counter.
                case "crash":
                    {
                        crash_name.Opacity = 1.0;
                        // Success and Warning share this branch. The common node, icon opacity and
                        // connector end point are set once, and then two inner tests choose the
                        // icon, colour and tooltip. For example, "Warning" sets the "#f58a00"
                        // stroke and warning icon, increments warnings and, if no warning has been
                        // recorded yet, stores "crash" in first_warning.
                        if (result == "Success" || result == "Warning")
                        {
                            Storyboard agent = (Storyboard)this.FindResource("anim1");
                            agent.Stop();
                            crash.Opacity = 1.0;
                            crash_res.Opacity = 1.0;
                            line1.X2 = 250;
                            line1.Y2 = 470;
                            if (result == "Success")
                            {
                                crash_res.Source = new BitmapImage(global_data.success_icon);
                                line1.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                            }
                            else if (result == "Warning")
                            {
                                line1.Stroke = (Brush)converter.ConvertFromString("#f58a00");
                                crash_res.Source = new BitmapImage(global_data.warning_icon);
                                // Warnings are counted only in the crash, dc and dist cases, so
                                // warnings stays at three or fewer per scan unless one of these
                                // components reports a warning more than once.
                                warnings++;
                                // As with first_error, only the first warning component is kept;
                                // update_scancomplete_inUI later copies it into warning.Tag.
                                if (first_warning == null)
                                {
                                    first_warning = component;
                                }
                            }
                            crash_res_bt.Visibility = System.Windows.Visibility.Visible;
                            if (result == "Success")
                            {
                                crash_res.ToolTip = global_data.siv_noissues_tooltip;
                            }
                            else if (result == "Warning")
                            {
                                // Warning tooltips come from global_data.warnings, not from
                                // errors.
                                crash_res.ToolTip = global_data.warnings["crash"];
                            }
                        }
                        else if (result == "Failure")
                        {
                            // A crash failure uses the same node, connector end point and visible
                            // button as success, with the failure colour, icon and error tooltip.
                            // Failures are counted at the top of the method, not here.
                            Storyboard agent = (Storyboard)this.FindResource("anim1");
                            agent.Stop();
                            line1.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                            crash.Opacity = 1.0;
                            crash_res.Opacity = 1.0;
                            line1.X2 = 250;
                            line1.Y2 = 470;
                            crash_res.Source = new BitmapImage(global_data.failed_icon);
                            crash_res_bt.Visibility = System.Windows.Visibility.Visible;
                            crash_res.ToolTip = global_data.errors["crash"];
                        }
                        else if (result == "stopped")
                        {
                            Storyboard agent = (Storyboard)this.FindResource("anim1");
                            agent.Stop();
                            line1.Stroke = System.Windows.Media.Brushes.Gray;
                            crash.Opacity = 1.0;
                            crash_res.Opacity = 1.0;
                            line1.X2 = 250;
                            line1.Y2 = 470;
                        }
                        break;
                    }
                case "dc":
                    {
                        // The dc label text is reloaded from global_data.dc_nametext and line10 is
                        // made fully opaque before the result is tested, so this happens for every
                        // result, including ones this case ignores.
                        dc_name.Text = global_data.dc_nametext;
                        dc_name.Opacity = 1.0;
                        // The dist Disabled branch hides line10 through Visibility. Setting
                        // Opacity here does not undo that, because the two properties are
                        // independent.
                        line10.Opacity = 1.0;
                        if (result == "Success" || result == "Warning")
                        {
                            Storyboard agent = (Storyboard)this.FindResource("anim5");
                            agent.Stop();
                            dc_server.Opacity = 1.0;
                            dc_res.Opacity = 1.0;
                            // dc has two connectors, line5 and line6, both ending at x 75 with y
                            // values 335 and 125. Every branch colours and positions both
                            // together.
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
                                warnings++;
                                if (first_warning == null)
                                {
                                    first_warning = component;
                                }
                            }
                            dc_res_bt.Visibility = System.Windows.Visibility.Visible;
                            if (result == "Success")
                            {
                                dc_res.ToolTip = global_data.siv_noissues_tooltip;
                            }
                            else if (result == "Warning")
                            {
                                dc_res.ToolTip = global_data.warnings["dc"];
                            }
                        }
                        else if (result == "Failure")
                        {
                            // The dc failure branch sets both connectors red, shows the failed
                            // icon and button, and reads its tooltip from errors["dc"].
                            Storyboard agent = (Storyboard)this.FindResource("anim5");
                            agent.Stop();
                            line5.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                            line6.Stroke = (Brush)converter.ConvertFromString("#ff0000");

                            dc_server.Opacity = 1.0;
                            dc_res.Opacity = 1.0;
                            line5.X2 = 75;
                            line5.Y2 = 335;
                            line6.X2 = 75;
                            line6.Y2 = 125;

                            dc_res.Source = new BitmapImage(global_data.failed_icon);
                            dc_res_bt.Visibility = System.Windows.Visibility.Visible;
                            dc_res.ToolTip = global_data.errors["dc"];
                        }
                        else if (result == "stopped")
                        {
                            // A stopped dc grays both connectors and shows the node and result
                            // image, without changing the icon, tooltip or button.
                            Storyboard agent = (Storyboard)this.FindResource("anim5");
                            agent.Stop();
                            line5.Stroke = System.Windows.Media.Brushes.Gray;
                            line6.Stroke = System.Windows.Media.Brushes.Gray;
                            dc_server.Opacity = 1.0;
                            dc_res.Opacity = 1.0;
                            line5.X2 = 75;
                            line5.Y2 = 335;
                            line6.X2 = 75;
                            line6.Y2 = 125;
                        }
                        break;
                    }
                case "dist":
                    {
                        // ds_name becomes visible for every result, but its text is reloaded only
                        // in the Success, Warning and Failure branches. After stopped or Disabled
                        // the label keeps its current text.
                        ds_name.Opacity = 1.0;
                        if (result == "Success" || result == "Warning")
                        {
                            // Success and Warning share the dist layout: the node is shown, line4
                            // ends at 250, 240 and dist_res is made opaque before the inner tests
                            // choose the colour and icon.
                            ds_name.Text = global_data.ds_nametext;
                            Storyboard agent = (Storyboard)this.FindResource("anim4");
                            agent.Stop();
                            dist_server.Opacity = 1.0;
                            line4.X2 = 250;
                            line4.Y2 = 240;
                            dist_res.Opacity = 1.0;
                            if (result == "Success")
                            {
                                line4.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                                dist_res.Source = new BitmapImage(global_data.success_icon);
                            }
                            else if (result == "Warning")
                            {
                                line4.Stroke = (Brush)converter.ConvertFromString("#f58a00");
                                dist_res.Source = new BitmapImage(global_data.warning_icon);
                                warnings++;
                                if (first_warning == null)
                                {
                                    first_warning = component;
                                }
                            }
                            dist_res_bt.Visibility = System.Windows.Visibility.Visible;
                            if (result == "Success")
                            {
                                dist_res.ToolTip = global_data.siv_noissues_tooltip;
                            }
                            else if (result == "Warning")
                            {
                                dist_res.ToolTip = global_data.warnings["dist"];
                            }
                        }
                        else if (result == "Failure")
                        {
                            // The dist failure branch sets the red colour, failed icon, button and
                            // error tooltip first, then applies the same node and connector layout
                            // as success.
                            ds_name.Text = global_data.ds_nametext;
                            Storyboard agent = (Storyboard)this.FindResource("anim4");
                            agent.Stop();
                            line4.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                            dist_res.Source = new BitmapImage(global_data.failed_icon);
                            dist_res_bt.Visibility = System.Windows.Visibility.Visible;
                            dist_res.ToolTip = global_data.errors["dist"];

                            dist_server.Opacity = 1.0;
                            line4.X2 = 250;
                            line4.Y2 = 240;
                            dist_res.Opacity = 1.0;
                        }
                        else if (result == "stopped")
                        {
                            // A stopped dist hides the server node by setting its opacity to 0
                            // rather than through Visibility, keeps line4 visible in gray and
                            // moves line10's end point to y 180.
                            Storyboard agent = (Storyboard)this.FindResource("anim4");
                            agent.Stop();
                            line4.Stroke = System.Windows.Media.Brushes.Gray;
                            dist_server.Opacity = 0.0;
                            line4.Visibility = System.Windows.Visibility.Visible;
                            dist_res.Opacity = 1.0;
                            line10.Y2 = 180;
                        }
                        else if (result == "Disabled")
                        {
                            // Disabled hides the dist server, its detail button and line10
                            // outright; dist_res and line4 are left as they are.
                            Storyboard agent = (Storyboard)this.FindResource("anim4");
                            agent.Stop();

                            dist_server.Visibility = System.Windows.Visibility.Hidden;
                            dist_res_bt.Visibility = System.Windows.Visibility.Hidden;
                            line10.Visibility = System.Windows.Visibility.Hidden;
                        }
                        break;
                    }
                case "ns":
                    {
                        // The ns label text and opacity are set for every result before the
                        // outcome is tested.
                        ns_name.Text = global_data.ns_nametext;
                        ns_name.Opacity = 1.0;
                        if (result == "Success")
                        {
                            // In this branch the icon, tooltip and button are set before the
                            // storyboard is stopped. Local values stay underneath a running
                            // animation and show once it stops, so this order gives the same final
                            // display as the other branches.
                            ns_res.Source = new BitmapImage(global_data.success_icon);
                            ns_res.Opacity = 1.0;
                            ns_res.ToolTip = global_data.siv_noissues_tooltip;
                            ns_res_bt.Visibility = System.Windows.Visibility.Visible;
                            Storyboard agent = (Storyboard)this.FindResource("anim6");
                            agent.Stop();
                            line8.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                            line9.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                            ns.Opacity = 1.0;
                            // ns uses line8 and line9 ending at x 425, with the same y values, 335
                            // and 125, as dc's pair at x 75.
                            line8.X2 = 425;
                            line8.Y2 = 335;
                            line9.X2 = 425;
                            line9.Y2 = 125;
                        }
                        else if (result == "Failure")
                        {
                            // The ns failure branch sets both connectors red, shows the node, and
                            // then sets the failed icon, tooltip from errors["ns"] and button.
                            Storyboard agent = (Storyboard)this.FindResource("anim6");
                            agent.Stop();
                            line8.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                            line9.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                            ns.Opacity = 1.0;
                            line8.X2 = 425;
                            line8.Y2 = 335;
                            line9.X2 = 425;
                            line9.Y2 = 125;

                            ns_res.Source = new BitmapImage(global_data.failed_icon);
                            ns_res.Opacity = 1.0;
                            ns_res.ToolTip = global_data.errors["ns"];
                            ns_res_bt.Visibility = System.Windows.Visibility.Visible;
                        }
                        else if (result == "stopped")
                        {
                            // A stopped ns grays both connectors and shows the node at fixed end
                            // points, leaving the icon and button unchanged.
                            Storyboard agent = (Storyboard)this.FindResource("anim6");
                            agent.Stop();
                            line8.Stroke = System.Windows.Media.Brushes.Gray;
                            line9.Stroke = System.Windows.Media.Brushes.Gray;
                            ns.Opacity = 1.0;
                            line8.X2 = 425;
                            line8.Y2 = 335;
                            line9.X2 = 425;
                            line9.Y2 = 125;
                        }
                        break;
                    }
                case "rds":
                    {
                        // The rds label text and opacity are set for every result before the
                        // outcome is tested, so a Disabled result also makes the label opaque just
                        // before the branch hides it.
                        rds_name.Text = global_data.rds_nametext;
                        rds_name.Opacity = 1.0;
                        if (result == "Success")
                        {
                            rds_res.Source = new BitmapImage(global_data.success_icon);
                            rds_res.Opacity = 1.0;
                            rds_res.ToolTip = global_data.siv_noissues_tooltip;
                            rds_res_bt.Visibility = System.Windows.Visibility.Visible;
                            // rds follows the ns pattern with anim10 and the line20 and line21
                            // pair ending at x 150.
                            Storyboard agent = (Storyboard)this.FindResource("anim10");
                            agent.Stop();
                            line20.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                            line21.Stroke = (Brush)converter.ConvertFromString("#7fd37f");
                            rds_gateway.Opacity = 1.0;
                            line20.X2 = 150;
                            line20.Y2 = 335;
                            line21.X2 = 150;
                            line21.Y2 = 125;
                        }
                        else if (result == "Failure")
                        {
                            Storyboard agent = (Storyboard)this.FindResource("anim10");
                            agent.Stop();
                            line20.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                            line21.Stroke = (Brush)converter.ConvertFromString("#ff0000");
                            rds_gateway.Opacity = 1.0;
                            line20.X2 = 150;
                            line20.Y2 = 335;
                            line21.X2 = 150;
                            line21.Y2 = 125;

                            rds_res.Source = new BitmapImage(global_data.failed_icon);
                            rds_res.Opacity = 1.0;
                            rds_res.ToolTip = global_data.errors["rds"];
                            rds_res_bt.Visibility = System.Windows.Visibility.Visible;
                        }
                        else if (result == "stopped")
                        {
                            // A stopped rds grays both connectors and shows the gateway node,
                            // without changing rds_res.
                            Storyboard agent = (Storyboard)this.FindResource("anim10");
                            agent.Stop();
                            line20.Stroke = System.Windows.Media.Brushes.Gray;
                            line21.Stroke = System.Windows.Media.Brushes.Gray;

                            rds_gateway.Opacity = 1.0;
                            line20.X2 = 150;
                            line20.Y2 = 335;
                            line21.X2 = 150;
                            line21.Y2 = 125;
                        }
                        else if (result == "Disabled")
                        {
                            // Disabled hides the rds gateway, its detail button, its name and both
                            // connectors; rds_res is not changed.
                            Storyboard agent = (Storyboard)this.FindResource("anim10");
                            agent.Stop();

                            rds_gateway.Visibility = System.Windows.Visibility.Hidden;
                            rds_res_bt.Visibility = System.Windows.Visibility.Hidden;
                            rds_name.Visibility = System.Windows.Visibility.Hidden;
                            line20.Visibility = System.Windows.Visibility.Hidden;
                            line21.Visibility = System.Windows.Visibility.Hidden;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Switches the window from scanning to finished and publishes the counters that
        /// stop_animation built up. It reads failed, warnings, first_error and first_warning, so it
        /// should follow the last stop_animation call of a scan. Like stop_animation, it must run
        /// on the UI thread.
        /// </summary>
        public void update_scancomplete_inUI()
        {
            {
                Logger.USERMSG("Troubleshoot complete...");
                // The summary is refreshed only when results were not loaded from JSON and an
                // update was requested. Both flags are cleared a few lines below, so this test
                // must come before that reset, and a second call in a row skips updateSummary.
                if (!global_data.IsLoadFromJson && global_data.IsUpdateSummary)
                {
                    global_data.updateSummary();
                }
                // The label shows global_data.last_scan_time as currently stored, after
                // updateSummary may have run.
                textBlock5.Text = "Last scan time : ";
                textBlock5.Text += global_data.last_scan_time;
                textBlock5.Visibility = Visibility.Visible;

                global_data.IsLoadFromJson = false;
                global_data.IsUpdateSummary = false;

                // is_completed is a string flag set to "yes".
                global_data.is_completed = "yes";
                // The progress controls are hidden, and Rescan, ViewDetails and slash are shown in
                // their place.
                viewbox1.Visibility = System.Windows.Visibility.Hidden;
                textblock1.Visibility = System.Windows.Visibility.Hidden;
                stop.Visibility = System.Windows.Visibility.Hidden;
                Rescan.Visibility = System.Windows.Visibility.Visible;
                ViewDetails.Visibility = System.Windows.Visibility.Visible;
                slash.Visibility = System.Windows.Visibility.Visible;
                troubleshoot_complete.Text = global_data.scanning_troubleshoot_complete_comp;
                // "#13b04c" is the same colour used below for the no-errors and no-warnings
                // labels.
                troubleshoot_complete.Foreground = (Brush)converter.ConvertFromString("#13b04c");
                result_img.Source = new BitmapImage(global_data.diagnosis_completeIcon);
                result_img.Visibility = System.Windows.Visibility.Visible;

                // Builds a two-column grid that holds the 17 by 17 failed icon in column 0 and a
                // text block in column 1. The count branches below fill in the text block.
                Grid stackPanel = new Grid();
                ColumnDefinition col1 = new ColumnDefinition();
                col1.Width = new GridLength(20);
                col1.Width = GridLength.Auto;

                stackPanel.ColumnDefinitions.Add(col1);
                ColumnDefinition col2 = new ColumnDefinition();
                col2.Width = GridLength.Auto;
                stackPanel.ColumnDefinitions.Add(col2);


                Image myImage = new Image();
                myImage.Source = new BitmapImage(global_data.failed_icon);
                myImage.Height = 17;
                myImage.Width = 17;
                myImage.Visibility = System.Windows.Visibility.Visible;
                myImage.VerticalAlignment = VerticalAlignment.Top;
                TextBlock textBlock = new TextBlock();
                Grid.SetColumn(myImage, 0);
                Grid.SetColumn(textBlock, 1);
                stackPanel.Children.Add(myImage);
                stackPanel.Children.Add(textBlock);


                summary.VerticalAlignment = VerticalAlignment.Top;
                // The label is chosen by count. With failed at 1 the content is "[ 1 " plus
                // scanning_btn_err plus " ]". With failed at 3 it is "[ 3 " plus scanning_btn_errs
                // plus " ]". A count of 0 or less shows scanning_btn_noerrs in the success colour.
                // Because 1 is tested first, the greater-than-zero branch only sees 2 or more.
                if (failed == 1)
                {
                    textBlock.Text = "1 " + global_data.scanning_btn_err;
                    summary.Content = "[ 1 " + global_data.scanning_btn_err + " ]";
                    summary.Foreground = (Brush)converter.ConvertFromString("#ff0000");
                }
                else if (failed > 0)
                {
                    textBlock.Text = failed + " " + global_data.scanning_btn_errs + " ]";
                    summary.Content = "[ " + failed + " " + global_data.scanning_btn_errs + " ]";
                    summary.Foreground = (Brush)converter.ConvertFromString("#ff0000");
                }
                else
                {
                    summary.Content = "[ " + global_data.scanning_btn_noerrs + " ]";
                    summary.Foreground = (Brush)converter.ConvertFromString("#13b04c");
                }
                // first_error is null when nothing failed, so Tag is null in that case; otherwise
                // it holds the key of the first failing component, such as "os".
                summary.Tag = first_error;




                // A second grid is built the same way, with the warning icon and its own text
                // block.
                Grid stackPanel1 = new Grid();
                col1 = new ColumnDefinition();
                col1.Width = new GridLength(30);
                col1.Width = GridLength.Auto;
                stackPanel1.ColumnDefinitions.Add(col1);
                col2 = new ColumnDefinition();
                col2.Width = GridLength.Auto;
                stackPanel1.ColumnDefinitions.Add(col2);
                Image Image = new Image();
                Image.Source = new BitmapImage(global_data.warning_icon);
                Image.Height = 17;
                Image.Width = 17;
                Image.Visibility = System.Windows.Visibility.Visible;
                Image.VerticalAlignment = VerticalAlignment.Top;
                TextBlock textBlock1 = new TextBlock();
                Grid.SetColumn(Image, 0);
                Grid.SetColumn(textBlock1, 1);
                stackPanel1.Children.Add(Image);
                stackPanel1.Children.Add(textBlock1);

                warning.VerticalAlignment = VerticalAlignment.Top;
                // Warnings follow the same count rules: 1 gives the singular label, more than 1
                // the plural, and anything else the no-warnings text in the success colour. For
                // example, warnings from crash and dc give "[ 2 " plus scanning_btn_warns plus "
                // ]" in "#f58a00".
                if (warnings == 1)
                {
                    textBlock1.Text = "1 " + global_data.scanning_btn_warn;
                    warning.Content = "[ 1 " + global_data.scanning_btn_warn + " ]";
                    warning.Foreground = (Brush)converter.ConvertFromString("#f58a00");
                }
                else if (warnings > 1)
                {
                    textBlock1.Text = warnings + " " + global_data.scanning_btn_warns + " ]";
                    warning.Content = "[ " + warnings + " " + global_data.scanning_btn_warns + " ]";
                    warning.Foreground = (Brush)converter.ConvertFromString("#f58a00");
                }
                else
                {
                    warning.Content = "[ " + global_data.scanning_btn_nowarns + " ]";
                    warning.Foreground = (Brush)converter.ConvertFromString("#13b04c");
                }
                // Tag holds first_warning, which is null when no component reported a warning.
                warning.Tag = first_warning;





                // The remaining progress controls are hidden now that the scan is complete.
                textBlock2.Visibility = System.Windows.Visibility.Hidden;
                progress.Visibility = System.Windows.Visibility.Hidden;
                // Every open window whose exact runtime type is MainWindow gets its export and
                // view_details controls enabled. The exact type check does not match a subclass of
                // MainWindow.
                foreach (Window w in Application.Current.Windows)
                {
                    if (w.GetType() == typeof(MainWindow))
                    {
                        (w as MainWindow).export.IsEnabled = true;
                        (w as MainWindow).view_details.IsEnabled = true;
                    }
                }

                // When command-line arguments were stored, the application shuts down once the
                // results are shown. Any exception thrown by Shutdown is caught and ignored, so
                // this method does not pass it on.
                if (global_data.commandLineArgs != null)
                {
                    try
                    {
                        Application.Current.Shutdown();
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

    }
}
