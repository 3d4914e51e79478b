/*
 * Defines core login schema version 1.46 as a subclass of 1.45. It returns the 1.46 tables script
 * and adds a statistics restriction column to the user login mapping. That column sits next to the
 * chat restriction added in 1.43.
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
	public class DACoreLoginSchema_1_46 : DACoreLoginSchema_1_45
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at 1.46; the second constructor forwards a caller-supplied version to
		/// 1.45.
		/// </summary>
		public DACoreLoginSchema_1_46(DbStorage storage)
			: this(storage, new Version(1, 46))
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DACoreLoginSchema_1_46(DbStorage storage, Version version)
			: base(storage, version)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Only the 1.46 tables resource is returned; the 1.45 tables and procedure scripts are
			// not appended.
			return Storage.CreateQueryBuilder() + CoreLoginSchemaRes_1_46.tables;
		}

		protected override void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
		{
			// This call runs the 1.43 override through the chain, so the login map holds
			// restriction_chat before restriction_stats is added.
			base.BuildUserLoginDataMapping(mapper);

			mapper.AddMapping(UserLoginAttributes.RestrictionStats, "restriction_stats");
		}

		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DACoreLoginSchema_1_45).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
