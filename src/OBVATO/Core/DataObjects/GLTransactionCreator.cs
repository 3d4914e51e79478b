/*
 * Builds GLTransaction objects by id, loading from storage, or from an attribute set without a
 * load. The explicit non-generic members forward to the typed ones, so callers holding the plain
 * IBusinessObjectCreator interface get the same objects.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class GLTransactionCreator : Singleton<GLTransactionCreator>, IBusinessObjectCreator<GLTransaction>, IBusinessObjectCreator
    {
        /// <summary>
        /// The general ledger entry read by id; null when it cannot be read.
        /// </summary>
        public GLTransaction Create(int id, Context context)
        {
            GLTransaction item = new GLTransaction(id, context);
            // Any status other than Success gives null; callers must test for it.
            return item.Load() == Status.Success ? item : null;
        }

        public GLTransaction Create(JCAttributeCollection attributes, Context context)
        {
            return new GLTransaction(attributes, context);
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
