using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EventHookDefCreator : Singleton<EventHookDefCreator>, IBusinessObjectCreator<EventHookDef>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public EventHookDef Create(int id, Context context)
        {
            EventHookDef item = new EventHookDef(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public EventHookDef Create(JCAttributeCollection attributes, Context context)
        {
            return new EventHookDef(attributes, context);
        }
    }
}
