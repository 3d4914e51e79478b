/*
 * Defines the filter set shown for activity lists, covering date, info bureau, state, system flag,
 * assignees, templates, definitions, pricing mode, code type, outlay or fee, judiciary,
 * invoicable, invoiced and classifications. Initialize always creates and adds every filter.
 * Options are read from the database only when loadItems is true, so with false the filters are
 * present but have no items. Filters on matter or activity definition columns set AsAlias to the
 * matching IndexedActivityAttributes name, so they line up with the renamed columns selected by
 * IndexedActivityCollection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Core.Filter;
using OBVATO.Classes;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IndexedActivityFilters : OBVATO.Core.Filter.FilterCollection
    {
        public IndexedActivityFilters(Context context) : base(context)
        {
        }

        /// <summary>
        /// Filters are added in the order they appear here, and base.Initialize runs last, after
        /// every filter has been added.
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            // The date filter reads both the start and the end time attributes.
            Add(new MultiDateRangeFilter("Date", "start_time_activity", IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, IndexedActivityAttributes.EndTime));

            AddInfoBureauFilter(loadItems);

            IntArrayINFilter stateFilter = new IntArrayINFilter(CoreStrings.ActivityState, "state", IndexedDataEntity.Activity, IndexedActivityAttributes.State, true);
            if (loadItems)
            {
                // The state options come from the classification system for activity status.
                PopulateSystemClassDefFilter(stateFilter, ClassificationSystemIds.ActivityStatus, Context);
            }
            Add(stateFilter);

            BooleanArrayINFilter systemFilter = new BooleanArrayINFilter(CoreStrings.System, "system", IndexedDataEntity.Activity, IndexedActivityAttributes.IsImmutable);
            if (loadItems)
            {
                // Each boolean filter gets two fixed options, with ids 0 and 1.
                systemFilter.Add(new FilterItem(0, CoreStrings.TxtYes));
                systemFilter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }
            Add(systemFilter);


            IntArrayOVERLAPFilter assigneeFilter = new IntArrayOVERLAPFilter(CoreStrings.ActivityAssignees, "assignees", IndexedDataEntity.Activity, IndexedActivityAttributes.AssigneeActorIds, true);
            if (loadItems)
            {
                ActivityAssigneeCollection assignees = new ActivityAssigneeCollection(Context);
                // Actor ids are read from the assignee links. Names are looked up only when at
                // least one id exists, so with no assignees the filter has no items, not even the
                // empty entry.
                List<int> actorIds = assignees.GetIds(ActivityAssigneeAttributes.ActorId, null, true);
                if (actorIds.Count > 0)
                {
                    IndexedActorCollection assignes = new IndexedActorCollection(Context);
                    // Actors are sorted by name in the query itself, so the options appear in
                    // alphabetical order.
                    assignes.SortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name, SortOrder.Ascending);
                    assignes.Query(new Enum[] { StandardAttributes.Id, IndexedActorAttributes.Name },
                        new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, actorIds.ToArray(), Criterion.Operators.In));

                    // The empty entry uses id -1 and is added before the real actors, so it comes
                    // first in the list.
                    assigneeFilter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

                    foreach (IndexedActor assignee in assignes)
                    {
                        assigneeFilter.Add(new FilterItem(assignee.Id, assignee.Name));
                    }
                }
            }
            Add(assigneeFilter);


            IntArrayINFilter templateFilter = new IntArrayINFilter(CoreStrings.EventTemplates, "templates", IndexedDataEntity.Activity, IndexedActivityAttributes.TimeTableTemplateId, true);
            if (loadItems)
            {
                TimetableTemplateCollection templates = new TimetableTemplateCollection(Context);
                templates.Query(new Enum[] { StandardAttributes.Id, TimetableTemplateAttributes.Name }, null);
                templateFilter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
                // Templates are sorted by name in memory after loading. The empty entry (id -1) is
                // added before them.
                foreach (TimetableTemplate template in templates.OrderBy(x=>x.Name.Value))
                {
                    templateFilter.Add(new FilterItem(template.Id, template.Name.Value));
                }
            }
            Add(templateFilter);

            IntArrayINFilter definitionFilter = new IntArrayINFilter(CoreStrings.Definitions, "definitions", IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, false);
            if (loadItems)
            {
                ActivityDefinitionCollection definitions = new ActivityDefinitionCollection(Context);
                // Only definitions flagged AppearOnFilterList are loaded. They are sorted by code,
                // and this filter has no empty entry.
                definitions.Query(new Enum[] { StandardAttributes.Id, ActivityDefinitionAttributes.Code, ActivityDefinitionAttributes.AppearOnFilterList }, new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.AppearOnFilterList, true, Criterion.Operators.Equal));
                foreach (ActivityDefinition definition in definitions.OrderBy(x=>x.Code))
                {
                    definitionFilter.Add(new FilterItem(definition.Id, definition.Code));
                }
            }
            Add(definitionFilter);


            // Targets the matter's pricing-mode column, while AsAlias matches it to the
            // PricingMode alias in the activity query.
            IntArrayINFilter pricingModeFilter = new IntArrayINFilter(CoreStrings.Tarification, "matter_pricing_mode", IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, false) { AsAlias = IndexedActivityAttributes.PricingMode };
            if (loadItems)
            {
                // Options come from the localizable string list, keyed by SystemId. If the list is
                // null, only the empty entry is added.
                LocalizableStringList localizables = Singleton<LocalizableStringManager>.Instance.GetStringList("matter_pricing_mode", Context);

                pricingModeFilter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
                if (localizables != null)
                {
                    foreach (LocalizableString localizable in localizables)
                    {
                        pricingModeFilter.Add(new FilterItem(localizable.SystemId, localizable.Value));
                    }
                }
            }
            Add(pricingModeFilter);


            IntArrayINFilter codeTypeFilter = new IntArrayINFilter(CoreStrings.ActivityDefinitionCodeType, "activity_def_type", EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType, true) { AsAlias = IndexedActivityAttributes.CodeTypeId };
            if (loadItems)
            {
                PopulateSystemClassDefFilter(codeTypeFilter, ClassificationSystemIds.ActivityDefTypes, Context);
            }
            Add(codeTypeFilter);


            BooleanArrayINFilter costFilter = new BooleanArrayINFilter(CoreStrings.ActivityOutlayOrFee, "outlay_or_fee", EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) { AsAlias = IndexedActivityAttributes.IsOutlay };
            if (loadItems)
            {
                costFilter.Add(new FilterItem(0, CoreStrings.ActivityOutlay));
                costFilter.Add(new FilterItem(1, CoreStrings.ActivityFee));
            }
            Add(costFilter);

            BooleanArrayINFilter legalFilter = new BooleanArrayINFilter(CoreStrings.ActivityJudiciaryOrExtrajudiciary, "judiciary_or_extra", EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLegalFees) { AsAlias = IndexedActivityAttributes.IsLegalFee };
            if (loadItems)
            {
                legalFilter.Add(new FilterItem(0, CoreStrings.ActivityJudiciary));
                legalFilter.Add(new FilterItem(1, CoreStrings.ActivityExtrajudiciary));
            }
            Add(legalFilter);


            BooleanArrayINFilter invoicableFilter = new BooleanArrayINFilter(CoreStrings.ActivityInvoicable, "code_invoicable", EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable) { AsAlias = IndexedActivityAttributes.IsFacturable };
            if (loadItems)
            {
                invoicableFilter.Add(new FilterItem(0, CoreStrings.TxtYes));
                invoicableFilter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }
            Add(invoicableFilter);


            // AttributeLitteral swaps the raw invoice id for an IS NOT NULL test, so the yes/no
            // choice checks whether the activity has an invoice at all.
            BooleanArrayINFilter invoicedFilter = new BooleanArrayINFilter(CoreStrings.ActivityInvoiced, "invoiced", IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId) { AsAlias = IndexedActivityAttributes.InvoiceId, AttributeLitteral = new Litteral("(indexed_data.activity.invoice_id IS NOT NULL)") };
            if (loadItems)
            {
                invoicedFilter.Add(new FilterItem(0, CoreStrings.TxtYes));
                invoicedFilter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }
            Add(invoicedFilter);


            // Classification filters are limited to the class id of Activity and read both the
            // item id and the definition id arrays from the indexed activity.
            AddClassificationsFilter(new int[] {ClassIds.Get(typeof(Activity))}, IndexedDataEntity.Activity, IndexedActivityAttributes.ClassificationItemIds, IndexedActivityAttributes.ClassificationDefIds, loadItems);

            base.Initialize(loadItems);
        }

        /// <summary>
        /// Lists every info bureau by its Identifiant, in the order the query returns them, with no
        /// empty entry.
        /// </summary>
        private void AddInfoBureauFilter(bool loadItems)
        {
            IntArrayINFilter infobureauFilter = new IntArrayINFilter(CoreStrings.BureauTitle, "infobureau", IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, false) { AsAlias = IndexedActivityAttributes.InfoBureauId };

            if (loadItems)
            {
                InfoBureauCollection infobureaus = new InfoBureauCollection(Context);
                infobureaus.Query(new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant });
                foreach (InfoBureau infobureau in infobureaus)
                {
                    infobureauFilter.Add(new FilterItem(infobureau.Id, infobureau.Identifiant));
                }
            }
            Add(infobureauFilter);
        }

    }
}
