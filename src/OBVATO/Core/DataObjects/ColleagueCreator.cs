using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ColleagueCreator : Singleton<ColleagueCreator>, IBusinessObjectCreator<Colleague>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Colleague Create(int id, Context context)
        {
            Colleague item = new Colleague(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Colleague Create(JCAttributeCollection attributes, Context context)
        {
            return new Colleague(attributes, context);
        }
    }
}
