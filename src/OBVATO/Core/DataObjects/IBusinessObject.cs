/*
 * Declares the lifecycle of a stored business object (load, save, delete, refresh, validate)
 * together with its change state, and for collections, adding objects and loading a page by
 * criteria while raising collection change notifications.
 */
using System;
using System.Collections.Specialized;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public interface IBusinessObject
    {
        Status Load();
        Status Save();
        Status Delete();
        
        bool IsValid();
        
        void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute);

        bool HasChanged { get; }

        bool IsDirty { get; set; }

        ChangeTracker Tracker { get; }

        Status Refresh();
    }

    public interface IBusinessObjectCollection : IBusinessObject, INotifyCollectionChanged
    {
        void Add(BusinessObject businessObject);
        /// <summary>
        /// The number of objects the collection holds.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Offset and limit are unsigned here, unlike the int pair of IBaseReport.Load.
        /// </summary>
        Status Load(ICriteria criteria, uint offset = 0, uint limit = 0);
    }
}
