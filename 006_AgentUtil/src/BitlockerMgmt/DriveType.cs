/*
 * Bit flags for drive kinds; None is zero and the others combine.
 */
namespace BitlockerMgmt
{
    [System.Flags]
    public enum DriveType
    {
        None = 0,
        OS_Drive = 1 << 0,
        Data_Drive = 1 << 1,
        Removable_Drive = 1 << 2
    }
}
