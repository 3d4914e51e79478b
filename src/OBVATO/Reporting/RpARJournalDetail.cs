/*
 * Computes the amounts for one client ledger transaction and exposes them, together with the
 * transaction's own fields, for detailed journal reports. RpARJournalSummary sorts the transaction
 * into three kinds: billing types fill fees, outlays and taxes; a provision fills Provision;
 * anything else fills Payment. RpARJournalDetail extends the base row with the internal
 * breakdowns: judicial versus other, taxable versus not, and the amounts subject to each tax. It
 * also adds a transaction row and the general-ledger number when one is linked.
 */
#region Using

using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;

#endregion

namespace OBVATO.Reporting
{
	#region Usings

	using System;
	using System.Collections.Generic;
	using System.Linq;

	using OBVATO.Core.BusinessTools.Ledger;
	using OBVATO.Core.DataObjects;
	using OBVATO.Utilities.Extensions;

	#endregion

	#region Classes

	public class RpARJournalDetail : RpARJournal
	{
		public RpARJournalDetail( ClientTransaction trans )
			: base( trans )
		{
			Transaction = new RpARJournalTransaction( trans );
			// TransactionGLNumber stays null when the transaction has no linked GL transaction.
			if(trans != null && trans.GLTransactionRef != null)
			{
				TransactionGLNumber = trans.GLTransactionRef.Number;
			}
		}

		internal RpARJournalTransaction Transaction { get; set; }

		public decimal SummaryFeeJud { get { return Summary.FeeJ; } }
		public decimal SummaryFeeEx { get { return Summary.FeeX; } }
		public decimal SummaryFeeTax { get { return Summary.FeeTax; } }
		public decimal SummaryFeeNtax { get { return Summary.FeeNtax; } }
		public decimal SummaryOutlayJud { get { return Summary.OutlayJ; } }
		public decimal SummaryOutlayEx { get { return Summary.OutlayX; } }
		public decimal SummaryOutlayTax { get { return Summary.OutlayTax; } }
		public decimal SummaryOutlayNtax { get { return Summary.OutlayNtax; } }
		public decimal SummarySubjectToGST { get { return Summary.SubjectToGST; } }
		public decimal SummarySubjectToPST { get { return Summary.SubjectToPST; } }

		public int TransactionId { get { return Transaction.Id; } }
		public string TransactionTransNumber { get { return Transaction.TransNumber; } }
		public DateTime TransactionTransDate { get { return Transaction.TransDate; } }
		public string TransactionTransType { get { return Transaction.TransType; } }
		public string TransactionReference { get { return Transaction.Reference; } }
		public string TransactionDescription { get { return Transaction.Description; } }
		public bool TransactionIsCanceled { get { return Transaction.IsCanceled; } }
		/// <summary>
		/// A transaction without a price mode reports -1 here, while TransactionPriceMode falls
		/// back to an empty string only when Transaction is null.
		/// </summary>
		public int TransactionPriceModeSystemId { get { return Transaction != null ? Transaction.PriceMode.GetValueOrDefault( -1 ) : -1; } }
		public string TransactionPriceMode { get { return Transaction != null ? Transaction.PriceModeString : ""; } }
		public string TransactionGLNumber { get; set; }
	}

