/*
 * Holds the settings of a recurring account transaction model: a periodicity id and start date, a
 * description, the last transaction date, a percentage flag and a collection of GL postings. Every
 * setter stores the value only when it differs from the current one and then calls
 * NotifyPropertyChanged with the property's name, so assigning the same value twice raises
 * nothing. The postings collection is created on first read, and its Changed event is relayed as a
 * change of Postings. Edits inside the collection therefore reach the same listeners as a replaced
 * collection. A small factory class gives its base type a delegate that builds an empty instance.
 */
using OBVATO.Utilities;
using System;
using System.Windows;

namespace OBVATO.Core.MetaData
{
    /// <summary> Modèle de préautorisation </summary>
    public class AccountTransactionModelDef : BaseMetaData
    {
        #region Private fields

        private int m_PeriodicityId;
        private DateTime? m_PeriodicityStart;
        private string m_Description;
        private DateTime? m_LastTransactionDate;
        private ObservableItemCollection<GLPostingMetaData> m_Postings;
        private bool m_ManageByPercentage;

        #endregion

        #region Public properties

        public int PeriodicityId
        {
            get { return m_PeriodicityId; }
            set
            {
                if (m_PeriodicityId != value)
                {
                    m_PeriodicityId = value;
                    NotifyPropertyChanged("PeriodicityId");
                }
            }
        }


        public DateTime? PeriodicityStart 
        {
            get { return m_PeriodicityStart; }
            set
            {
                // Nullable comparison is lifted: null against null counts as equal and raises
                // nothing, while null against any date, or the reverse, counts as a change.
                if (m_PeriodicityStart != value)
                {
                    m_PeriodicityStart = value;
                    NotifyPropertyChanged("PeriodicityStart");
                }
            }
        }


        public string Description
        {
            get { return m_Description; }
            set
            {
                if (m_Description != value)
                {
                    m_Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }


        public DateTime? LastTransactionDate
        {
            get { return m_LastTransactionDate; }
            set
            {
                if (m_LastTransactionDate != value)
                {
                    m_LastTransactionDate = value;
                    NotifyPropertyChanged("LastTransactionDate");
                }
            }
        }


        public bool ManageByPercentage 
        {
            get { return m_ManageByPercentage; }
            set
            {
                if (m_ManageByPercentage != value)
                {
                    m_ManageByPercentage = value;
                    NotifyPropertyChanged("ManageByPercentage");
                }
            }
        }


        public ObservableItemCollection<GLPostingMetaData> Postings
        {
            get
            {
                // Lazy creation means the getter never returns null; after Postings is set to
                // null, the next read builds a fresh empty collection and subscribes to it.
                if (m_Postings == null)
                {
                    m_Postings = new ObservableItemCollection<GLPostingMetaData>();
                    m_Postings.Changed += m_Postings_Changed;
                }
                return m_Postings;
            }
            set
            {
                if (m_Postings != value)
                {
                    // The handler is detached from the outgoing collection first, so later edits
                    // to a collection no longer held here do not raise Postings on this object.
                    if (m_Postings != null)
                    {
                        m_Postings.Changed -= m_Postings_Changed;
                    }
                    m_Postings = value;
                    if (m_Postings != null)
                    {
                        m_Postings.Changed += m_Postings_Changed;
                    }
                    NotifyPropertyChanged("Postings");
                }
            }
        }

        void m_Postings_Changed(object sender, EventArgs e)
        {
            NotifyPropertyChanged("Postings");
        }
        #endregion
    }

    public class AccountTransactionModelDefFactory : MetaDataFactoryRegister<AccountTransactionModelDef>
    {
        public AccountTransactionModelDefFactory() : base(() => new AccountTransactionModelDef()) { }
    }
}
