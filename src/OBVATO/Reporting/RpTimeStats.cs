/*
 * Builds one row of time and amount statistics from an Activity, an ActivityTime or an
 * InvoicedActivityReportItem, one constructor for each. Each constructor resolves matter, employee
 * and activity summaries, mostly through their CreateWithCache helpers. It then fixes the date,
 * time total, amount, invoicable flag and pricing mode. The read-only properties expose those
 * summaries flatly and split TimeTotal, MntTotal and MntOutlay into columns by invoicable flag and
 * pricing mode, so a report can sum each column over many rows.
 */
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using OBVATO.Classes;

namespace OBVATO.Reporting
{
    /// <summary>
    /// This reporting object has the goal of being aggregated with a ReportGenarator object. It has equivalenc for needed fields in rpFT, rdNFO, rdpFO, rdNFO, rdComplement
    /// </summary>
    public class RpTimeStats
    {
        /// <summary>
        /// Activity row: the activity summary is looked up first because Matter is found through
        /// its MatterId. Only the first assignee becomes Employee; with no assignees, Employee
        /// stays null and the employee properties return empty text or 0.
        /// </summary>
        public RpTimeStats(Activity activity)
        {
            Activity = RpTimeStatsActivity.CreateWithCache(activity.Id, activity.Context);
            Matter = RpMatterInfos.CreateWithCache(Activity.MatterId, activity.Context);

            if (activity.Assignees.Any()) Employee = RpActor.CreateWithCache (activity.Assignees.First().ActorId, activity.Context);

            PriceCode = "";
            LogDate = activity.StartTime.Date;
            // Rows built from an activity carry no time, only an amount.
            TimeTotal = 0.0m;
            IsOutlay = activity.Definition.IsOutlay;

            // The amount goes to exactly one of MntOutlay or MntTotal, depending on whether the
            // activity definition is an outlay; a null amount counts as 0.
            if (IsOutlay) MntOutlay = activity.Amount.GetValueOrDefault();
            else MntTotal = activity.Amount.GetValueOrDefault();

            // The invoicable flag comes from the definition's IsFacturable through the activity
            // summary; the pricing mode comes from the matter.
            IsInvoicable = Activity.Invoicable;
            PriceModeSystemId = Matter.PriceModeSystemId;
        }

        public RpTimeStats(ActivityTime t)
        {
            Activity = RpTimeStatsActivity.CreateWithCache(t.ActivityId, t.Context);
            Matter = RpMatterInfos.CreateWithCache(Activity.MatterId, t.Context);
            Employee = RpActor.CreateWithCache(t.ActorId, t.Context);

            // With no fee, the price code is empty text.
            PriceCode = t.Fee != null ? t.Fee.Code : "";

            // A null OccurredOn yields DateTime.MinValue, which then drives Week and WeekStart.
            LogDate = t.OccurredOn.GetValueOrDefault();
            TimeTotal = t.ElapsedTime;
            // The amount is elapsed time times fee rate, e.g. 1.5 × 200 = 300.
            MntTotal = t.ElapsedTime * t.FeeRate;
            IsInvoicable = Activity.Invoicable;
            PriceModeSystemId = Matter.PriceModeSystemId;
        }

