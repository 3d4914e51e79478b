/*
 * Loads and holds ConflictStatus records, either on their own or under a parent object named with
 * its id attribute. The ConflictStatusCreator singleton builds each item, and a DAConflictStatus
 * bound to Context.Storage supplies the rows. InitializeInstance adds nothing to a new item.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ConflictStatusCollection : BusinessObjectCollection<ConflictStatus>
    {
        public ConflictStatusCollection(Context context = null) : base(context)
        {
        }

        public ConflictStatusCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ConflictStatus> InstanceCreator
        {
            get { return Singleton<ConflictStatusCreator>.Instance; }
        }

        protected override void InitializeInstance(ConflictStatus instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAConflictStatus(Context.Storage);
        }
    }
}
