/*
 * Bit flags choosing which BitLocker data kinds to post, combinable.
 */
namespace BitlockerMgmt
{
    [System.Flags]
    public enum BitLockerDataPostType
    {
        None = 0,
        Status = 1 << 0,
        RecoveryKey = 1 << 1,
        Password = 1 << 2,
        TPM = 1 << 3
    }
}
