using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IdNumberDescriptorCreator : Singleton<IdNumberDescriptorCreator>, IBusinessObjectCreator<IdNumberDescriptor>
    {
        /// <summary>
        /// The identification number kind read by id; null when it cannot be read.
        /// </summary>
        public IdNumberDescriptor Create(int id, Context context)
        {
            IdNumberDescriptor descriptor = new IdNumberDescriptor(id, context);
            return descriptor.Load() == Status.Success ? descriptor : null;
        }

        public IdNumberDescriptor Create(JCAttributeCollection attributes, Context context)
        {
            return new IdNumberDescriptor(attributes, context);
        }
    }
}
