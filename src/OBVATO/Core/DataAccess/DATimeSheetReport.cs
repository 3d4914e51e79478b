/*
 * Builds the SQL for a time-sheet report, one row per timesheet index entry, joined to its
 * activity, time entry, fee, chrono, activity definition, matter, info bureau, client, actors,
 * user login and sub-ledger transaction. BuildVirtualTableQuery produces the shared FROM source.
 * The load, count and attribute queries each wrap that source with the same WHERE text rendered
 * from the criteria, and the load and attribute queries also add sorting and offset/limit. Private
 * Append helpers write computed columns into a passed QueryBuilder, and the split helpers reuse
 * the billability and total-value expressions so every column uses the same rules.
 * CurrentUserActorId is read while the joins are built, so it must be set before a build method is
 * called.
 */
using System;
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using Newtonsoft.Json;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Column mappings are registered in the constructor, so every Column(attribute) call in the
	/// query builders depends on TimeSheetReportAttributes being mapped under the prefix.
	/// </summary>
	internal class DATimeSheetReport : DataAccessCollector
	{
		public const string c_Prefix = "ts";
		/// <summary>
		/// Alias for the Actor table joined as the matter's client; AppendMatterFullDescription
		/// reads the actor name through it.
		/// </summary>
		public const string c_MatterClientActorAlias = "mca";
		/// <summary>
		/// Alias for the Actor table joined as the timesheet entry's actor. The Actor table is
		/// joined twice, so columns from either copy must go through their alias rather than the
		/// plain table name.
		/// </summary>
		public const string c_TimeEntryActorAlias = "tea";

		public DATimeSheetReport(DbStorage storage) : 
			base(storage, "ts", typeof(TimeSheetReportAttributes))
		{
			// Registers the mapping from each TimeSheetReportAttributes member to its column name
			// under the same prefix passed to the base constructor.
			ConstructMappings(c_Prefix, typeof(TimeSheetReportAttributes));
		}



		/// <summary>
		/// Zero means no restriction. Any other value narrows the chrono join to time entries of
		/// that actor. It is read each time BuildVirtualTableQuery runs, not captured at
		/// construction.
		/// </summary>
		public int CurrentUserActorId { get; set; }



		/// <summary>
		/// Selects every report column in a fixed order, then appends the virtual table, the
		/// optional WHERE, the sort and the paging. The computed columns come from helpers that
		/// append no trailing separator, which is why a lone ", " follows each helper call.
		/// </summary>
		public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0,
			int limit = 0)
		{
			var query = Storage.CreateQueryBuilder();
			query += $"SELECT {Column(IndexedDataEntity.Activity, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.ActivityId)}, ";
			query += $"{Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description, true)} AS {Column(TimeSheetReportAttributes.Description)}, ";
			query += $"{Column(EventEntity.ActivityTime, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.TimeEntryId)}, ";
			query += $"{Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true)} AS {Column(TimeSheetReportAttributes.ElapsedTime)}, ";
			query += $"{Column(BusinessEntity.Fee, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.FeeId)}, ";
			query += $"{Column(BusinessEntity.Fee, FeeAttributes.Code, true)} AS {Column(TimeSheetReportAttributes.FeeCode)}, ";
			query += $"{Column(EventEntity.ActivityChrono, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.ChronoId)}, ";
			query += $"{Column(EventEntity.ActivityChrono, ActivityChronoAttributes.Active, true)} AS {Column(TimeSheetReportAttributes.ChronoActive)}, ";
			query += $"{Column(EventEntity.ActivityChrono, ActivityChronoAttributes.LastActivation, true)} AS {Column(TimeSheetReportAttributes.ChronoLastActivation)}, ";
			query += $"{Column(EventEntity.ActivityChrono, ActivityChronoAttributes.TimeOffset, true)} AS {Column(TimeSheetReportAttributes.ChronoTimeOffset)}, ";
			// Running chrono time, including time since the last activation when the chrono is
			// active; see AppendChronoCalculatedTime.
			AppendChronoCalculatedTime(query, TimeSheetReportAttributes.ChronoCalculatedTime);
			query += $", ";
			query += $"{Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.InfoBureauId)}, ";
			query += $"{Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true)} AS {Column(TimeSheetReportAttributes.InfoBureauIdentifiant)}, ";
			query += $"{Column(IndexedDataEntity.Matter, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.MatterId)}, ";
			query += $"{Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true)} AS {Column(TimeSheetReportAttributes.MatterNumber)}, ";
			query += $"{Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true)} AS {Column(TimeSheetReportAttributes.ClientActorId)}, ";
			query += $"{Column(IndexedDataEntity.Client, IndexedClientAttributes.Number, true)} AS {Column(TimeSheetReportAttributes.ClientNumber)}, ";
			AppendMatterFullDescription(query, TimeSheetReportAttributes.MatterFullDescription);
			query += $", ";
			query += $"{Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.DefinitionId)}, ";
			query += $"{Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, true)} AS {Column(TimeSheetReportAttributes.DefinitionCode)}, ";
			query += $"{Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Color, true)} AS {Column(TimeSheetReportAttributes.DefinitionColor)}, ";
			query += $"{Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLegalFees, true)} AS {Column(TimeSheetReportAttributes.IsLegalFees)}, ";
            query += $"{Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true)} AS {Column(TimeSheetReportAttributes.IsOutlay)}, ";
            query += $"{Column(IndexedDataEntity.Timesheet, IndexedTimesheetAttributes.OccuredOn, true)} AS {Column(TimeSheetReportAttributes.OccurredOn)}, ";
			// Actor columns come from the time entry actor alias, not the matter client alias, so
			// ActorId and ActorName describe whoever the timesheet row belongs to.
			query += $"{Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)} AS {Column(TimeSheetReportAttributes.ActorId)}, ";
			query += $"{Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name)} AS {Column(TimeSheetReportAttributes.ActorName)}, ";
			query += $"{Column(CoreLoginEntity.UserLogin, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.UserLoginId)}, ";
			query += $"{Column(CoreLoginEntity.UserLogin, UserLoginAttributes.Identifiant, true)} AS {Column(TimeSheetReportAttributes.UserLoginIdentifier)}, ";
			// Total value uses the outlay amount for outlay definitions, zero for fixed-fee
			// activities, and otherwise rate times elapsed time.
			AppendTotalValue(query, TimeSheetReportAttributes.TotalValue);
			query += $", ";
			// Correlated subquery that returns the most recent non-deleted note attached to this
			// activity, matched by the Activity class id and the activity id. It yields NULL when
			// the activity has no such note.
			query += $"(SELECT {Column(BusinessEntity.Note, NoteAttributes.Value, true)} FROM {TableName(BusinessEntity.Note)} WHERE {Column(BusinessEntity.Note, NoteAttributes.ObjectClassId, true)} = {query.FormatParam(ClassIds.Get(typeof(Activity)))} AND {Column(BusinessEntity.Note, NoteAttributes.ObjectId, true)} = {Column(IndexedDataEntity.Activity, StandardAttributes.Id, true)} AND NOT {Column(BusinessEntity.Note, TrackingAttributes.Deleted, true)} ORDER BY {Column(BusinessEntity.Note, NoteAttributes.Date, true)} DESC LIMIT 1) AS {Column(TimeSheetReportAttributes.Note)}, ";
			AppendBillable(query, TimeSheetReportAttributes.Billable);
			query += $", {Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Quantity, true)} AS {Column(TimeSheetReportAttributes.Quantity)}, ";
			query += $"{Column(IndexedDataEntity.Activity, IndexedActivityAttributes.UnitPrice, true)} AS {Column(TimeSheetReportAttributes.UnitPrice)}, ";
			// The four value splits place a row's total value under outlay or fee crossed with
			// billable or non-billable. The other three columns get 0. For example, a billable fee
			// row worth 300 gives FeeBillable 300 and 0 in the rest.
			AppendTotalValue(query, true, true, TimeSheetReportAttributes.OutlayBillable);
			query += $", ";
			AppendTotalValue(query, true, false, TimeSheetReportAttributes.OutlayNonBillable);
			query += $", ";
			AppendTotalValue(query, false, true, TimeSheetReportAttributes.FeeBillable);
			query += $", ";
			AppendTotalValue(query, false, false, TimeSheetReportAttributes.FeeNonBillable);
			query += $", ";
			// Time splits apply only to non-outlay rows and move elapsed time into the billable or
			// the non-billable column.
			AppendTimeTotal(query, true, TimeSheetReportAttributes.TimeBillable);
			query += $", ";
			AppendTimeTotal(query, false, TimeSheetReportAttributes.TimeNonBillable);

			query += $"FROM ";
			query += BuildVirtualTableQuery();

			// Null or empty criteria add no WHERE clause. Otherwise the criteria render themselves
			// against this collector's column mappings.
			if ((criteria != null) && !criteria.IsEmpty) {
				query += " WHERE ";
				query += criteria.ToString(this);
			}

			// With no sort requested, rows are ordered newest occurrence first, with Id descending
			// as a tie-breaker so paging stays stable among rows with the same date.
			if (sortDescriptor.Count == 0) {
				query += $"ORDER BY {Column(TimeSheetReportAttributes.OccurredOn)} DESC, {Column(StandardAttributes.Id)} DESC";
			} else {
				AppendSortExpression(query, null, sortDescriptor);
			}

			// Offset and limit are applied last, after ordering, so pages follow the chosen sort.
			AppendOffsetLimit(query, offset, limit, false);
			return query;
		}

		/// <summary>
		/// Uses the same virtual table and WHERE rendering as the load query but no sort or paging,
		/// so the count equals the number of rows an unpaged load would return.
		/// </summary>
		public override QueryBuilder BuildCountQuery(ICriteria criteria)
		{
			var query = Storage.CreateQueryBuilder();
			query += $"SELECT COUNT(*) FROM ";
			query += BuildVirtualTableQuery();

			if ((criteria != null) && !criteria.IsEmpty) {
				query += " WHERE ";
				query += criteria.ToString(this);
			}

			return query;
		}

		/// <summary>
		/// Selects only the requested attributes, each written with the same expression the full
		/// load query uses, so a column reads the same value whichever path loads it. Columns
		/// appear in the order the attributes are enumerated.
		/// </summary>
		public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0,
			int limit = 0)
		{
			var query = Storage.CreateQueryBuilder();

			query += "SELECT ";
			// The isFirst flag puts a comma before every column except the first.
			var isFirst = true;
			foreach (var attribute in attributes) {
				if (!isFirst) {
					query += ", ";
				} else {
					isFirst = false;
				}

				if (attribute.Equals(TimeSheetReportAttributes.ActivityId)) {
					query += $"{Column(IndexedDataEntity.Activity, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.ActivityId)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.Description)) {
					query += $"{Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description, true)} AS {Column(TimeSheetReportAttributes.Description)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.TimeEntryId)) {
					query += $"{Column(EventEntity.ActivityTime, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.TimeEntryId)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.ElapsedTime)) {
					query += $"{Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true)} AS {Column(TimeSheetReportAttributes.ElapsedTime)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.FeeId)) {
					query += $"{Column(BusinessEntity.Fee, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.FeeId)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.FeeCode)) {
					query += $"{Column(BusinessEntity.Fee, FeeAttributes.Code, true)} AS {Column(TimeSheetReportAttributes.FeeCode)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.ChronoId)) {
					query += $"{Column(EventEntity.ActivityChrono, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.ChronoId)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.ChronoActive)) {
					query += $"{Column(EventEntity.ActivityChrono, ActivityChronoAttributes.Active, true)} AS {Column(TimeSheetReportAttributes.ChronoActive)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.ChronoLastActivation)) {
					query += $"{Column(EventEntity.ActivityChrono, ActivityChronoAttributes.LastActivation, true)} AS {Column(TimeSheetReportAttributes.ChronoLastActivation)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.ChronoTimeOffset)) {
					query += $"{Column(EventEntity.ActivityChrono, ActivityChronoAttributes.TimeOffset, true)} AS {Column(TimeSheetReportAttributes.ChronoTimeOffset)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.ChronoCalculatedTime)) {
					// Computed columns delegate to the same helpers as the full load so both paths
					// stay consistent.
					AppendChronoCalculatedTime(query, TimeSheetReportAttributes.ChronoCalculatedTime);
				} else if (attribute.Equals(TimeSheetReportAttributes.InfoBureauId)) {
					query += $"{Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.InfoBureauId)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.InfoBureauIdentifiant)) {
					query += $"{Column(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant, true)} AS {Column(TimeSheetReportAttributes.InfoBureauIdentifiant)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.MatterId)) {
					query += $"{Column(IndexedDataEntity.Matter, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.MatterId)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.MatterNumber)) {
					query += $"{Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true)} AS {Column(TimeSheetReportAttributes.MatterNumber)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.ClientActorId)) {
					query += $"{Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true)} AS {Column(TimeSheetReportAttributes.ClientActorId)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.ClientNumber)) {
					query += $"{Column(IndexedDataEntity.Client, IndexedClientAttributes.Number, true)} AS {Column(TimeSheetReportAttributes.ClientNumber)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.MatterFullDescription)) {
					AppendMatterFullDescription(query, TimeSheetReportAttributes.MatterFullDescription);
				} else if (attribute.Equals(TimeSheetReportAttributes.DefinitionId)) {
					query += $"{Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.DefinitionId)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.DefinitionCode)) {
					query += $"{Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, true)} AS {Column(TimeSheetReportAttributes.DefinitionCode)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.DefinitionColor)) {
					query += $"{Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Color, true)} AS {Column(TimeSheetReportAttributes.DefinitionColor)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.IsLegalFees)) {
					query += $"{Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLegalFees, true)} AS {Column(TimeSheetReportAttributes.IsLegalFees)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.IsOutlay)) {
                    query += $"{Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true)} AS {Column(TimeSheetReportAttributes.IsOutlay)}";
                } else if (attribute.Equals(TimeSheetReportAttributes.OccurredOn)) {
					query += $"{Column(IndexedDataEntity.Timesheet, IndexedTimesheetAttributes.OccuredOn, true)} AS {Column(TimeSheetReportAttributes.OccurredOn)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.ActorId)) {
					query += $"{Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)} AS {Column(TimeSheetReportAttributes.ActorId)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.ActorName)) {
					query += $"{Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name)} AS {Column(TimeSheetReportAttributes.ActorName)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.UserLoginId)) {
					query += $"{Column(CoreLoginEntity.UserLogin, StandardAttributes.Id, true)} AS {Column(TimeSheetReportAttributes.UserLoginId)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.UserLoginIdentifier)) {
					query += $"{Column(CoreLoginEntity.UserLogin, UserLoginAttributes.Identifiant, true)} AS {Column(TimeSheetReportAttributes.UserLoginIdentifier)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.TotalValue)) {
					AppendTotalValue(query, TimeSheetReportAttributes.TotalValue);
				} else if (attribute.Equals(TimeSheetReportAttributes.Note)) {
					// Same latest-note subquery as in the full load: newest non-deleted note for
					// the activity, or NULL when there is none.
					query += $"(SELECT {Column(BusinessEntity.Note, NoteAttributes.Value, true)} FROM {TableName(BusinessEntity.Note)} WHERE {Column(BusinessEntity.Note, NoteAttributes.ObjectClassId, true)} = {query.FormatParam(ClassIds.Get(typeof(Activity)))} AND {Column(BusinessEntity.Note, NoteAttributes.ObjectId, true)} = {Column(IndexedDataEntity.Activity, StandardAttributes.Id, true)} AND NOT {Column(BusinessEntity.Note, TrackingAttributes.Deleted, true)} ORDER BY {Column(BusinessEntity.Note, NoteAttributes.Date, true)} DESC LIMIT 1) AS {Column(TimeSheetReportAttributes.Note)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.Billable)) {
					AppendBillable(query, TimeSheetReportAttributes.Billable);
				} else if (attribute.Equals(TimeSheetReportAttributes.Quantity)) {
					query += $"{Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Quantity, true)} AS {Column(TimeSheetReportAttributes.Quantity)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.UnitPrice)) {
					query += $"{Column(IndexedDataEntity.Activity, IndexedActivityAttributes.UnitPrice, true)} AS {Column(TimeSheetReportAttributes.UnitPrice)}";
				} else if (attribute.Equals(TimeSheetReportAttributes.OutlayBillable)) {
					AppendTotalValue(query, true, true, TimeSheetReportAttributes.OutlayBillable);
				} else if (attribute.Equals(TimeSheetReportAttributes.OutlayNonBillable)) {
					AppendTotalValue(query, true, false, TimeSheetReportAttributes.OutlayNonBillable);
				} else if (attribute.Equals(TimeSheetReportAttributes.FeeBillable)) {
					AppendTotalValue(query, false, true, TimeSheetReportAttributes.FeeBillable);
				} else if (attribute.Equals(TimeSheetReportAttributes.FeeNonBillable)) {
					AppendTotalValue(query, false, false, TimeSheetReportAttributes.FeeNonBillable);
				} else if (attribute.Equals(TimeSheetReportAttributes.TimeBillable)) {
					AppendTimeTotal(query, true, TimeSheetReportAttributes.TimeBillable);
				} else if (attribute.Equals(TimeSheetReportAttributes.TimeNonBillable)) {
					AppendTimeTotal(query, false, TimeSheetReportAttributes.TimeNonBillable);
				}
			}
			query += $"FROM ";
			query += BuildVirtualTableQuery();

			if ((criteria != null) && !criteria.IsEmpty) {
				query += " WHERE ";
				query += criteria.ToString(this);
			}

			// The default order here uses OccurredOn descending only, without the Id tie-breaker
			// the full load adds.
			if (sortDescriptor.Count == 0) {
				query += $"ORDER BY {Column(TimeSheetReportAttributes.OccurredOn)} DESC ";
			} else {
				AppendSortExpression(query, null, sortDescriptor);
			}

			AppendOffsetLimit(query, offset, limit, false);
			return query;
		}

		/// <summary>
		/// Returns the FROM source as plain text, so the caller embeds it after FROM in its own
		/// builder. Inner joins to activity, activity definition, matter and info bureau drop any
		/// timesheet row missing one of them. The other tables are left-joined, so their columns
		/// are NULL when absent.
		/// </summary>
		public override string BuildVirtualTableQuery()
		{
			var query = Storage.CreateQueryBuilder();

			query += TableName(IndexedDataEntity.Timesheet);
			query += $"JOIN {TableName(IndexedDataEntity.Activity)} ON {Column(IndexedDataEntity.Activity, StandardAttributes.Id, true)} = {Column(IndexedDataEntity.Timesheet, IndexedTimesheetAttributes.ActivityId, true)}";
			// Event-side activity and time entry are left-joined; a timesheet row with no time
			// entry keeps its row but has NULL time columns.
			query += $"LEFT JOIN {TableName(EventEntity.Activity)} ON {Column(EventEntity.Activity, StandardAttributes.Id, true)} = {Column(IndexedDataEntity.Timesheet, IndexedTimesheetAttributes.ActivityId, true)}";
			query += $"LEFT JOIN {TableName(EventEntity.ActivityTime)} ON {Column(EventEntity.ActivityTime, StandardAttributes.Id, true)} = {Column(IndexedDataEntity.Timesheet, IndexedTimesheetAttributes.ActivityTimeId, true)}";
			query += $"LEFT JOIN {TableName(BusinessEntity.Fee)} ON {Column(BusinessEntity.Fee, StandardAttributes.Id, true)} = {Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeId, true)}";
			// The chrono is joined to the time entry through its TimeEntryId.
			query += $"LEFT JOIN {TableName(EventEntity.ActivityChrono)} ON {Column(EventEntity.ActivityChrono, ActivityChronoAttributes.TimeEntryId, true)} = {Column(EventEntity.ActivityTime, StandardAttributes.Id, true)}";
			if (CurrentUserActorId != 0) {
				// The actor filter sits in the chrono join's ON clause, not in a WHERE. Rows for
				// other actors are therefore kept, and only their chrono columns become NULL.
				query += $" AND {Column(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, true)} = {query.FormatParam(CurrentUserActorId)}";
			}
			query += $"JOIN {TableName(EventEntity.ActivityDefinition)} ON {Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true)} = {Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true)}";
			query += $"JOIN {TableName(IndexedDataEntity.Matter)} ON {Column(IndexedDataEntity.Matter, StandardAttributes.Id, true)} = {Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true)}";
			query += $"JOIN {TableName(BusinessEntity.InfoBureau)} ON {Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true)} = {Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true)}";
			query += $"LEFT JOIN {TableName(IndexedDataEntity.Client)} ON {Column(IndexedDataEntity.Client, IndexedClientAttributes.ActorId, true)} = {Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true)}";
			// Matter client actor, read by the full-description expression.
			query += $"LEFT JOIN {TableName(IndexedDataEntity.Actor)} AS {c_MatterClientActorAlias} ON {Column(c_MatterClientActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)} = {Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true)}";
			// Time entry actor, joined on the timesheet row's actor id.
			query += $"LEFT JOIN {TableName(IndexedDataEntity.Actor)} AS {c_TimeEntryActorAlias} ON {Column(c_TimeEntryActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)} = {Column(IndexedDataEntity.Timesheet, IndexedTimesheetAttributes.ActorId, true)}";
			// Only non-deleted logins are joined. If one actor has more than one non-deleted
			// login, the timesheet row repeats once per login.
			query += $"LEFT JOIN {TableName(CoreLoginEntity.UserLogin)} ON {Column(CoreLoginEntity.UserLogin, TrackingAttributes.Deleted, true)} = {query.FormatParam(false)} AND {Column(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, true)} = {Column(IndexedDataEntity.Timesheet, IndexedTimesheetAttributes.ActorId, true)}";
			// The sub-ledger transaction is reached through the activity's invoice id. Its pricing
			// mode is the middle fallback in AppendBillable.
			query += $"LEFT JOIN {TableName(IndexedDataEntity.SubLedgerTransaction)} ON {Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true)} = {Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true)}";

			// Trailing semicolons are stripped so the text can be embedded inside a larger
			// statement.
			return query.CommandText.TrimEnd(new[] {';'});
		}

		/// <summary>
		/// Concatenates the client actor name and the matter description with " / " between them.
		/// Under SQL concatenation rules, a NULL client name makes the whole value NULL.
		/// </summary>
		private void AppendMatterFullDescription(QueryBuilder queryBuilder, Enum alias = null)
		{
			queryBuilder += $"({Column(c_MatterClientActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name)} || ' / ' || {Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true)})";
			if (alias != null) {
				queryBuilder += $" AS {Column(alias)}";
			}
		}

		/// <summary>
		/// Outlay definitions take the activity's outlay amount. Non-outlay fixed-fee activities
		/// are worth 0. Everything else is fee rate times elapsed time, for example a rate of 200
		/// and elapsed time of 1.5 give 300. A missing time entry makes the product NULL.
		/// </summary>
		private void AppendTotalValue(QueryBuilder queryBuilder, Enum alias = null)
		{
			queryBuilder += $"(CASE WHEN {Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true)} THEN ";
			queryBuilder += $"{Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours, true)} ELSE ";
			queryBuilder += $"(CASE WHEN {Column(IndexedDataEntity.Activity, IndexedActivityAttributes.FixedFee, true)} THEN 0 ELSE ";
			queryBuilder += $"{Column(EventEntity.ActivityTime, ActivityTimeAttributes.FeeRate, true)} * {Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true)}";
			queryBuilder += $"END) END)";
			if (alias != null) {
				queryBuilder += $" AS {Column(alias)}";
			}
		}

		/// <summary>
		/// The pricing mode is resolved by COALESCE in priority order: activity, then sub-ledger
		/// transaction, then matter. NonBillable and ProbonoWithOutlay modes are never billable.
		/// ProbonoExludeOutlay is billable only for outlay definitions that are facturable. Every
		/// other mode follows the definition's IsFacturable flag.
		/// </summary>
		private void AppendBillable(QueryBuilder queryBuilder, Enum alias = null)
		{
			// The resolved pricing expression is repeated in each comparison, and each of the
			// three comparisons formats its own parameter. If all three sources are NULL, the
			// comparisons are NULL and the whole expression cannot be true.
			queryBuilder += $"(COALESCE({Column(IndexedDataEntity.Activity, IndexedActivityAttributes.PricingModeSystemId, true)},{Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.PricingModeSystemId, true)},{Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true)}) != {queryBuilder.FormatParam(PricingModeIds.NonBillable)} AND ";
			queryBuilder += $"COALESCE({Column(IndexedDataEntity.Activity, IndexedActivityAttributes.PricingModeSystemId, true)},{Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.PricingModeSystemId, true)},{Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true)}) != {queryBuilder.FormatParam(PricingModeIds.ProbonoWithOutlay)} AND ";
			queryBuilder += $"(CASE WHEN COALESCE({Column(IndexedDataEntity.Activity, IndexedActivityAttributes.PricingModeSystemId, true)},{Column(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.PricingModeSystemId, true)},{Column(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true)}) = {queryBuilder.FormatParam(PricingModeIds.ProbonoExludeOutlay)} THEN ";
			queryBuilder += $"({Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true)} AND {Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, true)}) ELSE ";
			// The whole expression is wrapped in outer parentheses so that a NOT written just
			// before it by the split helpers negates all of it, not only its first comparison.
			queryBuilder += $"({Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, true)}) END))";
			if (alias != null) {
				queryBuilder += $" AS {Column(alias)}";
			}
		}

		/// <summary>
		/// Emits the total value when the row's outlay flag matches the outlay argument and its
		/// billability matches the billable argument, and 0 otherwise. The four combinations divide
		/// each row's value among four columns.
		/// </summary>
		private void AppendTotalValue(QueryBuilder queryBuilder, bool outlay, bool billable, Enum alias = null)
		{
			queryBuilder += $"(CASE WHEN {(outlay ? "" : "NOT ")}{Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true)} AND ";
			if (!billable) {
				// Placed just before the parenthesized billability expression so that it negates
				// the whole expression. A NULL billability stays NULL under NOT, so such a row
				// falls to ELSE 0 in both the billable and the non-billable columns.
				queryBuilder += "NOT ";
			}

			// Called without an alias so that only the boolean expression is inserted into the
			// condition.
			AppendBillable(queryBuilder);
			queryBuilder += $" THEN ";
			// Also called without an alias. This resolves to the plain total-value overload, not
			// this method, because only two arguments are passed.
			AppendTotalValue(queryBuilder);
			queryBuilder += $" ELSE 0 END)";
			if (alias != null) {
				queryBuilder += $" AS {Column(alias)}";
			}
		}

		/// <summary>
		/// Counts elapsed time only for non-outlay definitions, split by billability with the same
		/// NOT placement as the value splits. For example, 2 billable hours give TimeBillable 2 and
		/// TimeNonBillable 0.
		/// </summary>
		private void AppendTimeTotal(QueryBuilder queryBuilder, bool billable, Enum alias = null)
		{
			queryBuilder += $"(CASE WHEN NOT {Column(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true)} AND ";
			if (!billable) {
				queryBuilder += "NOT ";
			}

			AppendBillable(queryBuilder);
			queryBuilder += $" THEN {Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true)}";
			queryBuilder += $" ELSE 0 END)";
			if (alias != null) {
				queryBuilder += $" AS {Column(alias)}";
			}
		}

		/// <summary>
		/// Gives 0 when no chrono is joined. For an active chrono with a last activation, the
		/// result is elapsed time plus the hours since that activation plus the offset. Otherwise
		/// it is elapsed time plus the offset. NULL offsets count as 0.
		/// </summary>
		private void AppendChronoCalculatedTime(QueryBuilder queryBuilder, Enum alias = null)
		{
			queryBuilder += $"(CASE WHEN {Column(EventEntity.ActivityChrono, StandardAttributes.Id, true)} IS NOT NULL THEN ";
			queryBuilder += $"(CASE WHEN {Column(EventEntity.ActivityChrono, ActivityChronoAttributes.Active, true)} AND ";
			queryBuilder += $"{Column(EventEntity.ActivityChrono, ActivityChronoAttributes.LastActivation, true)} IS NOT NULL THEN ";
			queryBuilder += $"({Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true)}";
			// EXTRACT(EPOCH FROM interval) gives seconds, so dividing by 3600 gives hours. For
			// example, elapsed 2, an activation 90 minutes before now and a NULL offset give 2 +
			// 5400/3600 + 0 = 3.5.
			queryBuilder += $" + ((EXTRACT(EPOCH FROM ({queryBuilder.FormatParam(DateTime.Now)} - ";
			queryBuilder += $"{Column(EventEntity.ActivityChrono, ActivityChronoAttributes.LastActivation, true)})))/3600) + COALESCE(";
			queryBuilder += $"{Column(EventEntity.ActivityChrono, ActivityChronoAttributes.TimeOffset, true)}, 0)) ELSE ";
			queryBuilder += $"({Column(EventEntity.ActivityTime, ActivityTimeAttributes.ElapsedTime, true)} + COALESCE(";
			queryBuilder += $"{Column(EventEntity.ActivityChrono, ActivityChronoAttributes.TimeOffset, true)}, 0)) END) ELSE 0 END)";
			if (alias != null) {
				queryBuilder += $" AS {Column(alias)}";
			}
		}
	}
}
