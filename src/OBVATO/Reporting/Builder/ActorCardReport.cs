/*
 * Builds the data for a per-person card report. FetchData first counts the matching actors, then
 * loads them page by page, fills in their addresses, classifications, emails, phones and
 * properties, and wraps each one in an RpActorCard. When ActorIds holds at least one id, both the
 * count and every page are limited to those ids. GetCount builds the same criterion, so its figure
 * uses the same filter as FetchData. Progress reporting and cancellation are both optional.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Comparers;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.Helper;
using OBVATO.Core.Filter;
using OBVATO.Core.JurisData;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Helpers;
using System.Collections.Generic;
using System.Threading;
namespace OBVATO.Reporting.Builder
{
    public class ActorCardReport : BaseReport, IReportBuilder
    {
        public ActorCardReport(Context context) : base(context)
        {
            this.Title = "Fiche d'une personne";
            this.SubTitle = "";
        }
        public override int GetReportSystemId()
        {
            return 11;
        }

        public override object FetchData(Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            if (progress != null)
            {
                progress.Reset(JCReportingStrings.TxtGeneratingReport);
                // The step label is the template's name when TemplateRef and its Name are set;
                // otherwise it falls back to the report title.
                progress.IncrementValue(null, TemplateRef != null && TemplateRef.Name != null ? TemplateRef.Name.Value : Title);
            }
            List<RpActorCard> data = new List<RpActorCard>();
            Criterion criterion = null;
            // A null or empty ActorIds leaves criterion null, so no id filter is applied.
            if (this.ActorIds != null && this.ActorIds.Length > 0)
            {
                criterion = new Criterion(BusinessEntity.Actor, StandardAttributes.Id, this.ActorIds, Criterion.Operators.In, null);
            }
            ActorCollection actors = new ActorCollection(this.Context);
            // This count sets both the progress maximum and the total that Paginate splits into
            // pages of 1000.
            long maxRow = actors.QueryCount(criterion);
            if (progress != null)
            {
                progress.Maximum = maxRow;
                progress.Value = 0;
            }
            foreach (Actor actor in EnumerableHelper.Paginate(maxRow, (offset, limit) =>
            {
                // Each page gets a new collection, so earlier pages are not carried along while
                // later ones load.
                actors = new ActorCollection(this.Context);
                // Sorting by Id gives a fixed order, so consecutive offset/limit pages line up.
                actors.SortDescriptor.Add(BusinessEntity.Actor, StandardAttributes.Id);
                actors.Load(criteria: criterion, offset: offset, limit: limit);
                // The related data is fetched for the whole page before any RpActorCard is built
                // from its actors.
                actors.FetchAddresses();
                actors.FetchClassifications();
                actors.FetchEmails();
                actors.FetchPhones();
                actors.FetchProperties();
                return actors;
            }, 1000))
            {
                data.Add(new RpActorCard(actor));
                if (progress != null)
                {
                    progress.Value++;
                }

                // Cancellation is checked after each actor is added, so a cancelled run returns
                // the cards built so far rather than throwing.
                if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                {
                    break;//On interrompt le processus
                }
            }
            return data;
        }

        public override long GetCount()
        {
            Criterion criterion = null;
            if (this.ActorIds != null && this.ActorIds.Length > 0)
            {
                criterion = new Criterion(BusinessEntity.Actor, StandardAttributes.Id, this.ActorIds, Criterion.Operators.In, null);
            }
            ActorCollection actors = new ActorCollection(this.Context);
            long count = actors.QueryCount(criterion);
            return count;
        }

        public override string DataName
        {
            get { return "Card"; }
        }
    }
}