        /// <summary>
        /// Invoiced-item row: the activity summary is built from the report item's own fields
        /// instead of the cache, starting from an empty instance.
        /// </summary>
        public RpTimeStats(InvoicedActivityReportItem t)
        {
            Matter = RpMatterInfos.CreateWithCache(t.MatterId, t.Context);
            Employee = RpActor.CreateWithCache(t.EmployeeId, t.Context);

            // Passing null leaves every field at its default, so Taxable, TaxableGST and
            // TaxablePST stay false for these rows.
            Activity = new RpTimeStatsActivity (null);
            Activity.ActivityCode = t.DefinitionCode;
            Activity.ActivityDescription = t.Description;

            // A description over 900 characters is replaced with the Description of the activity
            // loaded by id, but only if that load returns an activity.
            if (!string.IsNullOrEmpty(Activity.ActivityDescription) &&  Activity.ActivityDescription.Length > 900)
            {
                Activity acc = OBVATO.Utilities.Singleton<ActivityCreator>.Instance.Create(t.ActivityId, t.Context);
                if(acc != null) Activity.ActivityDescription = acc.Description;
            }

            Activity.ActivityId = t.ActivityId;
            // The state text comes from the classification item's Value. With no state or no item
            // found, ActivityState stays null, not the empty text the Activity-based constructor
            // uses.
            if(t.ActivityState.HasValue)
            {
                ClassificationItem ci = OBVATO.Utilities.Singleton<ClassificationItemCachedCreator>.Instance.Create (t.ActivityState.GetValueOrDefault(), t.Context);
                if(ci != null) Activity.ActivityState = ci.Value.ToString();
            }
            Activity.Invoicable = t.Billable;
            // Any positive invoice id marks the activity as invoiced.
            Activity.Invoiced = t.InvoiceId > 0;
            Activity.MatterId = t.MatterId;

            PriceCode = t.FeeCode;

            LogDate = t.OccurredOn;
            TimeTotal = t.ElapsedTime;
            MntTotal = t.ElapsedTime * t.FeeRate;
            IsInvoicable = t.Billable;
            // The invoice's pricing mode takes precedence; the matter's mode applies only when the
            // invoice has none.
            PriceModeSystemId = t.InvoicePriceMode.GetValueOrDefault(Matter.PriceModeSystemId);
        }


        #region Matter

        /// <summary>
        /// Set by every constructor. The Matter* properties below read it without a null check,
        /// unlike ERDId and ERCId.
        /// </summary>
        internal RpMatterInfos Matter { get; set; }
        public int MatterMatterId { get { return Matter.MatterId;} }
        public string MatterMatterNumber { get { return Matter.MatterNumber;} }
        public DateTime? MatterOpenDate { get {  return Matter.OpenDate;} }
        public DateTime? MatterEndDate { get {  return Matter.EndDate;} }
        public int MatterClientId { get { return Matter.ClientId; } }
        public string MatterClientName { get { return Matter.ClientName;} }
        public string MatterClientNumber { get { return Matter.ClientNumber;} }
        public string MatterClientPhone { get { return Matter.ClientPhone;} }
        public int MatterERDId { get { return Matter.ERDId;} }
        public string MatterERDName { get { return Matter.ERDName;} }
        public int MatterERCId { get { return Matter.ERCId;} }
        public string MatterERCName { get { return Matter.ERCName;} }
        public string MatterMatterDescription { get { return Matter.MatterDescription;} }
        public string MatterMatterType { get { return Matter.MatterType;} }
        public string MatterPriceMode { get { return Matter.PriceMode;} }
        public int MatterPriceModeSystemId { get { return Matter.PriceModeSystemId; } }
        public decimal MatterFlatRateAmount { get { return Matter.FlatRateAmount;} }
        public string MatterMatterState { get { return Matter.MatterState;} }
        public int MatterInfoBureauId { get { return Matter.InfoBureauId;} }
        public string MatterInfoBureauIdentifiant { get { return Matter.InfoBureauIdentifiant;} }

        #endregion

        #region Employe

        /// <summary>
        /// Null when the row was built from an Activity with no assignees.
        /// </summary>
        internal RpActor Employee { get; set; }

        public string EmployeeFullName { get { return Employee == null ? "" : Employee.FullName; } } //Compte dans les nombres unique
        public int EmployeId { get { return Employee == null ? 0 : Employee.Id; } } //Compte dans les nombres unique
        public int ERDId { get { return Matter == null ? 0 : Matter.ERDId; } }
        public int ERCId { get { return Matter == null ? 0 : Matter.ERCId; } }
        #endregion


        #region Activity

        /// <summary>
        /// Set by every constructor; the Activity* properties below dereference it directly.
        /// </summary>
        internal RpTimeStatsActivity Activity { get; set; }
        public int ActivityActivityId { get { return Activity.ActivityId;} }
        public string ActivityActivityCode { get {  return Activity.ActivityCode;} }
        public string ActivityActivityDescription { get { return Activity.ActivityDescription;} }
        public string ActivityActivityState { get { return Activity.ActivityState; } }
        public bool ActivityInvoiced { get { return Activity.Invoiced;} }
        public bool ActivityInvoicable { get {  return Activity.Invoicable;} }
        public bool ActivityTaxable { get {  return Activity.Taxable;} }
        public bool ActivityTaxablePST { get { return Activity.TaxablePST;} }
        public bool ActivityTaxableGST { get { return Activity.TaxableGST;} }

