using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ExternalMandateCreator : Singleton<ExternalMandateCreator>, IBusinessObjectCreator<ExternalMandate>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ExternalMandate Create(int id, Context context)
        {
            ExternalMandate item = new ExternalMandate(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ExternalMandate Create(JCAttributeCollection attributes, Context context)
        {
            return new ExternalMandate(attributes, context);
        }
    }
}
