/*
 * Defines a plain business object holding an external id and a legacy info string in its attribute
 * collection. It adds no references or validation of its own. Persistence goes through the
 * DALicensingLegacyInfo instance returned by GetDAInstance.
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
	/// Description: 遺留信息表
	/// CreationDate: 2024-12-05  15:31
	/// </summary>
	public class LicensingLegacyInfo : BusinessObject
	{
		#region Logger 
		/// <summary>
		/// Built lazily by Log on first use, and named after the full type name of
		/// LicensingLegacyInfo.
		/// </summary>
		private Logger m_logger = null;
		private Logger Log
		{
			get
			{
				if (m_logger == null)
					m_logger = Logger.GetLogger(typeof(LicensingLegacyInfo).FullName);
				return m_logger;
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Delegates with an internal id of 0 and the given context.
		/// </summary>
		public LicensingLegacyInfo(Context context = null)
			: this(0, context)
		{
		}

		public LicensingLegacyInfo(int internalId, Context context = null)
			: base(internalId, context)
		{
		}

		public LicensingLegacyInfo(JCAttributeCollection attributes, Context context = null)
			: base(attributes, context)
		{
		}
		#endregion

		#region Methods
		//Used for Updates or Load
		internal override DataAccessBase GetDAInstance()
		{
			// Creates a fresh data-access object over Context.Storage on each call.
			return new DALicensingLegacyInfo(Context.Storage);
		}

		/// <summary>
		/// Initialize properties and collections
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
		}
		#endregion

		#region Properties

		/// <summary>
		/// ExternalId
		/// </summary>
		public int ExternalId
		{
			get 
			{
				// Both properties read from and write to the attribute collection, converting
				// values with CastTo on read.
				return this.Attributes[LicensingLegacyInfoAttributes.ExternalId].CastTo<int>();
			}
			set 
			{
				SetAttribute(LicensingLegacyInfoAttributes.ExternalId,value,"ExternalId");
			}
		}

		/// <summary>
		/// LegacyInfo
		/// </summary>
		public string LegacyInfo
		{
			get 
			{
				return this.Attributes[LicensingLegacyInfoAttributes.LegacyInfo].CastTo<string>();
			}
			set 
			{
				SetAttribute(LicensingLegacyInfoAttributes.LegacyInfo,value,"LegacyInfo");
			}
		}
		#endregion

		#region Custom code

		#endregion

	}
}
