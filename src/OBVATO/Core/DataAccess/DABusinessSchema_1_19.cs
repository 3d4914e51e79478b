/*
 * Schema version 1.19 adds four form tables to the business schema. Its constructor registers each
 * entity with a table name and a mapping builder. The builders are passed as delegates to virtual
 * methods, so the later overrides in 1.24 and 1.25 have their columns picked up without
 * registering the tables again. The create script joins the 1.19 tables and data resources.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
	using OBVATO.Utilities.Logging;
	using System;
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;

	#region DABusinessSchema_1_19 class

	internal class DABusinessSchema_1_19 : OBVATO.Core.DataAccess.DABusinessSchema_1_18
	{
		#region Constructors and destructor

		public DABusinessSchema_1_19(OBVATO.Core.Storage.DbStorage storage) :
			this(new System.Version(1, 19), storage)
		{
		}

		/// <summary>
		/// Base constructors finish first, so the tables registered by earlier versions are
		/// registered before these four.
		/// </summary>
		public DABusinessSchema_1_19(System.Version version, OBVATO.Core.Storage.DbStorage storage) :
			base(version, storage)
		{
			// Each delegate is bound to this instance's virtual method, so the override in a
			// subclass is the one that runs when the mapping is built. For example, the 1.24 form
			// mapping adds is_guide after these columns.
			RegisterTable(BusinessEntity.Form, "business.form", this.BuildFormMapping);
			RegisterTable(BusinessEntity.FormItem, "business.form_item", this.BuildFormItemMapping);
			RegisterTable(BusinessEntity.FormItemLink, "business.form_item_link", this.BuildFormItemLinkMapping);
			RegisterTable(BusinessEntity.FormDependency, "business.form_dependency", this.BuildFormDependencyMapping);
		}

		#endregion

		#region Overrides of DABusinessSchema_1_0_0

		protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
		{
			// Each + appends one resource to the builder: first the table definitions, then the
			// data resource.
			return (this.Storage.CreateQueryBuilder() +
			        OBVATO.Core.DataAccess.Schema.Business.BusinessSchemaRes_1_19.tables +
			        OBVATO.Core.DataAccess.Schema.Business.BusinessSchemaRes_1_19.data);
		}

		/// <summary>
		/// Unlike the other three form tables, forms also get the lifetime columns from
		/// AddLifetimeMappings.
		/// </summary>
		protected virtual void BuildFormMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(OBVATO.Core.DataObjects.StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
			this.AddLifetimeMappings(mapper);
			mapper.AddMapping(OBVATO.Core.DataObjects.FormAttributes.Name, "name");
			mapper.AddMapping(OBVATO.Core.DataObjects.FormAttributes.ApprovalRequired, "approval_required");
		}

		protected virtual void BuildFormItemMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(OBVATO.Core.DataObjects.StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
			mapper.AddMapping(OBVATO.Core.DataObjects.FormItemAttributes.Label, "label");
			mapper.AddMapping(OBVATO.Core.DataObjects.FormItemAttributes.ItemType, "item_type");
			mapper.AddMapping(OBVATO.Core.DataObjects.FormItemAttributes.ServiceClassName, "service_class_name");
			mapper.AddMapping(OBVATO.Core.DataObjects.FormItemAttributes.Code, "code");
		}

		protected virtual void BuildFormItemLinkMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(OBVATO.Core.DataObjects.StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
			mapper.AddMapping(OBVATO.Core.DataObjects.FormItemLinkAttributes.FormId, "form_id");
			mapper.AddMapping(OBVATO.Core.DataObjects.FormItemLinkAttributes.FormItemId, "form_item_id");
			// Parent and rank come from the shared hierarchical and rank attribute sets, not from
			// FormItemLinkAttributes.
			mapper.AddMapping(OBVATO.Core.DataObjects.HierarchicalAttributes.ParentId, "parent_id");
			mapper.AddMapping(OBVATO.Core.DataObjects.FormItemLinkAttributes.IsRequired, "is_required");
			mapper.AddMapping(OBVATO.Core.DataObjects.RankAttributes.Rank, "rank");
		}

		protected virtual void BuildFormDependencyMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(OBVATO.Core.DataObjects.StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
			mapper.AddMapping(OBVATO.Core.DataObjects.FormDependencyAttributes.ObjectClassId, "object_class_id");
			mapper.AddMapping(OBVATO.Core.DataObjects.FormDependencyAttributes.ObjectId, "object_id");
			mapper.AddMapping(OBVATO.Core.DataObjects.FormDependencyAttributes.ClassificationItemIds, "classification_item_ids");
			// The attribute is named ClassificationItemTextIds but the column is
			// classification_item_text. A change to either name must keep this pairing.
			mapper.AddMapping(OBVATO.Core.DataObjects.FormDependencyAttributes.ClassificationItemTextIds, "classification_item_text");
		}

		#endregion

		#region Properties

		private OBVATO.Utilities.Logging.Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					// The logger is created on the first read and cached in m_logger. The name
					// string ties it to this class.
					m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(
						"OBVATO.Core.DataAccess.DABusinessSchema_1_19");
				}

				return m_logger;
			}
		}

		#endregion

		#region Fields

		private OBVATO.Utilities.Logging.Logger m_logger;

		#endregion
	}

	#endregion
}
