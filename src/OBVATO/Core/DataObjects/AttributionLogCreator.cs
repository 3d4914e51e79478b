using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AttributionLogCreator : Singleton<AttributionLogCreator>, IBusinessObjectCreator<AttributionLog>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public AttributionLog Create(int id, Context context)
        {
            AttributionLog item = new AttributionLog(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public AttributionLog Create(JCAttributeCollection attributes, Context context)
        {
            return new AttributionLog(attributes, context);
        }
    }
}
