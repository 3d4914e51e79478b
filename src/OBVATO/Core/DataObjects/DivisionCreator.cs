using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class DivisionCreator : Singleton<DivisionCreator>, IBusinessObjectCreator<Division>
    {
        /// <summary>
        /// The division read by id; null when it cannot be read.
        /// </summary>
        public Division Create(int id, Context context)
        {
            Division division = new Division(id, context);
            return division.Load() == Status.Success ? division : null;
        }

        public Division Create(JCAttributeCollection attributes, Context context)
        {
            return new Division(attributes, context);
        }
    }
}
