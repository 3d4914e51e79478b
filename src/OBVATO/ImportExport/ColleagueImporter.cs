/*
 * Copies colleague records into the destination context, translating the colleague-of and employee
 * references through the employee mapping and the role through the classification item mapping.
 * Source rows are read ordered by ascending ID. A colleague whose colleague-of or employee
 * reference has no mapping is skipped but still reported as Status.ok. Only a failed save returns
 * a non-ok status.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.ImportExport
{
    class ColleagueImporter : BaseImporter<Colleague, Colleague>
    {
        public ColleagueImporter(MigrationContext context)
            : base(context, "colleagues", x =>
            {
                var collection = new ColleagueCollection(x);
                collection.SortDescriptor.Add(BusinessEntity.Colleague, StandardAttributes.ID, SortOrder.Ascending);
                return collection;
            }, null, false)
        {
        }

        public override bool Validate()
        {
            return true;
        }

        protected override Status Import(Colleague from)
        {
            Colleague to = new Colleague(Context.ContextTo);
            to.CopyFrom(from, false, ColleagueAttributes.Inactive, ColleagueAttributes.InverseRelationshipId, ColleagueAttributes.IsPrimaryContact);
            // A mapping result of 0 means the source employee was not imported, so the colleague
            // is dropped without an error.
            to.ColleagueOfId = Context.Mappings.EmployeeMapping.Get(from.ColleagueOfId);
            if (to.ColleagueOfId == 0)
                return Status.ok;

            to.EmployeeId = Context.Mappings.EmployeeMapping.Get(from.EmployeeId);
            if (to.EmployeeId == 0)
                return Status.ok;

            // The role has no zero check, so an unmapped role is saved as whatever Get returns.
            to.RoleId = Context.Mappings.ClassificationItemMapping.Get(from.RoleId);
            
            var status = to.Save();
            if (status != Status.ok)
            {
                // The save status is returned unchanged after logging, so the caller sees the real
                // failure code.
                Log.Error("Colleague id {0} cannot be imported!", from.Id);
                return status;
            }

            return status;
        }
    }
}
