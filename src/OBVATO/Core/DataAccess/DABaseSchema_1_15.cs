/*
 * Defines base schema version 1.15 on top of 1.14. It replaces the creation query with the 1.15
 * stored-procedure resource and keeps every mapping the parent chain defines. Nothing else
 * changes.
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
	internal class DABaseSchema_1_15 : DABaseSchema_1_14
	{
		/// <summary>
		/// Pins the version at Major 1, Minor 15; the overload taking a Version exists so
		/// subclasses can pass a higher one.
		/// </summary>
		public DABaseSchema_1_15(DbStorage storage) : this(storage, new Version(1, 15))
		{ }

		public DABaseSchema_1_15(DbStorage storage, Version version) : base(storage, version) { }

		#region Private Methods

		protected override QueryBuilder BuildCreateQuery()
		{
			// Returns only the 1.15 resource. The 1.14 stored-procedure script from the parent
			// override is not appended.
			return Storage.CreateQueryBuilder() + BaseSchemaRes_1_15.storeproc;
		}

		#endregion Private Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABaseSchema_1_15).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
