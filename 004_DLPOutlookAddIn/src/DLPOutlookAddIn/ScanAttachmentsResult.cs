/*
 * Outcome of an attachment scan; Undefined is the default value 0.
 */
namespace DLPOutlookAddIn
{
    enum ScanAttachmentsResult
    {
        Undefined,
        Work,
        NonWork,
        UserCanceled,
        Error,
    }
}