	public class RpARJournalSummary
	{
		public RpARJournalSummary( ClientTransaction trans )
		{
			var context = trans.Context;
			// Billing transactions split further. Invoice-like types take the detailed fee and
			// outlay figures. Interest takes the whole amount as interest. Any other billing type
			// books its total as Fee.
			if(BTSubLedgerTransaction.TransactionTypeIsFacturation( trans.TransType ))
			{
				if(BTSubLedgerTransaction.InvoiceTransactionTypes.Contains( trans.TransType ) || trans.TransType == SubLedgerTransactionType.CreditAccounting || trans.TransType == SubLedgerTransactionType.Invoice || trans.TransType == SubLedgerTransactionType.InvoiceAccounting)
				{
					this.Fee = trans.AllFees;
					this.FeeJ = trans.MntFeeJudicial;
					this.FeeX = trans.MntFee;
					this.Outlay = trans.AllDisburse;
					this.OutlayJ = trans.MntOutlayJudicial;
					this.OutlayX = trans.MntOutlay;
					// Each invoiced activity adds its invoicable amount to exactly one of four
					// buckets, chosen by outlay or fee and by taxable or not. For example, a
					// taxable outlay of 100 and a non-taxable fee of 40 give OutlayTax 100 and
					// FeeNtax 40. These buckets start at zero and only grow here.
					foreach(var act in trans.InvoicedActivities)
					{
						if(act.Definition.IsOutlay)
						{
							if(act.Definition.IsTaxable)
							{
								this.OutlayTax += act.InvoicableAmount;
							}
							else
							{
								this.OutlayNtax += act.InvoicableAmount;
							}
						}
						else
						{
							if(act.Definition.IsTaxable)
							{
								this.FeeTax += act.InvoicableAmount;
							}
							else
							{
								this.FeeNtax += act.InvoicableAmount;
							}
						}
					}
				}
				else if(trans.TransType == SubLedgerTransactionType.Interest)
				{
					this.Interest = trans.TotalTransAmount;
				}
				else
				{
					this.Fee = trans.TotalTransAmount;
				}

				//Taxes
				if(trans.Taxes != null)
				{
					decimal maxTaxRate;
					maxTaxRate = new Decimal();
					// A tax line goes to GST when its tax is GST or HST, and otherwise to PST. The
					// tax owed is ComputedTax plus Adjustment, and the line's Amount is added to
					// the base subject to that tax. For example, Amount 200, ComputedTax 10 and
					// Adjustment 0.01 give TaxGST 10.01 and SubjectToGST 200. This runs for every
					// billing kind, Interest included.
					foreach(var taxDetail in trans.Taxes.Taxes)
					{
						maxTaxRate = Math.Max( maxTaxRate, taxDetail.Amount );
						if(BTTax.IsGSTOrHST( taxDetail.GetTax( context ).SystemId ))
						{
							this.TaxGST += taxDetail.ComputedTax + taxDetail.Adjustment;
							this.SubjectToGST += taxDetail.Amount;
						}
						else
						{
							this.TaxPST += taxDetail.ComputedTax + taxDetail.Adjustment;
							this.SubjectToPST += taxDetail.Amount;
						}
					}
				}
			}
			else if(trans.TransType == SubLedgerTransactionType.Provision)
			{
				this.Provision = trans.TotalTransAmount;
			}
			else
			{
				// Payment reads TotalPayAmount, whereas Provision and Interest read
				// TotalTransAmount.
				this.Payment = trans.TotalPayAmount;
			}
		}

		// Properties
		public decimal Outlay { get; set; }
		public decimal Fee { get; set; }

		/// <summary>
		/// These internal breakdowns reach reports only through RpARJournalDetail's Summary
		/// properties.
		/// </summary>
		internal decimal OutlayJ { get; set; }
		internal decimal FeeJ { get; set; }

		internal decimal OutlayX { get; set; }
		internal decimal FeeX { get; set; }
		internal decimal OutlayTax { get; set; }
		internal decimal OutlayNtax { get; set; }
		internal decimal FeeTax { get; set; }
		internal decimal FeeNtax { get; set; }

		public decimal TaxGST { get; set; }
		public decimal TaxPST { get; set; }
		internal decimal SubjectToGST { get; set; }
		internal decimal SubjectToPST { get; set; }
		/// <summary>
		/// For Fee 500, Outlay 100, GST 30 and PST 59.85, this gives 689.85. Interest, Payment and
		/// Provision are left out.
		/// </summary>
		public decimal InvoiceTotal { get { return this.Outlay + this.Fee + this.TaxGST + this.TaxPST; } }

		public decimal BeforeTaxes { get { return this.Outlay + this.Fee; } }

		public decimal Interest { get; set; }
		public decimal Payment { get; set; }
		public decimal Provision { get; set; }
		public bool IsEmpty { get { return this.Outlay.AmountIsZero() && this.Fee.AmountIsZero() && this.TaxGST.AmountIsZero() 
			&& this.TaxPST.AmountIsZero() && this.Interest.AmountIsZero() && this.Payment.AmountIsZero() && this.Provision.AmountIsZero(); } }
	}

	#endregion
}
