/*
 * Builds FormItemCondition objects, either read from storage by id or wrapped around attributes
 * already in hand, through one shared instance.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FormItemConditionCreator : Singleton<FormItemConditionCreator>, IBusinessObjectCreator<FormItemCondition>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public FormItemCondition Create(int id, Context context)
        {
            FormItemCondition item = new FormItemCondition(id, context);
            // Any Load status other than Success gives null, so callers check for null.
            return item.Load() == Status.Success ? item : null;
        }

        public FormItemCondition Create(JCAttributeCollection attributes, Context context)
        {
            // Nothing is read here; the attributes are used as given.
            return new FormItemCondition(attributes, context);
        }
    }
}
