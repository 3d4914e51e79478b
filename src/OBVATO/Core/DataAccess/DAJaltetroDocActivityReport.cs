/*
 * Builds the SQL for a report of documents attached to activities, on top of the shared
 * document-report base. BuildVirtualTableQuery produces the FROM source as plain text. That source
 * inner-joins the document table to activities, then optionally joins the activity definition,
 * matter, InfoBureau, folder, client actor, file extension and the current user's document row.
 * BuildLoadQuery selects the base's default columns plus the activity columns from that source,
 * while BuildAttributeQuery selects only the requested attributes. Both then add the caller's
 * criteria, sort and offset/limit to a fresh builder.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Security; 
using OBVATO.Core.Storage; 
using System.Collections.Generic;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    ///  JaltetroDoc Activity Report data access
    /// </summary>
    internal class DAJaltetroDocActivityReport : DAJaltetroDocBaseReport
    {
        #region Constructor

        /// <see cref="DAJaltetroDocReport" />
        public DAJaltetroDocActivityReport(DbStorage storage)
            : base(storage)
        {
        }

        #endregion Constructor

        /// <see cref="DAJaltetroDocReport.BuildLoadQuery"/>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";
            // The base's shared columns come first; the comma that follows joins them to the
            // activity columns below into one select list.
            this.BuildDefaultSelectQuery(queryBuilder);
            queryBuilder += ",";

            // The activity id is selected twice: as ObjectId, the object the document row is
            // attached to through the join, and again as ActivityId.
            queryBuilder += this.Column(IndexedDataEntity.Activity, StandardAttributes.Id) + this.As(JaltetroDocReportAttributes.ObjectId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, StandardAttributes.Id) + this.As(JaltetroDocReportAttributes.ActivityId) + ", ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description) + this.As(JaltetroDocReportAttributes.ActivityDescription) + ", ";
            // No trailing comma after the last column, because FROM follows directly.
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime) + this.As(JaltetroDocReportAttributes.ActivityStartDate);
            
            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            // A WHERE is emitted only for present, non-empty criteria; otherwise every row of the
            // joined source is returned, subject to offset and limit.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            // Sorting is added before paging so that offset and limit apply to the sorted rows.
            this.AppendSortExpression(queryBuilder, null, sortDescriptor);
            this.AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }

        /// <see cref="DAJaltetroDocReport.BuildVirtualTableQuery"/>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            // Documents are the driving table: every result row starts from a document row.
            queryBuilder += this.TableName(IndexedJaltetroEntity.Doc);

              // Inner join: a document stays only if its ObjectClassId equals the class id
              // registered for Activity and its ObjectId matches an existing activity, so
              // documents on other object types drop out.
              queryBuilder += " JOIN ";
            queryBuilder += this.TableName(IndexedDataEntity.Activity);
            queryBuilder += " ON ";
            queryBuilder += this.Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId) + " = ";
            // The class id is written into the SQL text as a literal number taken from
            // Classes.ClassIds, not as a parameter.
            queryBuilder += Classes.ClassIds.Get(typeof(Activity)).ToString() + " AND ";
            queryBuilder += this.Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId) + " = " + this.Column(IndexedDataEntity.Activity, StandardAttributes.Id);
          
            // The remaining joins are LEFT JOINs, so a missing definition, matter, InfoBureau,
            // folder, client or extension leaves those columns null instead of removing the
            // document.
            queryBuilder += " LEFT JOIN ";
            queryBuilder += this.TableName(EventEntity.ActivityDefinition);
            queryBuilder += " ON ";
            queryBuilder += this.Column(EventEntity.ActivityDefinition, StandardAttributes.Id) + " = " + this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId);

            queryBuilder += " LEFT JOIN ";
            queryBuilder += this.TableName(IndexedDataEntity.Matter);
            queryBuilder += " ON ";
            // Both the indexed matter table and the matter entity table are matched on the
            // activity's MatterId, so each can supply columns for the same matter.
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId) + " = " + this.Column(IndexedDataEntity.Matter, StandardAttributes.Id);

            queryBuilder += " LEFT JOIN ";
            queryBuilder += this.TableName(MatterEntity.Matter);
            queryBuilder += " ON ";
            queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId) + " = " + this.Column(MatterEntity.Matter, StandardAttributes.Id);
            
            queryBuilder += " LEFT JOIN ";
            queryBuilder += this.TableName(BusinessEntity.InfoBureau);
            // InfoBureau hangs off the indexed matter, so it is null whenever the activity has no
            // matter.
            queryBuilder += " ON " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId) + " = " + this.Column(BusinessEntity.InfoBureau, StandardAttributes.Id);
            
            queryBuilder += " LEFT JOIN ";
            queryBuilder += this.TableName(JaltetroEntity.JaltetroFolder);
            queryBuilder += " ON " + this.Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FolderId) + " = " + this.Column(JaltetroEntity.JaltetroFolder, StandardAttributes.Id);

            // The actor table is aliased client_actor and its column is addressed through the same
            // alias, which keeps this join apart from the actor table's plain name.
            queryBuilder += " LEFT JOIN " + this.TableName(IndexedDataEntity.Actor) + " AS client_actor ON " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId) + " = " + this.Column("client_actor", IndexedDataEntity.Actor, StandardAttributes.Id);

            // Only extension rows not marked deleted are matched against the document's extension
            // name.
            queryBuilder += "LEFT JOIN " + this.TableName(JaltetroEntity.FileExtension) + " AS file_extension ON " + this.Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ExtensionName) + " = " + this.Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, JaltetroDocFileExtensionAttributes.Name) + " AND " + this.Column(c_ExtensionFileAlias, JaltetroEntity.FileExtension, TrackingAttributes.Deleted) + " = false ";

            // The per-user document row is limited to the current user's login, so these columns,
            // and the results, depend on who runs the report.
            queryBuilder += " LEFT JOIN " + this.TableName(JaltetroEntity.JaltetroDocUser);
            queryBuilder += " ON " + this.Column(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.JaltetroDocId) + " = " + this.Column(IndexedJaltetroEntity.Doc, StandardAttributes.Id);
            queryBuilder += " AND " + this.Column(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.UserLoginId) + " = " + queryBuilder.FormatParam(CurrentUserLoginId);

            // Trailing semicolons are stripped because this text is embedded after FROM inside
            // another statement.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <see cref="DAJaltetroDocReport.BuildAttributeQuery"/>
        public override QueryBuilder BuildAttributeQuery(IEnumerable<System.Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            // Same shape as BuildLoadQuery, but the select list holds only the requested
            // attributes, in the order given.
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "SELECT ";

            bool first = true;

            // The first flag puts a comma before every attribute except the first, whichever
            // branch then writes the column.
            foreach (System.Enum attribute in attributes)
            {
                if (false == first)
                {
                    queryBuilder += ",";
                }
                else
                    first = false;

                //ActivityId
                if (attribute.Equals(JaltetroDocReportAttributes.ActivityId))
                {
                    queryBuilder += this.Column(IndexedDataEntity.Activity, StandardAttributes.Id) + this.As(JaltetroDocReportAttributes.ActivityId);
                }

                //ActivityDescription
                else if (attribute.Equals(JaltetroDocReportAttributes.ActivityDescription))
                {
                    queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Description) + this.As(JaltetroDocReportAttributes.ActivityDescription);
                }

                //ActivityStartDate
                else if (attribute.Equals(JaltetroDocReportAttributes.ActivityStartDate))
                {
                    queryBuilder += this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime) + this.As(JaltetroDocReportAttributes.ActivityStartDate);
                }
               
                else
                {
                    // Attributes other than the three activity columns, ObjectId among them, are
                    // written by the base's GetDefaultAttributeQuery into this same builder.
                    GetDefaultAttributeQuery(attribute, queryBuilder);
                }
            }

            queryBuilder += " FROM ";
            queryBuilder += this.BuildVirtualTableQuery();

            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            this.AppendSortExpression(queryBuilder, null, sortDescriptor);
            this.AppendOffsetLimit(queryBuilder, offset, limit);

            return queryBuilder;
        }
    }
}
