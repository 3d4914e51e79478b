/*
 * Records audit entries for saved business objects and reads them back, either from the local
 * store through HistoryReport and the logging collections or from an audit storage chosen by
 * configuration. LogAction checks context mode and licence first, then resolves the user name and
 * the labels under a culture override, copies the change details into a BusinessObjectLogging and
 * saves it. SendHistoryToOpensearch moves the newest local entries into the configured storage in
 * one batch and deletes locally only those that the bulk response acknowledged. Both read paths
 * build criteria the same way: each search word becomes an OR group, and the groups, the filters
 * and any extra criteria are joined with AND. Class labels come from two lazily built tables, one
 * per language, and the current UI culture selects which one is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Reflection;

using OBVATO.Classes;
using OBVATO.Core.Audit;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Interface;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Core.Utils;
using OBVATO.OpenSearchWrapper;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

using Newtonsoft.Json;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Every member is static, and the only shared state is the pair of lazy label tables.
    /// </summary>
    public static class BTBusinessObjectLogging
    {
        /// <summary>
        /// Returns Success without writing anything when the action is Undefined, when licensing
        /// blocks the class, or when the object is null or unsaved (Id 0); otherwise it returns the
        /// status of saving the new entry. Optional arguments override derived values:
        /// defaultUserName and defaultTimestamp replace the current user and DateTime.Now, and
        /// parent labels are looked up only when they are left empty.
        /// </summary>
        public static Status LogAction(LoggingActions action, BusinessObject businessObject, List<BOLoggingDetailData> details = null, Int32? parentObjectClassId = null, Int32? parentObjectId = null, String parentObjectClassLabel = "", String parentObjectLabel = "", String defaultUserName = "", DateTime? defaultTimestamp = null)
        {
            Status status = Status.Success;
            if (action == LoggingActions.Undefined) { return status; }

            // In Migration mode the licence check is skipped, so entries are written even when
            // neither licence option is registered.
            if (businessObject != null && businessObject.Context.Mode != ContextMode.Migration)
            {
                // The old option lets only document objects (JaltetroDoc) be logged; any other class
                // still needs the main logging option.
                var isOldBavardAllowed = BTBusinessObjectLogging.IsOldBavardAllowed(businessObject.Context) && businessObject.ClassId == ClassIds.Get(typeof(JaltetroDoc));
                if (!(IsLoggingAllowed(businessObject.Context) || isOldBavardAllowed)) { return status; }
            }       

            //Do not log BusinessObject or its details if the object was not saved in the storage 
            if (businessObject == null || businessObject.Id == 0)
            {
                return status;
            }

            // Uses local time, not UTC, when no timestamp is supplied.
            var timestamp = defaultTimestamp.HasValue ? defaultTimestamp.Value : DateTime.Now;
            String userName = "?";

            //tentative to resolve username; defaultUserName has priority
            if (!String.IsNullOrEmpty(defaultUserName))
            {
                userName = defaultUserName;
            }
            else
            {
                var userLogin = businessObject.Context.GetCurrentUserLogin();
                if (userLogin != null)
                {
                    userName = userLogin.Actor != null ? userLogin.Actor.DisplayName : userLogin.UserName;
                }
                else if (!String.IsNullOrWhiteSpace(businessObject.Context.CurrentUserCode))
                {
                    userName = businessObject.Context.CurrentUserCode;
                }
            }

            // "?" survives only when there is neither a login nor a user code. An empty display
            // name or user name coming from the login is what becomes "System".
            if (String.IsNullOrEmpty(userName))
            {
                userName = "System";
            }

            // Entity labels and action descriptions below are computed under this culture, which
            // GetAvailaibleEntities uses to pick its table. The previous UI culture comes back
            // when the block ends.
            using (new OverrideCurrentUICulture(Core.Utils.ContextCultureInfoHelper.CreateCulture(businessObject.Context, "en")))
            {
                var _parentObjectClassLabel = parentObjectClassLabel;
                // An explicit parentObjectClassLabel wins. The lookup can still return null for a
                // class that is not in the table.
                if (String.IsNullOrEmpty(_parentObjectClassLabel) && parentObjectClassId.HasValue)
                {
                    _parentObjectClassLabel = BTBusinessObjectLogging.GetEntityName(parentObjectClassId.Value);
                }

                var _parentObjectLabel = parentObjectLabel;
                // Needs both parent ids. The parent is loaded only to read its display string, and
                // a parent that cannot be found leaves the label null.
                if (String.IsNullOrEmpty(_parentObjectLabel) && parentObjectId.HasValue && parentObjectClassId.HasValue)
                {
                    var parentObject = Core.BusinessTools.BTClassId.GetBusinessObject(parentObjectClassId.Value, parentObjectId.Value, businessObject.Context);
                    _parentObjectLabel = parentObject != null ?
                        Core.BusinessTools.BTClassId.GetDisplayStringValue(parentObject)
                        : null;
                }

                // ObjectClassLabel is null when the class id is not in the label table.
                var bol = new BusinessObjectLogging(businessObject.Context)
                {
                    ObjectClassId = businessObject.ClassId,
                    ObjectClassLabel = BTBusinessObjectLogging.GetEntityName(businessObject.ClassId),
                    ObjectId = businessObject.Id,
                    ObjectLabel = Core.BusinessTools.BTClassId.GetDisplayStringValue(businessObject),

                    ActionTimestamp = timestamp,
                    UserName = userName,
                    Action = action,
                    ActionLabel = action.GetEnumDescription(),
                    ParentObjectClassId = parentObjectClassId,
                    ParentObjectClassLabel = _parentObjectClassLabel,
                    ParentObjectId = parentObjectId,
                    ParentObjectLabel = _parentObjectLabel
                };

                // Each detail becomes a child row. Details with class id 203 are dropped and never
                // saved, even though that id has a label in the entity table.
                if (details != null && details.Count > 0)
                {
                    foreach (Core.Audit.BOLoggingDetailData boLoggingDetailData in details)
                    {
                        if (boLoggingDetailData.ObjectClassId == 203)
                            continue;

                        var boLoggingDetail = new BusinessObjectLoggingDetail(businessObject.Context);

                        boLoggingDetail.ObjectClassId = boLoggingDetailData.ObjectClassId;

                        boLoggingDetail.ObjectClassLabel = BTBusinessObjectLogging.GetEntityName(boLoggingDetailData.ObjectClassId);



                        // A detail without an object is stored with ObjectId 0.
                        boLoggingDetail.ObjectId = boLoggingDetailData.Object != null ? boLoggingDetailData.Object.Id : 0;
                        boLoggingDetail.Action = boLoggingDetailData.Action;
                        boLoggingDetail.ActionLabel = boLoggingDetailData.Action.GetEnumDescription();
                        boLoggingDetail.OldValue = boLoggingDetailData.OldValue;
                        boLoggingDetail.NewValue = boLoggingDetailData.NewValue;
                        boLoggingDetail.PropertyId = boLoggingDetailData.PropertyId;
                        boLoggingDetail.PropertyName = boLoggingDetailData.PropertyName;
                        bol.Detail.Add(boLoggingDetail);
                    }
                }

                // The details are attached to bol.Detail before this call, and the status returned
                // here is what the method returns.
                status = bol.Save();
            }

            return status;
        }

        /// <summary>
        /// Reads the validator stored under "LicencingValidator" in the context; a missing entry or
        /// one of another type gives false rather than an exception.
        /// </summary>
        public static bool IsLoggingAllowed(Context context)
        {
            var licValidator = context["LicencingValidator"] as ILicencingValidator;

            return licValidator != null && licValidator.IsRegistered("GEDBAVARD");
        }

        /// <summary>
        /// Same lookup as IsLoggingAllowed with the other licence key; LogAction honours this one
        /// only for the document class.
        /// </summary>
        public static bool IsOldBavardAllowed(Context context)
        {
            var licValidator = context["LicencingValidator"] as ILicencingValidator;

            return licValidator != null && licValidator.IsRegistered("OLDBAVARD");
        }

        /// <summary>
        /// Walks newObject's public instance properties and records differences in one flat
        /// dictionary keyed by dotted path, recursing into reference-type properties and sharing
        /// dictionaryResult across the calls. Example: old {Rate=1, Period={Days=7}} and new
        /// {Rate=1, Period={Days=14}} give a single entry "Period.Days" with Change(7, 14). Keys
        /// are added with Add, so a repeated path throws.
        /// </summary>
        public static Dictionary<string, Change> GetMetaDataChanges(Object initialObject, Object newObject, String parentPath = null, Dictionary<string, Change> dictionaryResult = null)
        {
            if (dictionaryResult == null)
            {
                dictionaryResult = new Dictionary<string, Change>();
            }

            Type initialType = initialObject?.GetType();
            Type newType = newObject?.GetType();

            // Properties come only from the new object's type. When newObject is null there are
            // none, so only a type change can be recorded.
            PropertyInfo[] properties = newType?.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            //if they are not the same type
            if (initialType != newType)
            {
                var typeProperty = String.IsNullOrEmpty(parentPath) ? "Type" : parentPath + ".Type";
                dictionaryResult.Add(typeProperty, new Change(initialType?.Name, newType?.Name));
            }

            var iEnumerableInterface = typeof(IEnumerable);

            // Loop through each property of the new object and compare with corresponding property in the initial object
            if (properties != null)
                foreach (PropertyInfo propertyInfo in properties)
                {
                    // Every IEnumerable property is skipped. Because String implements
                    // IEnumerable, string properties are never compared either.
                    if (iEnumerableInterface.IsAssignableFrom(propertyInfo.PropertyType))
                        continue;

                    // When the types differ, a property of the new type that initialObject does not
                    // have is read as null.
                    Object value1 = initialObject != null && propertyInfo.DeclaringType.IsInstanceOfType(initialObject) ? propertyInfo.GetValue(initialObject) : null;
                    Object value2 = propertyInfo.GetValue(newObject);

                    String newParentPath = String.IsNullOrEmpty(parentPath) ? propertyInfo.Name : parentPath + "." + propertyInfo.Name;

                    // Value types, including Nullable<T> whose empty value is read as null, are
                    // compared with Equals on the boxed values; two nulls count as unchanged.
                    if (propertyInfo.PropertyType.IsValueType)
                    {
                        if ((value1 != null && !value1.Equals(value2)) || (value1 == null && value2 != null))
                        {
                            dictionaryResult.Add(newParentPath, new Change(value1, value2));
                        }
                    }
                    else
                    {
                        // Reference properties recurse with the extended path, so only their leaf
                        // differences, or a type change at that path, appear in the result.
                        GetMetaDataChanges(value1, value2, newParentPath, dictionaryResult);
                    }
                }

            return dictionaryResult;
        }

        /// <summary>
        /// attribute must not be null, because it is lowercased before matching. Unknown attributes
        /// and unmatched "type" values return value unchanged.
        /// </summary>
        public static String GetDisplayStringValue(Context context, String attribute, String value)
        {
            String result = value;
            Int32 id = 0;
            // A non-numeric value leaves id at 0; only the holidays case uses id.
            Int32.TryParse(value, out id);

            switch (attribute.ToLower())
            {
                // Maps periodicity type names to the description of the matching PeriodictyType
                // member.
                case "type":
                    switch (value)
                    {
                        case "MontlhyPeriodicity":
                            result = PeriodictyType.Monthly.GetEnumDescription();
                            break;
                        case "DailyPeriodicity":
                            result = PeriodictyType.Daily.GetEnumDescription();
                            break;
                        case "AnnualPeriodicity":
                            result = PeriodictyType.Annual.GetEnumDescription();
                            break;
                        case "WeeklyPeriodicity":
                            result = PeriodictyType.Weekly.GetEnumDescription();
                            break;
                    }
                    break;
                // Loads the record with the parsed id. A failed load keeps the raw value as the
                // result.
                case "statutoryholidaysid":
                    var instance = new StatutoryHolidays(id, context);
                    var status = instance.Load();
                    if (status == Status.Success)
                    {
                        result = instance.Name.Value;
                    }
                    break;
            }


            return result;
        }

        /// <summary>
        /// Builds, but does not save, a GenericCreate entry from the object's own creation fields.
        /// The timestamp falls back to now when CreatedOn is null.
        /// </summary>
        public static BusinessObjectLogging CreateFakeBOLogging(BusinessObject businessObject)
        {
            return new BusinessObjectLogging(businessObject.Context)
            {
                ObjectId = businessObject.Id,
                ObjectClassId = businessObject.ClassId,
                ActionTimestamp = businessObject.CreatedOn ?? DateTime.Now,
                Action = LoggingActions.GenericCreate,
                UserName = businessObject.CreatedByActor
            };
        }

        /// <summary>
        /// Returns null instead of a report when the query fails. With attributes the report runs
        /// Query with them; without attributes it runs Load. Both receive the paging values in
        /// offset, limit order.
        /// </summary>
        public static HistoryReport GetLocalHistoryReport(Context context, SortDescriptor sortDescriptor = null, String[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, Int32 limit = 0, Int32 offset = 0)
        {
            HistoryReport report = new HistoryReport(context);

            var criteria = BuildLocalHistoryReportCriteria(searchWords, filters, additionalCriteria);
            report.SortDescriptor = sortDescriptor;

            Status status = Status.Success;

            if (attributes != null)
            {
                status = report.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = report.Load(criteria, offset, limit);
            }

            if (status != Status.Success)
            {
                report = null;
            }

            return report;
        }

        public static Int64 GetLocalHistoryReportCount(Context context, String[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            HistoryReport report = new HistoryReport(context);

            // Builds criteria the same way as GetLocalHistoryReport, so a count and a page built
            // from the same arguments share one filter.
            var criteria = BuildLocalHistoryReportCriteria(searchWords, filters, additionalCritria);
            return report.QueryCount(criteria);
        }

        public static HistoryReportFilters GetLocalHistoryReportFilters(Context context)
        {
            HistoryReportFilters filters = new HistoryReportFilters(context);

            filters.Initialize(true);
            return filters;
        }

        public static void SyncLocalHistoryReportFilters(Context context, FilterCollection filters, String[] searchWords = null, ICriteria additionalCriteria = null, Boolean syncWithSearchWordsOnly = true)
        {
            // Runs only for users who could have read access to logging entries; otherwise the
            // filters are left as they were. With syncWithSearchWordsOnly true, the user's own
            // filters are left out of the criteria, so the synced values reflect only the search
            // words and additionalCriteria.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(BusinessObjectLogging), BTFeaturePermission.Actions.Read, context))
            {
                DAHistoryReport accessor = new DAHistoryReport(context.Storage);
                var criteria = BTBusinessObjectLogging.BuildLocalHistoryReportCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

                BTFilter.SyncFilters(accessor, criteria, filters, context);
            }
        }

        /// <summary>
        ///     This method returns the criteria built with the user given search words
        ///     This criteria is used to get reports count and reports for the documents
        /// </summary>
        /// <param name="searchWords">The user typed search words</param>
        /// <returns>The criteria containing the search information</returns>
        public static Criteria BuildLocalHistoryReportCriteria(String[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            // Each non-blank word forms one group: UserName like word OR ObjectLabel like word OR
            // ObjectParentCode like word, plus ObjectId = word when the word parses as Int32.
            // Groups are joined with AND, then filters and additionalCritria are added with AND.
            // Example: {"lease", "42"} needs a match on "lease" and, separately, a match on "42"
            // by id or any like field. Returns null, not an empty Criteria, when nothing was
            // added.
            Criteria finalCriteria = new Criteria();

            if (searchWords != null)
            {
                // Blank or whitespace words are ignored, so an array of only blanks adds no
                // keyword group.
                foreach (String i_strKeyword in searchWords.Where(x => !String.IsNullOrWhiteSpace(x)))
                {
                    Criteria keywordcriteria = new Criteria();

                    keywordcriteria.Add(new Criterion(null, HistoryReportAttributes.UserName, i_strKeyword, Criterion.Operators.Like, null), Criteria.LogicalOperartors.And);
                    Int32 Id;
                    // Numeric words also match ObjectId exactly; "0042" parses, but the original
                    // string is what goes into the criterion.
                    if (Int32.TryParse(i_strKeyword, out Id))
                    {
                        keywordcriteria.Add(new Criterion(null, HistoryReportAttributes.ObjectId, i_strKeyword, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
                    }
                    keywordcriteria.Add(new Criterion(null, HistoryReportAttributes.ObjectLabel, i_strKeyword, Criterion.Operators.Like, null), Criteria.LogicalOperartors.Or);
                    keywordcriteria.Add(new Criterion(null, HistoryReportAttributes.ObjectParentCode, i_strKeyword, Criterion.Operators.Like, null), Criteria.LogicalOperartors.Or);

                    finalCriteria.Add(keywordcriteria, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                finalCriteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                finalCriteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            return finalCriteria.IsEmpty ? null : finalCriteria;
        }

        /// <summary>
        /// Each table is built once per process, on first use for its language, with the strings
        /// captured under that culture. Lazy's default mode makes the first build thread-safe, and
        /// later changes to CurrentUICulture do not rebuild the tables.
        /// </summary>
        private static Lazy<Dictionary<Int32, String>> m_AvailiableEntitiesFR = new Lazy<Dictionary<int, string>>(() => CreateAvailaibleEntities("fr-CA"));
        private static Lazy<Dictionary<Int32, String>> m_AvailiableEntitiesEN = new Lazy<Dictionary<int, string>>(() => CreateAvailaibleEntities("en-CA"));

        /// <summary>
        /// Any UI language other than French or English returns null. GetEntityName calls
        /// TryGetValue on the result, so callers need an fr or en UI culture to be current.
        /// </summary>
        public static Dictionary<Int32, String> GetAvailaibleEntities()
        {
            Dictionary<Int32, String> available = null;
            // This switch reads CurrentUICulture, matching the label tables, which are built by
            // overriding the UI culture.
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower())
            {
                case "fr":
                    available = m_AvailiableEntitiesFR.Value;
                    break;
                case "en":
                    available = m_AvailiableEntitiesEN.Value;
                    break;
            }


            return available;
        }

        private static Dictionary<Int32, String> CreateAvailaibleEntities(String cultureCode)
        {
            Dictionary<Int32, String> available = null;

            // CoreStrings resources are resolved under this UI culture, which is why the override
            // wraps the initializer.
            using (new OverrideCurrentUICulture(new CultureInfo(cultureCode)))
            {
                // Several classes share one label, such as the three address types and Matter with
                // FormMatter. Class ids 203 and 381 are given as raw numbers, and a duplicate key
                // here would throw when the table is first built.
                available = new Dictionary<Int32, String>
                {
                    { ClassIds.Get(typeof(Activity)), CoreStrings.ActivityClassTypeName },
                    { ClassIds.Get(typeof(JaltetroDoc)), CoreStrings.DocumentClassTypeName },
                    { ClassIds.Get(typeof(Note)), CoreStrings.NoteClassTypeName },
                    { ClassIds.Get(typeof(ActivityTime)), CoreStrings.ActivityTimeClassTypeName },
                    { ClassIds.Get(typeof(Periodicity)), CoreStrings.PeriodicityClassTypeName },
                    { ClassIds.Get(typeof(ActivityAssignee)), CoreStrings.ActivityAssigneeClassTypeName },
                    { ClassIds.Get(typeof(ClassificationItemLink)), CoreStrings.ClassificationClassTypeName },
                    { ClassIds.Get(typeof(ClassificationItem)), CoreStrings.ClassificationClassTypeName},
                    { ClassIds.Get(typeof(Matter)), CoreStrings.MatterClassTypeName },
                    { ClassIds.Get(typeof(CorporateBookMatter)), CoreStrings.CorporateBook},
                    { ClassIds.Get(typeof(ClientMatter)), CoreStrings.ClientBOClassTypeName },
                    { ClassIds.Get(typeof(EmployeeMatter)), CoreStrings.EmployeeClassTypeName },                    
                    { ClassIds.Get(typeof(FormMatter)), CoreStrings.MatterClassTypeName },
                    { ClassIds.Get(typeof(Guide)), CoreStrings.GuideClassTypeName },
                    { ClassIds.Get(typeof(ChatMessage)), CoreStrings.ChatMessageClassTypeName },
                    { ClassIds.Get(typeof(GLConciliation)), CoreStrings.GLConciliationClassTypeName },
                    { ClassIds.Get(typeof(GLTransaction)), CoreStrings.GeneralLedgerClassTypeName },
                    { ClassIds.Get(typeof(SupplierTransaction)), CoreStrings.SupplierTransactionClassTypeName },
                    { ClassIds.Get(typeof(IdNumber)), CoreStrings.IdNumberClassTypeName },
                    { 203, CoreStrings.ThirdPartyClassTypeName },
                    { 381, CoreStrings.BailiffOrder},
                    { ClassIds.Get(typeof(MoralActor)), CoreStrings.MoralActorGroupClassTypeName },
                    { ClassIds.Get(typeof(PhysicalActor)), CoreStrings.PhysicalActorClassTypeName },
                    { ClassIds.Get(typeof(AuthorizedActor)), CoreStrings.AuthorizedActorClassTypeName },
                    { ClassIds.Get(typeof(Contact)), CoreStrings.ContactClassTypeName },
                    { ClassIds.Get(typeof(Phone)), CoreStrings.PhoneClassTypeName },
                    { ClassIds.Get(typeof(Email)), CoreStrings.EmailClassTypeName },
                    { ClassIds.Get(typeof(Address)), CoreStrings.AddressClassTypeName },
                    { ClassIds.Get(typeof(NorthAmericanAddress)), CoreStrings.AddressClassTypeName },
                    { ClassIds.Get(typeof(InternationalAddress)), CoreStrings.AddressClassTypeName },
                    { ClassIds.Get(typeof(InfoBureau)), CoreStrings.InfoBureauClassTypeName },
                    { ClassIds.Get(typeof(Fee)), CoreStrings.FeeTypeName },
                    { ClassIds.Get(typeof(Employee)), CoreStrings.EmployeeClassTypeName },
                    { ClassIds.Get(typeof(ClientBO)), CoreStrings.ClientBOClassTypeName },
                    { ClassIds.Get(typeof(SupplierBO)), CoreStrings.SupplierBOClassTypeName },
                    { ClassIds.Get(typeof(ConflictStatus)), "ConflictStatus"},
                };
            }

            return available;
        }

        /// <summary>
        /// Returns null for a class id that is not in the table for the current UI culture.
        /// </summary>
        public static String GetEntityName(Int32 classId)
        {
            String name = null;
            GetAvailaibleEntities().TryGetValue(classId, out name);
            return name;
        }

        /// <summary>
        /// Changes only the UI culture, which decides which table GetAvailaibleEntities picks.
        /// </summary>
        public static String GetEntityName(Context context, Int32 classId, String lang = "en")
        {
            // The override is undone on return, so the caller's UI culture is unchanged.
            using (new OverrideCurrentUICulture(Core.Utils.ContextCultureInfoHelper.CreateCulture(context, lang)))
            {
                return GetEntityName(classId);
            }
        }

        public static Int64 GetLocalHistoryCount(Context context)
        {
            BusinessObjectLoggingCollection col = new BusinessObjectLoggingCollection(context);
            // QueryCount with no criteria counts every local entry.
            Int64 count = col.QueryCount(null);

            return count;
        }

        public static BusinessObjectLogging GetLocalHistory(Context context, Int32 id)
        {
            BusinessObjectLogging boObjLogg = new BusinessObjectLogging(id, context);
            // The load status is not checked; the instance built with the requested id is returned
            // either way.
            boObjLogg.Load();

            return boObjLogg;
        }

        public static BusinessObjectLoggingDetail GetLocalLatestDetail(Context context, Int32 fromBODetailId, String propertyName, String objectClassLabel, Int32 objectId, Int32 objectClassId)
        {
            // Finds the most recent earlier value of a property. It selects the detail with the
            // highest Id for that object, class id, class label and property, with an action label
            // other than "Deleted", from a logging entry whose id is below fromBODetailId. Only
            // one row is loaded, and the result is null when none match. The "Deleted" test
            // compares stored label text, which LogAction writes from the enum description.
            BusinessObjectLoggingDetailCollection boObjLoggDetCol = new BusinessObjectLoggingDetailCollection(context);
            boObjLoggDetCol.SortDescriptor.Add(AuditEntity.BusinessObjectLoggingDetail, StandardAttributes.Id, SortOrder.Descending, SortNullOptions.Default);

            Criteria crit = new Criteria();
            crit.Add(new Criterion(AuditEntity.BusinessObjectLoggingDetail, BusinessObjectLoggingDetailAttributes.PropertyName, propertyName, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(AuditEntity.BusinessObjectLoggingDetail, BusinessObjectLoggingDetailAttributes.ObjectId, objectId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(AuditEntity.BusinessObjectLoggingDetail, BusinessObjectLoggingDetailAttributes.ObjectClassId, objectClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(AuditEntity.BusinessObjectLoggingDetail, BusinessObjectLoggingDetailAttributes.ObjectClassLabel, objectClassLabel, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(AuditEntity.BusinessObjectLoggingDetail, BusinessObjectLoggingDetailAttributes.ActionLabel, "Deleted", Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(AuditEntity.BusinessObjectLoggingDetail, BusinessObjectLoggingDetailAttributes.BusinessObjectLoggingId, fromBODetailId, Criterion.Operators.LessThan), Criteria.LogicalOperartors.And);

            boObjLoggDetCol.Load(crit, 0, 1);

            return boObjLoggDetCol.FirstOrDefault();
        }

        private static IBusinessObjectLoggingStorage CreateBusinessObjectHistoryStorage(Context context)
        {
            // The AuditStorageTypeName app setting names the storage class, and
            // PGBusinessObjectLoggingStorage is the fallback given to Coalesce. The factory may
            // return null, and every caller here checks for that.
            String storageClassName = ConfigurationManager.AppSettings["AuditStorageTypeName"].Coalesce("PGBusinessObjectLoggingStorage");

            return Singleton<AuditStorageFactories>.Instance.Create(storageClassName, context);
        }

        public static Status SendHistoryToOpensearch(Context context, UInt32 limit)
        {
            // Sends up to limit local entries to the configured storage in one batch, newest
            // ActionTimestamp first and null timestamps last. Returns UnknownError if loading
            // fails, NotFound if there is nothing to send, and otherwise the batch status; with no
            // storage it returns Success without sending anything.
            Status status = Status.Success;

            BusinessObjectLoggingCollection col = new BusinessObjectLoggingCollection(context);
            Criteria crit = new Criteria();
            col.SortDescriptor = new SortDescriptor();
            col.SortDescriptor.Add(AuditEntity.BusinessObjectLogging, BusinessObjectLoggingAttributes.ActionTimestamp, SortOrder.Descending, SortNullOptions.NullsLast);

            status = col.Load(crit, 0, limit);

            if (status != Status.Success)
            {
                return Status.UnknownError;
            }

            if (col.Count == 0)
            {
                return Status.NotFound;
            }

            IBusinessObjectLoggingStorage storage = CreateBusinessObjectHistoryStorage(context);

            if (storage != null)
            {
                String response = String.Empty;
                status = storage.AddInBatch(col, out response);

                if (status == Status.Success)
                {
                    // Extract the response
                    BulkResponse responseobj = JsonConvert.DeserializeObject<BulkResponse>(response);

                    // delete all object sent
                    if (responseobj != null)
                    {
                        // Only items whose bulk index status is 200 or 201 count as stored. Their
                        // _id strings are matched against each local Id's ToString(), and only
                        // those entries are deleted locally. Rejected items stay in the local
                        // store, where a later run can pick them up again.
                        List<String> ids = responseobj.items.Where(x => x.index.status == 201 || x.index.status == 200).Select(x => x.index._id).ToList();
                        if (ids != null && ids.Count > 0)
                        {
                            foreach (BusinessObjectLogging boDoc in col)
                            {
                                if (ids.Contains(boDoc.Id.ToString()))
                                {
                                    boDoc.Delete();
                                }
                            }
                        }
                    }
                }
            }

            return status;
        }

        public static BusinessObjectLogging GetOpensearchHistory(Context context, Int32 id)
        {
            // Returns null when no storage is configured or when nothing matches the id.
            var crit = new Criteria();
            crit.Add(new Criterion(AuditEntity.BusinessObjectLogging, StandardAttributes.Id, id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            IBusinessObjectLoggingStorage storage = CreateBusinessObjectHistoryStorage(context);
            if (storage == null)
                return null;

            var result = storage.Get(crit, null, 0, 0);
            if (result == null)
                return null;

            return result.FirstOrDefault();
        }

        /// <summary> 
        /// The only way we can wait for this Go/Nogo is with an open search call
        /// </summary>
        public static Boolean CanUseOpenSearch(Context context)
        {
            // Probes the storage with a query for Id 0. An exception, a missing storage or a null
            // result gives false; an empty result still gives true.
            var crit = new Criteria();
            crit.Add(new Criterion(AuditEntity.BusinessObjectLogging, StandardAttributes.Id, 0, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            try
            {
                IBusinessObjectLoggingStorage storage = CreateBusinessObjectHistoryStorage(context);
                if (storage == null)
                    return false;

                IEnumerable<BusinessObjectLogging> logs = storage.Get(crit, null, 0, 0);
                if (logs == null)
                    return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Permet d'obtenir la derniere valeur precedente pour un boolLoggingDetail donne a partir de la BD Opensearch
        /// </summary>
        /// <param name="boObjLogg">allows you to determine if a document-type business object (BO) has been created for example and 
        /// consequently afford to have a previous value (OldValue) for the modifs. </param>
        public static BusinessObjectLoggingDetail GetOpenSearchLatestDetail(BusinessObjectLogging boObjLogg, String propertyName, String objectClassLabel, Int32 objectId, IEnumerable<BusinessObjectLogging> report = null)
        {
            // With no report given, all entries for the same object and class are fetched sorted
            // by Id descending, so the first match below is the newest. A caller-supplied report
            // is scanned in its own order, and boObjLogg is then unused.
            if (report == null)
            {
                SortDescriptor sortDesc = new SortDescriptor();
                sortDesc.Add(AuditEntity.BusinessObjectLogging, StandardAttributes.Id, SortOrder.Descending, SortNullOptions.Default);
                report = BTBusinessObjectLogging.GetOpenSearchReport(boObjLogg, sortDesc);
            }

            if (report != null && report.Any())
            {
                foreach (BusinessObjectLogging boObjectLogging in report)
                {
                    // Returns the first detail, in report order, for the given property, class
                    // label and object id whose action is not GenericDelete; the method returns
                    // null when none qualify.
                    foreach (BusinessObjectLoggingDetail boObjectLoggingDetail in boObjectLogging.Detail.Where(x => x.Action != LoggingActions.GenericDelete && x.PropertyName == propertyName && x.ObjectClassLabel == objectClassLabel && x.ObjectId == objectId))
                    {
                        return boObjectLoggingDetail;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Requestable for HistoryObject and HistoryGroup
        /// </summary>
        /// <param name="boObjLogg">allows you to determine if a document-type business object (BO) has been created for example and 
        /// consequently afford to have a previous value (OldValue) for the modifs. </param>
        public static IEnumerable<BusinessObjectLogging> GetOpenSearchReport(BusinessObjectLogging boObjLogg, SortDescriptor sortDesc = null)
        {
            // Defaults to ascending Id, oldest first.
            if (sortDesc == null)
            {
                sortDesc = new SortDescriptor();
                sortDesc.Add(AuditEntity.BusinessObjectLogging, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
            }

            Criteria crit = new Criteria();
            crit.Add(new Criterion(AuditEntity.BusinessObjectLogging, BusinessObjectLoggingAttributes.ObjectId, boObjLogg.ObjectId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(AuditEntity.BusinessObjectLogging, BusinessObjectLoggingAttributes.ObjectClassId, boObjLogg.ObjectClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            // The object filter is passed as additionalCriteria, with limit and offset both 0.
            // Null is returned for an empty result as well as for a missing storage.
            IEnumerable<BusinessObjectLogging> report = BTBusinessObjectLogging.GetOpenSearchHistoryReport(boObjLogg.Context, sortDesc, null, null, crit, null, 0, 0);

            if (report != null && report.Any())
            {
                return report;
            }

            return null;
        }

        /// <summary>
        /// filters must not be null. An empty collection returns before any storage is created.
        /// </summary>
        private static void SyncFiltersForOpenSearch(ICriteria criteria, FilterCollection filters, Context context)
        {
            // Nothing to do. no filters to compute
            if (filters.Count == 0)
            {
                return;
            }

            IBusinessObjectLoggingStorage storage = CreateBusinessObjectHistoryStorage(context);
            if (storage == null)
                return;

            storage.SyncFilters(criteria, filters, null, 0, 0);
        }

        /// <summary>
        ///     This method sync the local filters sent by users to the corresponding filter from the given FilterCollection
        /// </summary>
        /// <param name="context"></param>
        /// <param name="filters">The given collection of filters to sync with computed ones</param>
        /// <param name="searchWords">The list of searchWords </param>
        /// <param name="additionalCriteria">Additional filters to compute from</param>
        /// <param name="syncWithSearchWordsOnly">Sync with search words only</param>
        public static void SyncOpenSearchHistoryReportFilters(Context context, FilterCollection filters, String[] searchWords = null, ICriteria additionalCriteria = null, Boolean syncWithSearchWordsOnly = true)
        {
            // Same permission check and syncWithSearchWordsOnly behaviour as
            // SyncLocalHistoryReportFilters, but the configured storage computes the filter
            // values; with no storage the filters stay unchanged.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(BusinessObjectLogging), BTFeaturePermission.Actions.Read, context))
            {
                var criteria = BuildOpenSearchHistoryReportCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

                BTBusinessObjectLogging.SyncFiltersForOpenSearch(criteria, filters, context);
            }
        }

        /// <summary>
        ///     This method returns the criteria built with the user given search words
        ///     This criteria is used to get reports count and reports for the documents
        /// </summary>
        /// <param name="searchWords">The user typed search words</param>
        /// <returns>The criteria containing the search information</returns>
        public static Criteria BuildOpenSearchHistoryReportCriteria(String[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            // Same shape as BuildLocalHistoryReportCriteria but uses BusinessObjectLogging
            // attributes. Each word's OR group covers UserName, ParentObjectLabel and ObjectLabel
            // by like, plus ObjectId when the word is numeric, and there is no parent-code term.
            Criteria finalCriteria = new Criteria();

            if (searchWords != null)
            {
                foreach (String i_strKeyword in searchWords.Where(x => !String.IsNullOrWhiteSpace(x)))
                {
                    Criteria keywordcriteria = new Criteria();

                    keywordcriteria.Add(new Criterion(AuditEntity.BusinessObjectLogging, BusinessObjectLoggingAttributes.UserName, i_strKeyword, Criterion.Operators.Like, null), Criteria.LogicalOperartors.And);
                    keywordcriteria.Add(new Criterion(AuditEntity.BusinessObjectLogging, BusinessObjectLoggingAttributes.ParentObjectLabel, i_strKeyword, Criterion.Operators.Like, null), Criteria.LogicalOperartors.Or);
                    Int32 Id;
                    if (Int32.TryParse(i_strKeyword, out Id))
                    {
                        keywordcriteria.Add(new Criterion(AuditEntity.BusinessObjectLogging, BusinessObjectLoggingAttributes.ObjectId, i_strKeyword, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
                    }
                    keywordcriteria.Add(new Criterion(AuditEntity.BusinessObjectLogging, BusinessObjectLoggingAttributes.ObjectLabel, i_strKeyword, Criterion.Operators.Like, null), Criteria.LogicalOperartors.Or);

                    finalCriteria.Add(keywordcriteria, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                finalCriteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                finalCriteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            return finalCriteria.IsEmpty ? null : finalCriteria;
        }

        public static Int64 GetOpenSearchHistoryReportCount(Context context, String[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            // Returns 0 when no storage is configured.
            IBusinessObjectLoggingStorage storage = CreateBusinessObjectHistoryStorage(context);
            if (storage == null)
                return 0L;

            var criteria = BuildOpenSearchHistoryReportCriteria(searchWords, filters, additionalCritria);
            return storage.QueryCount(criteria);
        }

        public static IEnumerable<BusinessObjectLogging> GetOpenSearchHistoryReport(Context context, SortDescriptor sortDescriptor = null, String[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, Int32 limit = 0, Int32 offset = 0)
        {
            // The parameters are declared as limit, offset but are passed to storage.Get as
            // offset, limit, each cast to UInt32. Returns null when there is no storage.
            var criteria = BuildOpenSearchHistoryReportCriteria(searchWords, filters, additionalCriteria);

            IBusinessObjectLoggingStorage storage = CreateBusinessObjectHistoryStorage(context);
            if (storage == null)
                return null;

            IEnumerable<BusinessObjectLogging> result = storage.Get(criteria, sortDescriptor, (UInt32)offset, (UInt32)limit);
            return result;
        }
    }
}
