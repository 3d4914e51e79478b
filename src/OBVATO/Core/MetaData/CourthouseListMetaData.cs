/*
 * Wraps a collection of courthouses so that both replacing the collection and any Changed event it
 * raises appear to listeners as a Courthouses property change. The field starts null and is never
 * created lazily.
 */
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.MetaData
{
    public class CourthouseList : BaseMetaData
    {
        private ObservableItemCollection<Courthouse> m_Courthouses;
        public ObservableItemCollection<Courthouse> Courthouses
        {
            get { return m_Courthouses; }
            set
            {
                if (m_Courthouses != value)
                {
                    // Detaching from the old collection before the swap stops it from raising
                    // Courthouses on this object after it has been replaced. Assigning null leaves
                    // no subscription behind.
                    if (m_Courthouses != null)
                    {
                        m_Courthouses.Changed -= m_Courthouses_Changed;
                    }
                    m_Courthouses = value;
                    if (m_Courthouses != null)
                    {
                        m_Courthouses.Changed += m_Courthouses_Changed;
                    }
                    NotifyPropertyChanged("Courthouses");
                }
            }
        }

        /// <summary>
        /// Forwards any change inside the collection under the single name Courthouses, whatever
        /// item or event caused it.
        /// </summary>
        void m_Courthouses_Changed(object sender, EventArgs e)
        {
            NotifyPropertyChanged("Courthouses");
        }
    }

    public class CourthouseListFactory : MetaDataFactoryRegister<CourthouseList>
    {
        public CourthouseListFactory()
            : base(() => new CourthouseList())
        {
        }
    }
}
