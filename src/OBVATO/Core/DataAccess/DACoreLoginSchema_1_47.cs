/*
 * Defines core login schema version 1.47 as a subclass of 1.46. It supplies the 1.47 tables script
 * and adds one more user login column. The new column comes after the columns from the parent
 * chain, including the two restriction columns.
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
	public class DACoreLoginSchema_1_47 : DACoreLoginSchema_1_46
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at Major 1, Minor 47 and forwards to the (storage, version) overload.
		/// </summary>
		public DACoreLoginSchema_1_47(DbStorage storage)
			: this(storage, new Version(1, 47))
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DACoreLoginSchema_1_47(DbStorage storage, Version version)
			: base(storage, version)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Returns the 1.47 tables resource alone; the 1.46 script is not appended.
			return Storage.CreateQueryBuilder() + CoreLoginSchemaRes_1_47.tables;
		}

		protected override void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
		{
			// The base call runs first, so AllowTempPasswordLogin joins restriction_chat,
			// restriction_stats and the older login columns instead of replacing them.
			base.BuildUserLoginDataMapping(mapper);

			mapper.AddMapping(UserLoginAttributes.AllowTempPasswordLogin, "allow_temp_password_login");
		}

		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DACoreLoginSchema_1_47).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
