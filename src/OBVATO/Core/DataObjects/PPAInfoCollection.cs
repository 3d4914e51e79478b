/*
 * Holds PPAInfo items read through the shared PPAInfoCreator and DAPPAInfo. When the collection
 * sits under a Matter, each item it reads is pointed at that same Matter object.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Pre-authorized payment plans.
    /// </summary>
    public class PPAInfoCollection : BusinessObjectCollection<PPAInfo>
    {
        public PPAInfoCollection(Context context = null) : base(context)
        {
        }

        public PPAInfoCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<PPAInfo> InstanceCreator
        {
            get { return Singleton<PPAInfoCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(PPAInfo instance)
        {
            // Under any other kind of parent, or with no parent, MatterRef is left unset.
            if (Parent is Matter)
                instance.MatterRef = (Matter)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // Each call returns a new data access object on the context's storage.
            return new DAPPAInfo(Context.Storage);
        }
    }
}
