/*
 * Copies employees into the target context in ascending id order. Initialize restricts them to a
 * list of actor ids unless the context asks for every employee. Each employee gets its actor and
 * info bureau remapped, its position localized and its classification links transferred before
 * saving. EmployeeMapping serves both as the record of imported employees and as the guard that
 * makes Import skip any source id already in it.
 */
#region

using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

#endregion

namespace OBVATO.ImportExport
{
    internal class EmployeeImporter : BaseImporter<Employee, Employee>
    {
        ///<summary>
        /// Initializes a new instance of the <see cref="EmployeeImporter" /> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public EmployeeImporter(MigrationContext context)
            : base(context, "employee", 
                   (x) =>
                       {
                           EmployeeCollection rv = new EmployeeCollection(x);
                           rv.SortDescriptor.Add(Employee.Entity, StandardAttributes.Id, SortOrder.Ascending,
                               SortNullOptions.NullsFirst);
                           return rv;
                       })
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <returns>
        /// Status.
        /// </returns>
        protected override Status Initialize()
        {
            // With MigrateAllEmployee set, the actor filter is skipped even when EmployeeActorIds
            // has values, and a null or empty array also leaves Criteria untouched.
            if (!Context.MigrateAllEmployee)
            {
                if (Context.EmployeeActorIds != null && Context.EmployeeActorIds.Length > 0)
                {
                    Criteria = new Criterion(Employee.Entity, EmployeeAttributes.ActorId, Context.EmployeeActorIds,
                                             Criterion.Operators.In);
                }
            }
            return base.Initialize();
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is validate; otherwise, <c>false</c>.
        /// </returns>
        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Imports the specified objet.
        /// </summary>
        /// <param name="from">From.</param>
        /// <returns>
        /// Status.
        /// </returns>
        protected override Status Import(Employee from)
        {
            // An employee already in EmployeeMapping returns Ok without creating or saving
            // anything, so each source id is saved at most once for a given mapping set.
            if (Context.Mappings.EmployeeMapping.ContainsKey(from.Id))
            {
                return Status.Ok;
            }
            Employee to = new Employee(Context.ContextTo);
            to.CopyFrom(from, false, EmployeeAttributes.ActorId, EmployeeAttributes.InfoBureauId, 
                        EmployeeAttributes.Position);
            to.ActorId = Context.Mappings.ActorMapping.Get(from.ActorId);

            // A result above 0 is taken as an imported bureau; any other result falls back to the
            // target context's current info bureau.
            int infoBureauId = Context.Mappings.InfoBurreauMapping.Get(from.InfoBureauId);
            if (infoBureauId > 0)
            {
                to.InfoBureauId = infoBureauId;
            }
            else
            {
                to.InfoBureauRef = Context.ContextTo.GetCurrentInfoBureau();
            }

            // A null position is left unset instead of being passed to GetLocalizableString.
            if (from.Position != null)
            {
                to.Position = MigrationUtils.GetLocalizableString("employee_position", from.Position, Context);
            }
            // Link to classification item
            MigrationUtils.TransfertClassificationItemLink(to, from.Classifications, Context);
            Status rv = to.Save();
            // A failure logs the source id and adds no mapping, so the guard at the top does not
            // stop a later attempt on the same employee.
            if (rv != Status.Ok)
            {
                Log.Error("Employee id {0} cannot be imported!", from.Id);
                return rv;
            }
            Context.Mappings.EmployeeMapping.Add(from.Id, to.Id);

            return rv;
        }
    }
}
