/*
 * Stores aging intervals as metadata: a list of integer Start/End pairs, built from and turned
 * back into Tuple<int, int> lists. LedgerModule reads and writes them as setting values. The
 * factory supplies the empty instance for the metadata registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core
{
    public class AgingIntervals : BaseMetaData
    {
        public AgingIntervals()
        {
            this.Intervals = new List<AgingInterval>();
        }

        /// <summary>
        /// Item1 becomes Start and Item2 becomes End, in the given order and without validation. A
        /// null list throws from Select.
        /// </summary>
        public AgingIntervals(List<Tuple<int, int>> ranges)
        {
            this.Intervals = ranges.Select(x => new AgingInterval() { Start = x.Item1, End = x.Item2 }).ToList();
        }

        /// <summary>
        /// Returns pairs in stored order, not sorted, and an empty list when Intervals has been set
        /// to null.
        /// </summary>
        public List<Tuple<int, int>> ToTuples()
        {
            if (this.Intervals != null)
                return this.Intervals.Select(x => new Tuple<int, int>(x.Start, x.End)).ToList();
            else
                return new List<Tuple<int, int>>();
        }

        public List<AgingInterval> Intervals
        {
            get;
            set;
        }
    }

    public class AgingInterval
    {
        public int Start
        {
            get;
            set;
        }

        public int End
        {
            get;
            set;
        }
    }

    public class AgingIntervalsMetaDataFactory : MetaDataFactoryRegister<AgingIntervals>
    {
        /// <summary>
        /// The parameterless creator gives new instances an empty, non-null Intervals list.
        /// </summary>
        public AgingIntervalsMetaDataFactory() : base(() => { return new AgingIntervals(); }) { }
    }
}
