/*
 * Holds one dashboard tile as attribute-backed properties, read and written by DADashboardItem
 * through Context.Storage. Most properties read their attribute through CastTo and write it with
 * SetAttribute. Name and Description are the only derived values: each is resolved from a stored
 * id into a LocalizableString of its own list, then cached in a field on first read.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A dashboard tile (business.dashboard_item): its system kind, its parameters (JSON in the
    /// row, see DADashboardItem), the classes it applies to and its place on the dashboard.
    /// </summary>
    public class DashboardItem : BusinessObject
    {
        /// <summary>
        /// Caches of the localized name and description, filled on first read from the stored ids.
        /// </summary>
        private LocalizableString m_Name;
        private LocalizableString m_Description;

        public DashboardItem(Context context = null) : base(context)
        {
        }

        public DashboardItem(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public DashboardItem(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DADashboardItem(Context.Storage);
        }

        public int SystemId
        {
            get { return Attributes[DashboardItemAttributes.SystemId].CastTo<int>(); }
            set { SetAttribute(DashboardItemAttributes.SystemId, value); }
        }

        public DashboardItemParams ItemParams
        {
            // The as cast yields null when the attribute is missing or holds another type, so
            // callers must handle a tile without parameters.
            get { return Attributes[DashboardItemAttributes.ItemParams] as DashboardItemParams; }
            set { SetAttribute(DashboardItemAttributes.ItemParams, value); }
        }

        public bool IsMatter
        {
            get { return Attributes[DashboardItemAttributes.IsMatter].CastTo<bool>(); }
            set { SetAttribute(DashboardItemAttributes.IsMatter, value); }
        }

        /// <summary>
        /// The name, a localizable string of the "dashboard_item_name" list.
        /// </summary>
        public LocalizableString Name
        {
            get
            {
                // Resolved only while m_Name is null and an id is stored; later reads reuse the
                // cached string.
                if (m_Name == null && Attributes[DashboardItemAttributes.Name] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.DashboardItemName, Convert.ToInt32(Attributes[DashboardItemAttributes.Name]), Context);
                return m_Name;
            }
            set { SetAttribute(DashboardItemAttributes.Name, value, ref m_Name); }
        }

        /// <summary>
        /// The description, a localizable string of the "dashboard_item_description" list.
        /// </summary>
        public LocalizableString Description
        {
            get
            {
                // Resolved only while m_Description is null and an id is stored, then kept for
                // later reads.
                if (m_Description == null && Attributes[DashboardItemAttributes.Description] != null)
                    m_Description = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.DashboardItemDescription, Convert.ToInt32(Attributes[DashboardItemAttributes.Description]), Context);
                return m_Description;
            }
            set { SetAttribute(DashboardItemAttributes.Description, value, ref m_Description); }
        }

        /// <summary>
        /// The classes of the objects the tile is shown for (a matter's tiles, ...).
        /// </summary>
        public int[] ObjectClassIds
        {
            get { return Attributes[DashboardItemAttributes.ObjectClassIds].CastTo<int[]>(); }
            // SetNullableAttribute accepts a null array, so the list of classes can be cleared.
            // The getter casts the stored value back to int[].
            set { SetNullableAttribute(DashboardItemAttributes.ObjectClassIds, value); }
        }

        public bool IsImposed
        {
            get { return Attributes[DashboardItemAttributes.IsImposed].CastTo<bool>(); }
            set { SetAttribute(DashboardItemAttributes.IsImposed, value); }
        }

        /// <summary>
        /// Left, Top, Width and Height give the tile's place and size on the dashboard, stored as
        /// given.
        /// </summary>
        public int Left
        {
            get { return Attributes[DashboardItemAttributes.Left].CastTo<int>(); }
            set { SetAttribute(DashboardItemAttributes.Left, value); }
        }

        public int Top
        {
            get { return Attributes[DashboardItemAttributes.Top].CastTo<int>(); }
            set { SetAttribute(DashboardItemAttributes.Top, value); }
        }

        public int Width
        {
            get { return Attributes[DashboardItemAttributes.Width].CastTo<int>(); }
            set { SetAttribute(DashboardItemAttributes.Width, value); }
        }

        public int Height
        {
            get { return Attributes[DashboardItemAttributes.Height].CastTo<int>(); }
            set { SetAttribute(DashboardItemAttributes.Height, value); }
        }
    }
}
