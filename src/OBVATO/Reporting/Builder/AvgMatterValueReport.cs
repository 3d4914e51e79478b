/*
 * Produces the average-matter-value benchmark for a chosen matter's office, alongside region and
 * province figures, over a required start and end date. FetchData validates its inputs, collects
 * office rows and province rows through BenchmarkHelper into RpAvgMatterValue, and reports service
 * failures as a localized error. ConvertToGraphic runs FetchData again and maps every row to one
 * point in each of three series, labelled office, region and province, with the months as
 * categories.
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
    public class AvgMatterValueReport : BenchmarkBaseReport, IReportBuilder
    {
        Logger m_logger;
        public AvgMatterValueReport(Context context) : base(context)
        {

        }

        public override int GetReportSystemId()
        {
            return (int)BenchmarkAnalysisEnum.AvgMatterValue;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }
        public override object FetchData(OBVATO.Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            using (var lg = LoggerHelper.CreateMethodLogger(Log, "FetchData"))
            {
                // The empty object is only a placeholder. The try block replaces it, and past
                // validation the method either returns that replacement or throws.
                var data = new RpAvgMatterValue(null);
                // Titles are assigned before the parameter check, so they are in place even if an
                // exception follows. The y-axis title in ConvertToGraphic comes from Title.
                Title = JCReportingStrings.RpAvgMatterValueTitle;
                SubTitle = GetDatesString();
                var matterId = GetMatterId();
                if (matterId == null || Dates.Start == null || Dates.End == null)
                {
                    throw new Exception(JCReportingStrings.RpBenchmarkMissingParameters);
                }
                // Both ids are resolved before the try block and appear only in the error log
                // message.
                var regionId = BenchmarkHelper.GetRegionId(Context, matterId.Value);
                var officeId = BenchmarkHelper.GetGETOfficeId(Context, matterId.Value);
                try
                {
                    var resultList = BenchmarkHelper.GetOfficeReportData(Context, new DateRange(Dates.Start, Dates.End), matterId.Value);
                    data = new RpAvgMatterValue(resultList);

                    var provinceResultList = BenchmarkHelper.GetProvinceReportData(Context, new DateRange(Dates.Start, Dates.End), matterId.Value);

                    data.SetProvinceResults(provinceResultList);
                }
                catch (Exception ex)
                {
                    // The caller sees only the localized service-invalid message. The underlying
                    // exception text is written to the log and is not attached as an inner
                    // exception.
                    Log.Error($@"Error while processing report data from benchmark API : {ex.Message}{Environment.NewLine}region {regionId} office {officeId} from {Dates.Start} to {Dates.End}");
                    throw new Exception(JCReportingStrings.RpBenchmarkServiceInvalid);
                }

                return data;
            }
        }

        public override HighGraphicData ConvertToGraphic()
        {
            var data = FetchData() as RpAvgMatterValue;
            var result = new HighGraphicData(this);

            // Distinct months in the order they first appear: rows for months A, B, A yield the
            // categories A, B.
            var months = data.Items.GroupBy(x => x.Month).Select(x => x.First().Month).ToArray();
            result.XAxis.Categories = months;
            result.XAxis.Title = JCReportingStrings.Months;
            result.YAxis.Title = Title;
            var seriesList = new List<HighGraphicDataSeriesItem>();

            var officeSerie = new HighGraphicDataSeriesItem { Name = JCReportingStrings.Office };
            var regionSerie = new HighGraphicDataSeriesItem { Name = JCReportingStrings.Region };
            var provinceSerie = new HighGraphicDataSeriesItem { Name = JCReportingStrings.Province };
            // Each row adds one point to all three series, which keeps the series aligned by row
            // index.
            foreach (var item in data.Items)
            {
                officeSerie.Datas.Add(item.OfficeValueAverage);
                regionSerie.Datas.Add(item.RegionValueAverage);
                provinceSerie.Datas.Add(item.ProvinceValueAverage);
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
                    m_logger = Logger.GetLogger("AvgMatterValueReport");
                return m_logger;
            }
        }
    }
}
