/*
 * Moves the publishing schema one step past 1.1 by adding columns to three tables and mapping them
 * to data-object attributes. The create query is inline SQL rather than a resource script. Each
 * mapping override calls its base before adding columns, so the earlier steps' columns remain.
 * Column names in the SQL and in the mappings must match.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Step 1.2 of the "publishing" schema: the columns of the published files (name, documents,
    /// format, expiry, comments), of the permissions (notification, data room edition) and of
    /// the file definitions (format, description, active flag, localizable name and description)
    /// that the data objects read and that 1.0 does not map.
    /// </summary>
    internal class DAPublishingSchema_1_2 : DAPublishingSchema_1_1
    {
        public DAPublishingSchema_1_2(DbStorage storage)
            : this(new Version(1, 2), storage)
        {
        }

        public DAPublishingSchema_1_2(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// Every statement uses ADD COLUMN IF NOT EXISTS, so running the step again on a database
        /// that already has some of these columns skips them instead of failing.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            // The NOT NULL columns carry a DEFAULT, so existing rows get a value when the column
            // is added: notification and can_edit_vdr start false, and is_active starts true. The
            // other columns are nullable and stay null on existing rows.
            return Storage.CreateQueryBuilder()
                + "ALTER TABLE publishing.published_file ADD COLUMN IF NOT EXISTS name text;"
                + "ALTER TABLE publishing.published_file ADD COLUMN IF NOT EXISTS jaltetro_doc_ids integer[];"
                + "ALTER TABLE publishing.published_file ADD COLUMN IF NOT EXISTS file_format integer;"
                + "ALTER TABLE publishing.published_file ADD COLUMN IF NOT EXISTS expiration_date timestamp;"
                + "ALTER TABLE publishing.published_file ADD COLUMN IF NOT EXISTS comments text;"
                + "ALTER TABLE publishing.file_permission ADD COLUMN IF NOT EXISTS notification boolean NOT NULL DEFAULT FALSE;"
                + "ALTER TABLE publishing.file_permission ADD COLUMN IF NOT EXISTS can_edit_vdr boolean NOT NULL DEFAULT FALSE;"
                + "ALTER TABLE publishing.file_definiton ADD COLUMN IF NOT EXISTS file_format integer;"
                + "ALTER TABLE publishing.file_definiton ADD COLUMN IF NOT EXISTS description text;"
                + "ALTER TABLE publishing.file_definiton ADD COLUMN IF NOT EXISTS is_active boolean NOT NULL DEFAULT TRUE;"
                + "ALTER TABLE publishing.file_definiton ADD COLUMN IF NOT EXISTS name_id integer;"
                + "ALTER TABLE publishing.file_definiton ADD COLUMN IF NOT EXISTS description_id integer;";
        }

        /// <summary>
        /// Maps the five published_file columns created above, after the base mapping.
        /// </summary>
        protected override void BuildPublishedFileMapping(StorageAttributesMapper mapper)
        {
            base.BuildPublishedFileMapping(mapper);
            mapper.AddMapping(PublishedFileAttributes.Name, "name");
            mapper.AddMapping(PublishedFileAttributes.JaltetroDocIds, "jaltetro_doc_ids");
            mapper.AddMapping(PublishedFileAttributes.FileFormat, "file_format");
            mapper.AddMapping(PublishedFileAttributes.ExpirationDate, "expiration_date");
            mapper.AddMapping(PublishedFileAttributes.Comments, "comments");
        }

        /// <summary>
        /// Maps the two permission flags. Both columns are non-null with a false default, so rows
        /// written before this step read as false.
        /// </summary>
        protected override void BuildFilePermissionMapping(StorageAttributesMapper mapper)
        {
            base.BuildFilePermissionMapping(mapper);
            mapper.AddMapping(FilePermissionAttributes.Notification, "notification");
            mapper.AddMapping(FilePermissionAttributes.CanEditVdr, "can_edit_vdr");
        }

        /// <summary>
        /// Maps the five file definition columns. In this step's SQL, name_id and description_id
        /// are plain integer columns with no key constraint.
        /// </summary>
        protected override void BuildFileDefinitionMapping(StorageAttributesMapper mapper)
        {
            base.BuildFileDefinitionMapping(mapper);
            mapper.AddMapping(FileDefinitionAttributes.FileFormat, "file_format");
            mapper.AddMapping(FileDefinitionAttributes.Description, "description");
            mapper.AddMapping(FileDefinitionAttributes.IsActive, "is_active");
            mapper.AddMapping(FileDefinitionAttributes.NameId, "name_id");
            mapper.AddMapping(FileDefinitionAttributes.DescriptionId, "description_id");
        }
    }
}
