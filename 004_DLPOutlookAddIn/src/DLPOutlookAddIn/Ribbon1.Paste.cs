using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DLPOutlookAddIn
{
	public partial class Ribbon1
	{
		/// <summary>
		/// Pastes the sensitive content that the agent put on the clipboard (format CF_LORRORIA_DATA)
		/// into the mail being written, picked as the attach override picks it.
		/// </summary>
		public void OnPasteSensitiveContentClick(Office.IRibbonControl control)
		{
			string content = System.Windows.Forms.Clipboard.GetData("CF_LORRORIA_DATA") as string;
			if (string.IsNullOrEmpty(content))
			{
				AgentUtil.LoggerUtil.ErrorLog("No sensitive content on the clipboard", "OnPasteSensitiveContentClick");
				return;
			}

			Outlook.MailItem mailItem = null;
			if (control.Context is Outlook.Explorer explorer)
			{
				mailItem = explorer.ActiveInlineResponse as Outlook.MailItem;
			}
			else if (control.Context is Outlook.Inspector inspector)
			{
				mailItem = inspector.CurrentItem as Outlook.MailItem;
			}

			if (mailItem == null)
			{
				AgentUtil.LoggerUtil.ErrorLog("No mail being written", "OnPasteSensitiveContentClick");
				return;
			}
			mailItem.Body += content;
		}
	}
}
