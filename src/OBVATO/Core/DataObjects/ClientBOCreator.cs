/*
 * Makes ClientBO objects for generic callers. By id, it reads the record and returns the object
 * only when Load succeeds; from an attribute set, it builds the object without any read. The
 * untyped interface methods forward to the typed ones.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClientBOCreator : Singleton<ClientBOCreator>, IBusinessObjectCreator<ClientBO>, IBusinessObjectCreator
    {
        /// <summary>
        /// The client read by id; null when it cannot be read.
        /// </summary>
        public ClientBO Create(int id, Context context)
        {
            ClientBO client = new ClientBO(id, context);
            return client.Load() == Status.Success ? client : null;
        }

        public ClientBO Create(JCAttributeCollection attributes, Context context)
        {
            return new ClientBO(attributes, context);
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
