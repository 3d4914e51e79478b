/*
 * Builds SQL that pairs every employee who has a user login with every matter from a materialized
 * matter CTE, and decides for each pair whether the login is barred from the matter. Each query
 * builder writes AppendMatterCTEView first, then its SELECT list, then FROM plus the text of
 * BuildVirtualTableQuery. That text may add its own WHERE clause and records this in
 * m_IsFirstWhere, so the caller's criteria start with WHERE or AND. AppendIsRestricted yields the
 * boolean bar expression: it is used negated as a filter when IncludeRestricted is false, and
 * selected as the Restricted column when it is true. SinceLastModifiedDate narrows pairs to those
 * where any involved row changed at or after that moment. GetLastModifiedDate runs a standalone
 * scalar query for the newest timestamp across the same tables.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Each result row is one (matter, user login) pair, so the Id column, which carries the matter
	/// id, repeats across logins; the default sort therefore orders by Id and then UserLoginId to
	/// give a stable row order for offset and limit paging.
	/// </summary>
	internal class DAMatterAccessReport : DataAccessCollector
	{
		#region Properties and variables

		public const string c_Prefix = "matar";
		/// <summary>
		/// Alias for a second copy of the employee table inside the colleague subquery, so that
		/// unaliased employee columns there still refer to the outer employee row of the virtual
		/// table and make the subquery correlated.
		/// </summary>
		private const string c_CollegueEmployeeAlias = "collegue_employee";
		/// <summary>
		/// Alias for the employee copy inside the info-bureau subquery; as with the colleague
		/// alias, the unaliased employee column compared against it is the outer row's.
		/// </summary>
		private const string c_OfficeEmployeeAlias = "office_employee";
		/// <summary>
		/// Name of the CTE written by AppendMatterCTEView; only the columns listed there (id,
		/// number, restricted flag, created, modified, deleted, feature id) can be referenced
		/// through Column(c_matterCTEName, ...).
		/// </summary>
		private const string c_matterCTEName = "matter_cte_vw";

		/// <summary>
		/// Set by every BuildVirtualTableQuery call: true when that text ended with no WHERE, false
		/// once it wrote one. Callers read it right after embedding that text to choose WHERE or
		/// AND for their criteria; reading it before the call sees the previous query's value.
		/// Example: with IncludeRestricted false the text holds WHERE NOT (...), so caller criteria
		/// are appended with AND.
		/// </summary>
		private bool m_IsFirstWhere = true;

		/// <summary>
		/// Created on first use by the Log property.
		/// </summary>
		private Logger m_logger;
		#endregion Properties and variables

		public DAMatterAccessReport(DbStorage storage) : 
			base(storage, c_Prefix, typeof(MatterAccessReportAttributes))
		{
			ConstructMappings(c_Prefix, typeof(MatterAccessReportAttributes));
		}

		/// <summary>
		/// False removes barred pairs in BuildVirtualTableQuery; true keeps them and makes
		/// BuildLoadQuery add the Restricted column.
		/// </summary>
		public bool IncludeRestricted { get; set; }
		/// <summary>
		/// When set, BuildVirtualTableQuery keeps only pairs touched at or after this moment; null
		/// applies no time filter.
		/// </summary>
		public DateTime? SinceLastModifiedDate { get; set; }
		#region Override methods
		public override QueryBuilder BuildLoadQuery(ICriteria criteria,
			SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{
			QueryBuilder query = Storage.CreateQueryBuilder();

			// The WITH clause has to come before SELECT because the virtual table cross joins the
			// CTE by name.
			AppendMatterCTEView(query);

			query += "SELECT ";
			// The report Id is the matter id taken from the CTE, not a key of its own.
			query += Column(c_matterCTEName, MatterEntity.Matter,
				StandardAttributes.Id) + " AS " +
				Column(StandardAttributes.Id) + ", ";

			query += Column(c_matterCTEName, MatterEntity.Matter,
							MatterAttributes.Number) + " AS " +
							Column(MatterAccessReportAttributes.MatterNumber) + ", ";

			query += Column(CoreLoginEntity.UserLogin,
							StandardAttributes.Id, true) + " AS " +
							Column(MatterAccessReportAttributes.UserLoginId) + ", ";

			query += Column(CoreLoginEntity.UserLogin,
							UserLoginAttributes.UserName, true) + " AS " +
							Column(MatterAccessReportAttributes.UserName);
			// The Restricted column is appended last, so the comma is written here only when it
			// follows UserName.
			if (IncludeRestricted)
			{
				query += ", ";
				AppendIsRestricted(query, MatterAccessReportAttributes.Restricted);
			}
			query += "FROM ";
			query += BuildVirtualTableQuery();
			// m_IsFirstWhere was just reset by BuildVirtualTableQuery above, so criteria join the
			// virtual table's own condition with AND when one exists.
			if (criteria != null && !criteria.IsEmpty)
			{
				query += (m_IsFirstWhere ? " WHERE " : " AND ");
				query += criteria.ToString(this);
			}
			// Without an explicit sort, rows are ordered by matter id and then login id.
			if (sortDescriptor.Count == 0)
			{
				query += "ORDER BY " + Column(StandardAttributes.Id) + ", " + Column(MatterAccessReportAttributes.UserLoginId) + " ASC ";
			}
			else
			{
				AppendSortExpression(query, null, sortDescriptor);
			}
			// Offset and limit are written last, after the ORDER BY.
			AppendOffsetLimit(query, offset, limit);
			return query;
		}

		/// <summary>
		/// Counts the same pair set as BuildLoadQuery, using the same CTE, virtual table and
		/// criteria joining, without sort or paging.
		/// </summary>
		public override QueryBuilder BuildCountQuery(ICriteria criteria)
		{
			QueryBuilder query = Storage.CreateQueryBuilder();
			AppendMatterCTEView(query);
			query += "SELECT COUNT(*) FROM ";
			query += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				query += m_IsFirstWhere ? " WHERE " : " AND ";
				query += criteria.ToString(this);
			}
			return query;
		}

		/// <summary>
		/// Selects only the requested attributes among Id, MatterNumber, UserLoginId and UserName;
		/// any other attribute, including Restricted, is skipped without error.
		/// </summary>
		public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes,
			ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
		{

			QueryBuilder query = Storage.CreateQueryBuilder();
			AppendMatterCTEView(query);
			query += "SELECT ";

			// Cleared only after a column is written, so skipped attributes never produce stray
			// commas; if no attribute matches, nothing is written between SELECT and FROM.
			bool isFirstIteration = true;

			foreach (Enum attribute in attributes)
			{
				if (!attribute.Equals(StandardAttributes.Id) &&
					!attribute.Equals(MatterAccessReportAttributes.MatterNumber) &&
					!attribute.Equals(MatterAccessReportAttributes.UserLoginId) &&
					!attribute.Equals(MatterAccessReportAttributes.UserName))
				{
					continue;
				}
				if (!isFirstIteration)
				{
					query += ", ";
				}
				else
				{
					isFirstIteration = false;
				}
				// Each branch writes the same expression and alias as the matching column in
				// BuildLoadQuery, so both queries return the same column names.
				if (attribute.Equals(StandardAttributes.Id))
				{
					query += Column(c_matterCTEName, MatterEntity.Matter,
						StandardAttributes.Id) + " AS " +
						Column(StandardAttributes.Id);
				}
				else if (attribute.Equals(MatterAccessReportAttributes.MatterNumber))
				{
					query += Column(c_matterCTEName, MatterEntity.Matter,
						MatterAttributes.Number) + " AS " +
						Column(MatterAccessReportAttributes.MatterNumber);
				}
				else if (attribute.Equals(MatterAccessReportAttributes.UserLoginId))
				{
					query += Column(CoreLoginEntity.UserLogin,
						StandardAttributes.Id, true) + " AS " +
						Column(MatterAccessReportAttributes.UserLoginId);
				}
				else if (attribute.Equals(MatterAccessReportAttributes.UserName))
				{
					query += Column(CoreLoginEntity.UserLogin,
						UserLoginAttributes.UserName, true) + " AS " +
						Column(MatterAccessReportAttributes.UserName);
				}
			}

			query += "FROM ";
			query += BuildVirtualTableQuery();
			if (criteria != null && !criteria.IsEmpty)
			{
				query += (m_IsFirstWhere ? " WHERE " : " AND ");
				query += criteria.ToString(this);
			}
			if (sortDescriptor.Count == 0)
			{
				// The default order here uses the CTE's matter id column directly, then the login
				// id.
				query += "ORDER BY " + Column(c_matterCTEName, MatterEntity.Matter,
					StandardAttributes.Id) + ", " + Column(MatterAccessReportAttributes.UserLoginId) + " ASC ";
			}
			else
			{
				AppendSortExpression(query, null, sortDescriptor);
			}
			AppendOffsetLimit(query, offset, limit);
			return query;
		}

		/// <summary>
		/// Returns the FROM body as a string: employees joined to their user logins, cross joined
		/// with every matter in the CTE, so N logins and M matters give N×M pairs before filtering.
		/// Any restriction or date filter is added here, and m_IsFirstWhere records whether a WHERE
		/// was written.
		/// </summary>
		public override string BuildVirtualTableQuery()
		{
			QueryBuilder query = Storage.CreateQueryBuilder();

			query += TableName(BusinessEntity.Employee);
			// Inner join: employees without a login, and logins without a matching employee,
			// produce no rows.
			query += ("JOIN " + TableName(CoreLoginEntity.UserLogin) + " ON " +
				Column(BusinessEntity.Employee, StandardAttributes.Id, true) + " = " +
				Column(CoreLoginEntity.UserLogin, UserLoginAttributes.EmployeId, true));
			// The CTE is referenced by name only, so every caller must have written
			// AppendMatterCTEView into the same statement beforehand.
			query += ("CROSS JOIN " + c_matterCTEName);

			// Reset on each call so the flag from an earlier query does not carry over.
			m_IsFirstWhere = true;
			if (!IncludeRestricted)
			{
				// Pairs for which AppendIsRestricted evaluates true are dropped; it is called
				// without an alias because it is used as a predicate here.
				m_IsFirstWhere = false;
				query += "WHERE NOT ";
				AppendIsRestricted(query);
			}
			if (SinceLastModifiedDate.HasValue)
			{
				// Joins the date condition with AND after the restriction filter, or opens the
				// WHERE itself when restricted pairs are kept.
				query += (m_IsFirstWhere ? " WHERE " : " AND ");
				m_IsFirstWhere = false;
				AppendSinceLastModifiedDate(query);
			}
			// Trailing semicolons are stripped so the text can be embedded after FROM and followed
			// by more clauses.
			return query.CommandText.TrimEnd(';');
		}

		#region Filter related methods
		/// <summary>
		/// Builds a query returning the columns the filters need, over the same pair set and
		/// criteria as the report.
		/// </summary>
		public override QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, FilterCollection filters)
		{
			// Passed to every AddFilterColumn call so all filter columns share one set.
			HashSet<Enum> aliasesUsed = new HashSet<Enum>();
			QueryBuilder query = Storage.CreateQueryBuilder();

			AppendMatterCTEView(query);
			#region Add columns
			query += "SELECT ";
			foreach (IFilter filter in filters)
			{
				// Date range filters and filters without an attribute add no column.
				if (filter is DateRangeFilter || filter is MultiDateRangeFilter || filter.Attribute == null)
				{
					continue;
				}
				// Non-multi filters always add their column; a MultiFilter adds it only when it is
				// not editable.
				if (!(filter is MultiFilter) || !((MultiFilter)filter).IsEditable)
				{
					AddFilterColumn(
						query, filter, filter.Entity, filter.Attribute, aliasesUsed,
						filter.AsAlias, filter.TableAlias, false);

					// A MultiFilter that allows an empty item and names AttributeOnEmpty adds a
					// second column, flagged by the last argument true, aliased with
					// AsAliasOnEmpty or, when that is null, with the filter's AsAlias.
					if ((filter is MultiFilter) &&
						((MultiFilter)filter).AllowEmptyItem &&
						((MultiFilter)filter).AttributeOnEmpty != null)
					{
						AddFilterColumn(query, filter, filter.Entity,
							((MultiFilter)filter).AttributeOnEmpty, aliasesUsed,
							((MultiFilter)filter).AsAliasOnEmpty ?? filter.AsAlias, filter.TableAlias, true);
					}
				}
			}
			#endregion Add columns

			// m_IsFirstWhere is valid after this line, so the criteria below pick WHERE or AND to
			// match the virtual table's text.
			query += "FROM " + BuildVirtualTableQuery();

			// Add criteria
			if (criteria != null && !criteria.IsEmpty)
			{
				query += (m_IsFirstWhere ? " WHERE " : " AND ");
				query += criteria.ToString(this);
			}

			return query;
		}

		/// <summary>
		/// Lists the values of one id column, optionally qualified by alias, distinct by default
		/// and ordered by that same column, over the report's pair set.
		/// </summary>
		public override QueryBuilder BuildGetIdsQuery(Enum entity, Enum idAttributes, string alias = null, ICriteria criteria = null, bool selectDistinct = true)
		{
			QueryBuilder query = Storage.CreateQueryBuilder();

			AppendMatterCTEView(query);
			query += (selectDistinct ? "SELECT DISTINCT " : "SELECT ") + Column(alias, entity, idAttributes);
			query += "FROM " + BuildVirtualTableQuery();

			// Add criteria
			if (criteria != null && !criteria.IsEmpty)
			{
				query += (m_IsFirstWhere ? " WHERE " : " AND ");
				query += criteria.ToString(this);
			}

			query += " ORDER BY " + Column(alias, entity, idAttributes);
			return query;
		}
		#endregion Filter related methods
		#endregion Override methods

		#region Public methods

		/// <summary>
		/// Writes a parenthesised OR of recency tests, all against one formatted parameter: matter
		/// modified or created, login created, employee modified or created, a changed feature
		/// permission of the login's roles for the matter's feature, or a changed authorized actor
		/// row for this matter and login. Writes nothing when SinceLastModifiedDate is null, so
		/// callers guard the WHERE/AND keyword themselves as BuildVirtualTableQuery does.
		/// </summary>
		public void AppendSinceLastModifiedDate(QueryBuilder queryBuilder)
		{
			if (SinceLastModifiedDate.HasValue)
			{

				// Formatted once and reused in every comparison below.
				string strTime = queryBuilder.FormatParam(SinceLastModifiedDate.Value, false);

				// This opening parenthesis groups the whole OR chain and is closed by the last of
				// the three parentheses written at the end of the method.
				queryBuilder += "(" + Column(c_matterCTEName, MatterEntity.Matter,
							TrackingAttributes.ModifiedOn) + " >= " + strTime;

				queryBuilder += " OR " + Column(c_matterCTEName, MatterEntity.Matter,
							TrackingAttributes.CreatedOn) + " >= " + strTime;

				queryBuilder += " OR " + Column(CoreLoginEntity.UserLogin,
							TrackingAttributes.CreatedOn, true) + " >= " + strTime;

				queryBuilder += " OR " + Column(BusinessEntity.Employee,
							TrackingAttributes.ModifiedOn, true) + " >= " + strTime;

				queryBuilder += " OR " + Column(BusinessEntity.Employee,
							TrackingAttributes.CreatedOn, true) + " >= " + strTime;

				// Correlated subquery: true when one of the login's role links has a permission
				// for the matter's feature id, within the feature-id range -799 to -700 or 10000
				// and above, that was created or modified at or after the date.
				queryBuilder += " OR EXISTS(SELECT 1 FROM " + TableName(CoreLoginEntity.RoleLink);
				queryBuilder += "JOIN " + TableName(CoreLoginEntity.FeaturePermission) +
							 " ON ";
				queryBuilder += Column(CoreLoginEntity.RoleLink, RoleLinkAttributes.RoleId, true) +
								" = " +
								Column(CoreLoginEntity.FeaturePermission,
									FeaturePermissionAttributes.RoleId, true) +
									" AND ";

				// we need this, because if user or group does not have access to feature
				// like matter form, then when user starts with no requirements we do not
				// change access level features update not occur, until any other record update
				// will not be created.
				// this is possible when user are relogged on different machine
				queryBuilder += "( " + Column(CoreLoginEntity.FeaturePermission,
									FeaturePermissionAttributes.FeatureId, true) + " BETWEEN -799 AND -700 OR ";

				// we need this, because if user or group does not have access to feature
				// like matter form, then when user starts with no requirements we do not
				// change access level features update not occur, until any other record update
				// will not be created.
				// this is possible when user are relogged on different machine
				queryBuilder += Column(CoreLoginEntity.FeaturePermission,
							FeaturePermissionAttributes.FeatureId, true) + ">=" + 10000 + " ) ";

				// The recency test sits in the JOIN's ON clause, so only permission rows changed
				// since the date can join.
				queryBuilder += "AND (" + Column(CoreLoginEntity.FeaturePermission,
								TrackingAttributes.ModifiedOn, true) + " >= " + strTime;

				queryBuilder += " OR " + Column(CoreLoginEntity.FeaturePermission,
								TrackingAttributes.CreatedOn, true) + " >= " + strTime + ")";

				// Correlation to the outer pair: the role link must belong to this login and the
				// permission must be for this matter's feature.
				queryBuilder += "WHERE " + Column(CoreLoginEntity.RoleLink,
							RoleLinkAttributes.UserLoginId, true) +
								" = " + Column(CoreLoginEntity.UserLogin,
									StandardAttributes.Id, true) + " AND ";

				queryBuilder += Column(CoreLoginEntity.FeaturePermission,
								FeaturePermissionAttributes.FeatureId, true) + " = " +
							Column(c_matterCTEName, IndexedDataEntity.Matter,
								IndexedMatterAttributes.FeatureId) + ")";

				// we need this check adding authorized row 
				// as it can be created without feature access modification
				// one example is no access matters for original user who is created directory
				queryBuilder += "OR EXISTS(SELECT 1 FROM " +
					TableName(MatterEntity.AuthorizedMatterActor);
				// Matches authorized actor rows for this matter whose actor is the login's actor
				// and which were created or modified at or after the date.
				queryBuilder += "WHERE " + Column(MatterEntity.AuthorizedMatterActor,
							AuthorizedMatterUserAttributes.MatterId, true) +
								" = " + Column(c_matterCTEName, MatterEntity.Matter,
								StandardAttributes.Id) + " AND ";

				queryBuilder += Column(MatterEntity.AuthorizedMatterActor,
								AuthorizedMatterUserAttributes.ActorId, true) +
							 " = " +
							 Column(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, true) +
							 " AND (";

				queryBuilder += Column(MatterEntity.AuthorizedMatterActor,
					TrackingAttributes.ModifiedOn, true) + " >= " + strTime;

				queryBuilder += " OR " + Column(MatterEntity.AuthorizedMatterActor,
					TrackingAttributes.CreatedOn, true) + " >= " + strTime + ")))";
			}
		}

		/// <summary>
		/// Writes a boolean SQL expression that is true when the login is barred from the matter,
		/// optionally followed by an AS alias. A pair is barred when the matter, login or employee
		/// is deleted, the login is disabled, the employee has a lifetime end, the login has no
		/// live permission for the matter's feature and is not a system admin, or the CASE over
		/// matter and login restriction below yields true.
		/// </summary>
		public void AppendIsRestricted(QueryBuilder queryBuilder, Enum asAlias = null)
		{
			queryBuilder += "(" + Column(c_matterCTEName, MatterEntity.Matter,
							TrackingAttributes.Deleted) + " OR ";

			queryBuilder += Column(CoreLoginEntity.UserLogin,
				TrackingAttributes.Deleted, true) + " OR ";

			queryBuilder += " NOT " + Column(CoreLoginEntity.UserLogin,
				UserLoginAttributes.IsEnabled, true) + " OR ";

			queryBuilder += Column(BusinessEntity.Employee, TrackingAttributes.Deleted,
							true) + " OR ";

			// Any non-null lifetime end bars the employee, whether it lies in the past or the
			// future.
			queryBuilder += Column(BusinessEntity.Employee,
					LifetimeAttributes.End, true) + " IS NOT NULL OR ";

			// matter is not restricted, but user haven't access to any feature, then user haven't access at all
			queryBuilder += $"(NOT EXISTS(SELECT 1 FROM {TableName(CoreLoginEntity.RoleLink)}";
			queryBuilder += $"JOIN {TableName(CoreLoginEntity.FeaturePermission)} ON ";
			queryBuilder += $"{Column(CoreLoginEntity.RoleLink, RoleLinkAttributes.RoleId, true)} = ";
			queryBuilder += $"{Column(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.RoleId, true)}";
			// Deleted permissions and deleted role links are ignored, so a login whose only grants
			// are deleted counts as having none.
			queryBuilder += $" AND NOT {Column(CoreLoginEntity.FeaturePermission, TrackingAttributes.Deleted, true)}";
			queryBuilder += $" AND ( ";
			queryBuilder += $"{Column(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.FeatureId, true)} BETWEEN ";
			queryBuilder += "-799 ";
			queryBuilder += $"AND ";
			queryBuilder += "-700 ";
			queryBuilder += $"OR ";
			queryBuilder += $"{Column(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.FeatureId, true)}" + $">=" + "10000";
			queryBuilder += $" ) ";
			queryBuilder += $"WHERE {Column(CoreLoginEntity.RoleLink, RoleLinkAttributes.UserLoginId, true)} = {Column(CoreLoginEntity.UserLogin, StandardAttributes.Id, true)}";
			queryBuilder += $" AND NOT {Column(CoreLoginEntity.RoleLink, TrackingAttributes.Deleted, true)} AND ";
			queryBuilder += $"{Column(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.FeatureId, true)} = ";
			queryBuilder += $"{Column(c_matterCTEName, IndexedDataEntity.Matter, IndexedMatterAttributes.FeatureId)}) AND ";
			// matter is not restricted, but user is not in system admin - we stop user to see matter
			queryBuilder += "NOT EXISTS (SELECT 1 FROM " + TableName(CoreLoginEntity.RoleLink);
			queryBuilder += "JOIN " + TableName(CoreLoginEntity.Role) + " ON ";
			queryBuilder += Column(CoreLoginEntity.RoleLink, RoleLinkAttributes.RoleId, true) +
							" = " +
							Column(CoreLoginEntity.Role, StandardAttributes.Id, true) +
							" AND ";
			queryBuilder += "NOT " + Column(CoreLoginEntity.Role, TrackingAttributes.Deleted, true) +
							" AND " + Column(CoreLoginEntity.Role, RoleAttributes.SystemId, true) +
							" = " + RoleSystemId.SystemAdmin;

			queryBuilder += "WHERE " + Column(CoreLoginEntity.RoleLink, RoleLinkAttributes.UserLoginId, true) +
							" = " + Column(CoreLoginEntity.UserLogin, StandardAttributes.Id, true) + " AND ";
			queryBuilder += "NOT " + Column(CoreLoginEntity.RoleLink, TrackingAttributes.Deleted, true) + "))" + " OR ";

			// matter restricted
			queryBuilder += $"(CASE WHEN (({Column(c_matterCTEName, MatterEntity.Matter, MatterAttributes.IsRestricted)} AND";
			// user is not in system admin 
			queryBuilder += "NOT EXISTS(SELECT 1 FROM " + TableName(CoreLoginEntity.RoleLink);
			// The first CASE branch applies when the matter is restricted and the login neither
			// holds feature -719 through a live role nor is a system admin, or when the login's
			// Restriction value is 2.
			queryBuilder += "JOIN " + TableName(CoreLoginEntity.FeaturePermission) + " ON ";
			queryBuilder += Column(CoreLoginEntity.RoleLink, RoleLinkAttributes.RoleId, true) +
							" = " +
							Column(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.RoleId, true) +
							" AND NOT ";

			queryBuilder += Column(CoreLoginEntity.FeaturePermission, TrackingAttributes.Deleted, true);
			queryBuilder += "WHERE " + Column(CoreLoginEntity.RoleLink, RoleLinkAttributes.UserLoginId, true) +
							" = " + Column(CoreLoginEntity.UserLogin, StandardAttributes.Id, true) + " AND NOT ";
			queryBuilder += Column(CoreLoginEntity.RoleLink, TrackingAttributes.Deleted, true) +
							" AND " + Column(CoreLoginEntity.FeaturePermission,
							FeaturePermissionAttributes.FeatureId, true) + " = -719 ) AND ";

			queryBuilder += "NOT EXISTS (SELECT 1 FROM " + TableName(CoreLoginEntity.RoleLink);
			queryBuilder += "JOIN " + TableName(CoreLoginEntity.Role) + " ON ";
			queryBuilder += Column(CoreLoginEntity.RoleLink, RoleLinkAttributes.RoleId, true) +
							" = " +
							Column(CoreLoginEntity.Role, StandardAttributes.Id, true) +
							" AND ";
			queryBuilder += "NOT " + Column(CoreLoginEntity.Role, TrackingAttributes.Deleted, true) +
							" AND " + Column(CoreLoginEntity.Role, RoleAttributes.SystemId, true) +
							" = " + RoleSystemId.SystemAdmin;

			queryBuilder += "WHERE " + Column(CoreLoginEntity.RoleLink, RoleLinkAttributes.UserLoginId, true) +
							" = " + Column(CoreLoginEntity.UserLogin, StandardAttributes.Id, true) + " AND NOT ";
			queryBuilder += Column(CoreLoginEntity.RoleLink, TrackingAttributes.Deleted, true) + ")) OR ";

			//User is restricted and hasn't access to this matter
			queryBuilder += Column(CoreLoginEntity.UserLogin,
							UserLoginAttributes.Restriction, true) + " = 2)";
			// In that branch the pair is barred by negating the inner CASE. If the matter has any
			// live exclusion row, access holds unless the login's actor is among the exclusions;
			// otherwise access holds only if a live non-exclusion row names the login's actor.
			// Example: a matter whose single exclusion row names another actor leaves this login
			// allowed, so the expression is false.
			queryBuilder += "THEN NOT (CASE WHEN EXISTS(SELECT 1 FROM " + TableName(MatterEntity.AuthorizedMatterActor);
			queryBuilder += "WHERE " + Column(MatterEntity.AuthorizedMatterActor,
						AuthorizedMatterUserAttributes.MatterId, true) + " = " + Column(c_matterCTEName, MatterEntity.Matter,
						StandardAttributes.Id) + " AND ";

			queryBuilder += "NOT " + Column(MatterEntity.AuthorizedMatterActor,
				TrackingAttributes.Deleted, true) + " AND ";
			queryBuilder += Column(MatterEntity.AuthorizedMatterActor, AuthorizedMatterUserAttributes.IsExclusion, true) + ")";

			queryBuilder += "THEN NOT EXISTS(SELECT 1 FROM " + TableName(MatterEntity.AuthorizedMatterActor);
			queryBuilder += "WHERE " + Column(MatterEntity.AuthorizedMatterActor,
						AuthorizedMatterUserAttributes.MatterId, true) + " = " + Column(c_matterCTEName, MatterEntity.Matter,
						StandardAttributes.Id) + " AND ";

			queryBuilder += "NOT " + Column(MatterEntity.AuthorizedMatterActor,
				TrackingAttributes.Deleted, true) + " AND ";
			queryBuilder += Column(MatterEntity.AuthorizedMatterActor,
				AuthorizedMatterUserAttributes.IsExclusion, true) + " AND ";
			queryBuilder += Column(MatterEntity.AuthorizedMatterActor,
						AuthorizedMatterUserAttributes.ActorId, true) + " = " +
					 Column(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, true) + ")";

			queryBuilder += "ELSE EXISTS(SELECT 1 FROM " + TableName(MatterEntity.AuthorizedMatterActor);
			queryBuilder += "WHERE " + Column(MatterEntity.AuthorizedMatterActor,
						AuthorizedMatterUserAttributes.MatterId, true) + " = " + Column(c_matterCTEName, MatterEntity.Matter,
						StandardAttributes.Id) + " AND ";

			queryBuilder += "NOT " + Column(MatterEntity.AuthorizedMatterActor,
				TrackingAttributes.Deleted, true) + " AND ";
			queryBuilder += "NOT " + Column(MatterEntity.AuthorizedMatterActor,
				AuthorizedMatterUserAttributes.IsExclusion, true) + " AND ";
			queryBuilder += Column(MatterEntity.AuthorizedMatterActor,
						AuthorizedMatterUserAttributes.ActorId, true) + " = " +
					 Column(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, true) + ") END)";

			//User is restricted_by_group
			queryBuilder += "WHEN " + Column(CoreLoginEntity.UserLogin,
							UserLoginAttributes.Restriction, true) + " = 1 ";
			// With Restriction 1, the pair is barred unless a live authorized row for the matter
			// that is not user-defined names the login's actor or the actor of one of the
			// employee's colleagues.
			queryBuilder += "THEN NOT EXISTS(SELECT 1 FROM " + TableName(MatterEntity.AuthorizedMatterActor);
			queryBuilder += "WHERE " + Column(MatterEntity.AuthorizedMatterActor,
						AuthorizedMatterUserAttributes.MatterId, true) + " = " + Column(c_matterCTEName, MatterEntity.Matter,
						StandardAttributes.Id) + " AND ";

			queryBuilder += "NOT " + Column(MatterEntity.AuthorizedMatterActor,
				AuthorizedMatterUserAttributes.IsUserDefined, true) + " AND ";

			queryBuilder += "NOT " + Column(MatterEntity.AuthorizedMatterActor,
				TrackingAttributes.Deleted, true) +
				" AND (";

			queryBuilder += Column(MatterEntity.AuthorizedMatterActor,
					AuthorizedMatterUserAttributes.ActorId, true) + " = " +
					Column(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, true) +
					" OR ";

			//User is in college group
			queryBuilder += Column(MatterEntity.AuthorizedMatterActor,
					AuthorizedMatterUserAttributes.ActorId, true) + " IN (";
			// Colleague subquery: actors of employees recorded as colleagues of the outer pair's
			// employee.
			queryBuilder += "SELECT " + Column(c_CollegueEmployeeAlias,
							BusinessEntity.Employee, EmployeeAttributes.ActorId);

			queryBuilder += "FROM " + TableName(BusinessEntity.Colleague);
			queryBuilder += "JOIN " + TableName(BusinessEntity.Employee) + " AS " + c_CollegueEmployeeAlias;
			queryBuilder += "ON " + Column(c_CollegueEmployeeAlias,
							BusinessEntity.Employee, StandardAttributes.Id) +
							" = " + Column(BusinessEntity.Colleague,
							ColleagueAttributes.EmployeeId, true);
			queryBuilder += "WHERE " + Column(BusinessEntity.Colleague,
								ColleagueAttributes.ColleagueOfId, true) + " = " +
								Column(BusinessEntity.Employee, StandardAttributes.Id, true) + ")))";

			//User is in office restricted 
			queryBuilder += "WHEN " + Column(CoreLoginEntity.UserLogin,
							UserLoginAttributes.Restriction, true) + " = 3 ";
			// With Restriction 3, the pair is barred unless a live, non-user-defined authorized
			// row for the matter names the actor of any employee sharing the outer employee's info
			// bureau, which includes that employee itself when its bureau is set.
			queryBuilder += "THEN NOT EXISTS(SELECT 1 FROM " + TableName(MatterEntity.AuthorizedMatterActor);
			queryBuilder += "WHERE " + Column(MatterEntity.AuthorizedMatterActor,
						AuthorizedMatterUserAttributes.MatterId, true) + " = " + Column(c_matterCTEName, MatterEntity.Matter,
						StandardAttributes.Id) + " AND ";

			queryBuilder += "NOT " + Column(MatterEntity.AuthorizedMatterActor,
				AuthorizedMatterUserAttributes.IsUserDefined, true) + " AND ";

			queryBuilder += "NOT " + Column(MatterEntity.AuthorizedMatterActor,
				TrackingAttributes.Deleted, true) +
				" AND ";

			//User is in same info bureau as in matter
			queryBuilder += Column(MatterEntity.AuthorizedMatterActor,
					AuthorizedMatterUserAttributes.ActorId, true) +
					" IN (";

			queryBuilder += "SELECT " + Column(c_OfficeEmployeeAlias,
							BusinessEntity.Employee, EmployeeAttributes.ActorId);
			queryBuilder += "FROM " + TableName(BusinessEntity.Employee) + " AS " +
						c_OfficeEmployeeAlias;

			queryBuilder += "WHERE " + Column(c_OfficeEmployeeAlias,
							BusinessEntity.Employee, EmployeeAttributes.InfoBureauId) +
							" = " + Column(BusinessEntity.Employee,
							EmployeeAttributes.InfoBureauId, true) + "))";
			// Logins matching none of the WHEN branches, including a NULL Restriction, get false
			// here, so only the earlier OR terms can bar them.
			queryBuilder += "ELSE false END))";
			// BuildLoadQuery passes an alias to select the expression as a column;
			// BuildVirtualTableQuery passes none because it uses it after WHERE NOT.
			if (asAlias != null)
			{
				queryBuilder += As(asAlias);
			}
		}
		#endregion Public methods

		#region Internal methods

		/// <summary>
		/// Returns the newest created or modified timestamp across the tables
		/// AppendSinceLastModifiedDate checks: employee and login pairs, all matters, feature
		/// permissions in the same feature-id ranges, and authorized actor rows. GREATEST picks the
		/// later of each row's timestamps and MAX the latest over the UNION. Stays null when the
		/// command throws; in that case the storage reference is closed with the exception and the
		/// error is logged.
		/// </summary>
		internal DateTime? GetLastModifiedDate()
		{
			DateTime? responseDate = null;

			DbStorage storage = Storage;

			QueryBuilder queryBuilder = storage.CreateQueryBuilder();
			// modified on from employee
			queryBuilder += "SELECT MAX(u.modified_on) FROM (";
			queryBuilder += "SELECT GREATEST(" +
						Column(BusinessEntity.Employee, TrackingAttributes.ModifiedOn, true) + ", " +
						Column(BusinessEntity.Employee, TrackingAttributes.CreatedOn, true) + ", " +
						Column(CoreLoginEntity.UserLogin, TrackingAttributes.CreatedOn, true) +
						") AS modified_on ";

			queryBuilder += "FROM " + TableName(BusinessEntity.Employee);
			queryBuilder += ("JOIN " + TableName(CoreLoginEntity.UserLogin) + " ON " +
			Column(BusinessEntity.Employee, StandardAttributes.Id, true) + " = " +
			Column(CoreLoginEntity.UserLogin, UserLoginAttributes.EmployeId, true));

			// Each UNION branch exposes one modified_on column so the outer MAX can read
			// u.modified_on.
			queryBuilder += "UNION";

			// modified on from matter
			queryBuilder += "SELECT GREATEST(" +
						Column(MatterEntity.Matter, TrackingAttributes.ModifiedOn, true) + ", " +
						Column(MatterEntity.Matter, TrackingAttributes.CreatedOn, true) +
						") AS modified_on ";

			queryBuilder += "FROM " + TableName(MatterEntity.Matter);

			queryBuilder += "UNION";

			// modified on from access list
			queryBuilder += "SELECT GREATEST(" +
						Column(CoreLoginEntity.FeaturePermission, TrackingAttributes.ModifiedOn, true) + ", " +
						Column(CoreLoginEntity.FeaturePermission, TrackingAttributes.CreatedOn, true) +
						") AS modified_on ";

			queryBuilder += "FROM " + TableName(CoreLoginEntity.FeaturePermission);
			// Only permissions in the feature-id range -799 to -700 or at 10000 and above
			// contribute, the same ranges used in the recency and restriction tests.
			queryBuilder += "WHERE " + Column(CoreLoginEntity.FeaturePermission,
				FeaturePermissionAttributes.FeatureId, true) + " BETWEEN -799 AND -700 OR ";

			queryBuilder += Column(CoreLoginEntity.FeaturePermission,
				FeaturePermissionAttributes.FeatureId, true) + ">=" + 10000 + " ";
			// modified on from authorized access list
			queryBuilder += "UNION";
			queryBuilder += "SELECT GREATEST(" +
						Column(MatterEntity.AuthorizedMatterActor, TrackingAttributes.ModifiedOn, true) + ", " +
						Column(MatterEntity.AuthorizedMatterActor, TrackingAttributes.CreatedOn, true) +
						") AS modified_on ";

			queryBuilder += "FROM " + TableName(MatterEntity.AuthorizedMatterActor);
			queryBuilder += ") AS u";

			// Opened before the command runs and closed on both paths; the failure path passes the
			// exception to Close.
			DbStorageRef storageRef = storage.NewReference();

			try
			{
				storageRef.Open(false);

				using (DbCommand command = storage.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					command.CommandText = queryBuilder.CommandText;

					// ExecuteScalar returns the single MAX value from the outer SELECT.
					responseDate = command.ExecuteScalar().CastTo(responseDate);
				}
				storageRef.Close();
			}
			catch (Exception ex)
			{
				storageRef.Close(ex);
				Log.Error(ex);
			}
			return responseDate;
		}
		#endregion Internal methods

		/// <summary>
		/// Writes a WITH clause defining a materialized CTE of matters inner joined to their
		/// indexed-data rows on id, so matters lacking an indexed row never appear in the report,
		/// and each row carries the feature id used by the permission subqueries. MATERIALIZED asks
		/// the database to compute it once per statement, even though it is cross joined and
		/// referenced from many correlated subqueries.
		/// </summary>
		private void AppendMatterCTEView(QueryBuilder queryBuilder)
		{
			queryBuilder += $" WITH {c_matterCTEName} AS MATERIALIZED (";
			queryBuilder += "   SELECT " + Column(MatterEntity.Matter,
				StandardAttributes.Id, true) + ",";
			queryBuilder += "          " + Column(MatterEntity.Matter,
				MatterAttributes.Number, true) + ",";
			queryBuilder += "          " + Column(MatterEntity.Matter,
				MatterAttributes.IsRestricted, true) + ",";
			queryBuilder += "          " + Column(MatterEntity.Matter,
				TrackingAttributes.CreatedOn, true) + ",";
			queryBuilder += "          " + Column(MatterEntity.Matter,
				TrackingAttributes.ModifiedOn, true) + ",";
			queryBuilder += "          " + Column(MatterEntity.Matter,
				TrackingAttributes.Deleted, true) + ",";
			queryBuilder += "          " + Column(IndexedDataEntity.Matter,
				IndexedMatterAttributes.FeatureId, true);
			queryBuilder += "   FROM " + TableName(MatterEntity.Matter);
			queryBuilder += ("   JOIN " + TableName(IndexedDataEntity.Matter) + " ON " +
				Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " +
				Column(MatterEntity.Matter, StandardAttributes.Id, true));
			queryBuilder += " ) ";
		}

		/// <summary>
		/// Creates the logger on first access and reuses it afterwards.
		/// </summary>
		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterAccessReport");
				}
				return m_logger;
			}
		}
	}
}
