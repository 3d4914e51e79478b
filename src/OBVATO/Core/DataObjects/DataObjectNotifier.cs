/*
 * Provides one application-wide DataObjectChanged event on the singleton instance. Producers raise
 * it through the static RaiseDataObjectChanged, and listeners subscribe and unsubscribe through
 * JCWeakEventManager instead of attaching to the event directly.
 */
using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// JCWeakEventManager requires a singleton class that generates events, so this class wraps those events.
    /// </summary>
    public class DataObjectNotifier : OBVATO.Utilities.Singleton<DataObjectNotifier>
    {
        public event EventHandler<DataObjectChangedEventArgs> DataObjectChanged;
        
        public static void RaiseDataObjectChanged(Object sender, DataObjectChangedEventArgs e)
        {
            // The delegate is copied to a local, so a handler removed on another thread after the
            // null check cannot leave a null delegate to invoke.
            EventHandler<DataObjectChangedEventArgs> temp = OBVATO.Utilities.Singleton<DataObjectNotifier>.Instance.DataObjectChanged;

            if(temp != null)
            {
                temp(sender, e);
            }
        }

        public static void AddHandler(EventHandler<DataObjectChangedEventArgs> e)
        {
            // The event is found by the name "DataObjectChanged", so renaming the event also
            // requires changing this string.
            JCWeakEventManager.AddHandler<DataObjectChangedEventArgs>(OBVATO.Utilities.Singleton<DataObjectNotifier>.Instance, "DataObjectChanged", e);
        }

        public static void RemoveHandler(EventHandler<DataObjectChangedEventArgs> e)
        {
            JCWeakEventManager.RemoveHandler<DataObjectChangedEventArgs>(OBVATO.Utilities.Singleton<DataObjectNotifier>.Instance, "DataObjectChanged", e);
        }

    }

    /// <summary>
    /// Event to be fired when a DataObject has been changed
    /// </summary>
    public class DataObjectChangedEventArgs : EventArgs
    {
        public DataObjectChangedEventArgs(BusinessObject data, bool isNew)
        {
            Data = data;
            IsNew = isNew;
            
        }

        /// <summary>
        /// Both values are fixed in the constructor, and the private setters stop handlers from
        /// changing them.
        /// </summary>
        public BusinessObject Data { get; private set; }
        public bool IsNew { get; private set; }
    }
}
