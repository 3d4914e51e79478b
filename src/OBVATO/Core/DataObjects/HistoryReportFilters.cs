/*
 * Defines the three filters of the history report: action date, user name and object kind. None of
 * them names a business entity. Each is marked open, which the user and date filters set at
 * creation and the object-kind filter sets after its options are loaded. Initialize adds the
 * default set before the base class initialises. SyncFilters runs the business-object logging sync
 * before the base sync.
 */
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects {

    public class HistoryReportFilters : FilterCollection {
        public const string c_UserName = "username";
        public const string c_ActionTimestamp = "actiontimestamp";
        public const string c_AvailaibleEntities = "availaibleentities";

        /// <summary>
        /// Class ids of MoralActor and PhysicalActor, computed once by the static constructor when
        /// the type is first used.
        /// </summary>
        static private int[] m_ObjectClassIds;

        static HistoryReportFilters() {
            m_ObjectClassIds = new int[] { ClassIds.Get(typeof(MoralActor)), ClassIds.Get(typeof(PhysicalActor)) };
        }

        public HistoryReportFilters(Context context) : base(context) {
        }

        /// <summary>
        /// The defaults are added before base.Initialize so the base class sees them. A null or
        /// empty set adds nothing.
        /// </summary>
        public override void Initialize(bool loadItems = true) {
            IEnumerable<IFilter> defaultFilters = GetDefaultFilters(loadItems);
            if (defaultFilters != null && defaultFilters.Any()) {
                AddRange(defaultFilters);
            }

            base.Initialize(loadItems);
        }

        /// <summary>
        /// Maps a key to a newly built filter. Unknown keys fall through to the base collection.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true) {
            switch (key) {
                case HistoryReportFilters.c_ActionTimestamp:
                    return CreateCreatedDateFilter(loadItems);
                case HistoryReportFilters.c_UserName:
                    return CreateUserFilter(loadItems);
                case HistoryReportFilters.c_AvailaibleEntities:
                    return CreateAvailaibleEntities(loadItems);
                default:
                    return base.CreateFilter(key, loadItems);
            }
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false) {
            return new List<IFilter>() {
                CreateCreatedDateFilter(loadItems), CreateUserFilter(loadItems), CreateAvailaibleEntities(loadItems)
            };
        }

        /// <summary>
        /// The default set equals the full set of three filters.
        /// </summary>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false) {
            return GetAllFilters(loadItems);
        }

        /// <summary>
        /// The logging tools sync this collection first, and the base sync then runs on the result.
        /// </summary>
        public override void SyncFilters(Context context, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true) {
            BusinessTools.BTBusinessObjectLogging.SyncLocalHistoryReportFilters(context, this, searchWords, additionalCriteria, syncWithSearchWordsOnly);
            base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
        }

        #region Private

        IFilter CreateUserFilter(bool loadItems) {
            // The business entity is null, and TableAlias "username" names the table that the
            // UserName column is read from.
            return new StringArrayFilter(CoreStrings.UserName, c_UserName, null, HistoryReportAttributes.UserName, false, null) { TableAlias = c_UserName, AsAlias = HistoryReportAttributes.UserName, IsOpen = true };
        }

        IFilter CreateCreatedDateFilter(bool loadItems) {
            // Compares only the date part of ActionTimestamp.
            return new DateRangeFilter("Date", HistoryReportFilters.c_ActionTimestamp, null, HistoryReportAttributes.ActionTimestamp) { DateOnly = true, IsOpen = true };
        }

        private IFilter CreateAvailaibleEntities(bool loadItems = true) {
            IntArrayINFilter itemKindFilter = new IntArrayINFilter(CoreStrings.Object, c_AvailaibleEntities, null, HistoryReportAttributes.ObjectClassId, false, null);

            if (loadItems) {
                // Each key/value pair becomes an option, with the key as the integer matched
                // against ObjectClassId and the value as the label. A null or empty result leaves
                // the filter without options.
                var entities = OBVATO.Core.BusinessTools.BTBusinessObjectLogging.GetAvailaibleEntities();
                if (entities != null && entities.Any()) {
                    foreach (var entityItem in entities) {
                        itemKindFilter.Add(new FilterItem(entityItem.Key, entityItem.Value));
                    }
                }
            }
            // Set whether or not loadItems was true, so the filter is open even without options.
            itemKindFilter.IsOpen = true;
            return itemKindFilter;
        }

        #endregion
    }
}
