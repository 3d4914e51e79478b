/*
 * Defines base schema version 1.17 as a subclass of 1.16. It overrides only the creation query,
 * which now comes from the 1.17 data resource rather than a tables or procedure script. Mappings
 * are inherited.
 */
using System;
using Newtonsoft.Json;
using Npgsql;
using OBVATO.Core.DataAccess.Schema.Base;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Data;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Common;
using Version = System.Version;

namespace OBVATO.Core.DataAccess
{
	internal class DABaseSchema_1_17 : DABaseSchema_1_16
	{
		/// <summary>
		/// Pins the version at 1.17; the second constructor forwards a caller-supplied version, as
		/// the whole chain does.
		/// </summary>
		public DABaseSchema_1_17(DbStorage storage) : this(storage, new Version(1, 17))
		{ }

		public DABaseSchema_1_17(DbStorage storage, Version version) : base(storage, version) { }

		#region Private Methods

		protected override QueryBuilder BuildCreateQuery()
		{
			// Only the 1.17 data resource is used; no parent script is appended.
			return Storage.CreateQueryBuilder() + BaseSchemaRes_1_17.data;
		}

		#endregion Private Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABaseSchema_1_17).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
