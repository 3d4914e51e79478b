/*
 * Loads sequence definitions through DASequenceDef, each built by SequenceDefCreator. They can be
 * loaded on their own or tied to a parent object through the given parent id attribute, and the
 * assign-tracker flag is passed to the base collection as given.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class SequenceDefCollection : BusinessObjectCollection<SequenceDef>
    {
        public SequenceDefCollection(Context context = null) : base(context)
        {
        }

        public SequenceDefCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<SequenceDef> InstanceCreator
        {
            get { return Singleton<SequenceDefCreator>.Instance; }
        }

        /// <summary>
        /// An item read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(SequenceDef instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DASequenceDef(Context.Storage);
        }
    }
}
