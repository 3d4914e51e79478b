/*
 * Builds MatterFormItemLink objects for code that holds the single shared Instance. It either
 * reads one from storage by id through Load, or wraps attribute values that were already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class MatterFormItemLinkCreator : Singleton<MatterFormItemLinkCreator>, IBusinessObjectCreator<MatterFormItemLink>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public MatterFormItemLink Create(int id, Context context)
        {
            MatterFormItemLink item = new MatterFormItemLink(id, context);
            // Load runs at once, so a failed read gives null instead of a half-filled object.
            return item.Load() == Status.Success ? item : null;
        }

        public MatterFormItemLink Create(JCAttributeCollection attributes, Context context)
        {
            // No storage read happens here; the object takes the given attributes as they are.
            return new MatterFormItemLink(attributes, context);
        }
    }
}
