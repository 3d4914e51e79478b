/*
 * Defines business schema version 1.40 as a subclass of 1.39. It returns the 1.40 tables script
 * and adds a no-approver-selection column to the form mapping. That column comes after the form
 * columns from 1.33, 1.34, 1.35 and the earlier versions.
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
	internal class DABusinessSchema_1_40 : DABusinessSchema_1_39
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at Major 1, Minor 40 and chains to the (version, storage) overload.
		/// </summary>
		public DABusinessSchema_1_40(DbStorage storage)
			: this(new Version(1, 40), storage)
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DABusinessSchema_1_40(Version version, DbStorage storage)
			: base(version, storage)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Returns only the 1.40 tables resource; no script from 1.39 is appended.
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_40.tables;
		}

		protected override void BuildFormMapping(StorageAttributesMapper mapper)
		{
			// Keeps all inherited form columns by calling base first. The form map then holds
			// matter_description, intervenor_roles and repititive, followed by
			// no_approver_selection.
			base.BuildFormMapping(mapper);
			mapper.AddMapping(FormAttributes.NoApproverSelection, "no_approver_selection");
		}
		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABusinessSchema_1_39).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
