using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.Benchmark
{
    /// <summary>
    /// What the benchmark reports ask of a matter: its office (the id the benchmark data is sent
    /// under), the office's region and province, and the service's results for them.
    /// </summary>
    public static class BenchmarkHelper
    {
        /// <summary>
        /// The office of the matter, under the id that its benchmark data is sent with (GenerateOffices).
        /// </summary>
        public static string GetGETOfficeId(Context context, int matterId)
        {
            Matter matter = LoadMatter(context, matterId);
            return matter == null ? null : matter.InfoBureauId.ToString();
        }

        /// <summary>
        /// The region of the matter's office, by its postal code (what the service places it by).
        /// </summary>
        public static string GetRegionId(Context context, int matterId)
        {
            NorthAmericanAddress address = GetOfficeAddress(context, matterId);
            return address == null || address.PostalCode == null ? null : address.PostalCode.Format();
        }

        public static List<BenchmarkResult> GetOfficeReportData(Context context, DateRange dates, int matterId)
        {
            var form = new GetOfficeForm { OfficeId = GetGETOfficeId(context, matterId) };
            SetForm(form, dates);
            return BenchmarkAPI.GetOfficeResults(form, context);
        }

        /// <summary>
        /// The results of the province of the matter's office (its abbreviation, e.g. "QC").
        /// </summary>
        public static List<BenchmarkResult> GetProvinceReportData(Context context, DateRange dates, int matterId)
        {
            NorthAmericanAddress address = GetOfficeAddress(context, matterId);
            var form = new GetProvinceForm { ProvinceCode = address == null || address.Division == null ? null : address.Division.Abbreviation };
            SetForm(form, dates);
            return BenchmarkAPI.GetProvinceResults(form, context);
        }

        private static void SetForm(BaseForm form, DateRange dates)
        {
            form.ApplicationId = BenchmarkModule.c_ApplicationID;
            form.FromDate = dates.Start ?? System.DateTime.MinValue;
            form.ToDate = dates.End ?? System.DateTime.MaxValue;
        }

        private static Matter LoadMatter(Context context, int matterId)
        {
            var matter = new Matter(matterId, context);
            return matter.Load() == Status.Success ? matter : null;
        }

        private static NorthAmericanAddress GetOfficeAddress(Context context, int matterId)
        {
            Matter matter = LoadMatter(context, matterId);
            InfoBureau office = matter == null ? null : matter.InfoBureauRef;
            return office == null ? null : office.AddressRef as NorthAmericanAddress;
        }
    }
}
