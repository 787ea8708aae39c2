/*
 * Holds the tool's shared process-wide state as public static fields of the partial class
 * global_data. This includes scan result tables, status flags, cached query results, help links,
 * icon URIs, colour strings and a large set of display strings. No logic runs here except field
 * initializers. GetSC_enabled and GetProductType are each called once during type initialization.
 * Several link fields then choose between two links based on the isCloud value that the
 * declaration order has already produced. Most text fields start as string.Empty and most object
 * references start as null, so readers must accept those defaults until other code assigns real
 * values. Every field is public, static and mutable, so all pages and scan routines read and
 * change the same values. dataTableLock is the only synchronization object declared here.
 */
using System;
using System.Collections.Generic;

namespace agent_troubleshooting_tool
{
    static partial class global_data
    {
        /// <summary>
        /// An int rather than an enum, so the compiler does not restrict which values it may hold.
        /// 0 is what every reader sees before any assignment, so any check against it has to treat
        /// 0 as a possible starting state.
        /// </summary>
        public static int CurrentServCertType = 0; //needed to check scope of management in the winservice function.
        /// <summary>
        /// Computed by calling GetSC_enabled during type initialization, which happens once, before
        /// the first use of any global_data member. If that call throws, the runtime wraps the
        /// failure in a TypeInitializationException, and every later access to any field of this
        /// class fails the same way. The value is not recomputed afterwards; it changes only if
        /// code assigns it.
        /// </summary>
        public static bool SC_Enabled = GetSC_enabled();
        /// <summary>
        /// SC_ServerCN and SC_DSCN start as empty strings rather than null, so comparisons and
        /// concatenations on them work before they are filled. An empty value is the only sign that
        /// no name has been stored yet.
        /// </summary>
        public static string SC_ServerCN = "";
        public static string SC_DSCN = "";
        /// <summary>
        /// Defaults to false, so any check made before this is set behaves as if the tool is not
        /// running in the system session.
        /// </summary>
        public static bool IsATTinSystemSession = false; // determines to know whether agt is executed in system session.
        /// <summary>
        /// Set once from GetProductType during type initialization. Field initializers within one
        /// file run in textual order, so this field must stay above the link fields that test
        /// isCloud == 0. If it were moved below them, those tests would read the int default 0 and
        /// always choose their first link. Only 0 is special: if GetProductType returns 1 or 2, for
        /// example, every ternary below takes its second branch.
        /// </summary>
        public static int isCloud = GetProductType(); // to display product specific URLs.
        /// <summary>
        /// Null until a language is assigned. Reading a property of it, such as IetfLanguageTag,
        /// while it is still null throws NullReferenceException, so code that sets window direction
        /// from it must allow for the unset case.
        /// </summary>
        public static System.Windows.Markup.XmlLanguage applicationLang = null; //specifies language for setting window.direction
        /// <summary>
        /// Each scanDataTable is created in its initializer, so these references are non-null from
        /// first use and readers need no null checks. If a field is later replaced with a new
        /// instance, any code that cached the old reference keeps looking at the old table.
        /// </summary>
        public static scanDataTable sys_info = new scanDataTable();
        /// <summary>
        /// These tables are shared by every thread that uses global_data. dataTableLock further
        /// down is the single lock object declared in this class. Concurrent access to a table is
        /// coordinated only as far as every reader and writer takes the same lock.
        /// </summary>
        public static scanDataTable dc_http = new scanDataTable();
        public static scanDataTable tcp_nsclient = new scanDataTable();
        public static scanDataTable rds_dataTable = new scanDataTable();
        public static scanDataTable dist_http = new scanDataTable();
        public static scanDataTable ad_data = new scanDataTable();
        public static scanDataTable wmi_info = new scanDataTable();
        public static scanDataTable image_info = new scanDataTable();
        public static scanDataTable reg_image_info = new scanDataTable();
        public static scanDataTable crash_info = new scanDataTable();
        public static scanDataTable process_info = new scanDataTable();
        public static scanDataTable proxy_info = new scanDataTable();
        public static scanDataTable agent_info = new scanDataTable();
        public static scanDataTable service_status = new scanDataTable();
        public static scanDataTable distserver_info = new scanDataTable();
        public static scanDataTable repl_info = new scanDataTable();
        public static scanDataTable firewall_info = new scanDataTable();
        public static scanDataTable ecserver_info = new scanDataTable();
        /// <summary>
        /// firewall_status, dist_isavailable, ad_isavailable and proxy_isenabled start as null, not
        /// string.Empty. Callers must handle null (never set) separately before calling string
        /// methods on them.
        /// </summary>
        public static string firewall_status = null;
        public static string dist_isavailable = null;
        public static string ad_isavailable = null;
        public static string proxy_isenabled = null;
        /// <summary>
        /// Created empty at startup. List&lt;string&gt; keeps insertion order and allows
        /// duplicates, so adding the same process name twice leaves two entries.
        /// </summary>
        public static List<string> processes = new List<string>();
        /// <summary>
        /// Uses the default string comparer, so keys match case-sensitively and ordinally. Add
        /// throws ArgumentException on a repeated key, while assigning through the indexer
        /// overwrites the old value.
        /// </summary>
        public static Dictionary<string, int> treeview_icons = new Dictionary<string, int>();
        /// <summary>
        /// Same key rules as treeview_icons. Reading a key that was never stored through the
        /// indexer throws KeyNotFoundException, so lookups of a component that may be absent need
        /// TryGetValue or ContainsKey.
        /// </summary>
        public static Dictionary<string, int> rescanning_components = new Dictionary<string, int>();
        /// <summary>
        /// errors and warnings each map a string key to one message string. A second entry for the
        /// same key either throws (Add) or replaces the first (indexer), so each key holds at most
        /// one message.
        /// </summary>
        public static Dictionary<string, string> errors = new Dictionary<string, string>();
        public static Dictionary<string, string> warnings = new Dictionary<string, string>();

        /// <summary>
        /// These four hold references typed as plain object, so users must cast them back to a
        /// concrete type. A wrong cast throws InvalidCastException at run time instead of failing
        /// to compile. All four start null.
        /// </summary>
        public static object scanning_content = null;
        public static object scanning_image_content = null;
        public static object log_viewer = null;
        public static object result_summary = null;
        /// <summary>
        /// Typed references to page instances, each null until an instance is stored. Because there
        /// is one static reference per page type, every caller reaches the same page object, and
        /// storing it here keeps that object alive for as long as the field points at it.
        /// </summary>
        public static scanning_imageview scanning_image_obj = null;
        public static scanning scanning_text_obj = null;
        public static view_logs log_viewer_obj = null;
        public static details result_summary_obj = null;
        public static connectivity_rds rds_page_obj = null;

        /// <summary>
        /// cmdArgs and commandLineArgs are both null by default. Null is the state before any
        /// assignment and is distinct from an empty string, so a check for "no arguments" has to
        /// cover both.
        /// </summary>
        public static string cmdArgs = null;
        /// <summary>
        /// Defaults to the literal "agent". Comparisons with == are ordinal and case-sensitive, so
        /// a value such as "Agent" would not match.
        /// </summary>
        public static string component_in_check = "agent"; // Added to know which component is under scan
        public static string commandLineArgs = null; // whether command line arguments
        public static bool force_TS = false; // force option in windows-services
        /// <summary>
        /// Defaults to true, so the skip is in effect from startup and stays so unless some code
        /// sets this to false.
        /// </summary>
        public static bool Skip_AD_query = true; // skip current-user & current machine
        /// <summary>
        /// Null until content is recorded. Null means nothing has been stored, which is different
        /// from an empty string.
        /// </summary>
        public static string main_frame_content = null;
        /// <summary>
        /// is_started, is_stopped and is_completed are string flags, not bool, and each starts as
        /// "no". Tests against them compare text exactly, so any other spelling or casing counts as
        /// a different state.
        /// </summary>
        public static string is_started = "no";
        public static string is_stopped = "no";
        public static string is_completed = "no";
        /// <summary>
        /// Defaults to true. Nothing here inspects the OS version, so the flag reads true until
        /// some code sets it to false.
        /// </summary>
        public static bool isRDSSupported = true; // true if OS version is not 2008 R2 or XP or Windows 2003
        /// <summary>
        /// gv_agent_path and gv_DS_path start as string.Empty, which marks the not-yet-known state.
        /// Passing an empty path to Path.Combine with a file name returns just the file name, for
        /// example Path.Combine("", "a.log") gives "a.log". That result is relative to the current
        /// working directory, not to any install folder.
        /// </summary>
        public static string gv_agent_path = string.Empty;

