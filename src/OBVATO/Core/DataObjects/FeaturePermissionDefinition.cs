using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A feature that roles may be given permissions on: its FeatureId (negative for the built-in
    /// features, from BTRole.c_FirstCustomFeatureId for those made for a custom classification
    /// item), the group it is listed under (ParentId, a feature id), the licence it needs, and the
    /// actions it offers (AvailableFlags, FeaturePermissionAvailability bits). Its label is the
    /// entry of the list "permission_def_desc" whose SystemId is the FeatureId.
    /// </summary>
    public class FeaturePermissionDefinition : BusinessObject
    {
        /// <summary>The list that holds the labels of the features and of their groups.</summary>
        public const string c_DescriptionListType = "permission_def_desc";

        private LocalizableString m_LocalizableDescription;
        private LocalizableString m_ParentLocalizableDescription;

        public FeaturePermissionDefinition(Context context = null) : base(context)
        {
        }

        public FeaturePermissionDefinition(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public FeaturePermissionDefinition(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAFeaturePermissionDefinition(Context.Storage);
        }

        public override string ToString()
        {
            return Description;
        }

        public int FeatureId
        {
            get { return Convert.ToInt32(Attributes[FeaturePermissionDefinitionAttributes.FeatureId]); }
            set
            {
                if (SetAttribute(FeaturePermissionDefinitionAttributes.FeatureId, value))
                    m_LocalizableDescription = null;
            }
        }

        /// <summary>
        /// The feature id of the group the feature is listed under (e.g. -818, the matter types).
        /// </summary>
        public int ParentId
        {
            get { return Convert.ToInt32(Attributes[FeaturePermissionDefinitionAttributes.ParentId]); }
            set
            {
                if (SetAttribute(FeaturePermissionDefinitionAttributes.ParentId, value))
                    m_ParentLocalizableDescription = null;
            }
        }

        /// <summary>
        /// The licence code the feature needs (its allowed count comes from the licence); empty
        /// when none.
        /// </summary>
        public string License
        {
            get { return Attributes[FeaturePermissionDefinitionAttributes.License] as string; }
            set { SetAttribute(FeaturePermissionDefinitionAttributes.License, value); }
        }

        /// <summary>
        /// The actions that can be allowed on the feature (FeaturePermissionAvailability bits: 1
        /// read, 2 write, 4 add, 8 delete); 0 hides the feature from the permission screens.
        /// </summary>
        public int AvailableFlags
        {
            get { return Convert.ToInt32(Attributes[FeaturePermissionDefinitionAttributes.AvailableFlags] ?? 0); }
            set { SetAttribute(FeaturePermissionDefinitionAttributes.AvailableFlags, value); }
        }

        /// <summary>
        /// The class of the object the feature was made for (a custom classification item), else 0.
        /// </summary>
        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[FeaturePermissionDefinitionAttributes.ObjectClassId] ?? 0); }
            set { SetAttribute(FeaturePermissionDefinitionAttributes.ObjectClassId, value); }
        }

        /// <summary>
        /// The id of the object the feature was made for, else 0.
        /// </summary>
        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[FeaturePermissionDefinitionAttributes.ObjectId] ?? 0); }
            set { SetAttribute(FeaturePermissionDefinitionAttributes.ObjectId, value); }
        }

        /// <summary>
        /// The built-in feature a custom one was derived from (its permissions were copied from it).
        /// </summary>
        public int ParentFeatureId
        {
            get { return Convert.ToInt32(Attributes[FeaturePermissionDefinitionAttributes.ParentFeatureId] ?? 0); }
            set { SetAttribute(FeaturePermissionDefinitionAttributes.ParentFeatureId, value); }
        }

        /// <summary>
        /// The label of the feature: the entry of "permission_def_desc" whose SystemId is the
        /// FeatureId (null when the list has none).
        /// </summary>
        public LocalizableString LocalizableDescription
        {
            get
            {
                if (m_LocalizableDescription == null)
                    m_LocalizableDescription = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(c_DescriptionListType, FeatureId, Context, true);
                return m_LocalizableDescription;
            }
        }

        /// <summary>
        /// Gives the label just created for the feature (its SystemId is the FeatureId).
        /// </summary>
        public void setLocalizableDescription(LocalizableString description)
        {
            m_LocalizableDescription = description;
            NotifyPropertyChanged(nameof(LocalizableDescription));
            NotifyPropertyChanged(nameof(Description));
        }

        /// <summary>
        /// The label of the feature in the current language.
        /// </summary>
        public string Description
        {
            get { return LocalizableDescription?.Value ?? string.Empty; }
        }

        /// <summary>
        /// The label of the group the feature is listed under, in the current language.
        /// </summary>
        public string ParentDescription
        {
            get
            {
                if (m_ParentLocalizableDescription == null && ParentId != 0)
                    m_ParentLocalizableDescription = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(c_DescriptionListType, ParentId, Context, true);
                return m_ParentLocalizableDescription?.Value ?? string.Empty;
            }
        }

        /// <summary>
        /// True when the action bit (FeaturePermissionAvailability) may be allowed on the feature.
        /// </summary>
        public bool IsAvailable(int availability)
        {
            return (AvailableFlags & availability) == availability;
        }
    }
}
