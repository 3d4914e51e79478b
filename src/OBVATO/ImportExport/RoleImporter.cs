/*
 * Copies user roles whose type is 0 or null into the target context under prefixed names. Each
 * saved role is recorded in ProfileMapping, which the feature permission import uses to select and
 * translate permissions. This import therefore has to run first.
 */
using System;
using OBVATO.BusinessEntities;
using OBVATO.Core.BusinessTools.Security;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.ImportExport
{
        public class RoleImporter : BaseImporter<Role, Role>
        {
                public RoleImporter(MigrationContext context) : base(context, "profils", x =>
                {
                        var coll = new RoleCollection(x);
                        coll.SortDescriptor.Add(CoreLoginEntity.Role, StandardAttributes.Id, SortOrder.Descending);

                        return coll;
                })
                {
                }

                protected override Status Initialize()
                {
                        // Selects roles where Type equals 0, or where Type is null; the second
                        // condition is joined with Or.
                        Criteria = new Criteria();
                        Criteria.CastTo<Criteria>().Add(CoreLoginEntity.Role, RoleAttributes.Type, 0, Criterion.Operators.EqualTo)
                                .Add(CoreLoginEntity.Role, RoleAttributes.Type, null, Criterion.Operators.Is, logicalOperator: OBVATO.Core.Filter.Criteria.LogicalOperartors.Or);

                        return base.Initialize();
                }


                public override bool Validate() => true;

                protected override Status Import(Role roleFrom)
                {
                        var roleTo = new Role(Context.ContextTo);
                        roleTo.CopyFrom(roleFrom, false, RoleAttributes.Name);

                        // The prefix is added to the French and English values of the source
                        // object's own name, and the name is then copied to the target.
                        // ProfilePrefix is passed through Coalesce with "IMPORT-". Other language
                        // values are not prefixed.
                        roleFrom.Name.Values["fr"] = (Context.ProfilePrefix).Coalesce("IMPORT-") + roleFrom.Name.Values["fr"];
                        roleFrom.Name.Values["en"] = (Context.ProfilePrefix).Coalesce("IMPORT-") + roleFrom.Name.Values["en"];

                        roleTo.Name = MigrationUtils.CopyLocalizableString("role_name", roleFrom.Name, Context.ContextTo);

                        var status = roleTo.Save();
                        if(status != Status.OK)
                        {
                                Log.Error("Unable to import role id {0} ", roleFrom.Id);

                                return status;
                        }

                        // Only roles that saved get a mapping entry, so permissions for a failed
                        // role are not selected later.
                        Context.Mappings.ProfileMapping.Add(roleFrom.Id, roleTo.Id);

                        return status;
                }
        }
}
