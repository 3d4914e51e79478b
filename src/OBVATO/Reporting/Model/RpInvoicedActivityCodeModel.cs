/*
 * Wraps invoiced activity rows grouped by activity code. Every property reads the first row, so
 * empty data throws InvalidOperationException, and UniqueId is the code id.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting.Model
{
    public class RpInvoicedActivityCodeModel : RpInvoicedActivityBaseModel
    {
        public RpInvoicedActivityCodeModel(IEnumerable<RpInvoicedActivity> data) : base(data)
        {
        }
        public override int UniqueId => CodeId;

        public int CodeId => Data.First().CodeId;

        public string Code => Data.First().Code;

        public string Color => Data.First().Color;
    }
}
