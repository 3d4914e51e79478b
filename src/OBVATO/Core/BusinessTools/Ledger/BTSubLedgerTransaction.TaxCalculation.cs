/*
 * Splits an undistributed client credit amount into GST/HST and PST totals, then adds the taxes
 * already stored on the credit's applied details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools.Ledger
{
	public static partial class BTSubLedgerTransaction
	{
		#region Tax Methods

		/// <summary>
		/// Both outputs reset to 0 first. Computed taxes are added only when the amount is
		/// positive; a negative amount still passes through TaxesFromTotal but adds nothing.
		/// </summary>
		public static void AutoCalculateTax(ClientTransaction clCredit, decimal AmountUndistributed, DateTime? PaymentDate, ref decimal? PST, ref decimal? GST)
		{
			GST = PST = 0;

			decimal total = AmountUndistributed;

			IEnumerable<TaxDetails> _taxes;
			if (total.AmountIsNotZero())//total needs to be non zero
			{
				_taxes = TaxesFromTotal(ref total, PaymentDate ?? DateTime.Today, clCredit.MatterRef);
				if (_taxes != null)
				{
					if (AmountUndistributed.AmountIsPositive())
					{
						foreach (var item in _taxes)
						{
							// GST and HST taxes go to GST, and every other tax goes to PST.
							if (BTTax.IsGSTOrHST(item.GetTax(clCredit.Context).SystemId))
							{
								GST += item.ComputedTax;
							}
							else
							{
								PST += item.ComputedTax;
							}
						}
					}
				}
			}

			#region Add information from related transactions

			//add related transactions taxes
			foreach (AppliedDetail detail in clCredit.AppliedDetails.Where(x => x.AppliedToRef.TotalTransAmount.AmountIsNotZero()))
			{
				// Tax2Amount feeds GST and Tax1Amount feeds PST. Details applied to a zero-total
				// transaction are skipped.
				GST += detail.Tax2Amount;
				PST += detail.Tax1Amount;
			}

			#endregion
		}
		#endregion
	}
}
