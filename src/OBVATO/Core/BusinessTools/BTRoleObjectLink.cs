/*
 * Limits data access by role: one method builds a raw SQL criterion that keeps only rows linked to
 * the current user's profiles through the role-object-link table, and the other makes the same
 * decision in memory for links already loaded. Both skip every restriction when nobody is logged
 * in (first method only), when the user has no profiles, or when the system admin role is among
 * them. Both also use the permission check with -909 to let users see data that has no links.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
	public static class BTRoleObjectLink
	{
		/// <summary>
		/// Returns an empty Criteria, meaning no restriction, in the bypass cases. Otherwise the
		/// filtered column is objectAttribute, or Id when null, and attributeIsArray switches
		/// membership tests to the array overlap operator.
		/// </summary>
		public static ICriteria GetRoleObjectLinkPermissionCriteria(Context context, int objectClassId, Enum objectEntity, Enum objectAttribute = null, bool attributeIsArray = false, bool bypassDataWithoutRoleObjectLinkPermission = false)
		{
			if (context.CurrentLoginId == 0)
			{
				return new Criteria();
			}

			int adminRoleId = BTRole.GetId(Classes.RoleSystemId.SystemAdmin, context);
			var profileIds = new List<int>(context.CurrentProfileIds);
			if (profileIds.Count == 0 || profileIds.Contains(adminRoleId))
			{
				return new Criteria(); // un criteria vide permet l'accès à toutes les données
			}

			var storage = context.Storage;
			var mappingRoleObjectLink = storage.GetAttributesMapping(BusinessEntity.RoleObjectLink);

			var mappingObjectEntity = storage.GetAttributesMapping(objectEntity);
			var roObjectTableName = storage.TableName(BusinessEntity.RoleObjectLink);
			var bypassVoidDataForSuperUser = bypassDataWithoutRoleObjectLinkPermission || Singleton<PermissionManager>.Instance.HasAccess(-909, 1, context);
			string filter = "(";
			
			//super user can see data that not linked
			if (bypassVoidDataForSuperUser)
			{
				// For users allowed to see unlinked data, a row also passes when its column is
				// null or has no non-deleted link of this class; for arrays, NOT overlap means no
				// element is linked.
				filter += storage.TableName(objectEntity) + "." + mappingObjectEntity.Get(objectAttribute ?? StandardAttributes.Id) + " IS NULL OR ";
				filter += attributeIsArray ? " NOT (" : "(";
				filter += storage.TableName(objectEntity) + "." + mappingObjectEntity.Get(objectAttribute ?? StandardAttributes.Id) + (attributeIsArray ? " && ARRAY" : " NOT IN " + " ") + "(" +
						  " SELECT " + roObjectTableName + "." + mappingRoleObjectLink.Get(RoleObjectLinkAttributes.ObjectId) + " FROM " + roObjectTableName +
						  " WHERE " + roObjectTableName + "." + mappingRoleObjectLink.Get(TrackingAttributes.Deleted) + " = FALSE AND " +
						  roObjectTableName + "." + mappingRoleObjectLink.Get(RoleObjectLinkAttributes.ObjectClassId) + " = " + objectClassId + ")) OR "; // profil aura access si data non visible
			}
			
			// Example: profiles [3, 5] and class 12 give "column IN (SELECT object id FROM links
			// WHERE deleted = FALSE AND class id = 12 AND role id IN (3,5))".
			filter += storage.TableName(objectEntity) + "." + mappingObjectEntity.Get(objectAttribute ?? StandardAttributes.Id) + (attributeIsArray ? " && ARRAY" : " IN ") + "(" +
					  " SELECT " + roObjectTableName + "." + mappingRoleObjectLink.Get(RoleObjectLinkAttributes.ObjectId) + " FROM " + roObjectTableName +
					  " WHERE " + roObjectTableName + "." + mappingRoleObjectLink.Get(TrackingAttributes.Deleted) + " = FALSE AND " +
					  roObjectTableName + "." + mappingRoleObjectLink.Get(RoleObjectLinkAttributes.ObjectClassId) + " = " + objectClassId + " AND " +
					  roObjectTableName + "." + mappingRoleObjectLink.Get(RoleObjectLinkAttributes.RoleId) + " IN (" + String.Join(",", profileIds.ToArray()) + ")" +
					  ")";
			filter += ")";

			Litteral result = new Litteral(filter.TrimEnd(';'));
			// The SQL text is wrapped as a Literal criterion with no entity or attribute.
			return new Criterion(null, null, result, Criterion.Operators.Literal);
		}

		/// <summary>
		/// True when there are no profiles or the admin role is present; a null or empty link set
		/// returns whether unlinked data may be seen; otherwise true if any link's RoleId is a
		/// current profile, e.g. links for roles [2, 7] with profiles [7] give true.
		/// </summary>
		public static bool ValidateCurrentRoles(this IEnumerable<RoleObjectLink> roleObjectLinks, Context context, bool bypassCanSeeDataWithoutProfile = false)
		{
			int idAdminRole = BTRole.GetId(Classes.RoleSystemId.SystemAdmin, context);
			var currentProfileIds = context.CurrentProfileIds;

			if (currentProfileIds.Length == 0 || currentProfileIds.Contains(idAdminRole))
			{
				return true;
			}

			bool canSeeDataWithoutProfiles = bypassCanSeeDataWithoutProfile || Singleton<PermissionManager>.Instance.HasAccess(-909, 1, context);

			if (roleObjectLinks == null || !roleObjectLinks.Any())
			{
				return canSeeDataWithoutProfiles;
			}

			return roleObjectLinks.Any(x => currentProfileIds.Contains(x.RoleId));
		}
	}
}
