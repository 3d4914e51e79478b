/*
 * Builds CorpoLegalSystem objects in one of two ways: by id, where the record is read from
 * storage, or from an attribute collection that has already been read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class CorpoLegalSystemCreator : Singleton<CorpoLegalSystemCreator>, IBusinessObjectCreator<CorpoLegalSystem>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public CorpoLegalSystem Create(int id, Context context)
        {
            CorpoLegalSystem item = new CorpoLegalSystem(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public CorpoLegalSystem Create(JCAttributeCollection attributes, Context context)
        {
            // No storage read happens here, so the object holds only the attributes it is given.
            return new CorpoLegalSystem(attributes, context);
        }
    }
}
