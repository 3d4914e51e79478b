/*
 * Flat data row for one conflict-report entry: who and what it concerns, its number and relation,
 * the result, and opening and closing dates that may be null.
 */
using System;

namespace AlvoBex.Client
{
    public class ConflictReportItemViewModel
    {
        public string Associate { get; set; }

        public DateTime? ClosedOn { get; set; }

        public string Description { get; set; }

        public string Entity { get; set; }

        public string Number { get; set; }

        public DateTime? OpenedOn { get; set; }

        public string Relation { get; set; }

        public string Result { get; set; }

        public string Source { get; set; }

        /// <summary>
        /// Other names for the entity; null when none are set.
        /// </summary>
        public string[] OtherNames { get; set; }

        public string Client { get; set; }
    }
}
