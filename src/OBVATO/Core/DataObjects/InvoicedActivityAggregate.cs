/*
 * Holds aggregated totals for invoiced activity (quantity, outlay, hourly and fixed billable fees,
 * and billable, non-billable and PB time), each read from the attribute collection and cast to
 * decimal. The data-access object is built from two switches. One is whether only invoiced
 * activity counts, which is set in the constructor but can be changed later. The other is whether
 * matter restriction criteria from the invoiced activity report are applied. Changing the report
 * type drops the current data-access instance.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class InvoicedActivityAggregate : AggregateObject
    {
        private InvoicedActivityViewType m_Type;
        private DateTime? m_LimitDate;

        public InvoicedActivityAggregate(Context context, bool invoicedOnly) : base(context)
        {
            IsInvoicedOnlyReport = invoicedOnly;
        }

        public bool ApplyMatterRestriction { get; set; }

        public InvoicedActivityViewType ReportType 
        {
            get => m_Type;
            set
            {
                // The instance is cleared only when the type really changes, so assigning the same
                // type keeps the existing data-access object.
                if (m_Type != value)
                {
                    m_Type = value;
                    DataAccessInstance = null;
                }
            } 
        }

        public bool IsInvoicedOnlyReport { get; set; }

        public decimal SumQuantity => Attributes[InvoicedActivityAggregateAttributes.SumQuantity].CastTo<decimal>();
        public decimal SumOutlay => Attributes[InvoicedActivityAggregateAttributes.SumOutlay].CastTo<decimal>();
        public decimal SumFeeBillableHourly => Attributes[InvoicedActivityAggregateAttributes.SumFeeBillableHourly].CastTo<decimal>();
        public decimal SumFeeBillableFixed => Attributes[InvoicedActivityAggregateAttributes.SumFeeBillableFixed].CastTo<decimal>();
        public decimal SumTimeBillable => Attributes[InvoicedActivityAggregateAttributes.SumTimeBillable].CastTo<decimal>();
        public decimal SumTimeNonBillable => Attributes[InvoicedActivityAggregateAttributes.SumTimeNonBillable].CastTo<decimal>();
        public decimal SumTimePB => Attributes[InvoicedActivityAggregateAttributes.SumTimePB].CastTo<decimal>();

        protected override DataAccessAggregation GetDAInstance()
        {
            // IsInvoicedOnlyReport is read now, so its current value decides, not the value passed
            // to the constructor.
            var instance = new DAInvoicedActivityAggregate(Context.Storage, IsInvoicedOnlyReport);

            if (ApplyMatterRestriction)
            {
                // The criteria are built from this new instance's own DAReport and stored back on
                // it.
                instance.DAReport.MatterRestrictionCriteria = Core.DataObjects.InvoicedActivityReport.GetStatsRestrictionCriteria(Context, instance.DAReport);
            }

            return instance;
        }
    }
}
