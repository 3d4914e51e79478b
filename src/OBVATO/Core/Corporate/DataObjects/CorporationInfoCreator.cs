/*
 * Builds CorporationInfo objects for collections and lazy references as a shared singleton. Given
 * an id, it loads the row and returns null when the load does not succeed. Given an attribute set,
 * it wraps values already read and makes no query.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class CorporationInfoCreator : Singleton<CorporationInfoCreator>, IBusinessObjectCreator<CorporationInfo>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public CorporationInfo Create(int id, Context context)
        {
            CorporationInfo item = new CorporationInfo(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public CorporationInfo Create(JCAttributeCollection attributes, Context context)
        {
            return new CorporationInfo(attributes, context);
        }
    }
}
