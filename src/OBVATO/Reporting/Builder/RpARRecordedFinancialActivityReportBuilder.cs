/*
 * Builds the data behind a family of reports on recorded financial activity. A base builder picks
 * a query filter: a caller-supplied one, or one made from the date range and the selected or
 * excluded matter types. It runs the invoiced-activity report query with the current view type and
 * sort order, then wraps each result row. Each derived builder replaces the sort order, calls the
 * base fetch, computes report-wide totals once, and groups the rows by code, employee, matter or
 * employee-and-matter. The base constructor must run first, because it sets the default view type
 * and the report language from the current actor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.BusinessTools;
namespace OBVATO.Reporting.Builder
{
    /*----------------------------------------------------------------------------*/
    /*--------------------------------- BASE -------------------------------------*/
    /*----------------------------------------------------------------------------*/
    #region BASE
    public class ARRecordedFinancialActivityReport : BaseReport, IReportBuilder
    {
        #region init
        /// <summary>
        /// Sets the view type before anything else, because FetchData passes ViewType straight to
        /// the query. Derived builders keep this default unless they set ViewType themselves.
        /// </summary>
        public ARRecordedFinancialActivityReport(Context context)
            : base(context)
        {
            // по умолчанию просмотр по минутажу
            ViewType = InvoicedActivityViewType.EmployeeCode;

            // исправляем язык на актора
            var info = context.GetCurrentInfoBureau();
            // Each link in the chain is checked, so a missing bureau info, actor or language
            // leaves LanguageCode at whatever the base class set. The code is lower-cased so
            // language lookups match regardless of how the code is stored.
            if (info != null && info.ActorRef != null && info.ActorRef.Language != null)
            {
                LanguageCode = info.ActorRef.Language.Code.ToLower();
            }
        }

        // отчет
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivities;
        }

        // вид отчета
        public override int GetReportViewSystemId(int viewType)
        {
            // код, идентифицирующий отчет
            var view = (InvoicedActivityViewType)viewType;
            // Maps the view type to a numeric report view id. For example, Detailed gives 2 and
            // Matters gives 7. Any value outside the six listed cases, including an int cast from
            // an unknown number, falls to 0.
            int ret = 0;
            switch (view)
            {
                case InvoicedActivityViewType.Detailed:
                    ret = 2;
                    break;
                case InvoicedActivityViewType.EmployeeCode:
                    ret = 3;
                    break;
                case InvoicedActivityViewType.Code:
                    ret = 4;
                    break;
                case InvoicedActivityViewType.TecDetailed:
                    ret = 5;
                    break;
                case InvoicedActivityViewType.Employee:
                    ret = 6;
                    break;
                case InvoicedActivityViewType.Matters:
                    ret = 7;
                    break;
                default:
                    ret = 0;
                    break;
            }

            return ret;
        }

        // автоочистка
        public override ReportBuilderParams GetAvailableParams()
        {
            // Returns the base parameter set unchanged. None of the derived builders in this file
            // override it again.
            return base.GetAvailableParams();
        }

        // загрузка данных
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The result is always a List of RpInvoicedActivity, and the derived builders rely on
            // that when they cast it back with "as".
            var ret = new List<RpInvoicedActivity>();

            // делаем подзаголовок
            InitSubTitle();

            // выполняем критерию
            var criteria = GetPresetCriteria();
            // Passes the current ViewType and SortDescriptor as they stand. Derived builders must
            // therefore set SortDescriptor before calling this method, or the rows come back in
            // whatever order was set earlier. The two trailing 0 arguments and the null slots are
            // passed through as given.
            var invoiced = BTInvoicedActivity.GetInvoicedActivityReportList(
                ViewType,
                false,
                Context,
                SortDescriptor,
                null,
                null,
                criteria,
                null,
                0,
                0);

            // Each query item becomes one report row through the virtual CreateData, so a subclass
            // can change the row type without touching the query. An empty query result gives an
            // empty list, not null.
            ret = invoiced.Select(x => CreateData(x)).ToList();

            return ret;
        }
        #endregion

        #region helpers
        // хелпер на подзаголовок
        protected virtual void InitSubTitle()
        {
            // дата
            var inter = GetDatesString();
            // The date text is added only when there is some. This avoids a stray leading blank
            // line when no dates are set.
            if (!string.IsNullOrEmpty(inter))
            {
                SubTitle = inter + Environment.NewLine + SubTitle;
            }
            // The stats-restriction text goes first, then the dates, then any earlier subtitle.
            // With restrictions "R", dates "D" and an old subtitle "S", the result is "R\nD\nS".
            // Trim removes the leading or trailing newline left by an empty part, for example
            // "D\nS" when R is empty.
            SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(Context) + Environment.NewLine + SubTitle).Trim();
        }

        // вид объекта
        protected InvoicedActivityViewType ViewType { get; set; }

        // хелпер на получение критерии для входа
        protected virtual ICriteria GetPresetCriteria()
        {
            // A caller-supplied PresetCriteria wins outright. Dates, MatterIds and the matter-type
            // exclusion below are then ignored completely.
            var userCrit = PresetCriteria;
            if (userCrit != null)
            {
                return userCrit;
            }
            else
            {
                var critActivity = new Criteria();
                // Every built-in filter starts with the activity start time falling within Dates.
                BTCriteria.AddDateRangeCriteria(
                    critActivity,
                    IndexedDataEntity.Activity,
                    IndexedActivityAttributes.StartTime,
                    Dates);

                // When specific matters are selected, the filter is on matter Id only. The
                // non-billable and training exclusion is skipped, so a selected matter of one of
                // those types still appears.
                if (MatterIds != null && MatterIds.Any())
                {
                    AddMatterCriteria(critActivity, IndexedDataEntity.Matter, StandardAttributes.Id);
                    return critActivity;
                }
                else
                {
                    ICriteria critMatter = critActivity;
                    // With no matters selected, the date filter is extended to exclude matters of
                    // the three listed system types. The value returned by the BTMatter helper is
                    // used as the filter, not critActivity itself.
                    critMatter = BTMatter.BuildIndexedMatterExcludeTypeCriteria(
                        critActivity,
                        Context,
                        new[]
                        {
                            (int)SystemDefinitionMatterType.NonFacturable,
                            (int)SystemDefinitionMatterType.RewriteNonFacturable,
                            (int)SystemDefinitionMatterType.Training
                        }
                       );

                    return critMatter;
                }
            }
        }

        // хелпер по созданию данных отчета
        protected virtual RpInvoicedActivity CreateData(InvoicedActivityReportItem activity)
        {
            // This is the single place where a query item becomes a report row. Override it to
            // wrap items differently.
            return new RpInvoicedActivity(activity);
        }

        // хелпер на получение списка сырья
        protected virtual IndexedActivityCollection GetActivities()
        {
            // загружаем
            IndexedActivityCollection ret = null;
            // Falls back to the date text only when no subtitle has been set yet. An existing
            // subtitle is left alone.
            if (string.IsNullOrEmpty(SubTitle))
            {
                SubTitle = GetDatesString();
            }

            // формируем 
            Criteria criteriaActivities = new Criteria();

            IEnumerable<int> materIds = null;

            // The collection is created empty and filled by Load below. The sort is copied onto it
            // only when one is set, so a null SortDescriptor leaves the collection's own default
            // ordering.
            ret = new IndexedActivityCollection(Context, null);
            if (SortDescriptor != null)
                ret.SortDescriptor = SortDescriptor;

            // нет матреий - берем все активности и материи из указанного периода веденные на нетарифицированных материях и родительских
            if (ObjectIds == null)
            {
                // Without ObjectIds, activities are chosen by the date range and the matter
                // selection from the base class. The matter filter is applied through the
                // activity's MatterId attribute.
                criteriaActivities = new Criteria();
                base.AddDateRangeCriteria(criteriaActivities, IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime);
                base.AddMatterCriteria(criteriaActivities, IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);
                // Restricts the results to matters of the NonFacturable type only. The And
                // operator makes this add to the date and matter filters rather than widen them.
                criteriaActivities.Add(
                    new Criterion(
                        IndexedDataEntity.Matter,
                        IndexedMatterAttributes.Type,
                        (int)SystemDefinitionMatterType.NonFacturable,
                        Criterion.Operators.Equal),
                        Criteria.LogicalOperartors.And);

                // The definition-code filter is added only when the lookup returns ids. If it
                // returns none, activities of every definition code pass this step.
                var codeDefIds = BTActivityDefinition.GetCodeTypeDefinitionIds(8, Context);
                if (codeDefIds.Any())
                {
                    criteriaActivities.Add(
                        new Criterion(
                            IndexedDataEntity.Activity,
                            IndexedActivityAttributes.DefinitionCode,
                            codeDefIds.ToArray(),
                            Criterion.Operators.In),
                            Criteria.LogicalOperartors.And);
                }

                // Load runs the combined filter against the collection created above, filling it
                // in place.
                ret.Load(criteriaActivities);

                materIds = ret.Select(x => x.Id);
            }
            else
            {
                // With ObjectIds given, the date, matter and type filters are all dropped and
                // activities are fetched by id alone. A non-null empty array also takes this
                // branch.
                materIds = ObjectIds;

                criteriaActivities = new Criteria();
                // The InList operator matches activity Id against the supplied ids.
                criteriaActivities.Add(
                    new Criterion(
                        IndexedDataEntity.Activity,
                        StandardAttributes.Id,
                        materIds.ToArray(),
                        Criterion.Operators.InList),
                        Criteria.LogicalOperartors.And);

                ret.Load(criteriaActivities);
            }

            return ret;
        }
        #endregion

        public override long GetCount()
        {
            // Reports a count of 0 whatever the data holds.
            return 0;
        }

        public override string DataName
        {
            get { return "Activities"; }
        }

        /// <summary>
        /// Activity ids used only by GetActivities. When this is null, that method switches to the
        /// date and matter filter instead.
        /// </summary>
        public int[] ObjectIds { get; set; }

        /// <summary>
        /// When set, this replaces the whole built-in filter in GetPresetCriteria.
        /// </summary>
        public ICriteria PresetCriteria { get; set; }
    }
    #endregion

    /*----------------------------------------------------------------------------*/
    /*------------------- REPORT INITS --------------------------------------------*/
    /*----------------------------------------------------------------------------*/
    #region INITS

    /*----------------------------------------------------------------------------*/
    #region DEFAULT
    public class ARRecordedFinancialActivityDetailedReportDefault
        : ARRecordedFinancialActivityReport, IReportBuilder
    {
        #region init
        /// <summary>
        /// Detailed view with one output block per activity row, sorted by date.
        /// </summary>
        public ARRecordedFinancialActivityDetailedReportDefault(Context context)
            : base(context)
        { }

        // система 
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesDetailedDefault;
        }

        // система закладки
        public override int GetParentSystemId()
        {
            // This builder names itself as the parent. The other detailed builders below name it
            // as their parent too.
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesDetailedDefault;
        }

        // загрузка
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // A new SortDescriptor replaces any order set by the caller. It must be assigned
            // before base.FetchData, which reads it.
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.TecDate, SortOrder.Ascending);

            // The base fetch returns a List of RpInvoicedActivity, so the cast succeeds here. The
            // report-wide sums are then taken once over all rows and copied into every block.
            var data = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            decimal sumTime = RPIADetailedHelper.GetSumTime(data);
            decimal sumOutlay = RPIADetailedHelper.GetSumOutlay(data);
            decimal sumHonoraire = RPIADetailedHelper.GetSumHonoraire(data);

            var ret = new List<RPIADetailed>();
            // Each row is wrapped in its own one-element list, so N rows produce N blocks, all
            // sharing the same report totals.
            foreach (var row in data)
            {
                var dataRow = new List<RpInvoicedActivity>() { row };
                ret.Add(new RPIADetailed(dataRow, false, false, false) { ReportSumTime = sumTime, ReportSumHonoraire = sumOutlay, ReportSumOutlay = sumHonoraire });
            }
            return ret;
        }
        #endregion
    }
    #endregion

    /*----------------------------------------------------------------------------*/
    #region ActivityCode
    public class ARRecordedFinancialActivityDetailedReportActivityCode
        : ARRecordedFinancialActivityReport, IReportBuilder
    {
        #region init
        public ARRecordedFinancialActivityDetailedReportActivityCode(Context context)
            : base(context)
        { }

        // система 
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesDetailedActivityCode;
        }

        // система закладки
        public override int GetParentSystemId()
        {
            // All detailed variants share the Default report as parent, which groups them under
            // one tab.
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesDetailedDefault;
        }

        // загрузка
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Sorting by code first makes the code groups below come out in code order. LINQ
            // GroupBy orders groups by the first appearance of each key and keeps the rows' order
            // within a group.
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.DefinitionCode, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.TecDate, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.MatterNumber, SortOrder.Ascending);

            var data = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            decimal sumTime = RPIADetailedHelper.GetSumTime(data);
            decimal sumOutlay = RPIADetailedHelper.GetSumOutlay(data);
            decimal sumHonoraire = RPIADetailedHelper.GetSumHonoraire(data);

            var ret = new List<RPIADetailed>();
            // Groups by the row's Code value. For example, rows with codes A, A, B give two
            // blocks, one holding two rows and one holding a single row.
            var dataStruc = data.GroupBy(x => x.Code);
            foreach (var codes in dataStruc)
            {
                var dataRow = codes.ToList();
                ret.Add(new RPIADetailed(dataRow, false, false, false) { ReportSumTime = sumTime, ReportSumHonoraire = sumOutlay, ReportSumOutlay = sumHonoraire });
            }
            return ret;
        }
        #endregion
    }
    #endregion

    /*----------------------------------------------------------------------------*/
    #region EmployeeShortNames
    public class ARRecordedFinancialActivityDetailedReportEmployee
        : ARRecordedFinancialActivityReport, IReportBuilder
    {
        #region init
        public ARRecordedFinancialActivityDetailedReportEmployee(Context context)
            : base(context)
        { }

        // система 
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesDetailedEmployee;
        }

        // система закладки
        public override int GetParentSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesDetailedDefault;
        }

        // загрузка
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Employee name leads the sort, so the actor groups below appear in name order. Within
            // each group, rows stay ordered by date and then matter number.
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.EmployeeName, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.TecDate, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.MatterNumber, SortOrder.Ascending);
            var data = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            decimal sumTime = RPIADetailedHelper.GetSumTime(data);
            decimal sumOutlay = RPIADetailedHelper.GetSumOutlay(data);
            decimal sumHonoraire = RPIADetailedHelper.GetSumHonoraire(data);

            var ret = new List<RPIADetailed>();
            // Groups by ActorId rather than by name, so two employees with the same name still
            // form separate blocks.
            var dataStruc = data.GroupBy(x => x.ActorId);
            foreach (var actor in dataStruc)
            {
                var dataRow = actor.ToList();
                // Same build as the code view, except the first constructor flag is true.
                ret.Add(new RPIADetailed(dataRow, true, false, false) { ReportSumTime = sumTime, ReportSumHonoraire = sumOutlay, ReportSumOutlay = sumHonoraire });
            }
            return ret;
        }
        #endregion
    }
    #endregion

    /*----------------------------------------------------------------------------*/
    #region EmployeeShortNamesMatter
    public class ARRecordedFinancialActivityDetailedReportEmployeeMatter
        : ARRecordedFinancialActivityReport, IReportBuilder
    {
        #region init
        public ARRecordedFinancialActivityDetailedReportEmployeeMatter(Context context)
            : base(context)
        { }

        // система 
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesDetailedEmployeeMatter;
        }

        // система закладки
        public override int GetParentSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesDetailedDefault;
        }

        // загрузка
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The sort order is employee, then matter number, then date. This fixes the order of
            // actors, of matters within each actor, and of rows within each matter.
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.EmployeeName, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.MatterNumber, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.TecDate, SortOrder.Ascending);

            var data = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            decimal sumTime = RPIADetailedHelper.GetSumTime(data);
            decimal sumOutlay = RPIADetailedHelper.GetSumOutlay(data);
            decimal sumHonoraire = RPIADetailedHelper.GetSumHonoraire(data);

            var ret = new List<RPIADetailed>();
            // Builds a three-level tree per actor: actor, then matters, then a single code node.
            var dataStruc = data.GroupBy(x => x.ActorId);
            foreach (var row in dataStruc)
            {
                var dataRow = row.ToList();
                // The block is built empty, with its flags set directly. The actor tree is
                // attached at the end of the loop.
                var rowObj = new RPIADetailed() { HasActorRef = true, HasCodeRef = true, ReportSumHonoraire = sumOutlay, ReportSumOutlay = sumHonoraire, ReportSumTime = sumTime };

                var actorObj = new InvoicedActivityDetailed_Actor();
                // The first row supplies the Actor object. Every row in the group shares the same
                // ActorId, and the group is never empty.
                actorObj.Actor = dataRow.First().Actor;
                actorObj.SumTime = RPIADetailedHelper.GetSumTime(dataRow);
                actorObj.SumHonoraire = RPIADetailedHelper.GetSumOutlay(dataRow);
                actorObj.SumOutlay = RPIADetailedHelper.GetSumHonoraire(dataRow);
                actorObj.Matters = new List<InvoicedActivityDetailed_Matter>();
                // Groups by MatterMatterId within this actor only. The same matter worked on by
                // two actors therefore appears under each of them with separate sums.
                var matterStruc = row.GroupBy(x => x.MatterMatterId);
                foreach (var datMatters in matterStruc)
                {
                    var dataMatter = datMatters.ToList();
                    var matter = dataMatter.First().Matter;
                    var matterObj = new InvoicedActivityDetailed_Matter();
                    matterObj.Matter = matter;

                    matterObj.SumTime = RPIADetailedHelper.GetSumTime(dataMatter);
                    matterObj.SumHonoraire = RPIADetailedHelper.GetSumOutlay(dataMatter);
                    matterObj.SumOutlay = RPIADetailedHelper.GetSumHonoraire(dataMatter);
                    matterObj.Codes = new List<InvoicedActivityDetailed_Code>();
                    // Each matter gets exactly one code node holding all of that matter's rows.
                    // Code is set to null because this view does not split rows by code.
                    var code = new InvoicedActivityDetailed_Code(dataMatter);
                    code.Code = null;
                    matterObj.Codes.Add(code);

                    actorObj.Matters.Add(matterObj);
                }
                rowObj.Actor = actorObj;
                ret.Add(rowObj);
            }
            return ret;
        }
        #endregion
    }
    #endregion

    /*----------------------------------------------------------------------------*/
    #region EmployeeDetailed
    public class ARRecordedFinancialActivityDetailedReportEmployeeCode
        : ARRecordedFinancialActivityReport, IReportBuilder
    {
        #region init
        public ARRecordedFinancialActivityDetailedReportEmployeeCode(Context context)
            : base(context)
        { }

        // система 
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesDetailedEmployeeCode;
        }

        // система закладки
        public override int GetParentSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesDetailedDefault;
        }

        // загрузка
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The sort order is employee, then definition code, then date and matter number. This
            // keeps code groups in order within each actor.
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.EmployeeName, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.DefinitionCode, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.TecDate, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.MatterNumber, SortOrder.Ascending);
            var data = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            decimal sumTime = RPIADetailedHelper.GetSumTime(data);
            decimal sumOutlay = RPIADetailedHelper.GetSumOutlay(data);
            decimal sumHonoraire = RPIADetailedHelper.GetSumHonoraire(data);

            var ret = new List<RPIADetailed>();
            var dataStruc = data.GroupBy(x => x.ActorId);
            foreach (var actor in dataStruc)
            {
                var dataRow = actor.ToList();
                var rowObj = new RPIADetailed() { HasActorRef = true, HasCodeRef = true, ReportSumHonoraire = sumOutlay, ReportSumOutlay = sumHonoraire, ReportSumTime = sumTime };

                var actorObj = new InvoicedActivityDetailed_Actor();
                actorObj.Actor = dataRow.First().Actor;
                RPIADetailedHelper.SetSums(dataRow, actorObj);
                actorObj.Matters = new List<InvoicedActivityDetailed_Matter>();
                // A single matter node with a null Matter sits between the actor and its codes.
                // This lets the view reuse the same tree shape as the employee-and-matter view
                // without splitting by matter.
                var matter = new InvoicedActivityDetailed_Matter();
                matter.Matter = null;
                matter.Codes = new List<InvoicedActivityDetailed_Code>();

                // Groups this actor's rows by CodeId. For example, an actor with rows of codes 5,
                // 5 and 9 gets two code nodes, holding two rows and one row.
                var dataStrucCode = actor.GroupBy(x => x.CodeId);
                foreach (var codes in dataStrucCode)
                {
                    var dataCode = codes.ToList();
                    var strCode = dataCode.First().Code;
                    var codeObj = new InvoicedActivityDetailed_Code(dataCode);
                    codeObj.Code = strCode;
                    RPIADetailedHelper.SetSums(dataCode, codeObj);
                    matter.Codes.Add(codeObj);
                }
                actorObj.Matters.Add(matter);
                rowObj.Actor = actorObj;
                ret.Add(rowObj);
            }
            return ret;
        }
        #endregion
    }
    #endregion

    /*----------------------------------------------------------------------------*/
    #region Matter
    public class ARRecordedFinancialActivityDetailedReportMatter
        : ARRecordedFinancialActivityReport, IReportBuilder
    {
        #region init
        public ARRecordedFinancialActivityDetailedReportMatter(Context context)
            : base(context)
        { }

        // система 
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesDetailedMatter;
        }

        // система закладки
        public override int GetParentSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesDetailedDefault;
        }

        // загрузка
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            SortDescriptor = new SortDescriptor();
            // Rows are sorted by matter number and then date, so matter blocks appear in number
            // order.
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.MatterNumber, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.TecDate, SortOrder.Ascending);
            var data = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;

            decimal sumTime = RPIADetailedHelper.GetSumTime(data);
            decimal sumOutlay = RPIADetailedHelper.GetSumOutlay(data);
            decimal sumHonoraire = RPIADetailedHelper.GetSumHonoraire(data);

            var ret = new List<RPIADetailed>();
            // Groups by MatterMatterId, giving one block per matter with its rows in date order.
            var dataStruc = data.GroupBy(x => x.MatterMatterId);
            foreach (var matters in dataStruc)
            {
                var dataRow = matters.ToList();
                // Same build as the code view, except the second constructor flag is true.
                ret.Add(new RPIADetailed(dataRow, false, true, false) { ReportSumTime = sumTime, ReportSumHonoraire = sumOutlay, ReportSumOutlay = sumHonoraire });
            }
            return ret;
        }
        #endregion
    }
    #endregion

    /*----------------------------------------------------------------------------*/
    #region CostingReport
    public class ARRecordedFinancialActivityCostingReportPostingDetailedEmployee
       : ARRecordedFinancialActivityReport, IReportBuilder
    {
        #region init
        public ARRecordedFinancialActivityCostingReportPostingDetailedEmployee(Context context)
            : base(context)
        { }

        // система 
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesCostingDetailedEmployee;
        }

        // система закладки
        public override int GetParentSystemId()
        {
            // Unlike the detailed builders, this costing builder is its own parent, so it does not
            // sit under the detailed Default report.
            return Classes.ReportSystemIds.ARRecordedFinancialActivitiesCostingDetailedEmployee;
        }

        // загрузка
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            SortDescriptor = new SortDescriptor();
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.EmployeeName, SortOrder.Ascending);
            SortDescriptor.Add(null, InvoicedActivityReportAttributes.TecDate, SortOrder.Ascending);

            var data = base.FetchData(progress, cancellationToken) as List<RpInvoicedActivity>;
            // Outlay rows are dropped before any sum is taken. Every total and margin below
            // therefore covers time entries only.
            data = data.Where(x => !x.IsOutlay).ToList();

            decimal sumTimeNonFacturable = RPIACostingHelper.GetTimeNonFacturable(data);
            decimal sumTimeFacturable = RPIACostingHelper.GetTimeFacturable(data);
            // The total time is the sum of the two parts. For example, 3 non-billable plus 5
            // billable gives 8.
            decimal sumTimeTotal = sumTimeNonFacturable + sumTimeFacturable;

            decimal sumCostingTimeNonFacturable = RPIACostingHelper.GetCostingTimeNonFacturable(data);
            decimal sumCostingTimeFacturable = RPIACostingHelper.GetCostingTimeFacturable(data);
            decimal sumCostingTimeTotal = sumCostingTimeNonFacturable + sumCostingTimeFacturable;

            decimal sumSellerFacturable = RPIACostingHelper.GetSellerFacturable(data);

            // The margin is computed once over all of the filtered data, not per actor, and the
            // same value is given to every actor block.
            decimal profitMargin = RPIACostingHelper.GetProfitMargin(data);

            var ret = new List<RPIACostingActorActivities>();
            var dataStruc = data.GroupBy(x => x.ActorId);
            foreach (var actorGroup in dataStruc)
            {
                var dataRow = actorGroup.ToList();
                // There is one block per actor, built from that actor's rows and carrying the
                // report-wide totals. The combined costing total is stored in
                // ReportCostingHonoraire.
                ret.Add(new RPIACostingActorActivities(dataRow) 
                { 
                    ReportTimeNonFacturable = sumTimeNonFacturable,
                    ReportTimeFacturable = sumTimeFacturable,
                    ReportTotalTime = sumTimeTotal,

                    ReportCostingTimeNonFacturable = sumCostingTimeNonFacturable,
                    ReportCostingTimeFacturable = sumCostingTimeFacturable,
                    ReportCostingHonoraire = sumCostingTimeTotal,

                    ReportSellerFacturable = sumSellerFacturable,
                    ReportProfitMargin = profitMargin
                });
            }
            return ret;
        }
       
        #endregion
    }
    #endregion

    #endregion
}
