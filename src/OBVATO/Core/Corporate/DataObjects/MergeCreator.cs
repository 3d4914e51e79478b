using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class MergeCreator : Singleton<MergeCreator>, IBusinessObjectCreator<Merge>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Merge Create(int id, Context context)
        {
            Merge item = new Merge(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Merge Create(JCAttributeCollection attributes, Context context)
        {
            return new Merge(attributes, context);
        }
    }
}
