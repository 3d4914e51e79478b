using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entries of the matters, searched by the words of their number and description.
    /// </summary>
    public class IndexedMatterCollection : IndexedObjectCollection<Matter>
    {
        public IndexedMatterCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<Matter>> InstanceCreator
        {
            get { return Singleton<IndexedMatterCreator>.Instance; }
        }

        /// <summary>
        /// The read takes every matter, also those the current user may not see (a count that
        /// must not depend on the user's accesses).
        /// </summary>
        public bool UnrestrictedPermission { get; set; }

        protected override void AppendPermissionQuery(int actionId, QueryBuilder queryBuilder)
        {
            if (!UnrestrictedPermission)
                base.AppendPermissionQuery(actionId, queryBuilder);
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedMatter(Context.Storage);
        }
    }
}
