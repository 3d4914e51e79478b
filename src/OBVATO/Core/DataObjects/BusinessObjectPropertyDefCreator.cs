/*
 * Makes property definitions for a collection, either by reading one from storage by its id or by
 * wrapping attributes that were already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class BusinessObjectPropertyDefCreator : Singleton<BusinessObjectPropertyDefCreator>, IBusinessObjectCreator<BusinessObjectPropertyDef>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public BusinessObjectPropertyDef Create(int id, Context context)
        {
            BusinessObjectPropertyDef item = new BusinessObjectPropertyDef(id, context);
            // Load must report Success for the object to be returned.
            return item.Load() == Status.Success ? item : null;
        }

        public BusinessObjectPropertyDef Create(JCAttributeCollection attributes, Context context)
        {
            // No Load call here; the given attributes are used as they are.
            return new BusinessObjectPropertyDef(attributes, context);
        }
    }
}
