/*
 * Holds a set of FileDefinition objects, built by the shared FileDefinitionCreator and read
 * through a DAFileDefinition bound to the context's storage. The second constructor ties the
 * collection to a parent object through the given parent-id attribute.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FileDefinitionCollection : BusinessObjectCollection<FileDefinition>
    {
        public FileDefinitionCollection(Context context = null) : base(context)
        {
        }

        public FileDefinitionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<FileDefinition> InstanceCreator
        {
            get { return Singleton<FileDefinitionCreator>.Instance; }
        }

        /// <summary>
        /// Nothing is set on an instance here; compare the collections that copy their parent's id.
        /// </summary>
        protected override void InitializeInstance(FileDefinition instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAFileDefinition(Context.Storage);
        }
    }
}
