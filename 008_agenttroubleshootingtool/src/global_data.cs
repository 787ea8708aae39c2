/*
 * Loads the tool's texts into shared static state. LoadRquiredTexts first calls GetAgentPath, then
 * I18Handler.LoadI18Keys. It then assigns several hundred static string fields of the partial
 * class global_data, each from one I18Handler.GetValueForKey call with a literal key. Because the
 * fields are static, any code that reads them before this method runs sees their earlier values,
 * and any code that reads them afterwards sees the looked-up text. The method has no branch, loop
 * or guard. Calling it again repeats both setup calls and overwrites every field it assigns.
 */
using Microsoft.Win32;
using System.ServiceProcess;
using System.Windows;
using System.Management;

namespace agent_troubleshooting_tool
{
    static partial class global_data
    {

        #region Global notification messages

        /// <summary>
        /// Straight-line assignments with no error handling. If GetAgentPath, LoadI18Keys or any
        /// lookup throws, the exception leaves the method at that point. Fields assigned on earlier
        /// lines already hold new text, and fields on later lines keep whatever they held before.
        /// Each assignment stands alone: reordering lines within a group changes nothing, as long
        /// as every lookup stays below the two setup calls. What a field receives when its key is
        /// absent is decided by GetValueForKey, not here.
        /// </summary>
        public static void LoadRquiredTexts()
        {
            // The first step, and the only one here that is not a text lookup. It runs before the
            // keys are loaded. It is called as a statement, so any return value is discarded and
            // its effect, if any, is left in state outside this method.
            GetAgentPath();
            // Runs before every GetValueForKey call in this method. Keep any new lookup below this
            // line so that it too runs after the keys are loaded.
            I18Handler.LoadI18Keys();

            // Every key in this method starts with "dc.agent.troubleshootingtool."; the part after
            // that prefix selects the text. The keys in this first run have no section segment
            // after the prefix, so status, for example, reads
            // "dc.agent.troubleshootingtool.status". Renaming the prefix would mean editing every
            // literal, because no shared constant builds the keys.
            parameters           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.parameters");
            value                = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.value");
            dn                   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.dn");
            IP                   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.IP");
            protocol             = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.protocol");
            port                 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.port");
            status               = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.status");
            remarks              = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.remarks");
            // The field name is used as written. The key segment "KnowledgeBase" is mixed case,
            // unlike most of its neighbours. Keep each literal exactly as it stands, because the
            // lookup receives the string verbatim.
            knownledge_base      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.KnowledgeBase");

            // Four more labels from keys without a section segment. Each field reads a key whose
            // last segment matches the field name, so item reads "...item" and pid reads "...pid".
            item                 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.item");
            srvname              = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.srvname");
            procname             = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procname");
            pid                  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.pid");

            // Button texts are paired with tooltip texts by key: the tooltip key is the label key
            // plus ".tooltip", so rescan reads "...rescan" and btn_rescan_tooltip reads
            // "...rescan.tooltip". btn_rescanonly has no tooltip key in this group.
            // closemb_tooltip has a tooltip with no label partner here.
            btn_rescan           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.rescan");
            btn_rescanonly       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.rescanonly");
            btn_rescan_tooltip   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.rescan.tooltip");
            readkb               = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.readkb");
            readkb_tooltip       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.readkb.tooltip");
            closemb_tooltip      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.closemb.tooltip");

            // kbarticle and rdsKbArticle read the same key,
            // "dc.agent.troubleshootingtool.kbarticle", so after this method both hold identical
            // text. Giving rdsKbArticle different wording means giving it a key of its own;
            // editing the shared resource entry changes both fields at once.
            kbarticle            = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.kbarticle");
            rdsKbArticle         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.kbarticle");
            // scanincomplete reads the shorter key segment "scanincom". refer, toresolve, notavail
            // and clickhere are separate short strings with one key each. Any sentence that uses
            // them together is assembled outside this method, in whatever order the caller
            // chooses.
            scanincomplete       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanincom");
            refer                = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.refer");
            toresolve            = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.toresolve");
            notavail             = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.notavail");
            clickhere            = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.clickhere");

            // Eleven short tag texts are loaded here: dc, pmp, vmp, acp, dlp, ues, dcp, rpp, mpp,
            // epp and ea, in that order. rap, ns, ds and rds have no entry in this run, although
            // the gd_ run below has a name text for each of them.
            dc                   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.dc");
            pmp                  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.pmp");
            vmp                  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.vmp");
            acp                  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.acp");
            dlp                  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.dlp");
            ues                  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ues");
            dcp                  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.dcp");
            rpp                  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.rpp");
            mpp                  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mpp");
            epp                  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.epp");
            ea                   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ea");

            // Fifteen gd_ name texts, each read from "gd.<tag>name". The run covers the eleven
            // tags above plus rap, ns, ds and rds. Adding a tag means adding a line in each
            // per-tag run of this method, such as this one and the conn_server, conn_ds, details,
            // procstat, proxy, scanning, siv, ss and start runs. The lists differ in membership,
            // so check each one separately.
            gd_dc_name           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.dcname");
            gd_pmp_name          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.pmpname");
            gd_vmp_name          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.vmpname");
            gd_rap_name          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.rapname");
            gd_acp_name          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.acpname");
            gd_dlp_name          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.dlpname");
            gd_ues_name          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.uesname");
            gd_dcp_name          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.dcpname");
            gd_ns_name           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.nsname");
            gd_ds_name           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.dsname");
            gd_rds_name          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.rdsname");
            gd_rpp_name          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.rppname");
            gd_mpp_name          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.mppname");
            gd_epp_name          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.eppname");
            gd_ea_name           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.gd.eaname");

            // The conn_ad section: cad_ fields read keys under "conn_ad.". The numbers in the
            // field names do not follow the key names. For example, cad_textBlock1 reads
            // "conn_ad.adconn" and cad_textBlock3 reads "conn_ad.addet", and no cad_textBlock2 is
            // read in this group.
            cad_textBlock1       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ad.adconn");
            cad_textBlock3       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ad.addet");
            // These three labels and cad_notAvail come from their own conn_ad keys. They are kept
            // separate from the top-level notavail text read earlier, so the two "not available"
            // strings can carry different wording.
            cad_current_machine  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ad.machinename");
            cad_current_user     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ad.username");
            cad_Domain_Controller= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ad.DomCon");
            cad_notAvail         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ad.notavail");

            // Three alternative texts for the same textBlock2 slot are loaded together, from
            // scanadcon, wguser and adnulldata. This method picks none of them; choosing which one
            // to show is left to the code that reads these fields.
            cad_textBlock2_scanADcon = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ad.scanadcon");
            cad_textBlock2_wguser    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ad.wguser");
            cad_textBlock2_adnulldata= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ad.adnulldata");
            // The last three conn_ad texts: unabletoreach, adconnection and failreason, each from
            // its own key with no shared fragment.
            cad_unabletoreach        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ad.unabletoreach");
            cad_adconnection         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ad.adconnection");
            cad_failreason           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ad.failreason");

            // The conn_server section loads a trio for each tag. textBlock1 reads
            // "conn_server.<tag>", textBlock3 reads "conn_server.<tag>det" and textBlock5 reads
            // "conn_server.<tag>info". For ues, that gives the keys conn_server.ues,
            // conn_server.uesdet and conn_server.uesinfo. Twelve tags run in this order: dc, pmp,
            // rap, vmp, ues, acp, dcp, dlp, rpp, mpp, epp, ea. That makes thirty-six assignments.
            cdc_textBlock1_dc    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.dc");
            cdc_textBlock3_dc    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.dcdet");
            cdc_textBlock5_dc    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.dcinfo");
            
            cdc_textBlock1_pmp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.pmp");
            cdc_textBlock3_pmp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.pmpdet");
            cdc_textBlock5_pmp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.pmpinfo");

            // rap takes part in the conn_server trios even though it has no short tag text in the
            // eleven-tag run near the top. A new tag added here needs all three keys: the bare
            // tag, the tag plus "det", and the tag plus "info".
            cdc_textBlock1_rap   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.rap");
            cdc_textBlock3_rap   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.rapdet");
            cdc_textBlock5_rap   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.rapinfo");

            cdc_textBlock1_vmp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.vmp");
            cdc_textBlock3_vmp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.vmpdet");
            cdc_textBlock5_vmp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.vmpinfo");
            
            cdc_textBlock1_ues   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.ues");
            cdc_textBlock3_ues   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.uesdet");
            cdc_textBlock5_ues   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.uesinfo");

            cdc_textBlock1_acp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.acp");
            cdc_textBlock3_acp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.acpdet");
            cdc_textBlock5_acp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.acpinfo");

            cdc_textBlock1_dcp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.dcp");
            cdc_textBlock3_dcp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.dcpdet");
            cdc_textBlock5_dcp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.dcpinfo");

            // The dlp, rpp, mpp, epp and ea trios follow the same three-key pattern as the ones
            // above. A tag's trio is complete only when its textBlock1, textBlock3 and textBlock5
            // fields are all assigned.
            cdc_textBlock1_dlp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.dlp");
            cdc_textBlock3_dlp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.dlpdet");
            cdc_textBlock5_dlp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.dlpinfo");

            cdc_textBlock1_rpp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.rpp");
            cdc_textBlock3_rpp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.rppdet");
            cdc_textBlock5_rpp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.rppinfo");

            cdc_textBlock1_mpp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.mpp");
            cdc_textBlock3_mpp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.mppdet");
            cdc_textBlock5_mpp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.mppinfo");

            cdc_textBlock1_epp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.epp");
            cdc_textBlock3_epp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.eppdet");
            cdc_textBlock5_epp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.eppinfo");

            cdc_textBlock1_ea    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.ea");
            cdc_textBlock3_ea    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.eadet");
            cdc_textBlock5_ea    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.eainfo");

            // Texts shared by all conn_server tags. cdc_textBlock4 reads "conn_server.coninfo".
            // cdc_dcinfo_isavailable reads "conn_server.scancon", whose key segment does not echo
            // the field name.
            cdc_textBlock4       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.coninfo");
            cdc_dcinfo_isavailable= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.scancon");
            // Resolve texts read from "conn_server.resolve<tag>". Eleven tags appear: dc, pmp,
            // vmp, ues, acp, dlp, dcp, rpp, mpp, epp and ea. rap, which has a trio above, is not
            // among them, so no cdc_resolve field for rap is assigned in this method.
            cdc_resolvedc        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.resolvedc");
            cdc_resolvepmp       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.resolvepmp");
            cdc_resolvevmp       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.resolvevmp");
            cdc_resolveues       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.resolveues");
            cdc_resolveacp       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.resolveacp");
            cdc_resolvedlp       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.resolvedlp");
            cdc_resolvedcp       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.resolvedcp");
            cdc_resolverpp       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.resolverpp");
            cdc_resolvempp       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.resolvempp");
            cdc_resolveepp       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.resolveepp");
            cdc_resolveea        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.resolveea");
            // Twelve cdc_datagrid_ texts, each from "conn_server.datagrid.<leaf>", where the leaf
            // usually equals the field suffix: lastaccess reads ".datagrid.lastaccess". Several
            // leaves repeat in the conn_ds datagrid run below, but each section has its own keys,
            // so the two sets can be worded differently.
            cdc_datagrid_lastaccess= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.datagrid.lastaccess");
            cdc_datagrid_servername = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.datagrid.servername");
            cdc_datagrid_serverIP   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.datagrid.serverIP");
            cdc_datagrid_secIP      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.datagrid.secIP");
            cdc_datagrid_flatname    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.datagrid.flatname");
            cdc_datagrid_protocol    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.datagrid.protocol");
            cdc_datagrid_secureport  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.datagrid.secureport");
            cdc_datagrid_port        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.datagrid.port");
            cdc_datagrid_dsIP        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.datagrid.dsIP");
            cdc_datagrid_dslastaccess= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.datagrid.dslastaccess");
            cdc_datagrid_serverlocale= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.datagrid.serverlocale");
            // securecommfail is the one datagrid_ leaf in this run that names a failure rather
            // than a value heading.
            cdc_datagrid_securecommfail= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_server.datagrid.securecommfail");

            // The conn_ds section has a single textBlock1 from "conn_ds.ds". textBlock2 then has
            // one text per tag, read from "conn_ds.<tag>dsdet". The eleven tags follow the order
            // of the short tag run near the top: dc, pmp, vmp, acp, dlp, ues, dcp, rpp, mpp, epp,
            // ea. For example, cds_textBlock2_epp reads "conn_ds.eppdsdet".
            cds_textBlock1       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.ds");
            cds_textBlock2_dc    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.dcdsdet");
            cds_textBlock2_pmp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.pmpdsdet");
            cds_textBlock2_vmp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.vmpdsdet");
            cds_textBlock2_acp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.acpdsdet");
            cds_textBlock2_dlp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.dlpdsdet");
            cds_textBlock2_ues   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.uesdsdet");
            cds_textBlock2_dcp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.dcpdsdet");
            cds_textBlock2_rpp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.rppdsdet");
            cds_textBlock2_mpp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.mppdsdet");
            cds_textBlock2_epp   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.eppdsdet");
            cds_textBlock2_ea    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.eadsdet");
            // Two alternatives for the distinfo_isavailable slot, from notenable and rescan. Both
            // are loaded and neither is chosen here.
            cds_distinfo_isavailable_notenable = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.notenable");
            cds_distinfo_isavailable_rescan  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.rescan");
            // Shared conn_ds texts. cds_textBlock3 reads coninfo, cds_textBlock4 reads dsinfo, and
            // the single cds_resolve text serves all tags, unlike the per-tag resolve texts of
            // conn_server.
            cds_textBlock3       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.coninfo");
            cds_textBlock4       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.dsinfo");
            cds_resolve          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.resolve");
            // Eight cds_datagrid_ texts under "conn_ds.datagrid.". Six of the leaves (lastaccess,
            // flatname, protocol, secureport, port, secIP) also occur under conn_server.datagrid,
            // but the separate keys keep the two sections independent.
            cds_datagrid_lastaccess = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.datagrid.lastaccess");
            cds_datagrid_flatname   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.datagrid.flatname");
            cds_datagrid_IP         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.datagrid.IP");
            cds_datagrid_name       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.datagrid.name");
            cds_datagrid_port       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.datagrid.port");
            cds_datagrid_protocol   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.datagrid.protocol");
            cds_datagrid_secIP      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.datagrid.secIP");
            cds_datagrid_secureport = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ds.datagrid.secureport");

            // The conn_ns texts are written in the order textBlock1, textBlock3, textBlock2. That
            // order has no effect, because each line only assigns its own field. cns_textBlock2
            // reads "conn_ns.scancon" and cns_textBlock3 reads "conn_ns.nsdet".
            cns_textBlock1       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ns.nsconn");
            cns_textBlock3       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ns.nsdet");
            cns_textBlock2       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ns.scancon");
            cns_resolve          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_ns.resolve");

            // The conn_rds texts. rds_textBlock2 reads "conn_rds.notavailable" and rds_textBlock3
            // reads "conn_rds.details". These fields carry an rds_ prefix, not a c-prefixed one
            // like their conn_ neighbours.
            rds_textBlock1       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_rds.rdsconn");
            rds_textBlock2       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_rds.notavailable");
            rds_textBlock3       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.conn_rds.details");

            // The cc section. Its textBlock3 text is split across two keys, "cc.agentbindet1" and
            // "cc.agentbindet2", held in cc_textBlock3_line1 and cc_textBlock3_line2. Joining them
            // is left to whoever reads the fields.
            cc_textBlock1        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.agentbin");
            cc_textBlock3_line1  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.agentbindet1");
            cc_textBlock3_line2  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.agentbindet2");
            cc_retinfo           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.retinfo");
            // Five feature texts, cc_swrep, cc_nsclient, cc_usbrep, cc_invmgmt and cc_patchmgmt.
            // Each has a warning partner in the next run, in the same order: sw, ns, usb, inv,
            // patch.
            cc_swrep             = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.swrep");
            cc_nsclient          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.nsclient");
            cc_usbrep            = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.usbrep");
            cc_invmgmt           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.invmgmt");
            cc_patchmgmt         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.patchmgmt");
            // Warning texts from "cc.<feature>warn", so cc_warning_msg_usb reads "cc.usbwarn". The
            // field suffix is the short feature name, not the full name used by the five fields
            // above.
            cc_warning_msg_sw    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.swwarn");
            cc_warning_msg_ns    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.nswarn");
            cc_warning_msg_usb   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.usbwarn");
            cc_warning_msg_inv   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.invwarn");
            cc_warning_msg_patch = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.patchwarn");
            // Two standalone cc texts, sendlogs and contactdc, with no partner keys.
            cc_sendlogs          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.sendlogs");
            cc_contactdc         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.cc.contactdc");
          
            // The details section. These fields read "details.<leaf>" keys whose leaves mostly
            // match the field suffix; details_agent_identity, whose key leaf is the shorter
            // agentid, is an exception.
            details_sysinfo      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.sysinfo");
            details_agent_identity= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.agentid");
            details_conn         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.conn");
            details_proxydet     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.proxydet");
            // Per-tag details texts from "details.<tag>_dtcb". The twelve tags include rap: dc,
            // rap, pmp, vmp, acp, dlp, ues, dcp, rpp, mpp, epp, ea. The key keeps the underscore,
            // as in "details.ea_dtcb", while most other sections join the tag and suffix directly.
            details_dc_dtcb      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.dc_dtcb");
            details_rap_dtcb     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.rap_dtcb");
            details_pmp_dtcb     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.pmp_dtcb");
            details_vmp_dtcb     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.vmp_dtcb");
            details_acp_dtcb     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.acp_dtcb");
            details_dlp_dtcb     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.dlp_dtcb");
            details_ues_dtcb     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.ues_dtcb");
            details_dcp_dtcb     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.dcp_dtcb");
            details_rpp_dtcb     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.rpp_dtcb");
            details_mpp_dtcb     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.mpp_dtcb");
            details_epp_dtcb     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.epp_dtcb");
            details_ea_dtcb      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.ea_dtcb");
            // Shared detail texts. Some field names are shorter than their keys: details_scrty
            // reads "details.security" and details_fw reads "details.firewall". Search by key, not
            // by field name, when tracing a string.
            details_ds           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.ds");
            details_ns           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.ns");
            details_rds          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.rds");
            details_wmi_name     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.wmi_name");
            details_active_directory= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.active_directory");
            details_svcstat      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.svcstat");
            details_procinfo     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.procinfo");
            details_scrty        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.security");
            details_fw           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.firewall");
            details_agent_binaries = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.details.agent_binaries");

            // The fw section. textBlock1 reads "fw.fwsettings" and textBlock3 reads "fw.fwdet".
            fw_textBlock1        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.fwsettings");
            fw_textBlock3        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.fwdet");
            // Five alternative texts for the textBlock2 slot: enabled, plcytype, disabled,
            // srvstopped and retstat. fw_textBlock2_srvstopped reads the shorter "fw.fwsrvstop".
            // All five are loaded, and selecting one is done by the reader of these fields.
            fw_textBlock2_enabled= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.fwenabled");
            fw_textBlock2_plcytype = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.plcytype");
            fw_textBlock2_disabled = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.fwdisabled");
            fw_textBlock2_srvstopped= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.fwsrvstop");
            fw_textBlock2_retstat   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.retstat");
            // Fifteen fw_datagrid_ texts, each from "fw.datagrid.<leaf>" with the leaf equal to
            // the field suffix, from echoreq through rmtadminen. A new entry needs both a field
            // assignment here and a key under the same prefix.
            fw_datagrid_echoreq     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.echoreq");
            fw_datagrid_maskreq     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.maskreq");
            fw_datagrid_routerreq   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.routerreq");
            fw_datagrid_destunreach = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.destunreach");
            fw_datagrid_packbig     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.packbig");
            fw_datagrid_srcqnch     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.srcqnch");
            fw_datagrid_timeexceed  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.timeexceed");
            fw_datagrid_paramprob   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.paramprob");
            fw_datagrid_redirect    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.redirect");
            fw_datagrid_exceptnotallowed= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.exceptnotallowed");
            fw_datagrid_fwplcytype  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.fwplcytype");
            fw_datagrid_notificationdisabled= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.notificationdisabled");
            fw_datagrid_numauthapp  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.numauthapp");
            fw_datagrid_numsrv      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.numsrv");
            fw_datagrid_rmtadminen  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.fw.datagrid.rmtadminen");

            // The mainwindow texts. The textBlock fields read here are numbered 1, 2, 4, 6 and 8,
            // and their keys are att, os, WindowsVersion, version and name. WindowsVersion is
            // mixed case, so keep it exactly as written.
            mw_textBlock1        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.att");
            mw_textBlock2        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.os");
            mw_textBlock4        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.WindowsVersion");
            mw_textBlock6        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.version");
            mw_textBlock8        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.name");
            // Label and tooltip pairs for home, ts, logs and export. ts and logs each have two
            // label parts (ts1 and ts2, logs1 and logs2) but only one tooltip, while home and
            // export each have one label. Whoever uses the parts decides how they are joined.
            mw_home              = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.home");
            mw_home_tooltip      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.home.tooltip");
            mw_ts1               = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.ts1");
            mw_ts2               = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.ts2");
            mw_ts_tooltip        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.ts.tooltip");
            mw_logs1             = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.logs1");
            mw_logs2             = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.logs2");
            mw_logs_tooltip      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.logs.tooltip");
            mw_export            = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.export");
            mw_export_tooltip    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.export.tooltip");
            // Message texts. mw_msgbox_anotherinst reads "mainwindow.anotherinstance". The
            // scanincom message is split into two parts, scanincom1 and scanincom2, held in
            // separate fields.
            mw_msgbox_anotherinst= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.anotherinstance");
            mw_msgbox_scanincom1 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.scanincom1");
            mw_msgbox_scanincom2 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.mainwindow.scanincom2");

            // The osid section. osid_textBlock2_notimg reads "osid.notimg". osid_retinfo and
            // osid_imgref read retinfo and imgrefer, so the field osid_imgref is shorter than its
            // key leaf.
            osid_textBlock1      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.osid.agentid");
            osid_textBlock2_notimg = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.osid.notimg");
            osid_textBlock3      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.osid.agentdet");
            osid_retinfo         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.osid.retinfo");
            osid_imgref          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.osid.imgrefer");
            // osid_resolve reads a key under "osid.datagrid.", although its field name has no
            // datagrid segment. The seven fields after it keep the datagrid_ prefix, and each
            // reads the leaf that matches its suffix.
            osid_resolve         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.osid.datagrid.resolve");
            osid_datagrid_name   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.osid.datagrid.name");
            osid_datagrid_lastbootuptime = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.osid.datagrid.lastbootuptime");
            osid_datagrid_installdate    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.osid.datagrid.installdate");
            osid_datagrid_id             = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.osid.datagrid.id");
            osid_datagrid_uuid           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.osid.datagrid.uuid");
            osid_datagrid_wmicon         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.osid.datagrid.wmicon");
            osid_datagrid_imgcom         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.osid.datagrid.imgcom");

            // The procstat section. textBlock3 has one text per tag from "procstat.<tag>procdet".
            // The lines run dc, rap, pmp, vmp, acp, ues, dlp, dcp, then the two textBlock2 texts,
            // then rpp, mpp, epp, ea. That makes twelve tags, with rap included.
            procstat_textBlock1 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.procinfo");
            procstat_textBlock3_dc = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.dcprocdet");
            procstat_textBlock3_rap = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.rapprocdet");
            procstat_textBlock3_pmp= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.pmpprocdet");
            procstat_textBlock3_vmp= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.vmpprocdet");
            procstat_textBlock3_acp= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.acpprocdet");
            procstat_textBlock3_ues= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.uesprocdet");
            procstat_textBlock3_dlp = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.dlpprocdet");
            procstat_textBlock3_dcp = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.dcpprocdet");
            // Two textBlock2 texts. retstat reads "procstat.retstat" and nodcproc reads
            // "procstat.nodcproc". They are placed between the per-tag lines, and that position
            // has no effect on the result.
            procstat_textBlock2_retstat = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.retstat");
            procstat_textBlock2_nodcproc = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.nodcproc");
            procstat_textBlock3_rpp = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.rppprocdet");
            procstat_textBlock3_mpp = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.mppprocdet");
            procstat_textBlock3_epp = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.eppprocdet");
            procstat_textBlock3_ea = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.procstat.eaprocdet");

            // The proxy section. textBlock3 is per tag, from "proxy.<tag>proxydet". Twelve tags
            // appear: dc, pmp, rap, vmp, acp, dlp, ues, dcp, rpp, mpp, epp, ea. For example,
            // proxy_textBlock3_rap reads "proxy.rapproxydet".
            proxy_textBlock1     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.proxyinfo");
            proxy_textBlock3_dc  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.dcproxydet");
            proxy_textBlock3_pmp = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.pmpproxydet");
            proxy_textBlock3_rap = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.rapproxydet");
            proxy_textBlock3_vmp = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.vmpproxydet");
            proxy_textBlock3_acp = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.acpproxydet");
            proxy_textBlock3_dlp = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.dlpproxydet");
            proxy_textBlock3_ues = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.uesproxydet");
            proxy_textBlock3_dcp = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.dcpproxydet");
            proxy_textBlock3_rpp = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.rppproxydet");
            proxy_textBlock3_mpp = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.mppproxydet");
            proxy_textBlock3_epp = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.eppproxydet");
            proxy_textBlock3_ea = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.eaproxydet");
            // proxy_textBlock2 reads "proxy.retstat" and proxy_textBlock2_notenable reads
            // "proxy.notenabled". The second has a trailing "d" in the key that the field name
            // lacks.
            proxy_textBlock2     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.retstat");
            proxy_textBlock2_notenable= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.notenabled");
            // Five proxy_datagrid_ texts: bypass, username, enable, password and server. These are
            // fixed strings from the text keys only; no proxy setting or stored value is read in
            // this method.
            proxy_datagrid_bypass= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.datagrid.bypass");
            proxy_datagrid_username = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.datagrid.username");
            proxy_datagrid_enable   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.datagrid.enable");
            proxy_datagrid_password = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.datagrid.password");
            proxy_datagrid_server   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.proxy.datagrid.server");

            // Scanning buttons. stop has both a label and a tooltip. imgview and home have only
            // tooltips, under "scanning.imageview.tooltip" and "scanning.home.tooltip".
            // viewdetails reads the key leaf tssum, so its field and key names do not match.
            scanning_btn_stop           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.stop");
            scanning_btn_stop_tooltip   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.stop.tooltip");
            scanning_btn_imgview_tooltip= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.imageview.tooltip");
            scanning_btn_home_tooltip   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.tooltip");
            scanning_btn_viewdetails    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.tssum");
            scanning_btn_viewdetails_tooltip= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.tssum.tooltip");
            // Two completion texts, from diagincomplete and diagcomplete. The field names add an
            // extra segment (complete_incomp and complete_comp) that the keys lack.
            scanning_troubleshoot_complete_incomp= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.diagincomplete");
            scanning_troubleshoot_complete_comp= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.diagcomplete");
            // scanning_textBlock2 reads "scanning.diagnosing". scanning_textBlock3 reads
            // "scanning.stop.diagsumm", a key under the stop segment although the field has no
            // stop in its name.
            scanning_textBlock2         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.diagnosing");
            scanning_textBlock3         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.stop.diagsumm");
            // Three texts each for errors and warnings: noerr, err and errs, then nowarns, warn
            // and warns. The error none-case key is "scanning.noerr", while its field is
            // scanning_btn_noerrs. Picking one of the three is left to the caller.
            scanning_btn_noerrs         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.noerr");
            scanning_btn_err            = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.err");
            scanning_btn_errs           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.errs");
            scanning_btn_nowarns        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.nowarns");
            scanning_btn_warn           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.warn");
            scanning_btn_warns          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.warns");
            // Twenty-one scanning_textBlock1_ texts, each from "scanning.<step>": retrieve,
            // agentID, ADconn, agentservice, WMIconn, detectAV and agentbinary, then DSconn, the
            // per-tag connection steps, NSconn and RDSconn. For example,
            // scanning_textBlock1_DSconn reads "scanning.DSconn".
            scanning_textBlock1_retrieve= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.retrieve");
            scanning_textBlock1_agentID = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.agentID");
            scanning_textBlock1_ADconn  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.ADconn");
            scanning_textBlock1_agentservice= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.agentservice");
            scanning_textBlock1_WMIconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.WMIconn");
            scanning_textBlock1_detectAV= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.detectAV");
            scanning_textBlock1_agentbinary= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.agentbinary");
            scanning_textBlock1_DSconn  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.DSconn");
            // Per-tag connection texts in this run: DC, PMP, VMP, UES, ACP, DLP, DCP, then NS,
            // RDS, RPP, MPP, EPP and EA. These keys use upper-case tags followed by "conn", unlike
            // the lower-case tags in most other sections.
            scanning_textBlock1_DCconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.DCconn");
            scanning_textBlock1_PMPconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.PMPconn");
            scanning_textBlock1_VMPconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.VMPconn");
            scanning_textBlock1_UESconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.UESconn");
            scanning_textBlock1_ACPconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.ACPconn");
            scanning_textBlock1_DLPconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.DLPconn");
            scanning_textBlock1_DCPconn= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.DCPconn");
            scanning_textBlock1_NSconn  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.NSconn");
            // The field casing is uneven here. scanning_textBlock1_RDSConn uses "Conn" while its
            // RPP, MPP, EPP and EA neighbours use "conn". Every key in this run ends in lower-case
            // "conn".
            scanning_textBlock1_RDSConn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.RDSconn");
            scanning_textBlock1_RPPconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.RPPconn");
            scanning_textBlock1_MPPconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.MPPconn");
            scanning_textBlock1_EPPconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.EPPconn");
            scanning_textBlock1_EAconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.EAconn");

            // The home run mirrors the scanning_textBlock1_ run with ".home." inserted into each
            // key. It also has twenty-one entries, but DLP comes before UES and ACP here. For
            // example, scanning_textBlock1_RPPconn reads "scanning.RPPconn" while
            // scanning_home_textBlock1_RPPConn reads "scanning.home.RPPconn".
            scanning_home_textBlock1_retrieve = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.retrieve");
            scanning_home_textBlock1_agentID = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.agentID");
            scanning_home_textBlock1_ADconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.ADconn");
            scanning_home_textBlock1_agentservice = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.agentservice");
            scanning_home_textBlock1_WMIconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.WMIconn");
            scanning_home_textBlock1_detectAV = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.detectAV");
            scanning_home_textBlock1_agentbinary = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.agentbinary");
            scanning_home_textBlock1_DSconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.DSconn");
            scanning_home_textBlock1_DCconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.DCconn");
            scanning_home_textBlock1_PMPconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.PMPconn");
            scanning_home_textBlock1_VMPconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.VMPconn");
            scanning_home_textBlock1_DLPconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.DLPconn");
            scanning_home_textBlock1_UESconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.UESconn");
            scanning_home_textBlock1_ACPconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.ACPconn");
            scanning_home_textBlock1_DCPconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.DCPconn");
            scanning_home_textBlock1_NSconn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.NSconn");
            scanning_home_textBlock1_RDSConn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.RDSconn");
            // In this run the RDS, RPP, MPP, EPP and EA fields all end in "Conn", while the keys
            // still end in "conn". Matching a home field to its scanning_textBlock1_ partner
            // therefore needs a case-insensitive search.
            scanning_home_textBlock1_RPPConn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.RPPconn");
            scanning_home_textBlock1_MPPConn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.MPPconn");
            scanning_home_textBlock1_EPPConn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.EPPconn");
            scanning_home_textBlock1_EAConn = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning.home.EAconn");

            // Twelve siv agent name texts from "scanning_imageview.<tag>_agent_name": dc, pmp,
            // vmp, rap, ues, acp, dlp, dcp, rpp, mpp, epp, ea. The field prefix siv_ stands for
            // the key segment scanning_imageview.
            siv_dcagent_name     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.dc_agent_name");
            siv_pmpagent_name    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.pmp_agent_name");
            siv_vmpagent_name    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.vmp_agent_name");
            siv_rapagent_name    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.rap_agent_name");
            siv_uesagent_name    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.ues_agent_name");
            siv_acpagent_name    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.acp_agent_name");
            siv_dlpagent_name    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.dlp_agent_name");
            siv_dcpagent_name    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.dcp_agent_name");
            siv_rppagent_name    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.rpp_agent_name");
            siv_mppagent_name    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.mpp_agent_name");
            siv_eppagent_name    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.epp_agent_name");
            siv_eaagent_name     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.ea_agent_name");
            // Non-agent names in the same key segment: os, wmi, service, ad and crash. Each reads
            // "scanning_imageview.<leaf>_name".
            siv_os_name          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.os_name");
            siv_wmi_name         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.wmi_name");
            siv_service_name     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.service_name");
            siv_ad_name          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.ad_name");
            siv_crash_name       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.crash_name");
            // siv_viaproxy is followed by message texts: errmsg_img, errmsg_srv, errmsg_wmi,
            // warnmsg_crash, warnmsg_dc and errmsg_agent. The errmsg_ and warnmsg_ leaves match
            // the field suffixes one for one.
            siv_viaproxy         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.viaproxy");
            siv_errmsg_img       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.errmsg_img");
            siv_errmsg_srv       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.errmsg_srv");
            siv_errmsg_wmi       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.errmsg_wmi");
            siv_warnmsg_crash    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.warnmsg_crash");
            siv_warnmsg_dc       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.warnmsg_dc");
            siv_errmsg_agent     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.errmsg_agent");
            // The only tooltip in the siv run, read from "scanning_imageview.noissues.tooltip".
            siv_noissues_tooltip = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.noissues.tooltip");

            // The ss section. textBlock3 has a per-tag first line from "ss.<tag>statdes1" for
            // eleven tags (dc, pmp, vmp, acp, ues, dcp, dlp, rpp, epp, mpp, ea), with no rap line.
            // In this run epp comes before mpp.
            ss_textBlock1        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.srvstat");
            ss_textBlock3_dc_line1 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.dcstatdes1");
            ss_textBlock3_pmp_line1= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.pmpstatdes1");
            ss_textBlock3_vmp_line1= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.vmpstatdes1");
            ss_textBlock3_acp_line1= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.acpstatdes1");
            ss_textBlock3_ues_line1= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.uesstatdes1");
            ss_textBlock3_dcp_line1 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.dcpstatdes1");
            ss_textBlock3_dlp_line1 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.dlpstatdes1");
            ss_textBlock3_rpp_line1 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.rppstatdes1");
            ss_textBlock3_epp_line1 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.eppstatdes1");
            ss_textBlock3_mpp_line1 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.mppstatdes1");
            ss_textBlock3_ea_line1 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.eastatdes1");
            // One shared second line, "ss.statdes2", serves every tag's first line above. Changing
            // it affects all eleven tags at once.
            ss_textBlock3_line2    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.statdes2");
            ss_textBlock2        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.retstat");
            // ss_strtsrv has its tooltip key with the ".tooltip" suffix. ss_msg reads "ss.srvstop"
            // and ss_msg_srvstrted reads "ss.srvstrted". The bare field ss_msg does not reveal its
            // key, so search by key when tracing it.
            ss_strtsrv           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.strtsrv");
            ss_strtsrv_tooltip   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.strtsrv.tooltip");
            ss_msg               = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.srvstop");
            ss_msg_srvstrted     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.ss.srvstrted");

            // The start section. Per-tag texts come from "start.<tag>", with no rap entry, for
            // eleven tags: dc, pmp, vmp, acp, dlp, ues, dcp, rpp, mpp, epp, ea. The field names
            // put the tag before textBlock2, unlike the other sections, which put it after.
            start_dc_textBlock2  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.start.dc");
            start_pmp_textBlock2 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.start.pmp");
            start_vmp_textBlock2 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.start.vmp");
            start_acp_textBlock2 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.start.acp");
            start_dlp_textBlock2 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.start.dlp");
            start_ues_textBlock2 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.start.ues");
            start_dcp_textBlock2 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.start.dcp");
            start_rpp_textBlock2 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.start.rpp");
            start_mpp_textBlock2 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.start.mpp");
            start_epp_textBlock2 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.start.epp");
            start_ea_textBlock2 = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.start.ea");
            // The tooltip reads "start.tooltip" and the button label reads "start.strttst".
            // Neither key shares a stem with its field name.
            start_btn_button1_tooltip= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.start.tooltip");
            start_button1        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.start.strttst");

            // The sysinfo section, with the field prefix si_. Its textBlock1, 3, 4 and 5 fields
            // read sysinfo, compdet, agentinfo and agentdet, and there is no textBlock2.
            si_textBlock1        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.sysinfo");
            si_textBlock3        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.compdet");
            si_textBlock4        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.agentinfo");
            si_textBlock5        = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.agentdet");
            si_retinfo           = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.retinfo");
            // Nineteen si_datagrid1_ texts, each from "sysinfo.datagrid1.<leaf>", with the leaf
            // equal to the field suffix, from adminshare through utctime.
            si_datagrid1_adminshare = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.adminshare");
            si_datagrid1_curtime = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.curtime");
            si_datagrid1_daysavetime = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.daysavetime");
            si_datagrid1_daysave = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.daysave");
            si_datagrid1_lastIP  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.lastIP");
            si_datagrid1_domainname = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.domainname");
            si_datagrid1_IPaddress = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.IPaddress");
            si_datagrid1_lang    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.lang");
            si_datagrid1_macaddress = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.macaddress");
            si_datagrid1_machinename = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.machinename");
            si_datagrid1_srvtag  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.srvtag");
            si_datagrid1_uuid    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.uuid");
            si_datagrid1_os      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.os");
            si_datagrid1_srvpack = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.srvpack");
            si_datagrid1_timeoffset = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.timeoffset");
            si_datagrid1_machinetype = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.machinetype");
            si_datagrid1_stdtime = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.stdtime");
            si_datagrid1_utcoffset = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.utcoffset");
            si_datagrid1_utctime = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid1.utctime");

            // Eleven si_datagrid2_ texts from "sysinfo.datagrid2.<leaf>". The leaf and suffix
            // match here too, for example si_datagrid2_DSsyn reads "sysinfo.datagrid2.DSsyn".
            si_datagrid2_agentversion = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid2.agentversion");
            si_datagrid2_loglevel    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid2.loglevel");
            si_datagrid2_refreshinter = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid2.refreshinter");
            si_datagrid2_pollinter = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid2.pollinter");
            si_datagrid2_installdir = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid2.installdir");
            si_datagrid2_slotresettime = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid2.slotresettime");
            si_datagrid2_nextrefresh = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid2.nextrefresh");
            si_datagrid2_agentsyn    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid2.agentsyn");
            si_datagrid2_DSsyn       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid2.DSsyn");
            si_datagrid2_refreshexpireinter = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid2.refreshexpireinter");
            si_datagrid2_dslastcontact= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.sysinfo.datagrid2.dslastcontact");

            // viewlog access-denied title and message. The keys are mixed case (AccessDenied,
            // AccessDeniedMessage), so keep them exactly as written.
            viewlog_accessDenied = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.AccessDenied");
            viewlog_accessDeniedMessage = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.AccessDeniedMessage");
            // Eighteen viewlog node texts. Several field names differ from their key leaves:
            // systemInfoNode reads systinfo, patchNode reads patchmgmt, onDemandNode reads
            // ondmdsrv and remoteControlNode reads rmtctrl.
            viewlog_systemInfoNode = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.systinfo");
            viewlog_agentNode    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.agent");
            viewlog_configNode   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.config");
            viewlog_patchNode    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.patchmgmt");
            viewlog_softwareDeploymentNode = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.swdeploy");
            viewlog_inventoryNode= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.inv");
            viewlog_usbNode      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.usbmgmt");
            viewlog_powerReportsNode = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.pwrrpt");
            viewlog_onDemandNode = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.ondmdsrv");
            viewlog_remoteControlNode= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.rmtctrl");
            viewlog_appcontrol   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.appcontrol");
            viewlog_endpointDLP  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.endpointDLP");
            viewlog_devcontrol   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.devcontrol");
            viewlog_bitlocker    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.bitlocker");
            viewlog_browsersec   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.browsersec");
            viewlog_endpointAnalytics = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.endpointanalytics");
            // viewlog_remoteOffice reads "viewlog.remoteOfficeHistory", a longer leaf than the
            // field name. viewlog_othersNode and viewlog_log read others and log.
            viewlog_remoteOffice = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.remoteOfficeHistory");
            viewlog_othersNode   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.others");
            viewlog_log          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.log");
            // setpath and its tooltip, paired by the ".tooltip" suffix like the other button
            // texts.
            viewlog_setpath      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.setpath");
            viewlog_setpath_tooltip  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.setpath.tooltip");
            // Six message box texts under "viewlog.msgbox.". Field and key leaves differ slightly:
            // closefileques reads closefilesques and closefile reads closefiles, each with an
            // extra "s" in the key.
            viewlog_msgbox_closefileques  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.msgbox.closefilesques");
            viewlog_msgbox_closefile      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.msgbox.closefiles");
            viewlog_msgbox_reloadlogques  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.msgbox.reloadlogques");
            viewlog_msgbox_filecreated    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.msgbox.filecreated");
            viewlog_msgbox_reloadques     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.msgbox.reloadques");
            viewlog_msgbox_filechanged    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.msgbox.filechanged");

            // The viewlog_dispname_ texts all read "viewlog.dispname.<leaf>", and the leaf equals
            // the field suffix in each case shown. To add a name, add one field assignment and one
            // key that follow this pattern.
            viewlog_dispname_agentinst    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.agentinst");
            viewlog_dispname_srvexec      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.srvexec");
            viewlog_dispname_servercon    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.servercon");
            viewlog_dispname_refreshslot  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.refreshslot");
            viewlog_dispname_upgrade      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.upgrade");
            viewlog_dispname_eventnotrec  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.eventnotrec");

            // Configuration and message dispname texts, from configfiltstat through
            // internmsgevent. Only the key leaf tells these strings apart, so each must stay
            // unique under "viewlog.dispname.".
            viewlog_dispname_configfiltstat = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.configfiltstat");
            viewlog_dispname_appconfigstat = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.appconfigstat");
            viewlog_dispname_compconfig   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.compconfig");
            viewlog_dispname_userconfig   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.userconfig");
            viewlog_dispname_immedconfig  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.immedconfig");
            viewlog_dispname_internmsg    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.internmsg");
            viewlog_dispname_internmsgevent= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.internmsgevent");
            // Patch and driver dispname texts. The driverpatchisnt leaf is spelled the same in the
            // field and the key, so a search for either spelling finds both.
            viewlog_dispname_patchevents  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.patchevents");
            viewlog_dispname_patchdet     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.patchdet");
            viewlog_dispname_patchinst    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.patchinst");
            viewlog_dispname_driverpatchscan = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.driverpatchscan");
            viewlog_dispname_driverpatchisnt = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.driverpatchisnt");
            viewlog_dispname_devdriver    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.devdriver");
            viewlog_dispname_patchinstdet = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.patchinstdet");
            viewlog_dispname_patchscanmod = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.patchscanmod");
            // Software and inventory dispname texts, from swinstuninst through swmetsumm. Each has
            // its own key, even where the leaves share a stem, as swinstuninst and
            // swinstuninstevents do.
            viewlog_dispname_swinstuninst = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.swinstuninst");
            viewlog_dispname_prepostdepscript = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.prepostdepscript");
            viewlog_dispname_invscanevents= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.invscanevents");
            viewlog_dispname_invscandet   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.invscandet");
            viewlog_dispname_swinstuninstevents = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.swinstuninstevents");
            viewlog_dispname_prohibsw     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.prohibsw");
            viewlog_dispname_swmonitoring = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.swmonitoring");
            viewlog_dispname_swmetsumm    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.swmetsumm");
            // USB, on-demand, power and rds dispname texts, from usbaddremevents through rdsqldet.
            viewlog_dispname_usbaddremevents= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.usbaddremevents");
            viewlog_dispname_usbaddremeventdet= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.usbaddremeventdet");
            viewlog_dispname_usbcompconfig= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.usbcompconfig");
            viewlog_dispname_usbuserconfig= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.usbuserconfig");
            viewlog_dispname_usbsummstat  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.usbsummstat");
            viewlog_dispname_usbsummrep   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.usbsummrep");
            viewlog_dispname_ondemevents  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.ondemevents");
            viewlog_dispname_notifycscon  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.notifycscon");
            viewlog_dispname_powereveact  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.powereveact");
            viewlog_dispname_rdsimgdet    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.rdsimgdet");
            viewlog_dispname_rdssrvdet    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.rdssrvdet");
            viewlog_dispname_rdsqldet     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.rdsqldet");
            // Dispname texts whose leaves carry mixed case, such as acpipelogServer and
            // Privilager. The literal is passed through verbatim, so the case must match the
            // stored key.
            viewlog_dispname_acpipelogServer= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.acpipelogServer");
            viewlog_dispname_dcprocmon    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.dcprocmon");
            viewlog_dispname_Privilager   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.Privilager");
            viewlog_dispname_verifytrusted= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.verifytrusted");
            // The ues_ and devaction_ dispname texts. The field names keep the same leaf as the
            // keys, including uesFaUser, which lacks the underscore its ues_ neighbours have.
            viewlog_dispname_ues_agentserviceaccess = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.ues_agentserviceaccess");
            viewlog_dispname_ues_agentservice       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.ues_agentservice");
            viewlog_dispname_ues_AgentTrayIcon      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.ues_AgentTrayIcon");
            viewlog_dispname_ues_deviceaccess       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.ues_deviceaccess");
            viewlog_dispname_devaction_agentservice = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.devaction_agentservice");
            viewlog_dispname_devaction_computer     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.devaction_computer");
            viewlog_dispname_devaction_user         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.devaction_user");
            viewlog_dispname_ues_devsummaryAccess   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.ues_devsummaryAccess");
            viewlog_dispname_ues_devsummary         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.ues_devsummary");
            viewlog_dispname_ues_DeviceTempAccess   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.ues_DeviceTempAccess");
            viewlog_dispname_ues_DeviceNotificationAlert = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.ues_DeviceNotificationAlert");
            viewlog_dispname_ues_faSummary          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.ues_faSummary");
            viewlog_dispname_uesFaUser              = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.uesFaUser");
            viewlog_dispname_ues_FileShadow         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.ues_FileShadow");
            viewlog_dispname_ues_BitLockerMgmt      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.ues_BitLockerMgmt");
            viewlog_dispname_ues_EncryptionManager  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.ues_EncryptionManager");
            // Dispname texts from bspagentaccess through dlpagent, several with mixed-case leaves
            // such as MEDLP and UEMSProcessMonitor. These are kept exactly as written.
            viewlog_dispname_bspagentaccess         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.bspagentaccess");
            viewlog_dispname_bmagent                = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.bmagent");
            viewlog_dispname_bmagentinstaller       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.bmagentinstaller");
            viewlog_dispname_dcipscope              = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.dcipscope");
            viewlog_dispname_MEDLP                  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.MEDLP");
            viewlog_dispname_MEEventPost            = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.MEEventPost");
            viewlog_dispname_MEFileProtect          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.MEFileProtect");
            viewlog_dispname_NetFilter              = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.NetFilter");
            viewlog_dispname_UEMSProcessMonitor     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.UEMSProcessMonitor");
            viewlog_dispname_DLPUninstaller         = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.DLPUninstaller");
            viewlog_dispname_dlpagent               = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.dlpagent");
            // Fourteen ea dispname texts, from eaagent through eaalerts, each under
            // "viewlog.dispname.ea<leaf>".
            viewlog_dispname_eaagent                = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.eaagent");
            viewlog_dispname_eahttphandler          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.eahttphandler");
            viewlog_dispname_eareplication          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.eareplication");
            viewlog_dispname_eaperfmon              = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.eaperfmon");
            viewlog_dispname_eascanner              = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.eascanner");
            viewlog_dispname_eatelemetry            = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.eatelemetry");
            viewlog_dispname_eascore                = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.eascore");
            viewlog_dispname_eaeventtracer          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.eaeventtracer");
            viewlog_dispname_eadatamanager          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.eadatamanager");
            viewlog_dispname_eadataqueue            = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.eadataqueue");
            viewlog_dispname_eaworkflow             = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.eaworkflow");
            viewlog_dispname_easensor               = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.easensor");
            viewlog_dispname_eaengage               = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.eaengage");
            viewlog_dispname_eaalerts               = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.dispname.eaalerts");
            // open, close and reload labels and their tooltips, each tooltip read from the label
            // key plus ".tooltip".
            viewlog_lbl_open     = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.open");
            viewlog_lbl_close    = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.close");
            viewlog_lbl_reload   = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.reload");
            viewlog_lbl_open_tooltip = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.open.tooltip");
            viewlog_lbl_close_tooltip= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.close.tooltip");
            viewlog_lbl_reload_tooltip= I18Handler.GetValueForKey("dc.agent.troubleshootingtool.viewlog.reload.tooltip");
            // The wmi section. wmi_textBlock1 reads wmicon, wmi_textBlock3 reads wmistat and
            // wmi_textBlock2 reads scancon, written in the order 1, 3, 2, which has no effect.
            wmi_textBlock1       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.wmi.wmicon");
            wmi_textBlock3       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.wmi.wmistat");
            wmi_textBlock2       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.wmi.scancon");
            // The start-service button and its tooltip, then the resolve and srvstarted texts. The
            // wmi button keys use the short "strtsrv" leaf, like the ss section.
            wmi_btn_strtsrv      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.wmi.strtsrv");
            wmi_btn_strtsrv_tooltip = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.wmi.strtsrv.tooltip");
            wmi_resolve          = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.wmi.resolve");
            wmi_srvstarted       = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.wmi.srvstarted");
            // Three wmi_datagrid_ texts, from wmisrv, connectivity and sample, under
            // "wmi.datagrid.".
            wmi_datagrid_wmisrv  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.wmi.datagrid.wmisrv");
            wmi_datagrid_connectivity = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.wmi.datagrid.connectivity");
            wmi_datagrid_sample  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.wmi.datagrid.sample");

            // The waitingForApproval texts under "waitingforapproval.". The three status words are
            // read from lower-case leaves, while the Key entry reads the capitalised leaf "Key",
            // so keep the casing exactly as written.
            waitingForApproval_Approved = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.waitingforapproval.approved");
            waitingForApproval_Pending  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.waitingforapproval.pending");
            waitingForApproval_Unknown  = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.waitingforapproval.unknown");
            waitingForApproval_Key      = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.waitingforapproval.Key");
            // The tooltips are split into numbered parts: three for unknown (Part1, Part2, Part3)
            // and two for pending (Part1, Part2). Each part is its own string. Joining them in
            // order is left to the caller, and a new part needs both a new field and a new key.
            waitingForApproval_UnknownToolTipPartOne = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.waitingforapproval.unknown.Part1");
            waitingForApproval_UnknownToolTipPartTwo = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.waitingforapproval.unknown.Part2");
            waitingForApproval_UnknownToolTipPartThree = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.waitingforapproval.unknown.Part3");
            waitingForApproval_PendingToolTipPartOne = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.waitingforapproval.pending.Part1");
            waitingForApproval_PendingToolTipPartTwo = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.waitingforapproval.pending.Part2");

            // The certInstallationButton texts read from "certinstallationbutton.<leaf>": text,
            // tooltip and InProgress. InProgress is mixed case, unlike its two neighbours.
            certInstallationButton = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.certinstallationbutton.text");
            certInstallationButtonToolTip = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.certinstallationbutton.tooltip");
            certInstallationInProgress = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.certinstallationbutton.InProgress");
            // LearnMore reads "Learnmore" with a lower-case m, so the field and key casing differ.
            LearnMore = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.Learnmore");
            // scanning_unsupportedos reads a key under "scanning_imageview."
            // (errmsg_Unsupportedos), although the field has the scanning_ prefix instead of siv_.
            // Search by key to find it next to the other scanning_imageview texts.
            scanning_unsupportedos = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.scanning_imageview.errmsg_Unsupportedos");
            // A warning text and an error text for the same auth parameters condition, read from
            // separate keys, wrnmsg_ and errmsg_. Both are loaded, and which one to show is
            // decided by whoever reads these fields.
            authParamsWarningMessage = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.wrnmsg_authParamsNotPresent");
            authParamsErrorMessage = I18Handler.GetValueForKey("dc.agent.troubleshootingtool.errmsg_authParamsNotPresent");
        }

        #endregion
    }
}
