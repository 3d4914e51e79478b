using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the corporations: read by id (the id of the corporation), or
    /// around attributes already read.
    /// </summary>
    public class IndexedCorporationInfoCreator : Singleton<IndexedCorporationInfoCreator>, IBusinessObjectCreator<IndexedObject<CorporationInfo>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedCorporationInfo Create(int id, Context context)
        {
            IndexedCorporationInfo result = new IndexedCorporationInfo(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedCorporationInfo Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedCorporationInfo(attributes, context);
        }

        IndexedObject<CorporationInfo> IBusinessObjectCreator<IndexedObject<CorporationInfo>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<CorporationInfo> IBusinessObjectCreator<IndexedObject<CorporationInfo>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
