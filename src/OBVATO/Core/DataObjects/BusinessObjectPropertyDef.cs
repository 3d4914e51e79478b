using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The definition of a property that the objects of a class may be given (client, lawyer,
    /// supplier... for an actor): its system id, its description (a string of the
    /// bo_property_def_description list) and the type of its value.
    /// </summary>
    public class BusinessObjectPropertyDef : BusinessObject
    {
        private LocalizableString m_Description;
        private LocalizableString m_Category;

        public BusinessObjectPropertyDef(Context context = null) : base(context)
        {
        }

        public BusinessObjectPropertyDef(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public BusinessObjectPropertyDef(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DABusinessObjectPropertyDef(Context.Storage);
        }

        public override string ToString()
        {
            return Description?.Value ?? string.Empty;
        }

        public int SystemId
        {
            get { return Convert.ToInt32(Attributes[BusinessObjectPropertyDefAttributes.SystemId]); }
            set { SetAttribute(BusinessObjectPropertyDefAttributes.SystemId, value); }
        }

        /// <summary>
        /// The class of the objects that may have the property.
        /// </summary>
        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[BusinessObjectPropertyDefAttributes.ObjectClassId]); }
            set { SetAttribute(BusinessObjectPropertyDefAttributes.ObjectClassId, value); }
        }

        public LocalizableString Description
        {
            get
            {
                if (m_Description == null && Attributes[BusinessObjectPropertyDefAttributes.DescriptionId] != null)
                    m_Description = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("bo_property_def_description", Convert.ToInt32(Attributes[BusinessObjectPropertyDefAttributes.DescriptionId]), Context);
                return m_Description;
            }
            set { SetAttribute(BusinessObjectPropertyDefAttributes.DescriptionId, value, ref m_Description); }
        }

        public int? CategoryId
        {
            get { return Attributes[BusinessObjectPropertyDefAttributes.CategoryId] == null ? (int?)null : Convert.ToInt32(Attributes[BusinessObjectPropertyDefAttributes.CategoryId]); }
            set
            {
                if (SetAttribute(BusinessObjectPropertyDefAttributes.CategoryId, value))
                {
                    m_Category = null;
                    NotifyPropertyChanged(nameof(Category));
                }
            }
        }

        /// <summary>
        /// The category the property is shown under: the entry CategoryId of the list
        /// "property_definition_category" (the shared instance of the string manager, so it equals
        /// what GetLocalizableString("property_definition_category", id) returns).
        /// </summary>
        public LocalizableString Category
        {
            get
            {
                if (m_Category == null && CategoryId.HasValue)
                    m_Category = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("property_definition_category", CategoryId.Value, Context);
                return m_Category;
            }
            set { SetAttribute(BusinessObjectPropertyDefAttributes.CategoryId, value, ref m_Category); }
        }

        /// <summary>
        /// The property may be used as a search filter.
        /// </summary>
        public bool CanBeFiltered
        {
            get { return Convert.ToBoolean(Attributes[BusinessObjectPropertyDefAttributes.CanBeFiltered] ?? false); }
            set { SetAttribute(BusinessObjectPropertyDefAttributes.CanBeFiltered, value); }
        }

        public PropertyDataType DataType
        {
            get { return (PropertyDataType)Convert.ToInt32(Attributes[BusinessObjectPropertyDefAttributes.DataType]); }
            set { SetAttribute(BusinessObjectPropertyDefAttributes.DataType, (int)value); }
        }
    }
}
