/*
 * Defines business schema version 1.35 as a subclass of 1.34. It supplies the 1.35 tables script
 * and adds one more form column after every column the parent chain maps. The column name is
 * spelled exactly as the storage mapping below expects.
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
	internal class DABusinessSchema_1_35 : DABusinessSchema_1_34
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at 1.35; the second constructor passes any caller-supplied version
		/// straight to 1.34.
		/// </summary>
		public DABusinessSchema_1_35(DbStorage storage)
			: this(new Version(1, 35), storage)
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DABusinessSchema_1_35(Version version, DbStorage storage)
			: base(version, storage)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Returns only the 1.35 tables resource, without the 1.34 script.
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_35.tables;
		}

		protected override void BuildFormMapping(StorageAttributesMapper mapper)
		{
			// Inherited form columns from 1.33 and 1.34 are added first; the repititive column is
			// then mapped on top of them.
			base.BuildFormMapping(mapper);

			mapper.AddMapping(FormAttributes.Repititive, "repititive");
		}

		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABusinessSchema_1_34).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
