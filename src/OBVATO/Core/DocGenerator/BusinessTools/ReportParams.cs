/*
 * Holds a report's filter choices sent from the user interface and turns them into concrete values
 * for report generation. The BuilderParams flags decide which parts apply. ApplyRelativeData
 * replaces relative date and office choices with resolved dates and office ids on this instance.
 * GetMatterIds builds matter criteria through GetSelectedMatterCriteria and intersects the matter
 * ids each one yields. Office resolution in GetInfoBureauIds always reads the current context's
 * office restrictions, and SetData merges values from another instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Extensions;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
namespace OBVATO.Core.DocGenerator.BusinessTools
{
    /// <summary>
    /// Conteneur de données utilisées par les rapports fournies par le frontEnd
    /// </summary>
    /// <remarks>
    /// cette classe devrait être proche de l'interface de l'utilisateur.
    ///  Les relations avec les entitées autres que des objets (matières si des champs sont remplacés pas des)
    /// références ne sont pas nécessaires.
    /// </remarks>
    public class ReportParams
    {
        /// <summary>
        /// Flags that choose which filters apply; GetSelectedMatterCriteria and ApplyRelativeData
        /// test it with HasFlag, so it must be set before either is called.
        /// </summary>
        public ReportBuilderParams BuilderParams { get; set; }
        public int[] Ids { get; set; }
        public int SystemId { get; set; }
        public int[] ParentAndChildSystemIds { get; set; } 
        public int? ReportId { get; set; }
        public int[] MatterIds { get; set; }
        public RelativeDateRangeType RelativeDateRangeType { get; set; }
        /// <summary>
        /// Taken as it stands only when RelativeDateRangeType is None; otherwise ApplyRelativeData
        /// overwrites it, and EndDate, with the resolved range.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public RelativeDateRangeType RelativeComparativeDateRangeType { get; set; }
        /// <summary>
        /// Follows the same rule as StartDate, driven by RelativeComparativeDateRangeType and the
        /// DateRangeComparative flag.
        /// </summary>
        public DateTime? ComparativeStartDate { get; set; }
        public DateTime? ComparativeEndDate { get; set; }
        public int[] ActorIds { get; set; }
        public RelativeInfoBureauChoiceType RelativeInfoBureauChoiceType { get; set; }
        /// <summary>
        /// Raw office selection, read by GetInfoBureauIds only when the choice type is None;
        /// ApplyRelativeData replaces it with the resolved, restriction-filtered ids.
        /// </summary>
        public int[] InfoBureauIds { get; set; }
        
        /// <summary>
        /// A value of 1 filters on actors holding the client-responsible role and 2 on the
        /// matter-responsible role; any other value adds no actor criterion.
        /// </summary>
        public int SelectedMatterGroupId { get; set; }
        /// <summary>
        /// A value of 0 adds no status criterion; 1, 2 and 3 add the status tests in
        /// GetSelectedMatterCriteria, and any other nonzero value only excludes status 23.
        /// </summary>
        public int SelectedMatterTypeId { get; set; }
        /// <summary>
        /// Actor id matched by the actor criterion when SelectedMatterGroupId is 1 or 2.
        /// </summary>
        public int SelectedResponsibleId { get; set; }
        public int? SelectedQuarter { get; set; }
        /// <summary>
        /// Permet de préciser quel ficher est utiliser dans le cadre d'un rapport Excel
        /// </summary>
        public int? SelectedExcelTemplate { get; set; }

        public CustomReportParam[] CustomParams { get; set; }

        public ReportDataOutputType? OutputType { get; set; }

        public int[] MatterTypesChoicesAllowed { get; set; }

        public Criteria Criteria { get; set; }

        /// <summary>
        /// Returns (entity, criteria) pairs whose tag says whether the criteria target matter
        /// actors or matters, so GetMatterIds can query the right collection; returns null rather
        /// than an empty list when no flag or selection produced a criterion.
        /// </summary>
        public List<Tuple<Enum, ICriteria>> GetSelectedMatterCriteria(Context context)
        {
            List<Tuple<Enum, ICriteria>> criteria = new List<Tuple<Enum, ICriteria>>();
            // Both the matter group and the matter type selections apply only under the
            // MatterChoice flag.
            if (BuilderParams.HasFlag(ReportBuilderParams.MatterChoice))
            {
                if (SelectedMatterGroupId == 1 || SelectedMatterGroupId == 2)
                {
                    IndexedMatterActorCollection actors = new IndexedMatterActorCollection(context);
                    // Role and actor conditions are joined with And, so a matter qualifies only
                    // when the selected actor holds that specific role on it.
                    Criteria matterResponsibleCrit = new Criteria();
                    if (SelectedMatterGroupId == 1)
                    {
                        var item = BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.ClientResponsible, ClassificationSystemIds.IntervenorRole, context);
                        matterResponsibleCrit.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassItemIds, new int[]{item.Id}, Criterion.Operators.Overlaps, null), Criteria.LogicalOperartors.And);
                    }
                    else if (SelectedMatterGroupId == 2)
                    {
                        var item = BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.MatterResponsible, ClassificationSystemIds.IntervenorRole, context);
                        matterResponsibleCrit.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassItemIds, new int[] { item.Id }, Criterion.Operators.Overlaps, null), Criteria.LogicalOperartors.And);
                        
                    }
                    // Added for both group values, so with group 1 and responsible 42 the criteria
                    // read "role overlaps the client-responsible item id AND actor id equals 42".
                    matterResponsibleCrit.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.ActorId, SelectedResponsibleId, Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.And);


                    criteria.Add(new Tuple<Enum, ICriteria>(IndexedDataEntity.MatterActor, matterResponsibleCrit));
                }
                if (SelectedMatterTypeId != 0)
                {
                    Criteria matterStatusCrit = new Criteria();
                    // Status 23 is excluded for every nonzero type before the type-specific test
                    // is added.
                    matterStatusCrit.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Status, 23, Criterion.Operators.NotEqualTo, null), Criteria.LogicalOperartors.And);

                    if (SelectedMatterTypeId == 1) //actifs
                    {
                        // Type 1 also drops statuses 18 and 14, so it keeps every status except
                        // 23, 18 and 14; types 2 and 3 instead keep only 18 or only 14.
                        matterStatusCrit.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Status, new int[] { 18, 14 }, Criterion.Operators.NotOneOf, null), Criteria.LogicalOperartors.And);

                    }
                    else if (SelectedMatterTypeId == 2) //suspendus
                    {
                        matterStatusCrit.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Status, 18, Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.And);
                    }
                    else if (SelectedMatterTypeId == 3) //administratifs
                    {
                        matterStatusCrit.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Status, 14, Criterion.Operators.EqualTo, null), Criteria.LogicalOperartors.And);
                    }

                    criteria.Add(new Tuple<Enum, ICriteria>(IndexedDataEntity.Matter, matterStatusCrit));
                }
            }
            if (BuilderParams.HasFlag(ReportBuilderParams.InfoBureauChoice))
            {
                // Uses the same restriction logic as ApplyRelativeData, so even with no explicit
                // selection a restricted user gets an office criterion limited to their allowed
                // offices.
                int[] infoBureauIds = GetInfoBureauIds(context);
                if (infoBureauIds != null && infoBureauIds.Length > 0)
                {
                    IndexedMatterCollection matters = new IndexedMatterCollection(context, null);
                    Criterion infoBureauCriterion =  new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, infoBureauIds, Criterion.Operators.In, null);
                    // Added as a single criterion rather than a Criteria group, tagged Matter so
                    // GetMatterIds queries matter ids with it.
                    criteria.Add(new Tuple<Enum, ICriteria>(IndexedDataEntity.Matter, infoBureauCriterion));
                }
            }
            return criteria.Any() ? criteria : null;
        }

        /// <summary>
        /// Resolves relative choices into concrete values on this instance, so once a relative type
        /// is set the raw dates and office selection passed in are replaced.
        /// </summary>
        public void ApplyRelativeData(Context context)
        {
            var builderParams = BuilderParams;
            // DateRange and QuarterRange both resolve through GetDateRange; SelectedQuarter is not
            // read here.
            if (builderParams.HasFlag(ReportBuilderParams.DateRange) || builderParams.HasFlag(ReportBuilderParams.QuarterRange))
            {
                var dateRange = GetDateRange(context);
                StartDate = dateRange.Start;
                EndDate = dateRange.End;
                
            }
            else if(builderParams.HasFlag(ReportBuilderParams.DateEnd)){ //balance de vérification (début des âges)
                var dateRange = GetDateRange(context);
                StartDate = null;
                EndDate = dateRange.End;
            }
            if (builderParams.HasFlag(ReportBuilderParams.DateRangeComparative))
            {
                var dateRange = GetComparativeDateRange(context);
                // When the comparative flag is set, the comparative range is resolved into
                // ComparativeStartDate and ComparativeEndDate, leaving the main range intact.
                ComparativeStartDate = dateRange.Start;
                ComparativeEndDate = dateRange.End;
            }
            if (builderParams.HasFlag(ReportBuilderParams.InfoBureauChoice))
            {
                // Writes the resolved ids back, so a later GetInfoBureauIds call with choice None
                // starts from them.
                InfoBureauIds = GetInfoBureauIds(context);
            }
        }


        /// <summary>
        /// Combines the user's office choice with the context's restriction list. Selection {3, 5}
        /// with restriction {5, 7} gives {5}. Selection {3} with the same restriction intersects to
        /// nothing and falls back to {5, 7}. With no restriction the selection is returned as it
        /// stands, and AllOffices then yields null.
        /// </summary>
        public int[] GetInfoBureauIds(Context context)
        {
            int[] restrictedOfficeIds = context.GetCurrentRestrictionBureauIds();
            int[] selectedOfficeIds = null;
            InfoBureau myInfoBureau = null;
            switch (RelativeInfoBureauChoiceType)
            {
                case RelativeInfoBureauChoiceType.None:
                    selectedOfficeIds = InfoBureauIds;
                    break;
                case RelativeInfoBureauChoiceType.MyOffice:
                    myInfoBureau = context.GetCurrentInfoBureau();
                    selectedOfficeIds = new[] { myInfoBureau.Id };
                    break;
                // Starts from the user's own office, then adds the office of each employee loaded
                // as a colleague of the current employee; Distinct removes repeats such as
                // colleagues sharing the user's office.
                case RelativeInfoBureauChoiceType.CollegueOffices:
                    myInfoBureau = context.GetCurrentInfoBureau();
                    selectedOfficeIds = new[] { myInfoBureau.Id };
                    var currentEmployeeId = context.GetCurrentUserEmployeeId();
                    ColleagueCollection colleagues = new ColleagueCollection(context);
                    colleagues.Load(new Criterion(BusinessEntity.Colleague, ColleagueAttributes.EmployeeId, currentEmployeeId, Criterion.Operators.EqualTo, null), 0u, 0u);
                    colleagues.AssignEmployees(colleagues.LoadEmployees(new Enum[] { StandardAttributes.Id, EmployeeAttributes.InfoBureauId }));
                    selectedOfficeIds = colleagues.Select(x => x.EmployeeRef.InfoBureauId).Concat(selectedOfficeIds).Distinct().ToArray();
                    break;
                case RelativeInfoBureauChoiceType.AllOffices:
                    selectedOfficeIds = null;
                    break;
            }

            int[] infoBureauIds;
            if (restrictedOfficeIds != null)
            {
                if ( selectedOfficeIds != null)
                {
                    infoBureauIds = selectedOfficeIds.Intersect(restrictedOfficeIds).ToArray();
                }
                else
                {
                    infoBureauIds = restrictedOfficeIds;
                }
            }
            else
            {
                infoBureauIds = selectedOfficeIds;
            }
            // An empty or null result falls back to the restriction list, which may itself be
            // null, meaning no office limit.
            return infoBureauIds != null && infoBureauIds.Length > 0 ? infoBureauIds : restrictedOfficeIds;
        }

        /// <summary>
        /// Returns null when no criterion applies, so no matter filtering is done; otherwise it
        /// returns the ids that satisfy every criterion at once.
        /// </summary>
        public int[] GetMatterIds(Context context)
        {
            List<Tuple<Enum, ICriteria>> criterias = GetSelectedMatterCriteria(context);
            if (criterias == null || !criterias.Any()) return null;

            //Matter ids portant sur les filtres choisies par l'utilisateur (I am responbsile for, office, matter status)
            IEnumerable<int> matterIds = null;
            //Dans ce foreach c'est là qu'on fait l'intersection des Critères (ex. « matières où je suis responsable » AND « matières actives » ext) 
            foreach (var criteria in criterias)
            {
                // Entity tags are compared with Equals because Item1 is typed as Enum.
                if (Equals(IndexedDataEntity.MatterActor, criteria.Item1))
                {
                    IndexedMatterActorCollection actors = new IndexedMatterActorCollection(context); //pour chaque critère à un MatterActor
                    var ids = actors.GetIds(IndexedMatterActorAttributes.MatterId, criteria.Item2, true);
                    // Intersect is deferred, so each criterion's ids join a lazy chain that
                    // ToArray materializes at the end.
                    matterIds = matterIds == null ? ids : matterIds.Intersect(ids); //on fait l'intersection avec les matter ids du critère

                }
                else if (Equals(IndexedDataEntity.Matter, criteria.Item1))
                {
                    IndexedMatterCollection matters = new IndexedMatterCollection(context, null);
                    var ids = matters.GetIds(StandardAttributes.Id, criteria.Item2, true);
                    matterIds = matterIds != null ? matterIds.Intersect(ids) : ids;

                }

            }
            if (matterIds != null)
            {
                // When the filters match nothing, a single -1 is returned instead of an empty
                // array, keeping this case apart from the null returned when no filter applies.
                if(matterIds.Any()) return matterIds.ToArray();
                else return new[] { -1 };
            }
            else return null;
        }

        public DateRange GetDateRange(Context context)
        {
            return GetDateRange(RelativeDateRangeType, StartDate, EndDate, context);
        }

        public DateRange GetComparativeDateRange(Context context)
        {
            return GetDateRange(RelativeComparativeDateRangeType, ComparativeStartDate, ComparativeEndDate, context);
        }

        /// <summary>
        /// Resolves one range kind against DateTime.Today; None passes the given dates through
        /// unchanged, and any unlisted type gives an empty DateRange.
        /// </summary>
        private DateRange GetDateRange(RelativeDateRangeType type, DateTime? startDate, DateTime? endDate, Context context)
        {
            DateTime Today = DateTime.Today;
            switch (type)
            {
                case RelativeDateRangeType.None:
                    return new DateRange(startDate, endDate);
                case RelativeDateRangeType.Today:
                    return new DateRange(Today, Today);
                case RelativeDateRangeType.Yesterday:
                    return new DateRange(Today.AddDays(-1), Today.AddDays(-1));
                case RelativeDateRangeType.CurrentWeek:
                    // Weeks are computed with Monday as their first day.
                    return new DateRange(Today.FirstDayOfWeek(DayOfWeek.Monday), Today.LastDayOfWeek(DayOfWeek.Monday));
                case RelativeDateRangeType.LastWeek:
                    // Moving today back seven days before taking the week bounds lands in the
                    // previous Monday-based week.
                    return new DateRange(Today.AddDays(-7).FirstDayOfWeek(DayOfWeek.Monday), Today.AddDays(-7).LastDayOfWeek(DayOfWeek.Monday));
                case RelativeDateRangeType.CurrentMonth:
                    return new DateRange(Today.FirstDayOfMonth(), Today.LastDayOfMonth());
                case RelativeDateRangeType.LastMonth:
                    // Today is moved first so month ends are handled: from March 31, AddMonths(-1)
                    // gives the last day of February, whose first and last days form the range.
                    Today = Today.AddMonths(-1);
                    return new DateRange(Today.FirstDayOfMonth(), Today.LastDayOfMonth());
                case RelativeDateRangeType.CurrentFinancialYear:
                    return BTGL.CurrentFiscalYear(context);
                case RelativeDateRangeType.LastFinancialYear:
                    var currentFiscalYear = BTGL.CurrentFiscalYear(context);
                    // Both ends shift back one year; a null end stays null through the ?.
                    // operator.
                    currentFiscalYear.Start = currentFiscalYear.Start?.AddYears(-1);
                    currentFiscalYear.End = currentFiscalYear.End?.AddYears(-1);
                    return currentFiscalYear;
                case RelativeDateRangeType.CurrentYear:
                    return new DateRange(new DateTime(Today.Year, 1, 1), new DateTime(Today.Year, 12, 31));
                case RelativeDateRangeType.LastYear:
                    return new DateRange(new DateTime(Today.Year - 1, 1, 1), new DateTime(Today.Year - 1, 12, 31));
                default:
                    return new DateRange();
            }
        }

        /// <summary>
        /// Merges another instance into this one; a null argument changes nothing. BuilderParams,
        /// Ids, ParentAndChildSystemIds, MatterIds, OutputType, MatterTypesChoicesAllowed and
        /// Criteria are left as they are, and copied arrays are shared by reference.
        /// </summary>
        public void SetData(ReportParams reportParams)
        {
            if (reportParams != null)
            {
                if (reportParams.SystemId != 0)
                {
                    this.SystemId = reportParams.SystemId;
                }
                if (reportParams.ReportId.HasValue)
                {
                    this.ReportId = reportParams.ReportId;
                }
                if (reportParams.SelectedQuarter.HasValue)
                {
                    this.SelectedQuarter = reportParams.SelectedQuarter;
                }
                // Choice types are copied unconditionally, unlike the nullable dates around them,
                // so the source's relative choice always wins.
                this.RelativeDateRangeType = reportParams.RelativeDateRangeType;
                if (reportParams.StartDate.HasValue)
                {
                    this.StartDate = reportParams.StartDate;
                }
                if (reportParams.EndDate.HasValue)
                {
                    this.EndDate = reportParams.EndDate;
                }
                this.RelativeComparativeDateRangeType = reportParams.RelativeComparativeDateRangeType;
                if (reportParams.ComparativeStartDate.HasValue)
                {
                    this.ComparativeStartDate = reportParams.ComparativeStartDate;
                }
                if (reportParams.ComparativeEndDate.HasValue)
                {
                    this.ComparativeEndDate = reportParams.ComparativeEndDate;
                }
                if (reportParams.ActorIds != null)
                {
                    this.ActorIds = reportParams.ActorIds;
                }
                this.RelativeInfoBureauChoiceType = reportParams.RelativeInfoBureauChoiceType;
                if (reportParams.InfoBureauIds != null)
                {
                    this.InfoBureauIds = reportParams.InfoBureauIds;
                }
                // Selection ids are copied even when zero, so a source with no selection clears
                // the filters set here.
                this.SelectedMatterGroupId = reportParams.SelectedMatterGroupId;
                this.SelectedMatterTypeId = reportParams.SelectedMatterTypeId;
                this.SelectedResponsibleId = reportParams.SelectedResponsibleId;

                // Copied even when null, so a source without a template clears the one set here.
                this.SelectedExcelTemplate = reportParams.SelectedExcelTemplate;

                // An empty CustomParams array leaves the existing parameters in place, just like
                // null.
                if (reportParams.CustomParams != null && reportParams.CustomParams.Length > 0)
                {
                    this.CustomParams = reportParams.CustomParams;
                }
            }
        }
    }

    /// <summary>
    /// Type pour des paramètres envoyés à partir d'un css ou un JS (comme les input[data-param])
    /// Cette classe est utilisée par les starter du ReportManager (le ReportHelper par exemple)
    /// </summary>
    public class CustomReportParam
    {
        /// <summary>
        /// Clé pour accéder au paramètre dans la collection ReportParams
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// Type de l'input généré par le front-end
        /// </summary>
        /// <example>date</example>
        public string InputType{ get; set; }
        public Type DataType { get; set; }
        public bool DataIsArray { get; set; }
        public Object Data { get; set; }

        public string ParamTitle { get; set; }
        public bool Optional { get; set; }
    }
}
