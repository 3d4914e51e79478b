using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class StenographyCreator : Singleton<StenographyCreator>, IBusinessObjectCreator<Stenography>
    {
        /// <summary>
        /// The shorthand code read by id; null when it cannot be read.
        /// </summary>
        public Stenography Create(int id, Context context)
        {
            Stenography item = new Stenography(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Stenography Create(JCAttributeCollection attributes, Context context)
        {
            return new Stenography(attributes, context);
        }
    }
}
