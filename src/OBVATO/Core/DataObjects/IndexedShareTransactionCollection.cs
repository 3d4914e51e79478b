using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entries of the share transactions, searched by the words of their holders, certificate and category.
    /// </summary>
    public class IndexedShareTransactionCollection : IndexedObjectCollection<ShareTransaction>
    {
        public IndexedShareTransactionCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<ShareTransaction>> InstanceCreator
        {
            get { return Singleton<IndexedShareTransactionCreator>.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedShareTransaction(Context.Storage);
        }
    }
}
