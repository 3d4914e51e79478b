/*
 * Makes Director objects for both the typed and the untyped creator interfaces. The untyped
 * members only forward to the typed ones, so both paths build the same object and follow the same
 * null-on-failure rule.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class DirectorCreator : Singleton<DirectorCreator>, IBusinessObjectCreator<Director>, IBusinessObjectCreator
    {
        /// <summary>
        /// The row read by id; null when it cannot be read.
        /// </summary>
        public Director Create(int id, Context context)
        {
            // The object is built from an attribute set holding only the id and then loaded. If
            // the load does not succeed, the caller gets null instead of a half-filled object.
            JCAttributeCollection attributes = new JCAttributeCollection();
            attributes[StandardAttributes.Id] = id;
            Director item = new Director(attributes, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Director Create(JCAttributeCollection attributes, Context context)
        {
            return new Director(attributes, context);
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