        public static string gv_DS_path = string.Empty;

        /// <summary>
        /// Starts false, so nothing gated on this flag is logged until code sets it to true.
        /// </summary>
        public static bool enable_logging = false;
        /// <summary>
        /// The six json_ fields start null and are plain strings. Nothing here parses or validates
        /// their content, and null means no value has been stored for that entry.
        /// </summary>
        public static string json_current_user = null;
        public static string json_current_user_OU = null;
        public static string json_current_user_Grp = null;
        public static string json_machine = null;
        public static string json_machine_OU = null;
        public static string json_machine_Grp = null;
        public static string gproxy_passsword = string.Empty;
        /// <summary>
        /// ns_last_Access, ad_connectivity and is_WGUser all start false, so before any check runs
        /// they read the same as a negative result.
        /// </summary>
        public static bool ns_last_Access = false;
        public static bool ad_connectivity = false;
        public static bool is_WGUser = false;
        /// <summary>
        /// Null until a reason is recorded. An empty string and null are separate states, so
        /// display code must handle both.
        /// </summary>
        public static string ad_failed_reason = null;
        /// <summary>
        /// Starts as an empty string rather than null. An empty naming context is the only marker
        /// that none has been read yet.
        /// </summary>
        public static string defaultNamingContext = "";
        /// <summary>
        /// Held as a string, not a DateTime, so no date parsing or validation happens here; null
        /// means no scan time has been stored.
        /// </summary>
        public static string last_scan_time = null;
        /// <summary>
        /// Defaults to false, so the non-JSON path applies unless code switches this on.
        /// </summary>
        public static bool IsLoadFromJson = false;
        public static bool IsUpdateSummary = true; // to set whether summary update is required or not, set to false on click of reload 
        public static bool idlecheck = false;
        public static bool isMultipleIp = false;
        /// <summary>
        /// An int that starts at 600. Taken as seconds, 600 / 60 gives the ten minutes named beside
        /// it, so any code counting down must use one-second steps for that to hold.
        /// </summary>
        public static int idlecheck_timerem = 600; // idlecheck_timerem is set to 10 mins 
        /// <summary>
        /// Null until a status string is stored. It is kept separate from the bool idlecheck above,
        /// so the two can disagree if only one of them is updated.
        /// </summary>
        public static string ns_idlecheck_status = null;
        public static bool pingEnable = false;
        public static bool Is_Msp = false;
        /// <summary>
        /// IsCSRPresent, IsAuthTokenPresent and IsDSAuthTokenPresent default to true, so an item
        /// counts as present until a check sets its flag to false. Code that reads them before any
        /// check runs gets the positive answer.
        /// </summary>
        public static bool IsCSRPresent = true;
        public static bool IsAuthTokenPresent = true;
        public static bool IsDSAuthTokenPresent = true;
        /// <summary>
        /// Four pairs follow, one for each prefix DC, DS, RDS and NS, each made of a bool and a
        /// uint level that starts at 0. The level is unsigned, so in the default unchecked context
        /// decrementing it below 0 wraps to uint.MaxValue (4294967295) rather than going negative.
        /// </summary>
        public static bool DCDisplayAuthParamBannerLock = false;
        public static uint DCAuthParamBannerErrorLevel = 0;
        public static bool DSDisplayAuthParamBannerLock = false;
        public static uint DSAuthParamBannerErrorLevel = 0;
        public static bool RDSDisplayAuthParamBannerLock = false;
        public static uint RDSAuthParamBannerErrorLevel = 0;
        public static bool NSDisplayAuthParamBannerLock = false;
        public static uint NSAuthParamBannerErrorLevel = 0;
        /// <summary>
        /// A plain static bool with no volatile modifier or lock. Under the .NET memory model, a
        /// value written on one thread is not guaranteed to be seen at once by another thread that
        /// reads it in a loop.
        /// </summary>
        public static bool IsAgentAlreadyTriggered = false;
        /// <summary>
        /// Unsigned and 0 by default. The same wrap-around as for the level fields above applies if
        /// it is decremented past 0.
        /// </summary>
        public static uint InitiateRecoveryScan = 0;
        //KB links
        public static string dcServer_readKB = (isCloud == 0) ? "https://docs.vendor.example/products/desktop-central/agent-communication-failed.html" : "https://docs.vendor.example/products/desktop-central/help/domains-required-for-agent-communication.html#DCODEE";
        /// <summary>
        /// Unlike the links that test isCloud, this field and most of the link fields below are
        /// fixed strings that do not depend on the product type.
        /// </summary>
        public static string distServer_readKB = "http://docs.vendor.example/products/desktop-central/desktop-central-server-not-reachable.html";
        /// <summary>
        /// Chosen once at type initialization: isCloud == 0 gives the first link, and any other
        /// value gives the second. Because this is a field initializer, changing isCloud later does
        /// not update it; the field would have to be reassigned explicitly.
        /// </summary>
        public static string pmp_Server_readKB = (isCloud == 0) ? "https://docs.vendor.example/products/desktop-central/agent-communication-failed.html" : "https://docs.vendor.example/patch-management/help/domains-required-for-agent-communication.html#PMPODEE";
        public static string vmp_Server_readKB = "https://docs.vendor.example/patch-management/knowledge-base/server-not-reachable.html";
        public static string ues_Server_readKB = "https://docs.vendor.example/patch-management/knowledge-base/server-not-reachable.html";
        public static string acp_Server_readKB = "https://docs.vendor.example/application-control/knowledge-base/server-not-reachable.html";
        public static string dlp_Server_readKB = "https://docs.vendor.example/endpoint-dlp/knowledge-base/server-not-reachable.html";
        public static string dcp_Server_readKB = "https://docs.vendor.example/patch-management/knowledge-base/server-not-reachable.html";
        public static string pmp_distServer_readKB = "https://docs.vendor.example/patch-management/knowledge-base/server-not-reachable.html";
        public static string vmp_distServer_readKB = "https://docs.vendor.example/patch-management/knowledge-base/server-not-reachable.html";
        public static string acp_distServer_readKB = "https://docs.vendor.example/application-control/knowledge-base/server-not-reachable.html";
        public static string dlp_distServer_readKB = "https://docs.vendor.example/endpoint-dlp/knowledge-base/server-not-reachable.html";
        public static string ues_distServer_readKB = "https://docs.vendor.example/patch-management/knowledge-base/server-not-reachable.html";
        public static string dcp_distServer_readKB = "https://docs.vendor.example/patch-management/knowledge-base/server-not-reachable.html";
        /// <summary>
        /// Makes the same two-way choice on isCloud as the server links above. When isCloud is 0,
        /// the first branch holds exactly the same text as distServer_readKB, so the two fields
        /// give identical links.
        /// </summary>
        public static string ns_readKB = (isCloud == 0) ? "http://docs.vendor.example/products/desktop-central/desktop-central-server-not-reachable.html" : "https://docs.vendor.example/products/desktop-central/help/domains-required-for-agent-communication.html#DCODEE";
        public static string rds_readKB = "https://docs.vendor.example/products/desktop-central/help/rds-gateway-communication-failure.html";
        /// <summary>
        /// Follows the same isCloud rule and is fixed at type initialization. The vmp_, ues_, acp_,
        /// dlp_ and dcp_ variants that follow are constant strings.
        /// </summary>
        public static string pmp_ns_readKB = (isCloud == 0) ? "https://docs.vendor.example/patch-management/knowledge-base/server-not-reachable.html" : "https://docs.vendor.example/patch-management/help/domains-required-for-agent-communication.html#PMPODEE";
        public static string vmp_ns_readKB = "https://docs.vendor.example/patch-management/knowledge-base/server-not-reachable.html";
        public static string ues_ns_readKB = "https://docs.vendor.example/patch-management/knowledge-base/server-not-reachable.html";
        public static string acp_ns_readKB = "https://docs.vendor.example/application-control/knowledge-base/server-not-reachable.html";
        public static string dlp_ns_readKB = "https://docs.vendor.example/endpoint-dlp/knowledge-base/server-not-reachable.html";
        public static string dcp_ns_readKB = "https://docs.vendor.example/patch-management/knowledge-base/server-not-reachable.html";
        /// <summary>
        /// The os_image links vary by product prefix. Several prefixes (pmp, vmp, ues, dcp) hold
        /// exactly the same text as os_image_readKB itself, so changing one of them does not change
        /// the others.
        /// </summary>
        public static string os_image_readKB = "https://docs.vendor.example/products/desktop-central/preinstalling-desktop-central-agent-image-in-os-how-to.html";
        public static string pmp_os_image_readKB = "https://docs.vendor.example/products/desktop-central/preinstalling-desktop-central-agent-image-in-os-how-to.html";
        public static string vmp_os_image_readKB = "https://docs.vendor.example/products/desktop-central/preinstalling-desktop-central-agent-image-in-os-how-to.html";
        public static string ues_os_image_readKB = "https://docs.vendor.example/products/desktop-central/preinstalling-desktop-central-agent-image-in-os-how-to.html";
        public static string acp_os_image_readKB = "https://docs.vendor.example/application-control/knowledge-base/acp-agent-detected-as-image.html";
        public static string dlp_os_image_readKB = "https://docs.vendor.example/endpoint-dlp/knowledge-base/agent-detected-as-image.html";
        public static string dcp_os_image_readKB = "https://docs.vendor.example/products/desktop-central/preinstalling-desktop-central-agent-image-in-os-how-to.html";
        /// <summary>
        /// wmi_readKB and agent_readKB have no isCloud variant, so they are the same for every
        /// product type.
        /// </summary>
        public static string wmi_readKB = "https://docs.vendor.example/products/desktop-central/inventory_asset_scan_locked.html";
        public static string agent_readKB = "http://docs.vendor.example/products/desktop-central/scope-of-management-how-to.html#som-how-to2";
        public static string pmp_agent_readKB = "http://docs.vendor.example/patch-management/how-to/scope-of-management.html#install";
        public static string vmp_agent_readKB = "http://docs.vendor.example/patch-management/how-to/scope-of-management.html#install";
        public static string ues_agent_readKB = "http://docs.vendor.example/patch-management/how-to/scope-of-management.html#install";
        public static string acp_agent_readKB = "http://docs.vendor.example/application-control/how-to/scope-of-management.html#install";
        public static string dlp_agent_readKB = "https://docs.vendor.example/endpoint-dlp/how-to/scope-of-management.html#install";
        public static string dcp_agent_readKB = "https://docs.vendor.example/device-control/help/scope-of-management.html";
        /// <summary>
        /// Two system-requirements links, one for each of the pmp and dc prefixes. Both are fixed
        /// strings set when the class initializes.
        /// </summary>
        public static string pmp_agent_sysReqKb = "https://docs.vendor.example/patch-management/system-requirements.html#PMPODEE";
        public static string dc_agent_sysReqKb = "https://docs.vendor.example/products/desktop-central/cloud/desktop-central-cloud-system-requirements.html";
        /// <summary>
        /// sendLogs_link and sendPMPLogs_link follow the isCloud rule: 0 selects the first link and
        /// anything else selects the second. The other send-logs links below are fixed strings.
        /// </summary>
        public static string sendLogs_link = (isCloud == 0) ? "http://docs.vendor.example/products/desktop-central/logs-how-to.html#logs" : "https://docs.vendor.example/products/desktop-central/how-to/cloud-upload-logs.html#DCODEE";
        public static string sendPMPLogs_link = (isCloud == 0) ? "https://docs.vendor.example/patch-management/how-to/upload-logs.html" : "https://docs.vendor.example/patch-management/how-to/cloud-upload-logs.html#PMPODEE";
        public static string sendVMPLogs_link = "\u00A0https://docs.vendor.example/vulnerability-management/how-to/upload-logs.html";
        public static string sendUESLogs_link = "\u00A0https://docs.vendor.example/vulnerability-management/how-to/upload-logs.html";
        public static string sendACPLogs_link = "\u00A0https://docs.vendor.example/application-control/how-to/upload-logs.html";
        public static string sendDLPLogs_link = "https://docs.vendor.example/endpoint-dlp/how-to/upload-logs.html";
        public static string sendDCPLogs_link = " https://docs.vendor.example/device-control/how-to/upload-logs.html";

