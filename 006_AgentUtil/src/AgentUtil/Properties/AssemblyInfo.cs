using System.Runtime.CompilerServices;

// The library's classes are internal, as written; each assembly that calls them is named here.
[assembly: InternalsVisibleTo("AgentTrayIcon")]
[assembly: InternalsVisibleTo("EncryptionManager")]
[assembly: InternalsVisibleTo("DLPOutlookAddIn")]
[assembly: InternalsVisibleTo("uesDeviceTempAccess")]
[assembly: InternalsVisibleTo("FileShadow")]
[assembly: InternalsVisibleTo("BitlockerMgmt")]
[assembly: InternalsVisibleTo("AgentClientApps.Tests")]
[assembly: InternalsVisibleTo("OutlookHost")]
[assembly: InternalsVisibleTo("EncryptionDialogs")]
