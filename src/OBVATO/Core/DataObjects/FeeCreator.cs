using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FeeCreator : Singleton<FeeCreator>, IBusinessObjectCreator<Fee>
    {
        /// <summary>
        /// The fee read by id; null when it cannot be read.
        /// </summary>
        public Fee Create(int id, Context context)
        {
            Fee item = new Fee(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Fee Create(JCAttributeCollection attributes, Context context)
        {
            return new Fee(attributes, context);
        }
    }
}
