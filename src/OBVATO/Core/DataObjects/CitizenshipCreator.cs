using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class CitizenshipCreator : Singleton<CitizenshipCreator>, IBusinessObjectCreator<Citizenship>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Citizenship Create(int id, Context context)
        {
            Citizenship item = new Citizenship(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Citizenship Create(JCAttributeCollection attributes, Context context)
        {
            return new Citizenship(attributes, context);
        }
    }
}
