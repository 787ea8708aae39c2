/*
 * Plain enums giving the OS BitLocker support state and the overall prerequisite outcome, each
 * with Unknown at zero.
 */
namespace BitlockerMgmt
{
    public enum OsSupportType
    {
        Unknown = 0,
        SupportedAndWmiAvailable = 1,
        SupportedAndDisabled = 2,
        Unsupported = 3,
        SupportedAndWmiFailure = 4
    }

    public enum OveralPrerequisites
    {
        Unknown = 0,
        Success = 1,
        Failed = 2
    }
}
