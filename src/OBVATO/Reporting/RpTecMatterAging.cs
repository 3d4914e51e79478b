/*
 * Builds one matter-level aging report. It keeps the per-matter rows and interval labels, plus
 * grand totals for the ten buckets, AgingTotal and CAR. The totals are not kept in step with the
 * list: they hold whatever ComputeSums last produced, so call it once AgingItems is complete and
 * again after the list changes.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Résumé de comptabilité âgée par dossier
    /// </summary>
    public class RpTecMatterAging
    {
        public List<RpTecMatterAgingItem> AgingItems { get; set; }

        public List<string> Intervals { get; set; }

        public decimal Aging_0 { get;set; }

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

        public decimal CAR { get; set; }

        /// <summary>
        /// Each total adds the same field across every row, and an empty list yields zeros. For
        /// example, Aging_3 values of 20, 0 and 5 give 25. AgingItems must not be null. CAR and
        /// AgingTotal are summed as stored in the rows, not derived from the buckets.
        /// </summary>
        public void ComputeSums()
        {
            this.Aging_0 = this.AgingItems.Sum(x => x.Aging_0);
            this.Aging_1 = this.AgingItems.Sum(x => x.Aging_1);
            this.Aging_2 = this.AgingItems.Sum(x => x.Aging_2);
            this.Aging_3 = this.AgingItems.Sum(x => x.Aging_3);
            this.Aging_4 = this.AgingItems.Sum(x => x.Aging_4);
            this.Aging_5 = this.AgingItems.Sum(x => x.Aging_5);
            this.Aging_6 = this.AgingItems.Sum(x => x.Aging_6);
            this.Aging_7 = this.AgingItems.Sum(x => x.Aging_7);
            this.Aging_8 = this.AgingItems.Sum(x => x.Aging_8);
            this.Aging_9 = this.AgingItems.Sum(x => x.Aging_9);
            this.AgingTotal = this.AgingItems.Sum(x => x.AgingTotal);
            this.CAR = this.AgingItems.Sum(x => x.CAR);
        }
    }
}
