/*
 * Builds the SQL for a guide report over timetable templates. It lists each template that is not
 * deleted, with its id, a display name and a has-guide flag. BuildVirtualTableQuery wraps these
 * three expressions in a derived table named sub. The id and name expressions come from this
 * class's overrides, and the has-guide expression comes from the base class. The name expression
 * looks up either a system string or a user string, chosen by the sign of the template's stored
 * name value.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using System;
using OBVATO.Classes;

namespace OBVATO.Core.DataAccess
{
    internal class DATimetableTemplateGuideReport : DABaseGuideReport
    {
        public DATimetableTemplateGuideReport(DbStorage storage)
            : base(storage, "ttgr")
        {
        }

        public override string BuildVirtualTableQuery()
        {
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();
            queryBuilder += "(SELECT " + BuildIdQuery() + As(StandardAttributes.Id) + ", ";
            queryBuilder += BuildNameQuery() + As(TemplateGuideReportAttributes.Name) + ", ";
            queryBuilder += BuildHasGuideQuery() + As(TemplateGuideReportAttributes.HasGuide);

            // Templates flagged as deleted are left out of the derived table.
            queryBuilder += " FROM " + TableName(EventEntity.TimetableTemplate) + " WHERE " + "NOT " + Column(EventEntity.TimetableTemplate, TrackingAttributes.Deleted, true);

            queryBuilder += ") sub ";

            return queryBuilder.CommandText.TrimEnd(';');
        }

        /// <summary>
        /// Builds a CASE expression. A negative stored name value is looked up as a StringId in the
        /// system strings. Any other value, zero included, is looked up in the user strings. For
        /// example, a name value of -4 selects the system string with StringId -4. Both lookups
        /// require type "timetable_template_name", the report's LanguageCode and a row that is not
        /// deleted. If no row matches, the name is null.
        /// </summary>
        protected override string BuildNameQuery()
        {
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();
            queryBuilder += "(SELECT CASE WHEN " + Column(EventEntity.TimetableTemplate, TimetableTemplateAttributes.Name, true) + " < 0";

            queryBuilder += "THEN (SELECT ";
            queryBuilder += "      " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Value);
            queryBuilder += "        FROM " + TableName(ListEntity.SystemString) + " sst";
            queryBuilder += "       WHERE " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Type) + " = " + queryBuilder.FormatParam("timetable_template_name", false);
            queryBuilder += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.StringId) + " = " + Column(EventEntity.TimetableTemplate, TimetableTemplateAttributes.Name, true);
            queryBuilder += "         AND " + Column("sst", ListEntity.SystemString, SystemStringAttributes.Language) + " = " + queryBuilder.FormatParam(LanguageCode, false);
            queryBuilder += "         AND " + Column("sst", ListEntity.SystemString, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false, false) + " )";

            queryBuilder += "ELSE (SELECT ";
            queryBuilder += "      " + Column("ust", ListEntity.UserString, UserStringAttributes.Value);
            queryBuilder += "        FROM " + TableName(ListEntity.UserString) + " ust";
            queryBuilder += "       WHERE " + Column("ust", ListEntity.UserString, UserStringAttributes.Type) + " = " + queryBuilder.FormatParam("timetable_template_name", false);
            queryBuilder += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.StringId) + " = " + Column(EventEntity.TimetableTemplate, TimetableTemplateAttributes.Name, true);
            queryBuilder += "         AND " + Column("ust", ListEntity.UserString, UserStringAttributes.Language) + " = " + queryBuilder.FormatParam(LanguageCode, false);
            queryBuilder += "         AND " + Column("ust", ListEntity.UserString, TrackingAttributes.Deleted) + " = " + queryBuilder.FormatParam(false, false) + " )";

            queryBuilder += "END)";

            return queryBuilder.CommandText.TrimEnd(';');
        }

        protected override string BuildIdQuery()
        {
            return this.Column(EventEntity.TimetableTemplate, StandardAttributes.Id, true);
        }

        /// <summary>
        /// Returns the class id of TimetableTemplate as the only object class for this report.
        /// </summary>
        protected override int[] GetObjectClassIds()
        {
            return new int[] { ClassIds.Get(typeof(TimetableTemplate)) };
        }

    }

}
