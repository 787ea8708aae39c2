/*
 * Mail folder kinds; Receive is an alias for Inbox's value 0.
 */
namespace DLPOutlookAddIn
{
    enum MailType
    {
        Inbox = 0,
        Sent,
        Unknown,
        Receive = Inbox,
    }
}
