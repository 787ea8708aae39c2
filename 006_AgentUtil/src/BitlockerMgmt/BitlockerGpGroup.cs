/*
 * Groups of BitLocker policy settings: common, OS, data and removable drives.
 */
namespace BitlockerMgmt
{
    public enum BitlockerGpGroup
    {
        Common = 0,
        OsDrive = 1,
        DataDrives = 2,
        RemovableDrives = 3
    }
}
