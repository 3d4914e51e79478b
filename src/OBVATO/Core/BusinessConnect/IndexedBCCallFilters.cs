/*
 * Builds the filters for indexed call lists: a date range on start time, enum filters for
 * direction and type, a yes/no recording filter, and action and result filters whose choices are
 * the distinct values already stored for calls. Initialize adds them in that order, then runs the
 * base initialization. When loadItems is false, the filters are still added but get no selectable
 * items, and no distinct-value queries run.
 */
using System;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Core.BusinessConnect
{
	/// <summary>
	/// A collection of filters to be used to filter a <see cref="IndexedBCCallCollection"/>
	/// </summary>
	public class IndexedBCCallFilters : Filter.FilterCollection
	{
		public IndexedBCCallFilters (DataObjects.Context context) : base( context )
		{
			
		}
		
		public override void Initialize (bool loadItems = true)
		{
			Add(new Filter.DateRangeFilter("Date", "start_time",
				BusinessConnectIndexedEntity.Call,
				IndexedBCCallAttributes.StartTime));

			Add(BTFilter.CreateEnumFilter<Direction>("Direction",
				BusinessConnectIndexedEntity.Call,
				IndexedBCCallAttributes.Direction, true,
				Context, loadItems));

			Add(BTFilter.CreateEnumFilter<CallType>("Type",
				BusinessConnectIndexedEntity.Call,
				IndexedBCCallAttributes.Type, true, Context, loadItems));

			AddWithRecordingFilter(loadItems);
			AddActionFilter(loadItems);
			AddResultFilter(loadItems);
			base.Initialize ( loadItems );
		}
		
		private void AddWithRecordingFilter(bool loadItems)
		{
			var filter = new Filter.BooleanArrayINFilter(CoreStrings.BusinessConnectRecordingFilterTitle, 
				"with_recording",
				BusinessConnectIndexedEntity.Call,
				IndexedBCCallAttributes.WithRecording, false, null);
			if (loadItems)
			{
				// Yes is item 0 and No is item 1, both unselected at first.
				filter.Add(new Filter.FilterItem(0, CoreStrings.TxtYes, false));
				filter.Add(new Filter.FilterItem(1, CoreStrings.TxtNo, false));
			}
			Add(filter);
		}
		
		private void AddActionFilter(bool loadItems)
		{
			var filter = new Filter.StringArrayINFilter(CoreStrings.BusinessConnectActionFilterTitle, 
				"call_action",
				BusinessConnectIndexedEntity.Call,
				IndexedBCCallAttributes.Action, false, null);
			
			if (loadItems)
			{
				// This collection is built only to query the distinct stored actions.
				IndexedBCCallCollection filterValues = new IndexedBCCallCollection(Context, null);
				var values = filterValues.GetDistinct<string>(IndexedBCCallAttributes.Action, null);
				// Each distinct value becomes one unselected item, so with no stored calls the
				// filter has no choices.
				foreach (var value in values)
					filter.Add(new Filter.FilterItem(value, false));
			}
			Add(filter);
		}

		private void AddResultFilter(bool loadItems)
		{
			var filter = new Filter.StringArrayINFilter(CoreStrings.BusinessConnectResultFilterTitle, 
				"call_result",
				BusinessConnectIndexedEntity.Call,
				IndexedBCCallAttributes.Result, false, null);
			
			if (loadItems)
			{
				// Same pattern as the action filter, but over stored results.
				IndexedBCCallCollection filterValues = new IndexedBCCallCollection(Context, null);
				var values = filterValues.GetDistinct<string>(IndexedBCCallAttributes.Result, null);
				foreach (var value in values)
					filter.Add(new Filter.FilterItem(value, false));
			}
			Add(filter);
		}
	}
}
