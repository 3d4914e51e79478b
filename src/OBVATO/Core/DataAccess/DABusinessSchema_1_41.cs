/*
 * Defines business schema version 1.41 as a subclass of 1.40. It registers a new dashboard item
 * link table with its own column mapping and supplies the 1.41 tables script. It also reshapes the
 * dashboard item mapping: rank is dropped, and name, class ids, an imposed flag and four position
 * and size columns are added. The link and item mappings use the same four b_ column names for
 * Left, Top, Width and Height.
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
	internal class DABusinessSchema_1_41 : DABusinessSchema_1_40
	{
		#region Public Constructors

		/// <summary>
		/// Pins the version at 1.41. Either constructor path ends in the registration below.
		/// </summary>
		public DABusinessSchema_1_41(DbStorage storage)
			: this(new Version(1, 41), storage)
		{ }

		#endregion Public Constructors

		#region Protected Constructors

		public DABusinessSchema_1_41(Version version, DbStorage storage)
			: base(version, storage)
		{
			// Registration lives in the constructor, so every later schema whose constructor
			// chains through here also has this table. The method group binds virtually, so an
			// override of BuildDashboardItemLinkMapping in a subclass is the one that gets used.
			RegisterTable(BusinessEntity.DashboardItemLink, "business.dashboard_item_link", BuildDashboardItemLinkMapping);
		}

		#endregion Protected Constructors

		#region Private Methods
		protected override QueryBuilder BuildCreateQuery()
		{
			// Only the 1.41 tables resource is returned; the 1.40 script is not appended.
			return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_41.tables;
		}

		#endregion Private Methods

		#region Protected Methods

		/// <summary>
		/// A new mapping with no base to call. It maps id first, then the columns from the
		/// inherited AddTrackingMappings helper, then the link's own columns.
		/// </summary>
		protected virtual void BuildDashboardItemLinkMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.Id, "id");
			AddTrackingMappings(mapper);
			mapper.AddMapping(DashboardItemLinkAttributes.ItemId, "item_id");
			mapper.AddMapping(DashboardItemLinkAttributes.ItemLinkParams, "itemlink_params");
			mapper.AddMapping(DashboardItemLinkAttributes.Name, "name");
			mapper.AddMapping(DashboardItemLinkAttributes.UserId, "user_id");
			mapper.AddMapping(DashboardItemLinkAttributes.IsMatter, "is_matter");
			mapper.AddMapping(DashboardItemLinkAttributes.Left, "b_left");
			mapper.AddMapping(DashboardItemLinkAttributes.Top, "b_top");
			mapper.AddMapping(DashboardItemLinkAttributes.Width, "b_width");
			mapper.AddMapping(DashboardItemLinkAttributes.Height, "b_height");
		}

		protected override void BuildDashboardItemMapping(StorageAttributesMapper mapper)
		{
			base.BuildDashboardItemMapping(mapper);

			// The rank mapping is removed after the base call, so a rank entry added by the parent
			// chain is dropped. The new columns are then added in its place.
			mapper.RemoveMapping(RankAttributes.Rank);
			mapper.AddMapping(DashboardItemAttributes.Name, "name");
			mapper.AddMapping(DashboardItemAttributes.ObjectClassIds, "object_class_ids");
			mapper.AddMapping(DashboardItemAttributes.IsImposed, "is_imposed");
			mapper.AddMapping(DashboardItemAttributes.Left, "b_left");
			mapper.AddMapping(DashboardItemAttributes.Top, "b_top");
			mapper.AddMapping(DashboardItemAttributes.Width, "b_width");
			mapper.AddMapping(DashboardItemAttributes.Height, "b_height");
		}
		#endregion Protected Methods

		#region Private Properties

		private Logger Log
		{
			get { return m_logger ?? (m_logger = Logger.GetLogger(typeof(DABusinessSchema_1_41).FullName)); }
		}
		private Logger m_logger;

		#endregion Private Properties
	}
}
