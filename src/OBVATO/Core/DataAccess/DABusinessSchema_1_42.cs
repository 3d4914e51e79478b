/*
 * Defines business schema version 1.42 as a subclass of 1.41. Its creation query joins two 1.42
 * resources, tables and data. It also adds a note_transfer column to the form item link mapping,
 * after the parent chain's columns.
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
	internal class DABusinessSchema_1_42 : DABusinessSchema_1_41
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at Major 1, Minor 42 and forwards to the (version, storage)
		/// constructor.
		/// </summary>
		public DABusinessSchema_1_42(DbStorage storage)
			: this(new Version(1, 42), storage)
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DABusinessSchema_1_42(Version version, DbStorage storage)
			: base(version, storage)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Two resources are combined in a fixed order, the tables script before the data
			// script. The 1.41 script is not included.
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_42.tables + BusinessSchemaRes_1_42.data;
		}

		protected override void BuildFormItemLinkMapping(StorageAttributesMapper mapper)
		{
			// The base call runs first so every inherited form item link column stays mapped. Note
			// that the attribute is IsNoteTransfer but the column is note_transfer.
			base.BuildFormItemLinkMapping(mapper);

			mapper.AddMapping(FormItemLinkAttributes.IsNoteTransfer, "note_transfer");
		}

		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABusinessSchema_1_42).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
