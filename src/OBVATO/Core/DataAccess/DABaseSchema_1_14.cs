/*
 * Defines base schema version 1.14 on top of 1.13. Its only change is the creation query, which
 * now comes from the 1.14 stored-procedure resource. All column mappings are inherited unchanged.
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
	internal class DABaseSchema_1_14 : DABaseSchema_1_13
	{
		/// <summary>
		/// The one-argument form pins the version at 1.14. The two-argument form lets a later
		/// schema pass its own number through the chain.
		/// </summary>
		public DABaseSchema_1_14(DbStorage storage) : this(storage, new Version(1, 14))
		{ }

		public DABaseSchema_1_14(DbStorage storage, Version version) : base(storage, version) { }

		#region Private Methods

		protected override QueryBuilder BuildCreateQuery()
		{
			// Because base.BuildCreateQuery is not called, the 1.13 tables script is not part of
			// this result.
			return Storage.CreateQueryBuilder() + BaseSchemaRes_1_14.storeproc;
		}

		#endregion Private Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABaseSchema_1_14).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
