/*
 * Defines a code table entry with a code, French and English descriptions, view ordering and
 * parent values, and several flags, all stored in the inherited attribute collection.
 * InitializeValidationManager registers ValidateCode under the "Code" key. ValidateCode first
 * requires a non-empty code. It then queries the stored codes and reports an error when another
 * record already uses the same code. Persistence goes through the DALicensingItemCode instance
 * returned by GetDAInstance.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Licensing.DataAccess;
using OBVATO.Core.DataProvider;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.Licensing.DataObjects
{
	/// <summary>
	/// Description: 個別項目Code表
	/// CreationDate: 2024-12-05  15:31
	/// </summary>
	public class LicensingItemCode : BusinessObject
	{
		#region Logger 
		/// <summary>
		/// Created on the first read of Log and cached afterwards; the logger name is passed as a
		/// fixed string.
		/// </summary>
		private Logger m_logger = null;
		private Logger Log
		{
			get
			{
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.Core.Licensing.DataObjects.LicensingItemDescription");
				return m_logger;
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Delegates to the id constructor with an internal id of 0 and the same optional context.
		/// </summary>
		public LicensingItemCode(Context context = null)
			: this(0, context)
		{
		}

		public LicensingItemCode(int internalId, Context context = null)
			: base(internalId, context)
		{
		}

		public LicensingItemCode(JCAttributeCollection attributes, Context context = null)
			: base(attributes, context)
		{
		}
		#endregion

		#region Methods
		//Used for Updates or Load
		internal override DataAccessBase GetDAInstance()
		{
			// Returns a new data-access object bound to Context.Storage on each call.
			return new DALicensingItemCode(Context.Storage);
		}

		/// <summary>
		/// Initialize properties and collections
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
		}

		protected override void InitializeValidationManager()
		{
			base.InitializeValidationManager();
			// The base registrations run first, and ValidateCode is then added for the "Code" key,
			// so clearing or reordering these calls changes which checks apply.
			this.ValidationManager.Register("Code", ValidateCode);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Code
		/// </summary>
		public string Code
		{
			get 
			{
				// Reads the code from the attribute collection through CastTo<string>, and this
				// value is what ValidateCode checks.
				return this.Attributes[LicensingItemCodeAttributes.Code].CastTo<string>();
			}
			set 
			{
				SetAttribute(LicensingItemCodeAttributes.Code,value,"Code");
			}
		}

		/// <summary>
		/// DescriptionFrench
		/// </summary>
		public string DescriptionFrench
		{
			get 
			{
				return this.Attributes[LicensingItemCodeAttributes.DescriptionFrench].CastTo<string>();
			}
			set 
			{
				SetAttribute(LicensingItemCodeAttributes.DescriptionFrench,value,"DescriptionFrench");
			}
		}

		/// <summary>
		/// DescriptionEnglish
		/// </summary>
		public string DescriptionEnglish
		{
			get 
			{
				return this.Attributes[LicensingItemCodeAttributes.DescriptionEnglish].CastTo<string>();
			}
			set 
			{
				SetAttribute(LicensingItemCodeAttributes.DescriptionEnglish,value,"DescriptionEnglish");
			}
		}

		/// <summary>
		/// ViewOrder
		/// </summary>
		public int ViewOrder
		{
			get 
			{
				// ViewOrder and the following ViewParent are plain integer attributes converted
				// with CastTo, and this class applies no rule to them.
				return this.Attributes[LicensingItemCodeAttributes.ViewOrder].CastTo<int>();
			}
			set 
			{
				SetAttribute(LicensingItemCodeAttributes.ViewOrder,value,"ViewOrder");
			}
		}

		/// <summary>
		/// ViewParent
		/// </summary>
		public int ViewParent
		{
			get 
			{
				return this.Attributes[LicensingItemCodeAttributes.ViewParent].CastTo<int>();
			}
			set 
			{
				SetAttribute(LicensingItemCodeAttributes.ViewParent,value,"ViewParent");
			}
		}

		/// <summary>
		/// IsAccessType
		/// </summary>
		public bool IsAccessType
		{
			get 
			{
				return this.Attributes[LicensingItemCodeAttributes.IsAccessType].CastTo<bool>();
			}
			set 
			{
				SetAttribute(LicensingItemCodeAttributes.IsAccessType,value,"IsAccessType");
			}
		}

		/// <summary>
		/// LimitAccessCreation
		/// </summary>
		public bool LimitAccessCreation
		{
			get 
			{
				return this.Attributes[LicensingItemCodeAttributes.LimitAccessCreation].CastTo<bool>();
			}
			set 
			{
				SetAttribute(LicensingItemCodeAttributes.LimitAccessCreation,value,"LimitAccessCreation");
			}
		}

		/// <summary>
		/// IsEnabled
		/// </summary>
		public bool IsEnabled
		{
			get 
			{
				return this.Attributes[LicensingItemCodeAttributes.IsEnabled].CastTo<bool>();
			}
			set 
			{
				SetAttribute(LicensingItemCodeAttributes.IsEnabled,value,"IsEnabled");
			}
		}

		/// <summary>
		/// AccessTypeDefinition
		/// </summary>
		public string AccessTypeDefinition
		{
			get 
			{
				return this.Attributes[LicensingItemCodeAttributes.AccessTypeDefinition].CastTo<string>();
			}
			set 
			{
				SetAttribute(LicensingItemCodeAttributes.AccessTypeDefinition,value,"AccessTypeDefinition");
			}
		}
		#endregion

		#region Custom code

            /// <summary>
            /// Sets an error on the passed result, and the uniqueness query runs only when the
            /// emptiness check left no error.
            /// </summary>
            public virtual void ValidateCode(ValidationResult result)
            {
                ValidationManager.ValidateStringNotEmpty(this.Code, CoreStrings.ActivityDefinitionCodeEmpty, result);
                // Skipping the query after an emptiness error means at most one message is
                // reported and no query runs for an empty code.
                if(!result.HasError)
				{
					//Validate unicity
					LicensingItemCodeCollection coll = new LicensingItemCodeCollection(this.Context);
					Criteria critProject= new Criteria();
					critProject.Add(new Criterion(LicensingEntity.LicensingItemCode, LicensingItemCodeAttributes.Code, this.Code, Criterion.Operators.EqualTo));
					// Excludes this record's own id, so re-saving record 5 with code "A" counts
					// only other records with "A", and an unchanged record does not collide with
					// itself.
					critProject.Add(new Criterion(LicensingEntity.LicensingItemCode, StandardAttributes.InternalId, this.Id, Criterion.Operators.NotEqualTo));
					// A count of one or more matching records sets the duplicate-code error
					// message on the result.
					if (coll.QueryCount(critProject) > 0)
					{
						result.ErrorMessage = CoreStrings.ActivityDefinitionCodeExist;
					}
				}
            }
		#endregion
	}
}
