/*
 * Builds the rows of the authorized-advances report, which link invoices to trust withdrawals.
 * Rows are filtered by the invoice ids in ObjectIds when it is set, and otherwise by the
 * sub-ledger transaction date range. BTInvoiceTrustWithdrawal supplies the raw rows, and each row
 * becomes a report object holding its matter, its invoice transaction and, when present, its
 * withdrawal transaction.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools.Ledger;

namespace OBVATO.Reporting.Builder;

public class InvoiceTrustWithdrawalReport : BaseReport, IReportBuilder
{
    public InvoiceTrustWithdrawalReport( Context context) : base(context)
    {
        Title = "Avances autorisées";
        SubTitle = "";
    }

    public override int GetReportSystemId()
    {
        return 282;
    }

    public override ReportBuilderParams GetAvailableParams()
    {
        return base.GetAvailableParams();
    }

    public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
    {
        Dates.End ??= DateTime.Today;

        // Uses the date range as the subtitle only when none was given.
        if (string.IsNullOrEmpty(SubTitle))
        {
            SubTitle = GetDatesString();
        }
        // Trim drops the leading line break when the restrictions text is empty.
        SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(Context) + Environment.NewLine + SubTitle).Trim();
        var rpInvoiceTrustWithdrawals = new List<RpInvoiceTrustWithdrawal>();
        var globalCriteria = new OBVATO.Core.Filter.Criteria();
        // A non-null ObjectIds, even an empty one, replaces the date filter entirely.
        if (ObjectIds != null)
        {
            globalCriteria.Add(InvoiceTrustWithdrawalReportJoin.InvoiceId, ObjectIds.ToArray(), Criterion.Operators.In);
        }
        else
        {
            AddDateRangeCriteria(globalCriteria, IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date);
        }
        // An empty filter is passed on as null rather than as an empty criteria object.
        if (globalCriteria.IsEmpty) globalCriteria = null;
        var report = BTInvoiceTrustWithdrawal.GetInvoiceTrustWithdrawalReport(Context, additionalCriteria: globalCriteria);
        foreach (var it in report)
        {
            var rpItw = new RpInvoiceTrustWithdrawal()
            {
                IsActive = it.IsActive,
                IsUsed = it.WithdrawalId >= 0,
                Amount = it.Amount,
                Matter = RpMatterInfos.CreateWithCache(it.MatterId, Context),
                Invoice = new RpARJournalDetail(Singleton<OBVATO.Core.DataObjects.SubLedgerTransactionCreator>.Instance
                    .Create(it.InvoiceId, Context) as ClientTransaction),
            };
            // The withdrawal transaction is only created for a positive id.
            if (it.WithdrawalId > 0)
            {
                rpItw.Withrawal = new RpTrustTransaction(Singleton<OBVATO.Core.DataObjects.SubLedgerTransactionCreator>
                    .Instance.Create(it.WithdrawalId.Value, Context) as TrustTransaction);

            }
            rpInvoiceTrustWithdrawals.Add(rpItw);
        }
        return rpInvoiceTrustWithdrawals;
    }


    public override long GetCount()
    {
        // Always 0, whatever the filters.
        return 0;
    }

    public override string DataName => "ITW";

    /// <summary>
    /// Invoice ids to restrict the report to.
    /// </summary>
    public int[] ObjectIds { get; set; }
}
