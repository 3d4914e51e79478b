/*
 * Stores the definition of a supplier credit as metadata: periodicity values, descriptive and
 * accounting ids, two optional tax amounts, a last-transaction date and a collection of
 * GLPostingMetaData postings. Every setter compares with the stored value and raises a
 * notification named after its property only on a difference. The postings collection is watched
 * too: its Changed events are forwarded as a Postings change, so listeners to this object see
 * edits inside the collection as well as replacement of the whole collection.
 */
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.MetaData
{
    public class SupplierCreditModelDef : BaseMetaData
    {
        #region Fields
        /// <summary>
        /// PeriodicityId, TransMode and MatterId are plain ints starting at 0, so assigning 0 to a
        /// new instance raises no notification.
        /// </summary>
        private int m_PeriodicityId;
        /// <summary>
        /// Nullable, so an unset start date is null rather than DateTime.MinValue; moving from null
        /// to any date notifies.
        /// </summary>
        private DateTime? m_PeriodicityStart;
        private string m_Description;
        private int? m_GLAccountId;
        private int m_TransMode;
        private decimal? m_TPSTaxAmount;
        private decimal? m_TVQTaxAmount;
        private DateTime? m_LastTransactionDate;
        private ObservableItemCollection<GLPostingMetaData> m_Postings;
        private int m_MatterId;
        #endregion
        #region Properties
        public int PeriodicityId
        {
            get
            {
                return this.m_PeriodicityId;
            }
            set
            {
                if (this.m_PeriodicityId != value)
                {
                    this.m_PeriodicityId = value;
                    this.NotifyPropertyChanged("PeriodicityId");
                }
            }
        }
        public DateTime? PeriodicityStart
        {
            get
            {
                return this.m_PeriodicityStart;
            }
            set
            {
                if (this.m_PeriodicityStart != value)
                {
                    this.m_PeriodicityStart = value;
                    this.NotifyPropertyChanged("PeriodicityStart");
                }
            }
        }
        public string Description
        {
            get
            {
                return this.m_Description;
            }
            set
            {
                // String comparison is by value, so assigning identical text held in another
                // string instance does not notify; null and an empty string count as different.
                if (this.m_Description != value)
                {
                    this.m_Description = value;
                    this.NotifyPropertyChanged("Description");
                }
            }
        }
        public int? GLAccountId
        {
            get
            {
                return this.m_GLAccountId;
            }
            set
            {
                // Null and 0 are distinct here, so clearing the account from 0 to null still
                // raises a notification.
                if (this.m_GLAccountId != value)
                {
                    this.m_GLAccountId = value;
                    this.NotifyPropertyChanged("GLAccountId");
                }
            }
        }

        public int TransMode
        {
            get
            {
                return this.m_TransMode;
            }
            set
            {
                if (this.m_TransMode != value)
                {
                    this.m_TransMode = value;
                    this.NotifyPropertyChanged("TransMode");
                }
            }
        }

        public decimal? TPSTaxAmount
        {
            get
            {
                return this.m_TPSTaxAmount;
            }
            set
            {
                // Decimal equality ignores trailing zeros: with 5.0 stored, assigning 5.00 leaves
                // 5.0 in place and notifies nothing, while null to 0 does notify.
                if (this.m_TPSTaxAmount != value)
                {
                    this.m_TPSTaxAmount = value;
                    this.NotifyPropertyChanged("TPSTaxAmount");
                }
            }
        }

        public decimal? TVQTaxAmount
        {
            get
            {
                return this.m_TVQTaxAmount;
            }
            set
            {
                if (this.m_TVQTaxAmount != value)
                {
                    this.m_TVQTaxAmount = value;
                    this.NotifyPropertyChanged("TVQTaxAmount");
                }
            }
        }

        public DateTime? LastTransactionDate
        {
            get
            {
                return this.m_LastTransactionDate;
            }
            set
            {
                if (this.m_LastTransactionDate != value)
                {
                    this.m_LastTransactionDate = value;
                    this.NotifyPropertyChanged("LastTransactionDate");
                }
            }
        }
        public ObservableItemCollection<GLPostingMetaData> Postings
        {
            get
            {
                // First read creates an empty collection and hooks its Changed event, so postings
                // added before any assignment are still reported.
                if (this.m_Postings == null)
                {
                    this.m_Postings = new ObservableItemCollection<GLPostingMetaData>();
                    this.m_Postings.Changed += new EventHandler(m_Postings_Changed);
                }
                return this.m_Postings;
            }
            set
            {
                if (this.m_Postings != value)
                {
                    // Unhooking the old collection first keeps it from raising Postings
                    // notifications after it is replaced; a new delegate with the same target and
                    // method removes the earlier subscription.
                    if (this.m_Postings != null)
                    {
                        this.m_Postings.Changed -= new EventHandler(m_Postings_Changed);
                    }
                    this.m_Postings = value;
                    if (this.m_Postings != null)
                    {
                        this.m_Postings.Changed += new EventHandler(m_Postings_Changed);
                    }
                    this.NotifyPropertyChanged("Postings");
                }
            }
        }

        public int MatterId
        {
            get
            {
                return this.m_MatterId;
            }
            set
            {
                if (this.m_MatterId != value)
                {
                    this.m_MatterId = value;
                    this.NotifyPropertyChanged("MatterId");
                }
            }
        }
        #endregion

        /// <summary>
        /// Collapses any Changed event from the postings into one Postings notification, whatever
        /// changed inside.
        /// </summary>
        private void m_Postings_Changed(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged("Postings");
        }
    }
}
