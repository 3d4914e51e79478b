/*
 * Defines a numbering sequence by its name, first value, step and office, and hands out values
 * through Sequence counters stored per discriminator. NextValue looks up the one counter for this
 * definition and discriminator and derives the next value from it. By default it writes that value
 * back, so the next call moves on. The office is read lazily from InfoBureauId through
 * InfoBureauCreator.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A numbering sequence of an office, named in number expressions ({SequenceFacture:5}): the
    /// first value it gives and the step between two values. Its values are kept by its sequences
    /// (one for each discriminator, e.g. a client number).
    /// </summary>
    public class SequenceDef : BusinessObject
    {
        private LazyBusinessObject<InfoBureau> m_InfoBureauRef;

        public SequenceDef(Context context = null) : base(context)
        {
        }

        public SequenceDef(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public SequenceDef(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_InfoBureauRef = new LazyBusinessObject<InfoBureau>(Singleton<InfoBureauCreator>.Instance, this, SequenceDefAttributes.InfoBureauId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DASequenceDef(Context.Storage);
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        /// <summary>
        /// Gives the next value of the sequence of the discriminator ("" for the sequence shared by
        /// all) and keeps it as its current value: the initial value first, then the current value
        /// plus the increment.
        /// </summary>
        public int NextValue(string discriminator, bool consume = true)
        {
            // A null discriminator is treated as the empty one, so both reach the same shared
            // counter and a saved counter never holds null.
            discriminator = discriminator ?? string.Empty;
            SequenceCollection sequences = new SequenceCollection(Context);
            Sequence sequence = null;
            // A definition not yet saved has no counters to find, so it always gets the initial
            // value.
            if (!IsNew)
            {
                OBVATO.Core.Filter.Criteria criteria = new OBVATO.Core.Filter.Criteria();
                criteria.Add(new OBVATO.Core.Filter.Criterion(BaseEntity.Sequence, SequenceAttributes.DefinitionId, Id), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
                criteria.Add(new OBVATO.Core.Filter.Criterion(BaseEntity.Sequence, SequenceAttributes.Discriminator, discriminator), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
                // A failed load or no match leaves sequence null; when several counters match, the
                // first one read is used.
                if (sequences.Load(criteria) == Status.Success && sequences.Count > 0)
                    sequence = sequences[0];
            }

            // A counter whose current value is 0 counts as unused. Example with initial 1000 and
            // step 5: no counter gives 1000, and a counter at 1000 gives 1005.
            int value = sequence == null || sequence.CurrentValue == 0 ? InitialValue : sequence.CurrentValue + IncrementValue;
            // With consume false the value is only previewed: nothing is created or saved, so the
            // next call returns the same value unless the counter changed meanwhile.
            if (consume)
            {
                // The first consumed value creates the counter for this definition and
                // discriminator.
                if (sequence == null)
                    sequence = new Sequence(Context) { DefinitionId = Id, Discriminator = discriminator };
                sequence.CurrentValue = value;
                sequence.Save();
            }
            return value;
        }

        public string Name
        {
            get { return Attributes[SequenceDefAttributes.Name] as string; }
            set { SetAttribute(SequenceDefAttributes.Name, value); }
        }

        public int InitialValue
        {
            get { return Convert.ToInt32(Attributes[SequenceDefAttributes.InitialValue]); }
            set { SetAttribute(SequenceDefAttributes.InitialValue, value); }
        }

        public int IncrementValue
        {
            get { return Convert.ToInt32(Attributes[SequenceDefAttributes.IncrementValue]); }
            set { SetAttribute(SequenceDefAttributes.IncrementValue, value); }
        }

        public bool IsValueEditable
        {
            get { return Convert.ToBoolean(Attributes[SequenceDefAttributes.IsValueEditable]); }
            set { SetAttribute(SequenceDefAttributes.IsValueEditable, value); }
        }

        public int InfoBureauId
        {
            get { return Convert.ToInt32(Attributes[SequenceDefAttributes.InfoBureauId]); }
            set
            {
                if (SetAttribute(SequenceDefAttributes.InfoBureauId, value))
                {
                    // A changed office id drops the loaded office, so InfoBureauRef reads the new
                    // one.
                    m_InfoBureauRef.Reset();
                    NotifyPropertyChanged(nameof(InfoBureauRef));
                }
            }
        }

        public InfoBureau InfoBureauRef
        {
            get { return m_InfoBureauRef.Value; }
            set { SetObjectProperty(nameof(InfoBureauRef), m_InfoBureauRef, value); }
        }
    }
}
