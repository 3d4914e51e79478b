/*
 * Builds ActivityDefinition objects either by reading one by id or by wrapping given attributes,
 * and serves both the typed and the untyped creator interfaces; the cached creator calls it to
 * fill its entries.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ActivityDefinitionCreator : Singleton<ActivityDefinitionCreator>, IBusinessObjectCreator<ActivityDefinition>, IBusinessObjectCreator
    {
        /// <summary>
        /// The activity definition read by id; null when it cannot be read.
        /// </summary>
        public ActivityDefinition Create(int id, Context context)
        {
            ActivityDefinition item = new ActivityDefinition(id, context);
            // Any Load status other than Status.Success yields null, and that null is what the
            // cached creator receives.
            return item.Load() == Status.Success ? item : null;
        }

        public ActivityDefinition Create(JCAttributeCollection attributes, Context context)
        {
            // The definition is built from the given attributes alone, with no read.
            return new ActivityDefinition(attributes, context);
        }

        /// <summary>
        /// The untyped forms forward to the typed methods so both give the same object.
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
