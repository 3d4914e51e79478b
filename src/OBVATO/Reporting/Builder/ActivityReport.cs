using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Classe de report pour les Activity
    /// </summary>
    public class ActivityReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Initialise le report
        /// </summary>
        /// <param name="context">Context avec possiblement un Matter de setter</param>
        public ActivityReport(Context context)
            : this(context, null)
        {
        }

        /// <summary>
        /// Initialise le report avec un context et possiblement avec un set d'Ids à extraire
        /// </summary>
        /// <param name="context">Context avec possiblement un Matter à setter</param>
        /// <param name="ids">Possiblement un set d'ids à extraire</param>
        public ActivityReport(Context context, IEnumerable<int> ids) : base(context)
        {
            // A null id set leaves ActivityIds null, so the report falls back to the case, date
            // range and activity filter criteria.
            if (ids != null)
                this.ActivityIds = ids.ToArray();

            Title = @"Liste des activités";
            SubTitle = "";
        }

        /// <summary>
        /// Set d'ids à extraire
        /// </summary>
        public int[] ActivityIds { get; set; }

        /// <summary>
        /// Retourne l'id du système pour les Activity dans la table ReportSystem
        /// </summary>
        public override int GetReportSystemId()
        {
            return 20;
        }

        /// <summary>
        /// Retourne que le report builder supporte les DateRange, Matter et ActivityFilter
        /// </summary>
        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams()
                | ReportBuilderParams.DateRange
                | ReportBuilderParams.MatterChoice;
        }

        /// <summary>
        /// Retourne les objets de paramètre à passer au sous process pour l'exécution à part
        /// </summary>
        public override ReportParams GetReportParams(Context context)
        {
            var reportParams = base.GetReportParams(context);
            // Empty id arrays are not passed on, so the subprocess builds the same fallback
            // criteria as a report with no ids.
            if (ActivityIds != null && ActivityIds.Any())
            {
                reportParams.Ids = ActivityIds;
            }
            if (MatterIds != null && MatterIds.Any())
            {
                reportParams.MatterIds = MatterIds;
            }
            return reportParams;
        }

        /// <summary>
        /// Met à jour les propriétés de l'objet avec les params pour l'exécution dans le CurrentProcess ou
        /// le SubProcess
        /// </summary>
        public override void SetReportParams(ReportParams reportParams)
        {
            base.SetReportParams(reportParams);
            // Ids are copied back only when present, so an empty set from the parameters never
            // overwrites ids already on the report.
            if (reportParams.Ids != null && reportParams.Ids.Any())
            {
                ActivityIds = reportParams.Ids;
            }
            if (reportParams.MatterIds != null && reportParams.MatterIds.Any())
            {
                MatterIds = reportParams.MatterIds;
            }
        }

        /// <summary>
        /// Va chercher les données pour le rapport selon les paramètres fournis
        /// </summary>
        /// <param name="progress">Instance de progress</param>
        /// <param name="cancellationToken">Token d'annulation</param>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            if (progress != null)
            {
                progress.Reset(JCReportingStrings.TxtGeneratingReport);
                progress.IncrementValue(null,
                /* Je ne pense pas que ça serait nécessaire que je le traduise, mais juste au cas */
                (TemplateRef != null && TemplateRef.Name != null) ? TemplateRef.Name.Value : Title);
            }

            // A subtitle that was already set is kept; only an empty one is replaced by the date
            // range text.
            if (String.IsNullOrEmpty(SubTitle))
            {
                SubTitle = GetDatesString();
            }

            var data = new RpActivityCollection();

            var activities = new OBVATO.Core.DataObjects.ActivityReport(Context);

            var criteria = GetReportCriteria();

            var count = activities.QueryCount(criteria);

            // With zero matching activities the pagination is skipped and an empty collection is
            // returned.
            if (count > 0)
            {
                if (progress != null)
                {
                    progress.Maximum = count;
                    progress.Value = 0;
                }

                /* J'utilise le paginate juste pour éviter d'avoir une synchronisation des data lors de la modification */
                var activityItems = EnumerableHelper.Paginate<Activity>(count,
                (offset, limit) =>
                {
                    // A new report object is built for every page so that each page queries from a
                    // fresh state instead of reusing the results of the previous page.
                    activities = new OBVATO.Core.DataObjects.ActivityReport(Context);

                    // Sorting by Id ascending keeps the page boundaries stable, so an activity is
                    // neither skipped nor repeated between two offsets.
                    activities.SortDescriptor.Add(
                        IndexedDataEntity.Activity,
                        StandardAttributes.Id,
                        SortOrder.Asc,
                        SortNullOptions.Default);

                    // On appelle Query juste pour utiliser l'offset et le limit
                    activities.Query(new Enum[] { StandardAttributes.Id }, criteria, (int)offset, (int)limit);

                    var acts = new ActivityCollection(Context);
                    // An empty page returns an empty collection without loading, since an In
                    // criterion with no ids would have nothing to match.
                    if (activities.Count > 0)
                    {

                        acts.Load(
                            new Criterion(
                                EventEntity.Activity,
                                StandardAttributes.Id,
                                activities.Select(x => x.Id).ToArray(),
                                Criterion.Operators.In),
                            0, 0);
                        /* Il semblerait qu'il n'y a aucun lazy loading d'objet (ce qui est probablement encore logique meme
                         * si ca charge beaucoup en memoire), alors que pour les Actor, on a le lazy loading sur les propriétés
                         * avant de faire l'access. Il faut donc paginer ici
                         */
                        acts.LoadAllDependencies();
                    }
                    return acts;

                },
                    10000
                );

                // Progress and cancellation are passed to AddMany, which enumerates the pages as
                // it adds them.
                data.AddMany(activityItems, progress, cancellationToken);
            }
            return data;
        }

        public override long GetCount()
        {
            // With explicit ids the count is their number, without a query, which can differ from
            // the real count if some ids match nothing.
            if (this.ActivityIds != null && this.ActivityIds.Length > 0)
            {
                return this.ActivityIds.Length;
            }
            else
            {
                var criteria = GetReportCriteria();
                var actRepo = new OBVATO.Core.DataObjects.ActivityReport(Context);
                return actRepo.QueryCount(criteria);
            }
        }

        public override string DataName { get => "Activities"; }

        private Criteria GetReportCriteria()
        {
            var criteria = new Criteria();

            // An explicit Criteria replaces everything else: the ids, case and date filters are
            // then ignored.
            if (Criteria != null)
            {
                criteria = Criteria;
            }
            else if (ActivityIds != null && ActivityIds.Any())
            {
                criteria.Add(new Criterion(
                   IndexedDataEntity.Activity,
                   StandardAttributes.Id,
                   ActivityIds,
                   Criterion.Operators.In
               ), Criteria.LogicalOperartors.And);
            }
            else
            {
                AddMatterCriteria(criteria, IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);

                AddDateRangeCriteria(criteria, IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime);

                // The additional activity criteria are added only on the fallback path, not when
                // ids or an explicit Criteria are used.
                criteria.Add(BTActivity.GetIndexedActitiyAdditionalCriteria(null, null, Context, null), Criteria.LogicalOperartors.And);
            }

            return criteria;
        }
    }
}
