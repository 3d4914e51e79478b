/*
 * Holds the settings of a recurring supplier purchase model. These are a periodicity id and start
 * date, a description, an optional GL account, a transaction mode number, optional TPS and TVQ tax
 * amounts, the last transaction date, a matter id, a percentage flag and a collection of GL
 * postings. Each setter stores the value and calls NotifyPropertyChanged with its name only when
 * it differs from the stored one. Postings is built lazily and its Changed event is forwarded as a
 * Postings notification, so edits inside the collection and replacement of the whole collection
 * look the same to listeners. The factory hands its base a delegate that creates an empty
 * instance.
 */
using System;
using System.Windows;
using OBVATO.Utilities;

namespace OBVATO.Core.MetaData
{
    public class SupplierPurchaseModelDef : BaseMetaData
    {
        #region PrivateFields

        private int m_PeriodicityId;
        private DateTime? m_PeriodicityStart;
        private string m_Description;
        private int? m_GLAccountId;
        /// <summary>
        /// TransMode is a plain int with no range check, so any number is stored; 0 is the default.
        /// </summary>
        private int m_TransMode;
        /// <summary>
        /// The tax amounts are nullable and independent of each other and of the postings; in the
        /// setters, null stays distinct from 0.
        /// </summary>
        private decimal? m_TPSTaxAmount;
        private decimal? m_TVQTaxAmount;
        private DateTime? m_LastTransactionDate;
        private ObservableItemCollection<GLPostingMetaData> m_Postings;
        /// <summary>
        /// Non-nullable, so an unset matter is 0 rather than null.
        /// </summary>
        private int m_MatterId;
        private bool m_ManageByPercentage;

        #endregion

        #region PublicProperties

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


        public int? GLAccountId
        {
            get { return m_GLAccountId; }
            set
            {
                // Lifted comparison: going from null to 12 notifies, while 12 to 12 and null to
                // null do not.
                if (m_GLAccountId != value)
                {
                    m_GLAccountId = value;
                    NotifyPropertyChanged("GLAccountId");
                }
            }
        }


        public int TransMode
        {
            get { return m_TransMode; }
            set
            {
                if (m_TransMode != value)
                {
                    m_TransMode = value;
                    NotifyPropertyChanged("TransMode");
                }
            }
        }


        public decimal? TPSTaxAmount
        {
            get { return m_TPSTaxAmount; }
            set
            {
                if (m_TPSTaxAmount != value)
                {
                    m_TPSTaxAmount = value;
                    NotifyPropertyChanged("TPSTaxAmount");
                }
            }
        }


        public decimal? TVQTaxAmount
        {
            get { return m_TVQTaxAmount; }
            set
            {
                if (m_TVQTaxAmount != value)
                {
                    m_TVQTaxAmount = value;
                    NotifyPropertyChanged("TVQTaxAmount");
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


        public ObservableItemCollection<GLPostingMetaData> Postings
        {
            get
            {
                // Lazy creation ensures callers always get a collection, even after Postings was
                // set to null.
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
                    // Detach from the old collection before replacing it; otherwise its later
                    // Changed events would still raise Postings here.
                    if (m_Postings != null)
                    {
                        m_Postings.Changed -= m_Postings_Changed;
                    }
                    m_Postings = value;
                    if (m_Postings != null)
                    {
                        m_Postings.Changed += m_Postings_Changed;
                    }
                    // Raised once for the swap itself; later edits are reported through the
                    // handler below.
                    NotifyPropertyChanged("Postings");
                }
            }
        }

        /// <summary>
        /// Ignores the sender and arguments and reports every Changed event under the single name
        /// Postings.
        /// </summary>
        void m_Postings_Changed(object sender, EventArgs e)
        {
            NotifyPropertyChanged("Postings");
        }


        public int MatterId
        {
            get { return m_MatterId; }
            set
            {
                if (m_MatterId != value)
                {
                    m_MatterId = value;
                    NotifyPropertyChanged("MatterId");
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
        #endregion
    }

    public class SupplierPurchaseModelDefFactory : MetaDataFactoryRegister<SupplierPurchaseModelDef>
    {
        public SupplierPurchaseModelDefFactory() : base(() => new SupplierPurchaseModelDef()) { }
    }
}
