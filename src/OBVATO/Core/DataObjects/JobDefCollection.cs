/*
 * Connects JobDef to the generic BusinessObjectCollection: items come from the JobDefCreator
 * singleton and are read through a DAJobDef on the context's storage. Either constructor only
 * forwards its arguments, and InitializeInstance leaves each item as the creator built it.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JobDefCollection : BusinessObjectCollection<JobDef>
    {
        public JobDefCollection(Context context = null) : base(context)
        {
        }

        public JobDefCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<JobDef> InstanceCreator
        {
            get { return Singleton<JobDefCreator>.Instance; }
        }

        protected override void InitializeInstance(JobDef instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAJobDef(Context.Storage);
        }
    }
}
