/*
 * Creates the doc_generator schema and all its first tables in one script. The constructor then
 * registers each table under a DocGeneratorEntity key with a virtual mapping method. Later steps
 * derive from this class, so they keep these registrations. They extend a table by overriding its
 * mapping, calling base and appending columns, and because delegates bind to the override, the
 * registrations made here pick up those columns. Content items are split across tables:
 * content_base has a serial id, and each detail table's id references it, so the base row must
 * exist first.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// First step of the document generator's database (schema "doc_generator"): the plural forms, the
    /// content items (the shared base table and one detail table per kind, whose rows take the
    /// base row's id and are written by position: id, deleted, then the detail columns), the parts
    /// of groups and chains, the repeat settings of documents and the texts entered for objects.
    /// </summary>
    public class DADocGeneratorSchema_1_0 : DASchema
    {
        /// <summary>
        /// Public so other code can name the schema, and passed to the base as the schema's name.
        /// </summary>
        public const string c_name = "doc_generator";

        /// <summary>
        /// Statement order matters. The schema is created first, and content_base comes before the
        /// detail tables whose REFERENCES clauses point to it. Every statement uses IF NOT EXISTS,
        /// so the whole script can run again. The final index on content_parts.parent_id serves
        /// lookups of a parent's parts.
        /// </summary>
        private const string c_tables = @"CREATE SCHEMA IF NOT EXISTS doc_generator;
CREATE TABLE IF NOT EXISTS doc_generator.plural_form (
    id serial PRIMARY KEY,
    deleted boolean NOT NULL DEFAULT false,
    created_on timestamp DEFAULT LOCALTIMESTAMP,
    created_by text,
    modified_on timestamp DEFAULT LOCALTIMESTAMP,
    modified_by text,
    masculine_singular text,
    feminine_singular text,
    masculine_plural text,
    feminine_plural text,
    extra_key text
);
CREATE TABLE IF NOT EXISTS doc_generator.content_base (
    id serial PRIMARY KEY,
    deleted boolean NOT NULL DEFAULT false,
    created_on timestamp DEFAULT LOCALTIMESTAMP,
    created_by text,
    modified_on timestamp DEFAULT LOCALTIMESTAMP,
    modified_by text,
    name text,
    description text,
    content_type text,
    library text,
    version text,
    tutorial_help_id text,
    licence_code text,
    is_inactive boolean,
    unique_guid text
);
CREATE TABLE IF NOT EXISTS doc_generator.content_parts (
    id serial PRIMARY KEY,
    deleted boolean NOT NULL DEFAULT false,
    created_on timestamp DEFAULT LOCALTIMESTAMP,
    created_by text,
    modified_on timestamp DEFAULT LOCALTIMESTAMP,
    modified_by text,
    parent_id integer,
    content_id integer,
    position integer
);
CREATE TABLE IF NOT EXISTS doc_generator.repeater_param (
    id serial PRIMARY KEY,
    deleted boolean NOT NULL DEFAULT false,
    created_on timestamp DEFAULT LOCALTIMESTAMP,
    created_by text,
    modified_on timestamp DEFAULT LOCALTIMESTAMP,
    modified_by text,
    doc_id integer,
    repeat_type text,
    repeat_format text,
    table_column integer
);
CREATE TABLE IF NOT EXISTS doc_generator.object_text_value (
    id serial PRIMARY KEY,
    deleted boolean NOT NULL DEFAULT false,
    created_on timestamp DEFAULT LOCALTIMESTAMP,
    created_by text,
    modified_on timestamp DEFAULT LOCALTIMESTAMP,
    modified_by text,
    content_id integer,
    object_class_id integer,
    object_id integer,
    object_value text
);
CREATE TABLE IF NOT EXISTS doc_generator.content_doc (
    id integer PRIMARY KEY REFERENCES doc_generator.content_base (id),
    deleted boolean NOT NULL DEFAULT false,
    doc_path text,
    is_repeat boolean
);
CREATE TABLE IF NOT EXISTS doc_generator.content_text (
    id integer PRIMARY KEY REFERENCES doc_generator.content_base (id),
    deleted boolean NOT NULL DEFAULT false,
    text text,
    no_confirmation boolean
);
CREATE TABLE IF NOT EXISTS doc_generator.content_group (
    id integer PRIMARY KEY REFERENCES doc_generator.content_base (id),
    deleted boolean NOT NULL DEFAULT false
);
CREATE TABLE IF NOT EXISTS doc_generator.content_paper (
    id integer PRIMARY KEY REFERENCES doc_generator.content_base (id),
    deleted boolean NOT NULL DEFAULT false,
    paper_path text
);
CREATE TABLE IF NOT EXISTS doc_generator.content_template (
    id integer PRIMARY KEY REFERENCES doc_generator.content_base (id),
    deleted boolean NOT NULL DEFAULT false,
    paper_id integer,
    template_path text,
    user_imported boolean
);
CREATE TABLE IF NOT EXISTS doc_generator.content_chain (
    id integer PRIMARY KEY REFERENCES doc_generator.content_base (id),
    deleted boolean NOT NULL DEFAULT false
);
CREATE TABLE IF NOT EXISTS doc_generator.content_email (
    id integer PRIMARY KEY REFERENCES doc_generator.content_base (id),
    deleted boolean NOT NULL DEFAULT false,
    email_text text
);
CREATE INDEX IF NOT EXISTS idx_content_parts_parent_id ON doc_generator.content_parts (parent_id);";

        /// <summary>
        /// Shorthand for version 1.0. The second constructor lets derived steps pass their own
        /// version.
        /// </summary>
        public DADocGeneratorSchema_1_0(DbStorage storage) : this(new Version(1, 0), storage)
        {
        }

        /// <summary>
        /// Registration happens here, so every step that chains to this constructor keeps all of
        /// these tables registered.
        /// </summary>
        public DADocGeneratorSchema_1_0(Version version, DbStorage storage)
            : base(typeof(DocGeneratorEntity), c_name, version, storage)
        {
            RegisterTable(DocGeneratorEntity.PluralForm, "doc_generator.plural_form", BuildPluralFormMapping);
            // content_base holds the columns shared by every kind of content. The detail tables
            // registered below hold what is specific to one kind.
            RegisterTable(DocGeneratorEntity.ContentBase, "doc_generator.content_base", BuildContentBaseMapping);
            RegisterTable(DocGeneratorEntity.ContentParts, "doc_generator.content_parts", BuildContentPartsMapping);
            RegisterTable(DocGeneratorEntity.RepeaterParam, "doc_generator.repeater_param", BuildRepeaterParamMapping);
            RegisterTable(DocGeneratorEntity.ObjectTextValue, "doc_generator.object_text_value", BuildObjectTextValueMapping);
            // From here on each table is a detail table. Its id must equal an existing
            // content_base id because of its REFERENCES clause.
            RegisterTable(DocGeneratorEntity.ContentDoc, "doc_generator.content_doc", BuildContentDocMapping);
            RegisterTable(DocGeneratorEntity.ContentText, "doc_generator.content_text", BuildContentTextMapping);
            RegisterTable(DocGeneratorEntity.ContentGroup, "doc_generator.content_group", BuildContentGroupMapping);
            RegisterTable(DocGeneratorEntity.ContentPaper, "doc_generator.content_paper", BuildContentPaperMapping);
            RegisterTable(DocGeneratorEntity.ContentTemplate, "doc_generator.content_template", BuildContentTemplateMapping);
            RegisterTable(DocGeneratorEntity.ContentChain, "doc_generator.content_chain", BuildContentChainMapping);
            RegisterTable(DocGeneratorEntity.ContentEmail, "doc_generator.content_email", BuildContentEmailMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // The builder comes from the storage, and the full script is appended to it.
            return Storage.CreateQueryBuilder() + c_tables;
        }

        protected virtual void BuildPluralFormMapping(StorageAttributesMapper mapper)
        {
            // Each mapping starts with id and then the tracking columns, matching the order of the
            // table's columns.
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // Four grammatical forms sit side by side. extra_key is a free text column next to
            // them.
            mapper.AddMapping(PluralFormAttributes.MasculineSingular, "masculine_singular");
            mapper.AddMapping(PluralFormAttributes.FeminineSingular, "feminine_singular");
            mapper.AddMapping(PluralFormAttributes.MasculinePlural, "masculine_plural");
            mapper.AddMapping(PluralFormAttributes.FemininePlural, "feminine_plural");
            mapper.AddMapping(PluralFormAttributes.ExtraKey, "extra_key");
        }

        protected virtual void BuildContentBaseMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(ContentBaseAttributes.Name, "name");
            mapper.AddMapping(ContentBaseAttributes.Description, "description");
            // content_type is stored as text, as is version.
            mapper.AddMapping(ContentBaseAttributes.ContentType, "content_type");
            mapper.AddMapping(ContentBaseAttributes.Library, "library");
            mapper.AddMapping(ContentBaseAttributes.Version, "version");
            mapper.AddMapping(ContentBaseAttributes.TutorialHelpId, "tutorial_help_id");
            mapper.AddMapping(ContentBaseAttributes.LicenceCode, "licence_code");
            mapper.AddMapping(ContentBaseAttributes.IsInactive, "is_inactive");
            mapper.AddMapping(ContentBaseAttributes.UniqueGuid, "unique_guid");
        }

        protected virtual void BuildContentPartsMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // Each row places one content item (content_id) at one position under one parent
            // (parent_id). For example, a group holding two items gets two rows that share its id
            // as parent_id and differ in position. The parent_id index makes those rows cheap to
            // find.
            mapper.AddMapping(ContentPartsAttributes.ParentId, "parent_id");
            mapper.AddMapping(ContentPartsAttributes.ContentId, "content_id");
            mapper.AddMapping(ContentPartsAttributes.Position, "position");
        }

        protected virtual void BuildRepeaterParamMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // doc_id is a plain integer with no REFERENCES clause. repeat_type and repeat_format
            // are text, and table_column is an integer.
            mapper.AddMapping(RepeaterParamAttributes.DocId, "doc_id");
            mapper.AddMapping(RepeaterParamAttributes.RepeatType, "repeat_type");
            mapper.AddMapping(RepeaterParamAttributes.RepeatFormat, "repeat_format");
            mapper.AddMapping(RepeaterParamAttributes.TableColumn, "table_column");
        }

        protected virtual void BuildObjectTextValueMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            // content_id names the content item. object_class_id and object_id together identify
            // the object whose text is stored in object_value.
            mapper.AddMapping(ObjectTextValueAttributes.ContentId, "content_id");
            mapper.AddMapping(ObjectTextValueAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(ObjectTextValueAttributes.ObjectId, "object_id");
            mapper.AddMapping(ObjectTextValueAttributes.ObjectValue, "object_value");
        }

        protected virtual void BuildContentDocMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            // Detail tables have deleted but no created or modified columns, so deleted is mapped
            // by itself. The order id, deleted, then detail columns follows the table's columns.
            // Changing it would write values into the wrong columns.
            mapper.AddMapping(TrackingAttributes.Deleted, "deleted");
            mapper.AddMapping(ContentDocAttributes.DocPath, "doc_path");
            mapper.AddMapping(ContentDocAttributes.IsRepeat, "is_repeat");
        }

        protected virtual void BuildContentTextMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(TrackingAttributes.Deleted, "deleted");
            mapper.AddMapping(ContentTextAttributes.Text, "text");
            mapper.AddMapping(ContentTextAttributes.NoConfirmation, "no_confirmation");
        }

        protected virtual void BuildContentGroupMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            // A group row has no columns of its own. Its members are the content_parts rows that
            // have its id as parent_id.
            mapper.AddMapping(TrackingAttributes.Deleted, "deleted");
        }

        protected virtual void BuildContentPaperMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(TrackingAttributes.Deleted, "deleted");
            mapper.AddMapping(ContentPaperAttributes.PaperPath, "paper_path");
        }

        protected virtual void BuildContentTemplateMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(TrackingAttributes.Deleted, "deleted");
            // paper_id is a plain integer with no REFERENCES clause in the script.
            mapper.AddMapping(ContentTemplateAttributes.PaperId, "paper_id");
            mapper.AddMapping(ContentTemplateAttributes.TemplatePath, "template_path");
            mapper.AddMapping(ContentTemplateAttributes.UserImported, "user_imported");
        }

        protected virtual void BuildContentChainMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            // Like a group, a chain keeps its members in content_parts rather than in this table.
            mapper.AddMapping(TrackingAttributes.Deleted, "deleted");
        }

        protected virtual void BuildContentEmailMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(TrackingAttributes.Deleted, "deleted");
            // Step 1.13 overrides this method to append email_subject after email_text.
            mapper.AddMapping(ContentEmailAttributes.EmailText, "email_text");
        }
    }
}
