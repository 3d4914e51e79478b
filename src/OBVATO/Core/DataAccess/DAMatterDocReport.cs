using System;
using System.Collections.Generic;

using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access of the matter document report (MatterDocReport): one row per indexed document
    /// attached to a matter, with the matter's number and description. The filters of
    /// MatterDocFilters read the indexed matter and the indexed document of the same row.
    /// </summary>
    internal class DAMatterDocReport : DataAccessCollector
    {
        /// <summary>
        /// The status of a document still waiting to be sent (the first status of the
        /// MatterDocFilters status filter).
        /// </summary>
        public const string c_ToBeUploadedStatus = "TOBEUPLOADED";

        public DAMatterDocReport(DbStorage storage, bool forUpload)
            : base(storage, "mdr", typeof(MatterDocReportAttributes))
        {
            ConstructMappings("mdr", typeof(MatterDocReportAttributes));
            ForUpload = forUpload;
        }

        /// <summary>
        /// Only the documents still to be uploaded are read.
        /// </summary>
        public bool ForUpload { get; set; }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            return BuildAttributeQuery(DefaultAttributes, criteria, sortDescriptor, offset, limit);
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var query = Storage.CreateQueryBuilder();
            query += "SELECT COUNT(*) FROM " + BuildVirtualTableQuery();
            AppendWhereCriteria(query, criteria);
            return query;
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var query = Storage.CreateQueryBuilder();
            query += "SELECT ";
            var first = true;
            foreach (var attribute in attributes)
            {
                if (!first)
                {
                    query += ",";
                }
                first = false;
                query += AttributeColumn(attribute);
            }
            query += " FROM " + BuildVirtualTableQuery();
            AppendWhereCriteria(query, criteria);
            AppendSortExpression(query, null, sortDescriptor);
            AppendOffsetLimit(query, offset, limit);
            return query;
        }

        /// <summary>
        /// The documents joined to the matter they are attached to (a matter or any class derived
        /// from it).
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var query = Storage.CreateQueryBuilder();
            query += TableName(IndexedJaltetroEntity.Doc);
            query += " INNER JOIN " + TableName(IndexedDataEntity.Matter);
            query += " ON " + Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId) + " IN ";
            query += query.FormatParam(ClassIds.GetDerivedClassIds(typeof(Matter), true), true);
            query += " AND " + Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId) + " = " + Column(IndexedDataEntity.Matter, StandardAttributes.Id);
            return query.CommandText;
        }

        /// <summary>
        /// The criteria, and for an upload the status of the documents still to be sent.
        /// </summary>
        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {
            var hasCriteria = criteria != null && !criteria.IsEmpty;
            if (!hasCriteria && !ForUpload)
            {
                return;
            }

            queryBuilder += " WHERE ";
            if (ForUpload)
            {
                queryBuilder += Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.VirtualType) + " = " + queryBuilder.FormatParam(c_ToBeUploadedStatus);
                if (hasCriteria)
                {
                    queryBuilder += " AND ";
                }
            }
            if (hasCriteria)
            {
                queryBuilder += "(" + criteria.ToString(this) + ")";
            }
        }

        private static readonly Enum[] DefaultAttributes =
        {
            StandardAttributes.Id,
            MatterDocReportAttributes.MatterNumber,
            MatterDocReportAttributes.MatterDescription,
            MatterDocReportAttributes.DocId,
            MatterDocReportAttributes.DocFileName,
            MatterDocReportAttributes.DocSize,
            MatterDocReportAttributes.DocStatus,
        };

        /// <summary>
        /// The select expression of an attribute, named after the report attribute so that the
        /// rows read the same names whichever attributes were asked for.
        /// </summary>
        private string AttributeColumn(Enum attribute)
        {
            if (attribute.Equals(StandardAttributes.Id))
                return Column(IndexedJaltetroEntity.Doc, StandardAttributes.Id) + As(StandardAttributes.Id);
            if (attribute.Equals(MatterDocReportAttributes.DocId))
                return Column(IndexedJaltetroEntity.Doc, StandardAttributes.Id) + As(MatterDocReportAttributes.DocId);
            if (attribute.Equals(MatterDocReportAttributes.DocFileName))
                return Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.Name) + As(MatterDocReportAttributes.DocFileName);
            if (attribute.Equals(MatterDocReportAttributes.DocSize))
                return Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.Size) + As(MatterDocReportAttributes.DocSize);
            if (attribute.Equals(MatterDocReportAttributes.DocStatus))
                return Column(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.VirtualType) + As(MatterDocReportAttributes.DocStatus);
            if (attribute.Equals(MatterDocReportAttributes.MatterNumber))
                return Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number) + As(MatterDocReportAttributes.MatterNumber);
            if (attribute.Equals(MatterDocReportAttributes.MatterDescription))
                return Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description) + As(MatterDocReportAttributes.MatterDescription);
            if (attribute.Equals(MatterDocReportAttributes.MatterType))
                return Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Type) + As(MatterDocReportAttributes.MatterType);
            if (attribute.Equals(MatterDocReportAttributes.MatterState))
                return Column(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterState) + As(MatterDocReportAttributes.MatterState);
            if (attribute.Equals(MatterDocReportAttributes.MatterResponsibles))
                return Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId) + As(MatterDocReportAttributes.MatterResponsibles);
            if (attribute.Equals(MatterDocReportAttributes.MatterAssignees))
                return Column(IndexedDataEntity.Matter, IndexedMatterAttributes.AssigneeIds) + As(MatterDocReportAttributes.MatterAssignees);
            if (attribute.Equals(MatterDocReportAttributes.MatterOffice))
                return Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId) + As(MatterDocReportAttributes.MatterOffice);

            // Any other attribute is a column of the indexed matter.
            return Column(IndexedDataEntity.Matter, attribute);
        }
    }
}
