/*
 * Makes BusinessObjectProperty objects. One way loads a property by id and returns it only when
 * Load succeeds. The other wraps attributes already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class BusinessObjectPropertyCreator : Singleton<BusinessObjectPropertyCreator>, IBusinessObjectCreator<BusinessObjectProperty>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public BusinessObjectProperty Create(int id, Context context)
        {
            BusinessObjectProperty item = new BusinessObjectProperty(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        /// <summary>
        /// The attributes are taken as they are, with no call to storage.
        /// </summary>
        public BusinessObjectProperty Create(JCAttributeCollection attributes, Context context)
        {
            return new BusinessObjectProperty(attributes, context);
        }
    }
}
