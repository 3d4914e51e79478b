/*
 * Pages SubLedgerTransaction records through BTSubLedgerTransaction for a virtualized list.
 * LoadRange fetches one window of rows plus the total under the current search text, filters and
 * preset criteria. GetIds returns the matching ids in sort order, and GetRealCount counts under
 * criteria only. The default order is date descending with id as a tie-break. FillAttributeMapping
 * links each "Data.*" key to transaction attributes, plus a few on the matter and actor entities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public class VirtualizedIndexedSubLedgerTransactionCollection : VirtualizedObjectCollection<IndexedObject<SubLedgerTransaction>>
    {
        #region Constructors
        public VirtualizedIndexedSubLedgerTransactionCollection(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Passes the requested idAttribute to the search, or StandardAttributes.Id when none is
        /// given. The search uses the current sort, search text, filters and preset criteria.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BTSubLedgerTransaction.SearchSubLedgerTransactionIds(
                Context,
                GetSortDescriptor(SortDescriptions, true),
                SearchString,
                Filters,
                m_PresetCriteria,
                idAttribute ?? StandardAttributes.Id);
        }

        /// <summary>
        /// Counts with search text and filters set to null, so only criteria narrow the result. A
        /// non-null argument takes the place of the preset criteria entirely.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BTSubLedgerTransaction.CountSubLedgerTransactions(
                Context,
                null,
                null,
                criteria ?? m_PresetCriteria);
        }
        #endregion

        #region Virtual
        /// <summary>
        /// Date comes first, then id, both descending. Transactions on the same date therefore
        /// still have a fixed order, the highest id first. Example: two rows dated the same day
        /// with ids 40 and 41 come out as 41, then 40.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, SortOrder.Descending);
            sortDescriptor.Add(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, SortOrder.Descending);
        }

        /// <summary>
        /// Loads one page after counting the full match, so the caller receives both the window and
        /// the overall size.
        /// </summary>
        protected override IList<IndexedObject<SubLedgerTransaction>> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // This count includes search text and filters, unlike GetRealCount. The long result is
            // narrowed to int.
            overallCount = (int)BTSubLedgerTransaction.CountSubLedgerTransactions(Context, SearchString, Filters, m_PresetCriteria);

            // The page uses the same search text, filters and preset criteria as the count above.
            // Page size and start index are passed as uint.
            var result = BTSubLedgerTransaction.SearchSubLedgerTransactions(Context, GetSortDescriptor(sortDescriptions, true), SearchString, Filters, m_PresetCriteria, null, (uint)count, (uint)startIndex);

            return result;
        }

        /// <summary>
        /// Most keys read attributes of the transaction entity.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id));
            // Matter number and actor name are read from the related matter and actor entities
            // rather than from the transaction.
            m_AttributesMapping.Add("Data.MatterNumber", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.Number));
            m_AttributesMapping.Add("Data.ActorName", new Tuple<Enum, Enum>(IndexedDataEntity.Actor, IndexedActorAttributes.Name));
            m_AttributesMapping.Add("Data.Date", new Tuple<Enum, Enum>(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date));
            m_AttributesMapping.Add("Data.Number", new Tuple<Enum, Enum>(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Number));
            m_AttributesMapping.Add("Data.Reference", new Tuple<Enum, Enum>(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Reference));
            m_AttributesMapping.Add("Data.Type", new Tuple<Enum, Enum>(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Type));
            m_AttributesMapping.Add("Data.PaymentMode", new Tuple<Enum, Enum>(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.PaymentMode));
            m_AttributesMapping.Add("Data.Billing", new Tuple<Enum, Enum>(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Billing));
            m_AttributesMapping.Add("Data.Cashing", new Tuple<Enum, Enum>(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Cashing));
            m_AttributesMapping.Add("Data.Balance", new Tuple<Enum, Enum>(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Balance));
            m_AttributesMapping.Add("Data.Provision", new Tuple<Enum, Enum>(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Provision));
            m_AttributesMapping.Add("Data.ThrustDeposit", new Tuple<Enum, Enum>(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.ThrustDeposit));
            m_AttributesMapping.Add("Data.ThrustWithdrawal", new Tuple<Enum, Enum>(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.ThrustWithdrawal));
            m_AttributesMapping.Add("Data.ThrustBalance", new Tuple<Enum, Enum>(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.ThrustBalance));
            // The entity slot is null for InfoBureauIdentifiant, so only the transaction attribute
            // identifies it.
            m_AttributesMapping.Add("Data.InfoBureauIdentifiant", new Tuple<Enum, Enum>(null, IndexedSubLedgerTransactionAttributes.InfoBureauIdentifiant));
            m_AttributesMapping.Add("Data.CheckNumber", new Tuple<Enum, Enum>(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.CheckNumber));
        }
        #endregion
    }
}
