/*
 * View model for one option in a filter list. Checked, Label, Count and Value raise a
 * property-change notification only when the new value differs from the old one, so bound controls
 * get no redundant events. AssociatedObject carries the source object behind the option;
 * JCBOPropertyFilter stores a property definition there and casts it back when filtering.
 */
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.UI
{
    public class JCFilterItem : JCCoreView
    {
        public JCFilterItem()
            : base(null, null)
        {
        }

        private bool m_Checked;
        public bool Checked
        {
            get
            {
                return m_Checked;
            }
            set
            {
                if (m_Checked != value)
                {
                    m_Checked = value;
                    NotifyPropertyChanged("Checked");
                }
            }
        }

        private string m_Label;
        public string Label
        {
            get
            {
                return m_Label;
            }
            set
            {
                if (m_Label != value)
                {
                    m_Label = value;
                    NotifyPropertyChanged("Label");
                }
            }
        }

        private int m_Count;
        public int Count
        {
            get
            {
                return m_Count;
            }
            set
            {
                if (m_Count != value)
                {
                    m_Count = value;
                    NotifyPropertyChanged("Count");
                }
            }
        }

        private string m_Value;
        public string Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                if (m_Value != value)
                {
                    m_Value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Plain auto-property, so changing it raises no notification.
        /// </summary>
        public Object AssociatedObject
        {
            get;
            set;
        }
    }
}
