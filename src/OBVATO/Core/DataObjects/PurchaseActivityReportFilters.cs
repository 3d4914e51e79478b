/*
 * Defines the filter set of the purchase activity report: eight filters on supplier, activity
 * definition, state, outlay, judiciary, invoiced status, definition type and tax group. Each
 * filter has a private builder that sets the column it tests, the alias it is exposed under and
 * its display group, and fills the selectable items only when loadItems is true. CreateFilter maps
 * a key constant to its builder, while GetAllFilters calls all eight; GetDefaultFilters returns
 * that same list, so Initialize adds every filter to the collection before handing over to the
 * base initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Extensions;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class PurchaseActivityReportFilters : FilterCollection
    {
        public PurchaseActivityReportFilters(Context context) : base(context)
        {
        }

        /// <summary>
        /// Keys CreateFilter accepts; any other key falls through to the base collection. The
        /// constants ending in FilterGroup are group keys, not filter keys.
        /// </summary>
        public const string c_ActivityCodeKey = "activitycode";
        public const string c_StatusActivityKey = "state";
        public const string c_IsOutlayKey = "isoutlay";
        public const string c_IsJudiciaryKey = "isjudiciary";
        public const string c_IsInvoicedKey = "isinvoiced";
        public const string c_ActivityDefinitionTypeKey = "activitydefinitiontype";
        public const string c_ActivityTaxGroupKey = "activitytaxgroup";
        public const string c_ActivityFilterGroup = "activity";
        public const string c_ActivityDefinitionFilterGroup = "activity_def";
        public const string c_SupplierFilterGroup = "supplier";
        public const string c_SupplierNameKey = "supplier_name";

        /// <summary>
        /// Defaults are added first, so they are already in the collection when base.Initialize
        /// runs; a null or empty default set skips AddRange.
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            var defaults = this.GetDefaultFilters(loadItems);
            if (defaults != null && defaults.Any())
            {
                this.AddRange(defaults);
            }
            base.Initialize(loadItems);
        }

        /// <summary>
        /// Builders receive loadItems unchanged, so a filter made by key has items only when the
        /// caller asks for them.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_ActivityCodeKey:
                    return CreateActivityCodeFilter(loadItems);
                case c_StatusActivityKey:
                     return CreateStatusFilter(loadItems);
                case c_IsOutlayKey:
                     return CreateOutlayFilter(loadItems);
                case c_IsJudiciaryKey:
                     return CreateJudiciaryFilter(loadItems);
                case c_IsInvoicedKey:
                     return CreateInvoicedFilter(loadItems);
                case c_ActivityDefinitionTypeKey:
                    return this.CreateActivityDefinitionTypeFilter(loadItems);
                case c_ActivityTaxGroupKey:
                    return this.CreateActivityTaxGroupFilter(loadItems);
                case c_SupplierNameKey:
                    return CreateSupplierNameFilter(loadItems);
                default:
                    return base.CreateFilter(key, loadItems);
            }
        }

        /// <summary>
        /// Every builder here returns a new filter, so the list always holds all eight, supplier
        /// first, in the order of these calls. loadItems defaults to false here, giving filters
        /// without items.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var filters = new List<IFilter>();

            filters.AddIfNotNull(this.CreateSupplierNameFilter(loadItems));
            filters.AddIfNotNull(CreateActivityCodeFilter(loadItems));
            filters.AddIfNotNull(CreateStatusFilter(loadItems));
            filters.AddIfNotNull(CreateOutlayFilter(loadItems));
            filters.AddIfNotNull(CreateJudiciaryFilter(loadItems));
            filters.AddIfNotNull(CreateInvoicedFilter(loadItems));
            filters.AddIfNotNull(this.CreateActivityDefinitionTypeFilter(loadItems));
            filters.AddIfNotNull(this.CreateActivityTaxGroupFilter(loadItems));

            return filters;
        }

        /// <summary>
        /// Every filter is a default, so Initialize loads the whole set.
        /// </summary>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return this.GetAllFilters(loadItems);
        }

        #region Private method

        /// <summary>
        /// Filters on actor ids, exposed as the supplier actor id column under the table alias
        /// supa.
        /// </summary>
        private IFilter CreateSupplierNameFilter(bool loadItems = true)
        {
            IntArrayINFilter f = new IntArrayINFilter(CoreStrings.SupplierObject, c_SupplierNameKey, IndexedDataEntity.Actor, StandardAttributes.Id)
            {
                AsAlias = PurchaseActivityReportAttributes.SupplierActorId,
                GroupKey = c_SupplierFilterGroup,
                GroupName = CoreStrings.SupplierObject,
                TableAlias = "supa"
            };

            // Loads only the Id and Name of actors whose system roles contain the supplier role,
            // sorted by name, one item per actor with its id as value and its name as label.
            if (loadItems)
            {
                IndexedActorCollection actors = new IndexedActorCollection(this.Context);
                actors.Query(new Enum[] { StandardAttributes.Id, IndexedActorAttributes.Name }, // attributes
                                new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.SystemRolesIds, new int[] { ActorPropIds.Supplier }, Criterion.Operators.Contains)
                                ); // criterion

                foreach (IndexedActor actor in actors.OrderBy(x => x.CastTo<IndexedActor>().Name))
                {
                    f.Add(new FilterItem(actor.Id, actor.Name));
                }
            }

            return f;
        }

        /// <summary>
        /// Filters on the activity's definition id; the item list comes from activity definitions,
        /// not from the activities themselves.
        /// </summary>
        private IFilter CreateActivityCodeFilter(bool loadItems = true)
        {
            IntArrayINFilter f = new IntArrayINFilter(CoreStrings.Definitions, c_ActivityCodeKey, IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId)
            {
                AsAlias = PurchaseActivityReportAttributes.DefinitionId,
                GroupKey = c_ActivityDefinitionFilterGroup,
                GroupName = CoreStrings.ActivityDefinitionFilterGroup
            };

            f.AsAlias = PurchaseActivityReportAttributes.DefinitionId;

            // Only definitions flagged to appear on filter lists are offered, sorted by code, each
            // item carrying the definition's color as well as its id and code.
            if (loadItems)
            {
                ActivityDefinitionCollection actdefs = new ActivityDefinitionCollection(this.Context);
                actdefs.Query(new Enum[] {
            StandardAttributes.Id, 
            ActivityDefinitionAttributes.Code, ActivityDefinitionAttributes.AppearOnFilterList, ActivityDefinitionAttributes.Color
            },  // attributes
                        new Criterion(EventEntity.ActivityDefinition,ActivityDefinitionAttributes.AppearOnFilterList, true,Criterion.Operators.Equal)); // criterion

                foreach (ActivityDefinition actdef in actdefs.OrderBy(x => x.Code))
                {
                    f.Add(new FilterItem(actdef.Id, actdef.Code, actdef.Color));
                }
            }

            return f;
        }

        /// <summary>
        /// Boolean filter on the definition's IsOutlay column; item value 0 carries the outlay
        /// label and 1 the fee label.
        /// </summary>
        private IFilter CreateOutlayFilter(bool loadItems)
        {
            BooleanArrayINFilter f = new BooleanArrayINFilter(CoreStrings.ActivityOutlayOrFee, c_IsOutlayKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay)
            {
                AsAlias = PurchaseActivityReportAttributes.IsOutlay,
                GroupKey = c_ActivityDefinitionFilterGroup,
                GroupName = CoreStrings.ActivityDefinitionFilterGroup
            };

            if (loadItems)
            {
                f.Add(new FilterItem(0, CoreStrings.ActivityOutlay));
                f.Add(new FilterItem(1, CoreStrings.ActivityFee));
            }

            return f;
        }

        /// <summary>
        /// Boolean filter on IsLegalFees; value 0 is labelled judiciary and 1 extrajudiciary.
        /// </summary>
        private IFilter CreateJudiciaryFilter(bool loadItems)
        {
            BooleanArrayINFilter f = new BooleanArrayINFilter(CoreStrings.ActivityJudiciaryOrExtrajudiciary, c_IsJudiciaryKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLegalFees)
            {
                AsAlias = PurchaseActivityReportAttributes.IsLegalFees,
                GroupKey = c_ActivityDefinitionFilterGroup,
                GroupName = CoreStrings.ActivityDefinitionFilterGroup
            };

            if (loadItems)
            {
                f.Add(new FilterItem(0, CoreStrings.ActivityJudiciary));
                f.Add(new FilterItem(1, CoreStrings.ActivityExtrajudiciary));
            }

            return f;
        }

        /// <summary>
        /// Tests whether an invoice id is set: the literal supplies the SQL expression invoice_id
        /// IS NOT NULL for this filter, and the items label value 0 Yes and 1 No.
        /// </summary>
        private IFilter CreateInvoicedFilter(bool loadItems)
        {
            BooleanArrayINFilter f = new BooleanArrayINFilter(CoreStrings.ActivityInvoiced, c_IsInvoicedKey, IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId)
            {
                AsAlias = PurchaseActivityReportAttributes.ActivityInvoiced,
                AttributeLitteral = new Litteral("(indexed_data.activity.invoice_id IS NOT NULL)"),                
                GroupKey = c_ActivityFilterGroup,
                GroupName = CoreStrings.ActivityFilterGroup
            };

            if (loadItems)
            {
                f.Add(new FilterItem(0, CoreStrings.TxtYes));
                f.Add(new FilterItem(1, CoreStrings.TxtNo));
            }

            return f;
        }

        /// <summary>
        /// Items for this and the next two filters come from a classification system through
        /// PopulateSystemClassDefFilter, so the choices follow that system's entries rather than a
        /// fixed list here.
        /// </summary>
        private IFilter CreateActivityDefinitionTypeFilter(bool loadItems = true)
        {
            IntArrayINFilter f = new IntArrayINFilter(CoreStrings.ActivityDefinitionCodeType, c_ActivityDefinitionTypeKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType, true, null)
            {
                AsAlias = PurchaseActivityReportAttributes.DefinitionCodeType,
                GroupKey = c_ActivityDefinitionFilterGroup,
                GroupName = CoreStrings.ActivityDefinitionFilterGroup
            };

            if (loadItems)
            {
                PopulateSystemClassDefFilter(f, ClassificationSystemIds.ActivityDefTypes, this.Context);
            }

            return f;
        }

        /// <summary>
        /// Tax group type of the activity definition, in the same definition group as the code,
        /// outlay, judiciary and type filters.
        /// </summary>
        private IFilter CreateActivityTaxGroupFilter(bool loadItems = true)
        {
            IntArrayINFilter f = new IntArrayINFilter("Taxes", c_ActivityTaxGroupKey, EventEntity.ActivityDefinition, ActivityDefinitionAttributes.TaxGroupTypeId, true, null)
            {
                AsAlias = PurchaseActivityReportAttributes.DefinitionTaxGroup,
                GroupKey = c_ActivityDefinitionFilterGroup,
                GroupName = CoreStrings.ActivityDefinitionFilterGroup
            };

            if (loadItems)
            {
                PopulateSystemClassDefFilter(f, ClassificationSystemIds.TaxGroupTypes, this.Context);
            }

            return f;
        }

        /// <summary>
        /// Activity state, grouped with the invoiced filter under the activity group and read from
        /// the indexed activity rather than its definition.
        /// </summary>
        private IFilter CreateStatusFilter(bool loadItems = true)
        {
            IntArrayINFilter f = new IntArrayINFilter(CoreStrings.ActivityState, c_StatusActivityKey, IndexedDataEntity.Activity, IndexedActivityAttributes.State, true, null)
            {
                AsAlias = PurchaseActivityReportAttributes.ActivityState,
                GroupKey = c_ActivityFilterGroup,
                GroupName = CoreStrings.ActivityFilterGroup
            };

            if (loadItems)
            {
                PopulateSystemClassDefFilter(f, ClassificationSystemIds.ActivityStatus, this.Context);
            }

            return f;
        }

        #endregion

    }
}
