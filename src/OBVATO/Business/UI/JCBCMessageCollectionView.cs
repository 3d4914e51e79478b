/*
 * Shows a given message collection as a read-only grid with date, type, parties and subject
 * columns, identifying each row by its message Id.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The Business Connect messages (faxes, texts, voice mails: the indexed messages of the firm's
    /// phone accounts), shown in the Business Connect screen.
    /// </summary>
    public class JCBCMessageCollectionView : JCCollectionView
    {
        public JCBCMessageCollectionView(IndexedBCMessageCollection messages, Context context, JCContainerManager containerManager = null)
            : base(messages, context, containerManager)
        {
            ModelUniqueTag = "JCBCMessageCollectionView";
            // The date column is passed a null context.
            ColumnDefinitions.Add(new JCDateColumnDefinition(ColumnStrings.Col_DateTime, "CreationTime", null, true) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".CreationTime" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Type, "Type", true) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Type" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.BCFrom, "From", true) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".From" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.BCTo, "To", true) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".To" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.BCSubject, "Subject") { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Subject" });
        }

        protected override object GetId(object item)
        {
            // The cast throws InvalidCastException for any item that is not an IndexedBCMessage.
            return ((IndexedBCMessage)item).Id;
        }
    }
}
