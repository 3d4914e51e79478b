using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entries of the deleted documents that can still be restored, searched by the words of their name and of the description of their object.
    /// </summary>
    public class IndexedJaltetroDocDeletedCollection : IndexedObjectCollection<JaltetroDoc>
    {
        public IndexedJaltetroDocDeletedCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<JaltetroDoc>> InstanceCreator
        {
            get { return Singleton<IndexedJaltetroDocDeletedCreator>.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedJaltetroDocDeleted(Context.Storage);
        }
    }
}
