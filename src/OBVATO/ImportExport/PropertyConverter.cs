	/*
	 * Converts custom properties between DCProperty and BusinessObjectProperty. Import finds the
	 * definition by system id among the definitions for the parent's class, and creates a property
	 * bound to the parent's class id and object id. An unknown definition is logged by name and
	 * yields null. The text value is then parsed by the definition's data type. Any failure adds a
	 * warning to the parent and returns false. Export writes the definition's description in the
	 * context culture, its system id, and the value's string form.
	 */
	using System;
	using System.Linq;
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.DataContracts;
	using OBVATO.Classes;
	using OBVATO.Utilities.Logging;
namespace OBVATO.ImportExport
{
	public class PropertyConverter : ObjectConverter<DCProperty, BusinessObjectProperty>
	{
		public PropertyConverter(ConverterContext context): base(context)
		{
		}

		protected override BusinessObjectProperty CreateObject(DCProperty dcProperty, BusinessObject parent)
		{
			BusinessObjectProperty prop = null;
			using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "CreateObject(DCProperty dcProperty, BusinessObject parent)"))
			{
				BusinessObjectPropertyDef def = null;
				BusinessObjectPropertyDefCollection col = BusinessObjectPropertyDefCollection.Get(parent.ClassId, Context);
                // Matching uses the system id alone, so the contract's Name only appears in the
                // error message.
                def = col.FirstOrDefault(x => x.SystemId == dcProperty.DefinitionSystemId);
				if (def == null)
				{
					methodLogger.Error("{0} is an unknown property for class id {1}!", dcProperty.Name, parent.ClassId);
					return null;
				}
				prop = new BusinessObjectProperty(def, Context)
				{
					ObjectClassId = parent.ClassId,
					ObjectId = parent.Id
				};
			}
			return prop;
		}

		protected override DCProperty CreateObject(BusinessObjectProperty businessObject)
		{
			return new DCProperty();
		}

		protected override BusinessObjectProperty LoadObject(int id)
		{
			return Singleton<BusinessObjectPropertyCreator>.Instance.Create(id, Context);
		}

		protected override  bool  DoConvert(DCProperty dcProperty, BusinessObjectProperty property, BusinessObject parent)
		{
			bool convertSucceeded = base.DoConvert(dcProperty, property, parent);
			try
			{
				// Note that only the primitive types are handled
				// Especial types refering to complex business objects are not handled here
				object val = null;
				// A data type with no case here leaves val null, so the property value is set to
				// null.
				switch (property.Definition.DataType)
				{
					case PropertyDataType.Boolean:
						// bool.Parse accepts "true" or "false" in any case. A value such as "yes"
						// throws and is caught below.
						val = bool.Parse(dcProperty.Value);
						break;
					case PropertyDataType.Integer:
						val = int.Parse(dcProperty.Value);
						break;
					case PropertyDataType.Decimal:
						// decimal.Parse and DateTime.Parse use the current thread culture, so
						// "1,5" can parse differently depending on that culture.
						val = decimal.Parse(dcProperty.Value);
						break;
					case PropertyDataType.Date:
					case PropertyDataType.Time:
						val = DateTime.Parse(dcProperty.Value);
						break;
					case PropertyDataType.Text:
						val = dcProperty.Value;
						break;
				}
				// The assignment sits inside the try, so an exception from the setter is also
				// turned into a warning.
				property.Value = val;
			}
			catch
			{
				// The warning goes to the parent object and names both the property and its raw
				// text.
				ConvertHelpers.AddNotification(parent, NotificationLevel.Warning, ImportExportStrings.PropertyImportError, dcProperty.Name, dcProperty.Value);
				convertSucceeded = false;
			}
			return convertSucceeded;
		}

		protected override void DoConvert(BusinessObjectProperty property, DCProperty dcProperty)
		{
			base.DoConvert(property, dcProperty);
			dcProperty.Name = property.Definition.Description[Context.Culture];
			dcProperty.DefinitionSystemId = property.Definition.SystemId;
			// A null value is exported as null rather than as an empty string.
			dcProperty.Value = property.Value == null ? null : property.Value.ToString();
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.ImportExport.PropertyConverter");
				return m_logger;
			}
		}
		private Logger m_logger = null;
	}
}
