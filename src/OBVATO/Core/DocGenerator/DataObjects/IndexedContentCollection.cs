using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The search index entries of the content items; with search words, only those whose search
    /// string holds each word.
    /// </summary>
    public class IndexedContentCollection : IndexedObjectCollection<ContentBase>
    {
        public IndexedContentCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<ContentBase>> InstanceCreator
        {
            get { return Singleton<IndexedContentCreator>.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedContent(Context.Storage);
        }
    }
}
