/*
 * Defines base schema version 1.13 on top of the 1.12 schema. It returns the 1.13 tables script as
 * its creation query and adds one column to the number-expression mapping, after the mappings the
 * parent chain builds.
 */
using System;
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
	internal class DABaseSchema_1_13 : DABaseSchema_1_12
	{
		/// <summary>
		/// Fixes the version at Major 1, Minor 13 and forwards to the two-argument constructor,
		/// which subclasses call with their own version.
		/// </summary>
		public DABaseSchema_1_13(DbStorage storage) : this(storage, new Version(1, 13))
		{ }

		public DABaseSchema_1_13(DbStorage storage, Version version) : base(storage, version) { }

		#region Private Methods

		protected override QueryBuilder BuildCreateQuery()
		{
			// The result holds only the 1.13 tables resource; the parent's creation script is not
			// part of it.
			return Storage.CreateQueryBuilder() + BaseSchemaRes_1_13.tables;
		}

		protected override void BuildNumberExpressionMapping(StorageAttributesMapper mapper)
		{
			// The base call comes first, so every inherited number-expression mapping exists
			// before the version column is added.
			base.BuildNumberExpressionMapping(mapper);

			mapper.AddMapping(NumberExpressionAttributes.Version, "version");
		}

		#endregion Private Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABaseSchema_1_13).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
