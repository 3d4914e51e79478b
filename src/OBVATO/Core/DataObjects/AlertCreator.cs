using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AlertCreator : Singleton<AlertCreator>, IBusinessObjectCreator<Alert>
    {
        /// <summary>
        /// The alert read by id; null when it cannot be read.
        /// </summary>
        public Alert Create(int id, Context context)
        {
            Alert item = new Alert(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Alert Create(JCAttributeCollection attributes, Context context)
        {
            return new Alert(attributes, context);
        }
    }
}
