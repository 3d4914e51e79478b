/*
 * Lists outlays linked to supplier purchases recorded within the selected dates. The ids of the
 * matching sub-ledger transactions are fetched first; activities whose source transaction is one
 * of those ids, limited to the chosen matters, are then loaded. Each activity becomes an
 * RpLinkedOutlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.Patterns;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;


namespace OBVATO.Reporting.Builder
{
    public class ARLinkedOutlayReport : BaseReport, IReportBuilder
    {
        //
        // Construteur
        //
        public ARLinkedOutlayReport(Context context) : base(context)
        {
            // The title starts empty and is not set anywhere else in this class.
            this.Title = "";
        }
        

        //
        // Interface impl.
        //
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARLinkedOutlay;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var outlays = new List<RpLinkedOutlay>();
            // The dates line goes above any existing subtitle; Trim removes the extra line break
            // when that subtitle is empty.
            SubTitle = (GetDatesString() + Environment.NewLine + SubTitle).Trim();
            var transCollection = new SubLedgerTransactionCollection(Context);
            var criteria = new Criteria();
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType,
                new[] { SubLedgerTransactionType.SupplierPurchase, SubLedgerTransactionType.SupplierPurchase }, Criterion.Operators.IN), Criteria.LogicalOperartors.And);
            // The date range is applied to the sub-ledger transaction date, so it limits which
            // purchases count, not which activities.
            AddDateRangeCriteria(criteria, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate);
            var ids = transCollection.GetIds(null, criteria);
            // With no matching purchase ids no activity query runs and an empty list is returned.
            if (ids.Any())
            {
                criteria = new Criteria();
                AddMatterCriteria(criteria, EventEntity.Activity, ActivityAttributes.MatterId);
                // Activities are tied back to the purchases through their source transaction id,
                // combined with AND with the matter filter added just above.
                criteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.SrcTransId, ids.ToArray(), Criterion.Operators.IN), Criteria.LogicalOperartors.And);
                var activities = new ActivityCollection(Context);
                activities.Load(criteria);
                foreach (var activity in activities)
                {
                    // CreateFromActivity can return null; such activities are left out of the
                    // list.
                    var item = RpLinkedOutlay.CreateFromActivity(activity);
                    if (item != null)
                        outlays.Add(item);
                }
            }
            return outlays;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName
        {
            get { return "Link"; }
        }
    }
}
