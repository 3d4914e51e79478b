/*
 * Supplies paged, sortable data sources for four reports (external outlays, invoicable activities,
 * invoiced activities and TEC), plus static query helpers for the invoiced-activity report. Each
 * virtualized collection hands its current search string, filters and preset criteria to
 * business-tool methods that return ids, a count or one page of items. Each collection also maps
 * "Data.X" binding paths to entity and attribute pairs, so a sort or filter on a column can become
 * a query term. BTInvoicedActivity builds one Criteria from search words, filters and extra
 * criteria, and its list, id, count and filter-sync methods all go through that builder so they
 * agree on which rows match.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Source virtuelle utilisée pour le rapport chemise
    /// </summary>
    public class VirtualizedExternalOutlayReport : VirtualizedObjectCollection<ExternalOutlayReportItem>
    {
        /// <summary>
        /// The preset criteria go to the base class. The overrides below read them back as
        /// m_PresetCriteria and pass them with every query, so they bound everything this source
        /// can return.
        /// </summary>
        public VirtualizedExternalOutlayReport(Context context, ICriteria presetCriteria = null) : base(context, presetCriteria)
        {
        }

        #region VirtualizedObjectCollection overrides

        /// <summary>
        /// The idAttribute argument is not used here. Ids are always requested on
        /// StandardAttributes.Id, filtered by the current search and filters and ordered by the
        /// current SortDescriptions.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BusinessTools.BTExternalOutlay.GetExternalOutlayIds(Context, GetSortDescriptor(SortDescriptions, true),
                SearchString, Filters, m_PresetCriteria, StandardAttributes.Id);
        }

        /// <summary>
        /// Search words and filters are passed as null, so this count reflects only the given
        /// criteria, or the preset ones when none are given. For example, with a preset restricting
        /// to one matter and a user search typed in, this still counts every outlay of that matter,
        /// unlike the overallCount in LoadRange.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BusinessTools.BTExternalOutlay.GetExternalOutlayCount(Context, null, null,
                criteria ?? m_PresetCriteria);
        }

        /// <summary>
        /// With no user sort, outlays come newest id first.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(IndexedDataEntity.ExternalOutlay, StandardAttributes.Id, SortOrder.Descending);
        }

        /// <summary>
        /// The total is recomputed with the same search, filters and preset criteria as the page,
        /// so overallCount describes the same set the page is cut from. count is passed as the
        /// limit and startIndex as the offset. For example, startIndex 40 and count 20 ask for the
        /// 41st to 60th items in sort order.
        /// </summary>
        protected override IList<ExternalOutlayReportItem> LoadRange(int startIndex, int count,
            SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // The count comes back as a long and is narrowed to int for the out parameter.
            overallCount = (int)BusinessTools.BTExternalOutlay.GetExternalOutlayCount(Context,
                SearchString, Filters, m_PresetCriteria);

            return BusinessTools.BTExternalOutlay.GetIndexedExternalOutlayList(Context,
                GetSortDescriptor(sortDescriptions, true), SearchString, Filters,
                m_PresetCriteria, null, count, startIndex);
        }

        /// <summary>
        /// Each key is a binding path on the report item and each value is an (entity, attribute)
        /// pair used to turn that column into a sort or filter term. All pairs in this method
        /// except the last two use the ExternalOutlay entity.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Id",
                new Tuple<Enum, Enum>(IndexedDataEntity.ExternalOutlay,
                    StandardAttributes.Id));

            m_AttributesMapping.Add("Data.ActivityCode",
                new Tuple<Enum, Enum>(IndexedDataEntity.ExternalOutlay,
                    IndexedExternalOutlayAttributes.ActivityCode));

            m_AttributesMapping.Add("Data.ActivityDescription",
                new Tuple<Enum, Enum>(IndexedDataEntity.ExternalOutlay,
                    IndexedExternalOutlayAttributes.ActivityDescription));

            m_AttributesMapping.Add("Data.Amount",
                new Tuple<Enum, Enum>(IndexedDataEntity.ExternalOutlay,
                    IndexedExternalOutlayAttributes.Amount));

            m_AttributesMapping.Add("Data.ExternalId",
                new Tuple<Enum, Enum>(IndexedDataEntity.ExternalOutlay,
                    IndexedExternalOutlayAttributes.ExternalId));

            m_AttributesMapping.Add("Data.MatterNumber",
                new Tuple<Enum, Enum>(IndexedDataEntity.ExternalOutlay,
                    IndexedExternalOutlayAttributes.MatterNumber));

            m_AttributesMapping.Add("Data.Note",
                new Tuple<Enum, Enum>(IndexedDataEntity.ExternalOutlay,
                    IndexedExternalOutlayAttributes.Note));

            m_AttributesMapping.Add("Data.OccurredOn",
                new Tuple<Enum, Enum>(IndexedDataEntity.ExternalOutlay,
                    IndexedExternalOutlayAttributes.OccurredOn));

            m_AttributesMapping.Add("Data.Price",
                new Tuple<Enum, Enum>(IndexedDataEntity.ExternalOutlay,
                    IndexedExternalOutlayAttributes.Price));

            m_AttributesMapping.Add("Data.Quantity",
                new Tuple<Enum, Enum>(IndexedDataEntity.ExternalOutlay,
                    IndexedExternalOutlayAttributes.Quantity));

            m_AttributesMapping.Add("Data.Source",
                new Tuple<Enum, Enum>(IndexedDataEntity.ExternalOutlay,
                    IndexedExternalOutlayAttributes.Source));

            #region Extended

            m_AttributesMapping.Add("Data.ActivityId",
                new Tuple<Enum, Enum>(IndexedDataEntity.ExternalOutlay,
                    IndexedExternalOutlayAttributes.ActivityId));

            m_AttributesMapping.Add("Data.MatterId",
                new Tuple<Enum, Enum>(IndexedDataEntity.ExternalOutlay,
                    IndexedExternalOutlayAttributes.MatterId));

            #endregion

            #region ExternalOutlayReport

            // These two report-specific attributes have a null entity, so they are not tied to the
            // ExternalOutlay indexed entity.
            m_AttributesMapping.Add("Data.ExistingMatterNumber",
                new Tuple<Enum, Enum>(null, ExternalOutlayReportAttributes.ExistingMatterNumber));

            m_AttributesMapping.Add("Data.ActorName",
                new Tuple<Enum, Enum>(null, ExternalOutlayReportAttributes.ActorName));

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// Source virtuelle utilisée pour le rapport des facturables
    /// </summary>
    public class VirtualizedInvoicableActivityReport : VirtualizedObjectCollection<InvoicableActivityReportItem>
    {
        /// <summary>
        /// Same shape as the outlay source, but queries go through BTActivity's invoicable-activity
        /// report methods.
        /// </summary>
        public VirtualizedInvoicableActivityReport(Context context, ICriteria presetCriteria = null) : base(context, presetCriteria)
        {
        }

        #region VirtualizedObjectCollection overrides

        /// <summary>
        /// Besides the id attribute, the Activity entity is named so the ids returned are activity
        /// ids.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BusinessTools.BTActivity.GetInvoicableActivityReportIds(Context, GetSortDescriptor(SortDescriptions, true),
                SearchString, Filters, m_PresetCriteria, StandardAttributes.Id, IndexedDataEntity.Activity);
        }

        /// <summary>
        /// Search and filters are left out, so this counts only what the given or preset criteria
        /// select.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BusinessTools.BTActivity.GetInvoicableActivityReportCount(Context, null, null,
                criteria ?? m_PresetCriteria);
        }

        /// <summary>
        /// Default order is newest start time first.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, SortOrder.Descending);
            // Id is the second key, so activities sharing the same start time still come in a
            // fixed order from page to page.
            sortDescriptor.Add(IndexedDataEntity.Activity, StandardAttributes.Id, SortOrder.Descending);
        }

        /// <summary>
        /// The total and the page use the same search, filters and preset criteria. The page starts
        /// at startIndex and holds at most count items.
        /// </summary>
        protected override IList<InvoicableActivityReportItem> LoadRange(int startIndex, int count,
            SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            overallCount = (int)BusinessTools.BTActivity.GetInvoicableActivityReportCount(Context,
                SearchString, Filters, m_PresetCriteria);

            return BusinessTools.BTActivity.GetInvoicableActivityReportList(Context, GetSortDescriptor(sortDescriptions, true),
                SearchString, Filters, m_PresetCriteria, null, count, startIndex);
        }

        /// <summary>
        /// Columns here come from several entities: Activity, ActivityDefinition, Matter and
        /// InfoBureau, so a sort or filter on a column targets the entity listed with it.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Id",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    StandardAttributes.Id));

            m_AttributesMapping.Add("Data.DefinitionCode",
                new Tuple<Enum, Enum>(EventEntity.ActivityDefinition,
                    ActivityDefinitionAttributes.Code));

            m_AttributesMapping.Add("Data.Description",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.Description));

            m_AttributesMapping.Add("Data.MatterNumber",
                new Tuple<Enum, Enum>(IndexedDataEntity.Matter,
                    IndexedMatterAttributes.Number));

            m_AttributesMapping.Add("Data.MatterDescription",
                new Tuple<Enum, Enum>(IndexedDataEntity.Matter,
                    IndexedMatterAttributes.Description));

            m_AttributesMapping.Add("Data.StartTime",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.StartTime));

            m_AttributesMapping.Add("Data.TecDate",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.TecDate));

            m_AttributesMapping.Add("Data.InfoBureauIdentifiant",
                new Tuple<Enum, Enum>(BusinessEntity.InfoBureau,
                    InfoBureauAttributes.Identifiant));

            #region Extended

            // The amount and the two tax flags have a null entity, so they are attributes of the
            // report itself rather than of an indexed entity.
            m_AttributesMapping.Add("Data.InvoicableAmount",
                new Tuple<Enum, Enum>(null, InvoicableActivityReportAttributes.InvoicableAmount));

            m_AttributesMapping.Add("Data.IsTPS",
                new Tuple<Enum, Enum>(null, InvoicableActivityReportAttributes.IsTPS));

            m_AttributesMapping.Add("Data.IsTVQ",
                new Tuple<Enum, Enum>(null, InvoicableActivityReportAttributes.IsTVQ));
            #endregion
        }

        #endregion
    }

    /// <summary>
    /// Source virtuelle utilisée pour le rapport des activités facturés
    /// </summary>
    public class VirtualizedInvoicedActivityReport : VirtualizedObjectCollection<InvoicedActivityReportItem>
    {
        /// <summary>
        /// ReportType and IsInvoiceOnlyReport are not set here. They take their default values
        /// until assigned.
        /// </summary>
        public VirtualizedInvoicedActivityReport(Context context, ICriteria presetCriteria = null) : base(context, presetCriteria)
        {
        }

        /// <summary>
        /// Read on every query. It picks how BTInvoicedActivity shapes the search, and only the
        /// Detailed view passes true to GetSortDescriptor.
        /// </summary>
        public InvoicedActivityViewType ReportType { get; set; }

        /// <summary>
        /// Passed unchanged to every BTInvoicedActivity call made by this source.
        /// </summary>
        public bool IsInvoiceOnlyReport { get; set; }

        #region VirtualizedObjectCollection overrides

        public override List<int> GetIds(Enum idAttribute = null)
        {
            // The second argument to GetSortDescriptor is true only when ReportType is Detailed,
            // and false for every grouped view.
            return BTInvoicedActivity.GetInvoicedActivityReportIds(ReportType, IsInvoiceOnlyReport, Context, GetSortDescriptor(SortDescriptions, ReportType == InvoicedActivityViewType.Detailed),
                SearchString, Filters, m_PresetCriteria, StandardAttributes.Id);
        }

        public override long GetRealCount(ICriteria criteria = null)
        {
            // Like the other sources, this count ignores search and filters and uses only the
            // given or preset criteria, under the current ReportType and flag.
            return BTInvoicedActivity.GetInvoicedActivityReportCount(ReportType, IsInvoiceOnlyReport, Context, null, null,
                criteria ?? m_PresetCriteria);
        }

        /// <summary>
        /// No default sort keys are added, so only the sort descriptions the user picks reach the
        /// query.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
        }

        /// <summary>
        /// The total and the page are computed with the same view type, flag, search, filters and
        /// preset criteria, so they describe one set.
        /// </summary>
        protected override IList<InvoicedActivityReportItem> LoadRange(int startIndex, int count,
            SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            overallCount = (int)BTInvoicedActivity.GetInvoicedActivityReportCount(ReportType, IsInvoiceOnlyReport, Context,
                SearchString, Filters, m_PresetCriteria);

            return BTInvoicedActivity.GetInvoicedActivityReportList(ReportType, IsInvoiceOnlyReport, Context, GetSortDescriptor(sortDescriptions, ReportType == InvoicedActivityViewType.Detailed),
                SearchString, Filters, m_PresetCriteria, null, count, startIndex);
        }

        protected override void FillAttributeMapping()
        {
            // The activity id is bound as "Data.ActivityId" rather than "Data.Id" in this report.
            m_AttributesMapping.Add("Data.ActivityId",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    StandardAttributes.Id));

            // Entries with a null entity, such as this one and the invoice, client, employee,
            // outlay and time columns below, are attributes of the invoiced-activity report
            // itself.
            m_AttributesMapping.Add("Data.OccurredOn",
                new Tuple<Enum, Enum>(null, InvoicedActivityReportAttributes.OccurredOn));

            m_AttributesMapping.Add("Data.InfoBureauIdentifiant",
                new Tuple<Enum, Enum>(BusinessEntity.InfoBureau,
                    InfoBureauAttributes.Identifiant));

            m_AttributesMapping.Add("Data.MatterNumber",
                new Tuple<Enum, Enum>(IndexedDataEntity.Matter,
                    IndexedMatterAttributes.Number));

            m_AttributesMapping.Add("Data.InvoiceDate",
                new Tuple<Enum, Enum>(null, InvoicedActivityReportAttributes.InvoiceDate));

            m_AttributesMapping.Add("Data.InvoiceNumber",
                new Tuple<Enum, Enum>(null, InvoicedActivityReportAttributes.InvoiceNumber));

            m_AttributesMapping.Add("Data.InvoiceType",
                new Tuple<Enum, Enum>(null, InvoicedActivityReportAttributes.InvoiceType));

            m_AttributesMapping.Add("Data.TecDate",
                new Tuple<Enum, Enum>(null, InvoicedActivityReportAttributes.TecDate));

            m_AttributesMapping.Add("Data.FeeCode",
                new Tuple<Enum, Enum>(BusinessEntity.Fee,
                    FeeAttributes.Code));

            m_AttributesMapping.Add("Data.FeeRate",
                new Tuple<Enum, Enum>(EventEntity.ActivityTime,
                    ActivityTimeAttributes.FeeRate));

            m_AttributesMapping.Add("Data.DefinitionCode",
                new Tuple<Enum, Enum>(EventEntity.ActivityDefinition,
                    ActivityDefinitionAttributes.Code));

            m_AttributesMapping.Add("Data.Description",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.Description));

            m_AttributesMapping.Add("Data.ClientName",
                new Tuple<Enum, Enum>(null, InvoicedActivityReportAttributes.ClientName));

            m_AttributesMapping.Add("Data.MatterDescription",
                new Tuple<Enum, Enum>(IndexedDataEntity.Matter,
                    IndexedMatterAttributes.Description));

            m_AttributesMapping.Add("Data.EmployeeName",
                new Tuple<Enum, Enum>(null, InvoicedActivityReportAttributes.EmployeeName));

            m_AttributesMapping.Add("Data.Outlay",
                new Tuple<Enum, Enum>(null, InvoicedActivityReportAttributes.Outlay));

            m_AttributesMapping.Add("Data.FeeBillableHourly",
                new Tuple<Enum, Enum>(null, InvoicedActivityReportAttributes.FeeBillableHourly));

            m_AttributesMapping.Add("Data.FeeBillableFixed",
                new Tuple<Enum, Enum>(null, InvoicedActivityReportAttributes.FeeBillableFixed));

            m_AttributesMapping.Add("Data.TimeBillable",
                new Tuple<Enum, Enum>(null, InvoicedActivityReportAttributes.TimeBillable));

            m_AttributesMapping.Add("Data.TimeNonBillable",
                new Tuple<Enum, Enum>(null, InvoicedActivityReportAttributes.TimeNonBillable));

            m_AttributesMapping.Add("Data.TimePB",
                new Tuple<Enum, Enum>(null, InvoicedActivityReportAttributes.TimePB));
        }

        #endregion
    }

    /// <summary>
    /// Qualité de services pour de récupérer des collections de facturations
    /// </summary>
    public static class BTInvoicedActivity
    {
        /// <summary>
        /// Trouver une collection de factures en fonction
        /// d'attributs indexés.
        /// </summary>
        /// <param name="searchWords"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCriteria"></param>
        /// <param name="context"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public static InvoicedActivityReport GetInvoicedActivityReportList(InvoicedActivityViewType type, bool isInvoiceOnly, Context context, SortDescriptor sortDescriptor = null,
                   string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null,
                    Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            // The report is built for the requested view and flag before any query, so it knows
            // which shape of rows to produce.
            InvoicedActivityReport report = new InvoicedActivityReport(context, type, isInvoiceOnly);

            // Search words, filters and extra criteria are merged into one Criteria. This can be
            // null when none of them adds anything.
            Criteria criteria = BuildInvoicedActivityReportCriteria(type, searchWords, filters, additionalCriteria, context, isInvoiceOnly:isInvoiceOnly);

            report.SortDescriptor = sortDescriptor;

            var status = Status.Success;

            // With an attribute list, only those attributes are queried. Otherwise the full items
            // are loaded. Both get the same criteria, offset and limit.
            if (attributes != null)
            {
                status = report.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = report.Load(criteria, offset, limit);
            }

            // Any non-success status yields null instead of a partial report, so callers must
            // handle null.
            if (status != Status.Success)
            {
                report = null;
            }

            return report;
        }

        /// <summary>
        /// Trouver une collection d'identifiant de factures en fonction
        /// d'attributs indexés.
        /// </summary>
        /// <param name="searchWords"></param>
        /// <param name="filters"></param>
        /// <param name="additionalCriteria"></param>
        /// <param name="context"></param>
        /// <param name="idAttribute"></param>
        /// <returns></returns>
        public static List<int> GetInvoicedActivityReportIds(InvoicedActivityViewType type, bool isInvoiceOnly, Context context, SortDescriptor sortDescriptor = null,
                    string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null,
                    Enum idAttribute = null)
        {
            // Uses the same view, flag and criteria builder as the list method, so the ids match
            // the rows it would load.
            InvoicedActivityReport report = new InvoicedActivityReport(context, type, isInvoiceOnly);

            var criteria = BuildInvoicedActivityReportCriteria(type, searchWords, filters, additionalCriteria, context, isInvoiceOnly: isInvoiceOnly);

            report.SortDescriptor = sortDescriptor;

            // Ids are read from the Activity entity using the given id attribute, in the order set
            // by the sort descriptor.
            return report.GetIds(IndexedDataEntity.Activity, idAttribute, null, criteria);
        }

        public static long GetInvoicedActivityReportCount(InvoicedActivityViewType type, bool isInvoiceOnly, Context context,
                    string[] searchWords = null,
                    FilterCollection filters = null,
                    ICriteria additionalCritria = null)
        {
            // Counts with the same criteria the list and id methods build, so counts and pages
            // agree for a given view, flag and search.
            InvoicedActivityReport report = new InvoicedActivityReport(context, type, isInvoiceOnly);

            Criteria criteria = BuildInvoicedActivityReportCriteria(type, searchWords, filters, additionalCritria, context, isInvoiceOnly);

            return report.QueryCount(criteria);
        }
        #region InvoicedActivityReportFilters
        /// <summary>
        /// Builds a filter set carrying the same view type and flag as the report it will filter,
        /// then initializes it before returning it.
        /// </summary>
        public static InvoicedActivityReportFilters CreateInvoicedActivityReportFilters(InvoicedActivityViewType type, bool isInvoiceOnly, Context context,
                                                                                        int[] matterIds)
        {
            InvoicedActivityReportFilters filters = new InvoicedActivityReportFilters(context) { ReportType = type, IsInvoiceOnlyReport = isInvoiceOnly };
            filters.Initialize(true);

            return filters;
        }

        public static void SyncInvoicedActivityReportFilters(InvoicedActivityViewType type, bool isInvoiceOnly, Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // Runs only if the context could have read access to activities. Otherwise the filters
            // are left exactly as they were.
            if(Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Activity), (int)EntityPermission.Read, context))
            {
                // A detail-report data accessor built with the invoice-only flag serves as the
                // query source for the filter sync.
                DAInvoicedActivityDetailReport da = new DAInvoicedActivityDetailReport(context.Storage, isInvoiceOnly);

                // The report's matter restriction is applied to the accessor, so synced filter
                // values stay within what the report itself may show.
                da.MatterRestrictionCriteria = InvoicedActivityReport.GetStatsRestrictionCriteria(context, da);

                // With syncWithSearchWordsOnly true (the default), the current filters are left
                // out of the criteria, so the sync reflects only the search words and additional
                // criteria. With false, the filters narrow it as well.
                var criteria = BuildInvoicedActivityReportCriteria(type, searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria, context, isInvoiceOnly);

                BTFilter.SyncFilters(da, criteria, filters, context);
            }
        }
        #endregion
        /// <summary>
        /// Every non-blank search word becomes one group of alternatives. Groups are joined with
        /// AND, then the filters and the additional criteria are added with AND. Which alternatives
        /// a word gets depends on the view type.
        /// </summary>
        public static Criteria BuildInvoicedActivityReportCriteria(InvoicedActivityViewType type, string[] searchWords, FilterCollection filters, ICriteria additionalCritria,
                                                                    Context context, bool isInvoiceOnly = true)
        {
            // This accessor is used only to render column names when the employee-name criterion
            // is built.
            DAInvoicedActivityBaseReport daQueryHelper = new DAInvoicedActivityBaseReport(context.Storage, false);

            Criteria criteria = new Criteria();


            if (searchWords != null)
            {
                // Blank or whitespace words are skipped. For example, with the Code view and words
                // "abc", " " and "12", only two groups are made, and a row must have a definition
                // code like "abc" and like "12".
                foreach (string word in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria searchWordCriteria = new Criteria();

                    // Only the Detailed view matches a word against the activity's search string,
                    // using the Similar operator.
                    if(type == InvoicedActivityViewType.Detailed)
                    {
                        searchWordCriteria.Add(new Criterion(IndexedDataEntity.Activity,
                            StandardIndexedAttributes.SearchString, word, Criterion.Operators.Similar),
                            Criteria.LogicalOperartors.And);
                    }

                    // The Detailed, Code and EmployeeCode views let a word match the activity
                    // definition code.
                    if(type == InvoicedActivityViewType.Detailed || type == InvoicedActivityViewType.Code || type == InvoicedActivityViewType.EmployeeCode)
                    {
                        searchWordCriteria.Add(new Criterion(EventEntity.ActivityDefinition,
                            ActivityDefinitionAttributes.Code, word, Criterion.Operators.Like),
                            Criteria.LogicalOperartors.Or);
                    }

                    // The Detailed, Matters and EmployeeMatter views let a word match the matter
                    // number.
                    if (type == InvoicedActivityViewType.Detailed || type == InvoicedActivityViewType.Matters || type == InvoicedActivityViewType.EmployeeMatter)
                    {
                        searchWordCriteria.Add(new Criterion(IndexedDataEntity.Matter,
                            IndexedMatterAttributes.Number, word, Criterion.Operators.Like),
                            Criteria.LogicalOperartors.Or);
                    }

                    // The employee views let a word match the employee name, so the Employee view
                    // matches on name alone and EmployeeCode matches on code or name.
                    if (type == InvoicedActivityViewType.EmployeeCode || type == InvoicedActivityViewType.EmployeeMatter || type == InvoicedActivityViewType.Employee)
                    {
                        CreateEmployeeCriteria(daQueryHelper, type, searchWordCriteria, word, context);
                    }

                    // Joining with AND means every word must find a match in at least one of its
                    // alternatives.
                    criteria.Add(searchWordCriteria, Criteria.LogicalOperartors.And);
                }
            }
            #region Filters
            // Filters are folded in as one AND-ed block.
            if (filters != null)
            {
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }
            #endregion

            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // Returns null rather than an empty Criteria when no words, filters or extra criteria
            // were added.
            return (!criteria.IsEmpty ? criteria : null);
        }

        /// <summary>
        /// Builds the extra criteria used to scope the invoiced-activity report, either to a single
        /// invoice or to matters and a date range.
        /// </summary>
        public static Criteria BuildInvoicedActivityAdditionalCriteria(bool isInvoicedOnly, int[] matterIds, DateRange dates, Context context, int? InvoiceId = null)
        {
            Criteria criteria = new Criteria();

            // A given invoice id wins: only that invoice's activities are selected, and matterIds
            // and dates are then ignored.
            if (InvoiceId.HasValue)
            {
                criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, InvoiceId.Value, Criterion.Operators.Equal),
                    Criteria.LogicalOperartors.And
                );
            }
            else
            {
                // A null or empty matter list adds no matter condition, so it means all matters
                // rather than none.
                if (matterIds != null && matterIds.Length > 0)
                {
                    criteria.Add(new Criterion(IndexedDataEntity.Matter,
                        StandardAttributes.Id, matterIds, Criterion.Operators.In),
                    Criteria.LogicalOperartors.And);
                }

                if (dates != null)
                {
                    // A range is added only if at least one end is set, so a DateRange with both
                    // ends null adds nothing.
                    if (dates.End != null || dates.Start != null)
                    {
                        // Invoice-only reports filter on the sub-ledger transaction date, and the
                        // others on the activity start time. For example, isInvoicedOnly true with
                        // only a start set gives a range on SubLedgerTransaction.Date.
                        if (isInvoicedOnly)
                        {
                            BTCriteria.AddDateRangeCriteria(criteria, IndexedDataEntity.SubLedgerTransaction,
                                IndexedSubLedgerTransactionAttributes.Date, dates);
                        }
                        else
                        {
                            BTCriteria.AddDateRangeCriteria(criteria, IndexedDataEntity.Activity,
                                IndexedActivityAttributes.StartTime, dates);
                        }
                    }
                }
            }


            // Null comes back when no invoice, matters or dates were given.
            return (!criteria.IsEmpty ? criteria : null);
        }

        /// <summary>
        /// Adds one alternative to a word's group: the word matched with Like against an employee
        /// name taken from several actor columns.
        /// </summary>
        private static void CreateEmployeeCriteria(DAInvoicedActivityBaseReport daMapper,InvoicedActivityViewType type, Criteria searchWordCriteria, string word, Context context)
        {
            // We need to change the parameter for "Actor.Name"
            Criterion criterion = new Criterion(IndexedDataEntity.Actor,
                            IndexedActorAttributes.Name, word, Criterion.Operators.Like, InvoicedActivityReportAttributes.EmployeeName.ToString());

            // The criterion is rendered to SQL text with the accessor, so its column reference can
            // be rewritten.
            string columnSql = criterion.ToString(daMapper);

            // coalesce picks the first non-null actor name among the three aliased tables, so a
            // row matches on whichever of them holds a name.
            string columnsAlias = $"coalesce({daMapper.Column("tea", IndexedDataEntity.Actor, IndexedActorAttributes.Name)}," +
                $"{daMapper.Column("faa", IndexedDataEntity.Actor, IndexedActorAttributes.Name)}, " +
                $"{daMapper.Column("erd_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name)})";

            // Gives "EmployeeName.name", the text the rendered criterion is expected to contain.
            // If the rendering does not contain exactly this, Replace changes nothing and the SQL
            // keeps its original column.
            string actorName = $"{InvoicedActivityReportAttributes.EmployeeName.ToString()}.{IndexedActorAttributes.Name.ToString().ToLower()}";

            var newColumnSql = columnSql.Replace(actorName, columnsAlias);

            // The rewritten SQL is wrapped as a literal so it is inserted into the query as
            // written instead of being rendered again.
            Litteral lit = new Litteral(newColumnSql);

            // Add ciriterion that we are going to inject in the sql where
            searchWordCriteria.Add(new Criterion(null, null, lit, Criterion.Operators.Literal), Criteria.LogicalOperartors.Or);
        }
    }
    /// <summary>
    /// Source virtuelle utilisée pour le rapport des TEC
    /// </summary>
    public class VirtualizedTECReport : VirtualizedObjectCollection<TECReportItem>
    {
        /// <summary>
        /// Same shape as the other sources, with queries going through BTTEC's TEC report methods.
        /// </summary>
        public VirtualizedTECReport(Context context, ICriteria presetCriteria = null) : base(context, presetCriteria)
        {
        }

        #region VirtualizedObjectCollection overrides

        /// <summary>
        /// The idAttribute argument is not used. Ids are requested on StandardAttributes.Id under
        /// the current search, filters and sort.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BusinessTools.BTTEC.GetTECReportIds(Context, GetSortDescriptor(SortDescriptions, true),
                SearchString, Filters, m_PresetCriteria, StandardAttributes.Id);
        }

        /// <summary>
        /// Counts only what the given or preset criteria select, with no search or filters applied.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BusinessTools.BTTEC.GetTECReportCount(Context, null, null,
                criteria ?? m_PresetCriteria);
        }

        /// <summary>
        /// Newest start time first, with the activity id as a tiebreaker so equal start times keep
        /// a fixed order.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, SortOrder.Descending);
            sortDescriptor.Add(IndexedDataEntity.Activity, StandardAttributes.Id, SortOrder.Descending);
        }

        /// <summary>
        /// The total and the page use the same search, filters and preset criteria. The page starts
        /// at startIndex and holds at most count items.
        /// </summary>
        protected override IList<TECReportItem> LoadRange(int startIndex, int count,
            SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            overallCount = (int)BusinessTools.BTTEC.GetTECReportCount(Context,
                SearchString, Filters, m_PresetCriteria);

            return BusinessTools.BTTEC.GetTECReportList(Context, GetSortDescriptor(sortDescriptions, true),
                SearchString, Filters, m_PresetCriteria, null, count, startIndex);
        }

        /// <summary>
        /// All columns except the definition code, matter number, office identifier and TotalTEC
        /// come from the Activity entity.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Id",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    StandardAttributes.Id));

            m_AttributesMapping.Add("Data.PlanningId",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.PlanningId));

            m_AttributesMapping.Add("Data.DefinitionCode",
                new Tuple<Enum, Enum>(EventEntity.ActivityDefinition,
                    ActivityDefinitionAttributes.Code));

            m_AttributesMapping.Add("Data.Description",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.Description));

            m_AttributesMapping.Add("Data.EndTime",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.EndTime));

            m_AttributesMapping.Add("Data.MatterNumber",
                new Tuple<Enum, Enum>(IndexedDataEntity.Matter,
                    IndexedMatterAttributes.Number));

            m_AttributesMapping.Add("Data.StartTime",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.StartTime));

            m_AttributesMapping.Add("Data.IsCompleted",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.IsCompleted));

            m_AttributesMapping.Add("Data.IsImmutable",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.IsImmutable));

            m_AttributesMapping.Add("Data.PlanifiedTime",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.PlanifiedTime));

            m_AttributesMapping.Add("Data.RealTime",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.RealTime));

            m_AttributesMapping.Add("Data.Honoraires",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.Honoraires));

            m_AttributesMapping.Add("Data.Quantity",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.Quantity));

            m_AttributesMapping.Add("Data.Debours",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.Debours));

            m_AttributesMapping.Add("Data.TecDate",
                new Tuple<Enum, Enum>(IndexedDataEntity.Activity,
                    IndexedActivityAttributes.TecDate));

            m_AttributesMapping.Add("Data.InfoBureauIdentifiant",
                new Tuple<Enum, Enum>(BusinessEntity.InfoBureau,
                    InfoBureauAttributes.Identifiant));

            #region Extended

            // TotalTEC has a null entity, so it is an attribute of the TEC report itself rather
            // than of an indexed entity.
            m_AttributesMapping.Add("Data.TotalTEC",
                new Tuple<Enum, Enum>(null, TECReportAttributes.TotalTEC));

            #endregion
        }
        #endregion
    }
}
