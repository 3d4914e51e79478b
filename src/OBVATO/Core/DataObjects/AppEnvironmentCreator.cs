using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AppEnvironmentCreator : Singleton<AppEnvironmentCreator>, IBusinessObjectCreator<AppEnvironment>
    {
        /// <summary>
        /// Loads the object of this id; null when it does not load.
        /// </summary>
        public AppEnvironment Create(int id, Context context = null)
        {
            var bo = new AppEnvironment(id, context);

            if (bo.Load() != Status.Success)
                return null;

            return bo;
        }

        public AppEnvironment Create(JCAttributeCollection attributes, Context context = null)
        {
            return new AppEnvironment(attributes, context);
        }
    }
}
