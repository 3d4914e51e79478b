/*
 * Builds and runs account aging (balance) reports. Each public entry point creates a report object
 * set up with the report type, the supplier flag and the limit date, then queries it with the
 * criteria from BuildAgingReportCriteria. That criteria And-joins per-word search conditions
 * chosen by report type, the caller's filters, any extra criteria and a matter preset from
 * BTMatter. Counting, id listing and loading all share this path. SyncAgingReportFilters instead
 * picks a data-access report class for the type and hands the criteria to BTFilter.SyncFilters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Core.ActionTracking;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Classes;

namespace OBVATO.Core.BusinessTools
{
	public static class BTAccountAging
	{
		/// <summary>
		/// Reads the aging intervals configured on the context's ledger module; returns null when
		/// the context has no ledger module, so callers must check before iterating.
		/// </summary>
		public static List<Tuple<int, int>> GetIntervals(Context context)
		{
			LedgerModule ledgerModule = LedgerModule.GetLedgerModule(context);
			if (ledgerModule != null)
			{
				return ledgerModule.GetAccountAgingIntervals();
			}
			return null;
		}
		/// <summary>
		/// Get enum attribute list for account aging (balance) report
		/// </summary>
		/// <returns></returns>
		public static List<AccountAgingReportAttributes> GetIntervalEnumList()
		{
			// A new list is built on each call, holding the ten slots Aging_0 through Aging_9 in
			// ascending order.
			return new List<AccountAgingReportAttributes>
			{
				AccountAgingReportAttributes.Aging_0, AccountAgingReportAttributes.Aging_1, AccountAgingReportAttributes.Aging_2, 
				AccountAgingReportAttributes.Aging_3, AccountAgingReportAttributes.Aging_4, AccountAgingReportAttributes.Aging_5, 
				AccountAgingReportAttributes.Aging_6, AccountAgingReportAttributes.Aging_7, AccountAgingReportAttributes.Aging_8, 
				AccountAgingReportAttributes.Aging_9, 
			};
		}
		/// <summary>
		/// Holds the same ten slots as GetIntervalEnumList in the same order, so a given index
		/// names the same interval in both lists.
		/// </summary>
		public static List<AccountAgingAggregateAttributes> GetIntervalAggregateEnumList()
		{
			return new List<AccountAgingAggregateAttributes>
			{
				AccountAgingAggregateAttributes.Aging_0, AccountAgingAggregateAttributes.Aging_1, AccountAgingAggregateAttributes.Aging_2,
				AccountAgingAggregateAttributes.Aging_3, AccountAgingAggregateAttributes.Aging_4, AccountAgingAggregateAttributes.Aging_5,
				AccountAgingAggregateAttributes.Aging_6, AccountAgingAggregateAttributes.Aging_7, AccountAgingAggregateAttributes.Aging_8,
				AccountAgingAggregateAttributes.Aging_9,
			};
		}
		/// <summary>
		/// Uses the same criteria builder as GetAccountAgingReport, so the count matches the rows a
		/// load would return; the criteria may be null when nothing restricts the query, and
		/// QueryCount receives that null.
		/// </summary>
		public static long GetAccountAgingReportCount(bool supplierOnly, AccountAgingReportType type, DateTime? limitDate, Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
		{
			AccountAgingReport report = new AccountAgingReport(context);
			report.ReportType = type;
			report.SupplierOnly = supplierOnly;
			report.LimitDate = limitDate;
			Criteria criteria = BuildAgingReportCriteria(supplierOnly, type, searchWords, filters, additionalCritria, context);
			return report.QueryCount(criteria);
		}

		public static List<int> GetAccountAgingIds(bool supplierOnly, AccountAgingReportType type, DateTime? limitDate, Context context, Enum entity, Enum idAttribute, string alias = null, SortDescriptor sortDescriptor = null,
			string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null)
		{
			// Set up the same way as the count and load methods, but GetIds returns only the
			// values of idAttribute on the given entity, ordered by the sort descriptor when one
			// is given.
			AccountAgingReport report = new AccountAgingReport(context) { ReportType = type, SupplierOnly = supplierOnly, LimitDate = limitDate };
			Criteria criteria = BuildAgingReportCriteria(supplierOnly, type, searchWords, filters, additionalCriteria, context);
			report.SortDescriptor = sortDescriptor;
			return report.GetIds(entity, idAttribute, alias, criteria);
		}

		public static AccountAgingReport GetAccountAgingReport(bool supplierOnly, AccountAgingReportType type, DateTime? limitDate, Context context, SortDescriptor sortDescriptor = null,
			string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0, uint offset = 0)
		{
			// Limit and offset arrive as uint and are cast to int for Query and Load.
			AccountAgingReport report = new AccountAgingReport(context) { ReportType = type, SupplierOnly = supplierOnly, LimitDate = limitDate };
			Criteria criteria = BuildAgingReportCriteria(supplierOnly, type, searchWords, filters, additionalCriteria, context);

			report.SortDescriptor = sortDescriptor;
			Status result = Status.Success;
			// When attributes are given, only those columns are queried; otherwise Load fills the
			// full report.
			if (attributes != null)
			{
				result = report.Query(attributes, criteria, (int)offset, (int)limit);
			}
			else
			{
				result = report.Load(criteria, (int)offset, (int)limit);
			}
			// Any status other than Success discards the report and returns null instead of a
			// partly filled object, so callers must check for null.
			if (result != Status.Success)
			{
				report = null;
			}
			return report;
		}

		public static void SyncAgingReportFilters(bool supplierOnly, AccountAgingReportType type, DateTime? limitDate, Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
		{
			DAAccountAgingBaseReport report = null;
			// Looked up before the switch because every report class needs it; when no
			// classification item is found, CollectionCodeTypeId falls back to 0.
			var trialBalanceType = BTClassification.GetClassificationItemBySystemId(2, ClassificationSystemIds.ActivityDefTypes, context);
			// Matter, Report, Detail, Payer and PayerMatter reports also get the two-letter
			// language of the context culture.
			switch (type)
			{
				case AccountAgingReportType.Client:
					report = new DAAccountClientReport(context.Storage);
					break;
				case AccountAgingReportType.ERC:
					report = new DAAccountERCReport(context.Storage);
					break;
				case AccountAgingReportType.ERD:
					report = new DAAccountERDReport(context.Storage);
					break;
				case AccountAgingReportType.Matter:
					report = new DAAccountMatterReport(context.Storage) { Language = context.Culture.TwoLetterISOLanguageName };
					break;
				case AccountAgingReportType.Report:
					report = new DAAccountRPReport(context.Storage) { Language = context.Culture.TwoLetterISOLanguageName };
					break;
				case AccountAgingReportType.Detail:
					report = new DAAccountDetailReport(context.Storage) { Language = context.Culture.TwoLetterISOLanguageName };
					break;
				case AccountAgingReportType.Payer:
					report = new DAAccountPayerReport(context.Storage) { Language = context.Culture.TwoLetterISOLanguageName };
					break;
				case AccountAgingReportType.PayerMatter:
					report = new DAAccountPayerMatterReport(context.Storage) { Language = context.Culture.TwoLetterISOLanguageName };
					break;
			}
			report.CollectionCodeTypeId = trialBalanceType == null ? 0 : trialBalanceType.Id;
			report.SupplierOnly = supplierOnly;
			report.LimitDate = limitDate;
			report.IncludeZero = false;
			// With syncWithSearchWordsOnly true (the default), the filters are left out of the
			// criteria, so the sync is driven by the search words, additional criteria and preset
			// only; the filters are still passed to SyncFilters.
			Criteria criteria = BuildAgingReportCriteria(supplierOnly, type, searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria, context);
			BTFilter.SyncFilters(report, criteria, filters, context);
		}

		/// <summary>
		/// Each non-blank search word yields its own sub-criteria, and these are And-joined, so
		/// every word must match. Within one word the fields are Or-joined. For a Matter report
		/// with words "smith" and "42", the result is (number, description or cl actor name like
		/// smith) And (the same fields like 42).
		/// </summary>
		public static Criteria BuildAgingReportCriteria(bool supplierOnly, AccountAgingReportType type, string[] searchWords, FilterCollection filters, ICriteria additionalCritria, Context context)
		{
			Criteria criteria = new Criteria();
			if (searchWords != null)
			{
				foreach (string searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
				{
					// The first criterion in each sub-criteria carries And and the following ones
					// Or, so the word matches if any of its fields match.
					Criteria critia = new Criteria();
					switch (type)
					{
						case AccountAgingReportType.Matter:
						case AccountAgingReportType.Report:
						case AccountAgingReportType.Detail:
							critia.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
							critia.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
							critia.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchWord, Criterion.Operators.Like, @"cl"), Criteria.LogicalOperartors.Or);
							break;
						case AccountAgingReportType.Client:
							// For Client reports the number searched is the supplier number when
							// supplierOnly is set, otherwise the client number; the actor name is
							// searched in both cases.
							if (supplierOnly)
							{
								critia.Add(new Criterion(IndexedDataEntity.Supplier, IndexedSupplierAttributes.Number, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
							}
							else
							{
								critia.Add(new Criterion(IndexedDataEntity.Client, IndexedClientAttributes.Number, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
							}
							critia.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchWord, Criterion.Operators.Like, @"cl"), Criteria.LogicalOperartors.Or);
							break;
						case AccountAgingReportType.ERC:
							// ERC, ERD and Payer reports search only the actor name, each with its
							// own alias string.
							critia.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchWord, Criterion.Operators.Like, @"erc"), Criteria.LogicalOperartors.And);
							break;
						case AccountAgingReportType.ERD:
							critia.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchWord, Criterion.Operators.Like, @"erd"), Criteria.LogicalOperartors.And);
							break;
						case AccountAgingReportType.Payer:
							critia.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchWord, Criterion.Operators.Like, @"payer"), Criteria.LogicalOperartors.And);
							break;
						case AccountAgingReportType.PayerMatter:
							critia.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
							critia.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
							critia.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchWord, Criterion.Operators.Like, @"payer"), Criteria.LogicalOperartors.Or);
							break;
					}
					criteria.Add(critia, Criteria.LogicalOperartors.And);
				}
			}

			//filters by enum identifiers
			if (filters != null)
			{
				// Filter values are turned into criteria by the collection itself and must hold in
				// addition to the search words.
				criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
			}
			if (additionalCritria != null)
			{
				criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
			}
			//global business logic criteria
			ICriteria preset = BTMatter.BuildIndexedMatterPresetCriteria(null, null, context, false, true);
			if (preset != null && !preset.IsEmpty)
			{
				criteria.Add(preset, Criteria.LogicalOperartors.And);
			}
			// An empty criteria is returned as null, so callers pass null down when there are no
			// search words, filters, extra criteria or preset.
			if ((criteria != null) && (criteria.IsEmpty == false)) { return criteria; } else { return null; }
		}

	}
}
