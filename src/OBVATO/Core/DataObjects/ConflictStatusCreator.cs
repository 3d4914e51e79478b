/*
 * Builds ConflictStatus objects in one of two ways: by reading a single row by id, or by wrapping
 * attributes that were already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ConflictStatusCreator : Singleton<ConflictStatusCreator>, IBusinessObjectCreator<ConflictStatus>, IBusinessObjectCreator
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ConflictStatus Create(int id, Context context)
        {
            ConflictStatus item = new ConflictStatus(id, context);
            // Load runs at once, and any Status other than Success yields null, so every caller
            // has to check for null.
            return item.Load() == Status.Success ? item : null;
        }

        public ConflictStatus Create(JCAttributeCollection attributes, Context context)
        {
            // No Load here: the attributes are used as given and nothing is read from storage.
            return new ConflictStatus(attributes, context);
        }

        /// <summary>
        /// The untyped IBusinessObjectCreator members forward to the typed ones, so both paths
        /// follow the same load-or-null rule.
        /// </summary>
        BusinessObject IBusinessObjectCreator.Create(int id, Context context)
        {
            return Create(id, context);
        }

        BusinessObject IBusinessObjectCreator.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
