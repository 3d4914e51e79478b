/*
 * Schema version 1.23 adds the role object link table. It ties a role to an object, given by class
 * id and object id, and carries an exclude flag. The constructor registers the table after all
 * earlier ones, and the create script uses the 1.23 tables resource.
 */
namespace OBVATO.Core.DataAccess
{
    using OBVATO.Utilities.Logging;
	using System;
	using OBVATO.Utilities;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;

	#region DABusinessSchema_1_23 class

	internal class DABusinessSchema_1_23 : OBVATO.Core.DataAccess.DABusinessSchema_1_22
	{
		#region Constructors and destructor

		public DABusinessSchema_1_23(OBVATO.Core.Storage.DbStorage storage) :
			this(new System.Version(1, 23), storage)
		{
		}

		public DABusinessSchema_1_23(System.Version version, OBVATO.Core.Storage.DbStorage storage) :
			base(version, storage)
		{
			// The mapping is passed as a virtual method, so a later override would be picked up
			// without registering the table again.
			RegisterTable(BusinessEntity.RoleObjectLink, "business.role_object_link",
			              this.BuildRoleObjectLinkMapping);
		}

		protected override OBVATO.Core.DataObjects.QueryBuilder BuildCreateQuery()
		{
			return (this.Storage.CreateQueryBuilder() +
			        OBVATO.Core.DataAccess.Schema.Business.BusinessSchemaRes_1_23.tables);
		}

		protected virtual void BuildRoleObjectLinkMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(OBVATO.Core.DataObjects.StandardAttributes.Id, "id");
			this.AddTrackingMappings(mapper);
		    
			// Objects are identified by the pair object_class_id and object_id, the same pairing
			// the form dependency table uses.
			mapper.AddMapping(OBVATO.Core.DataObjects.RoleObjectLinkAttributes.ObjectClassId, "object_class_id");
			mapper.AddMapping(OBVATO.Core.DataObjects.RoleObjectLinkAttributes.ObjectId, "object_id");
			mapper.AddMapping(OBVATO.Core.DataObjects.RoleObjectLinkAttributes.RoleId, "role_id");
			mapper.AddMapping(OBVATO.Core.DataObjects.RoleObjectLinkAttributes.Exclude, "exclude");
		}

		#endregion

		#region Properties

		private OBVATO.Utilities.Logging.Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(
						"OBVATO.Core.DataAccess.DABusinessSchema_1_23");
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
