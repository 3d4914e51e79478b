/*
 * Keeps one row of a paged list: its index, its data (null until loaded) and its selection.
 * IsLoaded is derived from Data, so each Data change raises notices for both properties. Load and
 * LoadAsync pass the index to the owning list only while the row has no data.
 */
using System.ComponentModel;

namespace OBVATO.Utilities
{
    /// <summary>
    /// A row of a VirtualList. It is created empty for a row whose page isn't loaded yet; the
    /// list sets its Data when the page arrives, and bindings hear of it through PropertyChanged.
    /// </summary>
    public class VirtualListItem<T> : IVirtualListItem, INotifyPropertyChanged where T : class
    {
        private readonly VirtualList<T> m_List;
        private readonly int m_Index;
        private T m_Data;
        private bool m_IsSelected;

        public VirtualListItem(VirtualList<T> list, int index)
        {
            m_List = list;
            m_Index = index;
        }

        public VirtualListItem(VirtualList<T> list, int index, T data)
            : this(list, index)
        {
            m_Data = data;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public VirtualList<T> List
        {
            get { return m_List; }
        }

        public int Index
        {
            get { return m_Index; }
        }

        public T Data
        {
            get { return m_Data; }
            set
            {
                // Compared by reference, so setting the same object again raises nothing, while an
                // equal but different object still raises both notices.
                if (!ReferenceEquals(m_Data, value))
                {
                    m_Data = value;
                    OnPropertyChanged(nameof(Data));
                    // IsLoaded has no field of its own, so its notice has to follow every Data
                    // change, including a reset to null.
                    OnPropertyChanged(nameof(IsLoaded));
                }
            }
        }

        object IVirtualListItem.Data
        {
            get { return m_Data; }
        }

        public bool IsLoaded
        {
            get { return m_Data != null; }
        }

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                if (m_IsSelected != value)
                {
                    m_IsSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public void Load()
        {
            if (!IsLoaded)
            {
                m_List.Load(m_Index);
            }
        }

        public void LoadAsync()
        {
            if (!IsLoaded)
            {
                m_List.LoadAsync(m_Index);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copied to a local first, so a handler removed between the check and the call leaves
            // no null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
