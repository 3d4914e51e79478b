using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessConnect
{
    public class BCCallCreator : Singleton<BCCallCreator>, IBusinessObjectCreator<BCCall>
    {
        /// <summary>
        /// Loads the call of this id; null when it does not load.
        /// </summary>
        public BCCall Create(int id, Context context = null)
        {
            var call = new BCCall(id, context);

            if (call.Load() != Status.Success)
                return null;

            return call;
        }

        public BCCall Create(JCAttributeCollection attributes, Context context = null)
        {
            return new BCCall(attributes, context);
        }
    }
}
