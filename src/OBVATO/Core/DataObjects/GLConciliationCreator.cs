/*
 * Builds GLConciliation objects either by id, with a load from storage, or straight from an
 * attribute set. The explicit IBusinessObjectCreator members forward to the typed ones, so callers
 * holding the non-generic interface get the same results.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class GLConciliationCreator : Singleton<GLConciliationCreator>, IBusinessObjectCreator<GLConciliation>, IBusinessObjectCreator
    {
        /// <summary>
        /// The reconciliation read by id; null when it cannot be read.
        /// </summary>
        public GLConciliation Create(int id, Context context)
        {
            GLConciliation item = new GLConciliation(id, context);
            // Any status other than Success gives null, so callers must check for it.
            return item.Load() == Status.Success ? item : null;
        }

        public GLConciliation Create(JCAttributeCollection attributes, Context context)
        {
            // Wraps the given attributes; no Load is called.
            return new GLConciliation(attributes, context);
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
