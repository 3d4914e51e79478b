using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FeeImpositionCreator : Singleton<FeeImpositionCreator>, IBusinessObjectCreator<FeeImposition>
    {
        /// <summary>
        /// The fee imposition read by id; null when it cannot be read.
        /// </summary>
        public FeeImposition Create(int id, Context context)
        {
            FeeImposition item = new FeeImposition(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public FeeImposition Create(JCAttributeCollection attributes, Context context)
        {
            return new FeeImposition(attributes, context);
        }
    }
}
