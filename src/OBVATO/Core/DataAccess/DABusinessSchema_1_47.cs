/*
 * Adds the guide table to the 1.46 business schema: id, tracking columns, object class id, object
 * id and an active flag. The two constructors differ only in whether the version is fixed at 1.47
 * or passed up by a subclass.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema_1_47 : DABusinessSchema_1_46
	{
		private Logger m_logger = null;

		public DABusinessSchema_1_47(DbStorage storage) :
			this(new Version(1, 47), storage)
		{
		}

		public DABusinessSchema_1_47(Version version, DbStorage storage) :
			base(version, storage)
		{
			// The delegate binds this.BuildGuideMapping virtually, so on a 1.60 instance the
			// override there runs and also maps is_url and url.
			this.RegisterTable(BusinessEntity.Guide, "business.guide",
				new Action<StorageAttributesMapper>(this.BuildGuideMapping));
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_47.tables;
		}

		protected virtual void BuildGuideMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
			mapper.AddMapping(GuideAttributes.ObjectClassId, "object_class_id");
			mapper.AddMapping(GuideAttributes.ObjectId, "object_id");
			mapper.AddMapping(GuideAttributes.IsActive, "is_active");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_47");
				}
				return m_logger;
			}
		}

	}

}
