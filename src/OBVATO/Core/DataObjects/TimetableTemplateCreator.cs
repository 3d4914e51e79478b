using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class TimetableTemplateCreator : Singleton<TimetableTemplateCreator>, IBusinessObjectCreator<TimetableTemplate>
    {
        /// <summary>
        /// The timetable template read by id; null when it cannot be read.
        /// </summary>
        public TimetableTemplate Create(int id, Context context)
        {
            TimetableTemplate item = new TimetableTemplate(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public TimetableTemplate Create(JCAttributeCollection attributes, Context context)
        {
            return new TimetableTemplate(attributes, context);
        }
    }
}
