using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class SequenceDefCreator : Singleton<SequenceDefCreator>, IBusinessObjectCreator<SequenceDef>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public SequenceDef Create(int id, Context context)
        {
            SequenceDef item = new SequenceDef(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public SequenceDef Create(JCAttributeCollection attributes, Context context)
        {
            return new SequenceDef(attributes, context);
        }
    }
}
