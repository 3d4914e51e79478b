using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entries of the general ledger transactions, searched by the words of their number, reference and description.
    /// </summary>
    public class IndexedGLTransactionCollection : IndexedObjectCollection<GLTransaction>
    {
        public IndexedGLTransactionCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<GLTransaction>> InstanceCreator
        {
            get { return Singleton<IndexedGLTransactionCreator>.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedGLTransaction(Context.Storage);
        }
    }
}
