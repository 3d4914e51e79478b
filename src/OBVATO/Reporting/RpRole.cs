/*
 * Flattens a role's feature permissions into report rows. RpRole indexes the role's permissions by
 * feature id, then walks the definitions sorted by parent description and then description. It
 * skips a definition that has no available flags, or whose license the context's validator reports
 * as unregistered, and builds one RpRoleGroupItem for each one left. Each item turns the flag bits
 * and Allowed permissions into nullable yes/no values.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpRole
    {
        public RpRole(Role role, IEnumerable<FeaturePermissionDefinition> permissions)
        {
            var permissionsLookup = role.Permissions.ToLookup(x => x.FeatureId);

            ProfileName = role.Name.Value;

            Groups = new List<RpRoleGroupItem>();
            foreach(var definition in permissions.OrderBy(x => x.ParentDescription).ThenBy(x => x.Description))
            {
                 // Read from the role's context on each pass. When no ILicencingValidator is
                 // there, the license check is skipped and licensed features are kept.
                 var licensingValidator = role.Context["LicencingValidator"] as ILicencingValidator;

                if(definition.AvailableFlags == 0)
                {
                    continue;
                }

                if(!string.IsNullOrEmpty(definition.License) && licensingValidator != null && !licensingValidator.IsRegistered(definition.License))
                {
                    continue;
                }

                // A lookup returns an empty sequence for a missing key, so a feature with no
                // stored permissions yields false for each of its available actions.
                var such = permissionsLookup[definition.FeatureId];
                var item = new RpRoleGroupItem(definition, such, role.Context);
                Groups.Add(item);
            }
        }

        public string ProfileName { get; set; }

        public List<RpRoleGroupItem> Groups { get; set; }
    }

    public class RpRoleGroupItem
    {
        public string GroupName { get; set; }

        public string Functionality { get; set; }

        public bool? CanAdd { get; set; }

        public bool? CanEdit { get; set; }

        public bool? CanView { get; set; }

        public bool? CanDelete { get; set; }

        public bool AddEditViewDeleteAvailable { get; set; }

        public RpRoleGroupItem(FeaturePermissionDefinition definition, IEnumerable<FeaturePermission> permissions, Context context)
        {
            Functionality = definition.Description;
            GroupName = definition.ParentDescription;

            // Flag bits map to action ids as follows: 1 is view (ActionId 1), 2 is edit (ActionId
            // 2), 4 is add (ActionId 3) and 8 is delete (ActionId 4). With flags 5, only CanView
            // and CanAdd are computed.
            var viewAvailable = (definition.AvailableFlags & 1) == 1;
            var editAvailable = (definition.AvailableFlags & 2) == 2;
            var addAvailable = (definition.AvailableFlags & 4) == 4;
            var deleteAvailable = (definition.AvailableFlags & 8) == 8;
            


            // A capability whose bit is unset stays null. False means the action is available but
            // no Allowed permission exists for it.
            if (viewAvailable)
            {
                CanView = permissions.Any(x => x.Access == FeaturePermissionAccess.Allowed && x.ActionId == 1);
            }
            if (editAvailable)
            {
                CanEdit = permissions.Any(x => x.Access == FeaturePermissionAccess.Allowed && x.ActionId == 2);
            }
            if (addAvailable)
            {
                CanAdd = permissions.Any(x => x.Access == FeaturePermissionAccess.Allowed && x.ActionId == 3);
            }
            if (deleteAvailable)
            {
                CanDelete = permissions.Any(x => x.Access == FeaturePermissionAccess.Allowed && x.ActionId == 4);
            }

            // True only when all four bits are set, for example flags 15.
            AddEditViewDeleteAvailable = (definition.AvailableFlags & 1) == 1 
                && (definition.AvailableFlags & 2) == 2
                && (definition.AvailableFlags & 4) == 4
                && (definition.AvailableFlags & 8) == 8;
        }
    }
}
