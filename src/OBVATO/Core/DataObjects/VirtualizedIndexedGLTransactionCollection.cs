/*
 * Pages GLTransaction records through BTGL for a virtualized list. LoadRange returns one window
 * plus the total matching the current search text, filters and preset criteria, GetIds lists
 * matching ids, and GetRealCount counts under criteria alone. The default sort puts the highest
 * ids first, and every mapped key reads the transaction entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public class VirtualizedIndexedGLTransactionCollection : VirtualizedObjectCollection<IndexedObject<GLTransaction>>
    {
        #region Constructors
        public VirtualizedIndexedGLTransactionCollection(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Passes idAttribute through to BTGL, falling back to StandardAttributes.Id when the
        /// caller gives none.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BTGL.SearchGLTransactionIds(Context, GetSortDescriptor(SortDescriptions, true), SearchString, Filters, m_PresetCriteria, idAttribute ?? StandardAttributes.Id);
        }

        /// <summary>
        /// Search text and filters are left out. An explicit criteria argument replaces the preset
        /// criteria rather than adding to it.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BTGL.CountGLTransactions(Context, null, null, criteria ?? m_PresetCriteria);
        }
        #endregion

        #region Virtual
        /// <summary>
        /// Id is the only default key, so it both orders the rows and settles ties.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(IndexedDataEntity.GLTransaction, StandardAttributes.Id, SortOrder.Descending);
        }

        /// <summary>
        /// Counts first, then loads count rows starting at startIndex under the same sort, search
        /// text, filters and preset criteria. The long total is narrowed to int, and the page
        /// bounds are cast to uint.
        /// </summary>
        protected override IList<IndexedObject<GLTransaction>> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            overallCount = (int)BTGL.CountGLTransactions(Context, SearchString, Filters, m_PresetCriteria);

            var result = BTGL.SearchGLTransactions(Context, GetSortDescriptor(sortDescriptions, true), SearchString, Filters, m_PresetCriteria, null, (uint)count, (uint)startIndex);

            return result;
        }

        /// <summary>
        /// All five keys read attributes of the GLTransaction entity itself.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedDataEntity.GLTransaction, StandardAttributes.Id));
            m_AttributesMapping.Add("Data.TransDate", new Tuple<Enum, Enum>(IndexedDataEntity.GLTransaction, IndexedGLTransactionAttributes.TransDate));
            m_AttributesMapping.Add("Data.TransType", new Tuple<Enum, Enum>(IndexedDataEntity.GLTransaction, IndexedGLTransactionAttributes.TransType));
            m_AttributesMapping.Add("Data.Description", new Tuple<Enum, Enum>(IndexedDataEntity.GLTransaction, IndexedGLTransactionAttributes.Description));
            m_AttributesMapping.Add("Data.Number", new Tuple<Enum, Enum>(IndexedDataEntity.GLTransaction, IndexedGLTransactionAttributes.Number));
        }
        #endregion

    }
}
