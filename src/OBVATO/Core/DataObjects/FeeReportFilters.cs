/*
 * Builds the filter set for a fee report: a date range, object class, fee level, fee operation,
 * bureau, employee and matter type filter, plus one filter for each classification definition
 * linked to the Fee class. Initialize adds the default filters before the base initialization
 * runs, and the defaults are simply every filter GetAllFilters produces. CreateFilter rebuilds a
 * single filter from its key; keys that start with the classification prefix carry a definition
 * id. The fixed filters share the "fee" group, while classification filters use the separate
 * "classdef" group. SyncFilters lets BTFee sync fee-specific state before the base sync runs.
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
    public class FeeReportFilters : FilterCollection
    {
        #region Fields
        /// <summary>
        /// These keys are what CreateFilter switches on, so each filter's key must match its case
        /// for the filter to be rebuilt from that key.
        /// </summary>
        public const string c_StartEndTimeFeeKey = "start_end_time_fee";
        public const string c_ObjectClassKey = "object_class";
        public const string c_MatterTypeKey = "types";
        public const string c_InfoBureauKey = "infobureau";
        public const string c_EmployeeFilterKey = "employee";
        public const string c_FeeLevelKey = "fee_level";
        public const string c_FeeOperationKey = "fee_operation";
        /// <summary>
        /// Classification filter keys are this prefix followed by the definition id, e.g.
        /// "classdef42", and CreateClassificationFilter parses the number back out of that text.
        /// </summary>
        public const string c_ClassificationFilterPrefix = "classdef";
        public const string c_FeeFilterGroup = "fee";
        public const string c_ClassificationsFilterGroup = "classdef";

        /// <summary>
        /// Class ids whose classification definitions count as fee classifications; it holds only
        /// Fee's id, set once in the static constructor.
        /// </summary>
        static int[] m_ObjectClassIds = null;
        #endregion

        #region Constructor(s)
        static FeeReportFilters()
        {
            // The static constructor runs before any instance exists, so the classification
            // methods always see this array filled.
            m_ObjectClassIds = new int[] { ClassIds.Get(typeof(Fee)) };
        }

        public FeeReportFilters(Context context)
            :
            base(context)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// This class's filters are added to the collection first, so they are already present when
        /// the base initialization runs.
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            IEnumerable<IFilter> filters = GetDefaultFilters(loadItems);

            // AddRange is skipped when there are no filters.
            if (filters != null && filters.Any())
                AddRange(filters);

            base.Initialize(loadItems);
        }

        /// <summary>
        /// Can return null: the bureau factory returns null on a single-bureau setup, and the
        /// classification factory returns null for an unparsable or non-fee key.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_StartEndTimeFeeKey:
                    return CreateStartEndTimeMatterFilter();
                case c_InfoBureauKey:
                    return CreateInfoBureauFilter(loadItems);
                case c_ObjectClassKey:
                    return CreateObjectClassFilter(loadItems);
                case c_FeeLevelKey:
                    return CreateFeeLevelFilter(loadItems);
                case c_FeeOperationKey:
                    return CreateFeeOperationFilter(loadItems);
                case c_EmployeeFilterKey:
                    return CreateEmployeeFilter(loadItems);
                case c_MatterTypeKey:
                    return CreateMatterTypeFilter(loadItems);
                default:
                    {
                        // For example, "classdef42" goes to CreateClassificationFilter. If that
                        // call returns null, the base class is not consulted.
                        if (key.StartsWith(c_ClassificationFilterPrefix))
                        {
                            return CreateClassificationFilter(key, loadItems);
                        }
                        return base.CreateFilter(key, loadItems);
                    }
            }
        }

        /* Get L'ensemble des filtres associés à la réquête */
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            // List order is the order the filters are added to the collection. AddIfNotNull drops
            // the bureau filter when it is null.
            List<IFilter> filters = new List<IFilter>();
            filters.AddIfNotNull(CreateStartEndTimeMatterFilter());
            filters.AddIfNotNull(CreateInfoBureauFilter(loadItems));
            filters.AddIfNotNull(CreateObjectClassFilter(loadItems));
            filters.AddIfNotNull(CreateFeeLevelFilter(loadItems));
            filters.AddIfNotNull(CreateFeeOperationFilter(loadItems));
            filters.AddIfNotNull(CreateEmployeeFilter(loadItems));
            filters.AddIfNotNull(CreateMatterTypeFilter(loadItems));

            // Classification filters come after all the fixed filters.
            IEnumerable<ClassificationFilter> classificationFilters = GetAllClassificationsFilter(loadItems);
            if (classificationFilters != null && classificationFilters.Any())
            {
                filters.AddRange(classificationFilters);
            }
            return filters;
        }

        /* Get filters par default */
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            // The defaults are exactly the full set, with the same loadItems flag.
            return GetAllFilters(loadItems);
        }

        /// <summary>
        /// Fee-specific syncing through BTFee runs first, and then the base sync runs with the same
        /// arguments.
        /// </summary>
        public override void SyncFilters(Context context, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            //Fee
            BTFee.SyncFeeReportFilters(context, this, searchWords, additionalCriteria, syncWithSearchWordsOnly);

            //List
            base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
        }
        #endregion

        #region Filters
        /// <summary>
        /// This filter takes no loadItems flag because a date range has no items to load. It spans
        /// the Start and End attributes.
        /// </summary>
        IFilter CreateStartEndTimeMatterFilter()
        {
            return new MultiDateRangeFilter(
                "Date",
                c_StartEndTimeFeeKey, null,
                FeeReportAttributes.Start,
                FeeReportAttributes.End)
            { GroupKey = c_FeeFilterGroup, GroupName = CoreStrings.FeeTypeName };
        }

        /// <summary>
        /// The items are a fixed set of four class ids (bureau, matter, client, employee), added
        /// only when loadItems is true.
        /// </summary>
        public IFilter CreateObjectClassFilter(bool loadItems = true)
        {
            IntArrayINFilter filter = new IntArrayINFilter(
                "Type",
                c_ObjectClassKey, null,
                FeeReportAttributes.ObjectClassId,
                false, null)
            {
                GroupKey = c_FeeFilterGroup,
                GroupName = CoreStrings.FeeTypeName,
                AsAlias = FeeReportAttributes.ObjectClassId
            };

            if (loadItems)
            {
                filter.Add(new FilterItem(ClassIds.Get(typeof(InfoBureau)), CoreStrings.InfoBureauClassTypeName, false));
                filter.Add(new FilterItem(ClassIds.Get(typeof(Matter)), CoreStrings.MatterClassTypeName, false));
                filter.Add(new FilterItem(ClassIds.Get(typeof(ClientBO)), CoreStrings.ClientBOClassTypeName, false));
                filter.Add(new FilterItem(ClassIds.Get(typeof(Employee)), CoreStrings.EmployeeClassTypeName, false));
            }

            return filter;
        }

        /// <summary>
        /// The -1 empty item is added even when loadItems is false, so the filter always offers at
        /// least that option.
        /// </summary>
        public IFilter CreateFeeLevelFilter(bool loadItems = true)
        {
            IntArrayINFilter filter = new IntArrayINFilter(
                CoreStrings.ActivityFeeLevel,
                c_FeeLevelKey, null,
                FeeReportAttributes.LevelId,
                true, null)
            {
                GroupKey = c_FeeFilterGroup,
                GroupName = CoreStrings.FeeTypeName,
                AsAlias = FeeReportAttributes.LevelId
            };

            // Add an empty filter item for no classifications.
            filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

            if (loadItems)
            {
                // The fee classification's items are flattened with GetRecursiveList, so nested
                // levels appear in one flat list of ids. A missing Value gives a null label.
                ClassificationDef feeLevelClassification =
                    BTClassification.GetClassificationDef(this.Context, ClassificationSystemIds.FeeClassification, false);

                foreach (var item in feeLevelClassification.Items.GetRecursiveList())
                    filter.Add(new FilterItem(item.Id, item.Value?.Value, false));
            }

            return filter;
        }

        public IFilter CreateFeeOperationFilter(bool loadItems = true)
        {
            // There is one item per FeeOperation value, with the enum cast to int as its value and
            // its description as its label.
            EnumFilter<FeeOperation> filter = new EnumFilter<FeeOperation>(
                CoreStrings.FeeOperation,
                c_FeeOperationKey, null,
                FeeReportAttributes.Operation,
                false, null)
            {
                GroupKey = c_FeeFilterGroup,
                GroupName = CoreStrings.FeeTypeName
            };

            if (loadItems)
            {
                foreach (var item in Enum.GetValues(typeof(FeeOperation)))
                {
                    filter.Add(new FilterItem((int)item, ((Enum)item).GetEnumDescription(), false));
                }
            }

            return filter;
        }

        /// <summary>
        /// Returns null when there is only one bureau, so GetAllFilters leaves the bureau filter
        /// out entirely.
        /// </summary>
        public IFilter CreateInfoBureauFilter(bool loadItems = true)
        {
            if (BTInfoBureau.IsMultiBureau(this.Context))
            {
                IntArrayINFilter filter = new IntArrayINFilter(
                    CoreStrings.BureauTitle,
                    c_InfoBureauKey, null,
                    FeeReportAttributes.InfoBureauId,
                    false, null)
                {
                    GroupKey = c_FeeFilterGroup,
                    GroupName = CoreStrings.FeeTypeName,
                    AsAlias = FeeReportAttributes.InfoBureauId
                };

                if (loadItems)
                {
                    //Get only id and the identifier from the collection
                    InfoBureauCollection infoBureaus = new InfoBureauCollection(this.Context);
                    // Only Id and Identifiant are requested, which is all each filter item needs.
                    infoBureaus.Query(new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant }, null, 0u, 0u);

                    foreach (InfoBureau ib in infoBureaus)
                    {
                        filter.Add(new FilterItem(ib.Id, ib.Identifiant, false));
                    }
                }

                return filter;
            }
            return null;
        }

        public IFilter CreateEmployeeFilter(bool loadItems = true)
        {
            // Unlike the level and bureau filters, this is an overlap filter on the EmployeeIds
            // array attribute, with its own -1 empty item.
            IntArrayOVERLAPFilter filter = new IntArrayOVERLAPFilter(
                CoreStrings.EmployeeClassTypeName,
                c_EmployeeFilterKey, null,
                FeeReportAttributes.EmployeeIds,
                true, null)
            {
                GroupKey = c_FeeFilterGroup,
                GroupName = CoreStrings.FeeTypeName,
                AsAlias = FeeReportAttributes.EmployeeIds
            };

            // Add an empty filter item for no employees.
            filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

            if (loadItems)
            {
                EmployeeCollection employees = new EmployeeCollection(this.Context);
                // LoadRelatedActors runs after Load so that each employee's Actor is available for
                // the label. An employee without an actor gets a null label.
                employees.Load();
                employees.LoadRelatedActors(null);

                foreach (Employee employee in employees)
                    filter.Add(new FilterItem(employee.Id, employee.Actor?.DisplayName, false));
            }

            return filter;
        }

        public IFilter CreateMatterTypeFilter(bool loadItems = true)
        {
            var filter = new IntArrayOVERLAPFilter(
                CoreStrings.MatterTypes,
                c_MatterTypeKey, null,
                FeeReportAttributes.MatterTypeIds,
                true, null)
            {
                GroupKey = c_FeeFilterGroup,
                GroupName = CoreStrings.FeeTypeName,
                AsAlias = FeeReportAttributes.MatterTypeIds
            };

            // Add an empty filter item for no classifications.
            filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

            if (loadItems)
            {
                // The matter type definition is found by system id, and LoadAllItems is set before
                // Items is read. Items are flattened, ordered by PathValue and carry their color.
                var matterTypes = new ClassificationDef(this.Context);
                matterTypes.Load(new Criterion(ListEntity.ClassificationDef,
                    ClassificationDefAttributes.SystemId, ClassificationSystemIds.MatterTypes, Criterion.Operators.Equal, null));
                matterTypes.LoadAllItems = true;

                foreach (var item in matterTypes.Items.GetRecursiveList().OrderBy(x => x.PathValue))
                    filter.Add(new FilterItem(item.Id, item.Value.Value, item.Color, false));
            }

            return filter;
        }

        public ClassificationFilter CreateClassificationFilter(string key, bool loadItems = true)
        {

            int classId;
            // The text after the prefix is parsed, so "classdef42" gives 42. A non-numeric
            // remainder skips straight to returning null.
            if (int.TryParse(key.Substring(c_ClassificationFilterPrefix.Length), out classId))
            {
                // The definition is dropped when none of its DefLinks point at a class id in
                // m_ObjectClassIds, which here is only Fee.
                ClassificationDef classDef = Singleton<ClassificationDefCreator>.Instance.Create(classId, this.Context);

                // remove non-fee classifications
                if (!classDef.DefLinks.Any(x => m_ObjectClassIds.Contains(x.ObjectClassId)))
                    classDef = null;

                if (classDef != null)
                {
                    // A null Name gives an empty label. The key is rebuilt from classDef.Id, and
                    // AsAliasOnEmpty switches to the definition-id attribute for the empty item.
                    ClassificationFilter filter = new ClassificationFilter(
                        classDef.Name != null ? classDef.Name.Value : string.Empty,
                        c_ClassificationFilterPrefix + classDef.Id,
                        null,
                        FeeReportAttributes.ClassificationItemIds,
                        true,
                        FeeReportAttributes.ClassificationDefIds)
                    {
                        GroupKey = c_ClassificationsFilterGroup,
                        GroupName = CoreStrings.ClassificationsFilterGroup,
                        AsAlias = FeeReportAttributes.ClassificationItemIds,
                        AsAliasOnEmpty = FeeReportAttributes.ClassificationDefIds
                    };

                    // Add an empty filter item for no classifications.
                    filter.Add(new TreeViewEmptyFilterItem(-classDef.Id, CoreStrings.EmptyFilterItemName), null);

                    // LoadAllItems must be set before Items is read. Top-level items are sorted by
                    // StringValue, and BTFilter adds each one along with its children.
                    if (loadItems)
                    {
                        classDef.LoadAllItems = true;
                        foreach (ClassificationItem item in classDef.Items.OrderBy(x => x.StringValue))
                            BTFilter.AddClassificationChildFilterItem(filter, item, null);
                    }

                    return filter;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds one filter per classification definition linked to any id in m_ObjectClassIds.
        /// processedDefIds makes a definition reached through several class ids produce only one
        /// filter.
        /// </summary>
        public IEnumerable<ClassificationFilter> GetAllClassificationsFilter(bool loadItems = false)
        {
            List<ClassificationFilter> defFilters = new List<ClassificationFilter>();

            HashSet<int> processedDefIds = new HashSet<int>();

            foreach (int objClassId in m_ObjectClassIds)
            {
                ClassificationDefCollection col = ClassificationDefCollection.Get(objClassId, this.Context);

                if (col != null)
                {
                    foreach (ClassificationDef classDef in col)
                    {
                        classDef.LoadAllItems = true;
                        // When loadItems is false, the short-circuit skips reading Items.Count, so
                        // definitions without items are kept. When it is true, empty definitions
                        // are skipped.
                        if (!loadItems || classDef.Items.Count != 0)
                        {
                            // HashSet.Add returns false for an id it already holds, which is what
                            // blocks the duplicate filter.
                            if (processedDefIds.Add(classDef.Id))
                            {
                                ClassificationFilter filter = new ClassificationFilter(
                                    classDef.Name != null ? classDef.Name.Value : string.Empty,
                                    c_ClassificationFilterPrefix + classDef.Id,
                                    null,
                                    FeeReportAttributes.ClassificationItemIds,
                                    true,
                                    FeeReportAttributes.ClassificationDefIds)
                                {
                                    GroupKey = c_ClassificationsFilterGroup,
                                    GroupName = CoreStrings.ClassificationsFilterGroup,
                                    AsAlias = FeeReportAttributes.ClassificationItemIds,
                                    AsAliasOnEmpty = FeeReportAttributes.ClassificationDefIds
                                };

                                // Add an empty filter item for no classifications.
                                filter.Add(new TreeViewEmptyFilterItem(-classDef.Id, CoreStrings.EmptyFilterItemName), null);

                                if (loadItems)
                                {
                                    foreach (ClassificationItem item in classDef.Items.OrderBy(x => x.StringValue))
                                        BTFilter.AddClassificationChildFilterItem(filter, item, null);
                                }

                                defFilters.Add(filter);
                            }
                        }
                    }
                }
            }

            return defFilters;
        }
        #endregion
    }
}
