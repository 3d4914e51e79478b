/*
 * Presents one client ledger transaction as a flat report row. Matter details come from
 * RpMatterInfos.CreateWithCache, keyed by the transaction's matter id and context. Amounts come
 * from an RpARJournalSummary built from the same transaction. Every public property is a plain
 * read prefixed Matter or Summary, so a report template can bind to flat names without reaching
 * the internal objects. Both helpers are created once in the constructor and read again on each
 * property access; their values are not copied into this row.
 */
#region Using

using System;
using System.Collections.Generic;

using OBVATO.Utilities.Extensions;

#endregion

namespace OBVATO.Reporting
{
	#region Usings

	using System;
	using System.Collections.Generic;

	using OBVATO.Core.DataObjects;

	#endregion

	#region Classes

	public class RpARJournal
	{
		public RpARJournal( ClientTransaction trans )
		{
			Matter = RpMatterInfos.CreateWithCache( trans.MatterId, trans.Context );
			Summary = new RpARJournalSummary( trans );
		}

		// Properties
		internal RpMatterInfos Matter { get; set; }

		public int MatterMatterId { get { return Matter.MatterId; } }
		public string MatterMatterNumber { get { return Matter.MatterNumber; } }
		public DateTime? MatterOpenDate { get { return Matter.OpenDate; } }
		public DateTime? MatterEndDate { get { return Matter.EndDate; } }
		public int MatterClientId { get { return Matter.ClientId; } }
		public string MatterClientName { get { return Matter.ClientName; } }
		public string MatterClientNumber { get { return Matter.ClientNumber; } }
		public string MatterClientPhone { get { return Matter.ClientPhone; } }
		public int MatterERDId { get { return Matter.ERDId; } }
		public string MatterERDName { get { return Matter.ERDName; } }
		public int MatterERCId { get { return Matter.ERCId; } }
		public string MatterERCName { get { return Matter.ERCName; } }
		public string MatterMatterDescription { get { return Matter.MatterDescription; } }
		public string MatterMatterType { get { return Matter.MatterType; } }
		public string MatterPriceMode { get { return Matter.PriceMode; } }
		public int MatterPriceModeSystemId { get { return Matter.PriceModeSystemId; } }
		public decimal MatterFlatRateAmount { get { return Matter.FlatRateAmount; } }
		public List<RpNoteRow> MatterNotes { get { return Matter.Notes; } }
		public string MatterMatterState { get { return Matter.MatterState; } }
		public int MatterInfoBureauId { get { return Matter.InfoBureauId; } }
		public string MatterInfoBureauIdentifiant { get { return Matter.InfoBureauIdentifiant; } }

		internal RpARJournalSummary Summary { get; set; }

		public decimal SummaryOutlay { get { return Summary.Outlay; } }
		public decimal SummaryFee { get { return Summary.Fee; } }
		public decimal SummaryTaxGST { get { return Summary.TaxGST; } }
		public decimal SummaryTaxPST { get { return Summary.TaxPST; } }
		public decimal SummaryInvoiceTotal { get { return Summary.InvoiceTotal; } }
		public decimal SummaryInterest { get { return Summary.Interest; } }
		public decimal SummaryPayment { get { return Summary.Payment; } }
		public decimal SummaryProvision { get { return Summary.Provision; } }
		/// <summary>
		/// True only when Outlay, Fee, TaxGST, TaxPST, Interest, Payment and Provision all pass
		/// AmountIsZero.
		/// </summary>
		public bool SummaryIsEmpty { get { return Summary.IsEmpty; } }
		/// <summary>
		/// The subtotal is BeforeTaxes, which is Outlay plus Fee without taxes. SummaryInvoiceTotal
		/// adds GST and PST on top of that.
		/// </summary>
		public decimal SummarySubtotal { get { return Summary.BeforeTaxes; } }
	}

	#endregion
}
