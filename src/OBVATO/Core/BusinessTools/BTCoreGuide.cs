namespace OBVATO.Core.BusinessTools
{
    using OBVATO.Core.DataAccess;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Filter;
    using OBVATO.Core.Storage;
    using OBVATO.Classes;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class BTCoreGuide
    {
        /// <summary>
        /// Validates the guide cross-items constraints.
        /// </summary>
        /// <param name="guides">List of guides</param>
        /// <param name="result">Validation result</param>
        public static void Validate(GuideCollection guides, ValidationResult result)
        {
            // Only one active guide is allowed among the items; inactive guides are not counted.
            if (guides.Count(x => x.IsActive) > 1)
            {
                result.ErrorMessage = CoreStrings.ErrorGuideMoreThanOne;
            }
        }

        /// <summary>
        /// An unsaved guide (id 0) has no document yet, so null is returned without querying.
        /// </summary>
        public static JaltetroDoc GetJaltetroDoc(Guide guide)
        {
            if (guide.Id == 0)
            {
                return null;
            }
            JaltetroDoc jaltetroDoc = new JaltetroDoc(guide.Context);
            Criteria criteria = new Criteria();

            // The document is matched on class, object id and the GUIDE virtual type together; any
            // load failure also yields null.
            criteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, guide.ClassId));
            criteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, guide.Id));
            criteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, "GUIDE"));

            var status = jaltetroDoc.Load(criteria);

            if (status != Status.Success)
            {
                return null;
            }

            return jaltetroDoc;
        }

        /// <summary>
        /// Gets the report instance associated with a given classId
        /// </summary>
        /// <param name="classId">Class id</param>
        /// <param name="context">Database context</param>
        /// <returns>Report instance</returns>
        private static TemplateGuideReport GetReport(int classId, Context context)
        {
            // Each supported template class maps to its own report; this list must stay in step
            // with GetReportDA so listing and filter sync use the same source.
            if (classId == ClassIds.Get(typeof(FinancialTemplate)))
            {
                return new FinancialTemplateGuideReport(context);
            }
            else if (classId == ClassIds.Get(typeof(TimetableTemplate)))
            {
                return new TimetableTemplateGuideReport(context);
            }
            else if (classId == ClassIds.Get(typeof(FileDefinition)))
            {
                return new FileDefinitionGuideReport(context);
            }
            else if (classId == ClassIds.Get(typeof(FormItem)))
            {
                return new FormItemGuideReport(context);
            }

            // Any other class id is rejected with an exception rather than a null report.
            throw new Exception("Invalid classId");
        }

        /// <summary>
        /// Gets the report data access instance associated with a given classId
        /// </summary>
        /// <param name="classId">Class id</param>
        /// <param name="storage">Database storage</param>
        /// <returns>Report data access instance</returns>
        private static DataAccessCollector GetReportDA(int classId, DbStorage storage)
        {
            if (classId == ClassIds.Get(typeof(FinancialTemplate)))
            {
                return new DAFinancialTemplateGuideReport(storage);
            }
            else if (classId == ClassIds.Get(typeof(TimetableTemplate)))
            {
                return new DATimetableTemplateGuideReport(storage);
            }
            else if (classId == ClassIds.Get(typeof(FileDefinition)))
            {
                return new DAFileDefinitionGuideReport(storage);
            }
            else if (classId == ClassIds.Get(typeof(FormItem)))
            {
                return new DAFormItemGuideReport(storage);
            }

            throw new Exception("Invalid classId");
        }

        /// <summary>
        /// Gets a template report
        /// </summary>
        /// <param name="classId">Class id of the report.</param>
        /// <param name="context">Context</param>
        /// <param name="sortDescriptor">Sort descriptor</param>
        /// <param name="searchWords">Search words</param>
        /// <param name="filters">Filters to apply</param>
        /// <param name="additionalCriteria">Additional criteria to apply</param>
        /// <param name="attributes">Attributes to apply</param>
        /// <param name="limit">Max number of items</param>
        /// <param name="offset">Start offet</param>
        /// <returns>Template report</returns>
        public static TemplateGuideReport GetReportList(
            int classId,
            Context context,
            SortDescriptor sortDescriptor = null,
            string[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCriteria = null,
            Enum[] attributes = null,
            int limit = 0,
            int offset = 0)
        {
            TemplateGuideReport list = GetReport(classId, context);
            Criteria criteria = BuildReportCriteria(searchWords, filters, additionalCriteria, list.Context);
            list.SortDescriptor = sortDescriptor;

            Status queryStatus = Status.Success;
            // When attributes are given, only those columns are queried; otherwise full rows are
            // loaded. A limit of 0 is passed through unchanged.
            if (attributes != null)
            {
                queryStatus = list.Query(attributes, criteria, offset, limit);
            }
            else
            {
                queryStatus = list.Load(criteria, offset, limit);
            }

            // A failed query returns null instead of a partly filled report, so callers must check
            // for null.
            if (queryStatus != Status.Success)
            {
                list = null;
            }
            return list;
        }

        /// <summary>
        /// Gets the template report ids
        /// </summary>
        /// <param name="classId">Class id of the report.</param>
        /// <param name="context">Context</param>
        /// <param name="sortDescriptor">Sort descriptor</param>
        /// <param name="searchWords">Search words</param>
        /// <param name="filters">Filters to apply</param>
        /// <param name="additionalCriteria">Additional criteria to apply</param>
        /// <param name="idAttribute">Id attribute</param>
        /// <returns>Template report ids</returns>
        public static List<int> GetReportIds(
            int classId,
            Context context,
            SortDescriptor sortDescriptor = null,
            string[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCriteria = null,
            Enum idAttribute = null)
        {
            TemplateGuideReport list = GetReport(classId, context);
            Criteria criteria = BuildReportCriteria(searchWords, filters, additionalCriteria, list.Context);
            list.SortDescriptor = sortDescriptor;

            // Ids come from the same criteria as the list, so the ids match what GetReportList
            // would return for the same arguments.
            return list.GetIds(null, idAttribute, null, criteria);
        }

        /// <summary>
        /// Gets the template report count
        /// </summary>
        /// <param name="classId">Class id of the report.</param>
        /// <param name="context">Context</param>
        /// <param name="searchWords">Search words</param>
        /// <param name="filters">Filters to apply</param>
        /// <param name="additionalCritria">Additional criteria to apply</param>
        /// <returns>Template report count</returns>
        public static long GetReportCount(int classId, Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            TemplateGuideReport list = GetReport(classId, context);
            Criteria criteria = BuildReportCriteria(searchWords, filters, additionalCritria, list.Context);

            return list.QueryCount(criteria);
        }

        /// <summary>
        /// Sync template report filters
        /// </summary>
        /// <param name="classId">Class id of the report.</param>
        /// <param name="context">Context</param>
        /// <param name="filters">Filters to sync</param>
        /// <param name="searchWords">Search words</param>
        /// <param name="additionalCriteria">Additional criteria</param>
        public static void SyncReportFilters(int classId, Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null)
        {
            // Filter sync runs against the data access layer with the same criteria used for
            // listing, so filter options reflect the current search.
            DataAccessCollector da = GetReportDA(classId, context.Storage);
            ICriteria criteria = BuildReportCriteria(searchWords, filters, additionalCriteria, context);
            BTFilter.SyncFilters(da, criteria, filters, context);
        }

        /// <summary>
        /// Gets the additional criteria for report
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="presetCriteria">Preset criteria. Can be null.</param>
        /// <returns>Additional criteria</returns>
        public static ICriteria GetReportAdditionalCriteria(Context context, ICriteria presetCriteria = null)
        {
            Criteria criteria = null;
            if (presetCriteria == null)
            {
                criteria = new Criteria();
            }
            else
            {
                // A preset that is not a Criteria instance becomes null through the as cast.
                criteria = presetCriteria as Criteria;
            }

            return criteria;
        }

        /// <summary>
        /// Gets the filters instance for the report
        /// </summary>
        /// <param name="context">Context</param>
        /// <returns>Filters instance</returns>
        public static TemplateGuideReportFilters CreateReportFilters(Context context)
        {
            TemplateGuideReportFilters filters = new TemplateGuideReportFilters(context);
            filters.Initialize(loadItems: true);
            return filters;
        }

        /// <summary>
        /// Builds the report criteria
        /// </summary>
        /// <param name="searchWords">Search words</param>
        /// <param name="filters">Filters</param>
        /// <param name="additionalCritria">Additional criteria</param>
        /// <param name="context">Context</param>
        /// <returns>Criteria</returns>
        public static Criteria BuildReportCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria, Context context)
        {
            var criteria = new Criteria();

            if (searchWords != null)
            {
                // Blank or whitespace words are skipped, so an array holding only blanks adds no
                // name condition.
                foreach (var word in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    var tempCrit = new Criteria();
                    // Each word becomes its own LIKE on the name, combined with AND, so every word
                    // must match; the words are not split further.
                    tempCrit.Add(new Criterion(null, TemplateGuideReportAttributes.Name, word, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
                    criteria.Add(tempCrit, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                // Filters, then extra criteria, are added with AND, so each can only narrow the
                // result.
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            return criteria;
        }
    }
}
