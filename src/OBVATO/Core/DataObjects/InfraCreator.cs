using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class InfraCreator : Singleton<InfraCreator>, IBusinessObjectCreator<Infra>
    {
        /// <summary>
        /// Loads the object of this id; null when it does not load.
        /// </summary>
        public Infra Create(int id, Context context = null)
        {
            var bo = new Infra(id, context);

            if (bo.Load() != Status.Success)
                return null;

            return bo;
        }

        public Infra Create(JCAttributeCollection attributes, Context context = null)
        {
            return new Infra(attributes, context);
        }
    }
}
