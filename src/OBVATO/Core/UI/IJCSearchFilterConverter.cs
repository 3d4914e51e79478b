/*
 * Value converter that can also build a search string from a value and an id.
 */
using System.Windows.Data;

namespace OBVATO.Core.UI
{
    public interface IJCSearchFilterConverter : IValueConverter
    {
        string BuildSearchString(object value, object id);
    }
}
