/*
 * Names firmware kinds, with Unknown at zero and Max last.
 */
namespace AgentUtil
{
    public enum FirmwareType
    {
        FirmwareTypeUnknown = 0,
        FirmwareTypeBios = 1,
        FirmwareTypeUefi = 2,
        FirmwareTypeMax = 3
    }
}
