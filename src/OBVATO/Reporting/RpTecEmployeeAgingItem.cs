/*
 * Extends a matter aging row with the employee it is reported under, found either by id or from an
 * Actor passed in.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Reporting
{
    public class RpTecEmployeeAgingItem : RpTecMatterAgingItem
    {
        /// <summary>
        /// If RpActor.CreateWithCache returns null for this id and context, EmployeeId is still set
        /// but EmployeeName stays null.
        /// </summary>
        public RpTecEmployeeAgingItem(Matter matter, int employeeId) : base(matter)
        {
            this.EmployeeId = employeeId;
            var employee = RpActor.CreateWithCache(employeeId, matter.Context);
            if (employee != null)
            {
                this.EmployeeName = employee.FullName;
            }
        }

        /// <summary>
        /// The name comes from DisplayName here, whereas the id constructor uses FullName.
        /// </summary>
        public RpTecEmployeeAgingItem(Matter matter, Actor actor) : base(matter)
        {
            this.EmployeeId = actor.Id;
            this.EmployeeName = actor.DisplayName;
        }

        public int EmployeeId { get; set; }

        public string EmployeeName { get; set; }
    }
}
