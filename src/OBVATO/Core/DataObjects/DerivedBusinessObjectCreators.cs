using System.Collections.Generic;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The creators of the subclasses of T, registered by each derived creator (IRegister). The
    /// creator of T asks them in turn for attributes read from storage.
    /// </summary>
    public class DerivedBusinessObjectCreators<T> : List<IDerivedBusinessObjectCreator<T>> where T : BusinessObject
    {
        /// <summary>
        /// The object built by the first creator that accepts the attributes, else null.
        /// </summary>
        public T Create(JCAttributeCollection attributes, Context context)
        {
            foreach (IDerivedBusinessObjectCreator<T> creator in this)
            {
                if (creator.CanCreate(attributes))
                    return creator.Create(attributes, context);
            }
            return null;
        }
    }
}
