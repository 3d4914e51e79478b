/*
 * Defines core login schema version 1.43 as a subclass of 1.42. It returns the 1.43 tables script
 * and adds a chat restriction column to the user login mapping. The column comes after all the
 * user login columns the parent chain maps.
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
	public class DACoreLoginSchema_1_43 : DACoreLoginSchema_1_42
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at Major 1, Minor 43 and forwards to the (storage, version)
		/// constructor.
		/// </summary>
		public DACoreLoginSchema_1_43(DbStorage storage)
			: this(storage, new Version(1, 43))
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DACoreLoginSchema_1_43(DbStorage storage, Version version)
			: base(storage, version)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Only the 1.43 tables resource is returned; the 1.42 data script is not appended.
			return Storage.CreateQueryBuilder() + CoreLoginSchemaRes_1_43.tables;
		}

		protected override void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
		{
			// Base user login columns are mapped first. Skipping this call would leave the login
			// map holding only restriction_chat.
			base.BuildUserLoginDataMapping(mapper);

			mapper.AddMapping(UserLoginAttributes.RestrictionChat, "restriction_chat");
		}

		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DACoreLoginSchema_1_43).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
