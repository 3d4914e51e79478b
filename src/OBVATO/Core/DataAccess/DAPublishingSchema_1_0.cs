/*
 * Base of the publishing schema chain, named publishing with PublishingEntity as its entity type.
 * The constructor registers four tables, each with a virtual mapping method that derived versions
 * can override, and the create query appends the 1.0 tables script. Every table maps id and the
 * shared tracking columns first. File permission rows tie a published file to a published login by
 * their ids, and published files refer to a file definition through definition_id.
 */
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.DataAccess.Schema.Publishing;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAPublishingSchema_1_0 : DASchema
    {
        /// <summary>
        /// Static because it is read in the constructor initializer, before instance fields can be
        /// used, and protected so derived schemas can reach it.
        /// </summary>
        protected static string c_name = "publishing";

        /// <summary>
        /// Supplies version 1.0. Derived versions call the second constructor with their own
        /// version.
        /// </summary>
        public DAPublishingSchema_1_0(DbStorage storage) : this(new Version(1, 0), storage)
        {
        }

        /// <summary>
        /// Version comes before storage here, matching the Jaltetro and indexed-data schemas but
        /// not the matter ones.
        /// </summary>
        public DAPublishingSchema_1_0(Version version, DbStorage storage) : base(typeof(PublishingEntity), c_name, version, storage)
        {
            RegisterTable(PublishingEntity.PublishedLogin, "publishing.published_login", BuildPublishedLoginMapping);
            RegisterTable(PublishingEntity.PublishedFile, "publishing.published_file", BuildPublishedFileMapping);
            RegisterTable(PublishingEntity.FilePermission, "publishing.file_permission", BuildFilePermissionMapping);
            RegisterTable(PublishingEntity.FileDefinition, "publishing.file_definiton", BuildFileDefinitionMapping);
        }

        /// <summary>
        /// The 1.0 tables script only; this version has no data script.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery() => Storage.CreateQueryBuilder() + PublishingSchemaRes_1_0.tables;

        protected virtual void BuildPublishedLoginMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            
            // object_class_id and object_id together point at the object a login belongs to, and
            // login_key and login_name hold the login itself.
            mapper.AddMapping(PublishedLoginAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(PublishedLoginAttributes.ObjectId, "object_id");
            mapper.AddMapping(PublishedLoginAttributes.LoginKey, "login_key");
            mapper.AddMapping(PublishedLoginAttributes.LoginName, "login_name");
        }

        protected virtual void BuildPublishedFileMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);

            // RemoteBOKey is stored in remote_actor_key, so the attribute and column names differ
            // when tracing this value.
            mapper.AddMapping(PublishedFileAttributes.RemoteBOKey, "remote_actor_key");
            mapper.AddMapping(PublishedFileAttributes.RemoteFileKey, "remote_file_key");
            mapper.AddMapping(PublishedFileAttributes.LastPublish, "last_publish");
            mapper.AddMapping(PublishedFileAttributes.FileType, "filetype");
            mapper.AddMapping(PublishedFileAttributes.DefinitionId, "definition_id");
            // linkto_class_id and linkto_object_id form a class and object pair, like the login's
            // object columns.
            mapper.AddMapping(PublishedFileAttributes.LinkToClassId, "linkto_class_id");
            mapper.AddMapping(PublishedFileAttributes.LinkToObjectId, "linkto_object_id");
        }

        protected virtual void BuildFilePermissionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);

            // The attributes carry a Published prefix, but the columns are file_id and login_id.
            mapper.AddMapping(FilePermissionAttributes.PublishedFileId, "file_id");
            mapper.AddMapping(FilePermissionAttributes.PublishedLoginId, "login_id");
        }

        protected virtual void BuildFileDefinitionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);

            // A definition holds its content with a name and a filetype. published_file also has
            // its own filetype column.
            mapper.AddMapping(FileDefinitionAttributes.Content, "content");
            mapper.AddMapping(FileDefinitionAttributes.Name, "name");
            mapper.AddMapping(FileDefinitionAttributes.FileType, "filetype");
        }

        private Logger Log
        {
            get
            {
                // The logger is created on first read and cached in m_logger for later reads.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAPublishingSchema_1_0");
                }

                return m_logger;
            }
        }
        private Logger m_logger;
    }
}
