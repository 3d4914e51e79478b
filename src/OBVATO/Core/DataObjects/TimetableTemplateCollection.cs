/*
 * Collection of TimetableTemplate business objects. The base collection builds each item through
 * the shared TimetableTemplateCreator. It reads and writes the items through a DATimetableTemplate
 * bound to the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Timetable templates.
    /// </summary>
    public class TimetableTemplateCollection : BusinessObjectCollection<TimetableTemplate>
    {
        public TimetableTemplateCollection(Context context = null) : base(context)
        {
        }

        public TimetableTemplateCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<TimetableTemplate> InstanceCreator
        {
            get { return Singleton<TimetableTemplateCreator>.Instance; }
        }

        /// <summary>
        /// Leaves every template as the creator made it, and copies nothing from a parent.
        /// </summary>
        protected override void InitializeInstance(TimetableTemplate instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // Each call returns a new data access object on the current storage.
            return new DATimetableTemplate(Context.Storage);
        }
    }
}
