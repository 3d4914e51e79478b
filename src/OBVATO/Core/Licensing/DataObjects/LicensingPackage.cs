/*
 * Defines a licensing package with an external id, a package type, nullable start and expiration
 * dates, and a product key stored as attributes. It also holds a lazily loaded collection of
 * LicensingItem objects linked through their PackageId attribute. When the Items getter finds the
 * collection still null, it points each loaded item's PackageRef back at this package. This makes
 * the item-to-package and package-to-items links refer to the same object.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Licensing.DataAccess;
using OBVATO.Core.DataProvider;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities;

namespace OBVATO.Core.Licensing.DataObjects
{
	/// <summary>
	/// Description: 授權包
	/// CreationDate: 2024-12-05  15:32
	/// </summary>
	public class LicensingPackage : BusinessObject
	{
		#region Logger 
		private Logger m_logger = null;
		private Logger Log
		{
			get
			{
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.Core.Licensing.DataObjects.LicensingPackages");
				return m_logger;
			}
		}
		#endregion

		#region Constructor
		public LicensingPackage(Context context = null)
			: this(0, context)
		{
		}

		public LicensingPackage(int internalId, Context context = null)
			: base(internalId, context)
		{
		}

		public LicensingPackage(JCAttributeCollection attributes, Context context = null)
			: base(attributes, context)
		{
		}
		#endregion

		#region Methods
		//Used for Updates or Load
		internal override DataAccessBase GetDAInstance()
		{
			return new DALicensingPackage(Context.Storage);
		}

		/// <summary>
		/// Initialize properties and collections
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			// Declares the items collection as a dependency keyed by the items' PackageId
			// attribute, which links child rows to this package; it is created in Initialize after
			// base.Initialize runs.
			m_Items = CreateLazyDependency<LicensingItemCollection>
                (Singleton<LicensingItemsCollectionCreator>.Instance, 
                     LicensingItemsAttribute.PackageId, null); 
		}

		private LazyBusinessObjectCollection<LicensingItemCollection> m_Items;
		#endregion

		#region Properties

		/// <summary>
		/// ExternalId
		/// </summary>
		public int ExternalId
		{
			get 
			{
				return this.Attributes[LicensingPackageAttributes.ExternalId].CastTo<int>();
			}
			set 
			{
				SetAttribute(LicensingPackageAttributes.ExternalId,value,"ExternalId");
			}
		}

		/// <summary>
		/// PackageType
		/// </summary>
		public string PackageType
		{
			get 
			{
				return this.Attributes[LicensingPackageAttributes.PackageType].CastTo<string>();
			}
			set 
			{
				SetAttribute(LicensingPackageAttributes.PackageType,value,"PackageType");
			}
		}

		/// <summary>
		/// Expiration
		/// </summary>
		public DateTime? Expiration
		{
			get 
			{
				// The date attributes are read as DateTime?, so an unset start or expiration can
				// come back as null instead of a default date.
				return this.Attributes[LicensingPackageAttributes.Expiration].CastTo<DateTime?>();
			}
			set 
			{
				SetAttribute(LicensingPackageAttributes.Expiration,value,"Expiration");
			}
		}

		/// <summary>
		/// Start
		/// </summary>
		public DateTime? Start
		{
			get 
			{
				return this.Attributes[LicensingPackageAttributes.Start].CastTo<DateTime?>();
			}
			set 
			{
				SetAttribute(LicensingPackageAttributes.Start,value,"Start");
			}
		}

		/// <summary>
		/// Items
		/// </summary>
		public LicensingItemCollection Items
		{
			get
			{
				// The null state is captured before Value is read, so the back-reference loop
				// depends on the state from before this access.
				bool isNull = m_Items.IsNull();
				LicensingItemCollection coll = m_Items.Value;
				// The loop runs only when the holder reported null and the collection has items;
				// when IsNull reports false, the items are returned as they are.
				if (isNull && coll.Count > 0)
				{
					foreach (LicensingItem item in coll)
					{
						// Assigning through PackageRef uses the item's SetObjectProperty path, so
						// every item in the collection refers to this same package instance.
						item.PackageRef = this;
					}
				}
				return coll;
				
			}
		}

		/// <summary>
		/// ProductKey
		/// </summary>
		public string ProductKey
		{
			get 
			{
				return this.Attributes[LicensingPackageAttributes.ProductKey].CastTo<string>();
			}
			set 
			{
				SetAttribute(LicensingPackageAttributes.ProductKey,value,"ProductKey");
			}
		}
		#endregion

		#region Custom code

		#endregion

	}
}
