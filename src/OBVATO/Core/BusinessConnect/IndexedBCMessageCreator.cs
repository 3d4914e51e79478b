/*
 * Singleton factory that makes IndexedBCMessage records either by id or from attribute values that
 * are already available.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessConnect
{
    public class IndexedBCMessageCreator : Singleton<IndexedBCMessageCreator>, IBusinessObjectCreator<IndexedObject<BCMessage>>
    {
        public IndexedObject<BCMessage> Create(int id, Context context)
        {
            IndexedBCMessage result = new IndexedBCMessage(id, context);

            // An id of 0 or less returns a new unstored record; a positive id that fails to load
            // returns null, which callers must handle.
            if(id > 0)
            {
                if(result.Load() != Status.Ok)
                    return null;
            }

            return result;
        }
        public IndexedObject<BCMessage> Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedBCMessage(attributes, context);
        }
    }
}
