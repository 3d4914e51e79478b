/*
 * Defines core login schema version 1.44 as a subclass of 1.43. Its only change is the creation
 * query, which comes from the 1.44 data resource. Mappings, including restriction_chat, are
 * inherited.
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
	public class DACoreLoginSchema_1_44 : DACoreLoginSchema_1_43
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at 1.44; the (storage, version) overload carries a subclass's version
		/// up the chain.
		/// </summary>
		public DACoreLoginSchema_1_44(DbStorage storage)
			: this(storage, new Version(1, 44))
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DACoreLoginSchema_1_44(DbStorage storage, Version version)
			: base(storage, version)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Returns only the 1.44 data resource, without the 1.43 tables script.
			return Storage.CreateQueryBuilder() + CoreLoginSchemaRes_1_44.data;
		}

		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DACoreLoginSchema_1_44).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
