using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The matter that stands for an employee (matter type system id 18, one for each employee): the employee is its intervenor in the Employee role.
    /// </summary>
    public class EmployeeMatter : Matter
    {
        public EmployeeMatter(Context context = null) : base(context)
        {
        }

        public EmployeeMatter(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public EmployeeMatter(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// The intervenor in the Employee role.
        /// </summary>
        public Intervenor EmployeeIntervenor
        {
            get { return Intervenors.FirstOrDefault(x => !x.IsDeleted && x.HasRole(IntervenorRoleSystemIds.Employee)); }
        }

        /// <summary>
        /// The actor of the employee (0 when none); setting it puts that actor in the Employee
        /// role, adding the intervenor when the matter has none.
        /// </summary>
        public int EmployeeActorId
        {
            get { return EmployeeIntervenor?.ActorId ?? 0; }
            set
            {
                Intervenor intervenor = EmployeeIntervenor;
                if (intervenor == null)
                {
                    if (value == 0)
                        return;
                    ClassificationItem role = BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.Employee, ClassificationSystemIds.IntervenorRole, Context);
                    intervenor = new Intervenor(Context) { MatterId = Id };
                    if (role != null)
                        intervenor.RoleId = role.Id;
                    Intervenors.Add(intervenor);
                }
                if (intervenor.ActorId != value)
                {
                    intervenor.ActorId = value;
                    NotifyPropertyChanged(nameof(EmployeeActorId));
                    NotifyPropertyChanged(nameof(EmployeeActor));
                    NotifyPropertyChanged(nameof(EmployeeRef));
                }
            }
        }

        /// <summary>
        /// The actor of the employee.
        /// </summary>
        public Actor EmployeeActor
        {
            get { return EmployeeIntervenor?.Actor; }
        }

        /// <summary>
        /// The employee record of that actor (null when none).
        /// </summary>
        public Employee EmployeeRef
        {
            get
            {
                int actorId = EmployeeActorId;
                return actorId != 0 ? BTEmployee.GetEmployee(actorId, Context, false) : null;
            }
        }
    }
}
