/*
 * Defines core login schema version 1.45 as a subclass of 1.44. Its creation query combines the
 * 1.45 tables script with its stored-procedure script. It also adds an available_flags column to
 * the feature permission definition mapping, after the parent chain's columns.
 */
using System;
using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Data;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Common;
using Version = System.Version;

namespace OBVATO.Core.DataAccess
{
	public class DACoreLoginSchema_1_45 : DACoreLoginSchema_1_44
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at Major 1, Minor 45 and forwards to the (storage, version)
		/// constructor.
		/// </summary>
		public DACoreLoginSchema_1_45(DbStorage storage)
			: this(storage, new Version(1, 45))
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DACoreLoginSchema_1_45(DbStorage storage, Version version)
			: base(storage, version)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// The tables resource is placed ahead of the stored-procedure resource in the combined
			// query. The 1.44 data script is not included.
			return Storage.CreateQueryBuilder() + CoreLoginSchemaRes_1_45.tables + CoreLoginSchemaRes_1_45.storedprocs;
		}

		protected override void BuildFeaturePermissionDefinitionDataMapping(StorageAttributesMapper mapper)
		{
			// The base call runs first, so the inherited feature permission definition columns
			// stay mapped and available_flags is added after them.
			base.BuildFeaturePermissionDefinitionDataMapping(mapper);

			mapper.AddMapping(FeaturePermissionDefinitionAttributes.AvailableFlags, "available_flags");
		}
        
		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DACoreLoginSchema_1_45).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
