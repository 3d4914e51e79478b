/*
 * Builds employees for lazy links and collections, either by reading one by id or by wrapping
 * attributes already read. The untyped interface methods forward to the typed ones, so both paths
 * behave the same.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EmployeeCreator : Singleton<EmployeeCreator>, IBusinessObjectCreator<Employee>, IBusinessObjectCreator
    {
        /// <summary>
        /// The employee read by id; null when it cannot be read.
        /// </summary>
        public Employee Create(int id, Context context)
        {
            Employee employee = new Employee(id, context);
            // Any load status other than Success gives null rather than a partly read object.
            return employee.Load() == Status.Success ? employee : null;
        }

        public Employee Create(JCAttributeCollection attributes, Context context)
        {
            return new Employee(attributes, context);
        }

        BusinessObject IBusinessObjectCreator.Create(int id, Context context)
        {
            return Create(id, context);
        }

        BusinessObject IBusinessObjectCreator.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
