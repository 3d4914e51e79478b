using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class PPAInfoCreator : Singleton<PPAInfoCreator>, IBusinessObjectCreator<PPAInfo>
    {
        /// <summary>
        /// The pre-authorized payment plan read by id; null when it cannot be read.
        /// </summary>
        public PPAInfo Create(int id, Context context)
        {
            PPAInfo item = new PPAInfo(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public PPAInfo Create(JCAttributeCollection attributes, Context context)
        {
            return new PPAInfo(attributes, context);
        }
    }
}
