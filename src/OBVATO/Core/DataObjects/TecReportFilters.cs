/*
 * Builds the set of filters offered on the TEC activity report, each bound to an indexed activity,
 * matter or activity-definition attribute and carrying a report column alias. CreateFilter maps a
 * string key to one builder, and falls back to prefix matching and then to the base collection.
 * GetDefaultFilters and GetAllFilters call the same builders in a fixed order. When loadItems is
 * true, the builders also query the database or string lists to fill in the selectable items. The
 * matter filter depends on the MatterIds property, so MatterIds must be set before the filters are
 * built.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Filter collection for the TEC report. Keys map to builder methods, and the one group
	/// constant places the date and pricing filters under the matter group.
	/// </summary>
	public class TECReportFilters : FilterCollection
	{
		// key for filters
		public const string c_TecDateFilterKey = "start_time_activity";

		/// <summary>
		/// Each key below must match a case in CreateFilter, so a saved key can be turned back into
		/// the same filter.
		/// </summary>
		public const string c_InfobureauFilterKey = "infobureau";
		public const string c_ImmutableFilterKey = "system";
		public const string c_AssigneesFilterKey = "assignees";
		public const string c_OutlayFeeFilterKey = "outlay_or_fee";
		public const string c_JudiciaryFilterKey = "judiciary_or_extra";
		public const string c_MatterFilterKey = "matter_ids";
		public const string c_MatterTypeFilterKey = "matter_types";
		public const string c_MatterPriceFilterKey = "matter_price";
		public const string c_FeeTypesFilterKey = "fee_types";
		public const string c_TemplatesFilterKey = "templates";
		public const string c_StatusFilterKey = "state";
		public const string c_ActivityDefinitionCodeFilterKey = "definitions";
		public const string c_TaxFilterKey = "tax";

		// filter groups
		public const string c_MatterFilterGroup = "matter";

		public TECReportFilters(Context context) : base(context)
		{
		}
		
		/// <summary>
		/// Matters the report covers. The matter filter is only built when this holds two or more
		/// ids.
		/// </summary>
		public int[] MatterIds { get; set; }

		/// <summary>
		/// Adds the default filters, items included when loadItems is true, to this collection
		/// before base.Initialize runs, so they are already present at that point.
		/// </summary>
		public override void Initialize(bool loadItems = true)
		{
			var filters = GetDefaultFilters(loadItems);
			// Guards against a null or empty default list so that AddRange gets nothing to add.
			if (filters != null && filters.Any()) {
				AddRange(filters);
			}

			base.Initialize(loadItems);
		}

		public override IFilter CreateFilter(string key, bool loadItems = true)
		{
			switch (key)
			{
				case c_TecDateFilterKey:
					return CreateTecDateFilter();
				case c_InfobureauFilterKey:
					return CreateInfoBureauFilter(loadItems);
				case c_ImmutableFilterKey:
					return CreateImmutableFilter(loadItems);
				case c_AssigneesFilterKey:
					return CreateAssignedFilter(loadItems);
				case c_OutlayFeeFilterKey:
					return CreateOutlayFeeFilter(loadItems);
				case c_JudiciaryFilterKey:
					return CreateJudiciaryFilter(loadItems);
				case c_MatterFilterKey:
					return CreateMatterFilter(loadItems);
				case c_MatterTypeFilterKey:
					return CreateMatterTypeFilter(loadItems);
				case c_MatterPriceFilterKey:
					return CreateMatterPricingFilter(loadItems);
				case c_FeeTypesFilterKey:
					return CreateFeeTypeFilter(loadItems);
				case c_TemplatesFilterKey:
					return CreateTemplateFilter(loadItems);
				case c_StatusFilterKey:
					return CreateStatusFilter(loadItems);
				case c_ActivityDefinitionCodeFilterKey:
					return CreateActivityDefinitionCodeFilter(loadItems);
				case c_TaxFilterKey:
					return CreateTaxeFilter(loadItems);
				default:
					// Keys outside the fixed list are matched by prefix. Classification keys are
					// checked first, then reference-role keys, and anything else goes to the base
					// collection.
					if (key.StartsWith(c_ClassificationFilterPrefix))
					{
						return CreateClassificationFilter(key, loadItems);
					}

					if (key.StartsWith("refrole")) {
						// The refrole branch ignores loadItems and passes the fixed "refrole"
						// prefix for both string arguments.
						return CreateReferenceRoleFilter(key, "refrole", "refrole", null, null);
					}
					return base.CreateFilter(key, loadItems);
			}

		}

		/// <summary>
		/// Same builders and order as GetDefaultFilters, plus the reference-role filters that the
		/// default set leaves out. The matter builder can return null, so each single result goes
		/// through AddIfNotNull.
		/// </summary>
		public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
		{
			var result = new List<IFilter>();
			result.AddIfNotNull(CreateTecDateFilter());
			result.AddIfNotNull(CreateInfoBureauFilter(loadItems));
			result.AddIfNotNull(CreateImmutableFilter(loadItems));
			result.AddIfNotNull(CreateAssignedFilter(loadItems));
			result.AddIfNotNull(CreateOutlayFeeFilter(loadItems));
			result.AddIfNotNull(CreateJudiciaryFilter(loadItems));
			result.AddIfNotNull(CreateMatterFilter(loadItems));
			result.AddIfNotNull(CreateMatterTypeFilter(loadItems));
			result.AddIfNotNull(CreateMatterPricingFilter(loadItems));
			result.AddIfNotNull(CreateFeeTypeFilter(loadItems));
			result.AddIfNotNull(CreateTemplateFilter(loadItems));
			result.AddIfNotNull(CreateStatusFilter(loadItems));
			result.AddIfNotNull(CreateActivityDefinitionCodeFilter(loadItems));
			result.AddIfNotNull(CreateTaxeFilter(loadItems));
			var classificationFilters = GetAllClassificationsFilter(loadItems);
			if (classificationFilters != null && classificationFilters.Any()) {
				result.AddRange(classificationFilters);
			}
			// Reference-role filters are only offered here, not among the defaults.
			var interveneRoleFilter = GetAllReferenceRolesFilter("refrole", null, null);
			if (interveneRoleFilter != null && interveneRoleFilter.Any()) {
				result.AddRange(interveneRoleFilter);
			}
			return result;
		}

		/// <summary>
		/// Default set used by Initialize. It holds the fixed filters and then every activity
		/// classification filter from BTFilter.
		/// </summary>
		public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
		{
			var result = new List<IFilter>();
			result.AddIfNotNull(CreateTecDateFilter());
			result.AddIfNotNull(CreateInfoBureauFilter(loadItems));
			result.AddIfNotNull(CreateImmutableFilter(loadItems));
			result.AddIfNotNull(CreateAssignedFilter(loadItems));
			result.AddIfNotNull(CreateOutlayFeeFilter(loadItems));
			result.AddIfNotNull(CreateJudiciaryFilter(loadItems));
			result.AddIfNotNull(CreateMatterFilter(loadItems));
			result.AddIfNotNull(CreateMatterTypeFilter(loadItems));
			result.AddIfNotNull(CreateMatterPricingFilter(loadItems));
			result.AddIfNotNull(CreateFeeTypeFilter(loadItems));
			result.AddIfNotNull(CreateTemplateFilter(loadItems));
			result.AddIfNotNull(CreateStatusFilter(loadItems));
			result.AddIfNotNull(CreateActivityDefinitionCodeFilter(loadItems));
			result.AddIfNotNull(CreateTaxeFilter(loadItems));
			var classificationFilters = GetAllClassificationsFilter(loadItems);
			if (classificationFilters != null && classificationFilters.Any()) {
				result.AddRange(classificationFilters);
			}
			return result;
		}

		/// <summary>
		/// Date range on the activity TEC date. This is the only builder with no items to load, so
		/// it takes no loadItems argument.
		/// </summary>
		private IFilter CreateTecDateFilter()
		{
			return new DateRangeFilter(CoreStrings.TecDate, c_TecDateFilterKey, IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate)
			{
				GroupKey = c_MatterFilterGroup,
				GroupName = CoreStrings.MatterFilterGroup
			};
		}

		/// <summary>
		/// Values are matched on the matter's info bureau id, and the item labels use each bureau's
		/// Identifiant.
		/// </summary>
		private IFilter CreateInfoBureauFilter(bool loadItems)
		{
			var result = new IntArrayINFilter(CoreStrings.BureauTitle, c_InfobureauFilterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, false)
			{
				AsAlias = TECReportAttributes.InfoBureauId
			};

			if (loadItems)
			{
				InfoBureauCollection c = new InfoBureauCollection(Context);
				// Only the id and Identifiant columns are queried, which is all the items need.
				c.Query(new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant });
				foreach (InfoBureau i in c)
				{
					result.Add(new FilterItem(i.Id, i.Identifiant, false));
				}
			}

			return result;
		}

		private IFilter CreateImmutableFilter(bool loadItems)
		{
			// Boolean filter on the activity's immutable flag, shown under a fixed French label
			// rather than a CoreStrings entry.
			var result = new BooleanArrayINFilter("Système", c_ImmutableFilterKey, IndexedDataEntity.Activity, IndexedActivityAttributes.IsImmutable, false)
			{
				AsAlias = TECReportAttributes.IsImmutable
			}; 

			if (loadItems)
			{
				// Item 0 carries the Yes label and item 1 the No label.
				result.Add(new FilterItem(0, CoreStrings.TxtYes, false));
				result.Add(new FilterItem(1, CoreStrings.TxtNo, false));
			}

			return result;
		}

		private IFilter CreateAssignedFilter(bool loadItems)
		{

			// Overlap filter on the activity's assignee actor id list.
			var result = new IntArrayOVERLAPFilter(CoreStrings.ActivityAssignees, c_AssigneesFilterKey, IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, true)
			{
				AsAlias = TECReportAttributes.AssigneeActorIds
			};

			if (loadItems)
			{
				ActivityAssigneeCollection collection = new ActivityAssigneeCollection(Context);
				// Gets the distinct actor ids that appear as assignees, so only actors who are
				// actually assigned become choices.
				List<int> ids = collection.GetIds(ActivityAssigneeAttributes.ActorId, selectDistinct: true);
				// With no assignees at all, the filter is returned with no items, not even the
				// empty choice.
				if (ids.Count > 0)
				{
					IndexedActorCollection c = new IndexedActorCollection(Context);
					c.SortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name, SortOrder.Ascending, SortNullOptions.Default);
					// Reads only the id and name of those actors, sorted by name ascending. For
					// example, ids {4, 9} give two items in name order.
					c.Query(new Enum[] { StandardAttributes.Id, IndexedActorAttributes.Name }, new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In));
					// An empty-value choice with id -1 comes first, ahead of the actor names.
					result.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
					foreach (IndexedActor a in c)
					{
						result.Add(new FilterItem(a.Id, a.Name, false));
					}
				}
			}
			return result;
		}
	
		private IFilter CreateOutlayFeeFilter(bool loadItems)
		{
			// Boolean filter on the activity definition's outlay flag. Item 0 is labelled outlay
			// and item 1 fee.
			var result = new BooleanArrayINFilter(CoreStrings.ActivityOutlayOrFee, c_OutlayFeeFilterKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, false)
			{
				AsAlias = TECReportAttributes.IsOutlay
			};

			if (loadItems)
			{
				result.Add(new FilterItem(0, CoreStrings.ActivityOutlay, false));
				result.Add(new FilterItem(1, CoreStrings.ActivityFee, false));
			}

			return result;
		}

		private IFilter CreateJudiciaryFilter(bool loadItems)
		{
			// Boolean filter on the activity definition's legal-fees flag. Item 0 is labelled
			// judiciary and item 1 extrajudiciary.
			var result = new BooleanArrayINFilter(CoreStrings.ActivityJudiciaryOrExtrajudiciary, c_JudiciaryFilterKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLegalFees, false)
			{
				AsAlias = TECReportAttributes.IsLegalFee
			};

			if (loadItems)
			{
				result.Add(new FilterItem(0, CoreStrings.ActivityJudiciary, false));
				result.Add(new FilterItem(1, CoreStrings.ActivityExtrajudiciary, false));
			}

			return result;
		}
	
		/// <summary>
		/// Returns null unless MatterIds holds at least two ids. For example, {12} gives null and
		/// {12, 30} gives a filter with two items. Callers of CreateFilter with c_MatterFilterKey
		/// must therefore handle null.
		/// </summary>
		private IFilter CreateMatterFilter(bool loadItems)
		{
			if (MatterIds != null && MatterIds.Length > 1)
			{
				var result = new IntArrayINFilter(CoreStrings.MatterClassTypeName, c_MatterFilterKey, IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, false)
				{
					AsAlias = TECReportAttributes.MatterId
				};

				if (loadItems)
				{
					MatterCollection collection = new MatterCollection(Context);
					// Loads only the matters listed in MatterIds and orders the items by matter
					// number.
					collection.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, MatterIds, Criterion.Operators.In));
					foreach (var i in collection.OrderBy(m => m.Number))
					{
						result.Add(new FilterItem(i.Id, i.Number, false));
					}
				}

				return result;
			}

			return null;
		}
		
		private IFilter CreateMatterTypeFilter(bool loadItems)
		{
			// Matter type items come from the matter-types classification system through the
			// inherited helper.
			var result = new IntArrayINFilter(CoreStrings.MatterTypes, c_MatterTypeFilterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Type, false)
			{
				AsAlias = TECReportAttributes.MatterType
			};
			
			if (loadItems)
			{
				PopulateSystemClassDefFilter(result, ClassificationSystemIds.MatterTypes, Context);
			}
		
			return result;
		}

		private IFilter CreateMatterPricingFilter(bool loadItems)
		{
			// Pricing mode filter in the matter group, with items taken from the
			// "matter_pricing_mode" localized string list, keyed by SystemId.
			var result = new IntArrayINFilter(CoreStrings.Tarification, c_MatterPriceFilterKey, IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, false)
			{
				AsAlias = TECReportAttributes.PricingMode,
				GroupKey = c_MatterFilterGroup,
				GroupName = CoreStrings.MatterFilterGroup
			};

			// The empty choice with id -1 is added whether or not loadItems is set. It is the only
			// filter whose item is added outside the loadItems check.
			result.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
			if (loadItems)
			{
				var list = Singleton<LocalizableStringManager>.Instance.GetStringList("matter_pricing_mode", Context);
				// A missing string list leaves just the empty choice.
				if (list != null)
				{
					foreach (var item in list)
					{
						result.Add(new FilterItem(item.SystemId, item.Value, false));
					}
				}
			}

			return result;
		}
	
		private IFilter CreateFeeTypeFilter(bool loadItems)
		{
			// Filter on the activity definition's fee level id, with items taken from the fee
			// classification system.
			var result = new IntArrayINFilter(CoreStrings.ActivityFeeLevel, c_FeeTypesFilterKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.FeeLevelId, false)
			{
				AsAlias = TECReportAttributes.FeeLevel
			}; 

			ClassificationDef def = new ClassificationDef(Context);
			def.Load(new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, ClassificationSystemIds.FeeClassification, Criterion.Operators.Equal));

			if (loadItems)
			{
				PopulateSystemClassDefFilter(result, ClassificationSystemIds.FeeClassification, Context);
			}

			return result;
		}

		private IFilter CreateTemplateFilter(bool loadItems)
		{
			// Filter on the activity's timetable template id. When items load, the empty choice
			// with id -1 comes before the template names, which are sorted by name.
			var result = new IntArrayINFilter(CoreStrings.EventTemplates, c_TemplatesFilterKey, IndexedDataEntity.Activity, IndexedActivityAttributes.TimeTableTemplateId, true)
			{
				AsAlias = TECReportAttributes.TimeTableTemplateId
			}; 

			if (loadItems)
			{
				TimetableTemplateCollection collection = new TimetableTemplateCollection(Context);
				collection.Query(new Enum[] { StandardAttributes.Id, TimetableTemplateAttributes.Name });
				result.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
				foreach (var item in collection.OrderBy(m => m.Name.Value)) {
					result.Add(new FilterItem(item.Id, item.Name.Value, false));
				}
			}

			return result;
		}

		private IFilter CreateStatusFilter(bool loadItems)
		{
			// Activity state filter, with items taken from the activity-status classification
			// system.
			var result = new IntArrayINFilter(CoreStrings.ActivityState, c_StatusFilterKey, IndexedDataEntity.Activity, IndexedActivityAttributes.State, true)
			{
				AsAlias = TECReportAttributes.State
			};

			if (loadItems)
			{
				PopulateSystemClassDefFilter(result, ClassificationSystemIds.ActivityStatus, Context);
			}
			
			return result;
		}

		private IFilter CreateActivityDefinitionCodeFilter(bool loadItems)
		{
			// Filter on the activity definition id, labelled by definition code.
			var result = new IntArrayINFilter(CoreStrings.Definitions, c_ActivityDefinitionCodeFilterKey, IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, false)
			{
				AsAlias = TECReportAttributes.DefinitionId
			};

			if (loadItems)
			{
				ActivityDefinitionCollection defs = new ActivityDefinitionCollection(Context);
				// Only definitions flagged to appear on filter lists are loaded. Their colour is
				// passed to each item and they are ordered by code.
				defs.Query(new Enum[] { StandardAttributes.Id, ActivityDefinitionAttributes.Code, ActivityDefinitionAttributes.AppearOnFilterList, ActivityDefinitionAttributes.Color }, 
				           new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.AppearOnFilterList, true, Criterion.Operators.Equal));
				foreach (var item in defs.OrderBy(m => m.Code))
				{
					result.Add(new FilterItem(item.Id, item.Code, item.Color, false));
				}
			}

			return result;
		}

		private IFilter CreateTaxeFilter(bool loadItems)
		{
			// Filter on the activity definition's tax group type, with items taken from the tax
			// group types classification system.
			var result = new IntArrayINFilter("Taxes", c_TaxFilterKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.TaxGroupTypeId, true)
			{
				AsAlias = TECReportAttributes.TaxGroupTypeId
			}; 

			if (loadItems)
			{
				PopulateSystemClassDefFilter(result, ClassificationSystemIds.TaxGroupTypes, Context);
			}

			return result;
		}

		/// <summary>
		/// Builds one classification filter for the given prefixed key, limited to the Activity
		/// class id. It returns null when the permission check fails, so CreateFilter can then
		/// yield null for a classification key.
		/// </summary>
		private ClassificationFilter CreateClassificationFilter(string key, bool loadItems = true)
		{
			var acl = Singleton<PermissionManager>.Instance;
			// The permission check takes fixed arguments and the current context. Only a passing
			// check builds the filter.
			if (acl.HasAccess(-743, 1, Context))
			{
				return CreateClassifFilter(key, IndexedDataEntity.Activity, IndexedActivityAttributes.ClassificationItemIds, IndexedActivityAttributes.ClassificationDefIds, Context, loadItems, TECReportAttributes.ClassificationItemIds, TECReportAttributes.ClassificationDefIds,
					null, true, new int[] { ClassIds.Get(typeof(Activity)) }, c_ClassificationFilterPrefix, c_ClassificationFilterPrefix);
			}
			return null;
		}

		/// <summary>
		/// Builds every activity classification filter through BTFilter, using the same attributes
		/// and aliases as CreateClassificationFilter. Unlike that method, it makes no permission
		/// check of its own.
		/// </summary>
		private IEnumerable<ClassificationFilter> GetAllClassificationsFilter(bool loadItems = false)
		{
			return BTFilter.CreateAllClassificationFilters(new int[] { ClassIds.Get(typeof(Activity)) }, IndexedDataEntity.Activity, IndexedActivityAttributes.ClassificationItemIds, IndexedActivityAttributes.ClassificationDefIds, Context, loadItems, TECReportAttributes.ClassificationItemIds, TECReportAttributes.ClassificationDefIds, null, true);
		}
	}
}
