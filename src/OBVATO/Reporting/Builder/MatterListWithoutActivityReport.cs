/*
 * Lists open matters while leaving out those returned by an id lookup on non-billable activity,
 * either for an explicit set of matter ids or for the default matter preset. GetCriteria picks the
 * base filter and passes it to AddReportCriteria, which narrows it. FetchData and GetCount both
 * use this same filter, so the progress maximum matches what is enumerated. FetchData loads
 * matters in sorted pages of up to 1000, fills in their classifications, intervenors, relations,
 * metadata and notes, and returns one entry per matter with its last activity date.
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

    public class MatterListWithoutActivityReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// With no ids, GetCriteria falls back to the preset matter criteria.
        /// </summary>
        public MatterListWithoutActivityReport(Context context)
            : this(context, null)
        {}

        public MatterListWithoutActivityReport(Context context, IEnumerable<int> ids)
            : base(context)
        {
            // A null sequence leaves MatterIds unset; an empty one is stored but GetCriteria
            // treats it the same as none.
            if (ids != null) MatterIds = ids.ToArray();
            Title = JCReportingStrings.MatterListWithoutActivities;
            SubTitle = "";
        }

        public override int GetReportSystemId() => 37;

        public override OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams()
                   | ReportBuilderParams.MatterChoice;
        }


        /// <summary>
        /// filterCriteria doit contenir un filtre seulement sur la table IndexedMatter.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public static Criteria AddReportCriteria(Context context, Criteria filter = null)
        {
            if (filter == null)
            {
                filter = new Criteria();
            }

            filter.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.End, null, Criterion.Operators.IsNull));
            var activityCriteria = new Criteria();
            // Criterion on Activity with IsFacturable equal to false, joined with the matter
            // filter so the lookup only considers matters the filter already admits.
            activityCriteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.IsFacturable, false));

            activityCriteria = BTCriteria.JoinCriteria(filter, activityCriteria) as Criteria;

            var matterWithoutActivityReport = new MatterWithoutActivityReport(context);
            // Collects the Matter Id values matching the joined matter-and-activity criteria.
            var ids = matterWithoutActivityReport.GetIds(IndexedDataEntity.Matter,
                                                         StandardAttributes.Id, 
                                                         null, 
                                                         activityCriteria,
                                                         true);
            var filterOnDossier = new Criteria();
            // With no ids found, no exclusion is added and the result is just the filter with the
            // End IsNull condition.
            if (ids.Count > 0)
            {
                // Removes every matter found by the lookup from the final filter.
                filterOnDossier.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.NotIn));
            }

            return BTCriteria.JoinCriteria(filter, filterOnDossier) as Criteria;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = new CancellationToken?())
        {
            // The progress label uses the template name when one is set, otherwise the report
            // title.
            if (progress != null)
            {
                progress.Reset(JCReportingStrings.TxtGeneratingReport);
                progress.IncrementValue(null, TemplateRef != null &&
                                              TemplateRef.Name != null
                                                  ? TemplateRef.Name.Value
                                                  : Title);
            }

            var result = new List<RpMatterInfos>();
            var filter = GetCriteria();
            var matterWithoutActivityReport = new MatterWithoutActivityReport(Context);
            // The total count sizes the progress bar and drives pagination, so it must use the
            // same filter as the page loads.
            var itemsCount = matterWithoutActivityReport.QueryCount(filter);
            if (progress != null)
            {
                progress.Maximum = itemsCount;
                progress.Value = 0;
            }

            // Each page gets a fresh report object; sorting by matter Id keeps the order stable so
            // successive offset and limit windows neither skip nor repeat rows. The offset and
            // limit are cast to int for Load.
            var reportCollection = EnumerableHelper.Paginate(itemsCount, (offset, limit) =>
            {
                matterWithoutActivityReport = new MatterWithoutActivityReport(Context);
                matterWithoutActivityReport.SortDescriptor.Add(IndexedDataEntity.Matter, StandardAttributes.Id);
                matterWithoutActivityReport.Load(filter, (int)offset, (int)limit);
                // Loads the matter objects for this page's rows; everything below is attached to
                // them before the page is returned.
                var matters = matterWithoutActivityReport.LoadMatters();
               
                // Classification chain: load the links, then their items, then the items'
                // definitions, and assign back upward (definitions into items, items into links,
                // links into matters).
                var reportClassificationItemLinkCollection = matters.LoadRelatedClassifications();
                var reportClassificationItemCollection =
                    reportClassificationItemLinkCollection.LoadRelatedClassificationItems();
                reportClassificationItemCollection.AssignClassificationDefs(
                    reportClassificationItemCollection.LoadRelatedClassificationDefs());
                reportClassificationItemLinkCollection.AssignClassificationItems(reportClassificationItemCollection);
                matters.AssignClassifications(reportClassificationItemLinkCollection);

                // Intervenors get their actors, then the same classification chain as the matters.
                var intervenors = matters.LoadRelatedIntervenors();
                intervenors.AssignActors(intervenors.LoadRelatedActors());
                reportClassificationItemLinkCollection = intervenors.LoadRelatedClassifications();
                reportClassificationItemCollection =
                    reportClassificationItemLinkCollection.LoadRelatedClassificationItems();
                reportClassificationItemCollection.AssignClassificationDefs(
                    reportClassificationItemCollection.LoadRelatedClassificationDefs());
                reportClassificationItemLinkCollection.AssignClassificationItems(reportClassificationItemCollection);
                intervenors.AssignClassifications(reportClassificationItemLinkCollection);

                // Relations of the intervenors get their actors and classifications, and are
                // assigned to the intervenors before the intervenors are attached to the matters.
                IntervenorRelationCollection relations = intervenors.LoadRelatedRelations();
                relations.AssignActors(relations.LoadRelatedActors());
                reportClassificationItemLinkCollection = relations.LoadRelatedClassifications();
                reportClassificationItemCollection =
                    reportClassificationItemLinkCollection.LoadRelatedClassificationItems();
                reportClassificationItemCollection.AssignClassificationDefs(
                    reportClassificationItemCollection.LoadRelatedClassificationDefs());
                reportClassificationItemLinkCollection.AssignClassificationItems(reportClassificationItemCollection);
                relations.AssignClassifications(reportClassificationItemLinkCollection);
                intervenors.AssignRelations(relations);
                
                matters.AssignIntervenors(intervenors);


                var reportMetadataCollection = matters.LoadRelatedMetaDatas();
                matters.AssignMetaDatas(reportMetadataCollection);

                var reportNoteCollection = matters.LoadRelatedNotes();
                matters.AssignNotes(reportNoteCollection);

                // Hands the fully populated matters back to the page so each row exposes MatterRef
                // with its related data.
                matterWithoutActivityReport.AssignMatters(matters);

                return matterWithoutActivityReport;
            }, 1000);

            foreach (var reportItem in reportCollection)
            {
                // Each row becomes a matter-info entry carrying the row's last activity date.
                result.Add(new RpMatterInfosWithLastActivity(reportItem.MatterRef) {LastActivity = reportItem.LastActivityDate});
                if (progress != null)
                {
                    progress.Value++;
                }

                // Cancellation is checked after the current item is added and counted, so a
                // cancelled run returns the items gathered so far.
                if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                {
                    break;
                }
            }
            return result;
        }

        private ICriteria GetCriteria()
        {
            var criteria = new Criteria();

            // Explicit ids take precedence; the preset criteria are used only when no non-empty id
            // set was given.
            if (MatterIds != null && MatterIds.Any())
            {
                criteria.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, MatterIds,
                                          Criterion.Operators.In));
            }
            else
            {
                var presetsCriteria = BTMatter.BuildIndexedMatterPresetCriteria(null, true, Context, true);
                criteria.Add(BTMatter.BuildMatterReportCriteria(Context,
                                                                null, null,
                                                                presetsCriteria));
            }

            // Every path goes through AddReportCriteria, so the open-matter and activity exclusion
            // rules apply to both explicit ids and presets.
            return AddReportCriteria(Context, criteria);
        }

        public override long GetCount()
        {
            // Uses the same criteria as FetchData so the reported count matches what FetchData
            // enumerates.
            var filter = GetCriteria();
            var matterWithoutActivityReport = new MatterWithoutActivityReport(Context);
            return matterWithoutActivityReport.QueryCount(filter);
        }

        public override string DataName
        {
            get { return "Matters"; }
        }
    }
}
