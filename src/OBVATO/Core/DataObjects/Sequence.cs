using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The last value given by a sequence definition for one discriminator ("" when the sequence
    /// is shared; a client number for a sequence kept per client).
    /// </summary>
    public class Sequence : BusinessObject
    {
        public Sequence(Context context = null) : base(context)
        {
        }

        public Sequence(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Sequence(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DASequence(Context.Storage);
        }

        public int DefinitionId
        {
            get { return Convert.ToInt32(Attributes[SequenceAttributes.DefinitionId]); }
            set { SetAttribute(SequenceAttributes.DefinitionId, value); }
        }

        public string Discriminator
        {
            get { return Attributes[SequenceAttributes.Discriminator] as string; }
            set { SetAttribute(SequenceAttributes.Discriminator, value); }
        }

        /// <summary>
        /// The last value given (0 before the first).
        /// </summary>
        public int CurrentValue
        {
            get { return Convert.ToInt32(Attributes[SequenceAttributes.CurrentValue]); }
            set { SetAttribute(SequenceAttributes.CurrentValue, value); }
        }
    }
}
