/*
 * Makes ConflictClient objects either by id, which loads them, or from attributes already at hand.
 * ConflictClientCollection uses its single shared instance.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictClientCreator : Singleton<ConflictClientCreator>, IBusinessObjectCreator<ConflictClient>
    {
        /// <summary>
        /// The ConflictClient read by id; null when it cannot be read.
        /// </summary>
        public ConflictClient Create(int id, Context context)
        {
            ConflictClient item = new ConflictClient(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        /// <summary>
        /// Unlike the id overload, this one never calls Load, so it never returns null.
        /// </summary>
        public ConflictClient Create(JCAttributeCollection attributes, Context context)
        {
            return new ConflictClient(attributes, context);
        }
    }
}
