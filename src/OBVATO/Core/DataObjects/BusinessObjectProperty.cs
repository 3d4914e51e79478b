/*
 * Stores the value of one property, as set by a BusinessObjectPropertyDef, for one object given by
 * class id and object id. Five typed attributes hold the value. Value chooses which one to read or
 * write from the definition's DataType, and the definition is read lazily by DefinitionId.
 * Definition must be set before Value is used. Without a definition, Value reads and writes the
 * text attribute.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The value of a property (by its definition) that an object (its class and id) has: kept in
    /// the column of the definition's data type.
    /// </summary>
    public class BusinessObjectProperty : BusinessObject
    {
        private LazyBusinessObject<BusinessObjectPropertyDef> m_Definition;

        public BusinessObjectProperty(Context context = null) : base(context)
        {
        }

        public BusinessObjectProperty(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public BusinessObjectProperty(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new property of that definition.
        /// </summary>
        public BusinessObjectProperty(BusinessObjectPropertyDef definition, Context context = null) : base(context ?? definition?.Context)
        {
            // The definition is assigned through the property, so DefinitionId is stored through
            // SetObjectProperty.
            Definition = definition;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The definition reference follows the DefinitionId attribute and is read only when
            // Definition is first used.
            m_Definition = new LazyBusinessObject<BusinessObjectPropertyDef>(Singleton<BusinessObjectPropertyDefCreator>.Instance, this, BusinessObjectPropertyAttributes.DefinitionId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DABusinessObjectProperty(Context.Storage);
        }

        public BusinessObjectPropertyDef Definition
        {
            get { return m_Definition.Value; }
            set { SetObjectProperty(nameof(Definition), m_Definition, value); }
        }

        /// <summary>
        /// The id of the definition, without reading it.
        /// </summary>
        public int DefinitionId
        {
            // The id is read straight from the attribute, so no definition object has to be
            // loaded.
            get { return Convert.ToInt32(Attributes[BusinessObjectPropertyAttributes.DefinitionId]); }
        }

        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[BusinessObjectPropertyAttributes.ObjectClassId]); }
            set { SetAttribute(BusinessObjectPropertyAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[BusinessObjectPropertyAttributes.ObjectId]); }
            set { SetAttribute(BusinessObjectPropertyAttributes.ObjectId, value); }
        }

        /// <summary>
        /// The value in the column of the definition's data type.
        /// </summary>
        public object Value
        {
            get
            {
                // When Definition is null, DataType?.Value is null, no case matches, and the
                // default returns TextValue.
                switch (Definition?.DataType)
                {
                    case PropertyDataType.Boolean: return BoolValue;
                    case PropertyDataType.Integer: return IntegerValue;
                    case PropertyDataType.Decimal: return DecimalValue;
                    case PropertyDataType.Date:
                    // Date and Time share the one timestamp column. Only the definition tells them
                    // apart.
                    case PropertyDataType.Time: return TimestampValue;
                    // Text, and any data type not listed, is read from TextValue.
                    default: return TextValue;
                }
            }
            set
            {
                switch (Definition?.DataType)
                {
                    // Each branch converts the input to the column's type, so the matching column
                    // gets the value and the others stay unchanged. For example, with an Integer
                    // definition, setting Value to "42" stores 42 in IntegerValue. Setting "abc"
                    // makes Convert throw a FormatException. A null clears the column.
                    case PropertyDataType.Boolean: BoolValue = value == null ? (bool?)null : Convert.ToBoolean(value); break;
                    case PropertyDataType.Integer: IntegerValue = value == null ? (int?)null : Convert.ToInt32(value); break;
                    case PropertyDataType.Decimal: DecimalValue = value == null ? (decimal?)null : Convert.ToDecimal(value); break;
                    case PropertyDataType.Date:
                    case PropertyDataType.Time: TimestampValue = value == null ? (DateTime?)null : Convert.ToDateTime(value); break;
                    // For text, and for unknown types, the value is stored with ToString. For
                    // example, 3.5m is stored as "3.5" in the current culture.
                    default: TextValue = value?.ToString(); break;
                }
            }
        }

        public bool? BoolValue
        {
            // The null test comes before Convert.ToBoolean, so an empty column gives null rather
            // than false. A stored 1 reads as true.
            get { return Attributes[BusinessObjectPropertyAttributes.BoolValue] == null ? (bool?)null : Convert.ToBoolean(Attributes[BusinessObjectPropertyAttributes.BoolValue]); }
            set { SetNullableAttribute(BusinessObjectPropertyAttributes.BoolValue, value); }
        }

        public int? IntegerValue
        {
            get { return Attributes[BusinessObjectPropertyAttributes.IntegerValue] == null ? (int?)null : Convert.ToInt32(Attributes[BusinessObjectPropertyAttributes.IntegerValue]); }
            set { SetNullableAttribute(BusinessObjectPropertyAttributes.IntegerValue, value); }
        }

        public decimal? DecimalValue
        {
            get { return Attributes[BusinessObjectPropertyAttributes.DecimalValue] == null ? (decimal?)null : Convert.ToDecimal(Attributes[BusinessObjectPropertyAttributes.DecimalValue]); }
            set { SetNullableAttribute(BusinessObjectPropertyAttributes.DecimalValue, value); }
        }

        public DateTime? TimestampValue
        {
            // The as DateTime? cast gives null both for an empty column and for a stored value
            // that is not a DateTime.
            get { return Attributes[BusinessObjectPropertyAttributes.TimestampValue] as DateTime?; }
            set { SetNullableAttribute(BusinessObjectPropertyAttributes.TimestampValue, value); }
        }

        public string TextValue
        {
            get { return Attributes[BusinessObjectPropertyAttributes.TextValue] as string; }
            set { SetAttribute(BusinessObjectPropertyAttributes.TextValue, value); }
        }
    }
}
