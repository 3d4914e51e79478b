/*
 * Builds the SQL for a report of Jaltetro doc rows, each shown with the object it is attached to:
 * a matter, activity, chat message, ledger entry, conflict status or identification number.
 * BuildVirtualTableQuery assembles one FROM source out of left joins, adding the activity, chat,
 * ledger and conflict joins only when the matching access flag is set. The load, count and
 * attribute queries all place that source after FROM and close it with AppendRestrictedWhere.
 * BuildObjectSelectQuery maps each doc's object class id to a class name, object id, label and
 * start date. Translated names come from AppendLocalizableStringValueQuery, in the language given
 * to the constructor. The same flags gate the joins and the columns that read them, so a column is
 * emitted only when its table is joined.
 */
using System;
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Calendar;
using OBVATO.Core.Filter;
using OBVATO.Core.Security;
using OBVATO.Core.Storage;
using OBVATO.Utilities;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Report access layer over the Jaltetro doc table; the access flags, column and table naming
    /// helpers and the default select come from DAJaltetroDocBaseReport.
    /// </summary>
    internal class DAJaltetroDocReport : DAJaltetroDocBaseReport
    {
        /// <summary>
        /// Language code used as the Language filter in both string lookups of
        /// AppendLocalizableStringValueQuery, so labels built from list strings come out in this
        /// language.
        /// </summary>
        private string m_language;

        /// <summary>
        /// The storage goes to the base class, which supplies the query builders; the language is
        /// kept for later label lookups.
        /// </summary>
        public DAJaltetroDocReport(DbStorage storage, string language) : base(storage)
        {
            m_language = language;
        }

        /// <summary>
        /// Builds the full row query: base columns, object columns, optional chat and activity
        /// columns, the shared virtual table, the restricted WHERE, then sorting and paging in that
        /// order.
        /// </summary>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += @"SELECT ";
            BuildDefaultSelectQuery(queryBuilder);
            // The comma separates the default columns from the object columns, which
            // BuildObjectSelectQuery always emits.
            queryBuilder += ",";
            BuildObjectSelectQuery(queryBuilder);

            // Chat columns read the chat table, which BuildVirtualTableQuery joins only under this
            // same flag; they follow straight on from the trailing comma BuildObjectSelectQuery
            // adds when chat or activity access is set.
            if (HasClavardageAccess)
            {
                queryBuilder += $"{Column(IndexedDataEntity.Chat, StandardAttributes.Id)}{As(JaltetroDocReportAttributes.ChatId)}, ";
                queryBuilder += $"{Column(IndexedDataEntity.Chat, IndexedChatAttributes.TitleObject)}{As(JaltetroDocReportAttributes.ChatTitleObject)}, ";
                queryBuilder += $"{Column(IndexedDataEntity.Chat, IndexedChatAttributes.Start)}{As(JaltetroDocReportAttributes.ChatStartDate)},";
                queryBuilder += $"{Column(IndexedDataEntity.Chat, IndexedChatAttributes.ParticipantActorIds)}{As(JaltetroDocReportAttributes.ChatParticipantIds)}";
                // The last chat column has no trailing comma, so one is added only when activity
                // columns follow; with chat access alone the list ends cleanly before FROM.
                if(HasActivityAccess) 
                { 
                    queryBuilder += ", "; 
                }
            }

            // Activity columns need the activity join, added under the same flag; the last one
            // ends without a comma because FROM comes next.
            if (HasActivityAccess)
            {
                queryBuilder += $"{Column(EventEntity.Activity, StandardAttributes.Id)}{As(JaltetroDocReportAttributes.ActivityId)}, ";
                queryBuilder += $"{Column(EventEntity.Activity, ActivityAttributes.Description)}{As(JaltetroDocReportAttributes.ActivityDescription)}, ";
                queryBuilder += $"{Column(EventEntity.Activity, ActivityAttributes.StartTime)}{As(JaltetroDocReportAttributes.ActivityStartDate)}";
            }

            // With neither chat nor activity access, the select list ends at the object start date
            // column, which then has no trailing comma, so FROM follows a complete list.
            queryBuilder += @" FROM ";
            queryBuilder += $"{BuildVirtualTableQuery()}";

            // Filtering comes before sorting and paging so that AppendOffsetLimit pages over the
            // already restricted and ordered rows.
            AppendRestrictedWhere(queryBuilder, criteria);
            
            AppendSortExpression(queryBuilder, null, sortDescriptor);

            AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        /// <summary>
        /// It shares BuildLoadQuery's WHERE clause (AppendRestrictedWhere), so the total matches the
        /// rows that are loaded.
        /// </summary>
        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            // Uses the same virtual table as the load query, so its joins count the same joined
            // rows that a load with no paging would return.
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += @"SELECT COUNT(*) ";
            queryBuilder += @" FROM ";
            queryBuilder += $"{BuildVirtualTableQuery()}";

            AppendRestrictedWhere(queryBuilder, criteria);

            return queryBuilder;
        }

        /// <summary>
        /// The WHERE clause of the load, count and attribute queries: the chat restriction, the
        /// linked-entity filter of a user without matter access, then the criteria (or 1 = 1).
        /// </summary>
        private void AppendRestrictedWhere(QueryBuilder queryBuilder, ICriteria criteria)
        {
            // Every branch below appends text that is completed by the criteria or by 1 = 1, so
            // the WHERE keyword is never left dangling.
            queryBuilder += @" WHERE ";

            // Emitted first, so the load, count and attribute queries restrict rows the same way.
            AppendChatRestrictedActorIds(queryBuilder);

            // When receive a request with no defined matter guid under Matter entity it means that we want to see all jaltetro docs reports without any filter.
            // When the user does not have matter access we must prevent jaltetro docs reports without any linked entity (activity or chat message).
            // By default an inner join on the other jaltetro doc report entities (activity and chat message entity) is executed.
            // To have all jaltetro doc reports we must add a left join on activity and chat message entity.
            // Thus the system have access to all jaltetro doc reports with or without linked entities.
            // Then we must filter on the Id in the following query to prevent getting jaltetro doc reports without linked entities (activity or chat message entity).
            if (!HasMatterAccess)
            {
                // Without matter access and with neither chat nor activity access, no
                // linked-entity filter is added and only the criteria apply.
                if (HasClavardageAccess || HasActivityAccess)
                {
                    // Example: with both chat and activity access this yields ( chat.id IS NOT
                    // NULL OR activity.id IS NOT NULL ) AND, so a doc linked to either one is
                    // kept.
                    queryBuilder += " ( ";

                    if (HasClavardageAccess)
                    {
                        queryBuilder += $"{Column(IndexedDataEntity.Chat, StandardAttributes.Id)} IS NOT NULL";
                    }

                    if (HasActivityAccess)
                    {
                        // The OR is written only when a chat test precedes it; with activity
                        // access alone the group holds just the activity test.
                        if (HasClavardageAccess)
                        {
                            queryBuilder += " OR ";
                        }

                        queryBuilder += $"{Column(EventEntity.Activity, StandardAttributes.Id)} IS NOT NULL ";
                    }

                    // The trailing AND joins the group to the criteria or to 1 = 1 appended next.
                    queryBuilder += " ) AND ";
                }
            }

            // A null or empty criteria becomes 1 = 1, so the clause is still valid after WHERE or
            // after a trailing AND; otherwise the criteria render their own SQL with this object
            // as context.
            queryBuilder += (criteria != null && !criteria.IsEmpty) ? criteria.ToString(this) : " 1 = 1 ";
        }

        /// <summary>
        /// Returns the FROM source as plain text: the doc table with left joins to every entity a
        /// doc can be attached to, so a doc row stays in the result even when none of its joins
        /// match.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            // The doc table is the driving table; all later joins are LEFT JOINs, so they add
            // columns but never drop docs.
            queryBuilder += TableName(IndexedJaltetroEntity.Doc);
            queryBuilder += @" LEFT JOIN " + TableName(JaltetroEntity.JaltetroFolder);
            queryBuilder += $@" ON {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FolderId)} = {Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id)}";
            // Joins an identification number only when the doc's object class id is the IdNumber
            // class, so its object id is not matched against unrelated ids.
            queryBuilder += @" LEFT JOIN " + TableName(BusinessEntity.IdNumber);
            queryBuilder += $@" ON ";
            queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = ";
            queryBuilder += $@"{ClassIds.Get(typeof(IdNumber))} AND ";
            queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId)} = {Column(BusinessEntity.IdNumber, StandardAttributes.Id)}";
            queryBuilder += @" LEFT JOIN " + TableName(BusinessEntity.IdNumberDescriptor);
            queryBuilder += @" ON ";
            queryBuilder += $@"{Column(BusinessEntity.IdNumberDescriptor, StandardAttributes.Id)} = {Column(BusinessEntity.IdNumber, IdNumberAttributes.DescriptorId)}";
            // Reaches the actor owning the identification number, and only when that number
            // belongs to a MoralActor or PhysicalActor class.
            queryBuilder += @" LEFT JOIN " + TableName(IndexedDataEntity.Actor);
            queryBuilder += @" ON ";
            queryBuilder += $@"{Column(BusinessEntity.IdNumber, IdNumberAttributes.ObjectClassId)} IN (";
            queryBuilder += $@"{ClassIds.Get(typeof(MoralActor))},";
            queryBuilder += $@"{ClassIds.Get(typeof(PhysicalActor))}";
            queryBuilder += $@") AND ";
            queryBuilder += $@"{Column(BusinessEntity.IdNumber, IdNumberAttributes.ObjectId)} = {Column(IndexedDataEntity.Actor, StandardAttributes.Id)}";
            // Links the actor to its matters; one actor on several matters yields one row per
            // matter.
            queryBuilder += @" LEFT JOIN " + TableName(IndexedDataEntity.MatterActor);
            queryBuilder += @" ON ";
            queryBuilder += $@"{Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.ActorId)} = {Column(IndexedDataEntity.Actor, StandardAttributes.Id)}";
            // The GL transaction, supplier sub-ledger transaction, conciliation and GL account
            // joins are added only with sub-ledger access; every select and Matter join term that
            // reads them is gated by the same flag.
            if (HasSubLedgerTransactionAccess)
            {
                queryBuilder += $@"LEFT JOIN " + TableName(IndexedDataEntity.GLTransaction);
                queryBuilder += $@" ON ";
                queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = ";
                queryBuilder += $@"{ClassIds.Get(typeof(GLTransaction))} AND ";
                queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId)} = {Column(IndexedDataEntity.GLTransaction, StandardAttributes.Id)}";
                queryBuilder += $@"LEFT JOIN " + TableName(LedgerEntity.SubLedgerTransaction);
                queryBuilder += $@" ON ";
                queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = ";
                queryBuilder += $@"{ClassIds.Get(typeof(SupplierTransaction))} AND ";
                queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId)} = {Column(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id)}";
                queryBuilder += $@"LEFT JOIN " + TableName(LedgerEntity.GLConciliation);
                queryBuilder += $@" ON ";
                queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = ";
                queryBuilder += $@"{ClassIds.Get(typeof(GLConciliation))} AND ";
                queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId)} = {Column(LedgerEntity.GLConciliation, StandardAttributes.Id)}";
                queryBuilder += $@" LEFT JOIN " + TableName(LedgerEntity.GLAccount);
                queryBuilder += $@" ON ";
                queryBuilder += $@"{Column(LedgerEntity.GLAccount, StandardAttributes.Id)} = {Column(LedgerEntity.GLConciliation, GLConciliationAttributes.AccountId)}";
            }

            // The activity join matches docs whose object class is Activity; the assignee join
            // that follows can add one row per assignee of that activity.
            if (HasActivityAccess)
            {
                queryBuilder += $@"LEFT JOIN " + TableName(EventEntity.Activity);
                queryBuilder += $@" ON ";
                queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = ";
                queryBuilder += $@"{ClassIds.Get(typeof(Activity))} AND ";
                queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId)} = {Column(EventEntity.Activity, StandardAttributes.Id)}";
                queryBuilder += $@"LEFT JOIN " + TableName(EventEntity.ActivityAssignee);
                queryBuilder += $@" ON ";
                queryBuilder += $@"{Column(EventEntity.Activity, StandardAttributes.Id)} = {Column(EventEntity.ActivityAssignee, ActivityAssigneeAttributes.ActivityId)}";
            }

            // Chat messages are joined on the doc's object id, then the chat they belong to, which
            // supplies the chat id, title, start and participants selected elsewhere.
            if (HasClavardageAccess)
            {
                queryBuilder += $@" LEFT JOIN ";
                queryBuilder += $@"{TableName(BusinessEntity.ChatMessage)}";
                queryBuilder += $@" ON ";
                queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = ";
                queryBuilder += $@"{ClassIds.Get(typeof(ChatMessage))} AND ";
                queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId)} = {Column(BusinessEntity.ChatMessage, StandardAttributes.Id)}";
                queryBuilder += @"LEFT JOIN " + TableName(IndexedDataEntity.Chat);
                queryBuilder += $@" ON ";
                queryBuilder += $@"{Column(BusinessEntity.ChatMessage, ChatMessageAttributes.ChatId)} = {Column(IndexedDataEntity.Chat, StandardAttributes.Id)}";
            }

            // Conflict statuses get their own aliased actor join, so the conflict actor's name
            // does not collide with the actor reached through identification numbers.
            if (HasMatterConflictAccess)
            {
                queryBuilder += $@"LEFT JOIN ";
                queryBuilder += $@"{TableName(BusinessEntity2.ConflictStatus)}";
                queryBuilder += $@" ON ";
                queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = ";
                queryBuilder += $@"{ClassIds.Get(typeof(ConflictStatus))} AND ";
                queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId)} = {Column(BusinessEntity2.ConflictStatus, StandardAttributes.Id)}";
                queryBuilder += @" LEFT JOIN " + TableName(IndexedDataEntity.Actor) + " AS conflict_status_actor";
                queryBuilder += $@" ON ";
                queryBuilder += $@"{Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.ActorId)} = {Column(c_ConflictStatusActorAlias, IndexedDataEntity.Actor, StandardAttributes.Id)}";
            }

            // The Matter join matches through any of several paths joined by OR, so a doc gets a
            // matter row for each path that matches.
            queryBuilder += @" LEFT JOIN " + TableName(IndexedDataEntity.Matter);
            queryBuilder += @" ON (";

            // Direct path: the doc's object class is one of the class ids from
            // ClassIds.GetDerivedClassIds for Matter, and its object id equals the matter id.
            queryBuilder += $@" ( {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} IN ";
            queryBuilder += queryBuilder.FormatParam(ClassIds.GetDerivedClassIds(typeof(Matter), true), true);
            queryBuilder += $@" AND ";
            queryBuilder += $@"{Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId)} = {Column(IndexedDataEntity.Matter, StandardAttributes.Id)})";
            // Each further path relies on a join added above under the same flag, so it is
            // appended only when that table is present.
            if (HasActivityAccess)
            {
                queryBuilder += $@" OR ";
                queryBuilder += $@"{Column(EventEntity.Activity, ActivityAttributes.MatterId)} = {Column(IndexedDataEntity.Matter, StandardAttributes.Id)}";
            }

            if (HasClavardageAccess)
            {
                queryBuilder += $@" OR ";
                queryBuilder += $@"{Column(IndexedDataEntity.Chat, IndexedChatAttributes.MatterId)} = {Column(IndexedDataEntity.Matter, StandardAttributes.Id)}";
            }

            if (HasMatterConflictAccess)
            {
                queryBuilder += $@" OR ";
                queryBuilder += $@"{Column(BusinessEntity2.ConflictStatus, ConflictStatusAttributes.MatterId)} = {Column(IndexedDataEntity.Matter, StandardAttributes.Id)}";
            }

            if (HasSubLedgerTransactionAccess)
            {
                queryBuilder += $@" OR ";
                queryBuilder += $@"{Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId)} = {Column(IndexedDataEntity.Matter, StandardAttributes.Id)}";
            }

            // The matter-actor path is always added; for an identification number doc it reaches
            // every matter of the owning actor.
            queryBuilder += $@" OR ";
            queryBuilder += $@"{Column(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId)} = {Column(IndexedDataEntity.Matter, StandardAttributes.Id)}";

            queryBuilder += $@")";

            // Adds the second matter table, then the info bureau, keyed on the indexed matter row
            // found above.
            queryBuilder += @" LEFT JOIN ";
            queryBuilder += $@"{TableName(MatterEntity.Matter)}";
            queryBuilder += $@" ON ";
            queryBuilder += $@"{Column(MatterEntity.Matter, StandardAttributes.Id)} = {Column(IndexedDataEntity.Matter, StandardAttributes.Id)}";

            queryBuilder += $@" LEFT JOIN ";
            queryBuilder += $"{TableName(BusinessEntity.InfoBureau)}";
            queryBuilder += $@" ON {Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId)} = {Column(BusinessEntity.InfoBureau, StandardAttributes.Id)}";

            // The client actor is joined under the client_actor alias, so it stays apart from the
            // other actor joins in this source.
            queryBuilder += $@" LEFT JOIN {TableName(IndexedDataEntity.Actor)} AS client_actor ON {Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId)} = {Column("client_actor", IndexedDataEntity.Actor, StandardAttributes.Id)}";

            // The activity definition is joined only when the activity table is present, since its
            // key comes from the activity row.
            if (HasActivityAccess)
            {
                queryBuilder += $@" LEFT JOIN ";
                queryBuilder += $"{TableName(EventEntity.ActivityDefinition)}";
                queryBuilder += $@" ON {Column(EventEntity.ActivityDefinition, StandardAttributes.Id)} = {Column(EventEntity.Activity, ActivityAttributes.DefinitionId)}";
            }

            // The not-deleted test sits in the ON clause, so a doc whose extension matches only
            // deleted rows is kept with empty extension columns instead of being dropped.
            queryBuilder += $@"LEFT JOIN {TableName(JaltetroEntity.FileExtension)} AS file_extension ON  {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ExtensionName)} = {Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, JaltetroDocFileExtensionAttributes.Name)} AND {Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, TrackingAttributes.Deleted)} = false ";

            // Joins the doc-user table only for the current login's rows; keeping the login test
            // in ON leaves docs that user has no row for in the result with null columns.
            queryBuilder += $@" LEFT JOIN ";
            queryBuilder += $"{TableName(JaltetroEntity.JaltetroDocUser)}";
            queryBuilder += $@" ON {Column(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.JaltetroDocId)} = {Column(IndexedJaltetroEntity.Doc, StandardAttributes.Id)}";
            queryBuilder += $@" AND {Column(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.UserLoginId)} = {queryBuilder.FormatParam(CurrentUserLoginId)}";

            // The source is spliced into larger statements, so a trailing semicolon from the
            // builder text is trimmed off.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Selects only the requested attributes over the same virtual table, with the same chat
        /// restriction and linked-entity filter as the load and count queries.
        /// </summary>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            // Builds a query for just the requested attributes; attributes should hold at least
            // one entry, since the select list is made only from them.
            var queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += @"SELECT ";
            // Tracks the first attribute so a comma goes before each later one but not before the
            // first.
            var first = true;

            // Append requested fields
            foreach (var requestedAttribute in attributes)
            {
                if (first)
                    first = false;
                else
                    queryBuilder += ",";

                // A chat or activity attribute is mapped here only when its table is joined;
                // without the flag it falls through to the default mapping.
                if (HasActivityAccess && requestedAttribute.Equals(JaltetroDocReportAttributes.ActivityId))
                {
                    queryBuilder += $"{Column(EventEntity.Activity, StandardAttributes.Id)}{As(JaltetroDocReportAttributes.ActivityId)}";
                }
                else if (HasActivityAccess && requestedAttribute.Equals(JaltetroDocReportAttributes.ActivityDescription))
                {
                    queryBuilder += $"{Column(EventEntity.Activity, ActivityAttributes.Description)}{As(JaltetroDocReportAttributes.ActivityDescription)}";
                }
                else if (HasActivityAccess && requestedAttribute.Equals(JaltetroDocReportAttributes.ActivityStartDate))
                {
                    queryBuilder += $"{Column(EventEntity.Activity, ActivityAttributes.StartTime)}{As(JaltetroDocReportAttributes.ActivityStartDate)}";
                }
                else if (HasClavardageAccess && requestedAttribute.Equals(JaltetroDocReportAttributes.ChatId))
                {
                    queryBuilder += $"{Column(IndexedDataEntity.Chat, StandardAttributes.Id)}{As(JaltetroDocReportAttributes.ChatId)}";
                }
                else if (HasClavardageAccess && requestedAttribute.Equals(JaltetroDocReportAttributes.ChatTitleObject))
                {
                    queryBuilder += $"{Column(IndexedDataEntity.Chat, IndexedChatAttributes.TitleObject)}{As(JaltetroDocReportAttributes.ChatTitleObject)}";
                }
                else if (HasClavardageAccess && requestedAttribute.Equals(JaltetroDocReportAttributes.ChatStartDate))
                {
                    queryBuilder += $"{Column(IndexedDataEntity.Chat, IndexedChatAttributes.Start)}{As(JaltetroDocReportAttributes.ChatStartDate)}";
                }
                else if (HasClavardageAccess && requestedAttribute.Equals(JaltetroDocReportAttributes.ChatParticipantIds))
                {
                    queryBuilder += $"{Column(IndexedDataEntity.Chat, IndexedChatAttributes.ParticipantActorIds)}{As(JaltetroDocReportAttributes.ChatParticipantIds)}";
                }
                else
                {
                    // Every other attribute, and any chat or activity attribute whose access flag
                    // is off, is written by the base class's default mapping.
                    GetDefaultAttributeQuery(requestedAttribute, queryBuilder);
                }
            }

            // Uses the same virtual table, restricted WHERE, sort and paging as BuildLoadQuery, so
            // attribute results line up with the full load.
            queryBuilder += @" FROM ";
            queryBuilder += $"{BuildVirtualTableQuery()}";

            AppendRestrictedWhere(queryBuilder, criteria);

            AppendSortExpression(queryBuilder, null, sortDescriptor);

            AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        /// <summary>
        /// Appends the ObjectClassName, ObjectId, ObjectLabel and ObjectStartDate columns computed
        /// from the doc's object class id, ending with a comma only when chat or activity columns
        /// follow.
        /// </summary>
        private void BuildObjectSelectQuery(QueryBuilder queryBuilder)
        {

            // The class name column comes from the base helper, applied to the doc's object class
            // id.
            BuildSourceNameQuery(queryBuilder, Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId), JaltetroDocReportAttributes.ObjectClassName);

            queryBuilder += $@", ";

            queryBuilder += $@"CASE";

            // For identification number docs the reported object id is the owning actor's id;
            // every other class reports the doc's own object id.
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(IdNumber))} THEN {Column(IndexedDataEntity.Actor, StandardAttributes.Id)}";

            queryBuilder += $@" ELSE {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId)}";
            queryBuilder += $@" END {As(JaltetroDocReportAttributes.ObjectId)}, ";

            // The label comes from the joined row of the doc's class; a class whose table is not
            // joined for lack of access gets an empty string, so the column never refers to a
            // missing table.
            queryBuilder += $@"CASE";

            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(Matter))} THEN {Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description)}";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(Activity))} THEN {(HasActivityAccess ? Column(EventEntity.Activity, ActivityAttributes.Description) : "''")}";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(ChatMessage))} THEN {(HasClavardageAccess ? Column(IndexedDataEntity.Chat, IndexedChatAttributes.TitleObject) : "''")}";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(GLTransaction))} THEN {(HasSubLedgerTransactionAccess ? Column(IndexedDataEntity.GLTransaction, IndexedGLTransactionAttributes.Description) : "''")}";
            // Example: an actor named Dupont with a translated descriptor Passport gives the label
            // Dupont (Passport), built with SQL || concatenation.
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(IdNumber))} THEN {Column(IndexedDataEntity.Actor, IndexedActorAttributes.Name)} || ' (' || {AppendLocalizableStringValueQuery("id_number_type", BusinessEntity.IdNumberDescriptor, IdNumberDescriptorAttributes.Description)} || ') '";
            // A conciliation label is the GL account number, a dash, then the translated account
            // name looked up under the gl_account_name list type.
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(GLConciliation))} THEN {(HasSubLedgerTransactionAccess ? Column(LedgerEntity.GLAccount, GLAccountAttributes.Number) + " || ' - ' || " + AppendLocalizableStringValueQuery("gl_account_name", LedgerEntity.GLAccount, GLAccountAttributes.Name) : "''")}";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(CorporateBookMatter))} THEN {Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description)}";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(SupplierTransaction))} THEN {(HasSubLedgerTransactionAccess ? Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.Description) : "''")}";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(EmployeeMatter))} THEN {Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description)}";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(ConflictStatus))} THEN {(HasMatterConflictAccess ? Column(c_ConflictStatusActorAlias, IndexedDataEntity.Actor, IndexedActorAttributes.Name) : "''")}";

            // Classes not listed, including those with no label source, get an empty label instead
            // of NULL.
            queryBuilder += $@" ELSE ''";
            queryBuilder += $@" END {As(JaltetroDocReportAttributes.ObjectLabel)}";
            queryBuilder += $@",";


            // Get object start date.
            queryBuilder += $@"CASE";

            // This CASE has no ELSE, so any class not listed, such as ConflictStatus, gets a NULL
            // start date; matter classes are NULL on purpose.
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(Matter))} THEN NULL";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(Activity))} THEN {(HasActivityAccess ? Column(EventEntity.Activity, ActivityAttributes.StartTime) : " NULL ")}";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(ChatMessage))} THEN {(HasClavardageAccess ? Column(IndexedDataEntity.Chat, IndexedChatAttributes.Start) : " NULL ")}";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(GLTransaction))} THEN {(HasSubLedgerTransactionAccess ? Column(IndexedDataEntity.GLTransaction, IndexedGLTransactionAttributes.TransDate) : " NULL ")}";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(IdNumber))} THEN {Column(BusinessEntity.IdNumber, LifetimeAttributes.Start)}";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(GLConciliation))} THEN {(HasSubLedgerTransactionAccess ? Column(LedgerEntity.GLConciliation, GLConciliationAttributes.StartDate) : " NULL ")}";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(CorporateBookMatter))} THEN NULL ";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(SupplierTransaction))} THEN {(HasSubLedgerTransactionAccess ? Column(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate) : " NULL ")}";
            queryBuilder += $@"   WHEN {Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId)} = {ClassIds.Get(typeof(EmployeeMatter))} THEN NULL";

            // The start date is the last object column; what follows depends on which chat or
            // activity columns the caller adds.
            queryBuilder += $@" END {As(JaltetroDocReportAttributes.ObjectStartDate)}";
            // With chat or activity access this block ends with a comma, so the chat or activity
            // columns in BuildLoadQuery must follow directly.
            if (HasClavardageAccess || HasActivityAccess)
            {
                queryBuilder += $@",";
            }

        }

        /// <summary>
        /// Returns a SQL expression, not a full query, that resolves a list string id to its text
        /// in m_language; the caller inlines it inside a CASE of the select list.
        /// </summary>
        public string AppendLocalizableStringValueQuery(string listTypeName, Enum entity, Enum attribute)
        {
            var queryBuilder = Storage.CreateQueryBuilder();
            // A positive id is looked up in the user string table, and zero or a negative id in
            // the system string table; e.g. id 12 reads UserString rows of type listTypeName with
            // string id 12.
            queryBuilder += $@"(CASE WHEN {Column(entity, attribute)} > 0";
            queryBuilder += $@"THEN ";
            // Each lookup is a scalar subquery filtered on list type, string id and language, so
            // no match yields NULL for the label part.
            queryBuilder += $@"(SELECT {Column(ListEntity.UserString, UserStringAttributes.Value)}";
            queryBuilder += $@"FROM {TableName(ListEntity.UserString)}";
            queryBuilder += $@"WHERE {Column(ListEntity.UserString, UserStringAttributes.Type)} = {queryBuilder.FormatParam(listTypeName)} AND {Column(ListEntity.UserString, UserStringAttributes.StringId)} = {Column(entity, attribute)} AND {Column(ListEntity.UserString, UserStringAttributes.Language)} = {queryBuilder.FormatParam(m_language)}";
            queryBuilder += $@")";
            queryBuilder += $@"ELSE ";
            // The system string branch uses the same three filters as the user branch, so only the
            // table differs between the two.
            queryBuilder += $@"(SELECT {Column(ListEntity.SystemString, SystemStringAttributes.Value)}";
            queryBuilder += $@"FROM {TableName(ListEntity.SystemString)}";
            queryBuilder += $@"WHERE {Column(ListEntity.SystemString, SystemStringAttributes.Type)} = {queryBuilder.FormatParam(listTypeName)} AND {Column(ListEntity.SystemString, SystemStringAttributes.StringId)} = {Column(entity, attribute)} AND {Column(ListEntity.SystemString, SystemStringAttributes.Language)} = {queryBuilder.FormatParam(m_language)}";
            queryBuilder += $@")";
            queryBuilder += $@" END)";
            // Every semicolon is removed, not only a trailing one, so the fragment can sit inside
            // the surrounding select expression.
            return queryBuilder.CommandText.Replace(";", "");
        }
    }
}
