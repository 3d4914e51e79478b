using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entries of the files received from outside, searched by the words of their file name and source.
    /// </summary>
    public class IndexedExternalJaltetroDocCollection : IndexedObjectCollection<ExternalJaltetroDoc>
    {
        public IndexedExternalJaltetroDocCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<ExternalJaltetroDoc>> InstanceCreator
        {
            get { return Singleton<IndexedExternalJaltetroDocCreator>.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedExternalJaltetroDoc(Context.Storage);
        }
    }
}
