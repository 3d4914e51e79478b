using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using System.Diagnostics;
using Activity = OBVATO.Core.DataObjects.Activity;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities;
using OBVATO.Core.MetaData;
using OBVATO.Core.BusinessTools;
using OBVATO.Core;
using OBVATO.Core.BusinessTools.TimeAndFee;
using OBVATO.Core.DataExporter;
using OBVATO.Core.DataExporter.Export;
using OBVATO.Core.DataExporter.Helper;
using OBVATO.Utilities.Logs;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.GlobalObjects;
using OBVATO.Core.MetaData.Matters;
using OBVATO.Core.Administration;
using OBVATO.Classes.EmailClasses;
using OBVATO.Core.DataObjects.Mapper;
using OBVATO.Core.DataLayers;
using OBVATO.Core.DataLayers.BaseClasses;
using OBVATO.ValriRio;
using OBVATO.Core.BusinessTools.Architecture;
using OBVATO.Business.Model.Publication;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Activity card for collection files: adds the file's credit limits and usage, its revenue
    /// totals, and the other collection activities of the same file.
    /// </summary>
    public class RpActivityCollectCard : RpActivityCard
    {

        public RpActivityCollectCard(Activity data)
            : base(data)
        {
            Finance = FinancialStatusHelper.GetFinancialStatus(data.Matter);
            // The current activity's id is passed along to the lookup, and every activity returned
            // is wrapped as a plain card, not a collection card, so no nested finance data is
            // built.
            Chronologies = new List<RpActivityCard>(from x in BTActivity.GetCollectionActivities(data.MatterId, data.Context, data.Id) select new RpActivityCard(x));
            // The summary covers only this activity's file; its totals are filled by UpdateAmount,
            // which must run before the revenue properties below are read.
            Summary = new FinancialSummaryModel(data.Context, new int[] { data.MatterId }, false);
            Summary.UpdateAmount();
        }
        /// <summary>
        /// Liste au chronologie
        /// </summary>
        public List<RpActivityCard> Chronologies { get; set; }

        /// <summary>
        /// The credit properties below read straight from this object, so they always reflect the
        /// status computed at construction.
        /// </summary>
        private FinancialStatusModel Finance { get; set; }

        private FinancialSummaryModel Summary { get; set; }

        #region Link (Client) Model
        /// <summary>
        /// Define if a Client is found for Credit limits
        /// </summary>
        public bool IsClientLimit { get { return Finance.Client != null; } }

        #endregion Link (Client) Model

        #region Link (Credit) Model
        /// <summary>
        /// Gets the Maximum allowed Credit Limit
        /// </summary>
        public decimal CreditPriceLimit { get { return Finance.CreditPriceLimit; } }
        /// <summary>
        /// Gets the Credit Alert Limit
        /// </summary>
        public decimal CreditPriceBlocking { get { return Finance.CreditPriceBlocking; } }
        /// <summary>
        /// Gets the allowed time Limit
        /// </summary>
        public decimal CreditTimeLimit { get { return Finance.CreditTimeLimit; } }
        /// <summary>
        /// Gets the allowed time Limit
        /// </summary>
        public decimal CreditTimeBlocking { get { return Finance.CreditTimeBlocking; } }

        /// <summary>
        /// Gets the total usage percentage for the Credit Limit
        /// </summary>
        public decimal UsedCredit { get { return Finance.UsedCredit; } }
        /// <summary>
        /// Gets the amount left on Credit Amount
        /// </summary>
        public decimal? AvailableCredit { get { return Finance.AvailableCredit; } }
        /// <summary>
        /// Gets the total usage percentage for the time Limit
        /// </summary>
        public decimal UsedTime { get { return Finance.UsedTime; } }
        /// <summary>
        /// Gets the time available on the limit
        /// </summary>
        public decimal? AvailableTime { get { return Finance.AvailableTime; } }
        #endregion Link (Credit) Model
        #region Link (Revenues) Model
        /// <summary>
        /// Gets the total Income
        /// </summary>
        public decimal IncomeTotal { get { return Summary.IncomesTotal; } }
        /// <summary>
        /// Gets the total trust
        /// </summary>
        public decimal TrustTotal { get { return Summary.TrustTotal; } }
        /// <summary>
        /// Gets the total Time and expenses
        /// </summary>
        public decimal TECTotal { get { return Summary.TECTotal; } }        
        #endregion Link (Revenues) Model
    }
}
