/*
 * Holds FilePermission objects built by the shared FilePermissionCreator and read through a
 * DAFilePermission on the context's storage. When the collection hangs under a PublishedFile, each
 * instance it initializes gets that file's id, so the permission points back to it.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FilePermissionCollection : BusinessObjectCollection<FilePermission>
    {
        public FilePermissionCollection(Context context = null) : base(context)
        {
        }

        public FilePermissionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<FilePermission> InstanceCreator
        {
            get { return Singleton<FilePermissionCreator>.Instance; }
        }

        protected override void InitializeInstance(FilePermission instance)
        {
            // With no parent, or a parent of any other type, PublishedFileId is left as it was.
            if (Parent is PublishedFile)
                instance.PublishedFileId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAFilePermission(Context.Storage);
        }
    }
}
