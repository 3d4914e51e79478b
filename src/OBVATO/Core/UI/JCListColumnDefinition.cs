/*
 * Describes a list-type column. Both constructors pass ColumnType.List and the shared filter and
 * converter options to JCColumnDefinition. Each then sets one source for the list's items: either
 * a binding path name or a fixed IList.
 */
using System.Collections.Generic;

namespace OBVATO.Core.UI
{
    public class JCListColumnDefinition : JCColumnDefinition
    {
        public JCListColumnDefinition(string name, string bindingName, string itemsSourceBindingName, bool canBeFiltered = false, bool isCustomFilter = false, 
            System.Windows.Data.IValueConverter converter = null, object converterParameter = null) 
            : base(name, bindingName, JCColumnDefinition.ColumnType.List, canBeFiltered, isCustomFilter, converter, converterParameter)
        {
            // Items stays null with this constructor, and ItemsSourceBindingName stays null with
            // the other one.
            ItemsSourceBindingName = itemsSourceBindingName;
        }

        public JCListColumnDefinition(string name, string bindingName, System.Collections.IList items,  bool canBeFiltered = false, bool isCustomFilter = false,
            System.Windows.Data.IValueConverter converter = null, object converterParameter = null)
            : base(name, bindingName, JCColumnDefinition.ColumnType.List, canBeFiltered, isCustomFilter, converter, converterParameter)
        {
            Items = items;
        }

        public string ItemsSourceBindingName { get; set; }
        public System.Collections.IList Items { get; set; }
    }
}