        #endregion

        #region Temps

        public string PriceCode { get; set; }

        public bool IsInvoicable { get; set; }
        /// <summary>
        /// The columns below split this value. Each Time_FA* column returns TimeTotal only when
        /// IsInvoicable is true, and each Time_NF* column only when it is false, so Time_FA plus
        /// Time_NF always equals TimeTotal.
        /// </summary>
        public decimal TimeTotal { get; set; }
        /// <summary>
        /// Picks the pricing-mode column: hourly (HO), flat rate (FO), either pro bono mode (PB) or
        /// non-billable (NF). A mode matching none of these adds to no mode column. For example, an
        /// invoicable hourly row with TimeTotal 2.5 gives 2.5 in Time_FA and Time_FA_HO and 0 in
        /// every other time column.
        /// </summary>
        protected int PriceModeSystemId { get; set; }

        /// <summary>
        /// Temps facturable
        /// </summary>
        public decimal Time_FA { get { return IsInvoicable ? TimeTotal : 0; } }

        /// <summary>
        /// Temps non facturable
        /// </summary>
        public decimal Time_NF { get {  return !IsInvoicable ? TimeTotal : 0; } }

        /// <summary>
        /// Temps facturable honoraire
        /// </summary>
        public decimal Time_FA_HO { get { return IsInvoicable && PriceModeSystemId == PricingModeIds.HourlyRate ? TimeTotal : 0; } }

        /// <summary>
        /// Temps non facturable honoraire
        /// </summary>
        public decimal Time_NF_HO { get { return !IsInvoicable && PriceModeSystemId == PricingModeIds.HourlyRate ? TimeTotal : 0; } }

        /// <summary>
        /// Temps facturable forfait
        /// </summary>
        public decimal Time_FA_FO { get { return IsInvoicable && PricingModeIds.IsFlatRate(PriceModeSystemId) ? TimeTotal : 0; } }

        /// <summary>
        /// Temps non facturable forfait
        /// </summary>
        public decimal Time_NF_FO { get { return !IsInvoicable && PricingModeIds.IsFlatRate(PriceModeSystemId) ? TimeTotal : 0; } }

        /// <summary>
        /// Temps facturable pro bono
        /// </summary>
        public decimal Time_FA_PB { get { return IsInvoicable && (PriceModeSystemId == PricingModeIds.ProbonoExludeOutlay || PriceModeSystemId == PricingModeIds.ProbonoWithOutlay) ? TimeTotal : 0; } }

        /// <summary>
        /// Temps non facturable pro bono
        /// </summary>
        public decimal Time_NF_PB { get { return !IsInvoicable && (PriceModeSystemId == PricingModeIds.ProbonoExludeOutlay || PriceModeSystemId == PricingModeIds.ProbonoWithOutlay) ? TimeTotal : 0; } }
        /// <summary>
        /// Temps facturable non facturable
        /// </summary>
        public decimal Time_FA_NF { get { return IsInvoicable && PriceModeSystemId == PricingModeIds.NonBillable ? TimeTotal : 0; } }

        /// <summary>
        /// Temps non facturable non facturable
        /// </summary>
        public decimal Time_NF_NF { get { return !IsInvoicable && PriceModeSystemId == PricingModeIds.NonBillable ? TimeTotal : 0; } }

        #endregion

        #region Prix

        /// <summary>
        /// Split by the same invoicable and pricing-mode rules as TimeTotal. It holds the fee
        /// amount only; outlay amounts go to MntOutlay.
        /// </summary>
        public decimal MntTotal { get; set; }

        /// <summary>
        /// Montant facturable
        /// </summary>
        public decimal Mnt_FA { get { return IsInvoicable ? MntTotal : 0; } }

        /// <summary>
        /// Montant non facturable
        /// </summary>
        public decimal Mnt_NF { get { return !IsInvoicable ? MntTotal : 0; } }

        /// <summary>
        /// Montant facturable honoraire
        /// </summary>
        public decimal Mnt_FA_HO { get { return IsInvoicable && PriceModeSystemId == PricingModeIds.HourlyRate ? MntTotal : 0; } }

