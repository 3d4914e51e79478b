/*
 * Holds one selectable value of a filter: an integer id, an optional string id and color, and the
 * flags for selection, match, exclusion and unselectability, each set through SetProperty.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Filter
{
    public class FilterItem : BaseFilter
    {
        private int m_Id;
        private string m_StringId;
        private string m_Color;
        private bool m_IsSelected;
        private bool m_HasMatches;
        private bool m_IsExcluded;
        private bool m_Unselectable;

        public FilterItem(int id, string name, bool isExcluded = false)
                : base(name)
        {
            Id = id;
            IsExcluded = isExcluded;
        }

        public FilterItem(int id, string name, string color, bool isExcluded = false)
                : base(name)
        {
            Id = id;
            Color = color;
            IsExcluded = isExcluded;
        }

        /// <summary>
        /// A string id becomes the integer Id through string.GetHashCode, which on .NET Core and
        /// later differs between process runs. Strings with equal hashes collide, and
        /// MultiFilter.Add then rejects the second item. A null id leaves Id at 0.
        /// </summary>
        public FilterItem(string id, string name, bool isExcluded = false)
                : base(name)
        {
            StringId = id;
            if (StringId != null)
                Id = StringId.GetHashCode();
            IsExcluded = isExcluded;
        }
        /// <summary>
        /// The id also serves as the display name.
        /// </summary>
        public FilterItem(string id, bool isExcluded = false)
            : this(id, id, isExcluded)
        {
        }

        public int Id
        {
            get { return m_Id; }
            set { SetProperty(ref m_Id, value); }
        }
        public string StringId
        {
            get { return m_StringId; }
            set { SetProperty(ref m_StringId, value); }
        }
        public string Color
        {
            get { return m_Color; }
            set { SetProperty(ref m_Color, value); }
        }
        /// <summary>
        /// MultiFilter listens to each item's property changes and raises its own IsSelected and
        /// DetailedName notifications from them.
        /// </summary>
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set { SetProperty(ref m_IsSelected, value); }
        }
        public bool HasMatches
        {
            get { return m_HasMatches; }
            set { SetProperty(ref m_HasMatches, value); }
        }
        public bool IsExcluded
        {
            get { return m_IsExcluded; }
            set { SetProperty(ref m_IsExcluded, value); }
        }
        public bool Unselectable
        {
            get { return m_Unselectable; }
            set { SetProperty(ref m_Unselectable, value); }
        }
    }
}
