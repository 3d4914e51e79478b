/*
 * Static helpers for user logins. One group builds query criteria from search words, filters and
 * extra criteria, and feeds them to user-login report loads, id lists, counts and filter syncing.
 * Another looks up logins by user name, alias, user code, role or actor, and generates new user
 * codes. The restriction helpers combine a login's own restriction levels with the licence
 * defaults. Change throttling keeps a per-action attempt counter and a next-try time on the login,
 * and persists them with Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Licensing.MetaData;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools
{
	public static class BTUserLogin
	{
		/// <summary>
		/// Attempt count at which a warning is returned; any attempt past it triggers the cooldown
		/// in CanAccomplishChange.
		/// </summary>
		private const int MaxChangeAttempts = 5;
		/// <summary>
		/// Length of the lockout applied once MaxChangeAttempts is exceeded; also inserted into the
		/// warning text.
		/// </summary>
		private const int ChangeCooldownMinutes = 15;

		/// <summary>
		/// Runs a user-login report over the criteria from BuildUserLoginReportCriteria, applying
		/// the given sort, offset and limit. Returns null when the load fails, so callers must
		/// check for null.
		/// </summary>
		public static UserLoginReport GetUserLoginReport(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null,
			ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
		{
			UserLoginReport userLoginReport = new UserLoginReport(context);
			ICriteria criteria = BuildUserLoginReportCriteria(searchWords, filters, additionalCriteria);
			userLoginReport.SortDescriptor = sortDescriptor;

			Status status = Status.Success;
			// With an attribute list only those attributes are queried; otherwise the full report
			// is loaded.
			if (attributes != null)
				status = userLoginReport.Query(attributes, criteria, offset, limit);
			else
				status = userLoginReport.Load(criteria, offset, limit);
			if (status != Status.Success)
				userLoginReport = null;
			return userLoginReport;
		}

		/// <summary>
		/// Uses the same criteria as the report, so the returned ids match the rows
		/// GetUserLoginReport would return for the same inputs.
		/// </summary>
		public static List<int> GetUserLoginReportIds(Context context, Enum entity, Enum idAttribute, string alias = null, SortDescriptor sortDescriptor = null,
			string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null)
		{
			UserLoginReport userLoginReport = new UserLoginReport(context);
			Criteria criteria = BuildUserLoginReportCriteria(searchWords, filters, additionalCriteria);
			userLoginReport.SortDescriptor = sortDescriptor;
			return userLoginReport.GetIds(entity, idAttribute, alias, criteria);
		}

		/// <summary>
		/// Builds its criteria the same way as GetUserLoginReport, so the count matches the rows
		/// that call would return.
		/// </summary>
		public static long GetUserLoginReportCount(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
		{
			UserLoginReport runningList = new UserLoginReport(context);
			Criteria criteria = BuildUserLoginReportCriteria(searchWords, filters, additionalCritria);
			return runningList.QueryCount(criteria);
		}

		public static UserLoginReportFilters GetUserLoginReportFilters(Context context)
		{
			UserLoginReportFilters filters = new UserLoginReportFilters(context);
			filters.Initialize(true);

			return filters;
		}

		/// <summary>
		/// Does nothing unless the context could be allowed to query UserLogin; otherwise it syncs
		/// the filter collection against the report data.
		/// </summary>
		public static void SyncUserLoginReportFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
		{
			if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(UserLogin), (int)AccessType.Query, context))
			{
				DAUserLoginReport da = new DAUserLoginReport(context.Storage);
				// By default the filters themselves are left out of the criteria, so the available
				// filter values reflect only the search words and additional criteria.
				ICriteria criteria = BuildUserLoginReportCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

				BTFilter.SyncFilters(da, criteria, filters, context);
			}
		}

		/// <summary>
		/// Each non-blank search word becomes a group: actor search string similar to the word, OR
		/// user name like the word. The groups are ANDed together, then the filters and the
		/// additional criteria are ANDed on. For example, ["ann", " ", "smi"] yields two groups,
		/// because the whitespace entry is skipped. Returns null when nothing was added, e.g. all
		/// inputs null or only blank words.
		/// </summary>
		public static Criteria BuildUserLoginReportCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
		{
			Criteria criteria = new Criteria();
			if (searchWords != null)
			{
				foreach (string searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
				{
					Criteria orCriteria = new Criteria();

					orCriteria.Add(new Criterion(IndexedDataEntity.Actor, StandardIndexedAttributes.SearchString, searchWord, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
					orCriteria.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.UserName, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);

					criteria.Add(orCriteria, Criteria.LogicalOperartors.And);
				}
			}

			if (filters != null)
				criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
			if (additionalCritria != null)
				criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);


			return criteria.IsEmpty ? null : criteria;
		}

		/// <summary>
		/// Validates context and userName through Preconditions before the lookup; checkAliasToo is
		/// passed through to UserLogin.Exists.
		/// </summary>
		public static bool Exists(string userName, Context context, bool checkAliasToo = true)
		{
			Preconditions.Create()
				.Requires((context != null), "context is not defined!")
				.Requires(!string.IsNullOrWhiteSpace(userName), "userName is not defined")
				.Check();

			UserLogin login = new UserLogin(context) { UserName = userName };
			return login.Exists(checkAliasToo);
		}

		/// <summary>
		/// Numeric rank per level: None 0, CurrentInfoBureauOnly 1, CurrentUserAndColleaguesOnly 2,
		/// CurrentUserOnly 3. Any other level falls to 0.
		/// </summary>
		public static int GetRestrictionRank(RestrictionLevel level)
		{
			switch (level)
			{
				case RestrictionLevel.None:
					return 0;
				case RestrictionLevel.CurrentUserAndColleaguesOnly:
					return 2;
				case RestrictionLevel.CurrentUserOnly:
					return 3;
				case RestrictionLevel.CurrentInfoBureauOnly:
					return 1;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Any level without its own case, including None and Selection, maps to the All view.
		/// </summary>
		public static EmployeeViewType GetEmployeeViewType(RestrictionLevel restriction)
		{
			switch (restriction)
			{
				case RestrictionLevel.CurrentUserOnly:
					return EmployeeViewType.CurrentUser;
				case RestrictionLevel.CurrentUserAndColleaguesOnly:
					return EmployeeViewType.Team;
				case RestrictionLevel.CurrentInfoBureauOnly:
					return EmployeeViewType.InfoBureau;
				default:
					return EmployeeViewType.All;
			}
		}

		/// <summary>
		/// Inverse of GetEmployeeViewType for the three narrow views; All maps to None, so
		/// Selection → All → None does not round-trip.
		/// </summary>
		public static RestrictionLevel RestrictionFromEmployeeViewType(EmployeeViewType restriction)
		{
			switch (restriction)
			{
				case EmployeeViewType.CurrentUser:
					return RestrictionLevel.CurrentUserOnly;
				case EmployeeViewType.Team:
					return RestrictionLevel.CurrentUserAndColleaguesOnly;
				case EmployeeViewType.InfoBureau:
					return RestrictionLevel.CurrentInfoBureauOnly;
				default:
					return RestrictionLevel.None;
			}
		}

		/// <summary>
		/// Returns the stricter of two levels in the order CurrentUserOnly,
		/// CurrentUserAndColleaguesOnly, CurrentInfoBureauOnly, Selection, None. For example,
		/// (CurrentInfoBureauOnly, CurrentUserAndColleaguesOnly) passes the first three checks and
		/// returns y, CurrentUserAndColleaguesOnly.
		/// </summary>
		public static RestrictionLevel GetMostRestrictiveLevel(RestrictionLevel x, RestrictionLevel y)
		{
			if ((x == y) || x == RestrictionLevel.CurrentUserOnly)
				return x;				
			if (y == RestrictionLevel.CurrentUserOnly)
				return y;				
			if (x == RestrictionLevel.CurrentUserAndColleaguesOnly)
				return x;				
			if (y == RestrictionLevel.CurrentUserAndColleaguesOnly)
				return y;				
			if (x == RestrictionLevel.CurrentInfoBureauOnly)
				return x;				
			if (y == RestrictionLevel.CurrentInfoBureauOnly)
				return y;		
			if (x == RestrictionLevel.Selection)
				return x;
			if (y == RestrictionLevel.Selection)
				return y;

			return RestrictionLevel.None;
		}

		/// <summary>
		/// Lists the timesheet views allowed by the context's timesheet restriction; the looser the
		/// level, the more views are added.
		/// </summary>
		public static IEnumerable<EmployeeViewType> GetTimeSheetViewType(Context context)
		{
			RestrictionLevel restrictionLevel = context.GetCurrentRestrictionTimesheet();
			bool isMultiBureau = BTInfoBureau.IsMultiBureau(context);
			List<EmployeeViewType> views = new List<EmployeeViewType>();
			switch (restrictionLevel)
			{
				case RestrictionLevel.CurrentUserOnly:
					views.Add(EmployeeViewType.CurrentUser);
					break;
				case RestrictionLevel.CurrentUserAndColleaguesOnly:
					views.Add(EmployeeViewType.CurrentUser);
					views.Add(EmployeeViewType.Team);
					break;
				case RestrictionLevel.CurrentInfoBureauOnly:
					views.Add(EmployeeViewType.CurrentUser);
					views.Add(EmployeeViewType.Team);
					// The InfoBureau view is offered only when the installation has several
					// bureaus; with a single bureau, level None yields CurrentUser, Team, All.
					if (isMultiBureau)
						views.Add(EmployeeViewType.InfoBureau);
					break;
				default:
					views.Add(EmployeeViewType.CurrentUser);
					views.Add(EmployeeViewType.Team);
					if (isMultiBureau)
						views.Add(EmployeeViewType.InfoBureau);
					views.Add(EmployeeViewType.All);
					break;
			}
			return views;
		}

		/// <summary>
		/// Loads every user login, collects their actor ids, then loads the matching indexed actors
		/// with a single IN query. Returns an empty collection if the logins fail to load or there
		/// are none.
		/// </summary>
		public static IndexedActorCollection GetActorAccessList(Context context)
		{
			IndexedActorCollection indexedActorCollection = new IndexedActorCollection(context);

			UserLoginCollection userLogins = new UserLoginCollection(context);

			if (userLogins.Load() != Status.Success)
				return indexedActorCollection;

			int[] actorIds = userLogins.Select(x => x.ActorId).ToArray();

			if (actorIds == null || !actorIds.Any())
				return indexedActorCollection;

			indexedActorCollection.Load(new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, actorIds, Criterion.Operators.In));

			return indexedActorCollection;
		}

		/// <summary>
		/// In single-DB mode the base code is the first token of the first name (split on space,
		/// hyphen, comma) plus the last name for a physical actor, or the first four characters of
		/// the display name otherwise. A counter is then appended until no user name matches
		/// case-insensitively. For example, "Anne-Marie" "Dupont" gives "AnneDupont", then
		/// "AnneDupont1", "AnneDupont2" if taken, and finally upper-case. In multi-DB mode the
		/// first e-mail address is returned, or an empty string.
		/// </summary>
		public static string FindNewUserCode(Actor actor, bool isMultiDB, Context context)
		{
			if (!isMultiDB)
			{
				string newCode = "";

				if (actor is PhysicalActor)
				{
					PhysicalActor physicalActor = actor as PhysicalActor;
					newCode = physicalActor.FirstName.Split(new[] { " ", "-", "," }, StringSplitOptions.RemoveEmptyEntries).First() + physicalActor.LastName;
				}
				else if(actor != null)
				{
					newCode = actor.DisplayName.Length > 4 ? actor.DisplayName.Substring(0, 4) : actor.DisplayName;
				}

				int i = 1;
				string temp = newCode;
				bool codeOk = false;
				// Each pass runs a fresh database query, and the counter is appended to the base
				// (temp), not to the previous candidate.
				while (!codeOk)
				{
					UserLoginCollection uc = new UserLoginCollection(context);
					uc.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.UserName, newCode, Criterion.Operators.EqualIgnoreCase));
					if (uc.Any())
						newCode = temp + (i++);
					else
						codeOk = true;
				}

				// Upper-casing after the check keeps the code unique, because the lookup compared
				// case-insensitively.
				return newCode.ToUpper();
			}
			
			return actor != null ? actor.Emails.FirstOrDefault()?.Address ?? string.Empty : string.Empty;
		}

		/// <summary>
		/// Tries an exact user-name load first; only if that finds nothing, and checkAlias is set,
		/// does it resolve an alias to the login that owns it.
		/// </summary>
		public static UserLogin FindByUserName(string userName, bool checkAlias, Context context)
		{
			Preconditions.Create()
				.Requires((context != null), "context is not defined!")
				.Requires(!string.IsNullOrWhiteSpace(userName), "userName is not defined")
				.Check();

			var userLogin = UserLogin.Load(userName, context);
			if (userLogin != null)
				return userLogin;
			if (checkAlias)
			{
				UserAlias ua = BTUserAlias.FindByUserName(userName, context);
				if (ua != null)
					return ua.UserLoginRef;
			}
			return null;
		}

		/// <summary>
		/// Matches user code case-insensitively; returns null on any non-success load status.
		/// </summary>
		public static UserLogin FindByUserCode(string userCode, Context context)
		{
			Preconditions.Create()
				.Requires((context != null), "context is not defined!")
				.Requires(!string.IsNullOrWhiteSpace(userCode), "userName is not defined")
				.Check();

			UserLogin userLogin = new UserLogin(context);
			Status status = userLogin.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.UserCode, userCode, Criterion.Operators.EqualIgnoreCase));
			if (status != Status.Success)
				return null;
			return userLogin;
		}

		/// <summary>
		/// Rejects a new name already used as a user name (aliases not checked there). It also
		/// rejects one used as an alias by a different user; an alias owned by the same user,
		/// compared ignoring case, is allowed. So a user "JDOE" with alias "john" may rename to
		/// "john".
		/// </summary>
		public static bool CanChangeUserName(string currentUserName, string newUserName, Context context)
		{
			//check name is available as a username
			//check name is available as an alias
			
			if(Exists(newUserName, context, false))
				return false;

			if(BTUserAlias.Exists(newUserName, 0, context) && !BTUserAlias.FindByUserName(newUserName, context).UserLoginRef.UserName.Equals(
			currentUserName, StringComparison.InvariantCultureIgnoreCase))
				return false;

			return true;
		}

		/// <summary>
		/// Returns null, not an empty list, for null or empty input; otherwise distinct user names
		/// of logins whose ActorId is in the array.
		/// </summary>
		public static List<string> GetUserNamesFromActorIds(int[] actorIds, Context context)
		{
		    if (actorIds == null || !actorIds.Any())
                return null;
            UserLoginCollection ulc = new UserLoginCollection(context);
            return ulc.GetDistinct<string>(UserLoginAttributes.UserName, new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, actorIds, Criterion.Operators.In));
		}

		/// <summary>
		/// Returns null when no role has the given system id.
		/// </summary>
		public static IEnumerable<UserLogin> GetByRoleSystemId(int roleSystemId, Context context)
		{
			var role = BTRole.GetBySystemId(roleSystemId, context);
			return role == null ? null : GetByRole(role);
		}

		/// <summary>
		/// Returns null if the role links fail to load; otherwise a deferred projection of each
		/// link's UserLogin, evaluated when enumerated.
		/// </summary>
		public static IEnumerable<UserLogin> GetByRole(Role role)
		{
			RoleLinkCollection rlc = new RoleLinkCollection(role.Context);
			Status status = rlc.Load(new Criterion(CoreLoginEntity.RoleLink, RoleLinkAttributes.RoleId, role.Id, Criterion.Operators.Equal));

            return status != Status.Success ? null : rlc.Select(x => x.UserLogin);
		}

        /// <summary>
        /// Loads logins flagged IsSupport, sorted by user name ascending; null on load failure.
        /// </summary>
        public static IEnumerable<UserLogin> GetIsSupportUsers(Context context)
        {
            UserLoginCollection ulc = new UserLoginCollection(context);
            ulc.SortDescriptor.Add( CoreLoginEntity.UserLogin, UserLoginAttributes.UserName,SortOrder.Ascending, SortNullOptions.Default);
            Status status = ulc.Load(new Criterion(CoreLoginEntities2.UserLogin, UserLoginAttributes.IsSupport, true, Criterion.Operators.Equal));

            return status != Status.Success ? null : ulc;
           
        }

        /// <summary>
        /// Counts enabled, non-deleted, non-support logins with access type "USER", narrowed
        /// further by the search words. The conditions match GetIsSupportUserProspects, so count
        /// and page agree.
        /// </summary>
        public static long CountIsSupportUserProspects(Context context, string[] searchWords = null)
        {
            var criteria = new Criteria();
            criteria.Add(new Criterion(CoreLoginEntities2.UserLogin, UserLoginAttributes.IsSupport, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.AccessTypeCode, "USER", Criterion.Operators.Equal),Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.IsEnabled, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(CoreLoginEntity.UserLogin, TrackingAttributes.Deleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            return GetUserLoginReportCount(context, searchWords, null, criteria);

        }
        public static IEnumerable<UserLoginReportItem> GetIsSupportUserProspects(Context context, SortDescriptor sortDescriptor = null,
            string[] searchWords = null, int offset = 0, int limit = 0)
        {
            var criteria = new Criteria();
            criteria.Add(new Criterion(CoreLoginEntities2.UserLogin, UserLoginAttributes.IsSupport, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.AccessTypeCode, "USER", Criterion.Operators.Equal),Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.IsEnabled, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(CoreLoginEntity.UserLogin, TrackingAttributes.Deleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            // The default sort is user name then Id, so rows with equal names keep a fixed order
            // across offset/limit pages.
            if (sortDescriptor == null)
            {
                sortDescriptor = new SortDescriptor();
                sortDescriptor.Add(CoreLoginEntity.UserLogin, UserLoginAttributes.UserName, SortOrder.Ascending, SortNullOptions.Default);
                sortDescriptor.Add(CoreLoginEntity.UserLogin, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
            }

            // No attribute list is passed, so the full report is loaded; the result is null if the
            // load fails.
            return GetUserLoginReport(context, sortDescriptor, searchWords, null, criteria, null, limit, offset);
        }

		/// <summary>
		/// True only when the session count for this user login id is zero.
		/// </summary>
		public static bool CanDeleteUserLogin(int userLoginId, Context context)
		{
			Criteria criteria = new Criteria();
			criteria.Add(new Criterion(CoreLoginEntity.UserSession, UserSessionAttributes.UserId, userLoginId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

			return new UserSessionCollection(context)
			{
				MaxCount = 1,
				SortDescriptor = { { CoreLoginEntity.UserSession, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default } }
			}.QueryCount(criteria) == 0;
		}
		/// <summary>
		/// Reads the licensing validator from the context and returns an empty dictionary when none
		/// is set. If the access type is found with restrictions, those are returned keyed by type.
		/// Otherwise every RestrictionType is returned with Display true and level None.
		/// </summary>
		public static Dictionary<RestrictionType, RestrictionMetaData> GetAvailableRestrictions(Context context, string accessTypeCode)
		{            
			Dictionary<RestrictionType, RestrictionMetaData> availableRestrictions = new Dictionary<RestrictionType, RestrictionMetaData>();
			try
			{

				var validator = context["LicencingValidator"] as ILicencingValidator;
				if (validator == null)
					return availableRestrictions;

			    var accessTypes = validator.GetAccessTypeDefinitions();
				if (accessTypes != null && !string.IsNullOrEmpty(accessTypeCode))
				{
					var accessType = accessTypes.FirstOrDefault(x => x.Code == accessTypeCode);
					if (accessType?.Definition != null && accessType.Definition.Restrictions != null)
					{
						// ToDictionary throws on a duplicate Type; the catch below then leaves the
						// dictionary empty.
						availableRestrictions =
							accessType.Definition.Restrictions.ToDictionary(x => x.Type);
					}
					else
					{
						availableRestrictions =
							Enum.GetValues(typeof(RestrictionType)).Cast<RestrictionType>()
								.Select(x => new RestrictionMetaData {Type = x, Display = true, Level = RestrictionLevel.None}).
								ToDictionary(x => x.Type);
					}
				}
				else
				{
					availableRestrictions = Enum.GetValues(typeof(RestrictionType)).Cast<RestrictionType>()
						.Select(x => new RestrictionMetaData { Type = x, Display = true, Level = RestrictionLevel.None}).
						ToDictionary(x => x.Type);
				}
			}
			catch (Exception)
			{
			}

			return availableRestrictions;
		}

		/// <summary>
		/// Combines the login's own level for the type with the licence's default level, keeping
		/// the stricter. For example, an Activities setting of CurrentInfoBureauOnly with a licence
		/// level of CurrentUserOnly returns CurrentUserOnly. Returns None for a null login or an
		/// unhandled type.
		/// </summary>
		public static RestrictionLevel GetRestriction(UserLogin userLogin, RestrictionType restrictionType)
		{
			if (userLogin != null)
			{
				var availableRestrictions =
					GetAvailableRestrictions(userLogin.Context, userLogin.AccessTypeCode);

				RestrictionMetaData restriction;
				RestrictionLevel maxDefaultRestriction = RestrictionLevel.None;
				// When the licence lists no entry for the type, the default stays None, so the
				// user's own level decides.
				if (availableRestrictions.TryGetValue(restrictionType, out restriction))
				{
					maxDefaultRestriction = restriction.Level;
				}
				switch (restrictionType)
				{
					case RestrictionType.Activities:
						return GetMostRestrictiveLevel(userLogin.RestrictionActivity, maxDefaultRestriction);
					case RestrictionType.Chat:
						return GetMostRestrictiveLevel(userLogin.RestrictionChat, maxDefaultRestriction);
					case RestrictionType.Employees:
						return GetMostRestrictiveLevel(userLogin.RestrictionEmployee, maxDefaultRestriction);
					case RestrictionType.MattersAndActivities:
						return GetMostRestrictiveLevel(userLogin.Restriction, maxDefaultRestriction);
					case RestrictionType.Offices:
						return GetMostRestrictiveLevel(userLogin.RestrictionInfoBureau, maxDefaultRestriction);
					case RestrictionType.StatsRestriction:
						return GetMostRestrictiveLevel(userLogin.RestrictionStats, maxDefaultRestriction);
					case RestrictionType.TimeSheet:
						return GetMostRestrictiveLevel(userLogin.RestrictionTimeSheet, maxDefaultRestriction);
				}
			}
			return RestrictionLevel.None;
		}

		/// <summary>
		/// The counter is incremented before any check. Attempts 1–4 pass silently, attempt 5
		/// passes with a warning, and attempt 6 starts a 15-minute cooldown and is denied. Once the
		/// cooldown has passed, the next attempt is allowed and NextTry is cleared, but the count
		/// is not reset; the following attempt starts a new cooldown.
		/// </summary>
		public static bool CanAccomplishChange(UserLoginChangeAction action, UserLogin userLogin, out string message)
		{
			bool canAccomplish = true;
			message = null;

			InitiatedUserChange iuc = IncrementInitiatedUserChange(action, userLogin);

			if(iuc.NumTries > MaxChangeAttempts)
			{
				//once the number of tries exceeds the max attempt count a cool off period is applied
				DateTime now = userLogin.Context.Storage.GetCurrentTime();
				if(iuc.NextTry != null && now >= iuc.NextTry.Value)
				{
					canAccomplish = true;
					iuc.NextTry = null;
					message = string.Format(CoreStrings.UserLoginChangeAttemptsWarning, ChangeCooldownMinutes);
				}
				else
				{
					canAccomplish = false;
					if(iuc.NextTry == null)
					{
						iuc.NextTry = now.Add(TimeSpan.FromMinutes(ChangeCooldownMinutes));
					}
					// The remaining time is rounded up, e.g. 14.2 minutes left is reported as 15.
					message = string.Format(CoreStrings.UserLoginChangeAttemptsError, Math.Ceiling((iuc.NextTry.Value - now).TotalMinutes));
				}
			}
			else if (iuc.NumTries == MaxChangeAttempts)
			{
				message = string.Format(CoreStrings.UserLoginChangeAttemptsWarning, ChangeCooldownMinutes);
			}

			// Saved on both outcomes, so the incremented count and any new NextTry persist even
			// when the change is denied.
			userLogin.Save();

			return canAccomplish;
		}

		/// <summary>
		/// Zeroes the counter and clears the cooldown so the next CanAccomplishChange counts from
		/// 1. Does nothing when no change record exists for the login or action.
		/// </summary>
		public static void ResetChangeAttempts(UserLoginChangeAction action, UserLogin userLogin)
		{
			InitiatedUserChanges s = userLogin.GetInitiatedUserChanges();
			if(s == null)
				return;
			InitiatedUserChange iuc = GetInitiatedUserChange(action, s);
			if(iuc == null)
				return;
			iuc.NumTries = 0;
			iuc.NextTry = null;
			userLogin.Save();
		}

		/// <summary>
		/// Asks for the change record with creation enabled, so a first attempt starts from a fresh
		/// record and reaches NumTries 1.
		/// </summary>
		private static InitiatedUserChange IncrementInitiatedUserChange(UserLoginChangeAction action, UserLogin userLogin)
		{
			InitiatedUserChanges s = userLogin.GetInitiatedUserChanges(true);
			InitiatedUserChange iuc = GetInitiatedUserChange(action, s, true);
			iuc.NumTries = iuc.NumTries + 1;

			return iuc;
		}

		/// <summary>
		/// Maps the action to its slot on the login's change record, creating the slot only when
		/// createIfNotExists is set; other actions return null.
		/// </summary>
		private static InitiatedUserChange GetInitiatedUserChange(UserLoginChangeAction action, InitiatedUserChanges initiatedUserChanges, bool createIfNotExists = false)
		{
			switch(action)
			{
				case UserLoginChangeAction.Password:
					if(createIfNotExists && initiatedUserChanges.PasswordChanges == null)
					{
						initiatedUserChanges.PasswordChanges = new InitiatedUserChange();
					}
					return initiatedUserChanges.PasswordChanges;
				case UserLoginChangeAction.Username:
					if(createIfNotExists && initiatedUserChanges.UsernameChanges == null)
					{
						initiatedUserChanges.UsernameChanges = new InitiatedUserChange();
					}
					return initiatedUserChanges.UsernameChanges;
				default:
					return null;
			}
		}
	}
}
