/*
 * Lists matters whose latest form start date falls within the report dates, leaving out the listed
 * matter types. Unlike the active-form list, it has no metadata-id intersection step. Each loaded
 * matter is kept only if it carries MatterMultipleFormsBaseMetaData and has at least one form, and
 * each kept matter gives one RpMatterFormList.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Reporting;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class MatterOpenFormListReport : BaseReport, IReportBuilder
    {
        #region Constructor
        public MatterOpenFormListReport(Context context) : base(context)
        {
            Title = "Title";
            SubTitle = "";
        }
        #endregion

        #region ReportBuilder Overrides및GridReport
        public override int GetReportSystemId()
        {
            return 402;

        }
        /// <summary>
        /// Adds the end-date parameter to the base parameters.
        /// </summary>
        public override ReportBuilderParams GetAvailableParams() => base.GetAvailableParams() | ReportBuilderParams.DateEnd;

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            List<RpMatterFormList> result = new List<RpMatterFormList>();
            IndexedMatterCollection col = new IndexedMatterCollection(Context);
            // Only the start date of the latest form is compared with the report dates.
            Criteria dateCrit = BTCriteria.BuildDateRangeCriteria( IndexedDataEntity.Matter, IndexedMatterAttributes.IM_LatestFormStartDate, Dates);
            // Leaves out matters whose type is one of the listed type ids.
            var openedMatterCrit = BTMatter.BuildIndexedMatterExcludeTypeCriteria(null, Context, new int[] { 18, 14, 23, 16 });
            var finCrit = BTCriteria.JoinCriteria(dateCrit, openedMatterCrit);
            var ids = col.GetIds(null, finCrit, true);
            if (ids != null && ids.Any())
            {
                var matterCol = new MatterCollection(Context);
                matterCol.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In));
                foreach (Matter matter in matterCol)
                {
                    // With no metadata pre-filter, this check alone removes matters lacking
                    // MatterMultipleFormsBaseMetaData.
                    var metaDataObj = matter.MetaDataCollection.GetData<MatterMultipleFormsBaseMetaData>();
                    if (metaDataObj != null)
                    {
                        if (matter.MatterForms.Count > 0)
                        {
                            RpMatterFormList data = new RpMatterFormList(metaDataObj.SelectedClassifications, matter);
                            result.Add(data);
                        }
                    }
                }
            }
            return result;
        }

        private ClassificationItem GetClassificationItem(int id)
        {
            // The cache key combines the ClassificationItem type, a fixed prefix and the id. The
            // entry is created on a miss, with a lifetime argument of 60.
            string cacheKey = Singleton<JCCache>.Instance.ComputeKey(typeof(ClassificationItem), "MatterFormValidationReport" + id.ToString(), Context);
            return Singleton<JCCache>.Instance.AddOrGetExisting(cacheKey, 60, () => Singleton<ClassificationItemCreator>.Instance.Create(id, Context));
        }

        /// <summary>
        /// Reports no count for this builder.
        /// </summary>
        public override long GetCount() => 0;
        public override string DataName => "Data";

        #endregion
    }
}
