using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools
{
	/// <summary>
	/// Class BTUserSession
	/// </summary>
	public static class BTUserSession
	{
		/// <summary>
		/// Searches the user sessions.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="sortDescriptor">The sort descriptor.</param>
		/// <param name="searchWords">The search words.</param>
		/// <param name="filters">The filters.</param>
		/// <param name="additionalCriteria">The additional criteria.</param>
		/// <param name="attributes">The attributes.</param>
		/// <param name="limit">The limit.</param>
		/// <param name="offset">The offset.</param>
		/// <returns>UserSessionReport.</returns>
		public static UserSessionReport SearchUserSessions(
			Context context
			, SortDescriptor sortDescriptor = null
			, string[] searchWords = null
			, FilterCollection filters = null
			, ICriteria additionalCriteria = null
			, Enum[] attributes = null
			, int limit = 0
			, int offset = 0
			)
		{
			var report = new UserSessionReport(context);
			var criteria = BuildCriteria(searchWords, filters, additionalCriteria);

			report.SortDescriptor = sortDescriptor;

			var status = Status.Success;
			if (attributes != null)
			{
				// Given attributes, only those columns are queried; otherwise full rows are
				// loaded.
				status = report.Query(attributes, criteria, offset, limit);
			}
			else
			{
				status = report.Load(criteria, offset, limit);
			}

			// A failed query or load yields null, so callers must check for it.
			if (status != Status.Success)
			{
				report = null;
			}

			return report;
		}

		/// <summary>
		/// Searches the user session ids.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="entity">The entity.</param>
		/// <param name="idAttribute">The id attribute.</param>
		/// <param name="alias">The alias.</param>
		/// <param name="sortDescriptor">The sort descriptor.</param>
		/// <param name="searchWords">The search words.</param>
		/// <param name="filters">The filters.</param>
		/// <param name="additionalCriteria">The additional criteria.</param>
		/// <returns>List&lt;System.Int32&gt;.</returns>
		public static List<int> SearchUserSessionIds(Context context,
			Enum entity,
			Enum idAttribute,
			string alias = null,
			SortDescriptor sortDescriptor = null,
			string[] searchWords = null,
			FilterCollection filters = null,
			ICriteria additionalCriteria = null)
		{
			var report = new UserSessionReport(context);
			var criteria = BuildCriteria(searchWords, filters, additionalCriteria);

			report.SortDescriptor = sortDescriptor;

			return report.GetIds(entity, idAttribute, alias, criteria);
		}

		/// <summary>
		/// Counts the user sessions.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="searchWords">The search words.</param>
		/// <param name="filters">The filters.</param>
		/// <param name="additionalCritria">The additional critria.</param>
		/// <returns>System.Int64.</returns>
		public static long CountUserSessions(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
		{
			var report = new UserSessionReport(context);
			var criteria = BuildCriteria(searchWords, filters, additionalCritria);

			return report.QueryCount(criteria);
		}

		/// <summary>
		/// Creates the filters.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns>UserSessionReportFilters.</returns>
		public static UserSessionReportFilters CreateFilters(Context context)
		{
			var filters = new UserSessionReportFilters(context);
			
			filters.Initialize(true);

			return filters;
		}

		/// <summary>
		/// Syncs the filters.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="filters">The filters.</param>
		/// <param name="searchWords">The search words.</param>
		/// <param name="additionalCriteria">The filter criteria.</param>
		/// <param name="syncWithSearchWordsOnly">if set to <c>true</c> [sync with search words only].</param>
		public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null,
			bool syncWithSearchWordsOnly = true)
		{
			// Nothing is synced when the context has no possible search access to indexed
			// sessions.
			if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IndexedUserSession), BTFeaturePermission.Actions.Read, context))
			{
				var dataAccess = new DAUserSessionReport(context.Storage);
				// When syncing with search words only, the filters are left out of the criteria
				// used to compute the filters themselves.
				var criteria = BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
				BTFilter.SyncFilters(dataAccess, criteria, filters, context);
			}
		}

		/// <summary>
		/// Builds the criteria.
		/// </summary>
		/// <param name="searchWords">The search words.</param>
		/// <param name="filters">The filters.</param>
		/// <param name="additionalCritria">The additional critria.</param>
		/// <returns>Criteria.</returns>
		public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
		{
			var criteria = new Criteria();

			if (searchWords != null)
			{
				// Blank or whitespace words are skipped, so an array holding only blanks adds no
				// search clause.
				foreach (var currentSearchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
				{
					// Each word matches either the indexed search string or the actor name; words
					// are then ANDed, so every word must match.
					var criteriaOr = new Criteria();
					criteriaOr.Add(
						new Criterion(IndexedCoreLoginEntity.UserSession, StandardIndexedAttributes.SearchString, currentSearchWord, Criterion.Operators.Similar),
						Criteria.LogicalOperartors.And);

					criteriaOr.Add(
					  new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, currentSearchWord, Criterion.Operators.Like),
					  Criteria.LogicalOperartors.Or);
					criteria.Add(criteriaOr, Criteria.LogicalOperartors.And);
				}
			}

			if (filters != null)
			{
				criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
			}

			if (additionalCritria != null)
			{
				criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
			}

			// Null is returned instead of an empty criteria, so callers query with no filter at
			// all.
			return criteria.IsEmpty ? null : criteria;
		}

		/// <summary>
		/// Deletes the user session indexes.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns>Status.</returns>
		public static Status DeleteUserSessionIndexes(Context context)
		{
			var dAIndexedUserSession = new DAIndexedUserSession(context.Storage);
			return dAIndexedUserSession.DeleteIndexes();
		}

		/// <summary>
		/// Creates the user session indexes.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns>Status.</returns>
		public static Status CreateUserSessionIndexes(Context context)
		{
			var dAIndexedUserSession = new DAIndexedUserSession(context.Storage);
			return dAIndexedUserSession.CreateIndexes();
		}

		/// <summary>
		/// Fixes the indexed user sessions.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="progress">The progress.</param>
		/// <returns>Status.</returns>
		public static Status FixIndexedUserSessions(Context context, IJCProgress progress)
		{
			// All steps share one transaction, so a failure part way through is returned as the
			// status of the whole rebuild.
			return context.Storage.Transaction(() =>
			{
				Status status = Status.Success;

				// Indexes are dropped before the bulk rewrite and rebuilt afterwards; if the drop
				// fails, nothing else runs and that status is returned.
				status = DeleteUserSessionIndexes(context);

				if (status == Status.Success)
				{
					uint maxPreLogin = 999;

					if (progress != null)
					{
						progress.Reset(CoreStrings.StepAppOptimization);
						progress.IncrementValue(null, "Mise à jour des logs de sessions..");
					}

					var userSessions = new UserSessionCollection(context);
					var totalCount = userSessions.QueryCount();

					if (progress != null)
					{
						progress.Value = 0;
						progress.Maximum = totalCount;
					}

					// Integer division plus one gives the page count, e.g. 2500 rows at 999 per
					// page is 2 + 1 = 3 pages; an exact multiple like 1998 adds one extra empty
					// page, which loads nothing.
					int totalPage = (int)((totalCount / maxPreLogin) + 1);
					for (int page = 0; page < totalPage; page++)
					{
						var users = new UserSessionCollection(context);
						// Paging by offset needs a stable order, so sessions are sorted by id to
						// keep a row from being skipped or read twice across pages.
						users.SortDescriptor.Add(CoreLoginEntity.UserSession, StandardAttributes.Id, SortOrder.Ascending);

						users.Load((uint)(page * maxPreLogin), maxPreLogin);

						foreach (var item in users)
						{
							// A new indexed record is made when the creator gives none, so every
							// session gets an index entry.
							var logsRef = Singleton<IndexedUserSessionCreator>.Instance.Create(item.Id, context) ?? new IndexedUserSession(context);
							logsRef.SyncFrom(item);

							if (progress != null)
							{
								progress.Value++;
							}
						}
					}

					// Indexes are recreated only after every page has been synced.
					status = CreateUserSessionIndexes(context);
				}
				return status;
			}, false, false);
		}

		/// <summary>
		/// Closes the expired sessions.
		/// </summary>
		/// <param name="expirationInSeconds">The expiration in seconds.</param>
		/// <param name="context">The context.</param>
		public static void CloseExpiredSessions(long expirationInSeconds, Context context)
		{
			UserSession userSession = new UserSession(context);

			((DAUserSession)userSession.DataAccessInstance).CloseExpiredSessions(expirationInSeconds);
		}

		/// <summary>
		/// Disconnects the users.
		/// </summary>
		/// <param name="sessions">The user sessions.</param>
		public static void DisconnectUsers(UserSessionCollection sessions)
		{
			// Each session is saved on its own; if one save throws, the earlier ones are already
			// closed.
			for (int i = 0; i < sessions.Count; i++)
			{
				sessions[i].Closed = true;
				sessions[i].Save();
			}
		}

		/// <summary>
		/// Builds the indexed user session preset criteria.
		/// </summary>
		/// <param name="presetCriteria">The preset criteria.</param>
		/// <param name="showFilterActive">The show filter active.</param>
		/// <param name="context">The context.</param>
		/// <returns>ICriteria.</returns>
		public static ICriteria BuildIndexedUserSessionPresetCriteria(ICriteria presetCriteria, bool? showFilterActive, Context context)
		{
			ICriteria activeCriteria = null;

			if (showFilterActive != null)
			{
				if (showFilterActive.Value)
				{
					// Active means Closed is not true, and inactive means Closed equals true; null
					// for the flag adds no condition.
					activeCriteria = new Criterion(CoreLoginEntity.UserSession, UserSessionAttributes.Closed, true, Criterion.Operators.NotEqual);
				}
				else
				{
					activeCriteria = new Criterion(CoreLoginEntity.UserSession, UserSessionAttributes.Closed, true, Criterion.Operators.Equal);
				}
			}

			return BTCriteria.JoinCriteria(presetCriteria, activeCriteria);
		}

		/// <summary>
		/// Gets the number of active sessions.
		/// </summary>
		/// <param name="storage">The database storage</param>
		/// <param name="expirationTimeout">The expiration time out</param>
		/// <returns>The number of active sessions</returns>
		public static long GetNumberOfActiveSession(DbStorage storage, int expirationTimeout, bool checkForAppOnly = false)
		{
			long result = 0;

			DbStorageRef storageRef = storage.NewReference();

			try
			{
				// The storage reference is opened before the command and closed on both paths; on
				// failure the exception goes to Close and the count stays 0.
				storageRef.Open(true);

				using (DbCommand command = storage.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = DAUserSession.BuildGetNumberOfActiveSessionQuery(expirationTimeout, checkForAppOnly);

					// The scalar result is converted to long.
					result = command.ExecuteScalar().CastTo<long>();
				}

				storageRef.Close();
			}
			catch (Exception ex)
			{
				storageRef.Close(ex);
			}

			return result;
		}
	}
}
