/*
 * Defines a text column whose filtering options, converter and converter parameter all default to
 * off or null when omitted.
 */
using System.Windows.Data;

namespace OBVATO.Core.UI
{
    public class JCTextColumnDefinition : JCColumnDefinition
    {
        public JCTextColumnDefinition(string name, string bindingName, bool canBeFiltered = false, bool isCustomFilter = false,
            System.Windows.Data.IValueConverter converter = null, object converterParameter = null)
            : base(name, bindingName, ColumnType.Text, canBeFiltered, isCustomFilter, converter, converterParameter)
        {
        }

    }
}
