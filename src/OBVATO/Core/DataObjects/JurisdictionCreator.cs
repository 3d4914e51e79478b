using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JurisdictionCreator : Singleton<JurisdictionCreator>, IBusinessObjectCreator<Jurisdiction>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Jurisdiction Create(int id, Context context)
        {
            Jurisdiction item = new Jurisdiction(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Jurisdiction Create(JCAttributeCollection attributes, Context context)
        {
            return new Jurisdiction(attributes, context);
        }
    }
}
