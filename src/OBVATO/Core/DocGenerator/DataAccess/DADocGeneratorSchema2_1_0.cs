/*
 * Builds version 2.1.0: three new tables and a family_system_id column on report_template. The
 * constructor registers the new tables under DocGeneratorEntity2, and it registers report_template
 * again under that enum. The BuildReportTemplateMapping override calls the 1.7 mapping and appends
 * the new column. The create query holds only this step's script.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Step 2.1.0 of the document generator: the report families (a template names its family by system id), the links of users to reports and the accesses to report templates.
    /// </summary>
    public class DADocGeneratorSchema2_1_0 : DADocGeneratorSchema_1_13
    {
        /// <summary>
        /// As in report_template, name and description are integer columns here. Because ADD COLUMN
        /// uses IF NOT EXISTS, the script can run again, and report templates that already exist
        /// get a null family_system_id.
        /// </summary>
        private const string c_script = @"CREATE TABLE IF NOT EXISTS doc_generator.report_template_family (
    id serial PRIMARY KEY,
    deleted boolean NOT NULL DEFAULT false,
    created_on timestamp DEFAULT LOCALTIMESTAMP,
    created_by text,
    modified_on timestamp DEFAULT LOCALTIMESTAMP,
    modified_by text,
    system_id integer,
    name integer,
    description integer
);
CREATE TABLE IF NOT EXISTS doc_generator.report_template_link (
    id serial PRIMARY KEY,
    deleted boolean NOT NULL DEFAULT false,
    created_on timestamp DEFAULT LOCALTIMESTAMP,
    created_by text,
    modified_on timestamp DEFAULT LOCALTIMESTAMP,
    modified_by text,
    user_id integer,
    report_id integer,
    report_link_params text,
    name integer,
    description integer
);
CREATE TABLE IF NOT EXISTS doc_generator.report_template_access (
    id serial PRIMARY KEY,
    deleted boolean NOT NULL DEFAULT false,
    created_on timestamp DEFAULT LOCALTIMESTAMP,
    created_by text,
    modified_on timestamp DEFAULT LOCALTIMESTAMP,
    modified_by text,
    object_id integer,
    object_class_id integer,
    user_id integer,
    is_visible boolean
);
ALTER TABLE doc_generator.report_template ADD COLUMN IF NOT EXISTS family_system_id integer;";

        public DADocGeneratorSchema2_1_0(DbStorage storage) : this(new Version(2, 1, 0), storage)
        {
        }

        public DADocGeneratorSchema2_1_0(Version version, DbStorage storage) : base(version, storage)
        {
            // These keys come from DocGeneratorEntity2, a different enum from the
            // DocGeneratorEntity keys that the earlier steps register.
            RegisterTable(DocGeneratorEntity2.ReportTemplateFamily, "doc_generator.report_template_family", BuildReportTemplateFamilyMapping);
            RegisterTable(DocGeneratorEntity2.ReportTemplateLink, "doc_generator.report_template_link", BuildReportTemplateLinkMapping);
            RegisterTable(DocGeneratorEntity2.ReportTemplateAccess, "doc_generator.report_template_access", BuildReportTemplateAccessMapping);
            // The 1.7 constructor has already registered DocGeneratorEntity.ReportTemplate with
            // this method name. A delegate made from a virtual method on this binds to the
            // override, so both registrations include family_system_id.
            RegisterTable(DocGeneratorEntity2.ReportTemplate, "doc_generator.report_template", BuildReportTemplateMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + c_script;
        }

        protected override void BuildReportTemplateMapping(StorageAttributesMapper mapper)
        {
            // Calling base first puts family_system_id after the 1.7 columns, which is where ADD
            // COLUMN places it in the table.
            base.BuildReportTemplateMapping(mapper);
            mapper.AddMapping(ReportTemplateAttributes.FamilySystemId, "family_system_id");
        }
        protected virtual void BuildReportTemplateFamilyMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            // These tables have the full set of created and modified columns. The content detail
            // tables have only deleted, and they map that column alone.
            AddTrackingMappings(mapper);
            mapper.AddMapping(ReportTemplateFamilyAttributes.SystemId, "system_id");
            mapper.AddMapping(ReportTemplateFamilyAttributes.Name, "name");
            mapper.AddMapping(ReportTemplateFamilyAttributes.Description, "description");
        }

        protected virtual void BuildReportTemplateLinkMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // user_id and report_id are plain integers with no REFERENCES clause in the script, so
            // the database does not link them to other rows.
            mapper.AddMapping(ReportTemplateLinkAttributes.UserId, "user_id");
            mapper.AddMapping(ReportTemplateLinkAttributes.ReportId, "report_id");
            mapper.AddMapping(ReportTemplateLinkAttributes.ReportLinkParams, "report_link_params");
            mapper.AddMapping(ReportTemplateLinkAttributes.Name, "name");
            mapper.AddMapping(ReportTemplateLinkAttributes.Description, "description");
        }

        protected virtual void BuildReportTemplateAccessMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // object_id together with object_class_id identifies the object. user_id and
            // is_visible then record whether it is visible to that user.
            mapper.AddMapping(ReportTemplateAccessAttributes.ObjectId, "object_id");
            mapper.AddMapping(ReportTemplateAccessAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(ReportTemplateAccessAttributes.UserId, "user_id");
            mapper.AddMapping(ReportTemplateAccessAttributes.IsVisible, "is_visible");
        }
    }
}
