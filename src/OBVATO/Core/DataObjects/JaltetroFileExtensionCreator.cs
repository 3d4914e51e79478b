/*
 * Turns either an id or already-read attributes into a JaltetroFileExtension behind the
 * IBusinessObjectCreator interface. The id path constructs the object and calls Load before
 * handing it back, while the attribute path never touches storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroFileExtensionCreator : Singleton<JaltetroFileExtensionCreator>, IBusinessObjectCreator<JaltetroFileExtension>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public JaltetroFileExtension Create(int id, Context context)
        {
            JaltetroFileExtension item = new JaltetroFileExtension(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public JaltetroFileExtension Create(JCAttributeCollection attributes, Context context)
        {
            return new JaltetroFileExtension(attributes, context);
        }
    }
}
