using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class HolidayCreator : Singleton<HolidayCreator>, IBusinessObjectCreator<Holiday>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Holiday Create(int id, Context context)
        {
            Holiday item = new Holiday(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Holiday Create(JCAttributeCollection attributes, Context context)
        {
            return new Holiday(attributes, context);
        }
    }
}
