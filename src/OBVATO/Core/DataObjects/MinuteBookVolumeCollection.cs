/*
 * Holds MinuteBookVolume items, either standing alone or under a parent object. The base
 * collection makes each item through the shared MinuteBookVolumeCreator and reaches storage
 * through the object that CreateDAInstance returns.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class MinuteBookVolumeCollection : BusinessObjectCollection<MinuteBookVolume>
    {
        public MinuteBookVolumeCollection(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// parentIdAttribute names the item attribute that holds the parent's id;
        /// assignParentTracker is passed to the base unchanged.
        /// </summary>
        public MinuteBookVolumeCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<MinuteBookVolume> InstanceCreator
        {
            get { return Singleton<MinuteBookVolumeCreator>.Instance; }
        }

        /// <summary>
        /// An item read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(MinuteBookVolume instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // Each call returns a new data access object bound to the storage of this collection's
            // context.
            return new DAMinuteBookVolume(Context.Storage);
        }
    }
}
