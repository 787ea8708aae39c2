/*
 * Flag values for how encryption runs; zero means Full_Space.
 */
namespace BitlockerMgmt
{
    [System.Flags]
    public enum EncryptionLevel
    {
        Full_Space = 0,
        Used_Space = 1 << 0,
        On_Demand_Wipe = 1 << 1,
        Synchronous = 1 << 16
    }
}
