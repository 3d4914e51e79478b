/*
 * Stores one identification value for an object of any class, found by ObjectClassId and ObjectId.
 * Its kind comes from a descriptor and it can carry an issuing jurisdiction and a validity window.
 * The descriptor and the jurisdiction item are held as lazy objects built in Initialize and keyed
 * on DescriptorId and JurisdictionId, so the ids are the stored values and the objects are read
 * from them on first access. Reads and writes go through DAIdNumber on the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An identification number of an object of any class (ObjectClassId, ObjectId), of the kind
    /// its descriptor tells.
    /// </summary>
    public class IdNumber : BusinessObject
    {
        /// <summary>
        /// Filled on the first read of Descriptor from DescriptorId; the DescriptorId setter calls
        /// Reset on it so the next read loads the descriptor of the new id.
        /// </summary>
        private LazyBusinessObject<IdNumberDescriptor> m_Descriptor;
        private LazyBusinessObject<ClassificationItem> m_JurisdictionRef;

        public IdNumber(Context context = null) : base(context)
        {
        }

        public IdNumber(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public IdNumber(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new number of that kind.
        /// </summary>
        public IdNumber(IdNumberDescriptor descriptor, Context context = null) : base(context ?? descriptor?.Context)
        {
            // The base gets the caller's context first, else the descriptor's; with no context and
            // a null descriptor it gets null. The descriptor is assigned through the property
            // setter, the same path any later assignment takes.
            Descriptor = descriptor;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Both holders name the id attribute they follow and the context they load in; the
            // false flag is passed as given.
            m_Descriptor = new LazyBusinessObject<IdNumberDescriptor>(Singleton<IdNumberDescriptorCreator>.Instance, this, IdNumberAttributes.DescriptorId, false, Context);
            m_JurisdictionRef = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, IdNumberAttributes.JurisdictionId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIdNumber(Context.Storage);
        }

        public override string ToString()
        {
            return Value ?? string.Empty;
        }

        public int DescriptorId
        {
            // Convert.ToInt32 of an absent value gives 0, so a number without a descriptor reads
            // DescriptorId 0.
            get { return Convert.ToInt32(Attributes[IdNumberAttributes.DescriptorId]); }
            set
            {
                // SetAttribute reports whether the value changed. Only then is the cached
                // descriptor dropped and Descriptor listeners notified; setting the same id keeps
                // the loaded object.
                if (SetAttribute(IdNumberAttributes.DescriptorId, value))
                {
                    m_Descriptor.Reset();
                    NotifyPropertyChanged(nameof(Descriptor));
                }
            }
        }

        public IdNumberDescriptor Descriptor
        {
            get { return m_Descriptor.Value; }
            set { SetObjectProperty(nameof(Descriptor), m_Descriptor, value); }
        }

        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[IdNumberAttributes.ObjectClassId]); }
            set { SetAttribute(IdNumberAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[IdNumberAttributes.ObjectId]); }
            set { SetAttribute(IdNumberAttributes.ObjectId, value); }
        }

        public string Value
        {
            get { return Attributes[IdNumberAttributes.Value] as string; }
            set { SetAttribute(IdNumberAttributes.Value, value); }
        }

        /// <summary>
        /// The jurisdiction that gave the number, when it matters.
        /// </summary>
        public int? JurisdictionId
        {
            // The "as int?" read gives null both when no jurisdiction is set and when the stored
            // value is not a boxed int.
            get { return Attributes[IdNumberAttributes.JurisdictionId] as int?; }
            set { SetNullableAttribute(IdNumberAttributes.JurisdictionId, value); }
        }

        /// <summary>
        /// The jurisdiction item (JurisdictionId).
        /// </summary>
        public ClassificationItem JurisdictionRef
        {
            get { return m_JurisdictionRef.Value; }
            set { SetObjectProperty(nameof(JurisdictionRef), m_JurisdictionRef, value); }
        }

        /// <summary>
        /// The number is valid from Start to End (either may be open).
        /// </summary>
        public DateTime? Start
        {
            get { return Attributes[IdNumberAttributes.Start] as DateTime?; }
            set { SetNullableAttribute(IdNumberAttributes.Start, value); }
        }

        public DateTime? End
        {
            get { return Attributes[IdNumberAttributes.End] as DateTime?; }
            set { SetNullableAttribute(IdNumberAttributes.End, value); }
        }
    }
}
