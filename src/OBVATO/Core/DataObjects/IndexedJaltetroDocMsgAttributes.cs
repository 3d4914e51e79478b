/*
 * Columns of the index of message documents: sender, recipients, date, subject and attachment.
 */
namespace OBVATO.Core.DataObjects
{
    public enum IndexedJaltetroDocMsgAttributes
    {
        Sender,

        ToRecipients,

        CcRecipients,

        SentOn,

        Subject,

        Attachment
    }
}