        //KB article displays
        public static bool is_dcServer_readKB = false;
        /// <summary>
        /// is_distServer_readKB and the other is_*_readKB flags all start false, so no
        /// knowledge-base display is flagged until code sets one of them to true.
        /// </summary>
        public static bool is_distServer_readKB = false;
        public static bool is_ns_readKB = false;
        public static bool is_rds_readKB = false;
        public static bool is_os_image_readKB = false;
        public static bool is_wmi_readKB = false;

        //icons                
        public static Uri success_icon = new Uri("/agent_troubleshooting_tool;component/Images/success_icon.png", UriKind.Relative);
        /// <summary>
        /// Relative pack-style URIs of the form /assembly;component/path, which WPF resolves to
        /// resources compiled into the named assembly. UriKind.Relative is needed because the
        /// string has no scheme; the Uri constructor would throw UriFormatException if told to
        /// treat it as absolute. Renaming an image file or the assembly breaks these at run time,
        /// not at compile time.
        /// </summary>
        public static Uri failed_icon = new Uri("/agent_troubleshooting_tool;component/Images/failed_icon.png", UriKind.Relative);
        public static Uri success_smallIcon = new Uri("/agent_troubleshooting_tool;component/Images/success_smallIcon.png", UriKind.Relative);
        public static Uri failed_smallIcon = new Uri("/agent_troubleshooting_tool;component/Images/failed_smallIcon.png", UriKind.Relative);
        public static Uri warning_icon = new Uri("/agent_troubleshooting_tool;component/Images/warning.png", UriKind.Relative);
        public static Uri warning_smallIcon = new Uri("/agent_troubleshooting_tool;component/Images/warning_smallIcon.png", UriKind.Relative);
        /// <summary>
        /// Like every icon here, this Uri is created once at type initialization and shared. Uri
        /// instances are immutable, so all pages can use the same one.
        /// </summary>
        public static Uri diagnosis_completeIcon = new Uri("/agent_troubleshooting_tool;component/Images/Diagnosis-Completed.png", UriKind.Relative);
        public static Uri diagnosis_incompleteIcon = new Uri("/agent_troubleshooting_tool;component/Images/Diagnosis-Incomplete.png", UriKind.Relative);
        public static Uri close_icon = new Uri("/agent_troubleshooting_tool;component/Images/close_icon.png", UriKind.Relative);

        ///icon status
        public static bool if_crash = false; // to indicate crash in agent 
        /// <summary>
        /// dc_dnsWarning and dist_dnsWarning hold the loopback result, and ifChecked_dcDNS and
        /// ifChecked_distDNS below also default to false. A warning flag reading false cannot tell
        /// a clean result from a check that has not run, unless the matching ifChecked_ flag is
        /// tested as well.
        /// </summary>
        public static bool dc_dnsWarning = false; //indicates DNS returning Loopback address
        public static bool dist_dnsWarning = false; //indicates DNS returning Loopback address
        public static bool ifChecked_dcDNS = false;
        public static bool ifChecked_distDNS = false;
        /// <summary>
        /// The single lock object in this class. lock statements exclude each other only when they
        /// use the same instance, so this field must keep one object for the life of the process. A
        /// new object here would let a thread that locked the old one run at the same time as one
        /// that locks the new one.
        /// </summary>
        public static object dataTableLock = new object();

        ////color codes
        public static string warning_topColour = "#faf6d9";
        /// <summary>
        /// Colour strings in #RRGGBB form, six hex digits with no alpha part, which WPF treats as
        /// fully opaque. The warning_ and error_ sets each supply a top, a bottom and a border
        /// colour.
        /// </summary>
        public static string warning_bottomColour = "#f8f2c6";
        public static string warning_borderColour = "#f6f2cf";
        public static string error_topColour = "#ffe5e5";
        public static string error_bottomColour = "#f8d5d5";
        public static string error_borderColour = "#ffe4de";

