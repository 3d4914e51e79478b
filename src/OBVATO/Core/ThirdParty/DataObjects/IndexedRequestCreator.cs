using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Creates request list entries, by loading one by id or over attributes already read.
    /// </summary>
    public class IndexedRequestCreator : Singleton<IndexedRequestCreator>, IBusinessObjectCreator<IndexedObject<ThirdPartyData>>
    {
        /// <summary>
        /// An id of 0 or less gives a new entry; null when the entry can't be loaded.
        /// </summary>
        public IndexedObject<ThirdPartyData> Create(int id, Context context)
        {
            IndexedRequest result = new IndexedRequest(id, context);
            if (id > 0 && result.Load() != Status.Ok)
                return null;
            return result;
        }

        public IndexedObject<ThirdPartyData> Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedRequest(attributes, context);
        }
    }
}
