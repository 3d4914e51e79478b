/*
 * Defines business schema version 1.34 as a subclass of 1.33. It returns the 1.34 tables script as
 * the creation query and extends the form mapping with an intervenor roles column. All the form
 * columns added in 1.33 and earlier are kept.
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
	internal class DABusinessSchema_1_34 : DABusinessSchema_1_33
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at Major 1, Minor 34. The (version, storage) overload carries a
		/// subclass's own version up the chain.
		/// </summary>
		public DABusinessSchema_1_34(DbStorage storage)
			: this(new Version(1, 34), storage)
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DABusinessSchema_1_34(Version version, DbStorage storage)
			: base(version, storage)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Only the 1.34 tables resource is used; the 1.33 tables script is not appended.
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_34.tables;
		}

		protected override void BuildFormMapping(StorageAttributesMapper mapper)
		{
			// The base call runs first, so this override stacks on the 1.33 override and the form
			// map ends with both matter_description and intervenor_roles.
			base.BuildFormMapping(mapper);
			mapper.AddMapping(FormAttributes.IntervenorRoles, "intervenor_roles");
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
