/*
 * Defines business schema version 1.33 as a subclass of 1.32. It supplies the 1.33 tables script
 * as its creation query. It also extends the form mapping with a matter description column, after
 * all the columns mapped by the parent chain.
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
	internal class DABusinessSchema_1_33 : DABusinessSchema_1_32
	{
		#region Public Constructors

		/// <summary>
		/// Unlike the base schema chain, the business constructors take the version first and the
		/// storage second; the one-argument form pins 1.33.
		/// </summary>
		public DABusinessSchema_1_33(DbStorage storage)
			: this(new Version(1, 33), storage)
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DABusinessSchema_1_33(Version version, DbStorage storage)
			: base(version, storage)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// The result holds only the 1.33 tables resource; the 1.32 script from the parent is
			// not included.
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_33.tables;
		}

		protected override void BuildFormMapping(StorageAttributesMapper mapper)
		{
			// Calling base first keeps every inherited form column, so 1.33 maps the full set plus
			// matter_description.
			base.BuildFormMapping(mapper);
			mapper.AddMapping(FormAttributes.MatterDescription, "matter_description");
		}

		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABusinessSchema_1_33).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
