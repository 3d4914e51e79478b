/*
 * Builds the filter set of the indexed actor list. GetAllFilters creates every filter against the
 * IndexedDataEntity.Actor columns, and Initialize adds the filters that GetDefaultFilters chooses
 * before the base initialization runs.
 */
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The filters of the actors list: actor type, period of activity, confidentiality, legal form
    /// and the actors' classifications.
    /// </summary>
    public class IndexedActorFilters : FilterCollection
    {
        /// <summary>
        /// These keys identify the date, confidentiality and legal form filters among the others.
        /// </summary>
        public const string c_DateKey = "actor_date";
        public const string c_IsRestrictedKey = "isrestricted";
        public const string c_LegalFormKey = "corpo_legal_form";

        public IndexedActorFilters(Context context) : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            AddRange(GetDefaultFilters(loadItems));
            base.Initialize(loadItems);
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var filters = new List<IFilter>();
            filters.Add(BTFilter.CreateEnumFilter<ActorType>(CoreStrings.ActorTypeFilterNane, IndexedDataEntity.Actor, IndexedActorAttributes.Type, false, Context, loadItems));
            // The date filter spans the actor's Start and End columns, so it tests the period of
            // activity rather than a single date.
            filters.Add(new MultiDateRangeFilter("Date", c_DateKey, IndexedDataEntity.Actor, IndexedActorAttributes.Start, IndexedActorAttributes.End));
            filters.Add(CreateYesNoFilter(CoreStrings.TxtConfidentialActor, c_IsRestrictedKey, IndexedDataEntity.Actor, IndexedActorAttributes.IsRestricted, loadItems));
            filters.Add(BTFilter.CreateLocalizableStringFilter(CoreStrings.Txt_CorpoLegalForm, c_LegalFormKey, "corpo_legal_form", IndexedDataEntity.Actor, IndexedActorAttributes.LegalFormId, true, Context, loadItems));
            // Classification filters for the Actor class are appended and matched on the
            // ClassificationItemIds and ClassificationDefIds columns.
            filters.AddRange(BTFilter.CreateAllClassificationFilters(new[] { ClassIds.Get(typeof(Actor)) }, IndexedDataEntity.Actor, IndexedActorAttributes.ClassificationItemIds, IndexedActorAttributes.ClassificationDefIds, Context, loadItems));
            return filters;
        }
    }
}
