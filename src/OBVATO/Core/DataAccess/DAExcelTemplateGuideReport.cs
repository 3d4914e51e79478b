/*
 * Builds the SQL for a guide report over Excel templates, exposing each row as an id, a name and a
 * has-guide flag. It works like the content template report, except that no type filter is
 * applied. Only rows flagged to be deleted are excluded. The single class id it reports is that of
 * ExcelTemplate.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    internal class DAExcelTemplateGuideReport
        : DABaseGuideReport
    {
        #region Constructors

        public DAExcelTemplateGuideReport(DbStorage storage)
            : base(storage, "etgr")
        { }

        #endregion

        #region Methods

        /// <summary>
        /// The result is a parenthesised SELECT with the alias "sub", meant to be embedded as a
        /// derived table. Trailing semicolons are trimmed so the outer statement stays valid.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += "(SELECT ";
            queryBuilder += BuildIdQuery() + As(StandardAttributes.Id) + ", ";
            queryBuilder += BuildNameQuery() + As(TemplateGuideReportAttributes.Name) + ", ";
            queryBuilder += BuildHasGuideQuery() + As(TemplateGuideReportAttributes.HasGuide);

            queryBuilder += " FROM ";

            queryBuilder += TableName(DocGeneratorEntity.ExcelTemplate);

            queryBuilder += " WHERE ";

            queryBuilder += "NOT " + Column(DocGeneratorEntity.ExcelTemplate, TrackingAttributes.ToBeDeleted, true);
            queryBuilder += ") sub ";

            return queryBuilder.CommandText.TrimEnd(';');
        }

        protected override string BuildNameQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += Column(DocGeneratorEntity.ExcelTemplate, ExcelTemplateAttributes.Name, true);
            return queryBuilder.CommandText.TrimEnd(';');
        }

        protected override string BuildIdQuery()
        {
            return Column(DocGeneratorEntity.ExcelTemplate, StandardAttributes.Id, true);
        }

        /// <summary>
        /// Only ExcelTemplate is listed, since this report reads a single table.
        /// </summary>
        protected override int[] GetObjectClassIds()
        {
            return new int[] { ClassIds.Get(typeof(ExcelTemplate)) };
        }

        #endregion
    }
}
