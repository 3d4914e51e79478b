/*
 * Adds the form item condition table to the 1.55 schema, mapping a parent form item id, a form
 * item id and an answer besides id and tracking columns, and returns the 1.56 create script.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema_1_56 : DABusinessSchema_1_55
	{
		private Logger m_logger = null;

		/// <summary>
		/// Fixes the version at 1.56 and passes it up the chain.
		/// </summary>
		public DABusinessSchema_1_56(DbStorage storage) :
			this(new Version(1, 56), storage)
		{
		}

		public DABusinessSchema_1_56(Version version, DbStorage storage) :
			base(version, storage)
		{
			this.RegisterTable(BusinessEntity.FormItemCondition, "business.form_item_condition",
				new Action<StorageAttributesMapper>(this.BuildFormItemConditionMapping));
		}

		/// <summary>
		/// Bound as a delegate in the constructor; being virtual, a subclass override runs in its
		/// place for this table.
		/// </summary>
		protected virtual void BuildFormItemConditionMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
			mapper.AddMapping(FormItemConditionAttributes.ParentFormItemId, "parent_form_item_id");
			mapper.AddMapping(FormItemConditionAttributes.FormItemId, "form_item_id");
			mapper.AddMapping(FormItemConditionAttributes.Answer, "answer");
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_56.tables;
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_56");
				}
				return m_logger;
			}
		}

	}
}