        ////select process
        public static bool isSystemProcess = false; // to check if process id is checked and takes user to respective component home
        /// <summary>
        /// Uses eight hex digits in #AARRGGBB form, where the leading FF is the alpha byte (255,
        /// fully opaque). The six-digit colours above get the same opacity by default.
        /// </summary>
        public static string button_selectedColour = "#FF6BAEEC";
        //Parsing variables 
        public static string isDSRouteEnabled = string.Empty;
        /// <summary>
        /// This one declaration creates thirteen static string fields, all starting as
        /// string.Empty. Because they are static, there is one shared set for the whole process.
        /// Two parses running at once write into the same fields, and values left by one parse stay
        /// visible until the next parse overwrites them.
        /// </summary>
        public static string parameters = string.Empty, value = string.Empty, dn = string.Empty, IP = string.Empty, protocol = string.Empty, port = string.Empty, status = string.Empty, remarks = string.Empty, knownledge_base = string.Empty, item = string.Empty, srvname = string.Empty, procname = string.Empty, pid = string.Empty;
        
        //Resolve comandLine Rescan
        public static string btn_rescan = string.Empty;
        /// <summary>
        /// btn_rescanonly and the rest of this group are display strings that start as
        /// string.Empty. Code that concatenates or measures them therefore works before they are
        /// filled, but the result is blank text.
        /// </summary>
        public static string btn_rescanonly = string.Empty;
        public static string btn_rescan_tooltip = string.Empty;
        public static string kbarticle = string.Empty;
        public static string rdsKbArticle = string.Empty;
        public static string LearnMore = string.Empty;
        public static string readkb_tooltip = string.Empty;
        public static string readkb = string.Empty;
        public static string closemb_tooltip = string.Empty;
        public static string scanincomplete = string.Empty;
        public static string refer = string.Empty;
        public static string toresolve = string.Empty;
        public static string notavail = string.Empty;
        public static string clickhere = string.Empty;
        
        ///Prod_Name
        public static string dc = string.Empty;
        /// <summary>
        /// These short product strings and the longer gd_*_name strings below all begin empty. A
        /// message built from them before assignment just has the name missing, with no exception.
        /// </summary>
        public static string pmp = string.Empty;
        public static string vmp = string.Empty;
        public static string acp = string.Empty;
        public static string ues = string.Empty;
        public static string dlp = string.Empty;
        public static string dcp = string.Empty;
        public static string rpp = string.Empty;
        public static string mpp = string.Empty;
        public static string epp = string.Empty;
        public static string ea = string.Empty;
        /// <summary>
        /// The gd_*_name fields parallel the short strings above, but they also include ns, ds, rds
        /// and rap entries that have no short counterpart.
        /// </summary>
        public static string gd_dc_name = string.Empty;
        public static string gd_pmp_name = string.Empty;
        public static string gd_vmp_name = string.Empty;
        public static string gd_rap_name = string.Empty;
        public static string gd_acp_name = string.Empty;
        public static string gd_dlp_name = string.Empty;
        public static string gd_ues_name = string.Empty;
        public static string gd_dcp_name = string.Empty;
        public static string gd_ns_name = string.Empty;
        public static string gd_ds_name = string.Empty;
        public static string gd_rds_name = string.Empty;
        public static string gd_rpp_name = string.Empty;
        public static string gd_mpp_name = string.Empty;
        public static string gd_epp_name = string.Empty;
        public static string gd_ea_name = string.Empty;
        
        ////Current Active Directory i18n
        public static string cad_textBlock1 = string.Empty;
        /// <summary>
        /// The cad_ group begins empty. Because string.Empty is used instead of null, concatenating
        /// these into messages never throws, but an entry that was never filled yields blank text
        /// without any warning.
        /// </summary>
        public static string cad_textBlock3 = string.Empty;
        public static string cad_Domain_Controller = string.Empty;
        public static string cad_notAvail = string.Empty;
        public static string cad_current_user = string.Empty;
        public static string cad_current_machine = string.Empty;
        public static string cad_textBlock2_wguser = string.Empty;
        public static string cad_textBlock2_adnulldata = string.Empty;
        public static string cad_textBlock2_scanADcon = string.Empty;
        public static string cad_unabletoreach = string.Empty;
        public static string cad_adconnection = string.Empty;
        public static string cad_failreason = string.Empty;
        
