/*
 * Extends the matter aging row with collection data gathered once in the constructor: a financial
 * status, the matter's collection activities as activity cards, and a financial summary for this
 * one matter. The credit, time and total properties read straight from those stored objects.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
	public class RpARMatterCollectAgingItem: RpARMatterAgingItem
    #region Constructors

	{
		/// <summary>
		/// The summary gets an array holding only this matter's Id. UpdateAmount is called on it
		/// here, before IncomeTotal, TrustTotal or TECTotal can read it.
		/// </summary>
		public RpARMatterCollectAgingItem(Matter matter) : base(matter)
		{
			Finance = FinancialStatusHelper.GetFinancialStatus(matter);
			Activities = BTActivity.GetCollectionActivities(matter.Id, matter.Context, 0).Select(x => new RpActivityCard(x)).ToList();
			Summary = new FinancialSummaryModel(matter.Context, new[] {matter.Id});
			Summary.UpdateAmount();
		}
		#endregion

		public List<RpActivityCard> Activities { get; set; }
		private FinancialStatusModel Finance { get; set; }
		private FinancialSummaryModel Summary { get; set; }

		/// <summary>
		/// True when the financial status carries a client, false when its Client is null.
		/// </summary>
		public bool IsClientLimit
		{
			get { return Finance.Client != null; }
		}

		public decimal CreditPriceLimit
		{
			get { return Finance.CreditPriceLimit; }
		}

		public decimal CreditPriceBlocking
		{
			get { return Finance.CreditPriceBlocking; }
		}

		public decimal CreditTimeLimit
		{
			get { return Finance.CreditTimeLimit; }
		}

		public decimal CreditTimeBlocking
		{
			get { return Finance.CreditTimeBlocking; }
		}

		public decimal UsedCredit
		{
			get { return Finance.UsedCredit; }
		}

		public decimal? AvailableCredit
		{
			get { return Finance.AvailableCredit; }
		}

		public decimal UsedTime
		{
			get { return Finance.UsedTime; }
		}

		public decimal? AvailableTime
		{
			get { return Finance.AvailableTime; }
		}

		public decimal IncomeTotal
		{
			get { return Summary.IncomesTotal; }
		}

		public decimal TrustTotal
		{
			get { return Summary.TrustTotal; }
		}

		public decimal TECTotal
		{
			get { return Summary.TECTotal; }
		}
	}
}
