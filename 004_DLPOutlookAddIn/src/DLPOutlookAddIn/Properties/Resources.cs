using System.Drawing;

namespace DLPOutlookAddIn.Properties
{
    /// <summary>
    /// The add-in's images, embedded in the assembly.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap welrerel_client
        {
            get { return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("DLPOutlookAddIn.Properties.welrerel_client.png")); }
        }
    }
}
