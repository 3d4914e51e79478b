/*
 * Builds the rows of a matter list report. GetCriteria turns the optional matter ids and office
 * ids into In conditions; FetchData counts the matching matters, loads them page by page with
 * their classifications, intervenors and metadata, and wraps each one in an RpMatterFullInfos row.
 * GetCount uses the same criteria, so its number matches the count that FetchData uses for the
 * progress maximum. The id filter comes from the constructor or from MatterIds set before
 * FetchData runs, and InfoBureauIds is read each time criteria are built.
 */
namespace OBVATO.Reporting.Builder
{
    using Core;
    using Core.BusinessTools;
    using Core.DataObjects;
    using Core.DocGenerator.BusinessTools;
    using Core.Filter;
    using Core.Types;
    using Reporting.Resources;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Utilities.Helpers;

    /// <summary>
    /// Lists all matters matching optional id and office filters, each with full info.
    /// </summary>
    public class MatterListReport : BaseReport, IReportBuilder
    {
        public MatterListReport(Context context)
            : this(context, null)
        { }

        /// <summary>
        /// The ids are copied into an array here, so later changes to the passed sequence do not
        /// affect the filter. A null sequence leaves MatterIds untouched.
        /// </summary>
        public MatterListReport(Context context, IEnumerable<int> ids)
            : base(context)
        {
            if (ids != null) MatterIds = ids.ToArray();
            Title = "Liste de dossiers";
            SubTitle = "";
        }

        public override int GetReportSystemId() => 30;

        public override OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams GetAvailableParams()
        {
            // Adds a matter selection to the base parameters but no date range, so Dates never
            // reaches the criteria of this report.
            return base.GetAvailableParams()
                   | ReportBuilderParams.MatterChoice;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = new CancellationToken?())
        {
            // Progress is optional, and each use of it is guarded, so passing null only skips the
            // reporting.
            if (progress != null)
            {
                progress.Reset(JCReportingStrings.TxtGeneratingReport);
                // The step label is the template's name when a template with a name is set, and
                // the report title otherwise.
                progress.IncrementValue(null, TemplateRef != null &&
                                              TemplateRef.Name != null
                                                  ? TemplateRef.Name.Value
                                                  : Title);
            }

            var result = new List<RpMatterInfos>();
            // This collection is used only for the count; each page below replaces it with a new
            // one.
            var matters = new MatterCollection(Context);
            var criteria = GetCriteria();
            // The count decides how many matters Paginate requests and becomes the progress
            // maximum.
            var itemsCount = matters.QueryCount(criteria);
            if (progress != null)
            {
                progress.Maximum = itemsCount;
                progress.Value = 0;
            }
            // Pages of 1000 each get a fresh sorted collection so loaded related data is per page
            // and page order stays stable.
            var report = EnumerableHelper.Paginate(itemsCount, (offset, limit) =>
                                                 {
                                                     matters = new MatterCollection(Context);
                                                     matters.SortDescriptor.Add(MatterEntity.Matter, StandardAttributes.Id);
                                                     // The lambda gets its offset and limit from
                                                     // Paginate, and the matter id sort set just above
                                                     // fixes which rows fall in each page.
                                                     matters.Load(criteria, offset, limit);
                                                     var reportClassificationItemLinkCollection =
                                                         matters.LoadRelatedClassifications();
                                                     var reportClassificationItemCollection =
                                                         reportClassificationItemLinkCollection.
                                                             LoadRelatedClassificationItems();
                                                     var reportClassificationDefCollection =
                                                         reportClassificationItemCollection.
                                                             LoadRelatedClassificationDefs();
                                                     // Definitions go to items, items to links, links to
                                                     // matters in that order so each attachment sees
                                                     // complete children.
                                                     reportClassificationItemCollection.
                                                         AssignClassificationDefs(
                                                             reportClassificationDefCollection);
                                                     reportClassificationItemLinkCollection.
                                                         AssignClassificationItems(
                                                             reportClassificationItemCollection);
                                                     matters.AssignClassifications(
                                                         reportClassificationItemLinkCollection);

                                                     // Intervenors are loaded only for the matters of
                                                     // this page and attached to them once their
                                                     // classifications have been assigned.
                                                     var intervenors =
                                                         matters.LoadRelatedIntervenors();
                                                     // Intervenor classifications are assigned from the
                                                     // links alone, without items or definitions.
                                                     reportClassificationItemLinkCollection =
                                                         intervenors.LoadRelatedClassifications();
                                                     intervenors.AssignClassifications(
                                                         reportClassificationItemLinkCollection);
                                                     matters.AssignIntervenors(intervenors);

                                                     // Metadata is loaded and attached last, after
                                                     // classifications and intervenors, and then the
                                                     // filled page is returned to Paginate.
                                                     var reportMetadataCollection =
                                                         matters.LoadRelatedMetaDatas();
                                                     matters.AssignMetaDatas(reportMetadataCollection);
                                                     return matters;
                                                 }, 1000);
            foreach (var matter in report)
            {
                // Each matter becomes a full-info row, which the list holds under the base row
                // type RpMatterInfos.
                result.Add(new RpMatterFullInfos(matter));
                if (progress != null)
                {
                    progress.Value++;
                }

                // Cancellation is checked after each row; rows already built are returned.
                if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                {
                    break;
                }
            }
            // If cancellation was requested, this list holds only the rows built before the break.
            return result;
        }

        /// <summary>
        /// Null or empty id arrays add no condition, so with neither set every matter is listed.
        /// </summary>
        private ICriteria GetCriteria()
        {
            var criteria = new Criteria();

            if (MatterIds != null && MatterIds.Length > 0)
            {
                // The ids are matched against the MatterInfo id with an In operator. With both id
                // and office filters set, both conditions are added to one Criteria with no
                // operator given.
                criteria.Add(new Criterion(MatterEntity.MatterInfo, StandardAttributes.Id, MatterIds,
                                          Criterion.Operators.In));
            }

            if (InfoBureauIds != null && InfoBureauIds.Length > 0)
            {
                // The office ids are matched against InfoBureauId on the same MatterInfo entity,
                // for example ids {3, 7} keep only matters of those two offices.
                criteria.Add(new Criterion(MatterEntity.MatterInfo, MatterAttributes.InfoBureauId, InfoBureauIds,
                                          Criterion.Operators.In));
            }

            return criteria;
        }

        /// <summary>
        /// Builds the criteria again the same way as FetchData does and returns only the query
        /// count, without loading any matters.
        /// </summary>
        public override long GetCount()
        {
            var matters = new MatterCollection(Context);
            var matterCriteria = GetCriteria();
            return matters.QueryCount(matterCriteria);
        }

        public override string DataName
        {
            get { return "Matters"; }
        }
    }
}
