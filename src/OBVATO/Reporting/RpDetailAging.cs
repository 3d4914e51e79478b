/*
 * Aging amounts plus a list of aging rows and the interval labels that go with them; both lists
 * are left for callers to fill.
 */
using OBVATO.Core.DataObjects;
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    public class RpDetailAging : RpAmountAgingItem
    {
        public List<RpAmountAgingItem> AgingItems { get; set; }

        public List<string> Intervals { get; set; }
    }
}
