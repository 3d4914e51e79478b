/*
 * Extends the 2.1.0 business schema with one table, the id number descriptor, whose mapping adds a
 * confidential feature id column. Constructors chain down to the four-argument form, which
 * registers the table after the base constructor has registered its own tables. BuildCreateQuery
 * supplies the create script for this version.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema2_1_1 : DABusinessSchema2_1_0
	{
		private Logger m_logger = null;

		/// <summary>
		/// Keeps the entity type and schema name of the 2.1 series, so only the version differs
		/// from the base.
		/// </summary>
		public DABusinessSchema2_1_1(Version version, DbStorage storage) :
			this(typeof(BusinessEntity2), DABusinessSchema2_1_0.c_name, version, storage)
		{
		}

		public DABusinessSchema2_1_1(Type schemaType, String name, Version version, DbStorage storage) :
			base(schemaType, name, version, storage)
		{
			this.RegisterTable(BusinessEntity2.IdNumberDescriptor, "business.id_number_descriptor",
				new Action<StorageAttributesMapper>(this.BuildIdNumberDescriptorMapping));
		}

		public DABusinessSchema2_1_1(DbStorage storage) :
			this(new Version(1, 1), storage)
		{
		}

		protected virtual void BuildIdNumberDescriptorMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(IdNumberDescriptorAttributes.ConfidentialFeatureId, "confidential_feature_id");
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() + BusinessSchemaRes2_1_1.tables;
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema2_1_1");
				}
				return m_logger;
			}
		}

	}
}