        /// <summary>
        /// Montant non facturable honoraire
        /// </summary>
        public decimal Mnt_NF_HO { get { return !IsInvoicable && PriceModeSystemId == PricingModeIds.HourlyRate ? MntTotal : 0; } }

        /// <summary>
        /// Montant facturable forfait
        /// </summary>
        public decimal Mnt_FA_FO { get { return IsInvoicable && PricingModeIds.IsFlatRate(PriceModeSystemId) ? MntTotal : 0; } }

        /// <summary>
        /// Montant non facturable forfait
        /// </summary>
        public decimal Mnt_NF_FO { get { return !IsInvoicable && PricingModeIds.IsFlatRate(PriceModeSystemId) ? MntTotal : 0; } }

        /// <summary>
        /// Montant facturable pro bono
        /// </summary>
        public decimal Mnt_FA_PB { get { return IsInvoicable && (PriceModeSystemId == PricingModeIds.ProbonoExludeOutlay || PriceModeSystemId == PricingModeIds.ProbonoWithOutlay) ? MntTotal : 0; } }

        /// <summary>
        /// Montant non facturable pro bono
        /// </summary>
        public decimal Mnt_NF_PB { get { return !IsInvoicable && (PriceModeSystemId == PricingModeIds.ProbonoExludeOutlay || PriceModeSystemId == PricingModeIds.ProbonoWithOutlay) ? MntTotal : 0; } }
        /// <summary>
        /// Montant facturable non facturable
        /// </summary>
        public decimal Mnt_FA_NF { get { return IsInvoicable && PriceModeSystemId == PricingModeIds.NonBillable ? MntTotal : 0; } }

        /// <summary>
        /// Montant non facturable non facturable
        /// </summary>
        public decimal Mnt_NF_NF { get { return !IsInvoicable && PriceModeSystemId == PricingModeIds.NonBillable ? MntTotal : 0; } }

        #endregion

        #region Temporel

        /// <summary>
        /// The activity's start date with the time dropped, the time entry's occurrence, or the
        /// invoiced item's date, depending on the constructor.
        /// </summary>
        public DateTime LogDate { get; set; }
        /// <summary>
        /// Format YYYY-WN
        /// </summary>
        public string Week
        {
            get
            {
                int year = LogDate.Year;
                int week = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(LogDate, CalendarWeekRule.FirstFullWeek, DayOfWeek.Sunday);

                // Early January days that GetWeekOfYear places in week 52 or 53 take the previous
                // year's label.
                if (week > 2 && LogDate.DayOfYear < 7) year--;
                // The week is padded to two digits, so week 5 gives year-05.
                return year + "-" + week.ToString("00");
            }
        }

        public DateTime WeekStart
        {
            get
            {
                DayOfWeek currentDay = LogDate.DayOfWeek;
                DayOfWeek weekStart = DayOfWeek.Sunday;

                // Steps back to the same or previous Sunday; Sunday is 0 in DayOfWeek, so a Friday
                // (5) goes back 5 days.
                if (currentDay == weekStart) return LogDate;
                else return LogDate.AddDays(-(currentDay - weekStart));
            }
        }
        #endregion

        #region Débours

        /// <summary>
        /// Only the Activity-based constructor sets IsOutlay and MntOutlay; rows from time entries
        /// or invoiced items keep false and 0.
        /// </summary>
        public bool IsOutlay { get; set; }
        /// <summary>
        /// MntOutlay_FA and MntOutlay_NF split this value by IsInvoicable alone, with no
        /// pricing-mode columns.
        /// </summary>
        public decimal MntOutlay { get; set; }

        /// <summary>
        /// For Activity rows only one of the two addends is nonzero, e.g. an outlay of 50 gives 0 +
        /// 50 = 50.
        /// </summary>
        public decimal MntTotalFeeAndOutlay { get { return MntTotal + MntOutlay; } }

        /// <summary>
        /// Débours facturables
        /// </summary>
        public decimal MntOutlay_FA { get { return IsInvoicable ? MntOutlay : 0; } }

        /// <summary>
        /// Débours non facturables
        /// </summary>
        public decimal MntOutlay_NF { get { return !IsInvoicable ? MntOutlay : 0; } }

        #endregion

    }
}
