using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EmployeeCreator : Singleton<EmployeeCreator>, IBusinessObjectCreator<Employee>
    {
        /// <summary>
        /// The employee read by id; null when it cannot be read.
        /// </summary>
        public Employee Create(int id, Context context)
        {
            Employee employee = new Employee(id, context);
            return employee.Load() == Status.Success ? employee : null;
        }

        public Employee Create(JCAttributeCollection attributes, Context context)
        {
            return new Employee(attributes, context);
        }
    }
}
