/*
 * Defines a licensing item record whose values live in the inherited attribute collection, with
 * one typed property for each attribute. Two lazily resolved references link the item to a
 * LicensingPackage and a LicensingItemCode through the PackageId and CodeId attributes. The
 * holders for those references are built in Initialize, so the PackageRef and CodeRef properties
 * depend on it having run. Loading and saving go through the DALicensingItem instance returned by
 * GetDAInstance.
 */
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
	/// Description: 個別項目庫存
	/// CreationDate: 2024-12-05  15:31
	/// </summary>
	public class LicensingItem : BusinessObject
	{
		#region Logger 
		/// <summary>
		/// Stays null until the Log property first asks for it, and is then reused for the lifetime
		/// of this object.
		/// </summary>
		private Logger m_logger = null;
		private Logger Log
		{
			get
			{
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.Core.Licensing.DataObjects.LicensingItems");
				return m_logger;
			}
		}
		#endregion
		#region Constructor
		/// <summary>
		/// Chains to the id constructor with an internal id of 0 and passes the optional context
		/// through unchanged.
		/// </summary>
		public LicensingItem(Context context = null)
			: this(0, context)
		{
		}

		public LicensingItem(int internalId, Context context = null)
			: base(internalId, context)
		{
		}

		public LicensingItem(JCAttributeCollection attributes, Context context = null)
			: base(attributes, context)
		{
		}
		#endregion

		#region Methods
		//Used for Updates or Load
		internal override DataAccessBase GetDAInstance()
		{
			// Builds a new data-access object over the context's storage on every call, so no
			// instance is kept between loads and updates.
			return new DALicensingItem(Context.Storage);
		}

		/// <summary>
		/// Initialize properties and collections
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			// The package reference is tied to the PackageId attribute and built with the shared
			// creator singleton; the code reference on the next line is tied to CodeId in the same
			// way.
			m_PackageRef = new LazyBusinessObject<LicensingPackage>(Singleton<LicensingPackagesCreator>.Instance, this, LicensingItemsAttribute.PackageId);
			m_CodeRef = new LazyBusinessObject<LicensingItemCode>(Singleton<LicensingItemCodeCreator>.Instance, this, LicensingItemsAttribute.CodeId);

		}

		private LazyBusinessObject<LicensingPackage> m_PackageRef;
		private LazyBusinessObject<LicensingItemCode> m_CodeRef;

		#endregion

		#region Properties

		/// <summary>
		/// LicensingPackage
		/// </summary>
		public LicensingPackage PackageRef
		{
			get { return m_PackageRef.Value;}
			// Assignment goes through SetObjectProperty with the lazy holder and does not write
			// PackageId here directly.
			set { SetObjectProperty(nameof(PackageRef), m_PackageRef, value); }
		}

		/// <summary>
		/// PackageId
		/// </summary>
		public int PackageId
		{
			get 
			{
				// Reads the raw PackageId attribute and converts it with CastTo, without resolving
				// the package itself.
				return this.Attributes[LicensingItemsAttribute.PackageId].CastTo<int>();
			}
			set 
			{
				SetAttribute(LicensingItemsAttribute.PackageId,value,"PackageId");
			}
		}

		/// <summary>
		/// LicensingItemCode
		/// </summary>
		public LicensingItemCode CodeRef
		{
			get { return m_CodeRef.Value;}
			set { SetObjectProperty(nameof(CodeRef), m_CodeRef, value); }
		}

		/// <summary>
		/// CodeId
		/// </summary>
		public int CodeId
		{
			get 
			{
				return this.Attributes[LicensingItemsAttribute.CodeId].CastTo<int>();
			}
			set 
			{
				SetAttribute(LicensingItemsAttribute.CodeId,value,"CodeId");
			}
		}

		/// <summary>
		/// Quantity
		/// </summary>
		public int Quantity
		{
			get 
			{
				return this.Attributes[LicensingItemsAttribute.Quantity].CastTo<int>();
			}
			set 
			{
				SetAttribute(LicensingItemsAttribute.Quantity,value,"Quantity");
			}
		}

		/// <summary>
		/// Excluded
		/// </summary>
		public bool Excluded
		{
			get 
			{
				// Excluded is stored and converted like the other attributes, through CastTo to
				// bool.
				return this.Attributes[LicensingItemsAttribute.Excluded].CastTo<bool>();
			}
			set 
			{
				SetAttribute(LicensingItemsAttribute.Excluded,value,"Excluded");
			}
		}
		#endregion

		#region Custom code

		#endregion

	}
}
