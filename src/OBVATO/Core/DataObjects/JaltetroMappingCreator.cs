using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroMappingCreator : Singleton<JaltetroMappingCreator>, IBusinessObjectCreator<JaltetroMapping>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public JaltetroMapping Create(int id, Context context)
        {
            JaltetroMapping item = new JaltetroMapping(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public JaltetroMapping Create(JCAttributeCollection attributes, Context context)
        {
            return new JaltetroMapping(attributes, context);
        }
    }
}
