/*
 * Places one tax in one tax group at a rank: the row holds the group id, the tax id and the rank.
 * Group and tax are read lazily through TaxGroupCreator and TaxCreator. Changing either id drops
 * the loaded object, so the next read follows the new id. As an IRankableObject, its order among
 * the group's taxes is the Rank value.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A tax of a tax group, ranked among the group's taxes.
    /// </summary>
    public class TaxGroupItem : BusinessObject, IRankableObject
    {
        private LazyBusinessObject<TaxGroup> m_TaxGroup;
        private LazyBusinessObject<Tax> m_Tax;

        public TaxGroupItem(Context context = null) : base(context)
        {
        }

        public TaxGroupItem(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public TaxGroupItem(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_TaxGroup = new LazyBusinessObject<TaxGroup>(Singleton<TaxGroupCreator>.Instance, this, TaxGroupItemAttributes.TaxGroupId, false, Context);
            m_Tax = new LazyBusinessObject<Tax>(Singleton<TaxCreator>.Instance, this, TaxGroupItemAttributes.TaxId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DATaxGroupItem(Context.Storage);
        }

        public int TaxGroupId
        {
            get { return Convert.ToInt32(Attributes[TaxGroupItemAttributes.TaxGroupId]); }
            set
            {
                // Only a real change resets the group; setting the same id keeps the loaded group
                // and raises no notice for TaxGroup.
                if (SetAttribute(TaxGroupItemAttributes.TaxGroupId, value))
                {
                    m_TaxGroup.Reset();
                    NotifyPropertyChanged(nameof(TaxGroup));
                }
            }
        }

        public TaxGroup TaxGroup
        {
            get { return m_TaxGroup.Value; }
            set { SetObjectProperty(nameof(TaxGroup), m_TaxGroup, value); }
        }

        public int TaxId
        {
            get { return Convert.ToInt32(Attributes[TaxGroupItemAttributes.TaxId]); }
            set
            {
                if (SetAttribute(TaxGroupItemAttributes.TaxId, value))
                {
                    // A new tax id drops the loaded tax, so Tax reads the tax for that id.
                    m_Tax.Reset();
                    NotifyPropertyChanged(nameof(Tax));
                }
            }
        }

        public Tax Tax
        {
            get { return m_Tax.Value; }
            set { SetObjectProperty(nameof(Tax), m_Tax, value); }
        }

        public int Rank
        {
            // Rank is stored under the shared RankAttributes key rather than a
            // TaxGroupItemAttributes one; an unset rank reads as 0.
            get { return Convert.ToInt32(Attributes[RankAttributes.Rank]); }
            set { SetAttribute(RankAttributes.Rank, value); }
        }
    }
}
