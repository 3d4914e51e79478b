/*
 * Builds the SQL for a guide report over content rows whose type is 'template' or 'chain'. Each
 * row is exposed as an id, a name and a has-guide flag. BuildVirtualTableQuery combines the id and
 * name expressions from the overrides below with the inherited BuildHasGuideQuery.
 * GetObjectClassIds names the same two kinds of object that the WHERE clause keeps.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Classes;

namespace OBVATO.Core.DataAccess
{
    internal class DAContentTemplateGuideReport
        : DABaseGuideReport
    {
        #region Constructors

        public DAContentTemplateGuideReport(DbStorage storage)
            : base(storage, "ftgr")
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a parenthesised SELECT with the alias "sub", so the text can stand as a derived
        /// table inside another query's FROM clause.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "(SELECT ";
            queryBuilder += BuildIdQuery() + As(StandardAttributes.Id) + ", ";
            queryBuilder += BuildNameQuery() + As(TemplateGuideReportAttributes.Name) + ", ";
            queryBuilder += BuildHasGuideQuery() + As(TemplateGuideReportAttributes.HasGuide);

            queryBuilder += " FROM ";

            queryBuilder += TableName(DocGeneratorEntity.ContentBase);

            queryBuilder += " WHERE  ";

            // Rows flagged to be deleted are left out of the report.
            queryBuilder += "NOT " + Column(DocGeneratorEntity.ContentBase, TrackingAttributes.ToBeDeleted, true);
            queryBuilder += " AND  ";
            // These literal type values must stay in step with the class ids returned by
            // GetObjectClassIds.
            queryBuilder += Column(DocGeneratorEntity.ContentBase, ContentBaseAttributes.ContentType, true) + " IN ('template', 'chain') ";
            queryBuilder += ") sub ";

            // Strips trailing semicolons from the command text, because a terminator inside an
            // embedded subquery would break the outer statement.
            return queryBuilder.CommandText.TrimEnd(';');
        }

        protected override string BuildNameQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += Column(DocGeneratorEntity.ContentBase, ContentBaseAttributes.Name, true);
            return queryBuilder.CommandText.TrimEnd(';');
        }

        protected override string BuildIdQuery()
        {
            return Column(DocGeneratorEntity.ContentBase, StandardAttributes.Id, true);
        }

        protected override int[] GetObjectClassIds()
        {
            return new int[] { ClassIds.Get(typeof(ContentTemplate)), ClassIds.Get(typeof(ContentChain)) };
        }

        #endregion
    }

}
