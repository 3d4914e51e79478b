/*
 * Defines business schema version 1.44 as a subclass of 1.43. It supplies the 1.44 tables script
 * and adds one more form column, stored as main_matter_desc, next to the matter description column
 * that 1.33 maps. All other mappings are inherited.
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
	internal class DABusinessSchema_1_44 : DABusinessSchema_1_43
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at Major 1, Minor 44 and forwards to the (version, storage) overload.
		/// </summary>
		public DABusinessSchema_1_44(DbStorage storage)
			: this(new Version(1, 44), storage)
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DABusinessSchema_1_44(Version version, DbStorage storage)
			: base(version, storage)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Only the 1.44 tables resource is returned; the 1.43 script is not appended.
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_44.tables;
		}

		protected override void BuildFormMapping(StorageAttributesMapper mapper)
		{
			// Calls base first, so the full inherited form mapping from 1.33 through 1.40 is
			// present before MainMatterDescription is added.
			base.BuildFormMapping(mapper);

			mapper.AddMapping(FormAttributes.MainMatterDescription, "main_matter_desc");
		}

		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABusinessSchema_1_44).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
