/*
 * Registers two tables on top of 1.54: matter forms, which tie a form to a matter with a guid id,
 * navigation title and web hooks url, and matter form item links, which hold an answer per form
 * item link within a matter form. The constructor registers both after the base tables, each with
 * its own virtual mapping method.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;
	
	internal class DABusinessSchema_1_55 : DABusinessSchema_1_54
	{
		private Logger m_logger = null;

		public DABusinessSchema_1_55(DbStorage storage) :
			this(new Version(1, 55), storage)
		{
		}

		public DABusinessSchema_1_55(Version version, DbStorage storage) :
			base(version, storage)
		{
			this.RegisterTable(BusinessEntity.MatterForm, "business.matter_form",
				new Action<StorageAttributesMapper>(this.BuildMatterFormMapping));
			this.RegisterTable(BusinessEntity.MatterFormItemLink, "business.matter_form_item_link",
				new Action<StorageAttributesMapper>(this.BuildMatterFormItemLinkMapping));
		}

		protected virtual void BuildMatterFormMapping(StorageAttributesMapper mapper)
		{
			// Id and tracking columns are mapped first, as in the other tables registered from
			// 1.47 on.
			mapper.AddMapping(StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
			mapper.AddMapping(MatterFormAttributes.FormId, "form_id");
			mapper.AddMapping(MatterFormAttributes.MatterId, "matter_id");
			// Both tables map their own GUIDId attribute to a guid_id column.
			mapper.AddMapping(MatterFormAttributes.GUIDId, "guid_id");
			mapper.AddMapping(MatterFormAttributes.NavTitle, "nav_title");
			mapper.AddMapping(MatterFormAttributes.WebHooksUrl, "web_hooks_url");
		}

		protected virtual void BuildMatterFormItemLinkMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
			mapper.AddMapping(MatterFormItemLinkAttributes.MatterFormId, "matter_form_id");
			mapper.AddMapping(MatterFormItemLinkAttributes.FormItemLinkId, "form_item_link_id");
			mapper.AddMapping(MatterFormItemLinkAttributes.GUIDId, "guid_id");
			mapper.AddMapping(MatterFormItemLinkAttributes.Answer, "answer");
			// The parent id uses the shared hierarchical attribute rather than one of its own,
			// mapped to parent_id.
			mapper.AddMapping(HierarchicalAttributes.ParentId, "parent_id");
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_55.tables;
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_55");
				}
				return m_logger;
			}
		}

	}
}
