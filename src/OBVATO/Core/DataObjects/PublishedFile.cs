using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A file published to the file sharing service: the object it is linked to (a matter, an
    /// actor...), its kind and format, its definition, the keys of the remote copy (actor and
    /// file), the documents it is made of, when it was last published and when it expires, and
    /// the logins allowed to see it (Permissions).
    /// </summary>
    public class PublishedFile : BusinessObject
    {
        private LazyBusinessObject<FileDefinition> m_Definition;
        private LazyBusinessObjectCollection<FilePermissionCollection> m_Permissions;

        public PublishedFile(Context context = null) : base(context)
        {
        }

        public PublishedFile(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public PublishedFile(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Definition = new LazyBusinessObject<FileDefinition>(Singleton<FileDefinitionCreator>.Instance, this, PublishedFileAttributes.DefinitionId, false, Context);
            m_Permissions = CreateLazyDependency(Singleton<FilePermissionCollectionCreator>.Instance, FilePermissionAttributes.PublishedFileId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAPublishedFile(Context.Storage);
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        #region Properties

        /// <summary>
        /// The class of the object the file is published for.
        /// </summary>
        public int LinkToClassId
        {
            get { return Attributes[PublishedFileAttributes.LinkToClassId].CastTo<int>(); }
            set { SetAttribute(PublishedFileAttributes.LinkToClassId, value); }
        }

        public int LinkToObjectId
        {
            get { return Attributes[PublishedFileAttributes.LinkToObjectId].CastTo<int>(); }
            set { SetAttribute(PublishedFileAttributes.LinkToObjectId, value); }
        }

        public PublishedFileType FileType
        {
            get { return Attributes[PublishedFileAttributes.FileType].CastTo<PublishedFileType>(); }
            set { SetAttribute(PublishedFileAttributes.FileType, value); }
        }

        public PublishedFileFormat FileFormat
        {
            get { return Attributes[PublishedFileAttributes.FileFormat].CastTo<PublishedFileFormat>(); }
            set { SetAttribute(PublishedFileAttributes.FileFormat, value); }
        }

        /// <summary>
        /// The key of the owner (actor) of the file on the sharing service.
        /// </summary>
        public string RemoteBOKey
        {
            get { return Attributes[PublishedFileAttributes.RemoteBOKey] as string; }
            set { SetAttribute(PublishedFileAttributes.RemoteBOKey, value); }
        }

        /// <summary>
        /// The key of the file on the sharing service.
        /// </summary>
        public string RemoteFileKey
        {
            get { return Attributes[PublishedFileAttributes.RemoteFileKey] as string; }
            set { SetAttribute(PublishedFileAttributes.RemoteFileKey, value); }
        }

        public DateTime? LastPublish
        {
            get { return Attributes[PublishedFileAttributes.LastPublish].CastTo<DateTime?>(); }
            set { SetNullableAttribute(PublishedFileAttributes.LastPublish, value); }
        }

        public int? DefinitionId
        {
            get { return Attributes[PublishedFileAttributes.DefinitionId].CastTo<int?>(); }
            set { SetNullableAttribute(PublishedFileAttributes.DefinitionId, value); }
        }

        public FileDefinition Definition
        {
            get { return m_Definition.Value; }
            set { SetObjectProperty(nameof(Definition), m_Definition, value); }
        }

        public string Name
        {
            get { return Attributes[PublishedFileAttributes.Name] as string; }
            set { SetAttribute(PublishedFileAttributes.Name, value); }
        }

        /// <summary>
        /// The documents the file is made of.
        /// </summary>
        public int[] JaltetroDocIds
        {
            get { return Attributes[PublishedFileAttributes.JaltetroDocIds] as int[]; }
            set { SetAttribute(PublishedFileAttributes.JaltetroDocIds, value); }
        }

        public DateTime? ExpirationDate
        {
            get { return Attributes[PublishedFileAttributes.ExpirationDate].CastTo<DateTime?>(); }
            set { SetNullableAttribute(PublishedFileAttributes.ExpirationDate, value); }
        }

        public string Comments
        {
            get { return Attributes[PublishedFileAttributes.Comments] as string; }
            set { SetAttribute(PublishedFileAttributes.Comments, value); }
        }

        /// <summary>
        /// The logins allowed to see the file.
        /// </summary>
        public new FilePermissionCollection Permissions
        {
            get { return m_Permissions.Value; }
        }

        #endregion
    }
}
