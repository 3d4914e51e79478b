/*
 * Pages the request index for list views through BTRequest. LoadRange counts the matches and
 * fetches one page, GetIds returns the ids in the current sort, and GetRealCount gives the total
 * without search text or filters. The calls combine the search text, filters and preset criteria
 * held by the base class. The sort falls back to SetDefaultSortDescriptor, and
 * FillAttributeMapping ties binding paths to request columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.ThirdParty.BusinessTool;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Paged list of the search index entries of the firm's third-party requests (name searches,
    /// enterprise searches, incorporations, data extracts...), newest first by default.
    /// </summary>
    public class VirtualizedIndexedRequestCollection : VirtualizedObjectCollection<IndexedObject<ThirdPartyData>>
    {
        public VirtualizedIndexedRequestCollection(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }

        public override List<int> GetIds(Enum idAttribute = null)
        {
            // idAttribute defaults to the request id. The sort, text, filters and criteria are the
            // same as in LoadRange, so the ids come in the same order as the loaded pages.
            return BTRequest.SearchRequestIds(Context, GetSortDescriptor(SortDescriptions, true), SearchString, Filters, m_PresetCriteria, idAttribute ?? StandardAttributes.Id);
        }

        public override long GetRealCount(ICriteria criteria = null)
        {
            // Counts only the preset or given criteria, without search text or filters.
            return BTRequest.CountRequests(Context, null, null, criteria ?? m_PresetCriteria);
        }

        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            // This is the same order that DARequestReport uses when no sort is given.
            sortDescriptor.Add(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderDate, SortOrder.Descending);
            // Id breaks ties between equal dates, so offset paging stays stable.
            sortDescriptor.Add(IndexedThirdPartyEntity.Request, StandardAttributes.Id, SortOrder.Descending);
        }

        protected override IList<IndexedObject<ThirdPartyData>> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // The count uses the same search text, filters and criteria as the page, so
            // overallCount is the filtered total; it is cast from long to int.
            overallCount = (int)BTRequest.CountRequests(Context, SearchString, Filters, m_PresetCriteria);

            // For a page of 20 rows starting at index 40, the values 20 and 40 are passed as
            // unsigned numbers.
            return BTRequest.SearchRequests(Context, GetSortDescriptor(sortDescriptions, true), SearchString, Filters, m_PresetCriteria, null, (uint)count, (uint)startIndex);
        }

        protected override void FillAttributeMapping()
        {
            // Only these five paths map to a request column; any other path has no entry here.
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedThirdPartyEntity.Request, StandardAttributes.Id));
            m_AttributesMapping.Add("Data.OrderDate", new Tuple<Enum, Enum>(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderDate));
            m_AttributesMapping.Add("Data.OrderNumber", new Tuple<Enum, Enum>(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderNumber));
            m_AttributesMapping.Add("Data.OrderStatus", new Tuple<Enum, Enum>(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderStatus));
            m_AttributesMapping.Add("Data.OrderType", new Tuple<Enum, Enum>(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderType));
        }
    }
}
