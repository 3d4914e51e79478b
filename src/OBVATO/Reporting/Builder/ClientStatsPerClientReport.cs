/*
 * Builds a per-client statistics report. It loads one stats row per client for the report dates
 * and turns each row into an RpClientStatsPerClient carrying matter count, fees and the client's
 * classification values grouped by classification definition. GetReportParams adds a
 * classification-definition picker to the base parameters, and SetReportParams reads the chosen
 * ids back into ClassificationDefIds under the same key. FetchData relies on that order: if no ids
 * were set beforehand, no classification items are loaded and every client's Classifications ends
 * up null. Client ids in ObjectIds take priority over the inherited MatterIds when filtering.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.Types.StandardValues;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ClientStatsPerClientReport : BaseReport, IReportBuilder
    {
        #region Fields

        #region Report params
        /// <summary>
        /// Key under which GetReportParams adds the classification picker and under which
        /// SetReportParams looks for it again, so both sides must use this same value.
        /// </summary>
        public const string c_ClassificationDefsParamKey = "ClientActorClassificationDefs";

        /// <summary>
        /// Definition ids chosen by the user; null or empty makes FetchData skip loading
        /// classification items entirely.
        /// </summary>
        private Int32[] m_ClassificationDefIds;

        /// <summary>
        /// Client ids used to filter the stats; when non-empty they win over MatterIds, which are
        /// then ignored.
        /// </summary>
        private IEnumerable<Int32> m_ObjectIds;
        #endregion

        #endregion

        #region Constructeur

        public ClientStatsPerClientReport(Context context):base(context)
        {
            
        }
        #endregion

        #region Methods
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ClientStatsPerClient;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds the date range to whatever the base builder offers; FetchData passes Dates both
            // to the stats object and to the standard criteria.
            return base.GetAvailableParams() | ReportBuilderParams.DateRange;
        }
        
        public override ReportParams GetReportParams(Context context)
        {
            ReportParams reportParams = base.GetReportParams(context);

                // Convert all pre-defined report params
            var reportParamModels = new ReportParamsModel(this.Context, reportParams, throwException: true);

            // Custom parameter model built with the shared key and a localized title, to sit next
            // to the converted pre-defined parameters.
            var classificationCollection = new ClassificationDefArrayReportParamModel(c_ClassificationDefsParamKey, CoreStrings.ClassificationCollectionTitle, this.Context);
            // Only classification definitions of the two actor types are offered for selection.
            classificationCollection.SetAvailableClassificationDefs(new[] { typeof(PhysicalActor), typeof(MoralActor) });

            reportParamModels.CustomReportParams.Add(classificationCollection);

            // Converts the models, including the one just added, back into a ReportParams object
            // for the caller.
            var modifiedReportParams = reportParamModels.GetData();

            return modifiedReportParams;
        }

        public override void SetReportParams(ReportParams reportParams)
        {
            // Inherited parameters are handled first; the custom classification parameter is read
            // afterwards from the same input.
            base.SetReportParams(reportParams);

            // Convert all pre-defined report params
            var reportParamModels = new ReportParamsModel(this.Context, reportParams, throwException: true);

            // ToDictionary throws if two custom parameters carry the same key.
            var customParamModelsDic = reportParamModels.CustomReportParams.ToDictionary(x => x.CustomReportParam.Key);

            // When the key is absent, ClassificationDefIds keeps whatever value it already had.
            if (customParamModelsDic.TryGetValue(c_ClassificationDefsParamKey, out CustomReportParamModel customParamModel))
            {
                // A parameter under this key that is not a classification array model is ignored.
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
            // Starts empty so that, when no definitions were chosen, every lookup in
            // GetClientClassifications misses.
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

                // Keyed by item id, the same ids a client lists in ClientClassificationIds;
                // duplicate item ids would make ToDictionary throw.
                classificationItemDic = classificationItems.ToDictionary(x => x.Id);
            }

            // Général
            ClientStatsPerClient clientStatsPerClient = new ClientStatsPerClient(Context) { Dates = Dates };

            // Standard criteria built from Dates; the filters below are appended to them.
            Criteria criteria = BTClientStats.GetClientStatsStandardCriteria(Context, Dates);

            // Client ids take precedence; matter ids are only applied when no client ids are
            // given, and with neither only the standard criteria remain.
            if (ObjectIds != null && ObjectIds.Any())
            {
                criteria.Add(new Criterion(IndexedDataEntity.Client, StandardAttributes.ID, ObjectIds.ToArray(), Criterion.Operators.In, "clientactor"));
            }
            else if (MatterIds != null && MatterIds.Any())
            {
                criteria.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.ID, MatterIds.ToArray(), Criterion.Operators.In));
            }

            clientStatsPerClient.Load(criteria);


            #region User classifications
            // One output row per loaded client row, in the order the rows are enumerated.
            var clientStatsAggregateItems = new List<RpClientStatsPerClient>();
            foreach (var clientStat in clientStatsPerClient)
            {
                clientStatsAggregateItems.Add(new RpClientStatsPerClient()
                {
                    ClientNumber = clientStat.ClientNumber,
                    ClientName = clientStat.ClientName,
                    ClientStart = clientStat.ClientStart,
                    ERCName = clientStat.ERCName,

                    Classifications = GetClientClassifications(clientStat.ClientClassificationIds, classificationItemDic),

                    NbrDossier = clientStat.NbrMatter,
                    Honoraires = clientStat.Fee,
                });
            }
            #endregion
            
            return clientStatsAggregateItems;
        }

        /// <summary>
        /// Groups a client's classification item ids by their definition. Ids missing from the
        /// dictionary, and items without a value, definition or definition name, are skipped.
        /// Example: ids [10, 11, 20] where items 10 and 11 belong to definition 3 and item 20 to
        /// definition 5 give two groups, the first holding two values and the second one.
        /// </summary>
        private List<RpClientStatsPerClassification> GetClientClassifications(Int32[] classificationIds, Dictionary<Int32, ClassificationItem> dictionary)
        {
            Dictionary<Int32, RpClientStatsPerClassification> clientStatsPerClassificationDef = new Dictionary<int, RpClientStatsPerClassification>();
            ClassificationItem clientClassificationItem = null;
            RpClientStatsPerClassification clientStatsPerClassification = null;

            if(classificationIds != null)
            {
                foreach(var classificationId in classificationIds)
                {
                    if (dictionary.TryGetValue(classificationId, out clientClassificationItem))
                    {
                        if (clientClassificationItem.Value != null && clientClassificationItem.Definition != null && clientClassificationItem.Definition.Name != null)
                        {
                            // The first usable item of a definition creates its group; later items
                            // of that definition are appended to it.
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

                // Returns null rather than an empty list when no id produced a usable item, as it
                // also does for null ids.
                return clientStatsPerClassificationDef.Any() ? clientStatsPerClassificationDef.Values.ToList() : null;
            }

            return null;
        }

        public override long GetCount()
        {
            // Always returns zero here, independent of what FetchData would load.
            return 0;
        }

        #endregion

        #region Properties
        
        public override string DataName
        {
            // Fixed name for the data set this builder returns.
            get { return "ClientStatsPerClient"; }
        }

        public IEnumerable<Int32> ObjectIds { get => m_ObjectIds; set { if (m_ObjectIds != value) { m_ObjectIds = value; } } }

        #endregion
    }
}
