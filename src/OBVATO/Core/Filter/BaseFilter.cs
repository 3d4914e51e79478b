using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Common base of the filters and their items: a display name, an open state and the change
    /// notification that SetProperty raises.
    /// </summary>
    public abstract class BaseFilter : INotifyPropertyChanged
    {
        private string m_Name;
        private bool m_IsOpen;

        protected BaseFilter(string name)
        {
            m_Name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return m_Name; }
            set { SetProperty(ref m_Name, value); }
        }

        public bool IsOpen
        {
            get { return m_IsOpen; }
            set { SetProperty(ref m_IsOpen, value); }
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged for the calling property, only when the
        /// value changes; returns whether it changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
