using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EditionCreator : Singleton<EditionCreator>, IBusinessObjectCreator<Edition>
    {
        /// <summary>
        /// Loads the object of this id; null when it does not load.
        /// </summary>
        public Edition Create(int id, Context context = null)
        {
            var bo = new Edition(id, context);

            if (bo.Load() != Status.Success)
                return null;

            return bo;
        }

        public Edition Create(JCAttributeCollection attributes, Context context = null)
        {
            return new Edition(attributes, context);
        }
    }
}
