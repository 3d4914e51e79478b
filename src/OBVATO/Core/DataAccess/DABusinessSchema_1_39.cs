/*
 * Defines business schema version 1.39 as a subclass of 1.38. It supplies the 1.39 tables script
 * and reshapes the stenography mapping. The attribute for the user login id is dropped, and an
 * actor id column is mapped in its place.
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
	internal class DABusinessSchema_1_39 : DABusinessSchema_1_38
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at 1.39; the second constructor passes a subclass's version through
		/// unchanged.
		/// </summary>
		public DABusinessSchema_1_39(DbStorage storage)
			: this(new Version(1, 39), storage)
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DABusinessSchema_1_39(Version version, DbStorage storage)
			: base(version, storage)
		{ }

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Only the 1.39 tables resource is returned, without the 1.38 script.
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_39.tables;
		}

		protected override void BuildStenographyMapping(StorageAttributesMapper mapper)
		{
			base.BuildStenographyMapping(mapper);
			// Removal has to follow the base call, so that any UserLoginId mapping the parent
			// chain added is taken out. Done before the base call, the parent would map it again.
			mapper.RemoveMapping(StenographyAttributes.UserLoginId);
			mapper.AddMapping(StenographyAttributes.ActorId, "actor_id");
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
