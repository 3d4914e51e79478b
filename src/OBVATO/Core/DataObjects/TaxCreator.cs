using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class TaxCreator : Singleton<TaxCreator>, IBusinessObjectCreator<Tax>
    {
        /// <summary>
        /// The tax read by id; null when it cannot be read.
        /// </summary>
        public Tax Create(int id, Context context)
        {
            Tax item = new Tax(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Tax Create(JCAttributeCollection attributes, Context context)
        {
            return new Tax(attributes, context);
        }
    }
}
