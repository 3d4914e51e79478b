/*
 * Makes BusinessObjectHistory entries. One way loads an entry by id and returns null unless Load
 * succeeds. The other wraps attributes already read, without touching storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class BusinessObjectHistoryCreator : Singleton<BusinessObjectHistoryCreator>, IBusinessObjectCreator<BusinessObjectHistory>
    {
        /// <summary>
        /// The entry read by id; null when it cannot be read.
        /// </summary>
        public BusinessObjectHistory Create(int id, Context context)
        {
            BusinessObjectHistory item = new BusinessObjectHistory(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        /// <summary>
        /// The attributes are used as given, and nothing is loaded.
        /// </summary>
        public BusinessObjectHistory Create(JCAttributeCollection attributes, Context context)
        {
            return new BusinessObjectHistory(attributes, context);
        }
    }
}
