using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroDocUserCreator : Singleton<JaltetroDocUserCreator>, IBusinessObjectCreator<JaltetroDocUser>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public JaltetroDocUser Create(int id, Context context)
        {
            JaltetroDocUser item = new JaltetroDocUser(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public JaltetroDocUser Create(JCAttributeCollection attributes, Context context)
        {
            return new JaltetroDocUser(attributes, context);
        }
    }
}
