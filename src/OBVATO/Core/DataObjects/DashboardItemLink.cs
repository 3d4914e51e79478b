/*
 * Records one user's placement of a dashboard tile, with the link's own parameters, name, place
 * and size. The tile itself is cached in m_Item, either filled on first read through
 * DashboardItemCreator or set directly, and is kept in step with ItemId. A new id drops the cached
 * tile, and assigning a tile writes its Id into ItemId. The name is resolved from its stored id
 * into a LocalizableString and cached in m_Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A user's placement of a dashboard tile (business.dashboard_item_link): the tile, its own
    /// parameters (JSON in the row, see DADashboardItemLink), name, position and size.
    /// </summary>
    public class DashboardItemLink : BusinessObject
    {
        private LocalizableString m_Name;
        /// <summary>
        /// Cached tile; null means it has not been read yet or the last read failed.
        /// </summary>
        private DashboardItem m_Item;

        public DashboardItemLink(Context context = null) : base(context)
        {
        }

        public DashboardItemLink(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public DashboardItemLink(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DADashboardItemLink(Context.Storage);
        }

        public int UserId
        {
            get { return Attributes[DashboardItemLinkAttributes.UserId].CastTo<int>(); }
            set { SetAttribute(DashboardItemLinkAttributes.UserId, value); }
        }

        public int ItemId
        {
            get { return Attributes[DashboardItemLinkAttributes.ItemId].CastTo<int>(); }
            set
            {
                // Only when SetAttribute returns true is the cached tile dropped, so the next read
                // of Item loads the tile of the new id.
                if (SetAttribute(DashboardItemLinkAttributes.ItemId, value))
                    m_Item = null;
            }
        }

        /// <summary>
        /// The tile, read on first use unless a collection assigned it (AssignDashboardItems).
        /// </summary>
        public DashboardItem Item
        {
            get
            {
                // When Create cannot load the tile it returns null, so m_Item stays null and the
                // next read tries again. With no ItemId stored, no read is attempted.
                if (m_Item == null && Attributes[DashboardItemLinkAttributes.ItemId] != null)
                    m_Item = Singleton<DashboardItemCreator>.Instance.Create(ItemId, Context);
                return m_Item;
            }
            set
            {
                // The tile is cached before its id is written. Assigning null clears only the
                // cache and keeps ItemId. For example, with ItemId 5, setting Item to null and
                // then reading Item loads tile 5 again.
                m_Item = value;
                if (value != null)
                    SetAttribute(DashboardItemLinkAttributes.ItemId, value.Id, nameof(ItemId));
            }
        }

        public DashboardItemParams ItemLinkParams
        {
            // These parameters belong to the link and are kept apart from the tile's own
            // ItemParams; the as cast gives null when none are stored.
            get { return Attributes[DashboardItemLinkAttributes.ItemLinkParams] as DashboardItemParams; }
            set { SetAttribute(DashboardItemLinkAttributes.ItemLinkParams, value); }
        }

        /// <summary>
        /// The user's name of the tile, a localizable string of the "dashboard_item_link_name" list.
        /// </summary>
        public LocalizableString Name
        {
            get
            {
                // Resolved once from the stored id and kept in m_Name for later reads.
                if (m_Name == null && Attributes[DashboardItemLinkAttributes.Name] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.DashboardItemLinkName, Convert.ToInt32(Attributes[DashboardItemLinkAttributes.Name]), Context);
                return m_Name;
            }
            set { SetAttribute(DashboardItemLinkAttributes.Name, value, ref m_Name); }
        }

        public bool IsMatter
        {
            get { return Attributes[DashboardItemLinkAttributes.IsMatter].CastTo<bool>(); }
            set { SetAttribute(DashboardItemLinkAttributes.IsMatter, value); }
        }

        /// <summary>
        /// Place and size of this user's copy of the tile, stored apart from the tile's own Left,
        /// Top, Width and Height.
        /// </summary>
        public int Left
        {
            get { return Attributes[DashboardItemLinkAttributes.Left].CastTo<int>(); }
            set { SetAttribute(DashboardItemLinkAttributes.Left, value); }
        }

        public int Top
        {
            get { return Attributes[DashboardItemLinkAttributes.Top].CastTo<int>(); }
            set { SetAttribute(DashboardItemLinkAttributes.Top, value); }
        }

        public int Width
        {
            get { return Attributes[DashboardItemLinkAttributes.Width].CastTo<int>(); }
            set { SetAttribute(DashboardItemLinkAttributes.Width, value); }
        }

        public int Height
        {
            get { return Attributes[DashboardItemLinkAttributes.Height].CastTo<int>(); }
            set { SetAttribute(DashboardItemLinkAttributes.Height, value); }
        }
    }
}
