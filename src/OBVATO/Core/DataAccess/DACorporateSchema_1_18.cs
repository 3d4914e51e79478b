/*
 * Defines corporate schema version 1.18 as a subclass of 1.17. It adds an address reference column
 * to the accountant mapping and returns the 1.18 tables script as its creation query. The mapping
 * override comes before the query override in the file, but their order in the class has no
 * effect.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Data;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Common;
using Version = System.Version;

namespace OBVATO.Core.DataAccess
{
	internal class DACorporateSchema_1_18 : DACorporateSchema_1_17
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at 1.18 and forwards to the (storage, version) constructor, which
		/// subclasses use to supply their own version.
		/// </summary>
		public DACorporateSchema_1_18(DbStorage storage)
			: this(storage, new Version(1, 18))
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DACorporateSchema_1_18(DbStorage storage, Version version)
			: base(storage, version)
		{ }

		#endregion Protected Constructors

		#region Private Methods

		protected override void BuildAccountantMappings(StorageAttributesMapper mapper)
		{
			// Inherited accountant columns are mapped first. The attribute is AddressRefId, but
			// the column it maps to is address_ref.
			base.BuildAccountantMappings(mapper);

			mapper.AddMapping(AccountantAttributes.AddressRefId, "address_ref");
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			// Only the 1.18 tables resource is returned; the 1.17 creation script is not appended.
			return Storage.CreateQueryBuilder() + CorporateSchemaRes_1_18.tables;
		}

		#endregion Private Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DACorporateSchema_1_17).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
