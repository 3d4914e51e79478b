/*
 * Describes one applied amount on a date as metadata, together with a list of
 * ApplicableTransactions rows, each holding an id, a target id and applied amount, fee, outlay and
 * two tax values. Date and Amount notify on change; the list property does not.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Core.MetaData
{
    public class PPAAppliedDetail : BaseMetaData
    {
        #region Fields
        private DateTime m_Date;
        private decimal m_Amount;
        private List<ApplicableTransactions> m_ApplicableTransactions;
        #endregion

        public DateTime Date
        {
            get
            {
                return this.m_Date;
            }
            set
            {
                if (this.m_Date != value)
                {
                    this.m_Date = value;
                    this.NotifyPropertyChanged("Date");
                }
            }
        }

        public decimal Amount
        {
            get
            {
                return this.m_Amount;
            }
            set
            {
                // Decimal equality ignores scale, so assigning 10.00 over 10.0 counts as
                // unchanged: nothing is stored and no notification fires.
                if (this.m_Amount != value)
                {
                    this.m_Amount = value;
                    this.NotifyPropertyChanged("Amount");
                }
            }
        }

        public List<ApplicableTransactions> ApplicableTransactions
        {
            get
            {
                // Creates the list on first read, so callers can add rows without a null check.
                if (this.m_ApplicableTransactions == null)
                {
                    this.m_ApplicableTransactions = new List<ApplicableTransactions>();
                }
                return this.m_ApplicableTransactions;
            }
            set
            {
                // Replaces the list without a notification; assigning null makes the next read
                // create a new empty list.
                this.m_ApplicableTransactions = value;
            }
        }
    }

    public class ApplicableTransactions
    {
        public int Id { get; set; }
        public decimal AppliedAmount { get; set; }
        public decimal AppliedFee { get; set; }
        public decimal AppliedOutlay { get; set; }
        public decimal AppliedTax1 { get; set; }
        public decimal AppliedTax2 { get; set; }
        public int AppliedToId { get; set; }
    }
}
