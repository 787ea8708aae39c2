/*
 * Integer codes from the Windows device-change interface: the device-type values found in a
 * broadcast header and the event codes carried in WParam of WM_DEVICECHANGE. Being const fields,
 * they serve directly as case labels in DriveDetector's switch statements.
 */
using System.Diagnostics.CodeAnalysis;

namespace FileShadow
{
    /// <summary>
    /// Compared against the second 32-bit field of each broadcast record.
    /// </summary>
    class ENUM_DBCH_DEVICETYPE
    {
        internal const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        internal const int DBT_DEVTYP_HANDLE = 6;
        internal const int DBT_DEVTYP_OEM = 0;
        internal const int DBT_DEVTYP_PORT = 3;
        internal const int DBT_DEVTYP_VOLUME = 2;
    }


    /// <summary>
    /// Compared against the message's WParam.
    /// </summary>
    class ENUM_WM_DEVICECHANGE
    {
        internal const int DBT_CONFIGCHANGECANCELED = 25;
        internal const int DBT_CONFIGCHANGED = 24;
        internal const int DBT_CUSTOMEVENT = 32774; //0x8006;
        internal const int DBT_DEVICEARRIVAL = 32768; //0x8000;
        internal const int DBT_DEVICEQUERYREMOVE = 32769; //0x8001;
        internal const int DBT_DEVICEQUERYREMOVEFAILED = 32770; //0x8002;
        internal const int DBT_DEVICEREMOVECOMPLETE = 32772; //0x8004;
        internal const int DBT_DEVICEREMOVEPENDING = 32771; //0x8003;
        internal const int DBT_DEVICETYPESPECIFIC = 32773; //0x8005;
        internal const int DBT_DEVNODES_CHANGED = 7;
        internal const int DBT_QUERYCHANGECONFIG = 23;
        internal const int DBT_USERDEFINED = 65535;
    }
}
