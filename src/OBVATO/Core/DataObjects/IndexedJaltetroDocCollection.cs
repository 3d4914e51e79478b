using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entries of the documents, searched by the words of their name and of the description of their object.
    /// </summary>
    public class IndexedJaltetroDocCollection : IndexedObjectCollection<JaltetroDoc>
    {
        public IndexedJaltetroDocCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<JaltetroDoc>> InstanceCreator
        {
            get { return Singleton<IndexedJaltetroDocCreator>.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedJaltetroDoc(Context.Storage);
        }
    }
}
