using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entries of the corporations, read with the names of their actor, legal form and legal systems.
    /// </summary>
    public class IndexedCorporationInfoCollection : IndexedObjectCollection<CorporationInfo>
    {
        public IndexedCorporationInfoCollection(Context context = null, string[] searchWords = null)
            : base(context, searchWords)
        {
        }

        protected override IBusinessObjectCreator<IndexedObject<CorporationInfo>> InstanceCreator
        {
            get { return Singleton<IndexedCorporationInfoCreator>.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedCorporationInfo(Context.Storage, Context.Culture.TwoLetterISOLanguageName);
        }
    }
}
