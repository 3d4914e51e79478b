/*
 * Summarizes a general matter with the base summary plus one plain RpMatterSummary per child
 * matter, so children get no type-specific details.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Interfaces;
using System.Collections.Generic;

using System.Linq;

namespace OBVATO.Reporting
{
    public class RpGeneralMatterSummary : RpMatterSummary
    {
        public List<RpMatterSummary> Childs { get; set; }
        public RpGeneralMatterSummary(Matter matter)
            : base(matter)
        {
            // The order follows matter.Childs.
            this.Childs = matter.Childs.Select(x => new RpMatterSummary(x)).ToList();
            
        }
    }

}
