/*
 * Adds the form group table, with id, tracking columns, name and a public flag, and links forms
 * and form dependencies to it by adding a form_group_id column to each. The form and form
 * dependency mappings extend the inherited ones rather than replacing them, and BuildCreateQuery
 * supplies the 1.48 create script.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema_1_48 : DABusinessSchema_1_47
	{
		private Logger m_logger = null;

		public DABusinessSchema_1_48(DbStorage storage) :
			this(new Version(1, 48), storage)
		{
		}

		public DABusinessSchema_1_48(Version version, DbStorage storage) :
			base(version, storage)
		{
			this.RegisterTable(BusinessEntity.FormGroup, "business.form_group",
				new Action<StorageAttributesMapper>(this.BuildFormGroupMapping));
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_48.tables;
		}

		protected virtual void BuildFormGroupMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.Id, "id");
			// Tracking columns come from the shared helper, as in the other tables registered in
			// this chain.
			this.AddTrackingMappings(mapper);
			mapper.AddMapping(FormGroupAttributes.Name, "name");
			mapper.AddMapping(FormGroupAttributes.IsPublic, "is_public");
		}

		protected override void BuildFormMapping(StorageAttributesMapper mapper)
		{
			// The inherited columns are mapped first, so the form table keeps every earlier column
			// and gains form_group_id.
			base.BuildFormMapping(mapper);
			mapper.AddMapping(FormAttributes.FormGroupId, "form_group_id");
		}

		protected override void BuildFormDependencyMapping(StorageAttributesMapper mapper)
		{
			base.BuildFormDependencyMapping(mapper);
			mapper.AddMapping(FormDependencyAttributes.FormGroupId, "form_group_id");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_48");
				}
				return m_logger;
			}
		}

	}

}
