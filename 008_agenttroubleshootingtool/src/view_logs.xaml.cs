/*
 * Builds a browsable tree of every .log file under global_data.logFolder_path and shows chosen
 * files in closable read-only tabs. load_fileNames runs a fixed pipeline over the file_info table:
 * it adds one row per file, set_parent files each row under a category by keyword substring,
 * set_displayName picks a localized name, identify_fileVersions marks rows that share a name as
 * level 3, init_thirdLevelNodes picks one row per group, and display_inUI builds the tree. A
 * FileSystemWatcher queues folder changes into fileChanges under fileChangesLock.
 * window_stateChanged drains that queue on restore. Tabs live in tabItems ahead of a trailing "+"
 * tab, and tab_fileMap maps each tab tag to its full path.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Data;
using System.Windows.Markup;
using Microsoft.Win32;
using System.IO;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;


namespace agent_troubleshooting_tool
{
    public partial class view_logs : Window
    {
        /// <summary>
        /// One dialog instance is kept for the window, and Open sets its initial folder and filter
        /// before every use.
        /// </summary>
        OpenFileDialog openWork = new OpenFileDialog();
        /// <summary>
        /// One row per log file. fileName holds the full path and parent the category string. level
        /// is 0 when the row is added, 2 after set_parent, and 3 once identify_fileVersions finds
        /// another row with the same displayName. displayName holds the localized name or the
        /// relative path.
        /// </summary>
        System.Data.DataTable file_info;
        /// <summary>
        /// Per-category keyword lists filled by init_list. set_parent files a log under a category
        /// when its relative path without extension contains one of that list's keywords, compared
        /// case-sensitively.
        /// </summary>
        List<string> systemInfo;
        List<string> agent;
        List<string> configurations;
        List<string> patch;
        List<string> softwareDeployment;
        List<string> inventory;
        List<string> usb;
        List<string> onDemand;
        List<string> powerReports;
        List<string> endpointDLP;
        List<string> remoteControl;
        List<string> applicationControl;
        List<string> deviceControl;
        List<string> bitlocker;
        List<string> browserSecurity;
        List<string> endpointAnalytics;
        List<string> remoteOfficeHistory;
        List<string> others;
        /// <summary>
        /// Holds the first level-3 row seen for each display name; display_inUI adds these rows as
        /// the expandable group entries.
        /// </summary>
        List<DataRow> thirdLevelNodes;
        /// <summary>
        /// Backing list for tabDynamic, handed over through DataContext. Once init_tab has run, the
        /// "+" tab is its last element, and file tabs are inserted just before it at Count - 1.
        /// </summary>
        List<TabItem> tabItems = new List<TabItem>();
        /// <summary>
        /// Maps a tab tag, which is the relative path without extension, to the full path. Reload and the
        /// external-open actions use it.
        /// </summary>
        Dictionary<string, string> tab_fileMap = new Dictionary<string, string>();

        /// <summary>
        /// Counts of rows that set_parent filed under each category. display_inUI adds a category
        /// node to the tree only when its count is above zero. A file whose path matches keywords
        /// of several categories adds one to each of their counts.
        /// </summary>
        int agent_logs;
        int systemInfo_logs;
        int configurations_logs;
        int patch_logs;
        int softwareDeployment_logs;
        int endpointDLP_logs;
        int inventory_logs;
        int usb_logs;
        int onDemand_logs;
        int powerReport_logs;
        int remoteControl_logs;
        int applicationControl_logs;
        int deviceControl_logs;
        int bitlocker_logs;
        int browserSecurity_logs;
        int endpointAnalytics_logs;
        int remoteofficehistory_logs;
        int others_logs;

        /// <summary>
        /// Maps a keyword to a localized display name and is filled by init_displayNames.
        /// set_displayName gives each row the value of the longest key its relative path contains.
        /// </summary>
        Dictionary<string, string> displayNames;
        /// <summary>
        /// The tree and its category nodes are recreated by initialise on each load_fileNames call,
        /// so a reload builds a fresh tree rather than adding to the old one.
        /// </summary>
        TreeView treeView1;
        TreeViewItem systemInfoNode;
        TreeViewItem agentNode;
        TreeViewItem configNode;
        TreeViewItem patchNode;
        TreeViewItem endpointDLPNode;
        TreeViewItem softwareDeploymentNode;
        TreeViewItem inventoryNode;
        TreeViewItem usbNode;
        TreeViewItem onDemandNode;
        TreeViewItem powerReportsNode;
        TreeViewItem remoteControlNode;
        TreeViewItem applicationControlNode;
        TreeViewItem deviceControlNode;
        TreeViewItem bitlockerNode;
        TreeViewItem browserSecurityNode;
        TreeViewItem endpointAnalyticsNode;
        TreeViewItem remoteOfficeHistoryNode;
        TreeViewItem othersNode;
        /// <summary>
        /// The "+" tab. Selecting it opens the file dialog, and if nothing is chosen the selection
        /// moves back to the tab before it.
        /// </summary>
        TabItem tabAdd;
        /// <summary>
        /// Text block whose context menu opened last; notepad_plusClick and ie_Click take the log
        /// path from its Tag.
        /// </summary>
        TextBlock current_tb;
        String text = "text";

        /// <summary>
        /// Both flags are set by init_fileSystemWatcher when watching starts.
        /// </summary>
        bool m_bDirty;
        /// <summary>
        /// Replaced with a new watcher each time load_fileNames finds the folder.
        /// </summary>
        FileSystemWatcher m_Watcher;
        bool m_bIsWatching;

        /// <summary>
        /// Queue of folder changes, with at most one row per path. The watcher's handlers write it
        /// from thread-pool threads and window_stateChanged reads it on the UI thread, so every
        /// access in those three methods takes fileChangesLock.
        /// </summary>
        DataTable fileChanges;
        readonly object fileChangesLock = new object();

        public view_logs()
        {
            this.InitializeComponent();
            // Texts must be loaded before the labels and tooltips below are assigned, since each
            // of them reads a global_data string.
            agent_troubleshooting_tool.global_data.LoadRquiredTexts();
            // The window's Language is taken from the OS locale through
            // global_data.applicationLang.
            agent_troubleshooting_tool.global_data.applicationLang = XmlLanguage.GetLanguage(global_data.GetOSLocaleEx());
            this.Language = agent_troubleshooting_tool.global_data.applicationLang;
            lbl_close.Content = agent_troubleshooting_tool.global_data.viewlog_lbl_close;
            lbl_reload.Content = agent_troubleshooting_tool.global_data.viewlog_lbl_reload;
            openButton.ToolTip = agent_troubleshooting_tool.global_data.viewlog_lbl_open_tooltip;
            closeButton.ToolTip = agent_troubleshooting_tool.global_data.viewlog_lbl_close_tooltip;
            reloadButton.ToolTip = agent_troubleshooting_tool.global_data.viewlog_lbl_reload_tooltip;
            // The folder changes queued while the window was minimized are offered once it is back.
            StateChanged += (sender, e) => window_stateChanged();
        }

        /// <summary>
        /// Resets every collection, counter and tree node, so a repeat call of load_fileNames after
        /// a folder pick or a reload for a created file starts from an empty state. Without this
        /// reset, rows and counts would pile up and category nodes would already hold children.
        /// Open tabs, tabItems and tab_fileMap are not touched, so open tabs survive a reload.
        /// </summary>
        public void initialise()
        {
            file_info = new System.Data.DataTable();
            systemInfo = new List<string>();
            agent = new List<string>();
            configurations = new List<string>();
            endpointDLP = new List<string>();

            patch = new List<string>();
            softwareDeployment = new List<string>();
            inventory = new List<string>();
            usb = new List<string>();
            onDemand = new List<string>();
            powerReports = new List<string>();

            remoteControl = new List<string>();
            applicationControl = new List<string>();
            deviceControl = new List<string>();

            bitlocker = new List<string>();
            browserSecurity = new List<string>();
            endpointAnalytics = new List<string>();
            remoteOfficeHistory = new List<string>();
            others = new List<string>();
            thirdLevelNodes = new List<DataRow>();

            // All counters start at zero; set_parent only ever increments them.
            systemInfo_logs = 0;
            agent_logs = 0;
            configurations_logs = 0;
            endpointDLP_logs = 0;
            patch_logs = 0;
            softwareDeployment_logs = 0;
            inventory_logs = 0;
            usb_logs = 0;
            onDemand_logs = 0;
            powerReport_logs = 0;

            remoteControl_logs = 0;
            applicationControl_logs = 0;
            deviceControl_logs = 0;

            bitlocker_logs = 0;
            browserSecurity_logs = 0;
            endpointAnalytics_logs = 0;
            remoteofficehistory_logs = 0;
            others_logs = 0;

            displayNames = new System.Collections.Generic.Dictionary<string, string>();
            treeView1 = new System.Windows.Controls.TreeView();
            systemInfoNode = new System.Windows.Controls.TreeViewItem();
            agentNode = new System.Windows.Controls.TreeViewItem();
            configNode = new System.Windows.Controls.TreeViewItem();
            endpointDLPNode = new System.Windows.Controls.TreeViewItem();

            patchNode = new System.Windows.Controls.TreeViewItem();
            softwareDeploymentNode = new System.Windows.Controls.TreeViewItem();
            inventoryNode = new System.Windows.Controls.TreeViewItem();
            usbNode = new System.Windows.Controls.TreeViewItem();
            onDemandNode = new System.Windows.Controls.TreeViewItem();
            powerReportsNode = new System.Windows.Controls.TreeViewItem();

            remoteControlNode = new System.Windows.Controls.TreeViewItem();
            applicationControlNode = new System.Windows.Controls.TreeViewItem();
            deviceControlNode = new System.Windows.Controls.TreeViewItem();

            bitlockerNode = new System.Windows.Controls.TreeViewItem();
            browserSecurityNode = new System.Windows.Controls.TreeViewItem();
            endpointAnalyticsNode = new System.Windows.Controls.TreeViewItem();
            remoteOfficeHistoryNode = new System.Windows.Controls.TreeViewItem();
            othersNode = new System.Windows.Controls.TreeViewItem();

            // Replacing fileChanges here drops any changes still queued from the previous load.
            fileChanges = new DataTable();

            // init_datatable needs the two tables created above, and init_displayNames reads
            // global_data strings that the constructor loaded.
            init_datatable();
            init_list();
            init_displayNames();
        }

        public void init_datatable()
        {
            // level is typed int so the (int) casts elsewhere work. The other columns hold
            // strings, and displayName stays DBNull until set_displayName runs.
            file_info.Columns.Add("fileName");
            file_info.Columns.Add("parent");
            file_info.Columns.Add("level", typeof(int));
            file_info.Columns.Add("displayName");

            fileChanges.Columns.Add("fileName");
            // message stores the StringBuilder object itself, and window_stateChanged calls
            // ToString on it to get the text. newName is filled only for renames.
            fileChanges.Columns.Add("message",typeof(StringBuilder));
            fileChanges.Columns.Add("changeType");
            fileChanges.Columns.Add("newName");
        }

        /// <summary>
        /// Keywords are plain substrings of the relative path without extension. Order inside a
        /// list only decides which keyword ends the loop first in set_parent. A short keyword can
        /// also match longer names that belong to other categories.
        /// </summary>
        public void init_list()
        {
            //systemInfo
            systemInfo.Add("systeminfo");

            //Agent
            agent.Add("dcagentinstaller");
            agent.Add("dcagentupgrade");
            agent.Add("dcagentservice");
            agent.Add("dcagentserviceaccess");
            agent.Add("dcagentslotrequest");
            agent.Add("dcagentaccess");

            //Configurations
            configurations.Add("dcfilteraccess");
            configurations.Add("dcconfigaccess");
            configurations.Add("dcconfigondemand");
            // computer and user are short keywords. For example, usbconfig_computer contains
            // computer, so set_parent counts it under Configurations and then under USB
            // Management, and the later check, USB Management, stays as its parent.
            // devaction_computer likewise ends under Device Control.
            configurations.Add("computer");
            configurations.Add("user");
            configurations.Add("dcmsghandler");
            configurations.Add("dcmsghandleraccess");

            //Patch_Management
            patch.Add("devicepatchaccess");
            patch.Add("devicepatchscan");
            patch.Add("dcpatchmgmt");
            patch.Add("drvpatchscan");
            patch.Add("dcdrvmgmt");
            patch.Add("DriverScanList");
            patch.Add("dcpatchinstallaccess");
            patch.Add("dcpatchresmodified");

            //Software_Deployment
            softwareDeployment.Add("dcsoftwaredeployment");
            softwareDeployment.Add("dcswscript");

            //Inventory_Management
            inventory.Add("devicescanaccess");
            inventory.Add("devicescanlogger");
            inventory.Add("InvNotifylogger");
            inventory.Add("dcuninstallsw");
            inventory.Add("dcswmetercollector");
            inventory.Add("dcswmetersummary");

            //USB_Management
            usb.Add("dcusbaccess");
            usb.Add("usbconfig_agentservice");
            usb.Add("usbconfig_computer");
            usb.Add("usbconfig_user");
            usb.Add("dcusbsummaryAccess");
            usb.Add("dcusbsummary");

            //Power_Reports
            powerReports.Add("dcpowerreports");

            //Remote_Control
            remoteControl.Add("dcrds");
            remoteControl.Add("dcrdsservices");
            remoteControl.Add("dcrdsagentwindow");

            //Application_Control
            applicationControl.Add("acpipelogServer");
            applicationControl.Add("dcprocmon");
            applicationControl.Add("Privilager");
            applicationControl.Add("verifytrusted");

            //Device_Control
            deviceControl.Add("ues_agentserviceaccess");
            deviceControl.Add("ues_agentservice");
            deviceControl.Add("ues_AgentTrayIcon");
            deviceControl.Add("ues_deviceaccess");
            deviceControl.Add("devaction_agentservice");
            deviceControl.Add("devaction_computer");
            deviceControl.Add("devaction_user");
            deviceControl.Add("ues_devsummaryAccess");
            deviceControl.Add("ues_devsummary");

            //Endpoint DLP
            endpointDLP.Add("MEDLP");
            endpointDLP.Add("MEEventPost");
            endpointDLP.Add("MEFileProtect");
            endpointDLP.Add("NetFilter");
            endpointDLP.Add("UEMSProcessMonitor");
            endpointDLP.Add("DlpUninstaller");
            // These five keywords sit below the Endpoint DLP group but go into deviceControl, so
            // set_parent files matching logs under Device Control.
            deviceControl.Add("ues_DeviceTempAccess");
            deviceControl.Add("ues_DeviceNotificationAlert");
            deviceControl.Add("ues_faSummary");
            deviceControl.Add("uesFaUser");
            deviceControl.Add("ues_FileShadow");

            //Bitlocker
            bitlocker.Add("ues_BitLockerMgmt");
            bitlocker.Add("ues_EncryptionManager");

            //Browser_Security
            browserSecurity.Add("bmagent");
            browserSecurity.Add("bmagentinstaller");
            browserSecurity.Add("bspagentaccess");

            //endpoint_analytics
            endpointAnalytics.Add("EAagent");
            endpointAnalytics.Add("EAHttpHandler");
            endpointAnalytics.Add("EAReplication");
            endpointAnalytics.Add("EAPerfMon");
            endpointAnalytics.Add("EAScanner");
            endpointAnalytics.Add("EATelemetry");
            endpointAnalytics.Add("EAScore");
            endpointAnalytics.Add("EAEventTracer");
            endpointAnalytics.Add("EADataManager");
            endpointAnalytics.Add("DataQueueLog");
            endpointAnalytics.Add("EAWorkflow");
            endpointAnalytics.Add("EASensor");
            endpointAnalytics.Add("EAEngage");
            endpointAnalytics.Add("EAAlerts");

            //remote office history
            remoteOfficeHistory.Add("dcipscope");

            //On Demand Services
            onDemand.Add("dcondemandaccess");
            onDemand.Add("dcondemandrequest");

        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key, so each key may appear only
        /// once here. The values are global_data strings loaded in the constructor. A log whose
        /// path contains none of these keys keeps its relative path as display name.
        /// </summary>
        public void init_displayNames()
        {
            //System Information
            displayNames.Add("systeminfo", global_data.viewlog_systemInfoNode);

            //Agent
            displayNames.Add("dcagentinstaller", global_data.viewlog_dispname_agentinst);
            displayNames.Add("dcagentservice", global_data.viewlog_dispname_srvexec);
            displayNames.Add("dcagentaccess", global_data.viewlog_dispname_servercon);
            displayNames.Add("dcagentslotrequest", global_data.viewlog_dispname_refreshslot);
            displayNames.Add("dcagentupgrade", global_data.viewlog_dispname_upgrade);
            displayNames.Add("dcagentserviceaccess", global_data.viewlog_dispname_eventnotrec);

            //Configurations
            displayNames.Add("dcfilteraccess", global_data.viewlog_dispname_configfiltstat);
            displayNames.Add("dcconfigaccess", global_data.viewlog_dispname_appconfigstat);
            displayNames.Add("computer", global_data.viewlog_dispname_compconfig);
            displayNames.Add("user", global_data.viewlog_dispname_userconfig);
            displayNames.Add("dcconfigondemand", global_data.viewlog_dispname_immedconfig);
            displayNames.Add("dcmsghandler", global_data.viewlog_dispname_internmsg);
            displayNames.Add("dcmsghandleraccess", global_data.viewlog_dispname_internmsgevent);

            //Patch-Management
            displayNames.Add("devicepatchaccess", global_data.viewlog_dispname_patchevents);
            displayNames.Add("devicepatchscan", global_data.viewlog_dispname_patchdet);
            displayNames.Add("dcpatchmgmt", global_data.viewlog_dispname_patchinst);
            displayNames.Add("drvpatchscan", global_data.viewlog_dispname_driverpatchscan);
            displayNames.Add("dcdrvmgmt", global_data.viewlog_dispname_driverpatchisnt);
            displayNames.Add("DriverScanList", global_data.viewlog_dispname_devdriver);
            displayNames.Add("dcpatchinstallaccess", global_data.viewlog_dispname_patchinstdet);
            displayNames.Add("dcpatchresmodified", global_data.viewlog_dispname_patchscanmod);

            //Software-Deployment
            displayNames.Add("dcsoftwaredeployment", global_data.viewlog_dispname_swinstuninst);
            displayNames.Add("dcswscript", global_data.viewlog_dispname_prepostdepscript);

            //Inventory_Management
            displayNames.Add("devicescanaccess", global_data.viewlog_dispname_invscanevents);
            displayNames.Add("devicescanlogger", global_data.viewlog_dispname_invscandet);
            displayNames.Add("InvNotifylogger", global_data.viewlog_dispname_swinstuninstevents);
            displayNames.Add("dcuninstallsw", global_data.viewlog_dispname_prohibsw);
            displayNames.Add("dcswmetercollector", global_data.viewlog_dispname_swmonitoring);
            displayNames.Add("dcswmetersummary", global_data.viewlog_dispname_swmetsumm);

            //USB-Management
            displayNames.Add("dcusbaccess", global_data.viewlog_dispname_usbaddremevents);
            displayNames.Add("usbconfig_agentservice", global_data.viewlog_dispname_usbaddremeventdet);
            displayNames.Add("usbconfig_computer", global_data.viewlog_dispname_usbcompconfig);
            displayNames.Add("usbconfig_user", global_data.viewlog_dispname_usbuserconfig);
            displayNames.Add("dcusbsummaryAccess", global_data.viewlog_dispname_usbsummstat);
            displayNames.Add("dcusbsummary", global_data.viewlog_dispname_usbsummrep);

            //Power_Reports
            displayNames.Add("dcondemandaccess", global_data.viewlog_dispname_ondemevents);
            displayNames.Add("dcondemandrequest", global_data.viewlog_dispname_notifycscon);
            displayNames.Add("dcpowerreports", global_data.viewlog_dispname_powereveact);

            //Remote_Control
            displayNames.Add("dcrds", global_data.viewlog_dispname_rdsimgdet);
            displayNames.Add("dcrdsservices", global_data.viewlog_dispname_rdssrvdet);
            displayNames.Add("dcrdsagentwindow", global_data.viewlog_dispname_rdsqldet);

            //Application_Control
            displayNames.Add("acpipelogServer", global_data.viewlog_dispname_acpipelogServer);
            displayNames.Add("dcprocmon", global_data.viewlog_dispname_dcprocmon);
            displayNames.Add("Privilager", global_data.viewlog_dispname_Privilager);
            displayNames.Add("verifytrusted", global_data.viewlog_dispname_verifytrusted);

            //device_Control
            displayNames.Add("ues_agentserviceaccess", global_data.viewlog_dispname_ues_agentserviceaccess);
            displayNames.Add("ues_agentservice", global_data.viewlog_dispname_ues_agentservice);
            displayNames.Add("ues_AgentTrayIcon", global_data.viewlog_dispname_ues_AgentTrayIcon);
            displayNames.Add("ues_deviceaccess", global_data.viewlog_dispname_ues_deviceaccess);
            displayNames.Add("devaction_agentservice", global_data.viewlog_dispname_devaction_agentservice);
            displayNames.Add("devaction_computer", global_data.viewlog_dispname_devaction_computer);
            displayNames.Add("devaction_user", global_data.viewlog_dispname_devaction_user);
            displayNames.Add("ues_devsummaryAccess", global_data.viewlog_dispname_ues_devsummaryAccess);
            displayNames.Add("ues_devsummary", global_data.viewlog_dispname_ues_devsummary);

            //Endpoint_DLP
            displayNames.Add("MEDLP", global_data.viewlog_dispname_MEDLP);
            displayNames.Add("MEEventPost", global_data.viewlog_dispname_MEEventPost);
            displayNames.Add("MEFileProtect", global_data.viewlog_dispname_MEFileProtect);
            displayNames.Add("NetFilter", global_data.viewlog_dispname_NetFilter);
            displayNames.Add("UEMSProcessMonitor", global_data.viewlog_dispname_UEMSProcessMonitor);
            displayNames.Add("DlpUninstaller", global_data.viewlog_dispname_DLPUninstaller);
            displayNames.Add("ues_DeviceTempAccess", global_data.viewlog_dispname_ues_DeviceTempAccess);
            displayNames.Add("ues_DeviceNotificationAlert", global_data.viewlog_dispname_ues_DeviceNotificationAlert);
            displayNames.Add("ues_faSummary", global_data.viewlog_dispname_ues_faSummary);
            displayNames.Add("uesFaUser", global_data.viewlog_dispname_uesFaUser);
            displayNames.Add("ues_FileShadow", global_data.viewlog_dispname_ues_FileShadow);

            //Bitlocker
            displayNames.Add("ues_BitLockerMgmt", global_data.viewlog_dispname_ues_BitLockerMgmt);
            displayNames.Add("ues_EncryptionManager", global_data.viewlog_dispname_ues_EncryptionManager);

            displayNames.Add("bspagentaccess", global_data.viewlog_dispname_bspagentaccess);
            displayNames.Add("bmagent", global_data.viewlog_dispname_bmagent);
            displayNames.Add("bmagentinstaller", global_data.viewlog_dispname_bmagentinstaller);


            displayNames.Add("dcipscope", global_data.viewlog_dispname_dcipscope);

            displayNames.Add("EAagent", global_data.viewlog_dispname_eaagent);
            displayNames.Add("EAHttpHandler", global_data.viewlog_dispname_eahttphandler);
            displayNames.Add("EAReplication", global_data.viewlog_dispname_eareplication);
            displayNames.Add("EAPerfMon", global_data.viewlog_dispname_eaperfmon);
            displayNames.Add("EAScanner", global_data.viewlog_dispname_eascanner);
            displayNames.Add("EATelemetry", global_data.viewlog_dispname_eatelemetry);
            displayNames.Add("EAScore", global_data.viewlog_dispname_eascore);
            displayNames.Add("EAEventTracer", global_data.viewlog_dispname_eaeventtracer);
            displayNames.Add("EADataManager", global_data.viewlog_dispname_eadatamanager);
            displayNames.Add("DataQueueLog", global_data.viewlog_dispname_eadataqueue);
            displayNames.Add("EAWorkflow", global_data.viewlog_dispname_eaworkflow);
            displayNames.Add("EASensor", global_data.viewlog_dispname_easensor);
            displayNames.Add("EAEngage", global_data.viewlog_dispname_eaengage);
            displayNames.Add("EAAlerts", global_data.viewlog_dispname_eaalerts);
        }

        /// <summary>
        /// Fills the window: it resets state, scans the folder, runs the pipeline and adds the tree
        /// to grid1. The steps must run in this order. Display names are compared only after
        /// set_displayName has run. Levels are set before init_thirdLevelNodes picks
        /// representatives. display_inUI needs the counts and parents from set_parent.
        /// </summary>
        public void load_fileNames()
        {
            try
            {
                Logger.USERMSG("Initialising View Logs Window..");
                initialise();
                // A missing folder leads to the else branch, which asks the user to choose one.
                if (System.IO.Directory.Exists(agent_troubleshooting_tool.global_data.logFolder_path))
                {
                    Logger.USERMSG("Loading log files..");
                    // AllDirectories returns full paths from every subfolder, so relative paths
                    // such as sub\name become the tags that identify a file in the tree, the popup
                    // and the tabs.
                    string[] fileNames = Directory.GetFiles(agent_troubleshooting_tool.global_data.logFolder_path, "*.log", SearchOption.AllDirectories);
                    foreach(string s in fileNames)
                        file_info.Rows.Add(new object[] { s, null, 0 });
                    // The watcher starts before the tree is built, so changes made while the tree
                    // is being built are queued as well.
                    init_fileSystemWatcher();
                    set_parent();
                    set_displayName();                  
                    identify_fileVersions();
                    init_thirdLevelNodes();
                    display_inUI();
                    Logger.USERMSG("Log files ready to view..");
                }
                else
                {
                    // A button used inline as a link, followed by the localized prompt. Clicking
                    // it runs setDirectoryPath_Click, which calls load_fileNames again with the
                    // chosen folder.
                    Button click = new Button();
                    click.Content = agent_troubleshooting_tool.global_data.clickhere;
                    click.Height = 11;           
                    TextBlock message = new TextBlock();
                    message.Inlines.Add(click);
                    message.Inlines.Add(new Run("   " + agent_troubleshooting_tool.global_data.viewlog_setpath));
                    click.Foreground = System.Windows.Media.Brushes.Blue;
                    click.ToolTip = agent_troubleshooting_tool.global_data.viewlog_setpath_tooltip;
                    click.Click += new System.Windows.RoutedEventHandler(setDirectoryPath_Click);
                    grid1.Children.Add(message);
                }
            }
            catch (UnauthorizedAccessException UAEx)
            {
                // Access failures are logged and shown with the localized texts, while other
                // failures show only the exception message. A failure midway leaves whatever rows
                // and nodes were built up to that point.
                Logger.USERMSG("Access denied to logs folder: " + UAEx.Message);
                System.Windows.MessageBox.Show(global_data.viewlog_accessDeniedMessage, agent_troubleshooting_tool.global_data.viewlog_accessDenied, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            catch (PathTooLongException PathEx)
            {
                System.Windows.MessageBox.Show(PathEx.Message);
            }
            catch (Exception Ex)
            {
                System.Windows.MessageBox.Show(Ex.Message);
            }
        }

        #region file system watcher
        /// <summary>
        /// Watches the same folder tree that load_fileNames scanned, subfolders included, and
        /// routes every event into fileChanges through OnChanged or OnRenamed.
        /// </summary>
        public void init_fileSystemWatcher()
        {
            m_bDirty = false;
            m_bIsWatching = true;

            m_Watcher = new FileSystemWatcher();
            // The filter is *.* rather than *.log, so changes to any file in the folder are
            // queued, not only changes to logs.
            m_Watcher.Filter = "*.*";
            m_Watcher.Path = global_data.logFolder_path;
            m_Watcher.IncludeSubdirectories = true;

            // LastAccess is included, so Changed is also raised when a watched file's last-access
            // time is updated. This is in addition to writes, creations, deletions and renames of
            // files and folders.
            m_Watcher.NotifyFilter = NotifyFilters.FileName |
                                     NotifyFilters.DirectoryName |
                                     NotifyFilters.LastWrite |
                                     NotifyFilters.LastAccess;
            // Created, Changed and Deleted share OnChanged and are told apart later by the
            // changeType column.
            m_Watcher.Changed += new FileSystemEventHandler(OnChanged);
            m_Watcher.Created += new FileSystemEventHandler(OnChanged);
            m_Watcher.Deleted += new FileSystemEventHandler(OnChanged);
            m_Watcher.Renamed += new RenamedEventHandler(OnRenamed);

            // Begin watching.
            m_Watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Runs on a thread-pool thread, so it only queues a row and never touches UI elements. The
        /// text reads as the path, the change type and the time, with the time in the current
        /// culture's default format.
        /// </summary>
        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            sb.Remove(0, sb.Length);
            sb.Append(e.FullPath);
            sb.Append(" ");
            sb.Append(e.ChangeType.ToString());
            sb.Append("    ");
            sb.Append(DateTime.Now.ToString());
            // check becomes 1 when the path already has a row, so only the first event per path is
            // kept until window_stateChanged drains the queue. For example, for a file that is
            // created and then written, the Created row stays and the Changed event is dropped.
            int check = 0;
            lock (fileChangesLock)
            {
                foreach (DataRow row in fileChanges.Rows)
                    if (row["fileName"].ToString() == e.FullPath)
                        check = 1;
                if(check == 0)
                    fileChanges.Rows.Add(e.FullPath, sb, e.ChangeType.ToString());
            }
        }

        /// <summary>
        /// Keyed by the old full path, so a tab that shows the file under its former name can be
        /// found. e.Name is the new name relative to the watched folder; it is stored in newName,
        /// and window_stateChanged combines it with logFolder_path.
        /// </summary>
        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            sb.Remove(0, sb.Length);
            sb.Append(e.OldFullPath);
            sb.Append(" ");
            sb.Append(e.ChangeType.ToString());
            sb.Append(" ");
            sb.Append("to ");
            sb.Append(e.Name);
            sb.Append("    ");
            sb.Append(DateTime.Now.ToString());
            int check = 0;
            // Applies the same one-row-per-path rule as OnChanged, using the old path.
            lock (fileChangesLock)
            {
                foreach (DataRow row in fileChanges.Rows)
                    if (row["fileName"].ToString() == e.OldFullPath)
                        check = 1;
                if (check == 0)
                    fileChanges.Rows.Add(e.OldFullPath, sb, e.ChangeType.ToString(), e.Name);
            }
        }

        #endregion

        /// <summary>
        /// The chosen folder is stored globally with a trailing backslash, because later code
        /// builds paths by plain concatenation of logFolder_path, a tag and .log.
        /// </summary>
        private void setDirectoryPath_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            // Cancelling the dialog leaves the prompt in place and changes nothing.
            if (folderBrowser.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
                  
            agent_troubleshooting_tool.global_data.logFolder_path = folderBrowser.SelectedPath + "\\";
            load_fileNames();
        }

        /// <summary>
        /// Adds category nodes in a fixed order, each only when set_parent counted at least one log
        /// for it, then fills them and puts the tree in grid1.
        /// </summary>
        public void display_inUI()
        {
            treeView1.Name = "treeView1";

            if (systemInfo_logs > 0)
            {
                systemInfoNode.Header = agent_troubleshooting_tool.global_data.viewlog_systemInfoNode;
                systemInfoNode.Name = "System_Information";
                treeView1.Items.Add(systemInfoNode);
            }

            if (agent_logs > 0)
            {
                agentNode.Header = agent_troubleshooting_tool.global_data.viewlog_agentNode;
                agentNode.Name = "Agent";
                treeView1.Items.Add(agentNode);
            }

            if (configurations_logs > 0)
            {
                configNode.Header = agent_troubleshooting_tool.global_data.viewlog_configNode;
                configNode.Name = "Configurations";
                treeView1.Items.Add(configNode);
            }

            if (patch_logs > 0)
            {
                patchNode.Header = agent_troubleshooting_tool.global_data.viewlog_patchNode;
                patchNode.Name = "Patch_Management";
                treeView1.Items.Add(patchNode);
            }

            if (softwareDeployment_logs > 0)
            {
                softwareDeploymentNode.Header = agent_troubleshooting_tool.global_data.viewlog_softwareDeploymentNode;
                softwareDeploymentNode.Name = "Software_Deployment";
                treeView1.Items.Add(softwareDeploymentNode);
            }

            if (inventory_logs > 0)
            {
                inventoryNode.Header = agent_troubleshooting_tool.global_data.viewlog_inventoryNode;
                inventoryNode.Name = "Inventory";
                treeView1.Items.Add(inventoryNode);
            }

            // The USB and Power Reports nodes also need global_data.pmpordc to be 1. Otherwise,
            // rows filed under them are still added to the node by add_SecondLevelNode, but the
            // node is not in the tree, so those rows are not shown.
            if (usb_logs > 0 && agent_troubleshooting_tool.global_data.pmpordc == 1)
            {
                usbNode.Header = agent_troubleshooting_tool.global_data.viewlog_usbNode;
                usbNode.Name = "USB_Management";
                treeView1.Items.Add(usbNode);
            }

            if (powerReport_logs > 0 && agent_troubleshooting_tool.global_data.pmpordc == 1)
            {
                powerReportsNode.Header = agent_troubleshooting_tool.global_data.viewlog_powerReportsNode;
                powerReportsNode.Name = "Power_Reports";
                treeView1.Items.Add(powerReportsNode);
            }

            if (onDemand_logs > 0)
            {
                onDemandNode.Header = agent_troubleshooting_tool.global_data.viewlog_onDemandNode;
                onDemandNode.Name = "On_Demand_Services";
                treeView1.Items.Add(onDemandNode);
            }

            if (endpointDLP_logs > 0)
            {
                endpointDLPNode.Header = agent_troubleshooting_tool.global_data.viewlog_endpointDLP;
                endpointDLPNode.Name = "Endpoint_DLP";
                treeView1.Items.Add(endpointDLPNode);
            }

            if (remoteControl_logs > 0)
            {
                remoteControlNode.Header = agent_troubleshooting_tool.global_data.viewlog_remoteControlNode;
                remoteControlNode.Name = "Remote_Control";
                treeView1.Items.Add(remoteControlNode);
            }
            if (applicationControl_logs > 0)
            {
                applicationControlNode.Header = agent_troubleshooting_tool.global_data.viewlog_appcontrol;
                applicationControlNode.Name = "Application_Control";
                treeView1.Items.Add(applicationControlNode);
            }
            if (deviceControl_logs > 0)
            {
                deviceControlNode.Header = agent_troubleshooting_tool.global_data.viewlog_devcontrol;
                deviceControlNode.Name = "Device_Control";
                treeView1.Items.Add(deviceControlNode);
            }
            if (bitlocker_logs > 0)
            {
                bitlockerNode.Header = agent_troubleshooting_tool.global_data.viewlog_bitlocker;
                bitlockerNode.Name = "Bitlocker";
                treeView1.Items.Add(bitlockerNode);
            }
            if (browserSecurity_logs > 0)
            {
                browserSecurityNode.Header = agent_troubleshooting_tool.global_data.viewlog_browsersec;
                browserSecurityNode.Name = "Browser_Security";
                treeView1.Items.Add(browserSecurityNode);
            }
            if (endpointAnalytics_logs > 0)
            {
                endpointAnalyticsNode.Header = agent_troubleshooting_tool.global_data.viewlog_endpointAnalytics;
                endpointAnalyticsNode.Name = "Endpoint_Analytics";
                treeView1.Items.Add(endpointAnalyticsNode);
            }
            if (remoteofficehistory_logs > 0)
            {
                remoteOfficeHistoryNode.Header = agent_troubleshooting_tool.global_data.viewlog_remoteOffice;
                remoteOfficeHistoryNode.Name = "RemoteOfficeHistory";
                treeView1.Items.Add(remoteOfficeHistoryNode);
            }

            if (others_logs > 0)
            {
                othersNode.Header = agent_troubleshooting_tool.global_data.viewlog_othersNode;
                othersNode.Name = "Others";
                treeView1.Items.Add(othersNode);
            }

            // Group representatives are added first and single files after, so inside each
            // category the expandable entries appear above the plain ones.
            foreach (DataRow row in thirdLevelNodes)
                add_SecondLevelNode(row);

            // Level-3 rows other than the representatives are skipped here and are reached only
            // through the popup.
            foreach (DataRow row in file_info.Rows)
            {
                if ((int)row["level"] != 3)
                    add_SecondLevelNode(row);
            }

            // The tree is added to grid1 without removing earlier children; window_stateChanged
            // clears grid1 before it reloads.
            grid1.Children.Add(treeView1);
        }

        /// <summary>
        /// Creates one tree entry for a file row and hangs it under the category node named by the
        /// row's parent. A level-3 row becomes a text plus an arrow that open the popup of
        /// versions. Any other row becomes a clickable text that opens the file in a tab.
        /// </summary>
        public void add_SecondLevelNode(DataRow row)
        {
            // parent is a string here because set_parent assigns one to every row.
            string parentNode = (string)row["parent"];
            TreeViewItem newNode = new TreeViewItem();
            string fileName_withPath =(string) row["fileName"];
            string fileName = GetRelativePathWithoutExtension(fileName_withPath);
            newNode.FontWeight = FontWeights.Normal;

            if ((int)row["level"] == 3)
            {
                TextBlock expand_text = new TextBlock();
                expand_text.Text = row["displayName"].ToString()+"   ";
                // Group entries carry no context menu handler, so current_tb is set only from
                // single files and popup entries.
                expand_text.ContextMenu = null;
                // Pressing the text fills and opens the popup, and releasing it makes sure the
                // popup is still open.
                expand_text.MouseLeftButtonDown += new MouseButtonEventHandler(textBoxExpand_Click);
                expand_text.MouseLeftButtonUp += new MouseButtonEventHandler(textBoxExpand_Release);
                // The tag is the representative's relative path, and the popup uses it to find
                // the group's versions.
                expand_text.Tag = fileName;
                expand_text.Cursor = Cursors.Hand;

                Image expand_image = new Image();
                expand_image.Tag = fileName;
                // The arrow opens the same popup, anchored at the arrow itself.
                expand_image.Source = new BitmapImage(new Uri(@"/agent_troubleshooting_tool;component/Images/arrow.png", UriKind.Relative));
                expand_image.Height = 5;
                expand_image.Width = 8;
                expand_image.VerticalAlignment = VerticalAlignment.Center;
                expand_image.MouseLeftButtonUp += new MouseButtonEventHandler(expand_Click);
                expand_image.Cursor = Cursors.Hand;

                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                sp.Children.Add(expand_text);
                sp.Children.Add(expand_image);

                newNode.Header = sp;
            }

            else
            {
                TextBlock displayName = new TextBlock();
                displayName.Text = row["displayName"].ToString();
                displayName.Tag = fileName;
                displayName.Cursor = Cursors.Hand;
                // Opening the context menu records this text block in current_tb for
                // notepad_plusClick and ie_Click, and a left click opens the file as a tab.
                displayName.ContextMenuOpening += new ContextMenuEventHandler(tb_ContextMenuOpening);
                displayName.MouseLeftButtonDown += new MouseButtonEventHandler(tb_MouseDown);
                newNode.Header = displayName;
            }

            // The case strings must match the parent values set_parent writes, character for
            // character. A parent with no case falls to default, and the entry is never shown.
            switch (parentNode)                             
            {
                case "System Information":
                    systemInfoNode.Items.Add(newNode);
                    break;

                case "Agent":
                    agentNode.Items.Add(newNode);
                    break;

                case "Configurations":
                    configNode.Items.Add(newNode);
                    break;

                case "Patch Management":
                    patchNode.Items.Add(newNode);
                    break;
  
                case "Endpoint DLP":
                    endpointDLPNode.Items.Add(newNode);
                    break;
   
                case "Software Deployment":
                    softwareDeploymentNode.Items.Add(newNode);
                    break;

                case "Inventory":
                    inventoryNode.Items.Add(newNode);
                    break;

                case "USB Management":
                    usbNode.Items.Add(newNode);
                    break;

                case "On Demand Services":
                    onDemandNode.Items.Add(newNode);
                    break;

                case "Power Reports":
                    powerReportsNode.Items.Add(newNode);
                    break;

                case "Remote Control":
                    remoteControlNode.Items.Add(newNode);
                    break;

                case "Application Control":
                    applicationControlNode.Items.Add(newNode);
                    break;

                case "Device Control":
                    deviceControlNode.Items.Add(newNode);
                    break;

                case "Bitlocker":
                    bitlockerNode.Items.Add(newNode);
                    break;

                case "Browser Security":
                    browserSecurityNode.Items.Add(newNode);
                    break;

                case "DEX Manager Plus":
                    endpointAnalyticsNode.Items.Add(newNode);
                    break;

                case "Remote Office History":
                    remoteOfficeHistoryNode.Items.Add(newNode);
                    break;

                case "Others":
                    othersNode.Items.Add(newNode);
                    break;  
                     
                default:
                    break;
            }
        }

        /// <summary>
        /// Paired with textBoxExpand_Click on mouse-down: if the popup has closed by the time the
        /// button is released, it is opened again.
        /// </summary>
        private void textBoxExpand_Release(object sender, RoutedEventArgs e)
        {
            if (Popup.IsOpen == false)
            {
                Popup.IsOpen = true;
            }
        }

        /// <summary>
        /// Returns true only when every character is an ASCII digit from 0 to 9. The empty string
        /// therefore returns true, and non-ASCII digits return false.
        /// </summary>
        public bool IsDigitsOnly(string str) 
        {
           foreach (char c in str)
           {
             if (c < '0' || c > '9')
               return false;
           }
        
            return true;
        }
 
        /// <summary>
        /// Removes every occurrence of filename2 from filename1 and checks that only digits remain.
        /// For example, dcagent12 against dcagent leaves 12 and gives true. Identical names leave
        /// the empty string and also give true. dcagent_1 leaves _1 and gives false.
        /// </summary>
        public bool fileName_Compare(string filename1, string filename2)
        {
            string filename = filename1.Replace(filename2, "");
            return IsDigitsOnly(filename);
        }

        /// <summary>
        /// Turns a full path into its path relative to logFolder_path with the last extension
        /// removed. This string is the tag that ties tree entries, popup entries, tabs and
        /// tab_fileMap together. For example, folder C:\logs\ and file C:\logs\sub\dcagent.log give
        /// sub\dcagent.
        /// </summary>
        public string GetRelativePathWithoutExtension(string fullPath)
        {
            Uri folderUri = new Uri(AppendSlashIfMissing(global_data.logFolder_path));       // Folder must end in a slash
            Uri fileUri = new Uri(fullPath);
            // Without the trailing separator, Uri would treat the folder's last segment as a file
            // name, and the relative path would start with that folder's name.
            Uri relativeUri = folderUri.MakeRelativeUri(fileUri);
            // MakeRelativeUri yields forward slashes and percent-escapes such as %20 for a space,
            // and both are turned back into a Windows path.
            string relativePath = Uri.UnescapeDataString(relativeUri.ToString().Replace('/', Path.DirectorySeparatorChar));
            // Only the last extension is removed, so a.b.log becomes a.b.
            return Path.ChangeExtension(relativePath, null);
        }

        /// <summary>
        /// Scans the rows in order and returns the display name of the first row whose relative
        /// path equals the tag, or null when none does. With null, no row's display name matches,
        /// so the popup stays empty.
        /// </summary>
        private string groupDisplayName(string tag)
        {
            foreach (DataRow row in file_info.Rows)
                if (GetRelativePathWithoutExtension(row["fileName"].ToString()) == tag)
                    return row["displayName"].ToString();
            return null;
        }

        /// <summary>
        /// Adds the platform separator, a backslash on Windows, only when the path does not already
        /// end with it.
        /// </summary>
        public string AppendSlashIfMissing(string path)
        {
            if(!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                return path + Path.DirectorySeparatorChar;
            else
                return path;
        }

        /// <summary>
        /// Fills the popup with every level-3 row that shares the clicked group's display name, in
        /// file_info order, then opens the popup beside the entry's arrow.
        /// </summary>
        private void textBoxExpand_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The grid is cleared first because it still holds the rows of whichever group was
            // shown last.
            popup_grid.RowDefinitions.Clear();
            popup_grid.Children.Clear();
            TextBlock tb = e.Source as TextBlock;
            List<String> fileNames = new List<String>();
            string groupName = groupDisplayName(tb.Tag.ToString());

            foreach(DataRow row in file_info.Rows)
            {
                string fileName_withPath = row["fileName"].ToString();
                string tempfilename = GetRelativePathWithoutExtension(fileName_withPath);

                // A file is listed when it is a grouped row sharing the display name of the
                // entry whose relative path is the tag, whatever folder it is in.
                if ((int)row["level"] == 3 && row["displayName"].ToString() == groupName)
                    fileNames.Add(tempfilename);
            }

            
            int i = 0;
            foreach (String fileName in fileNames)
            {
                RowDefinition rd = new RowDefinition();
                rd.Height = new GridLength(20);
                popup_grid.RowDefinitions.Add(rd);

                Image image = new Image();
                image.Source = new BitmapImage(new Uri(@"/agent_troubleshooting_tool;component/Images/bullet_icon.png", UriKind.Relative));
                image.Height = 5;
                image.Width = 5;

                TextBlock fileName_tb = new TextBlock();
                fileName_tb.Tag = fileName;
                // Entries are labelled by the localized log word and a zero-based index, not by
                // file name. The Tag keeps the relative path, so clicking an entry opens the right
                // file through tb_MouseDown.
                fileName_tb.Text = agent_troubleshooting_tool.global_data.viewlog_log + " " + i;
                fileName_tb.Cursor = Cursors.Hand;
                fileName_tb.VerticalAlignment = VerticalAlignment.Center;
                fileName_tb.ContextMenuOpening += new ContextMenuEventHandler(tb_ContextMenuOpening);
                fileName_tb.MouseLeftButtonDown += new MouseButtonEventHandler(tb_MouseDown);

                Grid.SetRow(image, i);
                Grid.SetColumn(image, 1);

                popup_grid.Children.Add(image);

                Grid.SetRow(fileName_tb, i);
                Grid.SetColumn(fileName_tb, 2);

                popup_grid.Children.Add(fileName_tb);
                i++;
            }

            // The arrow image is found among the StackPanel children built in add_SecondLevelNode
            // and is used as the popup's placement target.
            Popup.IsOpen = true;
            StackPanel parent = tb.Parent as StackPanel;
            Image arrow = parent.Children.OfType<Image>().FirstOrDefault();
            Popup.PlacementTarget = arrow;
        }

        /// <summary>
        /// Opens the same popup as textBoxExpand_Click, but from the arrow image, which serves as
        /// its own placement target.
        /// </summary>
        private void expand_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            popup_grid.RowDefinitions.Clear();
            popup_grid.Children.Clear();

            FrameworkElement fe = e.Source as FrameworkElement;
            Popup.PlacementTarget = fe;
            List<String> fileNames = new List<String>();
            string groupName = groupDisplayName(fe.Tag.ToString());

            foreach (DataRow row in file_info.Rows)
            {
                string fileName_withPath = row["fileName"].ToString();
                string tempfileName = GetRelativePathWithoutExtension(fileName_withPath);

                if ((int)row["level"] == 3 && row["displayName"].ToString() == groupName)
                    fileNames.Add(tempfileName);
            }

            int i = 0;
            foreach (String fileName in fileNames)
            {
                RowDefinition rd = new RowDefinition();
                rd.Height = new GridLength(20);
                popup_grid.RowDefinitions.Add(rd);

                Image image = new Image();
                image.Source = new BitmapImage(new Uri(@"/agent_troubleshooting_tool;component/Images/bullet_icon.png", UriKind.Relative));
                image.Height = 5;
                image.Width = 5;

                TextBlock fileName_tb = new TextBlock();
                fileName_tb.Tag = fileName;
                fileName_tb.Text = agent_troubleshooting_tool.global_data.viewlog_log + " " + i;
                fileName_tb.Cursor = Cursors.Hand;
                fileName_tb.VerticalAlignment = VerticalAlignment.Center;
                fileName_tb.ContextMenuOpening += new ContextMenuEventHandler(tb_ContextMenuOpening);
                fileName_tb.MouseLeftButtonDown += new MouseButtonEventHandler(tb_MouseDown);

                Grid.SetRow(image, i);
                Grid.SetColumn(image, 1);

                popup_grid.Children.Add(image);

                Grid.SetRow(fileName_tb, i);
                Grid.SetColumn(fileName_tb, 2);

                popup_grid.Children.Add(fileName_tb);
                i++;
            }

            Popup.IsOpen = true;
        }

        /// <summary>
        /// Assigns each row a parent category and level 2, and increments that category's count.
        /// Every category is tested in turn without stopping, so a path that matches several
        /// categories ends with the last matching one as parent, while each matching count grows.
        /// The break inside a loop only stops further keywords of the same category. Rows that
        /// match no keyword go to Others.
        /// </summary>
        public void set_parent()
        { 
            // check records whether any category matched the current row and is reset for each
            // row.
            int check = 0;
            foreach (DataRow row in file_info.Rows)
            {
                check = 0;
                string fileName_withPath = (string)row["fileName"];
                // The whole relative path is matched, folder names included. For example, a log
                // inside a subfolder called user counts under Configurations whatever its file
                // name is.
                var fileName = GetRelativePathWithoutExtension(fileName_withPath);
                //systemInfo
                foreach (string s in systemInfo)
                {
                    // String.Contains is ordinal and case-sensitive, so DriverScanList would not
                    // match driverscanlist.
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "System Information";
                        row["level"] = 2;
                        check = 1;
                        systemInfo_logs += 1;
                        break;
                    }
                }

                //Agent
                foreach (string s in agent)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "Agent";
                        row["level"] = 2;
                        check = 1;
                        agent_logs += 1;
                        break;
                    }
                }

                //Configurations
                foreach (string s in configurations)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "Configurations";
                        row["level"] = 2;
                        check = 1;
                        configurations_logs += 1;
                        break;
                    }
                }


                //Patch_Management
                foreach (string s in patch)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "Patch Management";
                        row["level"] = 2;
                        check = 1;
                        patch_logs += 1;
                        break;
                    }
                }

                //Software_Deployment
                foreach (string s in softwareDeployment)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] ="Software Deployment";
                        row["level"] = 2;
                        check = 1;
                        softwareDeployment_logs += 1;
                        break;
                    }
                }

                //Inventory
                foreach (string s in inventory)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "Inventory";
                        row["level"] = 2;
                        check = 1;
                        inventory_logs += 1;
                        break;
                    }
                }

                //On Demand Services
                foreach (string s in onDemand)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "On Demand Services";
                        row["level"] = 2;
                        check = 1;
                        onDemand_logs += 1;
                        break;
                    }
                }

                //USB Management
                foreach (string s in usb)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "USB Management";
                        row["level"] = 2;
                        check = 1;
                        usb_logs += 1;
                        break;
                    }
                }
   
                //Power reports
                foreach (string s in powerReports)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "Power Reports";
                        row["level"] = 2;
                        check = 1;
                        powerReport_logs += 1;
                        break;
                    }
                }

                //Remote Control
                foreach (string s in remoteControl)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "Remote Control";
                        row["level"] = 2;
                        check = 1;
                        remoteControl_logs += 1;
                        break;
                    }
                }

                //Application Control
                foreach (string s in applicationControl)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "Application Control";
                        row["level"] = 2;
                        check = 1;
                        applicationControl_logs += 1;
                        break;
                    }
                }

                //Device Control
                foreach (string s in deviceControl)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "Device Control";
                        row["level"] = 2;
                        check = 1;
                        deviceControl_logs += 1;
                        break;
                    }
                }

                //Endpoint DLP
                foreach (string s in endpointDLP)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "Endpoint DLP";
                        row["level"] = 2;
                        check = 1;
                        endpointDLP_logs += 1;
                        break;
                    }
                }

                //Bitlocker
                foreach (string s in bitlocker)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "Bitlocker";
                        row["level"] = 2;
                        check = 1;
                        bitlocker_logs += 1;
                        break;
                    }
                }

                //Endpoint Analytics
                foreach (string s in endpointAnalytics)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "DEX Manager Plus";
                        row["level"] = 2;
                        check = 1;
                        endpointAnalytics_logs += 1;
                        break;
                    }
                }
          

                //Browser Security
                foreach (string s in browserSecurity)
                {
                    if (fileName.Contains(s))
                    {
                        row["parent"] = "Browser Security";
                        row["level"] = 2;
                        check = 1;
                        browserSecurity_logs += 1;
                        break;
                    }
                }

                //Remote Office History
                foreach (string s in remoteOfficeHistory)
                {
                    if (fileName.Contains(s))
                    {                        
                        row["parent"] = "Remote Office History";
                        row["level"] = 2;
                        check = 1;
                        remoteofficehistory_logs += 1;
                        break;
                    }
                }

                //others type
                if (check == 0)
                {
                    row["parent"] = "Others";
                    row["level"] = 2;
                    others_logs += 1;
                }
            }
        }

        /// <summary>
        /// Rows with no matching key take their relative path as display name, for example
        /// sub\custom. These names are unique per file, so identify_fileVersions never groups such
        /// rows.
        /// </summary>
        public void set_displayName()
        {
            int check = 0;
            foreach (DataRow row in file_info.Rows)
            {
                check = 0;
                string fileName_withPath = (string)row["fileName"];
                string fileName = GetRelativePathWithoutExtension(fileName_withPath);

                int matchedLength = 0;
                foreach(string key in displayNames.Keys)
                {
                    // There is no break, so when several keys are contained in the name, the
                    // longest one wins. For example, dcagentserviceaccess contains both
                    // dcagentservice and dcagentserviceaccess, and takes the name of the latter.
                    if (fileName.Contains(key) && key.Length > matchedLength)
                    {
                        row["displayName"] = displayNames[key];
                        check = 1;
                        matchedLength = key.Length;
                    }
                }
                if (check == 0)
                    row["displayName"] = fileName;
            }
        }

        /// <summary>
        /// Marks as level 3 every row whose display name is shared with a row of a different path,
        /// by comparing all pairs. For example, dcagentservice.log and dcagentservice1.log both
        /// take the name of dcagentservice, so both become level 3. They later appear as one group
        /// entry with two popup items.
        /// </summary>
        public void identify_fileVersions()
        {
           
            foreach (DataRow row in file_info.Rows)
            {
              // A row already at level 3 is skipped as the outer row, because its partners were
              // marked when the pair was first found.
              if((int)row["level"] != 3)  
                 foreach (DataRow row1 in file_info.Rows)
                    if (row["displayName"].ToString() == row1["displayName"].ToString() && row["fileName"].ToString() != row1["fileName"].ToString())
                    {
                        if((int)row["level"] != 3)
                              row["level"] = 3;
                        if((int)row1["level"] != 3)
                              row1["level"] = 3;
                    }
            }
        }

        /// <summary>
        /// Keeps the first level-3 row for each display name as the one tree entry for that group.
        /// This follows Directory.GetFiles order, and that row's relative path becomes the tag
        /// the popup uses to find the group's versions.
        /// </summary>
        public void init_thirdLevelNodes()
        {
            int i;
            foreach (DataRow row in file_info.Rows)
            {
                i = 0;
                string displayname = row["displayName"].ToString();
                if ((int)row["level"] == 3)
                {
                    // Scans the representatives chosen so far; i becomes 1 when this display name
                    // already has one.
                    foreach (DataRow row1 in thirdLevelNodes)
                    {
                        if (row1["displayName"].ToString() == displayname)
                        {
                            i = 1;
                        }
                    }
                    if(i == 0)
                        thirdLevelNodes.Add(row);
                }
            }
        }


        /// <summary>
        /// Emptying the grid on close releases the entries of the group just shown; both expand
        /// handlers also clear the grid before filling it.
        /// </summary>
        private void Popup_Closed(object sender, EventArgs e)
        {
            popup_grid.RowDefinitions.Clear();
            popup_grid.Children.Clear();
        }



        /// <summary>
        /// Runs before the context menu appears, so the menu's actions see the text block it was
        /// opened on.
        /// </summary>
        private void tb_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            current_tb = e.Source as TextBlock;
        }

        /// <summary>
        /// Opens the clicked tree or popup entry as a tab. The full path is rebuilt as
        /// logFolder_path, the relative tag and .log, which needs logFolder_path to end with a
        /// separator.
        /// </summary>
        private void tb_MouseDown(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBlock tb = e.Source as TextBlock;
            string filePath = global_data.logFolder_path + tb.Tag + ".log";

            // tabItems is a plain List that raises no change notifications. DataContext is
            // therefore cleared and set again around the change, so the tab control rebinds and
            // shows the new tab.
            tabDynamic.DataContext = null;
            TabItem newTab = AddTabItem(filePath);
            tabDynamic.DataContext = tabItems;

            // AddTabItem returns null when the file is already open, after it has selected that
            // tab itself.
            if (newTab != null)
                tabDynamic.SelectedItem = newTab;
        }

        /// <summary>
        /// Shows the event source in a message box, then opens a tab from the TreeViewItem's Tag
        /// the same way tb_MouseDown does.
        /// </summary>
        private void fileNode_MouseDown(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.MessageBox.Show(e.Source.ToString());
            TreeViewItem tvi = e.Source as TreeViewItem;
            string filePath = global_data.logFolder_path + tvi.Tag + ".log";

            tabDynamic.DataContext = null;
            TabItem newTab = AddTabItem(filePath);
            tabDynamic.DataContext = tabItems;

            if (newTab != null)
                tabDynamic.SelectedItem = newTab;
        }

        /// <summary>
        /// Reads the whole file line by line. FileShare.ReadWrite lets it open a log that another
        /// process still has open for writing. ReadLine drops the line breaks, so the lines are
        /// joined with nothing between them, and an empty file returns null.
        /// </summary>
        public string read_file( string fileName)
        {           
            FileStream fStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            StreamReader oRead = new StreamReader(fStream);
            String input = null;           
            while (oRead.EndOfStream == false)
                input += oRead.ReadLine();
            oRead.Close();
            fStream.Close();

            return input;
        }

        /// <summary>
        /// Creates the "+" tab with the tag add. It is the first item added to tabItems, and new
        /// tabs are inserted before it, so it stays last.
        /// </summary>
        public void init_tab()
        {
            tabAdd = new TabItem();
            tabAdd.Header = "+";
            tabAdd.Tag = "add";
            tabItems.Add(tabAdd);
        }

        /// <summary>
        /// Adds a placeholder tab named after the current count and inserts it before the "+" tab.
        /// The "+" tab must already be present: with an empty list, count - 1 is -1 and Insert
        /// throws.
        /// </summary>
        private TabItem AddTabItem()
        {
            int count = tabItems.Count;
            TabItem newTab = new TabItem();
            newTab.Header = String.Format("Tab {0}", count);
            newTab.Tag = String.Format("tab{0}", count);
            newTab.HeaderTemplate = tabDynamic.FindResource("TabHeader") as DataTemplate;
            tabItems.Insert(count - 1, newTab);
            return newTab;
        }

        /// <summary>
        /// Opens a file as a tab, or selects its tab and returns null if one is already open. The
        /// new tab's tag is the relative path without extension, its header is the file name and
        /// its tooltip is the full path.
        /// </summary>
        private TabItem AddTabItem(string fileName_withPath)
        {
            // The "+" tab is created lazily with the first file tab, and again after every tab has
            // been closed.
            if (tabItems.Count == 0)
                init_tab();
            int check=0;
            string curretnFileName = System.IO.Path.GetFileName(fileName_withPath);
            string fileName = GetRelativePathWithoutExtension(fileName_withPath);
            // A match on tag means the same relative path is already open, so no second tab or map
            // entry is made.
            for ( check=0; check<tabItems.Count; check ++)
            {
                if (fileName == tabItems[check].Tag.ToString())
                {
                    tabDynamic.SelectedItem = tabItems[check];                  
                    return null;
                }
            }

            int count = tabItems.Count;
            TabItem newTab = new TabItem();
            newTab.Header = curretnFileName;
            newTab.Tag = fileName;
            newTab.HeaderTemplate = tabDynamic.FindResource("TabHeader") as DataTemplate;
            newTab.ToolTip = fileName_withPath;
            
            FlowDocumentReader fdreader = new FlowDocumentReader();
            Paragraph p= new Paragraph();

            string userFileData = null;
            if (File.Exists(fileName_withPath))
            {
                // Opened with FileShare.ReadWrite so that logs still being written by another
                // process can be read.
                Stream s = File.Open(fileName_withPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader sr = null;
                // systeminfo.log is decoded with Encoding.Default, the platform's default
                // encoding. All other logs use StreamReader's default of UTF-8 with
                // byte-order-mark detection.
                if (curretnFileName == "systeminfo.log")
                {
                    sr = new StreamReader(s, System.Text.Encoding.Default);
                }
                else
                {
                    sr = new StreamReader(s);
                }
                userFileData = sr.ReadToEnd();
                sr.Close();
                s.Close();
            }

            p.Inlines.Add(userFileData);
            FlowDocument fd = new FlowDocument(p);
            fdreader.Document = fd;
            // Scroll mode shows the log as one continuous page, and the zoom starts 10 above the
            // reader's minimum.
            fdreader.ViewingMode = FlowDocumentReaderViewingMode.Scroll;
            fdreader.Zoom = fdreader.MinZoom + 10;
            newTab.Content = fdreader;

            // Keyed by tag, the relative path without extension, which is unique among open
            // tabs, so two logs with the same name in different subfolders get separate entries.
            tab_fileMap.Add(newTab.Tag.ToString(), fileName_withPath);

            // count - 1 is the index of the "+" tab, so the new tab lands right before it.
            tabItems.Insert(count - 1, newTab);

            return newTab;
        }

        /// <summary>
        /// Runs the same open-and-select flow as Open_Click, started by releasing the mouse on the
        /// "+" tab.
        /// </summary>
        private void tabAdd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string fileName = Open();
            if (fileName != null)
            {
                tabDynamic.DataContext = null;
                TabItem newTab = AddTabItem(fileName);
                tabDynamic.DataContext = tabItems;

                if(newTab!=null)
                     tabDynamic.SelectedItem = newTab;
            }
        }

        /// <summary>
        /// Returns the picked file's path, or null in three cases: global_data.isSystemProcess is
        /// set, the dialog is cancelled, or installation_path does not occur in the file's full
        /// path.
        /// </summary>
        private string Open()
        {
            if (global_data.isSystemProcess)
            {
                System.Windows.MessageBox.Show("Operation not supported!");
                return null;
            }

            // installation_path is joined with logs by plain concatenation, so it is expected to
            // end with a separator.
            openWork.InitialDirectory = agent_troubleshooting_tool.global_data.installation_path+"logs";
            openWork.Filter = "Log Files (.log)|*.log";
            openWork.CheckFileExists = true;
            bool? open = openWork.ShowDialog();

            if (open == true && open != null)
            {
                string file_path = Path.GetFullPath(openWork.FileName);
                // GetFullPath first collapses segments such as .., and the file is then accepted
                // when installation_path occurs anywhere in its full path, ignoring case. For
                // example, with C:\Agent\ as installation path, a pick of C:\Agent\logs\x.log
                // gives index 0 and is accepted.
                bool containPath = file_path.IndexOf(agent_troubleshooting_tool.global_data.installation_path, StringComparison.OrdinalIgnoreCase) >= 0;
                
                if (containPath)
                {
                    return openWork.FileName; 
                }
                else
                {
                    System.Windows.MessageBox.Show("Access Denied!");
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Selecting the "+" tab is how the user asks to open a file from here.
        /// </summary>
        private void tabDynamic_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabItem tab = tabDynamic.SelectedItem as TabItem;

            if (tab == null)
                return;

            if (tab.Equals(tabAdd))
            {

                string fileName = Open();
                if (fileName != null)
                {
                    tabDynamic.DataContext = null;
                    TabItem newTab = AddTabItem(fileName);
                    tabDynamic.DataContext = tabItems;

                    if (newTab != null)
                    {
                        // Selecting the new tab raises this handler again, but that tab is not
                        // tabAdd, so the handler returns without further action.
                        tabDynamic.SelectedItem = newTab;
                    }
                }
                else 
                {
                    // On cancel, the selection moves to the item just before "+", which is the
                    // last file tab.
                    int n = tabDynamic.Items.Count - 2;
                    TabItem oldTab = tabDynamic.Items[n] as TabItem;
                    tabDynamic.SelectedItem = oldTab;
                }
            }

        }

        /// <summary>
        /// Handles the close button in a tab header. CommandParameter carries the tab's tag, so the
        /// tab is found by tag, removed from tabItems and tab_fileMap, and the selection is then
        /// restored.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            string currentTab_Name = (sender as Button).CommandParameter.ToString();
            TabItem delete_tab=null;


            foreach (TabItem item in tabDynamic.Items)
            {
                if (item.Tag.ToString() == currentTab_Name)
                    delete_tab = item;
            }
            

            if (delete_tab != null)
            {
                TabItem SelectItem = tabDynamic.SelectedItem as TabItem;
                tabDynamic.DataContext = null;
                tabItems.Remove(delete_tab);
                tab_fileMap.Remove(delete_tab.Tag.ToString());
                // If only the "+" tab remains, it is removed too and no tabs are left; AddTabItem
                // recreates it with the next file.
                if (tabItems.Count == 1)
                {
                    tabItems.Clear();
                    tabDynamic.DataContext = tabItems;
                }
                else
                {
                    tabDynamic.DataContext = tabItems;

                    // The previously selected tab stays selected unless it was the one closed, in
                    // which case the first tab is chosen. Index 0 is a file tab here, because "+"
                    // is last and more than one tab remains.
                    if (SelectItem == null || SelectItem.Equals(delete_tab))
                        SelectItem = tabItems[0];
                    tabDynamic.SelectedItem = SelectItem;
                }
            }
        }


        //Copy & Select All Functionlity//

        private void CommonCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The copy and select-all commands are always enabled.
            e.CanExecute = true;
        }

        /// <summary>
        /// Copies the selected text of the active tab's reader to the clipboard.
        /// </summary>
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            TabItem ti = (TabItem)tabDynamic.SelectedItem;
            FlowDocumentReader fdreader = (ti.Content as FlowDocumentReader);
            TextSelection ts = fdreader.Selection;
            string userSelection = ts.Text;
            System.Windows.Clipboard.SetText(userSelection);
        }

       

        /// <summary>
        /// Ctrl+P is swallowed so the reader's print shortcut does not run. The modifier test is an
        /// exact match, so Ctrl+Shift+P is not caught.
        /// </summary>
        private void FlowDocumentReader_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.P)
                e.Handled = true;
        }


        /// <summary>
        /// Opens a log through the dialog. Any exception from the dialog or the file read is shown
        /// as a message.
        /// </summary>
        private void Open_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                string fileName = Open();
                if (fileName != null)
                {
                    tabDynamic.DataContext = null;
                    TabItem newTab = AddTabItem(fileName);
                    tabDynamic.DataContext = tabItems;

                    if (newTab != null)
                        tabDynamic.SelectedItem = newTab;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Looks up the path by the selected tab's tag in tab_fileMap and replaces the document
        /// with the current file content.
        /// </summary>
        private void Reload_Click(object sender, RoutedEventArgs e)
        {
            // The file is re-read with FileShare.ReadWrite, as AddTabItem does. The tab's header,
            // tag and map entry stay as they are, and only the document is replaced.
            if (tabItems.Count > 0)
            {
                TabItem ti = (TabItem)tabDynamic.SelectedItem;
                string tabName = ti.Tag.ToString();
                string fileName = tab_fileMap[tabName];
                FlowDocumentReader fdreader = ti.Content as FlowDocumentReader;

                Paragraph p = new Paragraph();
                string userFileData = null;
                if (File.Exists(fileName))
                {
                    Stream s = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    StreamReader sr = new StreamReader(s);
                    userFileData = sr.ReadToEnd();
                    sr.Close();
                    s.Close();
                }
                p.Inlines.Add(userFileData);
                FlowDocument fd = new FlowDocument(p);
                fdreader.Document = fd;
            }
        }

        /// <summary>
        /// Re-reads the file into the open tab whose tag equals filePath's relative path, and does
        /// nothing when no tab has that tag. SingleOrDefault relies on tags being unique among open
        /// tabs, which AddTabItem keeps.
        /// </summary>
        public void Reload_file(string filePath)
        {
            string tempName = Path.GetFileName(filePath);
            string currentTab_Name = GetRelativePathWithoutExtension(filePath);
           
            var tab = (from TabItem i
                      in tabDynamic.Items.Cast<TabItem>()
                      where i.Tag.Equals(currentTab_Name) 
                      select i).SingleOrDefault();

            if (tab != null)
            {
                TabItem newItem = tab as TabItem;
                FlowDocumentReader fdreader = newItem.Content as FlowDocumentReader;

                Paragraph p = new Paragraph();
                string userFileData = null;
                if (File.Exists(filePath))
                {
                    Stream s = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    StreamReader sr = new StreamReader(s);
                    userFileData = sr.ReadToEnd();
                    sr.Close();
                    s.Close();
                }
                p.Inlines.Add(userFileData);
                FlowDocument fd = new FlowDocument(p);
                fdreader.Document = fd;
                newItem.Header = tempName;
                newItem.Tag = currentTab_Name;
            }
        }

        /// <summary>
        /// Closes the selected tab with the same removal and reselection rules as btnDelete_Click.
        /// </summary>
        private void Close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            TabItem currentTab = (TabItem)tabDynamic.SelectedItem;
            string currentTab_Name = currentTab.Tag.ToString();

            // Looks the tab up again by its tag among tabDynamic.Items.
            var item = (from TabItem i
                       in tabDynamic.Items.Cast<TabItem>()
                       where i.Tag.Equals(currentTab_Name) 
                       select i).SingleOrDefault();

            if (item != null)
            {
                TabItem delete_tab = item as TabItem;
                TabItem SelectItem = tabDynamic.SelectedItem as TabItem;
                tabDynamic.DataContext = null;
                tabItems.Remove(delete_tab);
                tab_fileMap.Remove(delete_tab.Tag.ToString());
                if (tabItems.Count == 1)
                {
                    tabItems.Clear();
                    tabDynamic.DataContext = tabItems;
                }
                else
                {
                    tabDynamic.DataContext = tabItems;

                    if (SelectItem == null || SelectItem.Equals(delete_tab))
                        SelectItem = tabItems[0];
                    tabDynamic.SelectedItem = SelectItem;
                }
            }
        }
        
        /// <summary>
        /// After a Yes, every tab goes, the "+" tab included, and tab_fileMap is emptied;
        /// AddTabItem recreates "+" with the next file.
        /// </summary>
        private void CloseAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (tabItems.Count > 0)
            {
                if (System.Windows.MessageBox.Show(string.Format(agent_troubleshooting_tool.global_data.viewlog_msgbox_closefileques + " "), agent_troubleshooting_tool.global_data.viewlog_msgbox_closefile, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    tabDynamic.DataContext = null;
                    tabItems.RemoveRange(0, tabItems.Count);
                    tab_fileMap.Clear();
                    tabDynamic.DataContext = tabItems;
                }
            }
        }

        /// <summary>
        /// Selects the whole document of the active tab so that Copy_Click can copy all of it.
        /// </summary>
        private void SelectAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            TabItem ti = (TabItem)tabDynamic.SelectedItem;
            FlowDocumentReader fdreader = (ti.Content as FlowDocumentReader);
            TextPointer tpstart = fdreader.Document.ContentStart;
            TextPointer tpend = fdreader.Document.ContentEnd;
            fdreader.Selection.Select(tpstart, tpend);
        }

        /// <summary>
        /// Starts the external editor by executable name, passing the active tab's full path from
        /// tab_fileMap in quotes so a path with spaces stays one argument. If the program cannot be
        /// started, the exception message is shown.
        /// </summary>
        private void runNotepadplusplus_Click(object sender, RoutedEventArgs e)
        {
            if (tabItems.Count > 0)
            {
                TabItem ti = (TabItem)tabDynamic.SelectedItem;
                string tabName = ti.Tag.ToString();
                string fileName = tab_fileMap[tabName];
                try
                {
                    Process.Start("notepad++.exe", "\"" + fileName + "\"");
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Works like runNotepadplusplus_Click but starts the browser executable named in the call.
        /// </summary>
        private void runIE_Click(object sender, RoutedEventArgs e)
        {
            if (tabItems.Count > 0)
            {
                TabItem ti = (TabItem)tabDynamic.SelectedItem;
                string tabName = ti.Tag.ToString();
                string fileName = tab_fileMap[tabName];
                try
                {
                    Process.Start("iexplore.exe", "\"" + fileName + "\"");
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Context-menu action on a tree or popup entry. The path is rebuilt from logFolder_path
        /// and the tag of current_tb, quoted, and handed to the external editor.
        /// </summary>
        private void notepad_plusClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (current_tb != null)
                {
                    string fileName = "\"" + global_data.logFolder_path + current_tb.Tag + ".log\"";
                    Process.Start("notepad++.exe", fileName);

                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Works like notepad_plusClick, starting the browser executable instead.
        /// </summary>
        private void ie_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (current_tb != null)
                {
                    string fileName = "\"" + global_data.logFolder_path + current_tb.Tag + ".log\"";
                    Process.Start("iexplore.exe", fileName);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs on every window state change. Queued folder changes are handled only when the
        /// window is normal or maximized, so while it is minimized they keep accumulating.
        /// </summary>
        public void window_stateChanged()
        {
            if ((WindowState == WindowState.Maximized) || (WindowState == WindowState.Normal))
            {
                DataTable pending;
                // The queue is copied and emptied under the lock, and the copy is processed
                // outside it, so watcher threads are not held up by the message boxes below.
                // Events that arrive in the meantime wait for the next restore.
                lock (fileChangesLock)
                {
                    pending = fileChanges.Copy();
                    fileChanges.Rows.Clear();
                }
                if (pending.Rows.Count > 0)
                {
                    foreach (DataRow row in pending.Rows)
                    {
                        // A created file can change the tree, so the user is asked whether to
                        // rebuild it. Yes clears grid1 and calls load_fileNames, which also
                        // recreates fileChanges and the watcher. Each Created row asks separately.
                        if (row["changeType"].ToString() == "Created")
                        {
                            string messageBoxText = row["message"].ToString() + System.Environment.NewLine + System.Environment.NewLine + global_data.viewlog_msgbox_reloadlogques;
                            if (System.Windows.MessageBox.Show(messageBoxText, global_data.viewlog_msgbox_filecreated, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                grid1.Children.Clear();
                                load_fileNames();
                            }
                        }
                        else
                        {
                            // Other changes are offered only for files that have an open tab,
                            // found by relative path.
                            string fileName_withPath = row["fileName"].ToString();
                            string fileName = GetRelativePathWithoutExtension(fileName_withPath);
                            TabItem currentTab = null;
                            foreach (TabItem item in tabDynamic.Items)
                            {
                                if (item.Tag.ToString() == fileName)
                                    currentTab = item;
                            }
                            if (currentTab != null)
                            {
                                string messageBoxText = row["message"].ToString() + System.Environment.NewLine + System.Environment.NewLine + global_data.viewlog_msgbox_reloadques;
                                if (System.Windows.MessageBox.Show(messageBoxText, global_data.viewlog_msgbox_filechanged, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    // For a rename, the new full path is built from logFolder_path
                                    // and the stored new name; other changes re-read the same
                                    // path.
                                    if (row["changeType"].ToString() == "Renamed")
                                        Reload_file(Path.Combine(global_data.logFolder_path, row["newName"].ToString()));
                                    else
                                        Reload_file(fileName_withPath);
                                }
                            }
                        }
                    }                    
                }
            }
        }
    }
}
