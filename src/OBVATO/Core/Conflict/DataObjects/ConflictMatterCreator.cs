/*
 * Builds ConflictMatter objects for the shared creator interface, either by reading one from
 * storage by id or by wrapping attributes already in hand. A single shared instance comes from
 * Singleton.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictMatterCreator : Singleton<ConflictMatterCreator>, IBusinessObjectCreator<ConflictMatter>
    {
        /// <summary>
        /// The ConflictMatter read by id; null when it cannot be read.
        /// </summary>
        public ConflictMatter Create(int id, Context context)
        {
            ConflictMatter item = new ConflictMatter(id, context);
            // Load runs before the object is handed out, and any status other than Status.Success
            // gives null instead of a half-read object.
            return item.Load() == Status.Success ? item : null;
        }

        public ConflictMatter Create(JCAttributeCollection attributes, Context context)
        {
            // Load is never called here, so the attributes given are used as they are, with no
            // storage read.
            return new ConflictMatter(attributes, context);
        }
    }
}
