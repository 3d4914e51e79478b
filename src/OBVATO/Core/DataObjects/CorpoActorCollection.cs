/*
 * Loads and holds CorpoActor items, on their own or as children of a parent object. The
 * CorpoActorCreator singleton builds each item, and DACorpoActor reads the rows through
 * Context.Storage. InitializeInstance hands each item its parent when that parent is a
 * CorporationInfo.
 */
using System;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class CorpoActorCollection : BusinessObjectCollection<CorpoActor>
    {
        public CorpoActorCollection(Context context = null) : base(context)
        {
        }

        public CorpoActorCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<CorpoActor> InstanceCreator
        {
            get { return Singleton<CorpoActorCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(CorpoActor instance)
        {
            // With any other parent, or with none, Corporate is not touched here.
            if (Parent is CorporationInfo)
                instance.Corporate = (CorporationInfo)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DACorpoActor(Context.Storage);
        }
    }
}
