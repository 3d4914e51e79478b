/*
 * Decides whether the current user of a Context may use a feature or reach a business object, and
 * builds the SQL pieces that apply the same rules inside queries. The private constructor of the
 * singleton finds every PermissionDefinition type in the loaded and nearby OBVATO assemblies. From
 * them it builds a map from class ids to the feature id that governs them, and every type-based
 * check goes through that map. Feature checks run license, access-type and role lookups in
 * DoGetAcces and cache the result per feature, action and profile set. Restricted features then
 * fall back to per-object DataPermission rows. Matter and actor checks add restriction-level and
 * authorised-actor sub-queries.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Collections.ObjectModel;
using OBVATO.Utilities.Extensions;
using System.IO;
using System.Reflection;

namespace OBVATO.Core.BusinessTools {
	public class PermissionManager : OBVATO.Utilities.Singleton<PermissionManager> {
		/// <summary>
		/// Timeout passed to JCCache for each cached feature-permission result in GetAccess(int,
		/// int, Context).
		/// </summary>
		private const int c_CacheTimeout = 2;

		// Special constants
		private const string c_AllowModification = "JEMOD";

		public const string c_LicenceLEDES_Serengeti = "LEDES_SRGI";
		public const string c_LicenceLEDES_SerengetiBIv1 = "LEDES_SRGI_BIV1";

		public const string c_LicenceLEDES_TyMetrixXml20 = "LEDES_TYMX2";
		public const string c_LicenceLEDES_TyMetrixXml21 = "LEDES_TYMX21";
		public const string c_LicenceLEDES_TyMetrixXml21_WoltersKluwer = "LEDES_TYMX21_WK";
		public const string c_LicenceLEDES_TyMetrixXml20_TaxExpense = "LEDES_TYMX2_TAX";

		public const string c_LicenceLEDES_TyMetrix98 = "LEDES_TYM98";
		public const string c_LicenceLEDES_TyMetrix98BIv2 = "LEDES_TYM98_BIV2";

		public const string c_LicenceLEDES_Collaborati98 = "LEDES_CBRT98";

		public const string c_LicenceLEDES_CSC98 = "LEDES_CSC98";

		public const string c_LicenceLEDES_BottomLine98 = "LEDES_BOTLN98";

		public const string c_LicenceMEDICAL_EISV7 = "MEDICAL_EISV7";

		public const string c_LicenceInvoiceDraft = "FINBATCH";
		public const string c_LicensePayerReference = "PAYER_REF";
		public const string c_LicenceExpenseAccount = "EXPENSE_ACCOUNT";

		public const string c_LicenceAccessWithoutRestriction = "USER";
		public const string c_LicenceAccessFree = "USER2";
		public const string c_LicenceAccessJurisMandat = "JMANONYMOUS";

		public const string c_LicenceAccessWithRestriction = "USER3";

		public const string c_GEDShareLimit = "GEDMAXSIZESHARE";
		public const string c_GEDLimit = "GEDMAXSIZE";

		public const string c_LicenceSystemFeatureRestriction = "SYSTEM_FEATURE_RESTRICTION";

		/// <summary>
		/// Maps a raw class id to the feature id whose permissions govern it. Initialize fills it
		/// once, and it is only read afterwards. A key present here is what makes NeedsAccess
		/// report that a type is under permission control.
		/// </summary>
		Dictionary<int, int> m_ClassIdsMappings = null;
		/// <summary>
		/// Starts false, so until Activate is called NeedsAccess returns false and every type-based
		/// GetAccess returns Allowed.
		/// </summary>
		bool m_Activated = false;

		/// <summary>
		/// The singleton base builds the instance through this constructor, so assembly scanning
		/// and mapping happen once, before any check can run.
		/// </summary>
		private PermissionManager() {
			Initialize();
		}

		public void Activate() {
			if (!m_Activated) {
				m_Activated = true;
			}
		}

		public void Deactivate() {
			if (m_Activated) {
				m_Activated = false;
			}
		}

		/// <summary>
		/// A type needs checking only when its raw class id is a key in m_ClassIdsMappings. That
		/// means it was declared by a data descriptor or listed as one of its derived class ids.
		/// </summary>
		public bool NeedsAccess(Type businessObjectType) {
			if (!m_Activated) {
				// Deactivated
				return false;
			}

			int classId = ClassIds.Get(businessObjectType);

			return m_ClassIdsMappings.ContainsKey(classId);
		}

		/// <summary>
		/// Feature-level test: Restricted counts as access here, so a true result does not mean
		/// every object of that feature is reachable.
		/// </summary>
		public bool HasAccess(int featureId, int actionId, Context context) {
			return GetAccess(featureId, actionId, context) != FeaturePermissionAccess.Denied;
		}


		public bool HasAccess(BusinessObject businessObject, int actionId) {
			return HasAccess(businessObject.GetType(), businessObject.Id, actionId, businessObject.Context);
		}


		/// <summary>
		/// Type-level access is resolved first. Only a Restricted result falls through to the
		/// per-object DataPermission row for the current login. Example: action Write gives level
		/// Read|Modify, and a row holding Read alone still ANDs to non-zero, so the result is
		/// Allowed. No row at all returns false.
		/// </summary>
		public bool HasAccess(Type type, int id, int actionId, Context context) {
			FeaturePermissionAccess access = GetAccess(type, actionId, context);

			if (access == FeaturePermissionAccess.Restricted) {
				// Check data permission
				DataPermission permission = this.GetDataPermission(this.GetClassIdForPermission(type), id, context.CurrentLoginId, context);

				if (null == permission) {
					// None, Forbidden on this object
					return false;
				}

				// Manage access
				access = (permission.Access & this.GetAccessLevel(actionId)) != 0 ? FeaturePermissionAccess.Allowed : FeaturePermissionAccess.Denied;
			}

			return access == FeaturePermissionAccess.Allowed;
		}





		/// <summary>
		/// Login id 0, or access to feature -719 with action 1, skips the authorised-actor test but
		/// still applies HasMatterAuthorisation. When isRestricted is null the matter's own flag is
		/// read from storage. A restricted matter needs an AuthorizedMatterActor entry for the
		/// current user's actor before the authorisation check runs.
		/// </summary>
		public bool HasAccessMatter(int matterId, bool? isRestricted, Context context) {
			// No authentication -> Allowed
			//Il y a possibilité d'empêcher l'accès aux matières si licence "restricted" est utilisée
			if (context.CurrentLoginId == 0 || this.HasAccess(-719, 1, context)) {
				return this.HasMatterAuthorisation(matterId, context);
			}
			bool restricted = isRestricted ?? BTMatter.IsRestricted(matterId, context);
			if (!restricted) {
				//Si mon matter n'est pas restricted je skip le check de restriction
				return this.HasMatterAuthorisation(matterId, context);
			}
			//Si mon matter est restricted on check si mon user a accès
			if (!AuthorizedMatterActor.HasAccess(context.GetCurrentUserActorId(), matterId, context)) {
				return false;
			}

			return HasMatterAuthorisation(matterId, context);
		}


		/// <summary>
		/// Same decision path as HasAccessMatter, except that a null isRestricted is resolved with
		/// BTMatter.IsIndexRestricted.
		/// </summary>
		internal bool HasAccessIndexedMatter(int matterId, bool? isRestricted, Context context) {
			// No authentication -> Allowed
			//Il y a possibilité d'empêcher l'accès aux matières si licence "restricted" est utilisée
			if (context.CurrentLoginId == 0 || this.HasAccess(-719, 1, context)) {
				return this.HasMatterAuthorisation(matterId, context);
			}

			bool restricted = isRestricted ?? BTMatter.IsIndexRestricted(matterId, context);
			if (!restricted) {
				//Si mon matter n'est pas restricted je skip le check de restriction
				return this.HasMatterAuthorisation(matterId, context);
			}
			//Si mon matter est restricted on check si mon user a accès
			if (!AuthorizedMatterActor.HasAccess(context.GetCurrentUserActorId(), matterId, context)) {
				return false;
			}


			return HasMatterAuthorisation(matterId, context);
		}



		/// <summary>
		/// Unlike the matter checks, every branch that passes returns true directly, with no
		/// restriction-level check. Only a restricted actor, seen by a logged-in user without
		/// access to feature -1107 action 1, needs an AuthorizedActor entry.
		/// </summary>
		public bool HasAccessActor(int actorId, bool? isRestricted, Context context) {
			// No authentication -> Allowed
			if (context.CurrentLoginId == 0 || this.HasAccess(-1107, 1, context)) {  // l'utilisation de la licence Actor Restricted interdit complétement l'utilisation de l'AdvBase en Standard. Immédiate mais pas très élégant
				return true;
			}
			bool restricted = isRestricted ?? BTActor.IsRestricted(actorId, context);
			if (!restricted) {
				//Si mon matter n'est pas restricted je skip le check de restriction
				return true;
			}
			//Si mon matter est restricted on check si mon user a accès
			return AuthorizedActor.HasAccess(context.GetCurrentUserActorId(), actorId, context);

		}

		/// <summary>
		/// Identical in body to HasAccessActor.
		/// </summary>
		internal bool HasAccessIndexedActor(int actorId, bool? isRestricted, Context context) {
			// No authentication -> Allowed
			if (context.CurrentLoginId == 0 || this.HasAccess(-1107, 1, context)) {  // l'utilisation de la licence Actor Restricted interdit complétement l'utilisation de l'AdvBase en Standard. Immédiate mais pas très élégant
				return true;
			}
			bool restricted = isRestricted ?? BTActor.IsRestricted(actorId, context);
			if (!restricted) {
				//Si mon matter n'est pas restricted je skip le check de restriction
				return true;
			}
			//Si mon matter est restricted on check si mon user a accès
			return AuthorizedActor.HasAccess(context.GetCurrentUserActorId(), actorId, context);

		}


		/// <summary>
		/// True for both Allowed and Restricted, so callers learn only whether some objects of the
		/// type could be reachable.
		/// </summary>
		public bool CouldHaveAccess(Type businessObjectType, int actionId, Context context) {
			return GetAccess(businessObjectType, actionId, context) != FeaturePermissionAccess.Denied;
		}

		/// <summary>
		/// Checks run in a fixed order, and the first match wins. Types outside permission control
		/// and profiles containing 0, SystemAdmin or InvitedUsers get Allowed. If any profile is
		/// not a system role, the stored feature permission decides. Only users whose profiles are
		/// all system roles and who include RestrictedUsers get Restricted. Everyone else falls
		/// back to the stored feature permission for the mapped class id.
		/// </summary>
		public FeaturePermissionAccess GetAccess(Type businessObjectType, int actionId, Context context) {
			if (!this.NeedsAccess(businessObjectType)) {
				// Not soumis a permission
				return FeaturePermissionAccess.Allowed;
			}

			// Same with Administrator role
			if (context.CurrentProfileIds.Contains(0) ||
				context.CurrentProfileIds.Contains(BTRole.GetId(OBVATO.Classes.RoleSystemId.SystemAdmin, context))) {
				// Administrator has all rights
				return FeaturePermissionAccess.Allowed;
			}

			// Invite users
			if (context.CurrentProfileIds.Contains(BTRole.GetId(OBVATO.Classes.RoleSystemId.InvitedUsers, context))) {
				// Invited users has all rights, and we can expect another „guest“
				// profile with more restrictive
				return FeaturePermissionAccess.Allowed;
			}

			// Reached only by non-admin, non-invited users. Because of this line, RestrictedUsers
			// only yields Restricted when every profile is a system role.
			if (context.CurrentProfileIds.Any(x => !BTRole.IsSystemRole(x, context)))
				return GetAccess(GetClassIdForPermission(businessObjectType), actionId, context);

			// Restricted users
			if (context.CurrentProfileIds.Contains(BTRole.GetId(OBVATO.Classes.RoleSystemId.RestrictedUsers, context))) {
				// Access with a restriction are always restricted
				return FeaturePermissionAccess.Restricted;
			}


			int classId = GetClassIdForPermission(businessObjectType);

			return GetAccess(classId, actionId, context);
		}

		/// <summary>
		/// Results are cached under feature, action and the profile ids joined with ":". For
		/// example, feature 12, action 1 and profiles 3 and 7 give "12_1_3:7". A null result from
		/// the cache factory is treated as Denied.
		/// </summary>
		public FeaturePermissionAccess GetAccess(int featureId, int actionId, Context context) {
			string sCacheKey = string.Format("{0}_{1}_{2}", featureId, actionId, context.CurrentProfileIds != null ? string.Join(":", context.CurrentProfileIds) : string.Empty);
			string cacheKey = JCCache.Instance.ComputeKey(typeof(FeaturePermission), sCacheKey, context);

			FeaturePermission access = JCCache.Instance.AddOrGetExisting(cacheKey, c_CacheTimeout, () => {
				return this.DoGetAcces(featureId, actionId, context.CurrentProfileIds, context);
			});

			return access != null ? access.Access : FeaturePermissionAccess.Denied;
		}

		/// <summary>
		/// Returns null unless the feature has a definition with a non-empty license, a
		/// LicencingValidator is stored in the context and that license is registered. Only then
		/// does it return the validator's count.
		/// </summary>
		public int? GetAllowedCount(int featureId, Context context) {
			FeaturePermissionDefinition definition = this.GetFeatureDefintion(featureId, context);

			if (null != definition && !string.IsNullOrEmpty(definition.License)) {
				ILicencingValidator licencingValidator = context["LicencingValidator"] as ILicencingValidator;
				if (licencingValidator != null && licencingValidator.IsRegistered(definition.License)) {
					return licencingValidator.GetAllowedCount(definition.License);
				}
			}

			return null;
		}

		/// <summary>
		/// Only appends to the object's Permissions collection. The class id is mapped, so a
		/// derived type records the feature id of its governing definition.
		/// </summary>
		public void AddDataPermission(BusinessObject businessObject, DataPermissionAccess access, int userLoginId) {
			businessObject.Permissions.Add(this.CreateDataPermission(businessObject, access, userLoginId));
		}
		public DataPermission CreateDataPermission(BusinessObject businessObject, DataPermissionAccess access, int userLoginId) {
			return new DataPermission(businessObject.Context) {
				Access = access,
				ObjectClassId = this.GetClassIdForPermission(businessObject.GetType()),
				ObjectId = businessObject.Id,
				UserLoginId = userLoginId
			};
		}

		/// <summary>
		/// Flattens the permissions of all current roles into one array. Entries for the same
		/// feature and action from different roles are all kept. Returns null when no roles can be
		/// resolved.
		/// </summary>
		public IEnumerable<FeaturePermission> GetFeaturePermissions(Context context) {
			IEnumerable<Role> roles = BTRole.GetCurrentRoles(context);

			if (null == roles) {
				return null;
			}

			return roles.SelectMany(x => x.Permissions).ToArray();
		}
		/// <summary>
		/// Returns null when RoleCreator cannot build the role, otherwise a snapshot array of its
		/// permissions.
		/// </summary>
		public IEnumerable<FeaturePermission> GetFeaturePermissions(int roleId, Context context) {
			Role role = RoleCreator.Instance.Create(roleId, context);

			if (null == role) {
				return null;
			}

			return role.Permissions.ToArray();
		}
		/// <summary>
		/// Bypasses the cache and the type-based shortcuts of GetAccess, so the given role ids go
		/// straight through the license and database checks.
		/// </summary>
		public FeaturePermission GetFeaturePermission(int[] roleId, int featureId, int actionId, Context context) {
			return this.DoGetAcces(featureId, actionId, roleId, context);
		}



		public void AddFeaturePermission(Role role, Type type, int actionId, FeaturePermissionAccess access) {
			this.AddFeaturePermission(
				role,
				this.GetClassIdForPermission(type),
				actionId,
				access
			);
		}
		/// <summary>
		/// Keeps at most one entry per feature and action from this method's side. The first
		/// matching entry is overwritten in place, and only a missing one is created, so calling
		/// twice does not add a duplicate.
		/// </summary>
		public void AddFeaturePermission(Role role, int featureId, int actionId, FeaturePermissionAccess access = FeaturePermissionAccess.Allowed) {
			FeaturePermission permission = role.Permissions.FirstOrDefault(x => x.FeatureId == featureId && x.ActionId == actionId);

			if (null == permission) {
				role.Permissions.Add(this.CreateFeaturePermission(role, featureId, actionId, access));
			}
			else {
				permission.Access = access;
			}
		}

		/// <summary>
		/// Same upsert as AddFeaturePermission, but the access value must be given explicitly.
		/// </summary>
		public void SetFeaturePermission(Role role, int featureId, int actionId, FeaturePermissionAccess access) {
			FeaturePermission permission = role.Permissions.FirstOrDefault(x => x.FeatureId == featureId && x.ActionId == actionId);

			if (permission == null) {
				permission = CreateFeaturePermission(role, featureId, actionId, access);
				role.Permissions.Add(permission);
			}
			else {
				permission.Access = access;
			}
		}

		public void RemoveFeaturePermission(Role role, Type type, int actionId) {
			this.RemoveFeaturePermission(
				role,
				this.GetClassIdForPermission(type),
				actionId
			);
		}
		/// <summary>
		/// Matches are copied to a list first so the Permissions collection is not changed while it
		/// is being enumerated. The cast requires Permissions to be a
		/// Collection&lt;FeaturePermission&gt; at run time and throws otherwise.
		/// </summary>
		public void RemoveFeaturePermission(Role role, int featureId, int actionId) {
			List<FeaturePermission> permissions = role.Permissions.Where(x => x.FeatureId == featureId && x.ActionId == actionId).ToList();

			if (permissions.Any()) {
				foreach (FeaturePermission permission in permissions) {
					((Collection<FeaturePermission>)role.Permissions).Remove(permission);
				}
			}
		}


		public FeaturePermission CreateFeaturePermission(Role role, int featureId, int actionId, FeaturePermissionAccess access) {
			return new FeaturePermission(role.Context) {
				FeatureId = featureId,
				ActionId = actionId,
				Access = access,
				RoleId = role.Id
			};
		}


		/// <summary>
		/// Looks up the current user's row for this object under the mapped class id. The passed
		/// userLoginId decides whose row is read.
		/// </summary>
		public DataPermission GetDataPermission(BusinessObject businessObject, int userLoginId) {
			return this.GetDataPermission(this.GetClassIdForPermission(businessObject.GetType()), businessObject.Id, userLoginId, businessObject.Context);
		}

		/// <summary>
		/// All definitions are loaded together into one dictionary cached under the key "All". An
		/// unknown feature id therefore gives null without another load.
		/// </summary>
		public FeaturePermissionDefinition GetFeatureDefintion(int featureId, Context context) {
			string cacheKey = JCCache.Instance.ComputeKey(typeof(FeaturePermission), "All", context, "");
			Dictionary<int, FeaturePermissionDefinition> definitions = JCCache.Instance.AddOrGetExisting(cacheKey, 120, () => {
				return this.DoLoadFeatureDefinition(context);
			});

			FeaturePermissionDefinition definition = null;
			definitions.TryGetValue(featureId, out definition);

			return definition;
		}

		/// <summary>
		/// Shares the "All" cache entry with GetFeatureDefintion, so whichever is called first
		/// loads the definitions for both.
		/// </summary>
		public IEnumerable<FeaturePermissionDefinition> GetAllFeatureDefintions(Context context) {
			string cacheKey = JCCache.Instance.ComputeKey(typeof(FeaturePermission), "All", context, "");
			return JCCache.Instance.AddOrGetExisting(cacheKey, 120, () => {
				return this.DoLoadFeatureDefinition(context);
			}).Values;
		}

		/// <summary>
		/// ToDictionary throws if two definitions share a FeatureId, so feature ids must be unique
		/// in storage.
		/// </summary>
		private Dictionary<int, FeaturePermissionDefinition> DoLoadFeatureDefinition(Context context) {
			FeaturePermissionDefinitionCollection definitions = new FeaturePermissionDefinitionCollection(context);

			definitions.Load();

			return definitions.ToDictionary(x => x.FeatureId);
		}

		// Functions for Permission management UI

		/// <summary>
		/// Used for manage rights, which item not to be visible in the list
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public IEnumerable<FeaturePermissionDefinition> GetHiddenFeatureDefinitions(Context context) {
			// A definition with no AvailableFlags set at all is the one to hide.
			return this.GetAllFeatureDefintions(context).Where(x => x.AvailableFlags == 0);
		}

		/// <summary>
		/// Double-checked creation under a lock on the context object ensures one clone per context
		/// even with concurrent callers. The clone shares the same Storage and has CurrentLoginId
		/// 0, which the login-0 branches in this class treat as unauthenticated. It is cached in
		/// the context, so later calls return the same instance.
		/// </summary>
		public Context GetUnrestrictedContext(Context context) {
			Context unrestrictedContext = context["UnrestrictedContext"] as Context;

			if (unrestrictedContext == null) {
				lock (context) {
					unrestrictedContext = context["UnrestrictedContext"].CastTo<Context>();
					if (unrestrictedContext == null) {
						unrestrictedContext = context.Clone();

						unrestrictedContext.Storage = context.Storage;
						unrestrictedContext.CurrentLoginId = 0;

						context["UnrestrictedContext"] = unrestrictedContext;
					}
				}
			}

			return unrestrictedContext;
		}

		/// <summary>
		/// Emits an EXISTS sub-query that is true when the current login has a DataPermission row
		/// for the outer row's id with a matching access bit. idColumnName is inserted as-is, so it
		/// must name a column of the outer query. The caller places the WHERE or AND before it.
		/// </summary>
		internal void AppendPermissionQuery(QueryBuilder queryBuilder, Type type, string idColumnName, int actionId, Context context) {
			StorageAttributesMapper attributesMapping = context.Storage.GetAttributesMapping(CoreLoginEntity.DataPermission);

			queryBuilder += "EXISTS (";

			queryBuilder += "SELECT true";
			queryBuilder += "FROM " + context.Storage.TableName(CoreLoginEntity.DataPermission);
			queryBuilder += "WHERE ";

			queryBuilder += attributesMapping.Get(DataPermissionAttributes.ObjectClassId) + " = " + this.GetClassIdForPermission(type);
			queryBuilder += "AND ";
			queryBuilder += attributesMapping.Get(DataPermissionAttributes.ObjectId) + " = " + idColumnName + "";
			queryBuilder += "AND ";
			queryBuilder += attributesMapping.Get(DataPermissionAttributes.UserLoginId) + " = " + context.CurrentLoginId;
			queryBuilder += "AND ";
			queryBuilder += "(" + attributesMapping.Get(DataPermissionAttributes.Access) + " & " + ((int)this.GetAccessLevel(actionId)) + ") <> 0";

			queryBuilder += ")";
		}

		/// <summary>
		/// Like AppendPermissionQuery, but the class id is matched against the list from
		/// ClassIds.GetDerivedClassIds rather than a single mapped id. Rows stored under any of
		/// those ids then qualify.
		/// </summary>
		internal void AppendDerivedDataPermissionQuery(QueryBuilder queryBuilder, Type type, string idColumnName, int actionId, Context context) {
			StorageAttributesMapper attributesMapping = context.Storage.GetAttributesMapping(CoreLoginEntity.DataPermission);

			queryBuilder += "EXISTS (";

			queryBuilder += "SELECT true";
			queryBuilder += "FROM " + context.Storage.TableName(CoreLoginEntity.DataPermission);
			queryBuilder += "WHERE ";

			queryBuilder += attributesMapping.Get(DataPermissionAttributes.ObjectClassId) + " IN " + queryBuilder.FormatParam(ClassIds.GetDerivedClassIds(type, true));
			queryBuilder += "AND ";
			queryBuilder += attributesMapping.Get(DataPermissionAttributes.ObjectId) + " = " + idColumnName + "";
			queryBuilder += "AND ";
			queryBuilder += attributesMapping.Get(DataPermissionAttributes.UserLoginId) + " = " + context.CurrentLoginId;
			queryBuilder += "AND ";
			queryBuilder += "(" + attributesMapping.Get(DataPermissionAttributes.Access) + " & " + ((int)this.GetAccessLevel(actionId)) + ") <> 0";

			queryBuilder += ")";
		}

		/// <summary>
		/// Unauthenticated users, or those with access to feature -719 action 1, only get the
		/// restriction-level filter. Others first get the authorised-actor sub-query, joined with
		/// WHERE or AND depending on whether the builder already has a WHERE.
		/// </summary>
		internal void AppendAuthorizedMatterActor(QueryBuilder queryBuilder, String matterIdColumnName, String isRestrictedColumnName, Context context) {

			//s'il n'y a pas d'usager connecté
			if (context.CurrentLoginId == 0 || this.HasAccess(-719, 1, context)) {

				this.AppendRestriction(queryBuilder, matterIdColumnName, context);
				return;
			}


			bool restrictionWasAdded = false;


			//s'il n'y a pas de "where" dans le query builer, on ajoute "where"
			if (!queryBuilder.ContainsKeyword("WHERE", 0)) {
				queryBuilder += "WHERE";
				restrictionWasAdded = true;
			}

			if (!restrictionWasAdded) {
				queryBuilder += "AND";
			}

			// AppendRestriction runs after this and adds its own WHERE or AND, so the two
			// conditions end up AND-ed.
			BuildAuthorisedMatterSubQuery(queryBuilder, matterIdColumnName, isRestrictedColumnName, context);

			this.AppendRestriction(queryBuilder, matterIdColumnName, context);
		}


		/// <summary>
		/// Builds up to three extra criteria. The authorised-actor one applies to logged-in users
		/// without access to feature -719 action 1. The data-permission one applies only when
		/// Matter access is Restricted, using the Read action. The restriction-level one applies
		/// when a restriction level is set. Each one stays null when its condition does not hold.
		/// </summary>
		internal ICriteria AppendAuthorizedMatterActor(ICriteria criteria, string matterIdColumnName, string isRestrictedColumnName, Context context) {
			ICriteria subCriteria = null;
			//s'il y a un user connecté
			if (context.CurrentLoginId != 0 && !this.HasAccess(-719, 1, context)) {

				subCriteria = GetAuthorisedMatterCriteria(matterIdColumnName, isRestrictedColumnName, context);
			}

			ICriteria subCriteria2 = null;
			if (this.GetAccess(typeof(Matter), 1, context) == FeaturePermissionAccess.Restricted) {
				QueryBuilder qb = context.Storage.CreateQueryBuilder();
				this.AppendDerivedDataPermissionQuery(qb, typeof(Matter), matterIdColumnName, BTFeaturePermission.Actions.Read, context);
				// The sub-query text is wrapped as a literal criterion. Trailing semicolons are
				// trimmed so it can sit inside a larger WHERE clause.
				subCriteria2 = new Criterion(null, null, new Litteral(qb.CommandText.TrimEnd(';')), Criterion.Operators.Literal);
			}

			ICriteria subCriteria3 = this.GetRestrictionCriteria(matterIdColumnName, context);
			return BTCriteria.JoinCriteria(criteria, subCriteria, subCriteria3, subCriteria2);
		}

		//Fonction identique à AppendAuthorizedMatterActor pour la table Actor
		internal ICriteria AppendAuthorizedActor(ICriteria criteria, string targetActorIdColumnName, string isRestrictedColumnName, Context context) {
			ICriteria subCriteria = null;
			//s'il y a un user connecté
			if (context.CurrentLoginId != 0 &&
				!this.HasAccess(-1107, 1, context)
				) {
				subCriteria = GetAuthorisedActorCriteria(targetActorIdColumnName, isRestrictedColumnName, context);
			}
			return BTCriteria.JoinCriteria(criteria, subCriteria);
		}

		/// <summary>
		/// Appends the text produced by AuthorizedMatterActor.GetHasAccessQuery for the current
		/// user's actor to the builder and returns the same builder.
		/// </summary>
		private static QueryBuilder BuildAuthorisedMatterSubQuery(QueryBuilder queryBuilder, string matterIdColumnName, string isRestrictedColumnName, Context context) {
			StorageAttributesMapper attributesMapping = context.Storage.GetAttributesMapping(MatterEntity.AuthorizedMatterActor);
			queryBuilder.Append(AuthorizedMatterActor.GetHasAccessQuery(context.GetCurrentUserActorId(), matterIdColumnName, isRestrictedColumnName, context));
			return queryBuilder;
		}
		/// <summary>
		/// Does nothing when the restriction level is None. Otherwise it requires a non-deleted,
		/// non-user-defined AuthorizedMatterActor row linking the outer matter to one of the actors
		/// allowed by the restriction.
		/// </summary>
		internal void AppendRestriction(QueryBuilder queryBuilder, string matterIdColumnName, Context context) {
			RestrictionLevel restriction = context.GetCurrentRestriction();

			if (restriction == RestrictionLevel.None) {
				return;
			}

			bool restrictionWasAdded = false;

			if (!queryBuilder.ContainsKeyword("WHERE", 0)) {
				queryBuilder += "WHERE";
				restrictionWasAdded = true;
			}

			if (!restrictionWasAdded) {
				queryBuilder += "AND";
			}

			// The list always holds at least the current user's actor id, so the IN clause below
			// is never empty.
			IEnumerable<int> users = this.GetActorIdsFromRestriction(restriction, context);
			StorageAttributesMapper attributesMapping = context.Storage.GetAttributesMapping(MatterEntity.AuthorizedMatterActor);

			queryBuilder += "EXISTS (";

			queryBuilder += "SELECT true";
			queryBuilder += "FROM " + context.Storage.TableName(MatterEntity.AuthorizedMatterActor);
			queryBuilder += "WHERE ";
			queryBuilder += attributesMapping.Get(AuthorizedMatterUserAttributes.MatterId) + " = " + matterIdColumnName;
			queryBuilder += "AND ";
			queryBuilder += attributesMapping.Get(AuthorizedMatterUserAttributes.IsUserDefined) + " = " + queryBuilder.FormatParam(false);
			queryBuilder += "AND ";
			queryBuilder += attributesMapping.Get(AuthorizedMatterUserAttributes.ActorId) + " in (" + String.Join(",", users) + ")";
			queryBuilder += "AND ";
			queryBuilder += attributesMapping.Get(TrackingAttributes.Deleted) + " = false";

			queryBuilder += ")";
		}
		/// <summary>
		/// Builds the same EXISTS clause as AppendRestriction, but returns it as a literal
		/// criterion instead of appending to a builder. It returns null when no restriction
		/// applies.
		/// </summary>
		internal ICriteria GetRestrictionCriteria(string matterIdColumnName, Context context) {
			RestrictionLevel restriction = context.GetCurrentRestriction();

			if (restriction == RestrictionLevel.None) {
				// Empty sub query
				return null;
			}

			QueryBuilder queryBuilder = context.Storage.CreateQueryBuilder();
			IEnumerable<int> users = this.GetActorIdsFromRestriction(restriction, context);
			StorageAttributesMapper attributesMapping = context.Storage.GetAttributesMapping(MatterEntity.AuthorizedMatterActor);

			queryBuilder += "EXISTS (";

			queryBuilder += "SELECT true";
			queryBuilder += "FROM " + context.Storage.TableName(MatterEntity.AuthorizedMatterActor);
			queryBuilder += "WHERE ";
			queryBuilder += attributesMapping.Get(AuthorizedMatterUserAttributes.MatterId) + " = " + matterIdColumnName;
			queryBuilder += "AND ";
			queryBuilder += attributesMapping.Get(AuthorizedMatterUserAttributes.IsUserDefined) + " = " + queryBuilder.FormatParam(false);
			queryBuilder += "AND ";
			queryBuilder += attributesMapping.Get(AuthorizedMatterUserAttributes.ActorId) + " in (" + String.Join(",", users) + ")";
			queryBuilder += "AND ";
			queryBuilder += attributesMapping.Get(TrackingAttributes.Deleted) + " = false";

			queryBuilder += ")";

			Litteral subQuery = new Litteral(queryBuilder.CommandText.TrimEnd(';'));
			return new Criterion(null, null, subQuery, Criterion.Operators.Literal);
		}
		private static ICriteria GetAuthorisedMatterCriteria(string matterIdColumnName, string isRestrictedColumnName, Context context) {
			QueryBuilder queryBuilder = context.Storage.CreateQueryBuilder();

			queryBuilder.Append(AuthorizedMatterActor.GetHasAccessQuery(context.GetCurrentUserActorId(), matterIdColumnName, isRestrictedColumnName, context));

			Litteral subQuery = new Litteral(queryBuilder.CommandText.TrimEnd(';'));
			return new Criterion(null, null, subQuery, Criterion.Operators.Literal);
		}

		private static ICriteria GetAuthorisedActorCriteria(string targetActorIdColumnName, string isRestrictedColumnName, Context context) {
			QueryBuilder queryBuilder = context.Storage.CreateQueryBuilder();

			queryBuilder.Append(AuthorizedActor.GetHasAccessQuery(context.GetCurrentUserActorId(), targetActorIdColumnName, isRestrictedColumnName, context));

			Litteral subQuery = new Litteral(queryBuilder.CommandText.TrimEnd(';'));
			return new Criterion(null, null, subQuery, Criterion.Operators.Literal);
		}

		/// <summary>
		/// Cached per current user actor and restriction level with timeout 2. Profiles are not
		/// part of the key, so users sharing an actor id and level share the result.
		/// </summary>
		public IEnumerable<int> GetActorIdsFromRestriction(RestrictionLevel restriction, Context context) {
			IEnumerable<int> profile = context.CurrentProfileIds;

			string cacheKeyContent = String.Format("{0}_{1}_{2}", "GetActorIdsFromRestriction", context.GetCurrentUserActorId(), restriction);
			string cacheKey = JCCache.Instance.ComputeKey(typeof(PermissionManager), cacheKeyContent, context);

			return JCCache.Instance.AddOrGetExisting<IEnumerable<int>>(cacheKey, 2, () => {
				return this.DoGetActorIdsFromRestriction(restriction, context);
			});
		}

		/// <summary>
		/// A HashSet removes duplicates. For example, current actor 5 with colleagues whose actors
		/// are 5 and 8 gives {5, 8}. Restriction levels other than the two handled here yield only
		/// the current user's actor.
		/// </summary>
		private IEnumerable<int> DoGetActorIdsFromRestriction(RestrictionLevel restriction, Context context) {
			HashSet<int> users = new HashSet<int>();
			users.Add(context.GetCurrentUserActorId());

			if (restriction == RestrictionLevel.CurrentUserAndColleaguesOnly) {
				Employee employee = context.GetCurrentUserEmployee();

				if (employee != null) {
					users.AddRange(employee.Colleagues.Select(x => x.EmployeeRef.ActorId));
				}
			}
			else if (restriction == RestrictionLevel.CurrentInfoBureauOnly) {
				InfoBureau infoBureau = context.GetCurrentInfoBureau();
				if (infoBureau != null) {
					EmployeeCollection employees = new EmployeeCollection(context);
					// Collects the ActorId of every employee whose InfoBureauId equals the current
					// info bureau. A null or empty result leaves the set as it is.
					var employeesIds = employees.GetIds(EmployeeAttributes.ActorId, new Criterion(BusinessEntity.Employee, EmployeeAttributes.InfoBureauId, infoBureau.Id, Criterion.Operators.Equal));
					if (employeesIds != null && employeesIds.Count > 0) {
						users.AddRange(employeesIds);
					}
				}
			}

			return users;
		}


		/// <summary>
		/// Adds nothing when the context returns a null or empty bureau id list. Otherwise
		/// AppendWhereOrAnd supplies the joining keyword before the IN condition.
		/// </summary>
		internal void AppendBureauIdsRestriction(QueryBuilder queryBuilder, String bureauIdColumnName, Context context) {
			int[] refusedBureauIds = context.GetCurrentRestrictionBureauIds();
			//s'il ya des bureaux a bloquer
			if (refusedBureauIds != null && refusedBureauIds.Any()) {
				queryBuilder.AppendWhereOrAnd();
				queryBuilder += "" + bureauIdColumnName + " in (" + String.Join(",", refusedBureauIds) + ")";
			}
		}

		/// <summary>
		/// Returns null when there are no bureau ids. Otherwise it returns a criteria holding the
		/// IN condition as raw SQL text on the given column.
		/// </summary>
		public Criteria GetBureauIdsRestriction(Context context, String bureauIdColumnName) {
			int[] refusedBureauIds = context.GetCurrentRestrictionBureauIds();
			//s'il ya des bureaux a bloquer
			if (refusedBureauIds != null && refusedBureauIds.Any()) {
				Litteral litteral = new Litteral("" + bureauIdColumnName + " in (" + String.Join(",", refusedBureauIds) + ")");
				Criteria criteria = new Criteria();
				criteria.Add(new Criterion(null, null, litteral, Criterion.Operators.Literal),Criteria.LogicalOperartors.And);
				return criteria;
			}
			return null;
		}

		/// <summary>
		/// Same as the string overload, but the column is given as an entity and attribute pair and
		/// the ids go into an In criterion.
		/// </summary>
		public Criteria GetBureauIdsRestriction(Context context, Enum entity, Enum attribute) {
			int[] refusedBureauIds = context.GetCurrentRestrictionBureauIds();
			//s'il ya des bureaux a bloquer
			if (refusedBureauIds != null && refusedBureauIds.Any()) {
				Criteria criteria = new Criteria();
				criteria.Add(new Criterion(entity, attribute, refusedBureauIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
				return criteria;
			}
			return null;
		}


		/// <summary>
		/// A null or empty bureau id list allows every bureau.
		/// </summary>
		public Boolean BureauIdIsAllowed(Context context, int bureauId) {
			int[] refusedBureauIds = context.GetCurrentRestrictionBureauIds();
			//s'il ya des bureaux a bloquer
			return refusedBureauIds == null || !refusedBureauIds.Any() || refusedBureauIds.Contains(bureauId);
		}

		/// <summary>
		/// Skipped for login id 0 and when there are no disallowed matter types. Otherwise the
		/// matter type classification must not be one of the listed classification ids.
		/// </summary>
		internal void AppendMatterTypeRestrictions(QueryBuilder queryBuilder, Context context) {
			if (context.CurrentLoginId == 0) {
				return;
			}
			IEnumerable<ClassificationItem> restrictedMatterType = BTMatter.GetNotAllowedMatterType(context);

			if (restrictedMatterType == null || restrictedMatterType.Count() == 0) {
				return;
			}

			int[] restrictedMatterTypeIds = restrictedMatterType.Select(x => x.Id).ToArray();

			bool restrictionWasAdded = false;

			if (!queryBuilder.ContainsKeyword("WHERE", 0)) {
				queryBuilder += "WHERE";
				restrictionWasAdded = true;
			}

			if (!restrictionWasAdded) {
				queryBuilder += "AND";
			}

			StorageAttributesMapper attributesMapping = context.Storage.GetAttributesMapping(MatterEntity.Matter);

			queryBuilder += " (";
			queryBuilder += " " + attributesMapping.Get(MatterAttributes.MatterTypeClassificationId) + " NOT IN " + queryBuilder.FormatParam(restrictedMatterTypeIds);
			queryBuilder += " )";
		}

		#region Permmission Def

		/// <summary>
		/// Filled once by Initialize with one instance of each discovered PermissionDefinition
		/// type, and never changed afterwards.
		/// </summary>
		List<PermissionDefinition> m_PermissionDefs = null;
		public IEnumerable<PermissionDefinition> PermissionDefs {
			get { return m_PermissionDefs; }
		}

		/// <summary>
		/// Each definition's Initialize must run before its PermissionDescriptor is read. Only data
		/// descriptors with a positive FeatureId add mappings: the feature id maps to itself and
		/// each derived class id maps to it. Dictionary.Add throws on a class id that is already
		/// present, so the same id must not be claimed twice.
		/// </summary>
		private void Initialize() {
			m_PermissionDefs = new List<PermissionDefinition>();
			m_ClassIdsMappings = new Dictionary<int, int>();

			this.AddPermissionDefs();

			foreach (PermissionDefinition definition in m_PermissionDefs) {
				definition.Initialize();

				if (definition.PermissionDescriptor.FeatureId > 0 && definition.PermissionDescriptor is PermissionDataDescriptor) {
					m_ClassIdsMappings.Add(definition.PermissionDescriptor.FeatureId, definition.PermissionDescriptor.FeatureId);

					foreach (int derivedId in (definition.PermissionDescriptor as PermissionDataDescriptor).DerivedClassIds) {
						m_ClassIdsMappings.Add(derivedId, definition.PermissionDescriptor.FeatureId);
					}
				}
			}
		}

		/// <summary>
		/// First scans assemblies already loaded. Then it loads any OBVATO.*.dll beside the
		/// executing assembly whose file name does not start a loaded assembly's full name, and
		/// scans it too. Any exception here ends the scan and is swallowed, leaving only the
		/// definitions gathered so far.
		/// </summary>
		private void AddPermissionDefs() {
			try {
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies().ToArray();

				foreach (Assembly assembly in assemblies) {
					this.AddPermissionDefs(assembly);
				}

				string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

				string[] assemblyFiles = Directory.EnumerateFiles(dir, "OBVATO.*.dll")
					.Where(x => !assemblies.Any(a => a.FullName.StartsWith(Path.GetFileNameWithoutExtension(x), StringComparison.InvariantCultureIgnoreCase)))
					.ToArray()
				;

				foreach (string assemblyPath in assemblyFiles) {
					this.AddPermissionDefs(assemblyPath);
				}
			}
			catch (Exception) {
				// Error with assemblies and system assemblies
			}
		}
		/// <summary>
		/// Creates one instance of each concrete PermissionDefinition subclass.
		/// Activator.CreateInstance needs a public parameterless constructor. If GetTypes or a
		/// constructor throws, the catch skips the rest of that assembly.
		/// </summary>
		private void AddPermissionDefs(Assembly assembly) {
			try {
				if (assembly != null) {
					Type definitionType = typeof(PermissionDefinition);

					foreach (Type type in assembly.GetTypes()) {
						if (type.IsClass && !type.IsAbstract && definitionType.IsAssignableFrom(type)) {
							m_PermissionDefs.Add(Activator.CreateInstance(type) as PermissionDefinition);
						}
					}
				}
			}
			catch (Exception) {
				// Error with the current assembly, possibly a system assemnly
			}
		}

		/// <summary>
		/// Types covered by a definition resolve to its feature id, and all others keep their own
		/// class id. For example, a derived class listed under feature F returns F.
		/// </summary>
		public int GetClassIdForPermission(Type type) {
			int classId = ClassIds.Get(type);

			if (m_ClassIdsMappings.ContainsKey(classId)) {
				// Use a mapping
				return m_ClassIdsMappings[classId];
			}

			return classId;
		}

		/// <summary>
		/// LoadFrom failures are caught, so a file that is not a loadable assembly is skipped.
		/// </summary>
		private void AddPermissionDefs(string assemblyPath) {
			try {
				Assembly assembly = Assembly.LoadFrom(assemblyPath);

				if (assembly != null) {
					this.AddPermissionDefs(assembly);
				}
			}
			catch (Exception) {
				// Error with the current assembly, possibly a system assemnly
			}
		}

		/// <summary>
		/// Builds the permission in steps, and the first denial wins. Any non-Read action is denied
		/// unless the modification license is registered. Feature ids below 0 or from 10000 up must
		/// have a definition, a registered license and an access type allowing them. Then admin
		/// roles are allowed, and other roles load the stored row. When the context holds no
		/// LicencingValidator, all license and access-type checks are skipped.
		/// </summary>
		private FeaturePermission DoGetAcces(int classId, int actionId, int[] roleId, Context context) {
			FeaturePermission access = new FeaturePermission(context);
			access.Tracker.Stop();

			// Check licence
			ILicencingValidator licencingValidator = context["LicencingValidator"] as ILicencingValidator;

			if (actionId != BTFeaturePermission.Actions.Read && licencingValidator != null && !licencingValidator.IsRegistered(c_AllowModification)) {
				access.Access = FeaturePermissionAccess.Denied;

				return access;
			}

			if (classId < 0) {
				// Check feature licences
				FeaturePermissionDefinition definition = this.GetFeatureDefintion(classId, context);

				if (null == definition) {
					access.Access = FeaturePermissionAccess.Denied;

					return access;
				}

				if (!string.IsNullOrEmpty(definition.License)) {
					if (licencingValidator != null && !licencingValidator.IsRegistered(definition.License)) {
						access.Access = FeaturePermissionAccess.Denied;

						return access;
					}
				}

				//Check si l'access n'est pas interdit pour le type d'access actuel (Normal, SDK, ADM);
				if (!string.IsNullOrWhiteSpace(context.CurrentAccessTypeCode)) {
					// Negative feature ids are checked against the access type under their own id.
					if (licencingValidator != null && !licencingValidator.HasAccess(context.CurrentAccessTypeCode, classId, actionId)) {
						access.Access = FeaturePermissionAccess.Denied;

						return access;
					}
				}
			}
			else if (classId >= 10000) {
				// Check feature licences
				FeaturePermissionDefinition definition = this.GetFeatureDefintion(classId, context);

				if (null == definition) {
					access.Access = FeaturePermissionAccess.Denied;

					return access;
				}

				if (!string.IsNullOrEmpty(definition.License)) {
					if (licencingValidator != null && !licencingValidator.IsRegistered(definition.License)) {
						access.Access = FeaturePermissionAccess.Denied;

						return access;
					}
				}

				//Check si l'access n'est pas interdit pour le type d'access actuel (Normal, SDK, ADM);
				if (!string.IsNullOrWhiteSpace(context.CurrentAccessTypeCode)) {
					// For ids of 10000 and above, the access-type check uses the definition's
					// ParentFeatureId instead of the feature id itself.
					if (licencingValidator != null && !licencingValidator.HasAccess(context.CurrentAccessTypeCode, definition.ParentFeatureId, actionId)) {
						access.Access = FeaturePermissionAccess.Denied;

						return access;
					}
				}
			}

			// Check in the database
			if (roleId.Contains(0) ||
				roleId.Contains(BTRole.GetId(OBVATO.Classes.RoleSystemId.SystemAdmin, context))) {
				// Administrator has all rights
				access.Access = FeaturePermissionAccess.Allowed;
			}
			else {
				// Select profile...
				Criteria criteria = new Criteria();
				criteria.Add(new Criterion(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.FeatureId, classId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
				criteria.Add(new Criterion(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.ActionId, actionId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
				criteria.Add(new Criterion(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.RoleId, roleId.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);

				// Loads a FeaturePermission row matching the feature, the action and any of the
				// given roles. If no row loads without error, the result is Denied.
				if (access.Load(criteria) != LoadErrors.NoError) {
					access.Access = FeaturePermissionAccess.Denied;
				}
			}

			return access;
		}

		/// <summary>
		/// Starts from Read and ORs in the action's bits. Write gives Read|Modify, Delete gives
		/// Read|Delete, and an unknown action id gives Read alone.
		/// </summary>
		private DataPermissionAccess GetAccessLevel(int actionId) {
			DataPermissionAccess access = DataPermissionAccess.Read;

			switch (actionId) {
				case BTFeaturePermission.Actions.Read:
					access |= DataPermissionAccess.Read;
					break;
				case BTFeaturePermission.Actions.Write:
					access |= DataPermissionAccess.Read;
					access |= DataPermissionAccess.Modify;
					break;
				case BTFeaturePermission.Actions.Modify:
					access |= DataPermissionAccess.Modify;
					break;
				case BTFeaturePermission.Actions.Delete:
					access |= DataPermissionAccess.Delete;
					break;
			}

			return access;
		}

		/// <summary>
		/// Returns null when no row loads without error. HasAccess treats that null as no access to
		/// the object.
		/// </summary>
		private DataPermission GetDataPermission(int classId, int id, int userId, Context context) {
			DataPermission dataPermission = new DataPermission(context);

			Criteria criteria = new Criteria();
			criteria.Add(new Criterion(CoreLoginEntity.DataPermission, DataPermissionAttributes.ObjectClassId, classId), Criteria.LogicalOperartors.And);
			criteria.Add(new Criterion(CoreLoginEntity.DataPermission, DataPermissionAttributes.ObjectId, id), Criteria.LogicalOperartors.And);
			criteria.Add(new Criterion(CoreLoginEntity.DataPermission, DataPermissionAttributes.UserLoginId, userId), Criteria.LogicalOperartors.And);

			if (dataPermission.Load(criteria) != LoadErrors.NoError) {
				return null;
			}

			return dataPermission;
		}

		/// <summary>
		/// Id 0 or no restriction level returns true without a query. Otherwise the result is true
		/// only when a MatterCollection query for that id in this context returns at least one id.
		/// </summary>
		private bool HasMatterAuthorisation(int id, Context context) {
			if (id == 0 || context.GetCurrentRestriction() == RestrictionLevel.None)
				return true;
			MatterCollection matters = new MatterCollection(context);
			return matters.GetIds(StandardAttributes.Id, new Criterion(MatterEntity.Matter, StandardAttributes.Id, id)).Count != 0;
		}

		#endregion
	}
}
