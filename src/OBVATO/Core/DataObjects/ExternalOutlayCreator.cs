using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ExternalOutlayCreator : Singleton<ExternalOutlayCreator>, IBusinessObjectCreator<ExternalOutlay>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ExternalOutlay Create(int id, Context context)
        {
            ExternalOutlay item = new ExternalOutlay(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ExternalOutlay Create(JCAttributeCollection attributes, Context context)
        {
            return new ExternalOutlay(attributes, context);
        }
    }
}
