/*
 * Pages UserSessionReportItem rows through BTUserSession for a virtualized list. LoadRange counts
 * the match and then loads one window under the current search text, filters and preset criteria.
 * GetIds and GetRealCount give ids and a criteria-only count. Sessions default to most recently
 * touched first, with id as a tie-break. Mapped keys mostly read the indexed session entity, with
 * one key on the non-indexed session and one on the actor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public class VirtualizedUserSessionReport : VirtualizedObjectCollection<UserSessionReportItem>
    {
        #region Constructors
        public VirtualizedUserSessionReport(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// BTUserSession takes its arguments in a different order from the other collections: nulls
        /// and StandardAttributes.Id come before the sort, search text, filters and preset
        /// criteria. The idAttribute argument is not passed on.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BTUserSession.SearchUserSessionIds(
                Context,
                null, StandardAttributes.Id,
                null,
                GetSortDescriptor(SortDescriptions, true),
                SearchString, Filters,
                m_PresetCriteria);
        }

        /// <summary>
        /// Criteria-only count: search text and filters are null, and an explicit criteria argument
        /// takes the place of the preset criteria.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BTUserSession.CountUserSessions(
                Context,
                null,
                null,
                criteria ?? m_PresetCriteria);
        }
        #endregion

        #region Virtual
        /// <summary>
        /// Last touch comes first, then id, both descending. Sessions touched at the same moment
        /// therefore keep a fixed order, the highest id first.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.LastTouch, SortOrder.Descending);
            sortDescriptor.Add(IndexedCoreLoginEntity.UserSession, StandardAttributes.Id, SortOrder.Descending);
        }

        /// <summary>
        /// The count and the page share search text, filters and preset criteria. The total is
        /// narrowed to int, and the page bounds are passed as int.
        /// </summary>
        protected override IList<UserSessionReportItem> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            overallCount = (int)BTUserSession.CountUserSessions(Context, SearchString, Filters, m_PresetCriteria);
            var result = BTUserSession.SearchUserSessions(Context,GetSortDescriptor(sortDescriptions, true), SearchString, Filters, m_PresetCriteria, null, count, startIndex);
            return result;
        }

        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedCoreLoginEntity.UserSession, StandardAttributes.Id));
            m_AttributesMapping.Add("Data.SessionUserCode", new Tuple<Enum, Enum>(IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.UserCode));
            m_AttributesMapping.Add("Data.AppName", new Tuple<Enum, Enum>(IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.AppName));
            m_AttributesMapping.Add("Data.SessionLoginTime", new Tuple<Enum, Enum>(IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.LoginTime));
            m_AttributesMapping.Add("Data.SessionLastTouch", new Tuple<Enum, Enum>(IndexedCoreLoginEntity.UserSession, IndexedUserSessionAttributes.LastTouch));
            // Unlike the other keys, "closed" is read from CoreLoginEntity.UserSession through
            // UserSessionAttributes, not from the indexed session.
            m_AttributesMapping.Add("Data.SessionClosed", new Tuple<Enum, Enum>(CoreLoginEntity.UserSession, UserSessionAttributes.Closed));
            // The user's name comes from the actor entity in IndexedDataEntity rather than from
            // the login entities.
            m_AttributesMapping.Add("Data.UserActorName", new Tuple<Enum, Enum>(IndexedDataEntity.Actor, IndexedActorAttributes.Name));
        }
        #endregion
    }
}
