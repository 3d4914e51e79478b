/*
 * Stores another name of one corporation, held by CorporationId, with an optional jurisdiction
 * held by JurisdictionId; it is read and saved through DAOtherName. Initialize sets up lazy
 * references to the corporation and the jurisdiction, plus a lazy collection of classification
 * item links, so none is read before use. Each id setter drops the matching cached object and
 * reports the object property as changed, which keeps id and object in step. The object setters go
 * through SetObjectProperty. Type is stored as a number and turned, on first read, into a
 * localizable string of the other name type list.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// Another name of a corporation for a period (its type is a string of the other_name_type
    /// list), registered in a jurisdiction (an item of its classification).
    /// </summary>
    public class OtherName : LifetimeBusinessObject
    {
        private LazyBusinessObject<CorporationInfo> m_Corporation;
        private LazyBusinessObject<ClassificationItem> m_Jurisdiction;
        /// <summary>
        /// The link collection is created by CreateLazyDependency, keyed on the ObjectId attribute
        /// of the link rows, and is read only when Classifications is first used.
        /// </summary>
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;
        /// <summary>
        /// Caches the localized type: the Type getter fills it on first read, and the setter hands
        /// it to SetAttribute by reference.
        /// </summary>
        private LocalizableString m_Type;

        public OtherName(Context context = null) : base(context)
        {
        }

        public OtherName(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public OtherName(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Corporation = new LazyBusinessObject<CorporationInfo>(Singleton<CorporationInfoCreator>.Instance, this, OtherNameAttributes.CorporationId, false, Context);
            m_Jurisdiction = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, OtherNameAttributes.JurisdictionId, false, Context);
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAOtherName(Context.Storage);
        }

        public override string ToString()
        {
            // A name that was never set shows as an empty string rather than null.
            return Name ?? string.Empty;
        }

        public int CorporationId
        {
            // Convert.ToInt32 of a missing attribute gives 0, so a name not yet tied to a
            // corporation reads as CorporationId 0.
            get { return Convert.ToInt32(Attributes[OtherNameAttributes.CorporationId]); }
            set
            {
                // The cached corporation is dropped only when SetAttribute reports a change, so
                // the next read of Corporation follows the new id.
                if (SetAttribute(OtherNameAttributes.CorporationId, value))
                {
                    m_Corporation.Reset();
                    NotifyPropertyChanged(nameof(Corporation));
                }
            }
        }

        public CorporationInfo Corporation
        {
            get { return m_Corporation.Value; }
            set { SetObjectProperty(nameof(Corporation), m_Corporation, value); }
        }

        public string Name
        {
            get { return Attributes[OtherNameAttributes.Name] as string; }
            set { SetAttribute(OtherNameAttributes.Name, value); }
        }

        public LocalizableString Type
        {
            get
            {
                // The string is looked up once and then served from the cache. While the attribute
                // is null, the getter returns null and checks again on each call. For example, a
                // stored 3 is looked up as entry 3 of the OtherNameType list.
                if (m_Type == null && Attributes[OtherNameAttributes.Type] != null)
                    m_Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.OtherNameType, Convert.ToInt32(Attributes[OtherNameAttributes.Type]), Context);
                return m_Type;
            }
            // The cache field is handed to SetAttribute by reference together with the attribute,
            // so the setter works on the cached string as well.
            set { SetAttribute(OtherNameAttributes.Type, value, ref m_Type); }
        }

        public string ReferenceNumber
        {
            get { return Attributes[OtherNameAttributes.ReferenceNumber] as string; }
            set { SetAttribute(OtherNameAttributes.ReferenceNumber, value); }
        }

        public int? JurisdictionId
        {
            // A missing jurisdiction reads as null, not 0, so callers can tell an unset
            // jurisdiction from an id.
            get { return Attributes[OtherNameAttributes.JurisdictionId] == null ? (int?)null : Convert.ToInt32(Attributes[OtherNameAttributes.JurisdictionId]); }
            set
            {
                // SetNullableAttribute lets null be stored to clear the jurisdiction. When it
                // reports a change, the cached item is dropped and Jurisdiction is reported as
                // changed.
                if (SetNullableAttribute(OtherNameAttributes.JurisdictionId, value))
                {
                    m_Jurisdiction.Reset();
                    NotifyPropertyChanged(nameof(Jurisdiction));
                }
            }
        }

        public ClassificationItem Jurisdiction
        {
            get { return m_Jurisdiction.Value; }
            set { SetObjectProperty(nameof(Jurisdiction), m_Jurisdiction, value); }
        }

        /// <summary>
        /// The classification items linked to the name (the jurisdiction, before schema 1.22).
        /// </summary>
        public ClassificationItemLinkCollection Classifications
        {
            // The property has no setter; links are changed through the returned collection.
            get { return m_Classifications.Value; }
        }
    }
}
