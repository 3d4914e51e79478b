/*
 * Singleton factory for IndexedBCCall records, made either by id or from attribute values that
 * have already been read.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessConnect
{
    public class IndexedBCCallCreator : Singleton<IndexedBCCallCreator>, IBusinessObjectCreator<IndexedObject<BCCall>>
    {
        
        public IndexedObject<BCCall> Create(int id, Context context)
        {
            IndexedBCCall result = new IndexedBCCall(id, context);

            // An id of 0 or less returns a fresh unstored record; a positive id that fails to load
            // returns null, which callers must handle.
            if(id > 0)
            {
                if(result.Load() != Status.Ok)
                    return null;
            }

            return result;
        }

        public IndexedObject<BCCall> Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedBCCall(attributes, context);
        }
    }
}
