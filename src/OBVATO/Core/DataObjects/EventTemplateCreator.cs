using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EventTemplateCreator : Singleton<EventTemplateCreator>, IBusinessObjectCreator<EventTemplate>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public EventTemplate Create(int id, Context context)
        {
            EventTemplate item = new EventTemplate(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public EventTemplate Create(JCAttributeCollection attributes, Context context)
        {
            return new EventTemplate(attributes, context);
        }
    }
}
