/*
 * Records that one corporation merged into another, with an optional date, and is read and saved
 * through DAMerge. Initialize sets up two lazy CorporationInfo references from the same creator
 * singleton, one keyed on CorporationId and one on MergedCorporationId, so neither corporation is
 * read until asked for. Both setters go through SetObjectProperty, and the date is kept as a
 * nullable attribute.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// A corporation merged into another on a date.
    /// </summary>
    public class Merge : BusinessObject
    {
        private LazyBusinessObject<CorporationInfo> m_Corporation;
        private LazyBusinessObject<CorporationInfo> m_MergedCorporation;

        public Merge(Context context = null) : base(context)
        {
        }

        public Merge(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Merge(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Corporation = new LazyBusinessObject<CorporationInfo>(Singleton<CorporationInfoCreator>.Instance, this, MergeAttributes.CorporationId, false, Context);
            // The two references differ only in their key attribute. Mixing the attributes up
            // would swap which side of the merge each property returns.
            m_MergedCorporation = new LazyBusinessObject<CorporationInfo>(Singleton<CorporationInfoCreator>.Instance, this, MergeAttributes.MergedCorporationId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAMerge(Context.Storage);
        }

        public CorporationInfo Corporation
        {
            get { return m_Corporation.Value; }
            set { SetObjectProperty(nameof(Corporation), m_Corporation, value); }
        }

        /// <summary>
        /// The corporation merged into this one.
        /// </summary>
        public CorporationInfo MergedCorporation
        {
            get { return m_MergedCorporation.Value; }
            set { SetObjectProperty(nameof(MergedCorporation), m_MergedCorporation, value); }
        }

        public DateTime? MergeDate
        {
            // The as-cast gives null when no date is stored. SetNullableAttribute lets null be
            // written back to clear the date.
            get { return Attributes[MergeAttributes.MergeDate] as DateTime?; }
            set { SetNullableAttribute(MergeAttributes.MergeDate, value); }
        }
    }
}
