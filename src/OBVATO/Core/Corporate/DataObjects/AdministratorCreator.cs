/*
 * Makes Administrator objects for collections and lazy links, either from attributes already read
 * or by loading one row by id. The untyped creator interface forwards to the typed methods, so
 * both paths give the same objects.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class AdministratorCreator : Singleton<AdministratorCreator>, IBusinessObjectCreator<Administrator>, IBusinessObjectCreator
    {
        /// <summary>
        /// The row read by id; null when it cannot be read.
        /// </summary>
        public Administrator Create(int id, Context context)
        {
            // Only the id is set before Load, and Load fills the other attributes; a failed load
            // gives null rather than a half-filled object.
            JCAttributeCollection attributes = new JCAttributeCollection();
            attributes[StandardAttributes.Id] = id;
            Administrator item = new Administrator(attributes, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Administrator Create(JCAttributeCollection attributes, Context context)
        {
            return new Administrator(attributes, context);
        }

        BusinessObject IBusinessObjectCreator.Create(int id, Context context)
        {
            return Create(id, context);
        }

        BusinessObject IBusinessObjectCreator.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
