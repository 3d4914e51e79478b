/*
 * Builds a per-matter statistics report nested under clients. Its classification parameter works
 * as in the per-client report: GetReportParams adds a picker for definitions of the two actor
 * types, SetReportParams stores the chosen ids, and FetchData turns them into an item lookup used
 * for each client's Classifications. FetchData also prepends restriction and date lines to
 * SubTitle, loads one row per matter for the report dates, and merges rows with the same ClientId
 * into one RpClientStatsPerClient whose Matters list holds each matter's details and fees. Only
 * MatterIds narrow the selection; there is no client filter here.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.Types.StandardValues;
using OBVATO.Utilities;
using OBVATO.Reporting.BusinessTools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ClientStatsPerMatterReport : BaseReport, IReportBuilder
    {
        #region Fields

        #region Report params
        /// <summary>
        /// Key shared by GetReportParams and SetReportParams for the classification picker.
        /// </summary>
        public const string c_ClassificationDefsParamKey = "ClientActorClassificationDefs";

        #endregion

        /// <summary>
        /// Chosen definition ids; null or empty means no classification items are loaded and
        /// Classifications stays null for every client.
        /// </summary>
        private Int32[] m_ClassificationDefIds;
        #endregion

        #region Constructeur

        public ClientStatsPerMatterReport(Context context):base(context)
        {
            
        }
        #endregion

        #region Methods
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ClientStatsPerMatter;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds the date range to the base parameters; Dates is used for the subtitle, the
            // stats object and the criteria.
            return base.GetAvailableParams() | ReportBuilderParams.DateRange;
        }
        
        public override ReportParams GetReportParams(Context context)
        {
            ReportParams reportParams = base.GetReportParams(context);

            // Convert all pre-defined report params
            var reportParamModels = new ReportParamsModel(this.Context, reportParams, throwException: true);

            var classificationCollection = new ClassificationDefArrayReportParamModel(c_ClassificationDefsParamKey, CoreStrings.ClassificationCollectionTitle, this.Context);
            // Only classification definitions of the two actor types are offered.
            classificationCollection.SetAvailableClassificationDefs(new[] { typeof(PhysicalActor), typeof(MoralActor) });

            reportParamModels.CustomReportParams.Add(classificationCollection);

            var modifiedReportParams = reportParamModels.GetData();

            return modifiedReportParams;
        }

        public override void SetReportParams(ReportParams reportParams)
        {
            // Inherited parameters are processed before the custom classification parameter is
            // looked up.
            base.SetReportParams(reportParams);

            // Convert all pre-defined report params
            var reportParamModels = new ReportParamsModel(this.Context, reportParams, throwException: true);

            // ToDictionary throws if two custom parameters share a key.
            var customParamModelsDic = reportParamModels.CustomReportParams.ToDictionary(x => x.CustomReportParam.Key);

            // Without this key, ClassificationDefIds keeps its previous value; a model of another
            // type under the key is ignored.
            if (customParamModelsDic.TryGetValue(c_ClassificationDefsParamKey, out CustomReportParamModel customParamModel))
            {
                if (customParamModel is ClassificationDefArrayReportParamModel classificationArrayModel)
                {
                    ClassificationDefIds = classificationArrayModel.ClassificationDefIds;
                }
            }
        }

        public Int32[] ClassificationDefIds
        {
            get { return m_ClassificationDefIds; }
            set
            { if (m_ClassificationDefIds != value) { m_ClassificationDefIds = value; } }
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Empty by default so lookups miss when no definitions were chosen.
            Dictionary<Int32, ClassificationItem> classificationItemDic = new Dictionary<Int32, ClassificationItem>();

            if (ClassificationDefIds != null && ClassificationDefIds.Any())
            {
                var classificationItems = new ClassificationItemCollection(Context);
                classificationItems.LoadFlat = true;
                
                    // List of wished ClassificationDef
                classificationItems.Load(new Criterion(ListEntity.ClassificationItem, (Enum)ClassificationItemAttributes.ClassificationDefId, ClassificationDefIds, OBVATO.Core.Filter.Criterion.Operators.In));

                    // Load the ClassificationDef
                var classificationDefs = classificationItems.LoadRelatedClassificationDefs(null);

                    // Attach the ClassificationDef back to the Items
                classificationItems.AssignClassificationDefs(classificationDefs);
                
                // Keyed by item id to match the ids listed in ClientClassificationIds; duplicate
                // ids would make ToDictionary throw.
                classificationItemDic = classificationItems.ToDictionary(x => x.Id);
            }


            // The date text goes in front of the existing subtitle.
            SubTitle = GetDatesString() + Environment.NewLine + SubTitle;
            // The restriction text goes in front of that, giving restrictions, dates, old
            // subtitle; Trim removes the blank edge left when the restriction text is empty.
            SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(Context) + Environment.NewLine + SubTitle).Trim();

            // Général
            ClientStatsPerMatter clientStatsPerMatter = new ClientStatsPerMatter(Context) { Dates = Dates };
            
            Criteria criteria = BTClientStats.GetClientStatsStandardCriteria(Context, Dates);
            
            // Only matter ids narrow the standard criteria; with none, all matters meeting the
            // standard criteria are loaded.
            if (MatterIds != null && MatterIds.Any())
            {
                criteria.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.ID, MatterIds.ToArray(), Criterion.Operators.In));
            }

            clientStatsPerMatter.Load(criteria);


            #region User classifications
            // Keyed by ClientId so all matter rows of one client end up in one entry.
            Dictionary<Int32, RpClientStatsPerClient> clientStatsDictionary = new Dictionary<Int32, RpClientStatsPerClient>();

            foreach (var item in clientStatsPerMatter)
            {
                RpClientStatsPerClient clientStat;

                // The first row seen for a client fixes its number, name and classifications;
                // later rows of that client only add matters.
                if (false == clientStatsDictionary.TryGetValue(item.ClientId, out clientStat))
                {
                    clientStat = new RpClientStatsPerClient()
                    {
                        ClientNumber = item.ClientNumber,
                        ClientName = item.ClientName,

                        Classifications = GetClientClassifications(item.ClientClassificationIds, classificationItemDic),

                        Matters = new List<RpClientStatsPerMatter>()
                    };

                    clientStatsDictionary[item.ClientId] = clientStat;
                }

                // Each row adds exactly one matter line, so a client appears once with as many
                // matters as rows were loaded for it.
                clientStat.Matters.Add(new RpClientStatsPerMatter()
                {
                    MatterNumber = item.MatterNumber,
                    MatterDescription = item.MatterDescription,
                    MatterStart = item.MatterStart,
                    MatterEnd = item.MatterEnd,
                    InfoBureauIdentifiant = item.InfoBureauIdentifiant,
                    ERCName = item.ERCName,
                    ERDName = item.ERDName,

                    Honoraires = item.Fee,
                });
            }
            #endregion

            var clientStatsAggregateItems = clientStatsDictionary.Values.ToList();

            return clientStatsAggregateItems;
        }

        /// <summary>
        /// Groups a client's classification item ids by definition, skipping ids not in the lookup
        /// and items lacking a value, definition or definition name. Example: ids [10, 11, 20],
        /// with 10 and 11 under definition 3 and 20 under definition 5, yield two groups holding
        /// two values and one value.
        /// </summary>
        private List<RpClientStatsPerClassification> GetClientClassifications(Int32[] classificationIds, Dictionary<Int32, ClassificationItem> dictionary)
        {
            Dictionary<Int32, RpClientStatsPerClassification> clientStatsPerClassificationDef = new Dictionary<int, RpClientStatsPerClassification>();
            ClassificationItem clientClassificationItem = null;
            RpClientStatsPerClassification clientStatsPerClassification = null;

            if (classificationIds != null)
            {
                foreach (var classificationId in classificationIds)
                {
                    if (dictionary.TryGetValue(classificationId, out clientClassificationItem))
                    {
                        if (clientClassificationItem.Value != null && clientClassificationItem.Definition != null && clientClassificationItem.Definition.Name != null)
                        {
                            // The first usable item of a definition creates its group; further
                            // items of that definition join it.
                            if (false == clientStatsPerClassificationDef.TryGetValue(clientClassificationItem.ClassificationDefId, out clientStatsPerClassification))
                            {
                                clientStatsPerClassification = new RpClientStatsPerClassification()
                                {
                                    ClassificationDefName = clientClassificationItem.Definition.Name.Value,
                                    ClientStatItems = new List<RpClientStatsPerClassificationItem>()
                                };

                                clientStatsPerClassificationDef[clientClassificationItem.ClassificationDefId] = clientStatsPerClassification;
                            }

                            clientStatsPerClassification.ClientStatItems.Add(new RpClientStatsPerClassificationItem()
                            {
                                ClassificationItemValue = clientClassificationItem.Value.Value
                            });
                        }
                    }
                }

                // Null, not an empty list, when nothing usable was found, matching the null-ids
                // case.
                return clientStatsPerClassificationDef.Any() ? clientStatsPerClassificationDef.Values.ToList() : null;
            }

            return null;
        }

        public override long GetCount()
        {
            // Always zero, regardless of the loaded data.
            return 0;
        }
        #endregion

        #region Properties

        public override string DataName
        {
            get { return "ClientStatsPerMatter"; }
        }

        #endregion

    }


}
