using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class SequenceCreator : Singleton<SequenceCreator>, IBusinessObjectCreator<Sequence>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Sequence Create(int id, Context context)
        {
            Sequence item = new Sequence(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Sequence Create(JCAttributeCollection attributes, Context context)
        {
            return new Sequence(attributes, context);
        }
    }
}
