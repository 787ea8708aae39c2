/*
 * Builds a details window that pairs a tree of diagnostic categories with a frame that hosts one
 * category's page at a time. The constructors pick the dtcb heading from global_data.pmpordc and
 * then call Window_loaded. Window_loaded localises the labels, may open a starting page through
 * loadFrame, and sets each tree item's icon, font weight and enabled state from flags in
 * global_data. Every page is a separate window: it is constructed, filled by its own
 * Window_loaded, stripped of its Content and closed, and that content is placed in frame1. The
 * tree selection handlers repeat that swap for the chosen page, and all status and text are read
 * from shared static state in global_data when the window is built.
 */
using System.Windows;
using System.Windows.Controls;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Management;
using System.ServiceProcess;
using System.Security.AccessControl;
using System.Security.Principal;
using System.DirectoryServices.ActiveDirectory;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace agent_troubleshooting_tool
{
    /// <summary>
    /// Interaction logic for details.xaml
    /// </summary>
    public partial class details : Window
    {
        /// <summary>
        /// Default constructor: picks the dtcb heading for the current product code and opens the
        /// system_info page as the starting view.
        /// </summary>
        public details()
        {
            // InitializeComponent must run first, because it creates dtcb and every tree item
            // field that the code below reads or writes.
            InitializeComponent();

            // Each check compares global_data.pmpordc with a product code and copies the matching
            // heading into dtcb. If no code matches, for example pmpordc 7, dtcb keeps the text
            // from the markup. The checks are separate ifs, but all the codes are distinct, so at
            // most one of them assigns.
            if (global_data.pmpordc == 2 && global_data.pmpordc != 1) //PMP-SERVER
            {
                dtcb.Text = global_data.details_pmp_dtcb;
            }

            if (global_data.pmpordc == 4 && global_data.pmpordc != 1)
            {
                dtcb.Text = global_data.details_vmp_dtcb;
            }
            if (global_data.pmpordc == 10) //ACP
            {
                dtcb.Text = global_data.details_acp_dtcb;
            }
            if (global_data.pmpordc == 15) //DLP
            {
                dtcb.Text = global_data.details_dlp_dtcb;
            }
            
            if (global_data.pmpordc == 5) //UES
            {
                dtcb.Text = global_data.details_ues_dtcb;
            }
            if (global_data.pmpordc == 1) //IF PMPORDC==DC
            {
                dtcb.Text = global_data.details_dc_dtcb;
            }
            if (global_data.pmpordc == 11)
            {
                dtcb.Text = global_data.details_dcp_dtcb;
            }
            if (global_data.pmpordc == 3) //RAP
            {
                dtcb.Text = global_data.details_rap_dtcb;
            }
            // Paired codes share one heading: 10001 and 10002 both select details_rpp_dtcb. The
            // next three checks pair 10003/10004, 10005/10006 and 10007/10008 in the same way.
            if (global_data.pmpordc == 10001 || global_data.pmpordc == 10002) //RPP
            {
                dtcb.Text = global_data.details_rpp_dtcb;
            }
            if (global_data.pmpordc == 10003 || global_data.pmpordc == 10004) //MPP
            {
                dtcb.Text = global_data.details_mpp_dtcb;
            }
            if (global_data.pmpordc == 10005 || global_data.pmpordc == 10006) //EPP
            {
                dtcb.Text = global_data.details_epp_dtcb;
            }
            if (global_data.pmpordc == 10007 || global_data.pmpordc == 10008) //EAP
            {
                dtcb.Text = global_data.details_ea_dtcb;
            }
            // Passing "system_info" makes Window_loaded call loadFrame, so the window opens with
            // that page already in frame1 and its tree item scrolled into view.
            Window_loaded("system_info");

            
        }

        /// <summary>
        /// Constructor for callers that want a given starting page. frame goes to Window_loaded,
        /// where the string "null" skips page loading and an unrecognised name loads nothing.
        /// </summary>
        public details(string frame)
        {
            InitializeComponent();

            // Sets dtcb from pmpordc for the codes listed here, using the same code-to-heading
            // pairs as the default constructor. With no match, dtcb keeps its markup text.
            if (global_data.pmpordc == 2 && global_data.pmpordc != 1) //PMP-SERVER
            {
                dtcb.Text = global_data.details_pmp_dtcb;
            }

            if (global_data.pmpordc == 4 && global_data.pmpordc != 1)
            {
                dtcb.Text = global_data.details_vmp_dtcb;
            }
            if (global_data.pmpordc == 10) //ACP
            {
                dtcb.Text = global_data.details_acp_dtcb;
            }
            if (global_data.pmpordc == 15) //DLP
            {
                dtcb.Text = global_data.details_dlp_dtcb;
            }
            
            if (global_data.pmpordc == 5) //UES
            {
                dtcb.Text = global_data.details_ues_dtcb;
            }
            if (global_data.pmpordc == 1) //IF PMPORDC==DC
            {
                dtcb.Text = global_data.details_dc_dtcb;
            }
            if (global_data.pmpordc == 3) //RAP
            {
                dtcb.Text = global_data.details_rap_dtcb;
            }
            if (global_data.pmpordc == 10001 || global_data.pmpordc == 10002) //RPP
            {
                dtcb.Text = global_data.details_rpp_dtcb;
            }
            if (global_data.pmpordc == 10003 || global_data.pmpordc == 10004) //MPP
            {
                dtcb.Text = global_data.details_mpp_dtcb;
            }
            if (global_data.pmpordc == 10005 || global_data.pmpordc == 10006) //EPP
            {
                dtcb.Text = global_data.details_epp_dtcb;
            }
            if (global_data.pmpordc == 10007 || global_data.pmpordc == 10008) //EAP
            {
                dtcb.Text = global_data.details_ea_dtcb;
            }
            Window_loaded(frame);

            
        }
        /// <summary>
        /// Shows the page named by frame in frame1 and scrolls the matching tree item into view. A
        /// name with no case here, such as "firewall" or "proxy", leaves frame1 and the tree
        /// unchanged.
        /// </summary>
        public void loadFrame(string frame)
        {
            switch (frame)
            {
                // Every case follows the same order: build the page window, run its Window_loaded
                // to fill it, take its Content, set the window's Content to null, close the
                // window, and host the content in frame1.
                case "connectivity_dc":
                    connectivity_dc condc = new connectivity_dc();
                    condc.Window_loaded();
                    object condc_content = condc.Content;
                    // Clearing Content detaches the element tree from the page window. WPF allows
                    // an element only one logical parent, so giving it to frame1 while the window
                    // still holds it would throw an InvalidOperationException.
                    condc.Content = null;
                    // The window is closed only after its content has been taken, so the filled
                    // element tree lives on in frame1 while the empty window is discarded.
                    condc.Close();
                    this.frame1.Content = condc_content;
                    // BringIntoView scrolls the tree so this page's item is visible. It does not
                    // select the item, so no selection handler fires and the page is not built a
                    // second time.
                    dc_server.BringIntoView();
                    break;

                case "system_info":
                    system_info si = new system_info();
                    si.Window_loaded();
                    object si_content = si.Content;
                    si.Content = null;
                    si.Close();
                    // Any page previously shown in frame1 is replaced by this assignment. Nothing
                    // here keeps the old content.
                    this.frame1.Content = si_content;
                    sys_info.BringIntoView();
                    break;


                case "wmi_info":
                    wmi_info wmi = new wmi_info();
                    wmi.Window_loaded();
                    object wmi_content = wmi.Content;
                    wmi.Content = null;
                    wmi.Close();
                    this.frame1.Content = wmi_content;
                    // The local wmi holds the page window, so this.wmi is needed to reach the tree
                    // item field of the same name.
                    this.wmi.BringIntoView();
                    break;

                case "connectivity_nsclient":
                    connectivity_nsclient ns = new connectivity_nsclient();
                    ns.Window_loaded();
                    object ns_content = ns.Content;
                    ns.Content = null;
                    ns.Close();
                    this.frame1.Content = ns_content;
                    ns_client.BringIntoView();
                    break;

                case "connectivity_rds":
                    connectivity_rds rds = new connectivity_rds();
                    rds.Window_loaded();
                    object rds_content = rds.Content;
                    rds.Content = null;
                    rds.Close();
                    this.frame1.Content = rds_content;
                    rds_client.BringIntoView();
                    break;

                case "connectivity_dist":
                    connectivity_dist dist = new connectivity_dist();
                    dist.Window_loaded();
                    object dist_content = dist.Content;
                    dist.Content = null;
                    dist.Close();
                    this.frame1.Content = dist_content;
                    dist_server.BringIntoView();
                    break;

                case "connectivity_ad":
                    // The local is named adi, so the bare name ad in this case still refers to the
                    // tree item field.
                    connectivity_ad adi = new connectivity_ad();
                    adi.Window_loaded();
                    object ad_content = adi.Content;
                    adi.Content = null;
                    adi.Close();
                    this.frame1.Content = ad_content;
                    ad.BringIntoView();
                    break;

                case "os_image_details":
                    os_image_details osi = new os_image_details();
                    osi.Window_loaded();
                    object osi_content = osi.Content;
                    osi.Content = null;
                    osi.Close();
                    this.frame1.Content = osi_content;
                    os_image.BringIntoView();
                    break;

                case "service":
                    service_status svc = new service_status();
                    svc.Window_loaded();
                    object svc_content = svc.Content;
                    svc.Content = null;
                    svc.Close();
                    this.frame1.Content = svc_content;
                    service.BringIntoView();
                    break;

                case "crash":
                    crash_count crashes = new crash_count();
                    crashes.Window_loaded();
                    object cr_content = crashes.Content;
                    crashes.Content = null;
                    crashes.Close();
                    this.frame1.Content = cr_content;
                    crash.BringIntoView();
                    break;

                case "process_status":
                    process_status prcs = new process_status();
                    prcs.Window_loaded();
                    object prcs_content = prcs.Content;
                    prcs.Content = null;
                    prcs.Close();
                    this.frame1.Content = prcs_content;
                    process.BringIntoView();
                    break;
            }
        }

        /// <summary>
        /// Selection handler that shows the system_info page using the same detach-and-close swap
        /// as loadFrame. Unlike loadFrame, it does not scroll the tree.
        /// </summary>
        private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            system_info  si = new system_info();
            si.Window_loaded();
            object o = si.Content;
            si.Content = null;
            si.Close();

            frame1.Content = o;
        }

        /// <summary>
        /// Selection handler for the connectivity_dc page. A new page window is built on every
        /// selection, so its checks run again each time.
        /// </summary>
        private void TreeViewItem_Selected_1(object sender, RoutedEventArgs e)
        {
            connectivity_dc conndc = new connectivity_dc();
            conndc.Window_loaded();
            object o = conndc.Content;
            conndc.Content = null;
            conndc.Close();

            frame1.Content = o;
        }

        /// <summary>
        /// Selection handler for the connectivity_dist page, using the same build, detach, close
        /// and host steps.
        /// </summary>
        private void TreeViewItem_Selected_2(object sender, RoutedEventArgs e)
        {
            connectivity_dist dist = new connectivity_dist();
            dist.Window_loaded();
            object o = dist.Content;
            dist.Content = null;
            dist.Close();

            frame1.Content = o;
        }

        /// <summary>
        /// Selection handler for the service_status page. The fresh instance reloads its data
        /// through Window_loaded before its content is moved to frame1.
        /// </summary>
        private void TreeViewItem_Selected_3(object sender, RoutedEventArgs e)
        {
            service_status svc_status = new service_status();
            svc_status.Window_loaded();
            object o = svc_status.Content;
            svc_status.Content = null;
            svc_status.Close();
            frame1.Content = o;
        }

        /// <summary>
        /// Selection handler for the process_status page. The local process hides the tree item
        /// field of the same name, but only inside this method.
        /// </summary>
        private void TreeViewItem_Selected_4(object sender, RoutedEventArgs e)
        {
            process_status process = new process_status();
            process.Window_loaded();
             object o= process.Content;
            process.Content = null;
            process.Close();
            frame1.Content = o;
        }

        /// <summary>
        /// Selection handler for the crash_count page, using the same swap into frame1.
        /// </summary>
        private void TreeViewItem_Selected_6(object sender, RoutedEventArgs e)
        {
            crash_count cc = new crash_count();
            cc.Window_loaded();
            object o = cc.Content;
            cc.Content = null;
            cc.Close();
            frame1.Content = o;
        }

        /// <summary>
        /// Selection handler for the firewall page, whose load method is spelled Window_Loaded.
        /// firewall has no case in loadFrame, so this handler is the only path here that shows it.
        /// </summary>
        private void TreeViewItem_Selected_7(object sender, RoutedEventArgs e)
        {
            firewall f = new firewall();
            f.Window_Loaded();
            object o = f.Content;
            f.Content = null;
            f.Close();
            frame1.Content = o;
        }

        /// <summary>
        /// Selection handler for the proxy page. The local proxy hides the tree item field only
        /// within this handler, and proxy also has no case in loadFrame.
        /// </summary>
        private void TreeViewItem_Selected_8(object sender, RoutedEventArgs e)
        {
            proxy proxy = new proxy();
            proxy.Window_loaded();
            object o = proxy.Content;
            proxy.Content = null;
            proxy.Close();
            frame1.Content = o;
        }

        /// <summary>
        /// Selection handler for the os_image_details page, using the same detach-and-close swap.
        /// </summary>
        private void TreeViewItem_Selected_9(object sender, RoutedEventArgs e)
        {
            os_image_details os_images = new os_image_details();
            os_images.Window_loaded();
            object o = os_images.Content;
            os_images.Content = null;
            os_images.Close();
            frame1.Content = o;
        }

        /// <summary>
        /// Selection handler for the wmi_info page. Its content replaces whatever frame1 held
        /// before.
        /// </summary>
        private void TreeViewItem_Selected_10(object sender, RoutedEventArgs e)
        {
            wmi_info wmii = new wmi_info();
            wmii.Window_loaded();
            object o = wmii.Content;
            wmii.Content = null;
            wmii.Close();
            frame1.Content = o;
        }

        /// <summary>
        /// Selection handler for the connectivity_nsclient page. The local ns_client hides the tree
        /// item field of that name inside this method.
        /// </summary>
        private void TreeViewItem_Selected_11(object sender, RoutedEventArgs e)
        {
            connectivity_nsclient ns_client = new connectivity_nsclient();
            ns_client.Window_loaded();
            object o = ns_client.Content;
            ns_client.Content = null;
            ns_client.Close();
            frame1.Content = o;
        }

        /// <summary>
        /// Selection handler for the connectivity_ad page, using the same steps as the others.
        /// </summary>
        private void TreeViewItem_Selected_12(object sender, RoutedEventArgs e)
        {
            connectivity_ad c_ad = new connectivity_ad();
            c_ad.Window_loaded();
            object o = c_ad.Content;
            c_ad.Content = null;
            c_ad.Close();
            frame1.Content = o;
        }

        /// <summary>
        /// Selection handler for the connectivity_rds page. Its content is taken only after its
        /// Window_loaded has filled it.
        /// </summary>
        private void TreeViewItem_Selected_13(object sender, RoutedEventArgs e)
        {
            connectivity_rds con_rds = new connectivity_rds();
            con_rds.Window_loaded();

            object o = con_rds.Content;
            con_rds.Content = null;
            con_rds.Close();
            frame1.Content = o;

        }

        /// <summary>
        /// Localises the window, optionally loads a starting page, and then sets each tree item's
        /// status icon, font weight and enabled state from global_data. It ends with enableAll.
        /// </summary>
        public void Window_loaded(string frame)
        {
            // The language comes from the OS locale returned by global_data.GetOSLocaleEx. It is
            // kept in the shared global_data.applicationLang and also applied to this window.
            global_data.applicationLang = XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
            this.Language = global_data.applicationLang;
            // Called ahead of the label assignments below, which all read global_data's details_
            // text fields.
            global_data.LoadRquiredTexts();

            // Each tree label's Text is copied from the matching global_data field, so the labels
            // show whatever those fields hold at this moment.
            sysinfo.Text = global_data.details_sysinfo;
            agent_identity.Text = global_data.details_agent_identity;
            conn.Text = global_data.details_conn;
            proxydet.Text = global_data.details_proxydet;
            ds.Text = global_data.details_ds;
            ns.Text = global_data.details_ns;
            rds.Text = global_data.details_rds;
            wmi_name.Text = global_data.details_wmi_name;
            active_directory.Text = global_data.details_active_directory;
            svcstat.Text = global_data.details_svcstat;
            procinfo.Text = global_data.details_procinfo;
            scrty.Text = global_data.details_scrty;
            fw.Text = global_data.details_fw;
            agent_binaries.Text = global_data.details_agent_binaries;

            // Only the literal string "null" skips loading. A null reference would still reach
            // loadFrame, whose switch matches no case for null and does nothing. Loading happens
            // before the tree states below are set.
            if (frame != "null")
            {
                loadFrame(frame);
            }

            // The "yes"/"no" flags give an initial enabled state and weight for proxy, dist_server
            // and ad, and any other value leaves the item untouched. The icon checks further down
            // can overwrite these settings.
            if (global_data.proxy_isenabled == "no")
            {
                this.proxy.IsEnabled = false;
                this.proxy.FontWeight = FontWeights.Normal;
            }
            else if (global_data.proxy_isenabled == "yes")
            {
                this.proxy.IsEnabled = true;
                this.proxy.FontWeight = FontWeights.Bold;
            }

            if (global_data.dist_isavailable == "no")
            {
                this.dist_server.IsEnabled = false;
                this.dist_server.FontWeight = FontWeights.Normal;
            }
            else if (global_data.dist_isavailable == "yes")
            {
                this.dist_server.IsEnabled = true;
                this.dist_server.FontWeight = FontWeights.Bold;
            }

            // isRDSSupported is a bool, so rds_client always gets one of these two states here,
            // before the rds icon check below.
            if (global_data.isRDSSupported)
            {
                this.rds_client.IsEnabled = true;
                this.rds_client.FontWeight = FontWeights.Bold;
            }
            else
            {
                this.rds_client.IsEnabled = false;
                this.rds_client.FontWeight = FontWeights.Normal;
            }

            if (global_data.ad_isavailable == "no")
            {
                this.ad.IsEnabled = false;
                this.ad.FontWeight = FontWeights.Normal;
            }
            else if (global_data.ad_isavailable == "yes")
            {
                this.ad.IsEnabled = true;
                this.ad.FontWeight = FontWeights.Bold;
            }

            // These locals reach the tree items by position. Several share names with the item
            // fields, which is why each field is written with this. below.
            TreeViewItem connectivity;
            TreeViewItem sys_info;
            TreeViewItem svc_status;
            TreeViewItem security;
            TreeViewItem proxy;
            TreeViewItem crash_counts;
            TreeViewItem os_images;
            StackPanel st_panel;
            Image icon;


            // The positions assume this markup order: top-level items 0 sys_info, 1 os_images, 2
            // connectivity, 3 svc_status, 4 process, 5 security, 6 crash_counts. Each header must
            // be a StackPanel whose first child is an Image, or the casts throw
            // InvalidCastException.
            sys_info = (TreeViewItem) treeView1.Items[0];
            st_panel = (StackPanel) sys_info.Header;
            icon = (Image) st_panel.Children[0];
            
            // Status codes: 1 shows the success icon and -1 the failed icon, both leaving the item
            // enabled and bold. 0 clears the icon, disables the item and sets normal weight, and
            // any other value changes nothing. For example, 3 matches no branch here, because only
            // dc, dist and crash handle 3.
            if (global_data.treeview_icons["sys_info"]  == 1)
            {
                icon.Source = new BitmapImage(global_data.success_smallIcon);
                this.sys_info.IsEnabled = true;
                this.sys_info.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["sys_info"] == -1)
            {
                icon.Source = new BitmapImage(global_data.failed_smallIcon);
                this.sys_info.IsEnabled = true;
                this.sys_info.FontWeight = FontWeights.Bold;

            }
            else if (global_data.treeview_icons["sys_info"] == 0)
            {
                icon.Source = null;
                this.sys_info.IsEnabled = false;
                this.sys_info.FontWeight = FontWeights.Normal;
            }

            // This item's status is read under the key "img_info". Its icon is found by position,
            // while its enabled state and weight go to the os_image field.
            os_images = (TreeViewItem)treeView1.Items[1];
            st_panel = (StackPanel)os_images.Header;
            icon = (Image)st_panel.Children[0];

            if (global_data.treeview_icons["img_info"] == 1)
            {
                icon.Source = new BitmapImage(global_data.success_smallIcon);
                this.os_image.IsEnabled = true;
                os_image.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["img_info"] == -1)
            {
                icon.Source = new BitmapImage(global_data.failed_smallIcon);
                this.os_image.IsEnabled = true;
                os_image.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["img_info"] == 0)
            {
                icon.Source = null;
                this.os_image.IsEnabled = false;
                os_image.FontWeight = FontWeights.Normal;
            }

            // Connectivity children are read by index: 0 proxy, 1 dc, 2 dist, 3 ns_client, 4 rds,
            // 5 wmi, 6 ad. The local proxy is reused as the cursor for each child, and reordering
            // the markup would put icons on the wrong items.
            connectivity = (TreeViewItem)treeView1.Items[2];
            proxy = (TreeViewItem)connectivity.Items[0];
            st_panel = (StackPanel)proxy.Header;
            icon = (Image)st_panel.Children[0];

            if (global_data.treeview_icons["proxy"] == 1)
            {
                icon.Source = new BitmapImage(global_data.success_smallIcon);
                this.proxy.IsEnabled = true;
                this.proxy.FontWeight = FontWeights.Bold;
            }
            if (global_data.treeview_icons["proxy"] == -1)
            {
                icon.Source = new BitmapImage(global_data.failed_smallIcon);
                this.proxy.IsEnabled = true;
                this.proxy.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["proxy"] == 0)
            {
                icon.Source = null;
                this.proxy.IsEnabled = false;
                this.proxy.FontWeight = FontWeights.Normal;
            }

            proxy = (TreeViewItem)connectivity.Items[1];
            st_panel = (StackPanel)proxy.Header;
            icon = (Image)st_panel.Children[0];

            if (global_data.treeview_icons["dc"] == 1)
            {
                icon.Source = new BitmapImage(global_data.success_smallIcon);
                this.dc_server.IsEnabled = true;
                this.dc_server.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["dc"] == 3)
            {
                // Code 3 shows the warning icon and keeps the item enabled and bold. For example,
                // treeview_icons["dc"] == 3 puts warning_smallIcon on connectivity child 1.
                icon.Source = new BitmapImage(global_data.warning_smallIcon);
                this.dc_server.IsEnabled = true;
                this.dc_server.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["dc"] == -1)
            {
                icon.Source = new BitmapImage(global_data.failed_smallIcon);
                this.dc_server.IsEnabled = true;
                this.dc_server.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["dc"] == 0)
            {
                icon.Source = null;
                this.dc_server.IsEnabled = false;
                this.dc_server.FontWeight = FontWeights.Normal;
            }

            proxy = (TreeViewItem)connectivity.Items[2];
            st_panel = (StackPanel)proxy.Header;
            icon = (Image)st_panel.Children[0];

            if (global_data.treeview_icons["dist"] == 1)
            {
                icon.Source = new BitmapImage(global_data.success_smallIcon);
                this.dist_server.IsEnabled = true;
                this.dist_server.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["dist"] == 3)
            {
                // dist also recognises 3, giving the warning icon on connectivity child 2 while
                // staying enabled and bold.
                icon.Source = new BitmapImage(global_data.warning_smallIcon);
                this.dist_server.IsEnabled = true;
                this.dist_server.FontWeight = FontWeights.Bold;
            }

            if (global_data.treeview_icons["dist"] == -1)
            {
                icon.Source = new BitmapImage(global_data.failed_smallIcon);
                this.dist_server.IsEnabled = true;
                this.dist_server.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["dist"] == 0)
            {
                icon.Source = null;
                this.dist_server.IsEnabled = false;
                this.dist_server.FontWeight = FontWeights.Normal;
            }

            proxy = (TreeViewItem)connectivity.Items[3];
            st_panel = (StackPanel)proxy.Header;
            icon = (Image)st_panel.Children[0];

            if (global_data.treeview_icons["ns_client"] == 1)
            {
                icon.Source = new BitmapImage(global_data.success_smallIcon);
                this.ns_client.IsEnabled = true;
                this.ns_client.FontWeight = FontWeights.Bold;
            }
            if (global_data.treeview_icons["ns_client"] == -1)
            {
                icon.Source = new BitmapImage(global_data.failed_smallIcon);
                this.ns_client.IsEnabled = true;
                this.ns_client.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["ns_client"] == 0)
            {
                icon.Source = null;
                this.ns_client.IsEnabled = false;
                this.ns_client.FontWeight = FontWeights.Normal;
            }

            proxy = (TreeViewItem)connectivity.Items[4];
            st_panel = (StackPanel)proxy.Header;
            icon = (Image)st_panel.Children[0];

            if (global_data.treeview_icons["rds"] == 1)
            {
                icon.Source = new BitmapImage(global_data.success_smallIcon);
                this.rds_client.IsEnabled = true;
                this.rds_client.FontWeight = FontWeights.Bold;
            }
            if (global_data.treeview_icons["rds"] == -1)
            {
                icon.Source = new BitmapImage(global_data.failed_smallIcon);
                this.rds_client.IsEnabled = true;
                this.rds_client.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["rds"] == 0)
            {
                icon.Source = null;
                this.rds_client.IsEnabled = false;
                // For rds, code 0 collapses the item instead of setting normal weight, so it takes
                // no space in the tree.
                this.rds_client.Visibility = System.Windows.Visibility.Collapsed;
            }

            proxy = (TreeViewItem)connectivity.Items[5];
            st_panel = (StackPanel)proxy.Header;
            icon = (Image)st_panel.Children[0];

            if (global_data.treeview_icons["wmi"] == 1)
            {
                icon.Source = new BitmapImage(global_data.success_smallIcon);
                this.wmi.IsEnabled = true;
                this.wmi.FontWeight = FontWeights.Bold;
            }
            if (global_data.treeview_icons["wmi"] == -1)
            {
                icon.Source = new BitmapImage(global_data.failed_smallIcon);
                this.wmi.IsEnabled = true;
                this.wmi.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["wmi"] == 0)
            {
                icon.Source = null;
                this.wmi.IsEnabled = false;
                this.wmi.FontWeight = FontWeights.Normal;
            }



            proxy = (TreeViewItem)connectivity.Items[6];
            st_panel = (StackPanel)proxy.Header;
            icon = (Image)st_panel.Children[0];

            if (global_data.treeview_icons["ad"] == 1)
            {
                icon.Source = new BitmapImage(global_data.success_smallIcon);
                this.ad.IsEnabled = true;
                this.ad.FontWeight = FontWeights.Bold;
            }
            if (global_data.treeview_icons["ad"] == -1)
            {
                icon.Source = new BitmapImage(global_data.failed_smallIcon);
                this.ad.IsEnabled = true;
                this.ad.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["ad"] == 0)
            {
                icon.Source = null;
                this.ad.IsEnabled = false;
                this.ad.FontWeight = FontWeights.Normal;
            }


            // Top-level item 3 carries the "service" status, which is applied to the service
            // field.
            svc_status = (TreeViewItem)treeView1.Items[3];
            st_panel = (StackPanel)svc_status.Header;
            icon = (Image)st_panel.Children[0];

            if (global_data.treeview_icons["service"] == 1)
            {
                icon.Source = new BitmapImage(global_data.success_smallIcon);
                this.service.IsEnabled = true;
                this.service.FontWeight = FontWeights.Bold;
            }
            if (global_data.treeview_icons["service"] == -1)
            {
                icon.Source = new BitmapImage(global_data.failed_smallIcon);
                this.service.IsEnabled = true;
                this.service.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["service"] == 0)
            {
                icon.Source = null;
                this.service.IsEnabled = false;
                this.service.FontWeight = FontWeights.Normal;
            }

            // Declared here, process hides the field of the same name for the rest of the method,
            // so the field is written as this.process.
            TreeViewItem process;
            process = (TreeViewItem)treeView1.Items[4];
            st_panel = (StackPanel)process.Header;
            icon = (Image)st_panel.Children[0];

            if (global_data.treeview_icons["process"] == 1)
            {
                icon.Source = new BitmapImage(global_data.success_smallIcon);
                this.process.IsEnabled = true;
                this.process.FontWeight = FontWeights.Bold;
            }
            if (global_data.treeview_icons["process"] == -1)
            {
                icon.Source = new BitmapImage(global_data.failed_smallIcon);
                this.process.IsEnabled = true;
                this.process.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["process"] == 0)
            {
                icon.Source = null;
                this.process.IsEnabled = false;
                this.process.FontWeight = FontWeights.Normal;
            }

            // The security item is top-level item 5. Its first child is the item that takes the
            // "firewall" status.
            security = (TreeViewItem)treeView1.Items[5];
            proxy = (TreeViewItem)security.Items[0];
            st_panel = (StackPanel)proxy.Header;
            icon = (Image)st_panel.Children[0];

            if (global_data.treeview_icons["firewall"] == 1)
            {
                icon.Source = new BitmapImage(global_data.success_smallIcon);
                this.firewall.IsEnabled = true;
                this.firewall.FontWeight = FontWeights.Bold;
            }
            if (global_data.treeview_icons["firewall"] == -1)
            {
                icon.Source = new BitmapImage(global_data.failed_smallIcon);
                this.firewall.IsEnabled = true;
                this.firewall.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["firewall"] == 0)
            {
                icon.Source = null;
                this.firewall.IsEnabled = false;
                this.firewall.FontWeight = FontWeights.Normal;
            }

            crash_counts = (TreeViewItem)treeView1.Items[6];
            st_panel = (StackPanel)crash_counts.Header;
            icon = (Image)st_panel.Children[0];

            // crash handles 1, 3, -1 and 0 in one else-if chain, so exactly one branch applies for
            // those codes and none for any other value.
            if (global_data.treeview_icons["crash"] == 1)
            {
                icon.Source = new BitmapImage(global_data.success_smallIcon);
                this.crash.IsEnabled = true;
                this.crash.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["crash"] == 3)
            {
                icon.Source = new BitmapImage(global_data.warning_smallIcon);
                this.crash.IsEnabled = true;
                this.crash.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["crash"] == -1)
            {
                icon.Source = new BitmapImage(global_data.failed_smallIcon);
                this.crash.IsEnabled = true;
                this.crash.FontWeight = FontWeights.Bold;
            }
            else if (global_data.treeview_icons["crash"] == 0)
            {
                icon.Source = null;
                this.crash.IsEnabled = false;
                this.crash.FontWeight = FontWeights.Normal;
            }
            // enableAll runs last, so every item it lists ends enabled whatever the checks above
            // decided. Their icons and font weights stay as set. rds_client is not in that list,
            // so its enabled state comes from the checks above.
            enableAll();
        }

        /// <summary>
        /// Sets IsEnabled to true on the listed tree items, including the connectivity and security
        /// parents. It changes neither icons nor font weight, and rds_client is not touched.
        /// </summary>
        public void enableAll()
        {
            this.sys_info.IsEnabled = true;
            this.os_image.IsEnabled = true;
            this.connectivity.IsEnabled = true;
            this.proxy.IsEnabled = true;
            this.dc_server.IsEnabled = true;
            this.dist_server.IsEnabled = true;
            this.ns_client.IsEnabled = true;
            this.wmi.IsEnabled = true;
            this.ad.IsEnabled = true;
            this.service.IsEnabled = true;
            this.process.IsEnabled = true;
            this.security.IsEnabled = true;
            this.firewall.IsEnabled = true;
            this.crash.IsEnabled = true;
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

        }

    }
}
