/*
 * Extends the matter model with the employee's identity, for rows grouped by employee and matter.
 */
using System.Linq;
using System.Collections.Generic;

namespace OBVATO.Reporting.Model
{
    public class RpInvoicedActivityEmployeMatterModel : RpInvoicedActivityMatterModel
    {
        public RpInvoicedActivityEmployeMatterModel(IEnumerable<RpInvoicedActivity> data) : base(data)
        {
        }

        /// <summary>
        /// Replaces the inherited matter id with the smallest row Id, so two employees on one
        /// matter do not share that id.
        /// </summary>
        public override int UniqueId => Data.OrderBy(x => x.Id).First().Id;

        public int EmployeId => Data.First().ActorId;
        public string EmployeName => Data.First().ActorFullName;
    }
}
