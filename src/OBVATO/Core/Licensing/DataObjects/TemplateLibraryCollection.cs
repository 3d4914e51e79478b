/*
 * Serves TemplateLibrary objects to the collection base. It supplies the TemplateLibraryCreator
 * singleton that builds them, a DATemplateLibrary over the context's storage that reads and writes
 * them, and a tracker link for each instance.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Licensing.DataAccess;

namespace OBVATO.Core.Licensing.DataObjects
{
    public class TemplateLibraryCollection : BusinessObjectCollection<TemplateLibrary>
    {
        public TemplateLibraryCollection(Context context = null)
            : base(context)
        {
        }

        public TemplateLibraryCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<TemplateLibrary> InstanceCreator
        {
            get { return TemplateLibraryCreator.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // Each call creates a new DATemplateLibrary bound to the Storage of the collection's
            // Context.
            return new DATemplateLibrary(Context.Storage);
        }

        protected override void InitializeInstance(TemplateLibrary instance)
        {
            // A new item is tracked with the collection.
            instance.Tracker.ParentTracker = Tracker;
        }
    }
}