        ///// Connecting to domain controllers i18n
        public static string cdc_textBlock1_dc = string.Empty;
        /// <summary>
        /// Per-product text sets share a naming pattern: textBlock1, textBlock3 and textBlock5 with
        /// a product suffix. The same suffixes recur in other per-product groups below, but not
        /// every group has every suffix; start_, for example, has no rap entry.
        /// </summary>
        public static string cdc_textBlock3_dc = string.Empty;
        public static string cdc_textBlock5_dc = string.Empty;
        public static string cdc_textBlock1_pmp = string.Empty;
        public static string cdc_textBlock3_pmp = string.Empty;
        public static string cdc_textBlock1_rap = string.Empty;
        public static string cdc_textBlock3_rap = string.Empty;
        public static string cdc_textBlock5_rap = string.Empty;
        public static string cdc_textBlock5_pmp = string.Empty;
        public static string cdc_textBlock1_vmp = string.Empty;
        public static string cdc_textBlock3_vmp = string.Empty;
        public static string cdc_textBlock5_vmp = string.Empty;
        public static string cdc_textBlock1_ues = string.Empty;
        public static string cdc_textBlock3_ues = string.Empty;
        public static string cdc_textBlock5_ues = string.Empty;
        public static string cdc_textBlock1_acp = string.Empty;
        public static string cdc_textBlock3_acp = string.Empty;
        public static string cdc_textBlock5_acp = string.Empty;
        public static string cdc_textBlock1_dlp = string.Empty;
        public static string cdc_textBlock3_dlp = string.Empty;
        public static string cdc_textBlock5_dlp = string.Empty;
        public static string cdc_textBlock1_dcp = string.Empty;
        public static string cdc_textBlock3_dcp = string.Empty;
        public static string cdc_textBlock5_dcp = string.Empty;
        public static string cdc_textBlock1_rpp = string.Empty;
        public static string cdc_textBlock3_rpp = string.Empty;
        public static string cdc_textBlock5_rpp = string.Empty;
        public static string cdc_textBlock1_mpp = string.Empty;
        public static string cdc_textBlock3_mpp = string.Empty;
        public static string cdc_textBlock5_mpp = string.Empty;
        public static string cdc_textBlock1_epp = string.Empty;
        public static string cdc_textBlock3_epp = string.Empty;
        public static string cdc_textBlock5_epp = string.Empty;
        public static string cdc_textBlock1_ea = string.Empty;
        public static string cdc_textBlock3_ea = string.Empty;
        public static string cdc_textBlock5_ea = string.Empty;
        /// <summary>
        /// Unlike the textBlock1/3/5 strings above, cdc_textBlock4 and the cdc_resolve entries are
        /// not paired in sets of three per product; each cdc_resolve entry is a single string per
        /// suffix.
        /// </summary>
        public static string cdc_textBlock4 = string.Empty;
        public static string cdc_dcinfo_isavailable = string.Empty;
        public static string cdc_resolvedc = string.Empty;
        public static string cdc_resolvepmp = string.Empty;
        public static string cdc_resolvevmp = string.Empty;
        public static string cdc_resolveues = string.Empty;
        public static string cdc_resolveacp = string.Empty;
        public static string cdc_resolvedlp = string.Empty;
        public static string cdc_resolvedcp = string.Empty;
        public static string cdc_resolverpp = string.Empty;
        public static string cdc_resolvempp = string.Empty;
        public static string cdc_resolveepp = string.Empty;
        public static string cdc_resolveea = string.Empty;
        /// <summary>
        /// The cdc_datagrid_ strings start empty like the rest of the group, so anything displayed
        /// from them before assignment is blank.
        /// </summary>
        public static string cdc_datagrid_lastaccess = string.Empty;
        public static string cdc_datagrid_servername = string.Empty;
        public static string cdc_datagrid_serverIP = string.Empty;
        public static string cdc_datagrid_secIP = string.Empty;
        public static string cdc_datagrid_flatname = string.Empty;
        public static string cdc_datagrid_protocol = string.Empty;
        public static string cdc_datagrid_secureport = string.Empty;
        public static string cdc_datagrid_port = string.Empty;
        public static string cdc_datagrid_dsIP = string.Empty;
        public static string cdc_datagrid_dslastaccess = string.Empty;
        public static string cdc_datagrid_serverlocale = string.Empty;
        public static string cdc_datagrid_securecommfail = string.Empty;
        //// Contacting Distribution servers i18n
        public static string cds_textBlock1 = string.Empty;
        /// <summary>
        /// cds_textBlock1 comes first, then one cds_textBlock2_ string for each product suffix. rap
        /// has no entry in this group, unlike the cdc_ group above.
        /// </summary>
        public static string cds_textBlock2_dc = string.Empty;
        public static string cds_textBlock2_pmp = string.Empty;
        public static string cds_textBlock2_vmp = string.Empty;
        public static string cds_textBlock2_acp = string.Empty;
        public static string cds_textBlock2_dlp = string.Empty;
        public static string cds_textBlock2_ues = string.Empty;
        public static string cds_textBlock2_dcp = string.Empty;
        public static string cds_textBlock2_rpp = string.Empty;
        public static string cds_textBlock2_mpp = string.Empty;
        public static string cds_textBlock2_epp = string.Empty;
        public static string cds_textBlock2_ea = string.Empty;
        public static string cds_textBlock3 = string.Empty;
        public static string cds_textBlock4 = string.Empty;
        /// <summary>
        /// Two separate availability strings, notenable and rescan, rather than one. Text that
        /// depends on the distribution-server state has to pick the right one explicitly.
        /// </summary>
        public static string cds_distinfo_isavailable_notenable = string.Empty;
        public static string cds_distinfo_isavailable_rescan = string.Empty;
        public static string cds_resolve = string.Empty;
        public static string cds_datagrid_lastaccess = string.Empty;
        public static string cds_datagrid_flatname = string.Empty;
        public static string cds_datagrid_IP = string.Empty;
        public static string cds_datagrid_name = string.Empty;
        public static string cds_datagrid_port = string.Empty;
        public static string cds_datagrid_protocol = string.Empty;
        public static string cds_datagrid_secIP = string.Empty;
        public static string cds_datagrid_secureport = string.Empty;
        //// Contacting Notification servers i18n
        public static string cns_textBlock1 = string.Empty;
        /// <summary>
        /// The notification-server group has only four strings and no per-product variants, unlike
        /// the groups above.
        /// </summary>
        public static string cns_textBlock3 = string.Empty;
        public static string cns_textBlock2 = string.Empty;
        public static string cns_resolve = string.Empty;
        //// RDS connectivity i18n
        public static string rds_textBlock1 = string.Empty;
        /// <summary>
        /// Three RDS strings with no product suffix; they all start empty, like every other text
        /// group.
        /// </summary>
        public static string rds_textBlock2 = string.Empty;
        public static string rds_textBlock3 = string.Empty;
        //// Content retrieval i18n
        public static string cc_textBlock1 = string.Empty;
        /// <summary>
        /// The retrieval text is split into line1 and line2 strings rather than one, so the
        /// displayed wording depends on how the two are joined.
        /// </summary>
        public static string cc_textBlock3_line1 = string.Empty;
        public static string cc_textBlock3_line2 = string.Empty;
        public static string cc_retinfo = string.Empty;
        public static string cc_swrep = string.Empty;
        public static string cc_nsclient = string.Empty;
        public static string cc_usbrep = string.Empty;
        public static string cc_invmgmt = string.Empty;
        public static string cc_patchmgmt = string.Empty;
        /// <summary>
        /// One cc_warning_msg_ string per content area (sw, ns, usb, inv, patch), matching the cc_
        /// area labels just above.
        /// </summary>
        public static string cc_warning_msg_sw = string.Empty;
        public static string cc_warning_msg_ns = string.Empty;
        public static string cc_warning_msg_usb = string.Empty;
        public static string cc_warning_msg_inv = string.Empty;
        public static string cc_warning_msg_patch = string.Empty;
        public static string cc_sendlogs = string.Empty;
        public static string cc_contactdc = string.Empty;
        ////details.xaml i18n
        public static string details_sysinfo = string.Empty;
        /// <summary>
        /// Section titles. The *_dtcb entries come one per product suffix, and this group includes
        /// a rap entry even though cds_ and start_ do not.
        /// </summary>
        public static string details_agent_identity = string.Empty;
        public static string details_conn = string.Empty;
        public static string details_proxydet = string.Empty;
        public static string details_dc_dtcb = string.Empty;
        public static string details_rap_dtcb = string.Empty;
        public static string details_pmp_dtcb = string.Empty;
        public static string details_vmp_dtcb = string.Empty;
        public static string details_acp_dtcb = string.Empty;
        public static string details_dlp_dtcb = string.Empty;
        public static string details_ues_dtcb = string.Empty;
        public static string details_dcp_dtcb = string.Empty;
        public static string details_rpp_dtcb = string.Empty;
        public static string details_mpp_dtcb = string.Empty;
        public static string details_epp_dtcb = string.Empty;
        public static string details_ea_dtcb = string.Empty;
        public static string details_ds = string.Empty;
        public static string details_ns = string.Empty;
        public static string details_rds = string.Empty;
        public static string details_wmi_name = string.Empty;
        public static string details_active_directory = string.Empty;
        public static string details_svcstat = string.Empty;
        public static string details_procinfo = string.Empty;
        public static string details_scrty = string.Empty;
        public static string details_fw = string.Empty;
        public static string details_agent_binaries = string.Empty;
        /// <summary>
        /// The fw_textBlock2_ variants cover enabled, policy type, disabled, service-stopped and
        /// status-retrieval cases. The fw_datagrid_ strings label individual entries; all of them
        /// start empty.
        /// </summary>
        public static string fw_textBlock1 = string.Empty;
        public static string fw_textBlock3 = string.Empty;
        public static string fw_textBlock2_enabled = string.Empty;
        public static string fw_textBlock2_plcytype = string.Empty;
        public static string fw_textBlock2_disabled = string.Empty;
        public static string fw_textBlock2_srvstopped = string.Empty;
        public static string fw_textBlock2_retstat = string.Empty;
        public static string fw_datagrid_echoreq = string.Empty;
        public static string fw_datagrid_maskreq = string.Empty;
        public static string fw_datagrid_routerreq = string.Empty;
        public static string fw_datagrid_destunreach = string.Empty;
        public static string fw_datagrid_packbig = string.Empty;
        public static string fw_datagrid_srcqnch = string.Empty;
        public static string fw_datagrid_timeexceed = string.Empty;
        public static string fw_datagrid_paramprob = string.Empty;
        public static string fw_datagrid_redirect = string.Empty;
        public static string fw_datagrid_exceptnotallowed = string.Empty;
        public static string fw_datagrid_fwplcytype = string.Empty;
        public static string fw_datagrid_notificationdisabled = string.Empty;
        public static string fw_datagrid_numauthapp = string.Empty;
        public static string fw_datagrid_numsrv = string.Empty;
        public static string fw_datagrid_rmtadminen = string.Empty;
        //// Custom msgbox textvalues
        public static string mw_textBlock1 = string.Empty;
        /// <summary>
        /// The mw_textBlock numbers skip (1, 2, 4, 6, 8), so these names do not form a continuous
        /// sequence; look up each one by its exact name.
        /// </summary>
        public static string mw_textBlock2 = string.Empty;
        public static string mw_textBlock4 = string.Empty;
        public static string mw_textBlock6 = string.Empty;
        public static string mw_textBlock8 = string.Empty;
        public static string mw_home = string.Empty;
        public static string mw_home_tooltip = string.Empty;
        public static string mw_ts1 = string.Empty;
        public static string mw_ts2 = string.Empty;
        public static string mw_ts_tooltip = string.Empty;
        public static string mw_logs1 = string.Empty;
        public static string mw_logs2 = string.Empty;
        public static string mw_logs_tooltip = string.Empty;
        public static string mw_export = string.Empty;
        public static string mw_export_tooltip = string.Empty;
        public static string mw_msgbox_anotherinst = string.Empty;
        /// <summary>
        /// The incomplete-scan message is split into two strings, scanincom1 and scanincom2, so it
        /// is shown in full only if both have been filled.
        /// </summary>
        public static string mw_msgbox_scanincom1 = string.Empty;
        public static string mw_msgbox_scanincom2 = string.Empty;

