/*
 * Routes the static BindingOperations.CollectionRegistering event to listeners held weakly, so a
 * subscribing collection does not stay alive through that static event. One manager exists per
 * type. CurrentManager creates and registers it on first use. Listeners are added and removed with
 * a null source. WPF calls StartListening and StopListening as the listener list gains its first
 * entry and loses its last.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace OBVATO.Utilities
{
    internal class ThreadSafeObservableCollectionWeakEventManager: WeakEventManager
    {
        #region Private constructors
        /// <summary>
        /// Private, so CurrentManager is the only way to obtain an instance.
        /// </summary>
        private ThreadSafeObservableCollectionWeakEventManager() { }
        #endregion

        #region Public methods

        /// <summary>
        /// Add a listener to this Weak Event manager.
        /// </summary>
        /// <param name="handler">Listener.</param>
        public static void AddHandler(EventHandler<CollectionRegisteringEventArgs> handler)
        {
            if (handler == null)
                throw new ArgumentNullException("handler");

            // A null source marks a static event. The delegate's target is held weakly.
            CurrentManager.ProtectedAddHandler(null, handler);
        }

        /// <summary>
        /// Remove a listener to this Weak Event manager.
        /// </summary>
        /// <param name="handler">Listener.</param>
        public static void RemoveHandler(EventHandler<CollectionRegisteringEventArgs> handler)
        {
            if (handler == null)
                throw new ArgumentNullException("handler");

            CurrentManager.ProtectedRemoveHandler(null, handler);
        }

        #endregion

        /// <summary>
        /// Returns the manager registered for this type, creating and registering one if none
        /// exists yet.
        /// </summary>
        private static ThreadSafeObservableCollectionWeakEventManager CurrentManager
        {
            get
            {
                Type managerType = typeof(ThreadSafeObservableCollectionWeakEventManager);
                ThreadSafeObservableCollectionWeakEventManager manager = (ThreadSafeObservableCollectionWeakEventManager)GetCurrentManager(managerType);

                if (manager == null)
                {
                    manager = new ThreadSafeObservableCollectionWeakEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }

        /// <summary>
        /// A typed list, so listeners receive CollectionRegisteringEventArgs.
        /// </summary>
        protected override ListenerList NewListenerList()
        {
            return new ListenerList<CollectionRegisteringEventArgs>();
        }

        /// <summary>
        /// A fresh delegate can be removed later because delegates compare equal by target and
        /// method.
        /// </summary>
        protected override void StartListening(object source)
        {
            BindingOperations.CollectionRegistering += new EventHandler<CollectionRegisteringEventArgs>(OnSomeEvent);
        }

        protected override void StopListening(object source)
        {
            BindingOperations.CollectionRegistering -= new EventHandler<CollectionRegisteringEventArgs>(OnSomeEvent);
        }

        /// <summary>
        /// Forwards each registration to every live listener. Each collection's handler checks
        /// whether the registration is for itself.
        /// </summary>
        private void OnSomeEvent(object sender, CollectionRegisteringEventArgs e)
        {
            DeliverEvent(sender, e);
        }
    }
}
