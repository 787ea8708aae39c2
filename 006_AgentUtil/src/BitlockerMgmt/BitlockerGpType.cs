/*
 * Kinds of BitLocker policy effect: Na, ChangeFlow or CauseError, numbered 0 to 2.
 */
namespace BitlockerMgmt
{
    public enum BitlockerGpType
    {
        Na = 0,
        ChangeFlow = 1,
        CauseError = 2
    }
}
