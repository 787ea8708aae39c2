/*
 * Enums for TPM ownership readiness and test status, zero meaning unknown or nothing failed.
 */
namespace BitlockerMgmt
{
    public enum TpmOwnership
    {
        Unknown = 0,
        AvailableAndReadyForUse = 1,
        AvailableAndNotReadyForUse = 2,
        Unavailable = 3
    }

    public enum TestStatus
    {
        NotFailed_and_NonePending = 0,
        Failed = 1,
        Pending = 2
    }
}
