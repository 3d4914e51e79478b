using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ReferencementCreator : Singleton<ReferencementCreator>, IBusinessObjectCreator<Referencement>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Referencement Create(int id, Context context)
        {
            Referencement item = new Referencement(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Referencement Create(JCAttributeCollection attributes, Context context)
        {
            return new Referencement(attributes, context);
        }
    }
}
