/*
 * Builds and runs client statistics reports grouped per client, per ERC, per ERD or per matter.
 * Each public entry point picks a report object by type and builds criteria from search words, a
 * filter collection and optional extra criteria. It then ANDs on standard criteria: the date
 * range, a fixed set of excluded matter type system ids and restrictions from the permission
 * manager. Count, id list and loaded report all go through this same criteria path, so they see
 * the same rows for the same inputs. Filter syncing always uses the per-matter data access,
 * whatever the report type.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
	public static class BTClientStats
	{
		/// <summary>
		/// The type only chooses the report object and which columns the search words match. The
		/// combined user and standard criteria are then counted by the report.
		/// </summary>
		public static long GetClientStatsReportCount(ClientStatsReportType type, DateRange dates, Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
		{
			var report = GetReport(type, dates, context);

			Criteria filterCriteria = BuildClientStatsReportCriteria(type, searchWords, filters, additionalCritria);
			filterCriteria = AddClientStatsStandardCriteria(context, filterCriteria, dates);

			return report.QueryCount(filterCriteria);
		}

		/// <summary>
		/// The sort descriptor is set on the report before GetIds, so it is in effect for that
		/// call.
		/// </summary>
		public static List<int> GetClientStatsIds(ClientStatsReportType type, DateRange dates, Context context,
			Enum entity,
			Enum idAttribute,
			string alias = null,
			SortDescriptor sortDescriptor = null,
			string[] searchWords = null,
			FilterCollection filters = null,
			ICriteria additionalCriteria = null)
		{
			var report = GetReport(type, dates, context);

			Criteria filterCritriteria = BuildClientStatsReportCriteria(type, searchWords, filters, additionalCriteria);
			filterCritriteria = AddClientStatsStandardCriteria(context, filterCritriteria, dates);

			report.SortDescriptor = sortDescriptor;

			return report.GetIds(entity, idAttribute, alias, filterCritriteria);
		}

		/// <summary>
		/// Limit and offset are cast from uint to int and passed through unchanged. With attributes
		/// the report runs Query for just those columns, otherwise Load.
		/// </summary>
		public static BaseReport<ClientStatsDetailedItem> GetClientStatsReport(ClientStatsReportType type, DateRange dates, Context context,
			SortDescriptor sortDescriptor = null,
			string[] searchWords = null,
			FilterCollection filters = null,
			ICriteria additionalCriteria = null,
			Enum[] attributes = null,
			uint limit = 0,
			uint offset = 0)
		{
			var report = GetReport(type, dates, context);

			Criteria filterCriteria = BuildClientStatsReportCriteria(type, searchWords, filters, additionalCriteria);
			filterCriteria = AddClientStatsStandardCriteria(context, filterCriteria, dates);

			report.SortDescriptor = sortDescriptor;

			Status status = Status.Success;
			if (attributes != null)
				status = report.Query(attributes, filterCriteria, (int)offset, (int)limit);
			else
				status = report.Load(filterCriteria, (int)offset, (int)limit);

			// Any non-success status from Query or Load yields null, so callers must check for
			// null, not for an empty report.
			return (status != Status.Success) ? null : report;
		}

		private static BaseReport<ClientStatsDetailedItem> GetReport(ClientStatsReportType type, DateRange dates, Context context)
		{
			// Any type not matched by an earlier case, including Detailed, falls through to the
			// per-matter report.
			switch (type)
			{
				case ClientStatsReportType.Client:
					return new ClientStatsPerClient(context) { Dates = dates };
				case ClientStatsReportType.ERC:
					return new ClientStatsPerERC(context) { Dates = dates };
				case ClientStatsReportType.ERD:
					return new ClientStatsPerERD(context) { Dates = dates };
				case ClientStatsReportType.Detailed:
				default:
					return new ClientStatsPerMatter(context) { Dates = dates };
			}
		}

		/// <summary>
		/// Sync the filter with the context.
		/// </summary>
		/// <param name="type">The report type.</param>
		/// <param name="dates">A daterange.</param>
		/// <param name="context">A context.</param>
		/// <param name="filters">The filters to sync</param>
		/// <param name="searchWords">The search word in the search panel.</param>
		/// <param name="additionalCriteria">Optional additional filter</param>
		public static void SyncClientStatsReportFilters(ClientStatsReportType type, DateRange dates, Context context,
			FilterCollection filters,
			string[] searchWords = null,
			ICriteria additionalCriteria = null, 
			bool syncWithSearchWordsOnly = true)
		{
			// The per-matter data access serves every report type here.
			var da = new DAClientStatsPerMatter(context.Storage);

			// When syncWithSearchWordsOnly is true (the default), the filters are left out of the
			// criteria but still passed to SyncFilters as the collection to sync.
			Criteria filterCritriteria = BuildClientStatsReportCriteria(type, searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
			filterCritriteria = AddClientStatsStandardCriteria(context, filterCritriteria, dates);

			BTFilter.SyncFilters(da, filterCritriteria, filters, context);
		}

		public static Criteria BuildClientStatsReportCriteria(ClientStatsReportType type, string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
		{
			var filterCriteria = new Criteria();

			// Each non-blank word becomes its own group, and the groups are ANDed, so every word
			// must match at least one column. For a Client report with words ["acme", "42"], a row
			// must match (client number like acme or clientactor name like acme) and (client
			// number like 42 or clientactor name like 42).
			if (searchWords != null)
			{
				foreach (var word in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
				{
					var nestedGroups = new Criteria();
					switch (type)
					{
						case ClientStatsReportType.Detailed:
							// The first criterion of a group is added with And and the rest with
							// Or, which makes the group an OR across its columns.
							nestedGroups.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, word, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
							nestedGroups.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, word, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
							// The alias tells apart the actor joined as client from the actors
							// joined under the ercactor and erdactor aliases.
							nestedGroups.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, word, Criterion.Operators.Like, "clientactor"), Criteria.LogicalOperartors.Or);
							break;
						case ClientStatsReportType.Client:
							nestedGroups.Add(new Criterion(IndexedDataEntity.Client, IndexedClientAttributes.Number, word, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
							nestedGroups.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, word, Criterion.Operators.Like, "clientactor"), Criteria.LogicalOperartors.Or);
							break;
						case ClientStatsReportType.ERC:
							nestedGroups.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, word, Criterion.Operators.Like, "ercactor"), Criteria.LogicalOperartors.And);
							break;
						case ClientStatsReportType.ERD:
							nestedGroups.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, word, Criterion.Operators.Like, "erdactor"), Criteria.LogicalOperartors.And);
							break;
					}

					filterCriteria.Add(nestedGroups, Criteria.LogicalOperartors.And);
				}
			}

			if (filters != null)
				filterCriteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);

			if (additionalCritria != null)
				filterCriteria.Add(additionalCritria, Criteria.LogicalOperartors.And);

			// Returns null when no word, filter or extra criteria were added;
			// AddClientStatsStandardCriteria treats null as empty.
			return !filterCriteria.IsEmpty ? filterCriteria : null;
		}

		public static Criteria AddClientStatsStandardCriteria(Context context, Criteria filter, DateRange dates)
		{
			var standardCritriea = GetClientStatsStandardCriteria(context, dates);

			// A null or empty filter yields the standard criteria on their own. Otherwise they are
			// appended to the caller's Criteria object in place, and that same object is returned.
			if (filter == null || filter.IsEmpty)
				return standardCritriea;

			filter.Add(standardCritriea, Criteria.LogicalOperartors.And);

			return filter;
		}

		public static Criteria GetClientStatsStandardCriteria(Context context, DateRange dates)
		{
			var da = new DAClientStatsPerMatter(context.Storage);

			var filterCriteria = new Criteria();
			// Limits matters by their Start and End attributes against the given date range.
			BTCriteria.AddMultiDateRangeCriteria(filterCriteria, IndexedDataEntity.Matter, IndexedMatterAttributes.Start, IndexedMatterAttributes.End, dates);
			// Excludes matters whose type system id is in this fixed list.
			filterCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, new[] { 18, 14, 23 }, Criterion.Operators.NotIn), Criteria.LogicalOperartors.And);

			// Restricted dossier - limited to restricted actor (user or group)
			ICriteria restrictionCriteria = Singleton<PermissionManager>.Instance.AppendAuthorizedMatterActor((ICriteria)null, da.Column(IndexedDataEntity.Matter, StandardAttributes.Id), da.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.IsRestricted), context);

			// Only a non-null, non-empty restriction is added. When the permission manager returns
			// nothing, no actor restriction applies.
			if (restrictionCriteria != null && !restrictionCriteria.IsEmpty)
				filterCriteria.Add(restrictionCriteria, Criteria.LogicalOperartors.And);

			// Restricted dossier - limited to prectice bureau
			var bureauIdsRestriction = Singleton<PermissionManager>.Instance.GetBureauIdsRestriction(context
				, IndexedDataEntity.Matter
				, IndexedMatterAttributes.InfoBureauId);

			if (bureauIdsRestriction != null && !bureauIdsRestriction.IsEmpty)
				filterCriteria.Add(bureauIdsRestriction, Criteria.LogicalOperartors.And);

			// Restricted matter types
			ICriteria restricedMatterTypesCritera = null;
			// NotOverlaps keeps only matters whose restriction id list shares no element with the
			// disallowed type ids. When no type is disallowed, no criterion is added.
			var restrictedTypes = BTMatter.GetNotAllowedMatterType(context);
			if (restrictedTypes.Any())
				restricedMatterTypesCritera = new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterTypeRestrictionIds, restrictedTypes.Select(x => x.Id).ToArray(), Criterion.Operators.NotOverlaps);

			if (restricedMatterTypesCritera != null && !restricedMatterTypesCritera.IsEmpty)
				filterCriteria.Add(restricedMatterTypesCritera, Criteria.LogicalOperartors.And);

			return filterCriteria;
		}
	}
}
