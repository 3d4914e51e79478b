using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class TaxGroupItemCreator : Singleton<TaxGroupItemCreator>, IBusinessObjectCreator<TaxGroupItem>
    {
        /// <summary>
        /// The tax of a group read by id; null when it cannot be read.
        /// </summary>
        public TaxGroupItem Create(int id, Context context)
        {
            TaxGroupItem item = new TaxGroupItem(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public TaxGroupItem Create(JCAttributeCollection attributes, Context context)
        {
            return new TaxGroupItem(attributes, context);
        }
    }
}
