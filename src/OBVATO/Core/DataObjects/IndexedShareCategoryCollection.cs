using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entries of the share categories, searched by the words of their name and description.
    /// </summary>
    public class IndexedShareCategoryCollection : IndexedObjectCollection<ShareCategory>
    {
        public IndexedShareCategoryCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<ShareCategory>> InstanceCreator
        {
            get { return Singleton<IndexedShareCategoryCreator>.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedShareCategory(Context.Storage);
        }
    }
}
