/*
 * Makes Shareholder objects for the generic creator interfaces; the untyped members forward to the
 * typed ones, so both give the same object.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class ShareholderCreator : Singleton<ShareholderCreator>, IBusinessObjectCreator<Shareholder>, IBusinessObjectCreator
    {
        /// <summary>
        /// The row read by id; null when it cannot be read.
        /// </summary>
        public Shareholder Create(int id, Context context)
        {
            // The id goes in as the Id attribute of a fresh attribute set, and the object is built
            // from that set before Load runs.
            JCAttributeCollection attributes = new JCAttributeCollection();
            attributes[StandardAttributes.Id] = id;
            Shareholder item = new Shareholder(attributes, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Shareholder Create(JCAttributeCollection attributes, Context context)
        {
            // Wraps the given attributes without reading storage.
            return new Shareholder(attributes, context);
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
