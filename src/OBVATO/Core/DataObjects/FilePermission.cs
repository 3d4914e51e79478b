using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A login (PublishedLogin) allowed to see a published file: whether it is told of the
    /// changes and whether it may edit the virtual data room.
    /// </summary>
    public class FilePermission : BusinessObject
    {
        private LazyBusinessObject<PublishedFile> m_PublishedFileRef;
        private LazyBusinessObject<PublishedLogin> m_PublishedLoginRef;

        public FilePermission(Context context = null) : base(context)
        {
        }

        public FilePermission(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public FilePermission(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_PublishedFileRef = new LazyBusinessObject<PublishedFile>(Singleton<PublishedFileCreator>.Instance, this, FilePermissionAttributes.PublishedFileId, false, Context);
            m_PublishedLoginRef = new LazyBusinessObject<PublishedLogin>(Singleton<PublishedLoginCreator>.Instance, this, FilePermissionAttributes.PublishedLoginId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAFilePermission(Context.Storage);
        }

        #region Properties

        public int PublishedFileId
        {
            get { return Attributes[FilePermissionAttributes.PublishedFileId].CastTo<int>(); }
            set { SetAttribute(FilePermissionAttributes.PublishedFileId, value); }
        }

        public PublishedFile PublishedFileRef
        {
            get { return m_PublishedFileRef.Value; }
            set { SetObjectProperty(nameof(PublishedFileRef), m_PublishedFileRef, value); }
        }

        public int PublishedLoginId
        {
            get { return Attributes[FilePermissionAttributes.PublishedLoginId].CastTo<int>(); }
            set { SetAttribute(FilePermissionAttributes.PublishedLoginId, value); }
        }

        public PublishedLogin PublishedLoginRef
        {
            get { return m_PublishedLoginRef.Value; }
            set { SetObjectProperty(nameof(PublishedLoginRef), m_PublishedLoginRef, value); }
        }

        /// <summary>
        /// The login is told when the file changes.
        /// </summary>
        public bool Notification
        {
            get { return Attributes[FilePermissionAttributes.Notification].CastTo<bool>(); }
            set { SetAttribute(FilePermissionAttributes.Notification, value); }
        }

        /// <summary>
        /// Notification was changed since the permission was read.
        /// </summary>
        public bool NotificationHasChanged
        {
            get { return HasAttributeChanged(FilePermissionAttributes.Notification); }
        }

        /// <summary>
        /// The login may edit the virtual data room of the file.
        /// </summary>
        public bool CanEditVdr
        {
            get { return Attributes[FilePermissionAttributes.CanEditVdr].CastTo<bool>(); }
            set { SetAttribute(FilePermissionAttributes.CanEditVdr, value); }
        }

        #endregion
    }
}
