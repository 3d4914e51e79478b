using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class TaxGroupCreator : Singleton<TaxGroupCreator>, IBusinessObjectCreator<TaxGroup>
    {
        /// <summary>
        /// The tax group read by id; null when it cannot be read.
        /// </summary>
        public TaxGroup Create(int id, Context context)
        {
            TaxGroup item = new TaxGroup(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public TaxGroup Create(JCAttributeCollection attributes, Context context)
        {
            return new TaxGroup(attributes, context);
        }
    }
}
