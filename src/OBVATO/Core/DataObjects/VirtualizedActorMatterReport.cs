/*
 * Pages actor–matter report items on demand. LoadRange counts and fetches one page through
 * BTMatterActor using the search string, the report filters, the preset criteria and
 * IncludeEmployees. GetRealCount counts with criteria only, ignoring search and filters. Rows sort
 * by actor name by default, and two display paths map to report attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	public class VirtualizedActorMatterReport : VirtualizedObjectCollection<ActorMatterReportItem>
	{
		#region Constructors

		public VirtualizedActorMatterReport(Context context, ICriteria presetCriteria = null)
			: base(context, presetCriteria)
		{
		}

		#endregion Constructors

		#region Public Properties
		/// <summary>
		/// Specifies, if the search should take into the result all employees
		/// </summary>
		public bool IncludeEmployees { get; set; }
		#endregion	Public Properties

		#region Public Methods

		public override List<int> GetIds(Enum idAttribute = null)
		{
			// No id list exists for this collection; callers receive null.
			return null;
		}

		public override long GetRealCount(ICriteria criteria = null)
		{
			// A non-null criteria argument replaces the preset criteria; search string and filters
			// are not applied.
			return BTMatterActor.CountRelations(Context, null, null, criteria ?? m_PresetCriteria, IncludeEmployees);
		}

		#endregion	Public Methods

		#region Protected Methods

		protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
		{
			// The entity is null because actor name is a report attribute, not tied to an indexed
			// entity.
			sortDescriptor.Add(null, ActorMatterReportAttributes.ActorName, SortOrder.Ascending, SortNullOptions.Default);
		}

		protected override System.Collections.Generic.IList<ActorMatterReportItem> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
		{
			// The long count is cast to int, and the same search, filters and criteria are used
			// for counting and fetching.
			overallCount = (int)BTMatterActor.CountRelations(Context, SearchString, ActorMatterReportFilters, m_PresetCriteria, IncludeEmployees);
			return BTMatterActor.SearchMatterActor(Context, GetSortDescriptor(sortDescriptions, true), SearchString, ActorMatterReportFilters, m_PresetCriteria, null, (uint)count, (uint)startIndex, IncludeEmployees);
		}

		protected override void FillAttributeMapping()
		{
			// General
			m_AttributesMapping.Add("Data.ActorName", new Tuple<Enum, Enum>(null, ActorMatterReportAttributes.ActorName));
			m_AttributesMapping.Add("Data.MatterDescription", new Tuple<Enum, Enum>(null, ActorMatterReportAttributes.MatterNumber));
		}

		#endregion	Protected Methods

		/// <summary>
		/// This is null when Filters is not an ActorMatterReportFilters instance.
		/// </summary>
		private ActorMatterReportFilters ActorMatterReportFilters => Filters as ActorMatterReportFilters;
	}
}
