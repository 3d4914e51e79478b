/*
 * Lists linked outlays for payments in the chosen period. FetchData selects supplier and external
 * payment sub-ledger transactions by type, date range and matter. It then loads the activities
 * whose source transaction is one of those payments and turns each into an RpLinkedOutlay.
 * Activities that CreateFromActivity cannot convert are dropped, and with no matching payments the
 * result is an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.Forms;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Security;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Reporting.Resources;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class APLinkedOutlayReport : BaseReport, IReportBuilder
    {
        public APLinkedOutlayReport(Context context)
            : base(context)
        {
            Title =  "";
        }

        public override int GetReportSystemId()
        {
            return 275;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Offers the date range on top of the base parameters, which AddDateRangeCriteria uses
            // in FetchData.
            return base.GetAvailableParams() | ReportBuilderParams.DateRange;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            var res = new List<RpLinkedOutlay>();

            // Puts the date range line ahead of any existing subtitle; Trim removes the blank line
            // when the subtitle was empty.
            SubTitle = (GetDatesString() + Environment.NewLine + SubTitle).Trim();

            var transCol = new SubLedgerTransactionCollection(Context);
            var transCrit = new Criteria();
            // The type criterion takes an array of both payment types, so a transaction of either
            // type matches.
            transCrit.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, new[] { SubLedgerTransactionType.SupplierPayment, SubLedgerTransactionType.ExternalPayment }, Criterion.Operators.EqualTo), Criteria.LogicalOperartors.And);
            AddDateRangeCriteria(transCrit, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate);
            AddMatterCriteria(transCrit, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);

            // Only ids are fetched at this stage; the transactions themselves are never loaded,
            // because they are needed only to link activities by SrcTransId.
            var transIds = transCol.GetIds(null, transCrit, true);
            // With no payment ids the activity query is skipped and the empty list is returned, so
            // the report never filters by an empty id array.
            if (transIds.Any())
            {
                var actCrit = new Criteria();
                actCrit.Add(new Criterion(EventEntity.Activity, ActivityAttributes.SrcTransId, transIds.ToArray(), Criterion.Operators.EqualTo), Criteria.LogicalOperartors.And);

                var actCol = new ActivityCollection(Context);
                actCol.Load(actCrit);

                foreach (var a in actCol)
                {
                    var item = RpLinkedOutlay.CreateFromActivity(a);
                    // CreateFromActivity can return null, and such activities produce no row.
                    if (item != null)
                        res.Add(item);
                }
            }

            return res;
        }

        public override long GetCount()
        {
            // detail report can be very very long
            return 0;
        }

        public override string DataName
        {
            get { return "Link"; }
        }
    }
}
