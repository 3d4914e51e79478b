/*
 * Wraps rows grouped by employee. UniqueId is the employee's actor id, and MatterIds lists each
 * row's matter, repeats included.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting.Model
{
    public class RpInvoicedActivityEmployeModel : RpInvoicedActivityBaseModel
    {
        public RpInvoicedActivityEmployeModel(IEnumerable<RpInvoicedActivity> data) : base(data)
        {
        }

        public override IEnumerable<int> MatterIds => Data.Select(x => x.MatterMatterId);

        public override int UniqueId => EmployeId;

        public int EmployeId => Data.First().ActorId;

        public string EmployeName => Data.First().ActorFullName;
        public int EmployeeInfoBureauId => Data.First().EmployeeInfoBureauId;
        public string EmployeeInfoBureauIdentifiant => Data.First().EmployeeInfoBureauIdentifiant;
    }
}
