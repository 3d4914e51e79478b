/*
 * Builds the client list for a report, optionally limited to the ids in ClientIds. FetchData
 * counts the matching indexed clients and sets the progress range from that count. It then loads
 * them page by page in ID order through EnumerableHelper.Paginate and wraps each one in an
 * RpClientItem, stopping early on cancellation. GetCount applies the same filter and returns only
 * the count.
 */
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Provides the specialized capability for building a
    /// ClientListReport.
    /// </summary>
    public class ClientListReport : BaseReport, IReportBuilder
    {
        public ClientListReport(Context context)
            : base(context)
        {
            Title = "Liste de clients";
            SubTitle = "";
        }

        /// <summary>
        /// Constant identifier, distinct from the ones returned by the other builders here.
        /// </summary>
        public override int GetReportSystemId()
        {
            return 12;
        }

        /// <summary>
        /// Null or empty both mean no id filter: either way the criterion stays null.
        /// </summary>
        public int[] ClientIds { get; set; }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            if (progress != null)
            {
                progress.Reset(JCReportingStrings.TxtGeneratingReport);
                // Uses the template name as the caption when a named template is set, otherwise
                // Title.
                progress.IncrementValue(null, TemplateRef?.Name != null ? TemplateRef?.Name.Value : Title);
            }

            List<RpClientItem> l_List = new List<RpClientItem>();
            Criterion a_Crit = null;
            if (ClientIds != null && ClientIds.Length > 0)
                a_Crit = new Criterion(IndexedDataEntity.Client, StandardAttributes.ID, ClientIds, Criterion.Operators.IN, null);

            IndexedClientCollection a_Source = new IndexedClientCollection(Context);
            // Counted once up front to bound the pagination and the progress maximum.
            long li_Count = a_Source.QueryCount(a_Crit);
            if (progress != null)
            {
                progress.Maximum = li_Count;
                progress.Value = 0;
            }

            var x_Source = EnumerableHelper.Paginate(li_Count, 
                                                    (offset, limit) =>
                                                    {
                                                        // A new collection per page, sorted by ascending ID,
                                                        // keeps the offset and limit windows consistent
                                                        // across loads.
                                                        a_Source = new IndexedClientCollection(Context);
                                                        a_Source.SortDescriptor.Add(IndexedDataEntity.Client,
                                                                                 StandardAttributes.ID,
                                                                                 SortOrder.ASCENDING);
                                                        a_Source.Load(a_Crit, offset, limit);

                                                        return a_Source;
                                                    });
            // The loop variable is typed IndexedClient, so each paged element is cast to that
            // type.
            foreach (IndexedClient a_Item in x_Source)
            {
                l_List.Add(new RpClientItem(a_Item));
                if (progress != null)
                    progress.Value = progress.Value + 1;
                // Checked after the item is added and progress advanced, so cancelling returns the
                // partial list rather than throwing.
                if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                    break;
            }

            return l_List;
        }

        public override long GetCount()
        {
            // Same criterion as FetchData, so the two agree on how many clients match.
            Criterion a_Crit = null;
            if (ClientIds != null && ClientIds.Length > 0)
                a_Crit = new Criterion(IndexedDataEntity.Client, StandardAttributes.ID, ClientIds, Criterion.Operators.IN, null);

            IndexedClientCollection a_Source = new IndexedClientCollection(Context);
            return a_Source.QueryCount(a_Crit);
        }

        public override string DataName
        {
            get
            {
                return "Clients";
            }
        }
    }
}
