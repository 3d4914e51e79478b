/*
 * Builds one actor-level aging report. It holds a list of per-actor rows, interval label strings,
 * and report-wide totals for the ten aging buckets, AgingTotal and CAR. The totals stay at zero
 * until ComputeSums runs, so call it after AgingItems is filled and again after any change to that
 * list.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Résumé de comptabilité âgée par acteur principal
    /// </summary>
    public class RpTecActorAging
    {
        public List<RpTecActorAgingItem> AgingItems { get; set; }

        /// <summary>
        /// Nothing in this class ties the number of labels to the ten buckets.
        /// </summary>
        public List<string> Intervals { get; set; }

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

        public decimal CAR { get; set; }

        /// <summary>
        /// Each total adds that field across AgingItems. AgingItems must be set, because Sum on a
        /// null list throws; an empty list gives zeros. For example, rows with Aging_0 of 100 and
        /// 50 give 150. AgingTotal and CAR are summed from the rows' own values and are not rebuilt
        /// from the buckets.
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
