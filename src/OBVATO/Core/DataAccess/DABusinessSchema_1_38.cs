/*
 * Defines business schema version 1.38 as a subclass of 1.37. It supplies the 1.38 tables script
 * and adds an is_active column to the id-number-descriptor mapping. The mappings the parent chain
 * builds for that entity are kept.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Data;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Common;
using Version = System.Version;

namespace OBVATO.Core.DataAccess
{
	internal class DABusinessSchema_1_38 : DABusinessSchema_1_37
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at Major 1, Minor 38 and forwards to the (version, storage)
		/// constructor.
		/// </summary>
		public DABusinessSchema_1_38(DbStorage storage)
			: this(new Version(1, 38), storage)
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DABusinessSchema_1_38(Version version, DbStorage storage)
			: base(version, storage)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Returns the 1.38 tables resource alone; the 1.37 script is not appended.
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_38.tables;
		}

		protected override void BuildIdNumberDescriptorMapping(StorageAttributesMapper mapper)
		{
			// Runs the inherited descriptor mapping first, so IsActive is added alongside the
			// existing columns rather than replacing them.
			base.BuildIdNumberDescriptorMapping(mapper);
			mapper.AddMapping(IdNumberDescriptorAttributes.IsActive, "is_active");
		}

		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABusinessSchema_1_38).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
