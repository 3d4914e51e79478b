using System;
using System.ComponentModel;

namespace OBVATO.Utilities
{
    /// <summary>
    /// Listens to the PropertyChanged event of an object without keeping the listener alive
    /// (WPF's PropertyChangedEventManager, for every property): a view model that follows its data
    /// object can be collected while the data object lives on.
    /// </summary>
    public static class JCWeakEventManager
    {
        public static void AddHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler)
        {
            PropertyChangedEventManager.AddHandler(source, handler, string.Empty);
        }

        public static void RemoveHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler)
        {
            PropertyChangedEventManager.RemoveHandler(source, handler, string.Empty);
        }
    }
}
