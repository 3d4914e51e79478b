/*
 * Builds version 1.7: it adds the report_template, excel_template and external_report_data tables.
 * The 1.0 constructor runs first, so its tables are registered before these three.
 * BuildReportTemplateMapping is virtual, and step 2.1.0 overrides it. The create query holds only
 * this step's script.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Step 1.7 of the document generator: the report templates (their name and description are ids of localized strings, the version a text, the custom parameters JSON), the Excel templates and the data that external sources store for a report.
    /// </summary>
    public class DADocGeneratorSchema_1_7 : DADocGeneratorSchema_1_0
    {
        /// <summary>
        /// Every table here has a serial id and the full tracking columns. In report_template,
        /// name, description and type are integers, while version is text.
        /// </summary>
        private const string c_script = @"CREATE TABLE IF NOT EXISTS doc_generator.report_template (
    id serial PRIMARY KEY,
    deleted boolean NOT NULL DEFAULT false,
    created_on timestamp DEFAULT LOCALTIMESTAMP,
    created_by text,
    modified_on timestamp DEFAULT LOCALTIMESTAMP,
    modified_by text,
    name integer,
    library_name text,
    system_id integer,
    filename text,
    version text,
    is_inactive boolean,
    view_system_id integer,
    custom_params text,
    export_word boolean,
    export_excel boolean,
    max_count integer,
    description integer,
    type integer
);
CREATE TABLE IF NOT EXISTS doc_generator.excel_template (
    id serial PRIMARY KEY,
    deleted boolean NOT NULL DEFAULT false,
    created_on timestamp DEFAULT LOCALTIMESTAMP,
    created_by text,
    modified_on timestamp DEFAULT LOCALTIMESTAMP,
    modified_by text,
    name text,
    description text,
    data_type integer,
    file_path text
);
CREATE TABLE IF NOT EXISTS doc_generator.external_report_data (
    id serial PRIMARY KEY,
    deleted boolean NOT NULL DEFAULT false,
    created_on timestamp DEFAULT LOCALTIMESTAMP,
    created_by text,
    modified_on timestamp DEFAULT LOCALTIMESTAMP,
    modified_by text,
    report_template_id integer,
    report_data text,
    user_filter text
);";

        public DADocGeneratorSchema_1_7(DbStorage storage) : this(new Version(1, 7), storage)
        {
        }

        public DADocGeneratorSchema_1_7(Version version, DbStorage storage) : base(version, storage)
        {
            // Registered after the 1.0 tables because the base constructor has already run.
            RegisterTable(DocGeneratorEntity.ReportTemplate, "doc_generator.report_template", BuildReportTemplateMapping);
            RegisterTable(DocGeneratorEntity.ExcelTemplate, "doc_generator.excel_template", BuildExcelTemplateMapping);
            RegisterTable(DocGeneratorEntity.ExternalReportData, "doc_generator.external_report_data", BuildExternalReportDataMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + c_script;
        }
        /// <summary>
        /// In a 2.1.0 instance this delegate binds to that step's override, so the mapping here
        /// also gains family_system_id.
        /// </summary>
        protected virtual void BuildReportTemplateMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(ReportTemplateAttributes.Name, "name");
            mapper.AddMapping(ReportTemplateAttributes.LibraryName, "library_name");
            mapper.AddMapping(ReportTemplateAttributes.SystemId, "system_id");
            mapper.AddMapping(ReportTemplateAttributes.Filename, "filename");
            mapper.AddMapping(ReportTemplateAttributes.Version, "version");
            mapper.AddMapping(ReportTemplateAttributes.IsInactive, "is_inactive");
            mapper.AddMapping(ReportTemplateAttributes.ViewSystemId, "view_system_id");
            mapper.AddMapping(ReportTemplateAttributes.CustomParams, "custom_params");
            mapper.AddMapping(ReportTemplateAttributes.ExportWord, "export_word");
            mapper.AddMapping(ReportTemplateAttributes.ExportExcel, "export_excel");
            // max_count is an integer column. Any limit it stands for is applied elsewhere, not in
            // this mapping.
            mapper.AddMapping(ReportTemplateAttributes.MaxCount, "max_count");
            mapper.AddMapping(ReportTemplateAttributes.Description, "description");
            mapper.AddMapping(ReportTemplateAttributes.Type, "type");
        }

        /// <summary>
        /// This is the stored template with tracking columns. The excel_template table of the
        /// index, added in step 1.3, instead holds search columns and classification ids for the
        /// same fields.
        /// </summary>
        protected virtual void BuildExcelTemplateMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(ExcelTemplateAttributes.Name, "name");
            mapper.AddMapping(ExcelTemplateAttributes.Description, "description");
            mapper.AddMapping(ExcelTemplateAttributes.DataType, "data_type");
            mapper.AddMapping(ExcelTemplateAttributes.FilePath, "file_path");
        }

        protected virtual void BuildExternalReportDataMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // report_template_id is a plain integer with no REFERENCES clause. report_data and
            // user_filter are both text.
            mapper.AddMapping(ExternalReportDataAttributes.ReportTemplateId, "report_template_id");
            mapper.AddMapping(ExternalReportDataAttributes.ReportData, "report_data");
            mapper.AddMapping(ExternalReportDataAttributes.UserFilter, "user_filter");
        }
    }
}
