/*
 * Builds a summary journal of supplier sub-ledger transactions. FetchData filters the sub-ledger
 * by supplier transaction type, by the report's date range and by the matter criteria from
 * AddMatterCriteria, then wraps each SupplierTransaction, ordered by Id, in an RpAPJournal row.
 * The constructors set Dates, which FetchData uses for both the filter and the default subtitle.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class APJournalSummaryReport : BaseReport, IReportBuilder
    {
        public APJournalSummaryReport(Context context)
            : this(context, null)
        {
        }

        public APJournalSummaryReport(Context context, DateRange range)
            : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            this.Dates = range;
            this.Title = "Journal sommaire";
            this.SubTitle = "";
        }
        #region IReportBuilder Members

        public override int GetReportSystemId()
        {
            return 252;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams() | ReportBuilderParams.DateRange;
        }

        public override object FetchData(IJCProgress progress = default, CancellationToken? cancellationToken = default)
        {
            // The subtitle is filled from the dates only when it is empty, so a subtitle set
            // before FetchData is kept. The constructor sets it to "", so the first fetch fills
            // it.
            if (string.IsNullOrEmpty(this.SubTitle))
                this.SubTitle = GetDatesString();

            List<RpAPJournal> journal = new List<RpAPJournal>();
            SubLedgerTransactionCollection transactions = new SubLedgerTransactionCollection(this.Context);
            Criteria filter = new Criteria();
            filter.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, BTSubLedgerTransaction.SupplierTransactionTypes, Criterion.Operators.In, null), Criteria.LogicalOperartors.And);
            BTCriteria.AddDateRangeCriteria(filter, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, Dates);
            AddMatterCriteria(filter, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);
            transactions.Load(filter, 0, 0);
            // OfType skips any loaded transaction that is not a SupplierTransaction. Sorting by Id
            // gives the rows a fixed order.
            foreach (SupplierTransaction suppTran in transactions.OfType<SupplierTransaction>().OrderBy(x => x.Id))
                journal.Add(new RpAPJournal(suppTran));
            return journal;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName => "Transactions";

        #endregion
    }
}
