/*
 * Contract for a named, keyed filter that tests items, reports whether it is set, and can be
 * cleaned. It also builds custom filters asynchronously and raises FilterChanged.
 */
using System.Threading.Tasks;

namespace OBVATO.Core.UI
{
    public interface IJCFilter
    {
        string Name { get; set; }
        string Key { get; }

        string GetCurrentCultureName();
        string SelectedValues { get; set; }


        bool IsSet();
        bool Filter(object item);
        void Clean();
        Task BuildCustomFilters(System.Collections.IEnumerable l);
        event System.EventHandler FilterChanged;
    }
}
