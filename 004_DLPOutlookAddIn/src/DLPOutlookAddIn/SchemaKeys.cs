namespace DLPOutlookAddIn
{
	/// <summary>
	/// Class for holding property schema keys for Outlook Properties.
	/// </summary>
	internal class SchemaKeys
	{
		/// <summary>
		/// Marks a message item as having pending work.
		/// </summary>
		public static string HasWork = "HasWork";
		/// <summary>
		/// Flags a cancelled content scan.
		/// </summary>
		public static string ContentScanCancel = "ContentScanCancel";
	}
}
