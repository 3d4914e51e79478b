/*
 * Builds a batch invoicing report from the invoice-type sub-ledger transaction with the highest
 * Id. FetchData loads that one transaction, deserializes the client invoice JSON stored on it, and
 * wraps it in a single RpInvoiceBatch kept in the lazily created Data list, which it then returns.
 * Once Data holds an entry, later calls return it without reloading.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.ReportData;
using OBVATO.Core.Types;
using OBVATO.Utilities.Helpers;
using Newtonsoft.Json;

namespace OBVATO.Reporting.Builder
{
    public class ARInvoiceBatchReport : BaseReport, IReportBuilder
    {
        #region Utilities code
        public ARInvoiceBatchReport(Context context) : this(context, null)
        {           
        }

        /// <summary>
        /// The range is stored in Dates; the one-argument constructor passes null here.
        /// </summary>
        public ARInvoiceBatchReport(Context context, DateRange range) : base(context)
        {
            Dates = range;
            Title = "Facturation en lot";
            SubTitle = "";
        }

        public override int GetReportSystemId()
        { return 273; }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }
        #endregion

        #region ***** Data Load Code *****

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {         
            SubTitle = "";
            // Loading is skipped when Data already has entries, so repeated calls reuse the first
            // result.
            if (!Data.Any())
            {
                SubLedgerTransactionCollection list = new SubLedgerTransactionCollection(Context);
                // Sorting by Id descending with MaxCount 1 loads only the highest-Id invoice
                // transaction.
                list.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, SortOrder.Descending);
                list.MaxCount = 1;
                list.Load(
                   new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType,
                       SubLedgerTransactionType.Invoice));
                // If that transaction is not a ClientTransaction, e is null and Data stays empty.
                var e = list.OfType<ClientTransaction>().FirstOrDefault();
                if (e?.Invoice?.ReportData != null)
                {
                    // ReportData holds the invoice as JSON; a null deserialization result adds
                    // nothing to Data.
                    RpClientInvoice invoice = JsonConvert.DeserializeObject<RpClientInvoice>(e.Invoice.ReportData);
                    if (invoice != null)
                    {
                        var rep = new RpInvoiceBatch(invoice, null);
                        Data.Add(rep);
                    }
                }
            }
            return Data;
        }

        /// <summary>
        /// Returns 0 regardless of how many entries Data holds.
        /// </summary>
        public override long GetCount()
        {
            return 0;
        }
        #endregion

        public override string DataName
        {
            get { return "Invoice"; }
        }
        private List<RpInvoiceBatch> m_Data;
        public List<RpInvoiceBatch> Data
        {
            // Created on first access, so Data is never null.
            get { if (m_Data == null) m_Data = new List<RpInvoiceBatch>(); return m_Data; }
        }

    }
}
