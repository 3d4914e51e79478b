/*
 * Builds the filter set for indexed corporation information. Initialize adds a date range filter
 * on actor start and end, a day-of-year filter on the financial year end, and three localizable
 * string filters for legal form and for current and initial legal system. It then adds a yes/no
 * filter on whether the actor is restricted, but only when the permission check passes, and
 * finally calls the base Initialize.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IndexedCorporationInfoFilters : FilterCollection
    {
        // Keys
        public const string c_FinancialYearEndKey = "financial_year_end";

        public IndexedCorporationInfoFilters(Context context) : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            Add(new MultiDateRangeFilter("Date", "corpoinfo_date", IndexedDataEntity.Actor,
                IndexedActorAttributes.Start, IndexedActorAttributes.End));
            // This filter is keyed by the public constant, and unlike the others it gets Context
            // through an object initializer.
            Add(new DayOfYearRangeFilter(CoreStrings.FinancialYearEndFilter, c_FinancialYearEndKey,
                IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.FinancialYearEnd)
            {
                Context = Context
            });

            Add(BTFilter.CreateLocalizableStringFilter(CoreStrings.Txt_CorpoLegalForm, "corpo_legal_form", "corpo_legal_form",
                IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.LegalFormId, true, Context, loadItems));

            // The current and initial legal system filters both use the corpo_legal_system list
            // but have their own keys and attributes.
            Add(BTFilter.CreateLocalizableStringFilter(CoreStrings.Txt_CorpoCurrentLegalSystem, "current_legal_system", "corpo_legal_system",
                IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.CurrentLegalSystemId, true, Context, loadItems));

            Add(BTFilter.CreateLocalizableStringFilter(CoreStrings.Txt_CorpoConstLegalSystem, "initial_legal_system", "corpo_legal_system",
                            IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.IntialLegalSystemId, true, Context, loadItems));
            // The helper returns null when read access is missing, and the restricted filter is
            // then left out.
            BooleanArrayINFilter filter = CreateIsRestrictedFilter(loadItems);
            if (filter != null)
                Add(filter);

            base.Initialize(loadItems);
        }

        private BooleanArrayINFilter CreateIsRestrictedFilter(bool loadItems = true)
        {
            if (!Singleton<PermissionManager>.Instance.HasAccess(-1106, BTFeaturePermission.Actions.Read, Context))
                return null;

            // The filter reads the actor's IsRestricted attribute and exposes it under the
            // ActorIsRestricted alias.
            var filter = new BooleanArrayINFilter(CoreStrings.TxtConfidentialActor, "isrestricted", IndexedDataEntity.Actor,
                    IndexedActorAttributes.IsRestricted, false)
            {
                AsAlias = IndexedCorporationInfoAttributes.ActorIsRestricted
            };
            // Items are added only when loadItems is true, with value 0 labeled Yes and value 1
            // labeled No.
            if (loadItems)
            {
                filter.Add(new FilterItem(0, CoreStrings.TxtYes));
                filter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }
            return filter;
        }
    }
}
