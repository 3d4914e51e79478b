using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A kind of identification number (a company's registration number, a social insurance
    /// number...) for the objects of one class; its description is an entry of the id number type
    /// list.
    /// </summary>
    public class IdNumberDescriptor : BusinessObject
    {
        private LocalizableString m_Description;

        public IdNumberDescriptor(Context context = null) : base(context)
        {
        }

        public IdNumberDescriptor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public IdNumberDescriptor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIdNumberDescriptor(Context.Storage);
        }

        public override string ToString()
        {
            return Description?.Value ?? string.Empty;
        }

        public LocalizableString Description
        {
            get
            {
                if (m_Description == null && Attributes[IdNumberDescriptorAttributes.Description] != null)
                    m_Description = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.IdNumberType, Convert.ToInt32(Attributes[IdNumberDescriptorAttributes.Description]), Context);
                return m_Description;
            }
            set { SetAttribute(IdNumberDescriptorAttributes.Description, value, ref m_Description); }
        }

        /// <summary>
        /// The class of the objects that hold numbers of this kind.
        /// </summary>
        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[IdNumberDescriptorAttributes.ObjectClassId]); }
            set { SetAttribute(IdNumberDescriptorAttributes.ObjectClassId, value); }
        }

        public int SystemId
        {
            get { return Convert.ToInt32(Attributes[IdNumberDescriptorAttributes.SystemId]); }
            set { SetAttribute(IdNumberDescriptorAttributes.SystemId, value); }
        }

        public bool IsActive
        {
            get { return Attributes[IdNumberDescriptorAttributes.IsActive] == null || Convert.ToBoolean(Attributes[IdNumberDescriptorAttributes.IsActive]); }
            set { SetAttribute(IdNumberDescriptorAttributes.IsActive, value); }
        }

        /// <summary>
        /// An object may hold several numbers of this kind.
        /// </summary>
        public bool CanHaveMultipleNumber
        {
            get { return Convert.ToBoolean(Attributes[IdNumberDescriptorAttributes.CanHaveMultipleNumber]); }
            set { SetAttribute(IdNumberDescriptorAttributes.CanHaveMultipleNumber, value); }
        }

        /// <summary>
        /// The feature that the numbers of this kind are confidential to, when they are.
        /// </summary>
        public int? ConfidentialFeatureId
        {
            get { return Attributes[IdNumberDescriptorAttributes.ConfidentialFeatureId] as int?; }
            set { SetNullableAttribute(IdNumberDescriptorAttributes.ConfidentialFeatureId, value); }
        }

        /// <summary>
        /// The numbers of this kind are confidential: they are shown only with the confidential
        /// id number feature.
        /// </summary>
        public bool IsConfidential()
        {
            return ConfidentialFeatureId.HasValue;
        }

        /// <summary>
        /// Makes the numbers of this kind confidential (to the confidential id number feature) or
        /// not.
        /// </summary>
        public void SetIsConfidential(bool isConfidential)
        {
            ConfidentialFeatureId = isConfidential ? OBVATO.Classes.FeatureIds.ConfidentialIdNumber : (int?)null;
        }
    }
}