        ////OS as image i18n
        public static string osid_textBlock1 = string.Empty;
        /// <summary>
        /// osid_ strings start empty. The osid_datagrid_ entries label the image-related values,
        /// one string each.
        /// </summary>
        public static string osid_textBlock3 = string.Empty;
        public static string osid_textBlock2_notimg = string.Empty;
        public static string osid_retinfo = string.Empty;
        public static string osid_imgref = string.Empty;
        public static string osid_resolve = string.Empty;
        public static string osid_datagrid_name = string.Empty;
        public static string osid_datagrid_lastbootuptime = string.Empty;
        public static string osid_datagrid_installdate = string.Empty;
        public static string osid_datagrid_id = string.Empty;
        public static string osid_datagrid_uuid = string.Empty;
        public static string osid_datagrid_wmicon = string.Empty;
        public static string osid_datagrid_imgcom = string.Empty;

        ///// Process status i18n
        public static string procstat_textBlock1 = string.Empty;
        /// <summary>
        /// One procstat_textBlock3_ string per product suffix, including rap. These sit between the
        /// shared textBlock1 and textBlock2 strings.
        /// </summary>
        public static string procstat_textBlock3_dc = string.Empty;
        public static string procstat_textBlock3_rap = string.Empty;
        public static string procstat_textBlock3_pmp = string.Empty;
        public static string procstat_textBlock3_vmp = string.Empty;
        public static string procstat_textBlock3_acp = string.Empty;
        public static string procstat_textBlock3_dlp = string.Empty;
        public static string procstat_textBlock3_ues = string.Empty;
        public static string procstat_textBlock3_dcp = string.Empty;
        public static string procstat_textBlock3_rpp = string.Empty;
        public static string procstat_textBlock3_mpp = string.Empty;
        public static string procstat_textBlock3_epp = string.Empty;
        public static string procstat_textBlock3_ea = string.Empty;
        public static string procstat_textBlock2_retstat = string.Empty;
        public static string procstat_textBlock2_nodcproc = string.Empty;
        /////proxy config i18n
        public static string proxy_textBlock1 = string.Empty;
        /// <summary>
        /// In this group the rpp, mpp, epp and ea entries are declared after the proxy_datagrid_
        /// strings, not beside the other suffixes. That order has no effect here, because each
        /// initializer is just string.Empty.
        /// </summary>
        public static string proxy_textBlock3_dc = string.Empty;
        public static string proxy_textBlock3_pmp = string.Empty;
        public static string proxy_textBlock3_rap = string.Empty;
        public static string proxy_textBlock3_vmp = string.Empty;
        public static string proxy_textBlock3_acp = string.Empty;
        public static string proxy_textBlock3_dlp = string.Empty;
        public static string proxy_textBlock3_ues = string.Empty;
        public static string proxy_textBlock3_dcp = string.Empty;
        public static string proxy_textBlock2 = string.Empty;
        public static string proxy_textBlock2_notenable = string.Empty;
        public static string proxy_datagrid_bypass = string.Empty;
        public static string proxy_datagrid_username = string.Empty;
        public static string proxy_datagrid_enable = string.Empty;
        public static string proxy_datagrid_password = string.Empty;
        public static string proxy_datagrid_server = string.Empty;
        public static string proxy_textBlock3_rpp = string.Empty;
        public static string proxy_textBlock3_mpp = string.Empty;
        public static string proxy_textBlock3_epp = string.Empty;
        public static string proxy_textBlock3_ea = string.Empty;
        //// scanning.xaml & scanning_imageview.xaml&home.xaml i18n
        public static string scanning_btn_stop = string.Empty;
        /// <summary>
        /// The scanning_btn_ strings provide three forms for errors and for warnings: a none form,
        /// a singular form and a plural form (noerrs, err, errs and nowarns, warn, warns).
        /// </summary>
        public static string scanning_btn_stop_tooltip = string.Empty;
        public static string scanning_btn_imgview_tooltip = string.Empty;
        public static string scanning_btn_home_tooltip = string.Empty;
        public static string scanning_btn_viewdetails = string.Empty;
        public static string scanning_btn_viewdetails_tooltip = string.Empty;
        public static string scanning_btn_noerrs = string.Empty;
        public static string scanning_btn_err = string.Empty;
        public static string scanning_btn_errs = string.Empty;
        public static string scanning_btn_nowarns = string.Empty;
        public static string scanning_btn_warn = string.Empty;
        public static string scanning_btn_warns = string.Empty;
        public static string scanning_troubleshoot_complete_incomp = string.Empty;
        public static string scanning_troubleshoot_complete_comp = string.Empty;
        public static string scanning_textBlock2 = string.Empty;
        public static string scanning_textBlock3 = string.Empty;
        /// <summary>
        /// scanning_textBlock1_ and scanning_home_textBlock1_ are parallel sets on the same topics.
        /// Suffix casing differs between them (RPPconn here, RPPConn in the home set), and C# names
        /// are case-sensitive, so the exact spelling must be used.
        /// </summary>
        public static string scanning_textBlock1_retrieve = string.Empty;
        public static string scanning_textBlock1_agentID = string.Empty;
        public static string scanning_textBlock1_ADconn = string.Empty;
        public static string scanning_textBlock1_agentservice = string.Empty;
        public static string scanning_textBlock1_WMIconn = string.Empty;
        public static string scanning_textBlock1_detectAV = string.Empty;
        public static string scanning_textBlock1_agentbinary = string.Empty;
        public static string scanning_textBlock1_DSconn = string.Empty;
        public static string scanning_textBlock1_DCconn = string.Empty;
        public static string scanning_textBlock1_PMPconn = string.Empty;
        public static string scanning_textBlock1_VMPconn = string.Empty;
        public static string scanning_textBlock1_UESconn = string.Empty;
        public static string scanning_textBlock1_ACPconn = string.Empty;
        public static string scanning_textBlock1_DLPconn = string.Empty;
        public static string scanning_textBlock1_DCPconn = string.Empty;
        public static string scanning_textBlock1_NSconn = string.Empty;
        public static string scanning_textBlock1_RDSConn = string.Empty;
        public static string scanning_textBlock1_RPPconn = string.Empty;
        public static string scanning_textBlock1_MPPconn = string.Empty;
        public static string scanning_textBlock1_EPPconn = string.Empty;
        public static string scanning_textBlock1_EAconn = string.Empty;
        public static string scanning_home_textBlock1_retrieve = string.Empty;
        public static string scanning_home_textBlock1_agentID = string.Empty;
        public static string scanning_home_textBlock1_ADconn = string.Empty;
        public static string scanning_home_textBlock1_agentservice = string.Empty;
        public static string scanning_home_textBlock1_WMIconn = string.Empty;
        public static string scanning_home_textBlock1_detectAV = string.Empty;
        public static string scanning_home_textBlock1_agentbinary = string.Empty;
        public static string scanning_home_textBlock1_DSconn = string.Empty;
        public static string scanning_home_textBlock1_DCconn = string.Empty;
        public static string scanning_home_textBlock1_PMPconn = string.Empty;
        public static string scanning_home_textBlock1_VMPconn = string.Empty;
        public static string scanning_home_textBlock1_UESconn = string.Empty;
        public static string scanning_home_textBlock1_ACPconn = string.Empty;
        public static string scanning_home_textBlock1_DLPconn = string.Empty;
        public static string scanning_home_textBlock1_DCPconn = string.Empty;
        public static string scanning_home_textBlock1_NSconn = string.Empty;
        public static string scanning_home_textBlock1_RDSConn = string.Empty;
        public static string scanning_home_textBlock1_RPPConn = string.Empty;
        public static string scanning_home_textBlock1_MPPConn = string.Empty;
        public static string scanning_home_textBlock1_EPPConn = string.Empty;
        public static string scanning_home_textBlock1_EAConn = string.Empty;
        /// <summary>
        /// The siv_ agent-name strings again use one entry per product suffix, followed by entries
        /// for the os, wmi, service, ad and crash items.
        /// </summary>
        public static string siv_dcagent_name = string.Empty;
        public static string siv_pmpagent_name = string.Empty;
        public static string siv_vmpagent_name = string.Empty;
        public static string siv_rapagent_name = string.Empty;
        public static string siv_acpagent_name = string.Empty;
        public static string siv_dlpagent_name = string.Empty;
        public static string siv_uesagent_name = string.Empty;
        public static string siv_dcpagent_name = string.Empty;
        public static string siv_rppagent_name = string.Empty;
        public static string siv_mppagent_name = string.Empty;
        public static string siv_eppagent_name = string.Empty;
        public static string siv_eaagent_name = string.Empty;
        public static string siv_os_name = string.Empty;
        public static string siv_wmi_name = string.Empty;
        public static string siv_service_name = string.Empty;
        public static string siv_ad_name = string.Empty;
        public static string siv_crash_name = string.Empty;
        public static string siv_viaproxy = string.Empty;
        /// <summary>
        /// siv_ message strings are split into errmsg_ and warnmsg_ names, so each message's name
        /// shows whether it belongs to the error or the warning list.
        /// </summary>
        public static string siv_errmsg_img = string.Empty;
        public static string siv_errmsg_srv = string.Empty;
        public static string siv_errmsg_wmi = string.Empty;
        public static string siv_warnmsg_crash = string.Empty;
        public static string siv_warnmsg_dc = string.Empty;
        public static string siv_errmsg_agent = string.Empty;
        public static string siv_noissues_tooltip = string.Empty;
        //// Service Status i18n
        public static string ss_textBlock1 = string.Empty;
        /// <summary>
        /// One ss_textBlock3_*_line1 string per suffix, all sharing the single ss_textBlock3_line2.
        /// rap has no line1 entry here.
        /// </summary>
        public static string ss_textBlock3_dc_line1 = string.Empty;
        public static string ss_textBlock3_pmp_line1 = string.Empty;
        public static string ss_textBlock3_vmp_line1 = string.Empty;
        public static string ss_textBlock3_acp_line1 = string.Empty;
        public static string ss_textBlock3_dlp_line1 = string.Empty;
        public static string ss_textBlock3_ues_line1 = string.Empty;
        public static string ss_textBlock3_dcp_line1 = string.Empty;
        public static string ss_textBlock3_rpp_line1 = string.Empty;
        public static string ss_textBlock3_mpp_line1 = string.Empty;
        public static string ss_textBlock3_epp_line1 = string.Empty;
        public static string ss_textBlock3_ea_line1 = string.Empty;
        public static string ss_textBlock3_line2 = string.Empty;
        public static string ss_textBlock2 = string.Empty;
        public static string ss_msg = string.Empty;
        public static string ss_strtsrv = string.Empty;
        public static string ss_strtsrv_tooltip = string.Empty;
        public static string ss_msg_srvstrted = string.Empty;
        /// <summary>
        /// The start_*_textBlock2 strings leave out rap, and the rpp, mpp, epp and ea entries come
        /// after the button strings rather than with the other suffixes.
        /// </summary>
        public static string start_dc_textBlock2 = string.Empty;
        public static string start_pmp_textBlock2 = string.Empty;
        public static string start_vmp_textBlock2 = string.Empty;
        public static string start_acp_textBlock2 = string.Empty;
        public static string start_dlp_textBlock2 = string.Empty;
        public static string start_ues_textBlock2 = string.Empty;
        public static string start_dcp_textBlock2 = string.Empty;
        public static string start_btn_button1_tooltip = string.Empty;
        public static string start_button1 = string.Empty;
        public static string start_rpp_textBlock2 = string.Empty;
        public static string start_mpp_textBlock2 = string.Empty;
        public static string start_epp_textBlock2 = string.Empty;
        public static string start_ea_textBlock2 = string.Empty;
        //// System specific section i18n
        public static string si_textBlock1 = string.Empty;
        /// <summary>
        /// si_ strings start empty. si_datagrid1_ and si_datagrid2_ are two separate sets of
        /// labels, one for each grid named in the field names.
        /// </summary>
        public static string si_textBlock3 = string.Empty;
        public static string si_textBlock4 = string.Empty;
        public static string si_textBlock5 = string.Empty;
        public static string si_retinfo = string.Empty;
        public static string si_datagrid1_adminshare = string.Empty;
        public static string si_datagrid1_curtime = string.Empty;
        public static string si_datagrid1_daysavetime = string.Empty;
        public static string si_datagrid1_daysave = string.Empty;
        public static string si_datagrid1_lastIP = string.Empty;
        public static string si_datagrid1_domainname = string.Empty;
        public static string si_datagrid1_IPaddress = string.Empty;
        public static string si_datagrid1_lang = string.Empty;
        public static string si_datagrid1_macaddress = string.Empty;
        public static string si_datagrid1_machinename = string.Empty;
        public static string si_datagrid1_srvtag = string.Empty;
        public static string si_datagrid1_uuid = string.Empty;
        public static string si_datagrid1_os = string.Empty;
        public static string si_datagrid1_srvpack = string.Empty;
        public static string si_datagrid1_timeoffset = string.Empty;
        public static string si_datagrid1_machinetype = string.Empty;
        public static string si_datagrid1_stdtime = string.Empty;
        public static string si_datagrid1_utcoffset = string.Empty;
        public static string si_datagrid1_utctime = string.Empty;
        public static string si_datagrid2_agentversion = string.Empty;
        public static string si_datagrid2_loglevel = string.Empty;
        public static string si_datagrid2_refreshinter = string.Empty;
        public static string si_datagrid2_pollinter = string.Empty;
        public static string si_datagrid2_installdir = string.Empty;
        public static string si_datagrid2_slotresettime = string.Empty;
        public static string si_datagrid2_nextrefresh = string.Empty;
        public static string si_datagrid2_agentsyn = string.Empty;
        public static string si_datagrid2_DSsyn = string.Empty;
        public static string si_datagrid2_refreshexpireinter = string.Empty;
        public static string si_datagrid2_dslastcontact = string.Empty;
        //// viewlog i18n
        public static string viewlog_accessDenied = string.Empty;
        /// <summary>
        /// viewlog_ node strings name the log tree's top-level entries; each one is an independent
        /// field, not part of a collection.
        /// </summary>
        public static string viewlog_accessDeniedMessage = string.Empty;
        public static string viewlog_systemInfoNode = string.Empty;
        public static string viewlog_agentNode = string.Empty;
        public static string viewlog_configNode = string.Empty;
        public static string viewlog_patchNode = string.Empty;
        public static string viewlog_softwareDeploymentNode = string.Empty;
        public static string viewlog_inventoryNode = string.Empty;
        public static string viewlog_usbNode = string.Empty;
        public static string viewlog_powerReportsNode = string.Empty;
        public static string viewlog_onDemandNode = string.Empty;
        public static string viewlog_remoteControlNode = string.Empty;
        public static string viewlog_appcontrol = string.Empty;
        public static string viewlog_endpointDLP = string.Empty;
        public static string viewlog_devcontrol = string.Empty;
        public static string viewlog_bitlocker = string.Empty;
        public static string viewlog_browsersec = string.Empty;
        public static string viewlog_endpointAnalytics = string.Empty;
        public static string viewlog_remoteOffice = string.Empty;
        public static string viewlog_othersNode = string.Empty;
        public static string viewlog_log = string.Empty;
        public static string viewlog_setpath = string.Empty;
        public static string viewlog_setpath_tooltip = string.Empty;
        public static string viewlog_msgbox_closefileques = string.Empty;
        public static string viewlog_msgbox_closefile = string.Empty;
        public static string viewlog_msgbox_reloadlogques = string.Empty;
        public static string viewlog_msgbox_filecreated = string.Empty;
        public static string viewlog_msgbox_reloadques = string.Empty;
        public static string viewlog_msgbox_filechanged = string.Empty;
        /// <summary>
        /// The viewlog_dispname_ strings are individual fields, not a dictionary. Adding a log
        /// entry means declaring a new field and assigning it, because nothing enumerates this
        /// group.
        /// </summary>
        public static string viewlog_dispname_agentinst = string.Empty;
        public static string viewlog_dispname_srvexec = string.Empty;
        public static string viewlog_dispname_servercon = string.Empty;
        public static string viewlog_dispname_refreshslot = string.Empty;
        public static string viewlog_dispname_upgrade = string.Empty;
        public static string viewlog_dispname_eventnotrec = string.Empty;
        public static string viewlog_dispname_configfiltstat = string.Empty;
        public static string viewlog_dispname_appconfigstat = string.Empty;
        public static string viewlog_dispname_compconfig = string.Empty;
        public static string viewlog_dispname_userconfig = string.Empty;
        public static string viewlog_dispname_immedconfig = string.Empty;
        public static string viewlog_dispname_internmsg = string.Empty;
        public static string viewlog_dispname_internmsgevent = string.Empty;
        public static string viewlog_dispname_patchevents = string.Empty;
        public static string viewlog_dispname_patchdet = string.Empty;
        public static string viewlog_dispname_patchinst = string.Empty;
        public static string viewlog_dispname_driverpatchscan = string.Empty;
        public static string viewlog_dispname_driverpatchisnt = string.Empty;
        public static string viewlog_dispname_devdriver = string.Empty;
        public static string viewlog_dispname_patchinstdet = string.Empty;
        public static string viewlog_dispname_patchscanmod = string.Empty;
        public static string viewlog_dispname_swinstuninst = string.Empty;
        public static string viewlog_dispname_prepostdepscript = string.Empty;
        public static string viewlog_dispname_invscanevents = string.Empty;
        public static string viewlog_dispname_invscandet = string.Empty;
        public static string viewlog_dispname_swinstuninstevents = string.Empty;
        public static string viewlog_dispname_prohibsw = string.Empty;
        public static string viewlog_dispname_swmonitoring = string.Empty;
        public static string viewlog_dispname_swmetsumm = string.Empty;
        public static string viewlog_dispname_usbaddremevents = string.Empty;
        public static string viewlog_dispname_usbaddremeventdet = string.Empty;
        public static string viewlog_dispname_usbcompconfig = string.Empty;
        public static string viewlog_dispname_usbuserconfig = string.Empty;
        public static string viewlog_dispname_usbsummstat = string.Empty;
        public static string viewlog_dispname_usbsummrep = string.Empty;
        public static string viewlog_dispname_ondemevents = string.Empty;
        public static string viewlog_dispname_notifycscon = string.Empty;
        public static string viewlog_dispname_powereveact = string.Empty;
        public static string viewlog_dispname_rdsimgdet = string.Empty;
        public static string viewlog_dispname_rdssrvdet = string.Empty;
        public static string viewlog_dispname_rdsqldet = string.Empty;
        public static string viewlog_dispname_acpipelogServer = string.Empty;
        public static string viewlog_dispname_dcprocmon = string.Empty;
        public static string viewlog_dispname_Privilager = string.Empty;
        public static string viewlog_dispname_verifytrusted = string.Empty;
        public static string viewlog_dispname_ues_agentserviceaccess = string.Empty;
        public static string viewlog_dispname_ues_agentservice = string.Empty;
        public static string viewlog_dispname_ues_AgentTrayIcon = string.Empty;
        public static string viewlog_dispname_ues_deviceaccess = string.Empty;
        public static string viewlog_dispname_devaction_agentservice = string.Empty;
        public static string viewlog_dispname_devaction_computer = string.Empty;
        public static string viewlog_dispname_devaction_user = string.Empty;
        public static string viewlog_dispname_ues_devsummaryAccess = string.Empty;
        public static string viewlog_dispname_ues_devsummary = string.Empty;
        public static string viewlog_dispname_ues_DeviceTempAccess = string.Empty;
        public static string viewlog_dispname_ues_DeviceNotificationAlert = string.Empty;
        public static string viewlog_dispname_ues_faSummary = string.Empty;
        public static string viewlog_dispname_uesFaUser = string.Empty;
        public static string viewlog_dispname_ues_FileShadow = string.Empty;
        public static string viewlog_dispname_MEDLP = string.Empty;
        public static string viewlog_dispname_MEEventPost = string.Empty;
        public static string viewlog_dispname_MEFileProtect = string.Empty;
        public static string viewlog_dispname_NetFilter = string.Empty;
        public static string viewlog_dispname_UEMSProcessMonitor = string.Empty;
        public static string viewlog_dispname_DLPUninstaller = string.Empty;
        public static string viewlog_dispname_ues_BitLockerMgmt = string.Empty;
        public static string viewlog_dispname_ues_EncryptionManager = string.Empty;
        public static string viewlog_dispname_bspagentaccess = string.Empty;
        public static string viewlog_dispname_bmagent = string.Empty;
        public static string viewlog_dispname_bmagentinstaller = string.Empty;
        public static string viewlog_dispname_dcipscope = string.Empty;
        //EA specific
        public static string viewlog_dispname_dlpagent = string.Empty;
        /// <summary>
        /// Grouped under the EA heading with viewlog_dispname_dlpagent just above; every entry here
        /// starts empty like the others.
        /// </summary>
        public static string viewlog_dispname_eaagent = string.Empty;
        public static string viewlog_dispname_eahttphandler = string.Empty;
        public static string viewlog_dispname_eareplication = string.Empty;
        public static string viewlog_dispname_eaperfmon = string.Empty;
        public static string viewlog_dispname_eascanner = string.Empty;
        public static string viewlog_dispname_eatelemetry = string.Empty;
        public static string viewlog_dispname_eascore = string.Empty;
        public static string viewlog_dispname_eaeventtracer = string.Empty;
        public static string viewlog_dispname_eadatamanager = string.Empty;
        public static string viewlog_dispname_eadataqueue = string.Empty;
        public static string viewlog_dispname_eaworkflow = string.Empty;
        public static string viewlog_dispname_easensor = string.Empty;
        public static string viewlog_dispname_eaengage = string.Empty;
        public static string viewlog_dispname_eaalerts = string.Empty;
        /// <summary>
        /// Open, close and reload labels, each with its own tooltip string; the six are filled
        /// independently.
        /// </summary>
        public static string viewlog_lbl_open = string.Empty;
        public static string viewlog_lbl_close = string.Empty;
        public static string viewlog_lbl_reload = string.Empty;
        public static string viewlog_lbl_open_tooltip = string.Empty;
        public static string viewlog_lbl_close_tooltip = string.Empty;
        public static string viewlog_lbl_reload_tooltip = string.Empty;
        /////WMI Status i18n
        public static string wmi_textBlock1 = string.Empty;
        /// <summary>
        /// wmi_ strings start empty. The wmi_datagrid_ entries hold three separate labels.
        /// </summary>
        public static string wmi_textBlock3 = string.Empty;
        public static string wmi_textBlock2 = string.Empty;
        public static string wmi_btn_strtsrv = string.Empty;
        public static string wmi_btn_strtsrv_tooltip = string.Empty;
        public static string wmi_resolve = string.Empty;
        public static string wmi_srvstarted = string.Empty;
        public static string wmi_datagrid_wmisrv = string.Empty;
        public static string wmi_datagrid_connectivity = string.Empty;
        public static string wmi_datagrid_sample = string.Empty;

