using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EventTAssigneeCreator : Singleton<EventTAssigneeCreator>, IBusinessObjectCreator<EventTAssignee>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public EventTAssignee Create(int id, Context context)
        {
            EventTAssignee item = new EventTAssignee(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public EventTAssignee Create(JCAttributeCollection attributes, Context context)
        {
            return new EventTAssignee(attributes, context);
        }
    }
}
