/*
 * Defines a grid column whose cells are chosen from a named string list. The constructor fixes the
 * column type as StringList and stores the list name and the binding list name.
 */
namespace OBVATO.Core.UI
{
    public class JCStringListColumnDefinition : JCColumnDefinition
    {
        public JCStringListColumnDefinition(string name, string bindingName, string listName, string bindingListName, bool canBeFiltered = false,
            bool isCustomFilter = false, System.Windows.Data.IValueConverter converter = null, object converterParameter = null)
            : base(name, bindingName, JCColumnDefinition.ColumnType.StringList, canBeFiltered, isCustomFilter, converter, converterParameter)
        {
            ListName = listName;
            BindingListName = bindingListName;
        }
        /// <summary>
        /// This is the name of the list the cell values are picked from, such as
        /// "moral_email_type".
        /// </summary>
        public string ListName { get;  set; }
        public string BindingListName { get;  set; }
    }
}
