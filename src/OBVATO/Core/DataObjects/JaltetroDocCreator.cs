using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroDocCreator : Singleton<JaltetroDocCreator>, IBusinessObjectCreator<JaltetroDoc>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public JaltetroDoc Create(int id, Context context)
        {
            JaltetroDoc item = new JaltetroDoc(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public JaltetroDoc Create(JCAttributeCollection attributes, Context context)
        {
            return new JaltetroDoc(attributes, context);
        }
    }
}
