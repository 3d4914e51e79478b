/*
 * Column definition fixed to the Phone column type with a JCPhoneConverter; name, binding, filter
 * flags and context go to the base.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    public class JCPhoneColumnDefinition : JCColumnDefinition
    {
        public JCPhoneColumnDefinition(string name, string bindingName, Context context, bool canBeFiltered = false, bool isCustomFilter = false)
            : base(name, bindingName, JCColumnDefinition.ColumnType.Phone, canBeFiltered, isCustomFilter, new JCPhoneConverter(), context)
        {}
    }
}
