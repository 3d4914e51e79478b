/*
 * Holds the matter aging items for a report; the constructor leaves AgingItems null.
 */
using OBVATO.Core.BusinessTools.Billing;
using OBVATO.Core.DataObjects;
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    public class RpARRadiationReport
    {
        public List<RpARMatterAgingItem> AgingItems { get; set; }

        public RpARRadiationReport() { }
    }
}
