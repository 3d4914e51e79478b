/*
 * Extends an invoice payer with a statement balance; the copy constructor copies the payer's
 * actor, respondent names, header flag and amounts, and leaves Balance at zero for the caller to
 * set.
 */
using System;

namespace OBVATO.Reporting
{
    public class RpStatementPayor : RpInvoicePayer
    {
        #region Properties
        public Decimal Balance { get; set; }
        #endregion

        #region Constructors
        public RpStatementPayor() { }

        public RpStatementPayor(RpInvoicePayer payor) {
            // A null payor gives an empty instance with default values instead of throwing.
            if (payor == null) return;

            this.Actor = payor.Actor;
            this.RepondantName = payor.RepondantName;
            this.RepondantWithTitle = payor.RepondantWithTitle;
            this.IncludeInHeader = payor.IncludeInHeader;
            this.PayAmount = payor.PayAmount;
            this.PayPercent = payor.PayPercent;
            this.Amount = payor.Amount;
        }
        #endregion        
    }
}
