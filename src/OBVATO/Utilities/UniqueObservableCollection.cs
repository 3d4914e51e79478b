/*
 * An observable collection whose own Add method skips any item already present.
 */
using System.Collections.ObjectModel;

namespace OBVATO.Utilities
{
    public class UniqueObservableCollection<T> : ObservableCollection<T>
    {
        public UniqueObservableCollection() : base()
        { }

        /// <summary>
        /// Add is hidden rather than overridden, so calls through a base-type or interface
        /// reference skip the duplicate check.
        /// </summary>
        public new void Add(T item)
        {
            if (!Contains(item))
                base.Add(item);
        }
    }
}