        #region For ICPL_Cert_Installation Additional Troubleshoot
        /// <summary>
        /// The certificate-installation strings are kept in their own region. The
        /// waitingForApproval_ strings come in Approved, Unknown and Pending forms.
        /// </summary>
        public static string certInstallationButton = string.Empty;
        public static string certInstallationButtonToolTip = string.Empty;
        public static string certInstallationInProgress = string.Empty;
        public static string waitingForApproval_Key = string.Empty;
        public static string waitingForApproval_Approved = string.Empty;
        public static string waitingForApproval_Unknown = string.Empty;
        public static string waitingForApproval_Pending = string.Empty;
        /// <summary>
        /// The Pending tooltip is split into two parts and the Unknown tooltip into three. A full
        /// tooltip appears only if every part has been filled.
        /// </summary>
        public static string waitingForApproval_PendingToolTipPartOne = string.Empty;
        public static string waitingForApproval_PendingToolTipPartTwo = string.Empty;
        public static string waitingForApproval_UnknownToolTipPartOne = string.Empty;
        public static string waitingForApproval_UnknownToolTipPartTwo = string.Empty;
        public static string waitingForApproval_UnknownToolTipPartThree = string.Empty;
        #endregion
        /// <summary>
        /// Starts empty, like the other display strings, so any output built from it before
        /// assignment is blank.
        /// </summary>
        public static string scanning_unsupportedos = string.Empty;
        /// <summary>
        /// authParamsWarningMessage and authParamsErrorMessage are separate strings, one for the
        /// warning case and one for the error case.
        /// </summary>
        public static string authParamsWarningMessage = string.Empty;
        public static string authParamsErrorMessage = string.Empty;

        /// <summary>
        /// Declared dynamic, so member access on it is bound at run time and not checked by the
        /// compiler. While it is still null, any member access throws a RuntimeBinderException, so
        /// readers must test for null first.
        /// </summary>
        public static dynamic swcomplist = null;

    }
}
