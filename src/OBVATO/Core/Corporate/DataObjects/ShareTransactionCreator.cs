/*
 * Makes ShareTransaction objects for the generic creator interfaces. By id, it builds the object
 * and then loads it; by attribute set, it only wraps the attributes. The explicit untyped members
 * forward to the typed ones, so both interfaces give the same object.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class ShareTransactionCreator : Singleton<ShareTransactionCreator>, IBusinessObjectCreator<ShareTransaction>, IBusinessObjectCreator
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ShareTransaction Create(int id, Context context)
        {
            ShareTransaction item = new ShareTransaction(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ShareTransaction Create(JCAttributeCollection attributes, Context context)
        {
            // No Load is called here; the object holds the attributes exactly as given.
            return new ShareTransaction(attributes, context);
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
