/*
 * Builds ClassificationDef objects, either by reading one by id or from an attribute set in hand.
 * It serves only the typed creator interface, which is the form the lazy Definition reference of
 * ClassificationDefLink uses.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClassificationDefCreator : Singleton<ClassificationDefCreator>, IBusinessObjectCreator<ClassificationDef>
    {
        /// <summary>
        /// The classification read by id; null when it cannot be read.
        /// </summary>
        public ClassificationDef Create(int id, Context context)
        {
            ClassificationDef definition = new ClassificationDef(id, context);
            return definition.Load() == Status.Success ? definition : null;
        }

        public ClassificationDef Create(JCAttributeCollection attributes, Context context)
        {
            return new ClassificationDef(attributes, context);
        }
    }
}
