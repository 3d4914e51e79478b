/*
 * Builds two kinds of employee report rows. RpEmployeeListItem gathers data from several sources:
 * the employee's matter from BTEmployee, that matter's parameter model for the time preference,
 * and the user login found by actor id for the code, access flag and profiles. A missing matter or
 * login gives empty strings, false or an empty list instead. RpEmployeeFee flattens a Fee and
 * finds the employee's matter number in a caller-supplied dictionary keyed by actor id, so one
 * lookup table serves many fees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    public class RpEmployeeListItem
    {
        public int Id { get; set; }

        public string MatterNumber { get; set; }

        public string FullName { get; set; }

        public string Initial { get; set; }

        public string Code { get; set; }

        public bool HasAccess { get; set; }

        public List<string> Profils { get; set; }

        public string Number { get; set; }

        public string TimePreference { get; set; }

        public DateTime? Start { get; set; }

        public DateTime? End { get; set; }

        public string Office { get; set; }

        public RpEmployeeListItem(Employee employee)
        {
            // A null employee gives an object left at defaults: Id 0, null strings, null Profils
            // and null dates.
            if (employee == null)
            {
                return;
            }

            var matter = Core.BusinessTools.BTEmployee.GetEmployeeMatter(employee.ActorId,employee.Context);
            // The parameter model exists only when a matter was found. It is loaded here, before
            // its TimeQuantityFormat is read for TimePreference.
            var matterParametersModel = matter != null ? new Business.Model.EmployeeParametersModel(matter) : null;
            if(matterParametersModel != null)
            {
                matterParametersModel.Load();
            }
            var login = new UserLogin(employee.Context);
            // Any status other than Success discards the login, so a failed load counts the same
            // as no login.
            if (login.Load(new Core.Filter.Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, employee.ActorId)) != Core.DataObjects.Status.Success)
            {
                login = null;
            }


            Id = employee.Id;
            FullName = employee.Actor != null ? employee.Actor.DisplayName : string.Empty;
            Initial = BusinessTools.BTRpData.GetInitial(employee.Actor);
            Code = login != null ? login.UserCode : string.Empty;
            MatterNumber = matter != null ? matter.Number : string.Empty;
            HasAccess = login != null && login.IsEnabled;
            // One profile name per role link of the login, in link order.
            Profils = login != null ? login.RoleLinks.Select(x => x.Role.Name.Value).ToList() : new List<string>();
            // Number stays null, not empty, when no id number has the EmployeeNumber system id.
            var employeeNumber = employee.IdNumbers.FirstOrDefault(x => x.Descriptor.SystemId == EmployeeIdNumbersSystemIds.EmployeeNumber);
            if (employeeNumber != null)
            {
                Number = employeeNumber.Value;
            }
            
            TimePreference = matterParametersModel != null ? matterParametersModel.TimeQuantityFormat.GetEnumDescription() : string.Empty;
            Start = employee.Start;
            End = employee.End;

            // Office needs both the bureau reference and its actor; if either is missing it is
            // empty.
            Office = employee.InfoBureauRef != null && employee.InfoBureauRef.ActorRef != null ? employee.InfoBureauRef.ActorRef.DisplayName : string.Empty;
            
        }
    }

    public class RpEmployeeFee
    {
        public string MatterNumber { get; set; }

        public string EmployeeName { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }

        public string Level { get; set; }

        public decimal Amount { get; set; }

        public DateTime? Start { get; set; }

        public DateTime? End { get; set; }

        /// <summary>
        /// matterNumberDictionary maps an employee ActorId to a matter number. A fee with no
        /// employee, or whose actor id is not a key, leaves MatterNumber null.
        /// </summary>
        public RpEmployeeFee(Fee fee, Dictionary<int, string> matterNumberDictionary)
        {
            if (fee.Employee != null)
            {
                string employeeMatterNumber;
                if (matterNumberDictionary.TryGetValue(fee.Employee.ActorId, out employeeMatterNumber))
                {
                    MatterNumber = employeeMatterNumber;
                }
            }

            EmployeeName = fee.Employee != null && fee.Employee.Actor != null ? fee.Employee.Actor.DisplayName : string.Empty;
            Code = fee.Code;
            Description = fee.Description;
            Level = fee.Level != null ? fee.Level.Value.Value : string.Empty;
            Amount = fee.Amount;
            Start = fee.Start;
            End = fee.End;
        }
    }
}
