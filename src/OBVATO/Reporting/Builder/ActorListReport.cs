/*
 * Builds the rows of a people list report, limited to the actors in ActorIds when that array is
 * set. FetchData counts the matching actors, uses that count as the progress maximum, then has
 * EnumerableHelper.Paginate load them in pages of 1000. Each page is loaded with its addresses,
 * classifications, emails, phones and properties, and every actor is wrapped in an RpActorItem.
 * GetCount builds the same filter, so it counts the same set that FetchData loads.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Helpers;
using System.Collections.Generic;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Class de report pour les Actor
    /// </summary>
    public class ActorListReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Initialise un ActorReport
        /// </summary>
        /// <param name="context">Context avec possiblement un Matter de setter</param>
        public ActorListReport(Context context)
            : base(context)
        {
            Title = @"Liste de personnes";
            SubTitle = "";
        }

        /// <summary>
        /// Retourne l'id du système pour les Actor dans la table ReportSystem
        /// </summary>
        public override int GetReportSystemId()
        {
            return 10;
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

            var items = new List<RpActorItem>();

            // The filter is null when ActorIds is null or empty. The same object is used for the
            // count and for every page, so both see the same set of actors.
            var actorFilter = ActorIds != null && ActorIds.Length > 0 ? new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ActorIds, Criterion.Operators.In) : null;

            var actors = new ActorCollection(Context);

            // This count sets the progress maximum and is passed to Paginate as the total to walk
            // through.
            var count = actors.QueryCount(actorFilter);

            if (progress != null)
            {
                progress.Maximum = count;
                progress.Value = 0;
            }

            var actorItems = EnumerableHelper.Paginate<Actor>(count,
                (offset, limit) =>
                {
                    // Each page gets a new collection, so a page holds only its own rows and
                    // related data.
                    actors = new ActorCollection(Context);

                    // Sorting by Id ascending gives offset and limit a fixed order, so consecutive
                    // pages don't overlap or skip actors.
                    actors.SortDescriptor.Add(
                        BusinessEntity.Actor,
                        StandardAttributes.Id,
                        SortOrder.Asc,
                        SortNullOptions.Default);

                    actors.Load(actorFilter, offset, limit);

                    // Related data is fetched for the whole page before it is returned, before
                    // RpActorItem reads it.
                    actors.FetchAddresses();
                    actors.FetchClassifications();
                    actors.FetchEmails();
                    actors.FetchPhones();
                    actors.FetchProperties();

                    return actors;

                },
                    1000
                );

            foreach (var actor in actorItems)
            {
                items.Add(new RpActorItem(actor));

                if (progress != null)
                {
                    progress.Value++;
                }

                // Cancellation is checked after each actor is added. A cancelled run returns the
                // items built so far instead of throwing.
                if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                {
                    break;
                }
            }

            return items;
        }

        public override long GetCount()
        {
            var actorFilter = ActorIds != null && ActorIds.Length > 0 ? new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ActorIds, Criterion.Operators.In) : null;

            var actors = new ActorCollection(Context);

            return actors.QueryCount(actorFilter);
        }

        public override string DataName { get => "Actors"; }
    }
}
