/*
 * Contract for a disposable collection model that carries left and right toolbar items and raises
 * events for selection, additions, removals, filter changes, property changes, collection changes
 * and item modification. It can also save its pivot settings.
 */
using System;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    public interface ICollectionModel : IJCToolbarMenu, IDisposable
    {
        event ItemsSelectionChangedHandler ItemsSelectionChanged;
        event ItemAddedEventHandler ItemAdded;
        event ItemRemovedHandler ItemRemoved;
        event EventHandler FilterChanged;
        event System.ComponentModel.PropertyChangedEventHandler CollectionPropertyChanged;
        event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;
        event CollectionItemModifiedEventHandler CollectionItemModified;

        void SavePivotSettings();
    }
}
