/*
 * Computes the hour, cost, billed and margin totals of a set of invoiced activities. Billable
 * hours are Hour_FA_HO plus Hour_FA_FO plus Hour_FA_PB, non-billable hours are Hour_NT_NF, and
 * cost is hours times EmployeeHourlyRate. Each Get method returns one figure alone. SetSums writes
 * all of them onto an IRPIACostingSums using the same formulas.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public static class RPIACostingHelper
    {
        public static decimal GetTimeNonFacturable(IEnumerable<RpInvoicedActivity> activities)
        {
            return activities.Sum(x => x.Hour_NT_NF);
        }
        public static decimal GetTimeFacturable(IEnumerable<RpInvoicedActivity> activities)
        {
            return activities.Sum(x => x.Hour_FA_HO + x.Hour_FA_FO + x.Hour_FA_PB);
        }
        public static decimal GetCostingTimeNonFacturable(IEnumerable<RpInvoicedActivity> activities)
        {
            // An activity with no rate, or a rate of zero or less, adds no cost, but its hours
            // still count in the time sums.
            return activities.Sum(x => x.EmployeeHourlyRate.GetValueOrDefault() > 0 ?
                                       x.Hour_NT_NF * x.EmployeeHourlyRate.GetValueOrDefault() : 0);
        }
        public static decimal GetCostingTimeFacturable(IEnumerable<RpInvoicedActivity> activities)
        {
            return activities.Sum(x => x.EmployeeHourlyRate.GetValueOrDefault() > 0 ?
                                       (x.Hour_FA_HO + x.Hour_FA_FO + x.Hour_FA_PB) * x.EmployeeHourlyRate.GetValueOrDefault() : 0);
        }
        public static decimal GetSellerFacturable(IEnumerable<RpInvoicedActivity> activities)
        {
            return activities.Sum(x => x.Amount);
        }
        public static decimal GetProfitMargin(IEnumerable<RpInvoicedActivity> activities)
        {
            // This cost covers both billable and non-billable hours, so it equals the sum of the
            // two costing figures.
            decimal cost = activities.Sum(x => x.EmployeeHourlyRate.GetValueOrDefault() > 0 ?
                                               (x.Hour_FA_HO + x.Hour_FA_FO + x.Hour_FA_PB + x.Hour_NT_NF) * x.EmployeeHourlyRate.GetValueOrDefault() : 0);
            return activities.Sum(x => x.Amount) - cost;
        }
        public static void SetSums(IEnumerable<RpInvoicedActivity> activities, IRPIACostingSums sums)
        {
            // Example: one activity with Hour_NT_NF 2, Hour_FA_HO 3, Hour_FA_FO 1, Hour_FA_PB 0,
            // rate 100 and Amount 500. It gives TimeNonFacturable 2, TimeFacturable 4 and
            // TotalTime 6. The costs are 200 and 400, so CostingHonoraire is 600; SellerFacturable
            // is 500 and ProfitMargin is -100. An empty sequence sets every total to 0.
            sums.TimeNonFacturable = activities.Sum(x => x.Hour_NT_NF);
            sums.TimeFacturable = activities.Sum(x => x.Hour_FA_HO + x.Hour_FA_FO + x.Hour_FA_PB);
            sums.TotalTime = sums.TimeNonFacturable + sums.TimeFacturable;

            sums.CostingTimeNonFacturable = activities.Sum(x => x.EmployeeHourlyRate.GetValueOrDefault() > 0 ?
                                                                x.Hour_NT_NF * x.EmployeeHourlyRate.GetValueOrDefault() : 0);
            sums.CostingTimeFacturable = activities.Sum(x => x.EmployeeHourlyRate.GetValueOrDefault() > 0 ?
                                                                (x.Hour_FA_HO + x.Hour_FA_FO + x.Hour_FA_PB) * x.EmployeeHourlyRate.GetValueOrDefault() : 0);
            sums.CostingHonoraire = sums.CostingTimeNonFacturable + sums.CostingTimeFacturable;

            sums.SellerFacturable = activities.Sum(x => x.Amount);

            decimal cost = activities.Sum(x => x.EmployeeHourlyRate.GetValueOrDefault() > 0 ?
                                               (x.Hour_FA_HO + x.Hour_FA_FO + x.Hour_FA_PB + x.Hour_NT_NF) * x.EmployeeHourlyRate.GetValueOrDefault() : 0);
            sums.ProfitMargin = sums.SellerFacturable - cost;
        }
    }
}
