/*
 * Wraps rows grouped by employee and activity code. Identity fields come from the first row, while
 * MatterIds lists every row's matter without removing duplicates, so rows on matters 5, 5 and 7
 * yield 5, 5, 7.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting.Model
{
    public class RpInvoicedActivityEmployeCodeModel : RpInvoicedActivityBaseModel
    {
        public RpInvoicedActivityEmployeCodeModel(IEnumerable<RpInvoicedActivity> data) : base(data)
        {
        }

        public override IEnumerable<int> MatterIds => Data.Select(x => x.MatterMatterId);

        /// <summary>
        /// Uses the smallest row Id, since neither the employee nor the code alone identifies an
        /// employee-and-code group.
        /// </summary>
        public override int UniqueId => Data.OrderBy(x => x.Id).First().Id;

        public int EmployeId => Data.First().ActorId;

        public string EmployeName => Data.First().ActorFullName;
        public int CodeId => Data.First().CodeId;

        public string Code => Data.First().Code;

        public string Color => Data.First().Color;
        public int EmployeeInfoBureauId => Data.First().EmployeeInfoBureauId;
        public string EmployeeInfoBureauIdentifiant => Data.First().EmployeeInfoBureauIdentifiant;
    }
}
