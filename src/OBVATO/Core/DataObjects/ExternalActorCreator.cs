using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ExternalActorCreator : Singleton<ExternalActorCreator>, IBusinessObjectCreator<ExternalActor>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ExternalActor Create(int id, Context context)
        {
            ExternalActor item = new ExternalActor(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ExternalActor Create(JCAttributeCollection attributes, Context context)
        {
            return new ExternalActor(attributes, context);
        }
    }
}
