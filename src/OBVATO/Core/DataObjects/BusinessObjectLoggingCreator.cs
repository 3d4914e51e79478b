/*
 * Makes BusinessObjectLogging entries. One way reads an entry by id through Load. The other wraps
 * attributes already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class BusinessObjectLoggingCreator : Singleton<BusinessObjectLoggingCreator>, IBusinessObjectCreator<BusinessObjectLogging>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public BusinessObjectLogging Create(int id, Context context)
        {
            BusinessObjectLogging item = new BusinessObjectLogging(id, context);
            // Every status other than Success gives null, so the caller must check the result
            // before using it.
            return item.Load() == Status.Success ? item : null;
        }

        public BusinessObjectLogging Create(JCAttributeCollection attributes, Context context)
        {
            return new BusinessObjectLogging(attributes, context);
        }
    }
}
