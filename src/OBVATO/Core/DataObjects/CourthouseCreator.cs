using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class CourthouseCreator : Singleton<CourthouseCreator>, IBusinessObjectCreator<Courthouse>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Courthouse Create(int id, Context context)
        {
            Courthouse item = new Courthouse(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Courthouse Create(JCAttributeCollection attributes, Context context)
        {
            return new Courthouse(attributes, context);
        }
    }
}
