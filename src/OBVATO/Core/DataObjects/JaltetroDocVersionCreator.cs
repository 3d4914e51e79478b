/*
 * Turns either an id or a set of already-read attributes into a JaltetroDocVersion, behind the
 * IBusinessObjectCreator interface that collections and lazy references are given. Only the id
 * path goes to storage; the attribute path just wraps the values it is handed.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroDocVersionCreator : Singleton<JaltetroDocVersionCreator>, IBusinessObjectCreator<JaltetroDocVersion>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public JaltetroDocVersion Create(int id, Context context)
        {
            JaltetroDocVersion item = new JaltetroDocVersion(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public JaltetroDocVersion Create(JCAttributeCollection attributes, Context context)
        {
            return new JaltetroDocVersion(attributes, context);
        }
    }
}
