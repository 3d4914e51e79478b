/*
 * Builds a client statistics report grouped by the items of one chosen classification definition,
 * limited to matters in the report's date range. GetReportParams offers the classification choice,
 * SetReportParams reads the chosen definition id back under the same key, and FetchData uses that
 * id to load grouped counts and fees and map them into report items. Nothing is loaded until
 * SetReportParams has stored an id; without one, FetchData returns an empty result.
 */
namespace OBVATO.Reporting.Builder
{
    using Business.Model;
    using Core;
    using Core.BusinessTools;
    using Core.DataObjects;
    using Core.DocGenerator.BusinessTools;
    using Core.Filter;
    using Core.Types;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Utilities;

    // ReSharper disable once InconsistentNaming
    public class ClientStatsPerClassificationReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Key under which the classification parameter is both added in GetReportParams and looked
        /// up in SetReportParams; the two sides must use the same value or the chosen id is never
        /// read back.
        /// </summary>
        public const string c_GroupByClassificationParamKey = "GroupByClientActorClassificationDef";

        /// <summary>
        /// Null until a classification parameter is read; FetchData treats null as "nothing to
        /// report".
        /// </summary>
        private int? m_GroupByClassificationDefId;

        public ClientStatsPerClassificationReport(Context context)
            : base(context) { }

        public override int GetReportSystemId()
        {
            return 266;
        }

        public override OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams GetAvailableParams()
        {
            // Bitwise OR keeps every base parameter flag and adds the date range and custom
            // parameters.
            return base.GetAvailableParams()
                   | ReportBuilderParams.DateRange
                   | ReportBuilderParams.CustomParams;
        }

        public override ReportParams GetReportParams(Context context)
        {
            var rp = base.GetReportParams(context);
            // Wraps the base parameters in a model so a custom parameter can be appended before
            // converting back with GetData.
            var rpModel = new ReportParamsModel(Context, rp, true);

            var customParam = new ClassificationDefReportParamModel(c_GroupByClassificationParamKey, CoreStrings.ClassificationCollectionTitle, Context);
            // Limits the selectable classification definitions to those for PhysicalActor and
            // MoralActor.
            customParam.SetAvailableClassificationDefs(new[] { typeof(PhysicalActor), typeof(MoralActor) });

            rpModel.CustomReportParams.Add(customParam);

            return rpModel.GetData();
        }

        public override void SetReportParams(ReportParams reportParams)
        {
            base.SetReportParams(reportParams);

            var rpModel = new ReportParamsModel(Context, reportParams, true);
            // ToDictionary throws if two custom parameters share a key, so each key must be unique
            // in the received parameters.
            var crpDic = rpModel.CustomReportParams.ToDictionary(x => x.CustomReportParam.Key);
            CustomReportParamModel crpModel;
            // Only a classification-type parameter under the expected key updates the id;
            // otherwise the earlier value stays in place.
            if (crpDic.TryGetValue(c_GroupByClassificationParamKey, out crpModel) && crpModel is ClassificationDefReportParamModel)
            {
                GroupByClassificationDefId = ((ClassificationDefReportParamModel)crpModel).ClassificationDefId;
            }
        }

        public int? GroupByClassificationDefId
        {
            get { return m_GroupByClassificationDefId; }
            set
            {
                // Assigns only when the value differs, which has the same effect as a plain
                // assignment.
                if (m_GroupByClassificationDefId != value)
                    m_GroupByClassificationDefId = value;
            }
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = new CancellationToken?())
        {
            var result = new RpClientStatsPerClassification();
            result.ClientStatItems = new List<RpClientStatsPerClassificationItem>();
            // Returns an item list that is empty but not null, with no classification name, when
            // no definition was chosen.
            if (!GroupByClassificationDefId.HasValue)
                return result;
            var classDef = Singleton<ClassificationDefCreator>.Instance.Create(GroupByClassificationDefId.Value, Context);
            // The same empty result is returned when no definition can be created for the stored
            // id.
            if (classDef == null)
                return result;
            result.ClassificationDefName = classDef.Name.Value;
            // The grouped loader receives the definition id and the report dates; the criteria
            // below decide which matters feed the groups.
            var items = new ClientStatsPerClassification(Context)
                        {
                            GroupByClassificationId = classDef.Id,
                            Dates = Dates
                        };
            var criteria = new Criteria();
            // Matches matters whose Start and End fall within the report date ranges, with both
            // bounds inclusive.
            criteria.AddMultiDateRangeCriteria(IndexedDataEntity.Matter,
                                               IndexedMatterAttributes.Start,
                                               IndexedMatterAttributes.End,
                                               Dates, startInclusive: true, endInclusive: true);
            // Excludes matters whose state is one of the listed state ids.
            criteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterState, new int[]
                                                                                                        {
                                                                                                            18,
                                                                                                            23,
                                                                                                            14
                                                                                                        }, Criterion.Operators.NotIn));
            items.Load(criteria, 0, 0);

            // Each loaded row is one classification group: its group name, client count, matter
            // count and fee are copied one-to-one.
            foreach (var reportItem in items)
            {
                result.ClientStatItems.Add(
                    new RpClientStatsPerClassificationItem
                        {
                            ClassificationItemValue = reportItem.GroupName,
                            NbrClient = reportItem.NbrClient,
                            NbrDossier = reportItem.NbrMatter,
                            Honoraires = reportItem.Fee
                        });
            }
            return result;
        }

        public override long GetCount()
        {
            // Returns a fixed zero rather than querying; FetchData does not use it.
            return 0;
        }

        public override string DataName
        {
            get { return "ClientStatsPerClassification"; }
        }
    }
}
