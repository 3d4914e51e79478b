using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using System;

namespace OBVATO.Reporting
{
    public class RpMatterFullInfosWithStats : RpMatterFullInfos
    {
        #region Constructeurs

        public RpMatterFullInfosWithStats() { }

        public RpMatterFullInfosWithStats(Matter matter) : base(matter)
        {
            // Loads invoiced totals for the lifetime data by filtering the invoiced activity
            // aggregate on this matter's id with an equality criterion.
            Criteria crt = new Criteria();
            crt.Add(new Criterion(IndexedDataEntity.InvoicedActivity, IndexedActivityAttributes.MatterId, matter.Id, Criterion.Operators.Equal));

            InvoicedActivityAggregate invoicedActivityAggregate = new InvoicedActivityAggregate(matter.Context, false);
            invoicedActivityAggregate.Load(crt);

            // Hour_F is the billable time sum and Hour_NF the non-billable time sum; Outlay is the
            // outlay sum.
            this.Hour_F = invoicedActivityAggregate.SumTimeBillable;
            this.Hour_NF = invoicedActivityAggregate.SumTimeNonBillable;
            this.Outlay = invoicedActivityAggregate.SumOutlay;
            
            // Billable fees combine fixed and hourly amounts, so 500 fixed plus 1200 hourly gives
            // a Fee_F of 1700.
            this.Fee_F = invoicedActivityAggregate.SumFeeBillableFixed + invoicedActivityAggregate.SumFeeBillableHourly;
        }

        #endregion

        #region Propriétés

        public Decimal Hour_F { get; set; }

        public Decimal Hour_NF { get; set; }

        public Decimal Fee_F { get; set; }

        public Decimal Outlay { get; set; }
    }
    #endregion
}
