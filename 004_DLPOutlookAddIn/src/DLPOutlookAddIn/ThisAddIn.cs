using System;
using System.Collections.Generic;
using CommonStructuresNET;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DLPOutlookAddIn
{
    /// <summary>
    /// The add-in as Outlook runs it: Outlook creates it with its Application, calls Startup,
    /// and asks it for the ribbon. On start-up it loads the leak-prevention policy and from then
    /// on scans every mail that is sent.
    /// </summary>
    public class ThisAddIn
    {
        public Outlook.Application Application { get; private set; }

        /// <summary>The leak-prevention policy file (JSON) the host names.</summary>
        public string PolicyFilePath { get; set; }

        public ThisAddIn(Outlook.Application application)
        {
            Application = application;
            Globals.ThisAddIn = this;
        }

        public void Startup()
        {
            Util.ns = Application.GetNamespace("MAPI");
            try
            {
                OutlookPolicy policy = AgentUtil.PolicyUtil.GetOutlookPolicyFromDlpPolicy(AgentUtil.PolicyUtil.GetDlpPolicyFromFile(PolicyFilePath));
                lock (Util.PolicyLock)
                {
                    Util.Policy = policy;
                }
                AgentUtil.LoggerUtil.InfoLog($"Policy version {policy.PolicyVersion} loaded", "Startup");
            }
            catch (Exception ex)
            {
                AgentUtil.LoggerUtil.ErrorLog("Policy not loaded : " + ex.Message, "Startup");
            }
            Application.ItemSend += Application_ItemSend;
        }

        public void Shutdown()
        {
            Application.ItemSend -= Application_ItemSend;
        }

        public Office.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return new Ribbon1();
        }

        /// <summary>
        /// Scans the attachments, body and subject of a mail being sent; the send is stopped only
        /// when the user cancels it in the scan window.
        /// </summary>
        private void Application_ItemSend(object Item, ref bool Cancel)
        {
            try
            {
                Outlook.MailItem mailItem = Item as Outlook.MailItem;
                if (mailItem == null)
                {
                    return;
                }
                ScanAttachmentsResult result = OutlookUtil.ScanAttachments(mailItem.Attachments, new List<Edlp.DataClassification.ClassificationWrapper2>(),
                    mailItem.Body, mailItem.Subject, new List<string>());
                AgentUtil.LoggerUtil.InfoLog($"Scan result : {result}", "Application_ItemSend");
                if (result == ScanAttachmentsResult.UserCanceled)
                {
                    Cancel = true;
                }
            }
            catch (Exception ex)
            {
                AgentUtil.LoggerUtil.ErrorLog("Exception caught : " + ex.Message + "\nStackTrace : " + ex.StackTrace, "Application_ItemSend");
            }
        }
    }

    internal static class Globals
    {
        public static ThisAddIn ThisAddIn;
    }
}
