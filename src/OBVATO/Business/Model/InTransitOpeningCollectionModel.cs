/*
 * Exposes a set of ledger transactions as editable row models and saves them back in one call.
 * Each row wraps one GLTransaction, and GetSourceItem maps a row back to the transaction it edits.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class InTransitOpeningCollectionModel : BusinessObjectCollectionModel<InTransitOpeningItemModel, GLTransaction>
    {
        public InTransitOpeningCollectionModel(GLTransactionCollection details) : base(details)
        {
            // Builds the row models from the source transactions as soon as the collection is
            // created.
            InitializeCollection();
        }

        protected override InTransitOpeningItemModel CreateItem(GLTransaction sourceItem)
        {
            return new InTransitOpeningItemModel(sourceItem);
        }

        protected override GLTransaction GetSourceItem(InTransitOpeningItemModel item)
        {
            return item.TransitTransaction;
        }

        public override string Name => ModelStrings.TxtOutstandingCheck;

        /// <summary>
        /// Saves only when the source is a GLTransactionCollection and returns that save's status;
        /// otherwise it returns Status.None without saving.
        /// </summary>
        public Status Save()
        {
            Status result = Status.None;

            if (m_SourceCollection is GLTransactionCollection)
            {
                var collection = m_SourceCollection as GLTransactionCollection;
                result = collection.Save();
            }
            return result;
        }
    }
}
