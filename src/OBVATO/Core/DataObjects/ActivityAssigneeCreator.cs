/*
 * Makes activity assignees in two ways: by id, reading the stored record at once, or by wrapping
 * attributes already read, such as rows of an assignee collection.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ActivityAssigneeCreator : Singleton<ActivityAssigneeCreator>, IBusinessObjectCreator<ActivityAssignee>
    {
        /// <summary>
        /// The assignee read by id; null when it cannot be read.
        /// </summary>
        public ActivityAssignee Create(int id, Context context)
        {
            ActivityAssignee item = new ActivityAssignee(id, context);
            // Any status other than Success, not only a missing record, gives null.
            return item.Load() == Status.Success ? item : null;
        }

        public ActivityAssignee Create(JCAttributeCollection attributes, Context context)
        {
            return new ActivityAssignee(attributes, context);
        }
    }
}
