using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ApiKeyCreator : Singleton<ApiKeyCreator>, IBusinessObjectCreator<ApiKey>
    {
        /// <summary>
        /// Loads the object of this id; null when it does not load.
        /// </summary>
        public ApiKey Create(int id, Context context = null)
        {
            var bo = new ApiKey(id, context);

            if (bo.Load() != Status.Success)
                return null;

            return bo;
        }

        public ApiKey Create(JCAttributeCollection attributes, Context context = null)
        {
            return new ApiKey(attributes, context);
        }
    }
}
