using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entries of the outside outlays, searched by the words of their matter number, code and description.
    /// </summary>
    public class IndexedExternalOutlayCollection : IndexedObjectCollection<ExternalOutlay>
    {
        public IndexedExternalOutlayCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<ExternalOutlay>> InstanceCreator
        {
            get { return Singleton<IndexedExternalOutlayCreator>.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedExternalOutlay(Context.Storage);
        }
    }
}
