/*
 * Produces the average-matter-age benchmark for the office of a chosen matter, set against its
 * region and province, over a required date range. FetchData checks the matter and both dates,
 * pulls office rows and province rows from BenchmarkHelper, and merges them in RpAvgMatterAge. Any
 * service failure is turned into a localized error. ConvertToGraphic calls FetchData again and
 * lays the rows out as three series, office, region and province, with one point per row and
 * months as the x-axis categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.Benchmark;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Reporting.Data;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Reporting.Builder
{
    public class AvgMatterAgeReport : BenchmarkBaseReport, IReportBuilder
    {
        Logger m_logger;
        public AvgMatterAgeReport(Context context) : base(context)
        {

        }

        public override int GetReportSystemId()
        {
            return (int)BenchmarkAnalysisEnum.AvgMatterAge;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }
        public override object FetchData(OBVATO.Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            using (var lg = LoggerHelper.CreateMethodLogger(Log, "FetchData"))
            {
                // This placeholder built from null is replaced inside the try block. Every path
                // past validation either returns the replacement or throws.
                var data = new RpAvgMatterAge(null);
                // Title and SubTitle are set before validation, so they hold the report labels
                // even when FetchData then throws. ConvertToGraphic reuses Title for the y-axis.
                Title = JCReportingStrings.RpAvgMatterAgeTitle;
                SubTitle = GetDatesString();
                var matterId = GetMatterId();
                if (matterId == null || Dates.Start == null || Dates.End == null)
                {
                    throw new Exception(JCReportingStrings.RpBenchmarkMissingParameters);
                }
                // Region and office ids are looked up outside the try block and are used only in
                // the error log line.
                var regionId = BenchmarkHelper.GetRegionId(Context, matterId.Value);
                var officeId = BenchmarkHelper.GetGETOfficeId(Context, matterId.Value);
                try
                {
                    var resultList = BenchmarkHelper.GetOfficeReportData(Context, new DateRange(Dates.Start, Dates.End), matterId.Value);
                    data = new RpAvgMatterAge(resultList);

                    var provinceResultList = BenchmarkHelper.GetProvinceReportData(Context, new DateRange(Dates.Start, Dates.End), matterId.Value);

                    data.SetProvinceResults(provinceResultList);
                }
                catch (Exception ex)
                {
                    // The original message survives only in the log. Callers get a new exception
                    // with the localized service-invalid text and no inner exception.
                    Log.Error($@"Error while processing report data from benchmark API : {ex.Message}{Environment.NewLine}region {regionId} office {officeId} from {Dates.Start} to {Dates.End}");
                    throw new Exception(JCReportingStrings.RpBenchmarkServiceInvalid);
                }

                return data;
            }
        }

        public override HighGraphicData ConvertToGraphic()
        {
            var data = FetchData() as RpAvgMatterAge;
            var result = new HighGraphicData(this);

            // Gives the distinct months in first-seen order, e.g. rows for months A, A, B give the
            // categories A, B.
            var months = data.Items.GroupBy(x => x.Month).Select(x => x.First().Month).ToArray();
            result.XAxis.Categories = months;
            result.XAxis.Title = JCReportingStrings.Months;
            result.YAxis.Title = Title;
            var seriesList = new List<HighGraphicDataSeriesItem>();

            var officeSerie = new HighGraphicDataSeriesItem { Name = JCReportingStrings.Office };
            var regionSerie = new HighGraphicDataSeriesItem { Name = JCReportingStrings.Region };
            var provinceSerie = new HighGraphicDataSeriesItem { Name = JCReportingStrings.Province };
            // The three series are filled from the same row on each pass, so point i in every
            // series belongs to row i.
            foreach (var item in data.Items)
            {
                officeSerie.Datas.Add(item.OfficeAgeAverage);
                regionSerie.Datas.Add(item.RegionAgeAverage);
                provinceSerie.Datas.Add(item.ProvinceAgeAverage);
            }
            seriesList.Add(officeSerie);
            seriesList.Add(regionSerie);
            seriesList.Add(provinceSerie);

            result.Series = seriesList.ToArray();
            return result;
        }

        public override string DataName => "Data";
        Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("AvgMatterAgeReport");
                return m_logger;
            }
        }
    }
}
