/*
 * Builds report data for the latest supplier-payment sub-ledger batch with undefined mode that is
 * not voided. FetchData finds that batch, adds each linked transaction to the report, sums their
 * absolute pay amounts, and takes the report number from the first GL transaction that references
 * the batch. The result is cached in DataRef, which a constructor can also preset. When DataRef is
 * set, FetchData returns it without running any query.
 */
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using System;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class APBatchPPAReport : BaseReport, IReportBuilder
    {
        public APBatchPPAReport(Context context) : base(context)
        {
        }

        /// <summary>
        /// Supplying data here makes FetchData return this object unchanged, so none of the ledger
        /// queries run.
        /// </summary>
        public APBatchPPAReport(RpBatchPPA data, Context context) : base(context)
        {
            this.DataRef = data;
        }

        public override int GetReportSystemId()
        {
            return 281;
        }

        /// <summary>
        /// Holds the report data. Once it is set, by the constructor or by the first FetchData
        /// call, every later call returns this same object.
        /// </summary>
        private RpBatchPPA DataRef { get; set; }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            if (this.DataRef != null) return this.DataRef;
            // DataRef is assigned before the query runs. If no batch matches, later calls
            // therefore return this empty object instead of querying again.
            this.DataRef = new RpBatchPPA();

            SubLedgerTransactionCollection ppaCol = new SubLedgerTransactionCollection(this.Context);
            var crit = new Criteria();
            crit.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.SupplierPayment));
            crit.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransMode, SubLedgerTransactionMode.Undefined));
            // A batch not voided has its flag false or null; the OR group is ANDed as one unit.
            var notVoided = new Criteria();
            notVoided.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.Voided, false), Criteria.LogicalOperartors.And);
            notVoided.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.Voided, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
            crit.Add(notVoided);
            // Sorting by Id in descending order with MaxCount 1 keeps only the matching batch with
            // the highest Id.
            ppaCol.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, SortOrder.Descending);
            ppaCol.MaxCount = 1;
            ppaCol.Load(crit);

            // With no matching batch, the report keeps the default values of a new RpBatchPPA.
            if (ppaCol.Count == 1)
            {
                var lastBathPpa = ppaCol.First();

                foreach (SubLedgerTransaction ppa in BTSubLedgerTransaction.GetLinkedTransactions(lastBathPpa))
                {
                    this.DataRef.PPA.Add(new RpMatterBatchPPA(ppa, this.Context));
                    // Math.Abs adds every amount as positive whatever its sign. For example, pay
                    // amounts -100 and 250 give a total of 350.
                    this.DataRef.TotalAmount += Math.Abs(ppa.TotalPayAmount);
                }

                GLTransactionCollection tranCol = new GLTransactionCollection(this.Context);
                // Loads the GL transactions whose RefObjectId equals the batch Id. Only the first
                // one found supplies the report number.
                tranCol.Load(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.RefObjectId, lastBathPpa.Id));

                // If no GL transaction references the batch, Number stays unset while CreationDate
                // is still filled in.
                if (tranCol.Any())
                {
                    this.DataRef.Number = tranCol.First().Reference;
                }
                this.DataRef.CreationDate = lastBathPpa.CreatedOn;
            }
            return this.DataRef;
        }

        public override long GetCount()
        {
            // Returns 0 whatever FetchData loads.
            return 0;
        }

        public override string DataName
        {
            get
            {
                return "Data";
            }
        }
    }
}
