// Stand-in for WPF's System.Windows.Data.BindingOperations (PresentationFramework), for test runs under Mono.
using System;
using System.Collections;
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Data
{
    /// <summary>
    /// Raised when a view starts to observe a collection; no view ever does without WPF.
    /// </summary>
    public class CollectionRegisteringEventArgs : EventArgs
    {
        public CollectionRegisteringEventArgs(IEnumerable collection, object parent = null)
        {
            Collection = collection;
            Parent = parent;
        }

        public IEnumerable Collection { get; }

        public object Parent { get; }
    }

    public static class BindingOperations
    {
        /// <summary>
        /// Without WPF no view registers a collection, so this event is never raised.
        /// </summary>
        public static event EventHandler<CollectionRegisteringEventArgs> CollectionRegistering
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Without WPF no view reads a collection from another thread: nothing to synchronise.
        /// </summary>
        public static void EnableCollectionSynchronization(IEnumerable collection, object lockObject)
        {
        }
    }
}
