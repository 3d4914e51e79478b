/*
 * Lists matters whose latest form dates fall within the chosen dates and that carry
 * MatterMultipleFormsBaseMetaData with at least one form. Matter ids come from the index, filtered
 * by the date range and by excluded matter types, then narrowed to the ids that have that
 * metadata. The matching matters are loaded, and each one still holding the metadata and a form
 * gives one RpMatterFormList.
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
    public class MatterActiveFormListReport : BaseReport, IReportBuilder
    {
        #region Constructor
        public MatterActiveFormListReport(Context context) : base(context)
        {
            Title = "Title";
            SubTitle = "";
        }
        #endregion

        #region ReportBuilder Overrides및GridReport
        public override int GetReportSystemId()
        {
            return 404;

        }
        /// <summary>
        /// Adds the end-date parameter to the base parameters.
        /// </summary>
        public override ReportBuilderParams GetAvailableParams() => base.GetAvailableParams() | ReportBuilderParams.DateEnd;

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            List<RpMatterFormList> result = new List<RpMatterFormList>();
            IndexedMatterCollection col = new IndexedMatterCollection(Context);
            // The range filter spans both the latest form start date and the latest form end date
            // attributes, bounded by the report dates.
            MultiDateRangeFilter filter = new MultiDateRangeFilter(
                "",
                "",
                IndexedDataEntity.Matter,
                IndexedMatterAttributes.IM_LatestFormStartDate,
                IndexedMatterAttributes.IM_LatestFormEndDate);
            filter.Min = Dates.Start;
            filter.Max = Dates.End;
            var dateCrit = filter.ToCriteria();

            // Leaves out matters whose type is one of the listed type ids.
            var openedMatterCrit = BTMatter.BuildIndexedMatterExcludeTypeCriteria(null, Context, new int[] { 18, 14, 23, 16 });
            var finCrit = BTCriteria.JoinCriteria(dateCrit, openedMatterCrit);
            var ids = col.GetIds(null, finCrit, true);
            var metaData = new MetaDataCollection(Context);
            var metadataCrit = new Criteria();
            metadataCrit.Add(new Criterion(BusinessEntity.MetaData, MetaDataAttributes.MetaDataObject, "MatterMultipleFormsBaseMetaData", Criterion.Operators.Like));
            // Gets the ObjectId of every metadata record whose object name matches the metadata
            // class name.
            var metaDataIds = metaData.GetIds(MetaDataAttributes.ObjectId, metadataCrit, true);
            // The intersection applies only when both lists are non-empty. When no metadata ids
            // are found, the date-filtered ids pass through, and the per-matter metadata check
            // below still drops matters without it.
            if (metaDataIds != null && metaDataIds.Any() && ids != null && ids.Any())
                ids = ids.Intersect(metaDataIds).ToList();
            if (ids != null && ids.Any())
            {
                var matterCol = new MatterCollection(Context);
                matterCol.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In));
                foreach (Matter matter in matterCol)
                {
                    // Matters without the metadata, or without any form, produce no row.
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
