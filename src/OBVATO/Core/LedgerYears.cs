/*
 * Keeps a history of fiscal years as metadata. Each year is a pair of non-nullable DateTime
 * bounds, converted to and from the nullable DateRange type that LedgerModule works with. The
 * factory registers a creator that yields an empty history.
 */
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core
{
    public class LedgerYears : BaseMetaData
    {
        public LedgerYears() 
        {
            this.History = new List<LedgerYear>();
        }

        public LedgerYears(List<DateRange> ranges)
        {
            // GetValueOrDefault turns a missing Start or End into DateTime.MinValue. A null bound
            // is therefore stored as that date and comes back through ToDateRanges as that date,
            // not null. A null list throws from Select.
            this.History = ranges.Select(x => new LedgerYear() { Start = x.Start.GetValueOrDefault(), End = x.End.GetValueOrDefault() }).ToList();
        }

        public List<DateRange> ToDateRanges()
        {
            // History can be set to null, so this guard returns an empty list instead of throwing.
            if (this.History != null)
                return this.History.Select(x => new DateRange(x.Start, x.End)).ToList();
            else
                return new List<DateRange>();
        }

        public List<LedgerYear> History
        {
            get;
            set;
        }
    }

    public class LedgerYear
    {
        public DateTime Start
        {
            get;
            set;
        }

        public DateTime End
        {
            get;
            set;
        }
    }
        
    public class LedgerYearsMetaDataFactory : MetaDataFactoryRegister<LedgerYears>
    {
        public LedgerYearsMetaDataFactory() : base(() => { return new LedgerYears(); }) { }
    }
}
