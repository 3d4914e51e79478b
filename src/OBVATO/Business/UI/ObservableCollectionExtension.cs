using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Adds a sequence to an observable collection, as the main report views fill the views they
    /// offer (ExternalViews.AddRange(viewTypes)).
    /// </summary>
    public static class ObservableCollectionExtension
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
                collection.Add(item);
        }
    }
}
