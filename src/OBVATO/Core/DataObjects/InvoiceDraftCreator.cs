using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class InvoiceDraftCreator : Singleton<InvoiceDraftCreator>, IBusinessObjectCreator<InvoiceDraft>
    {
        /// <summary>
        /// The invoice draft read by id; null when it cannot be read.
        /// </summary>
        public InvoiceDraft Create(int id, Context context)
        {
            InvoiceDraft item = new InvoiceDraft(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public InvoiceDraft Create(JCAttributeCollection attributes, Context context)
        {
            return new InvoiceDraft(attributes, context);
        }
    }
}
