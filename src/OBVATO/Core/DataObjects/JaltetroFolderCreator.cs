using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroFolderCreator : Singleton<JaltetroFolderCreator>, IBusinessObjectCreator<JaltetroFolder>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public JaltetroFolder Create(int id, Context context)
        {
            JaltetroFolder item = new JaltetroFolder(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public JaltetroFolder Create(JCAttributeCollection attributes, Context context)
        {
            return new JaltetroFolder(attributes, context);
        }
    }
}
