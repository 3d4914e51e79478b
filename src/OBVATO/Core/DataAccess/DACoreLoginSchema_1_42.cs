/*
 * Defines core login schema version 1.42 as a public subclass of 1.41. Its only override is the
 * creation query, taken from the 1.42 data resource. Every login mapping is inherited unchanged.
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
	public class DACoreLoginSchema_1_42 : DACoreLoginSchema_1_41
	{
		#region Public Constructors

		/// <summary>
		/// Like the base schema chain, the core login constructors take the storage first and the
		/// version second. This form pins 1.42.
		/// </summary>
		public DACoreLoginSchema_1_42(DbStorage storage)
			: this(storage, new Version(1, 42))
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DACoreLoginSchema_1_42(DbStorage storage, Version version)
			: base(storage, version)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Returns the 1.42 data resource alone. No tables script is involved at this version,
			// and the 1.41 script is not appended.
			return Storage.CreateQueryBuilder() + CoreLoginSchemaRes_1_42.data;
		}

		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DACoreLoginSchema_1_42).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
