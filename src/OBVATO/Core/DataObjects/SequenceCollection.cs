/*
 * Loads the stored counters of sequence definitions, one per discriminator, built by
 * SequenceCreator and read through DASequence; SequenceDef.NextValue uses it without a parent to
 * find one counter by definition id and discriminator.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class SequenceCollection : BusinessObjectCollection<Sequence>
    {
        public SequenceCollection(Context context = null) : base(context)
        {
        }

        public SequenceCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Sequence> InstanceCreator
        {
            get { return Singleton<SequenceCreator>.Instance; }
        }

        /// <summary>
        /// A sequence read under its definition belongs to it.
        /// </summary>
        protected override void InitializeInstance(Sequence instance)
        {
            // Any other parent, or none as in NextValue, leaves DefinitionId as read; only a
            // SequenceDef parent has the id a counter refers to.
            if (Parent is SequenceDef)
                instance.DefinitionId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DASequence(Context.Storage);
        }
    }
}
