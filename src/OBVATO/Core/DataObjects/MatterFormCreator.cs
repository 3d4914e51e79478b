using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class MatterFormCreator : Singleton<MatterFormCreator>, IBusinessObjectCreator<MatterForm>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public MatterForm Create(int id, Context context)
        {
            MatterForm item = new MatterForm(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public MatterForm Create(JCAttributeCollection attributes, Context context)
        {
            return new MatterForm(attributes, context);
        }
    }
}
