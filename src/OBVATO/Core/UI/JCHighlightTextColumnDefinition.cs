/*
 * Defines a text column that carries a search string along with the name, binding path, filter
 * flags and converter it passes to the base as a ColumnType.Text column. The getter never returns
 * null, because a null backing value becomes an empty string on first read.
 */
using System.Windows.Data;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// This column definition activates highlighting in classification values
    /// </summary>
    public class JCHighlightTextColumnDefinition : JCColumnDefinition
    {
        private string m_SearchString;

        public JCHighlightTextColumnDefinition(string name, string bindingName, string searchString, bool canBeFiltered = false, bool isCustomFilter = false, IValueConverter converter = null, object converterParameter = null)
            : base(name, bindingName, ColumnType.Text, canBeFiltered, isCustomFilter, converter, converterParameter)
        {
            SearchString = searchString;
        }

        public string SearchString
        {
            get
            {
                if (m_SearchString == null)
                {
                    m_SearchString = string.Empty;
                }

                return m_SearchString;
            }
            set
            {
                // Assigning an equal value does nothing, and neither branch raises a change
                // notification.
                if (m_SearchString != value)
                {
                    m_SearchString = value;
                }
            }
        }
    }
}
