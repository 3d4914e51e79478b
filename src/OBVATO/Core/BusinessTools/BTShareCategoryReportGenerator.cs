/*
 * Turns share categories into flat rows of display strings for a detailed report. Categories are
 * loaded by id, or all of them when the second overload gets a null collection, sorted by category
 * name. Each category then maps to one BTShareCategoryDetailedReportItem: booleans become the
 * localized yes or no texts, ranks become ordinal texts through GetRank, and enum values use their
 * Description attribute through GetEnumString. A JCProgress is advanced once per category and
 * given an estimate of the remaining time. A CancellationToken checked before each category ends
 * the run with null.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.Corporate.DataOrganizer;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace OBVATO.Core.BusinessTools
{
    public class BTShareCategoryReportGenerator
    {
        #region report
        /// <summary>
        /// A null or empty id list returns an empty list, not null, and leaves progress untouched.
        /// </summary>
        public static List<BTShareCategoryDetailedReportItem> GetShareCategoryDetailedReport(Context context, IEnumerable<int> shareCategoryIds, JCProgress progress, CancellationToken cancelReport)
        {
            if (shareCategoryIds == null || !shareCategoryIds.Any())
                return new List<BTShareCategoryDetailedReportItem>();

            var shareCategories = new ShareCategoryCollection(context);
            shareCategories.SortDescriptor.Add(CorporateEntities.ShareCategory, ShareCategoryAttributes.CategoryName, SortOrder.Ascending);
            shareCategories.Load(new Criterion(CorporateEntities.ShareCategory, StandardAttributes.Id, shareCategoryIds.ToArray(), Criterion.Operators.In));

            return GetShareCategoryDetailedReport(context, shareCategories, progress, cancelReport);
        }

        /// <summary>
        /// A null collection loads every share category sorted by name. Null is returned whenever
        /// cancellation is seen, even after some rows were built, and progress must not be null.
        /// </summary>
        public static List<BTShareCategoryDetailedReportItem> GetShareCategoryDetailedReport(Context context, IEnumerable<ShareCategory> shareCategories, JCProgress progress, CancellationToken cancelReport)
        {
            if (shareCategories == null)
            {
                shareCategories = new ShareCategoryCollection(context);
                ((ShareCategoryCollection)shareCategories).SortDescriptor.Add(CorporateEntities.ShareCategory, ShareCategoryAttributes.CategoryName, SortOrder.Ascending);
                ((ShareCategoryCollection)shareCategories).Load();
            }

            if (cancelReport.IsCancellationRequested)
                return null;

            // Count() enumerates the categories once before the loop enumerates them again.
            progress.Maximum = shareCategories.Count();
            progress.Value = 0;
            List<BTShareCategoryDetailedReportItem> list = new List<BTShareCategoryDetailedReportItem>();

            DateTime startDT = DateTime.Now;
            DateTime totalTimeDT = DateTime.Now;
            foreach (ShareCategory shareCategory in shareCategories)
            {
                if (cancelReport.IsCancellationRequested)
                    return null;

                // The estimate refreshes at most about once a second, and only after one category
                // is done, since progress.Value is the divisor. Remaining time is (Maximum -
                // Value) / Value times elapsed seconds. With 100 categories, 20 done and 40 s
                // elapsed, that is (80 / 20) × 40 = 160 s, shown as 0:02:40.
                if (DateTime.Now - startDT >= TimeSpan.FromSeconds(1) && progress.Value != 0)
                {
                    progress.Details = string.Format("Terminé dans approx.\n{0}\nTemps écoulé.\n{1}", TimeSpan.FromSeconds((double)((double)(((double)progress.Maximum - (double)progress.Value) / (double)progress.Value) * (double)(DateTime.Now - totalTimeDT).TotalSeconds)).ToString(@"h\:mm\:ss"), (DateTime.Now - totalTimeDT).ToString(@"h\:mm\:ss"));
                    startDT = DateTime.Now;
                }

                BTShareCategoryDetailedReportItem item = new BTShareCategoryDetailedReportItem();
                item.CorporationId = shareCategory.CorporationId;
                item.Id = shareCategory.Id;
                item.CategoryName = shareCategory.Name;
                item.Series = shareCategory.Series;
                item.CategoryDescription = shareCategory.Description;
                item.SharesIssued = shareCategory.SharesIssued;
                item.Start = shareCategory.Start;
                item.End = shareCategory.End;

                // A missing value per share shows the literal "S/O", as do missing ranks below.
                item.NominalValue = shareCategory.ValuePerShare.HasValue ? shareCategory.ValuePerShare.Value.ToString() : "S/O";
                // A voting category shows its votes per share with the suffix, so 2 gives
                // "2/action".
                item.VoteRight = shareCategory.CanVote ? shareCategory.VotePerShare.ToString() + "/action" : CoreStrings.TxtNo;
                item.DividendRight = GetDividendRight(shareCategory);

                item.DividendCumulativ = shareCategory.DividendIsCumulative ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                // Discretionary dividends take precedence over any rank. Without either, the text
                // is "S/O".
                item.DividendOrder = shareCategory.DividendDiscretionary ? CoreStrings.ShareCategoryDiscretionary :  shareCategory.DividendRank.HasValue ? GetRank(shareCategory.DividendRank.Value) : "S/O";
                item.ReimbursementRight = shareCategory.ReimbursementRight ? CoreStrings.TxtYes : CoreStrings.TxtNo;

                item.ReimbursementOrder = shareCategory.ReimbursementRank.HasValue ? GetRank(shareCategory.ReimbursementRank.Value) : "S/O";
                item.ProfitRight = shareCategory.ProfitRight ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                item.PurchaseRight = shareCategory.PurchaseRight ? CoreStrings.TxtYes : CoreStrings.TxtNo;

                item.ShareholderRedemption = shareCategory.ShareholderRedemptionRight ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                item.CompanyRedemption = shareCategory.CompanyRedemptionRight ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                // Trade is the inverse of HasTransfertRestrictions: yes when no restriction
                // applies.
                item.Trade = shareCategory.HasTransfertRestrictions ? CoreStrings.TxtNo : CoreStrings.TxtYes;

                item.VetoRight = shareCategory.VetoRight ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                item.PreemptionRight = shareCategory.PreemptionRight ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                list.Add(item);

                progress.Value++;
            }
            return list;
        }

        /// <summary>
        /// No dividend right gives the no text. Otherwise the text starts with yes, a dash and a
        /// line break. A comma-terminated frequency description follows when a frequency is set.
        /// Then comes either the fixed-rate phrase, where a missing rate shows as 0, or the
        /// variable-rate phrase.
        /// </summary>
        private static string GetDividendRight(ShareCategory shareCategory)
        {
            string s = CoreStrings.TxtNo;
            if (shareCategory.DividendRight)
            {
                s = CoreStrings.TxtYes + " - \n";
                if (shareCategory.DividendFrequency.HasValue)
                    s += GetEnumString(shareCategory.DividendFrequency.Value) + ", ";
                if (shareCategory.IsFixedRate)
                {
                    s += string.Format(CoreStrings.ShareCategoryFixedRateAt, shareCategory.DividendRate.HasValue ? shareCategory.DividendRate.Value : 0, GetEnumString(shareCategory.DividendFixedRateType));
                }
                else
                {
                    s += string.Format(CoreStrings.ShareCategoryVariableRateAt, shareCategory.DividendVariableRateBasedOn);
                }
            }
            return s;
        }

        /// <summary>
        /// Ranks 1 to 3 have their own texts. Any other value, including 0 or a negative, is
        /// formatted into TxtFourth, so 5 fills its placeholder with 5.
        /// </summary>
        private static string GetRank(int rank)
        {
            switch (rank)
            {
                case 1:
                    return CoreStrings.TxtFirst;
                case 2:
                    return CoreStrings.TxtSecond;
                case 3:
                    return CoreStrings.TxtThird;
                default:
                    return string.Format(CoreStrings.TxtFourth, rank);
            }
        }
        /// <summary>
        /// Looks up the enum field named by value.ToString() and returns its Description attribute
        /// text. When that attribute is missing or empty, it returns the name itself. When no field
        /// has that name, such as an undefined numeric value, it returns an empty string. A null
        /// value throws at GetType.
        /// </summary>
        private static string GetEnumString(object value)
        {
            var eType = value.GetType();
           
            var memInfo = eType.GetField(value.ToString());
            if (memInfo != null)
            {

                var descriptionAttri = memInfo.GetCustomAttributes(false).FirstOrDefault(x => x is System.ComponentModel.DescriptionAttribute) as System.ComponentModel.DescriptionAttribute;
                if (descriptionAttri == null || string.IsNullOrEmpty(descriptionAttri.Description))
                    return value.ToString();
                else
                    return descriptionAttri.Description;
            }
            return string.Empty;
        }
        #endregion
    }

    /// <summary>
    /// Holds one report row. Rights are stored as ready-to-show strings, while dates, share count
    /// and ids keep their own types.
    /// </summary>
    public class BTShareCategoryDetailedReportItem
    {
        #region attributes
        #region Category

        public string CategoryName { get; set; }
        public string NominalValue { get; set; }       
        #endregion

        #region droit de vote       
        public string VoteRight { get; set; }
        #endregion

        #region droit dividende      
        public string DividendRight { get; set; }
        public string DividendCumulativ { get; set; }
        public string DividendOrder { get; set; }
        #endregion

        #region droit de rembourssement     
        public string ReimbursementRight { get; set; }
        public string ReimbursementOrder { get; set; }
        #endregion

        #region droit de profits et droit de rachat
        public string ProfitRight { get; set; }
        public string PurchaseRight { get; set; }

        public string ShareholderRedemption { get; set; }
        public string CompanyRedemption { get; set; }
        public string Trade { get; set; }
        #endregion

        #region droits des actionnaires

        public string VetoRight { get; set; }
        public string PreemptionRight { get; set; }       
        #endregion

        #region Description
        public string CategoryDescription { get; set; }
        public DateTime? End { get; set; }
        public DateTime? Start { get; set; }
        public string Series { get; set; }
        public decimal SharesIssued { get; set; }
        public int CorporationId { get; set; }
        public int Id { get; set; }
        #endregion
        #endregion
    }
}
