/*
 * Holds ten aging bucket amounts and their total, and is the common base of the transaction,
 * matter, actor and detail aging rows. Values are either copied from an AccountAgingReportItem or
 * added up from child rows with AssignSums.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpAmountAgingItem
    {
        /// <summary>
        /// Leaves every bucket at zero for subclasses that fill them later through AssignSums.
        /// </summary>
        public RpAmountAgingItem()
        {
        }

        public RpAmountAgingItem(AccountAgingReportItem mnt)
        {
            Aging_0 = mnt.Aging_0;
            Aging_1 = mnt.Aging_1;
            Aging_2 = mnt.Aging_2;
            Aging_3 = mnt.Aging_3;
            Aging_4 = mnt.Aging_4;
            Aging_5 = mnt.Aging_5;
            Aging_6 = mnt.Aging_6;
            Aging_7 = mnt.Aging_7;
            Aging_8 = mnt.Aging_8;
            Aging_9 = mnt.Aging_9;
            AgingTotal = mnt.AgingTotal;
        }

        public decimal Aging_0 { get; set; }

        public decimal Aging_1 { get; set; }

        public decimal Aging_2 { get; set; }

        public decimal Aging_3 { get; set; }

        public decimal Aging_4 { get; set; }

        public decimal Aging_5 { get; set; }

        public decimal Aging_6 { get; set; }

        public decimal Aging_7 { get; set; }

        public decimal Aging_8 { get; set; }

        public decimal Aging_9 { get; set; }

        public decimal AgingTotal { get; set; }

        /// <summary>
        /// Only the ten buckets are tested with AmountIsZero; AgingTotal is not checked.
        /// </summary>
        public bool AgingIsEmpty =>
            Aging_0.AmountIsZero() &&
            Aging_1.AmountIsZero() &&
            Aging_2.AmountIsZero() &&
            Aging_3.AmountIsZero() &&
            Aging_4.AmountIsZero() &&
            Aging_5.AmountIsZero() &&
            Aging_6.AmountIsZero() &&
            Aging_7.AmountIsZero() &&
            Aging_8.AmountIsZero() &&
            Aging_9.AmountIsZero();

        /// <summary>
        /// Each bucket, and the total, is summed on its own over the children, so AgingTotal is the
        /// sum of the children's totals rather than recomputed from the buckets; children with
        /// Aging_0 of 100 and 50 give 150, an empty sequence gives all zeros, and the sequence is
        /// enumerated eleven times, so a lazy query runs again for each property.
        /// </summary>
        internal void AssignSums(IEnumerable<RpAmountAgingItem> items)
        {
            Aging_0 = items.Sum(x => x.Aging_0);
            Aging_1 = items.Sum(x => x.Aging_1);
            Aging_2 = items.Sum(x => x.Aging_2);
            Aging_3 = items.Sum(x => x.Aging_3);
            Aging_4 = items.Sum(x => x.Aging_4);
            Aging_5 = items.Sum(x => x.Aging_5);
            Aging_6 = items.Sum(x => x.Aging_6);
            Aging_7 = items.Sum(x => x.Aging_7);
            Aging_8 = items.Sum(x => x.Aging_8);
            Aging_9 = items.Sum(x => x.Aging_9);
            AgingTotal = items.Sum(x => x.AgingTotal);
        }
    }
}
