/*
 * Supplies the two pieces HierarchicalBusinessObjectCollection needs to hold document folders: the
 * creator that builds each JaltetroFolder from an id or from attributes already read, and a
 * DAJaltetroFolder data access on the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Document folders: the tree of the folders of an object, or the children of a folder.
    /// </summary>
    public class JaltetroFolderCollection : HierarchicalBusinessObjectCollection<JaltetroFolder, JaltetroFolderCollection>
    {
        public JaltetroFolderCollection(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// JaltetroFolderCollectionCreator uses this constructor, then loads at once unless the
        /// parent is new or the parameter is false.
        /// </summary>
        public JaltetroFolderCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<JaltetroFolder> InstanceCreator
        {
            get { return Singleton<JaltetroFolderCreator>.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAJaltetroFolder(Context.Storage);
        }
    }
}
