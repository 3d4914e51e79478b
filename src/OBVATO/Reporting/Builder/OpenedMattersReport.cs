/*
 * Produces the opened-matters benchmark for the office of a chosen matter, with region and
 * province figures, over a required date range. FetchData checks the matter and both dates,
 * gathers office and province rows through BenchmarkHelper into RpOpenedMatters, and reports
 * service failures as a localized error. ConvertToGraphic fetches again and draws stacked columns.
 * For each month there is one stack for each of office, region and province, made of newly opened,
 * other active and closed counts.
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
    public class OpenedMattersReport : BenchmarkBaseReport, IReportBuilder
    {
        Logger m_logger;
        public OpenedMattersReport(Context context) : base(context)
        {

        }

        public override int GetReportSystemId()
        {
            return (int)BenchmarkAnalysisEnum.OpenedMatters;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }

        public override object FetchData(OBVATO.Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            using (var lg = LoggerHelper.CreateMethodLogger(Log, "FetchData"))
            {
                // A placeholder that the try block replaces. Past validation, the method returns
                // the replacement or throws.
                var data = new RpOpenedMatters(null);
                // Set before validation, so the labels exist even when the method throws.
                // ConvertToGraphic uses Title as the y-axis title.
                Title = JCReportingStrings.RpOpenedMattersTitle;
                SubTitle = GetDatesString();
                var matterId = GetMatterId();
                if (matterId == null || Dates.Start == null || Dates.End == null)
                {
                    throw new Exception(JCReportingStrings.RpBenchmarkMissingParameters);
                }
                // These ids feed only the error log message.
                var regionId = BenchmarkHelper.GetRegionId(Context, matterId.Value);
                var officeId = BenchmarkHelper.GetGETOfficeId(Context, matterId.Value);
                try
                {
                    var resultList = BenchmarkHelper.GetOfficeReportData(Context, new DateRange(Dates.Start, Dates.End), matterId.Value);
                    data = new RpOpenedMatters(resultList);

                    var provinceResultList = BenchmarkHelper.GetProvinceReportData(Context, new DateRange(Dates.Start, Dates.End), matterId.Value);

                    data.SetProvinceResults(provinceResultList);
                }
                catch (Exception ex)
                {
                    // The caller receives a new exception with the localized service-invalid text.
                    // The original message is kept only in this log line.
                    Log.Error($@"Error while processing report data from benchmark API : {ex.Message}{Environment.NewLine}region {regionId} office {officeId} from {Dates.Start} to {Dates.End}");
                    throw new Exception(JCReportingStrings.RpBenchmarkServiceInvalid);
                }

                return data;
            }
        }

        public override HighGraphicData ConvertToGraphic()
        {
            var data = FetchData() as RpOpenedMatters;
            var result = new HighGraphicData(this);

            // Distinct months in first-seen order, e.g. rows for A, A, B give the categories A, B.
            var months = data.Items.GroupBy(x => x.Month).Select(x => x.First().Month).ToArray();
            result.XAxis.Categories = months;
            result.XAxis.Title = JCReportingStrings.Months;
            result.YAxis.Title = Title;
            // Normal stacking piles up the series that share a Stack key. Each month therefore
            // shows three columns, one for each of office, region and province.
            result.PlotOptions.Column.Stacking = "normal";
            // Extends the existing point format. The doubled braces put a literal
            // {point.stackTotal} placeholder into the interpolated string, and Highcharts fills it
            // with the column total.
            result.Tooltip.PointFormat = $"{result.Tooltip.PointFormat}<br/>{JCReportingStrings.Total}: {{point.stackTotal}}";
            // Nine colours for the nine series added below. Colours follow series order, so each
            // run of three consecutive entries colours one stack.
            result.Colors = new[] { "#952370", "#C8BFE7", "#E5E1F2", "#00AABC", "#99D9EA", "#D5ECF2", "#3F48CC", "#4F5AFF", "#7C85FF" };
            var seriesList = new List<HighGraphicDataSeriesItem>();

            var officeSerie = new HighGraphicDataSeriesItem { Stack = JCReportingStrings.Office, Name = $"{JCReportingStrings.Office} - {JCReportingStrings.Active}" };
            var regionSerie = new HighGraphicDataSeriesItem { Stack = JCReportingStrings.Region, Name = $"{JCReportingStrings.Region} - {JCReportingStrings.Active}" };
            var provinceSerie = new HighGraphicDataSeriesItem { Stack = JCReportingStrings.Province, Name = $"{JCReportingStrings.Province} - {JCReportingStrings.Active}" };

            // These three series take the closed counts filled in the loop and carry the Closed
            // label.
            var officeOpenSerie = new HighGraphicDataSeriesItem { Stack = JCReportingStrings.Office, Name = $"{JCReportingStrings.Office} - {JCReportingStrings.Closed}" };
            var regionOpenSerie = new HighGraphicDataSeriesItem { Stack = JCReportingStrings.Region, Name = $"{JCReportingStrings.Region} - {JCReportingStrings.Closed}" };
            var provinceOpenSerie = new HighGraphicDataSeriesItem { Stack = JCReportingStrings.Province, Name = $"{JCReportingStrings.Province} - {JCReportingStrings.Closed}" };

            var officeNewlySerie = new HighGraphicDataSeriesItem { Stack = JCReportingStrings.Office, Name = $"{JCReportingStrings.Office} - {JCReportingStrings.OpenedThisMonth}" };
            var regionNewlySerie = new HighGraphicDataSeriesItem { Stack = JCReportingStrings.Region, Name = $"{JCReportingStrings.Region} - {JCReportingStrings.OpenedThisMonth}" };
            var provinceNewlySerie = new HighGraphicDataSeriesItem { Stack = JCReportingStrings.Province, Name = $"{JCReportingStrings.Province} - {JCReportingStrings.OpenedThisMonth}" };
            foreach (var item in data.Items)
            {
                // Active points leave out the newly opened files so they are not counted twice.
                // With 12 opened and 3 new, the active point is 9; adding the 3 new and, say, 2
                // closed gives a column total of 14.
                officeSerie.Datas.Add(item.OfficeOpenedFiles - item.OfficeNewlyOpenedFiles);
                regionSerie.Datas.Add(item.RegionOpenedFiles - item.RegionNewlyOpenedFiles);
                provinceSerie.Datas.Add(item.ProvinceOpenedFiles - item.ProvinceNewlyOpenedFiles);

                officeOpenSerie.Datas.Add(item.OfficeClosedFiles);
                regionOpenSerie.Datas.Add(item.RegionClosedFiles);
                provinceOpenSerie.Datas.Add(item.ProvinceClosedFiles);

                officeNewlySerie.Datas.Add(item.OfficeNewlyOpenedFiles);
                regionNewlySerie.Datas.Add(item.RegionNewlyOpenedFiles);
                provinceNewlySerie.Datas.Add(item.ProvinceNewlyOpenedFiles);
            }
            // Series are added group by group as newly opened, active, closed. This keeps each
            // stack's three series together and lines them up with the colour list.
            seriesList.Add(officeNewlySerie);
            seriesList.Add(officeSerie);
            seriesList.Add(officeOpenSerie);

            seriesList.Add(regionNewlySerie);
            seriesList.Add(regionSerie);
            seriesList.Add(regionOpenSerie);

            seriesList.Add(provinceNewlySerie);
            seriesList.Add(provinceSerie);
            seriesList.Add(provinceOpenSerie);

            result.Series = seriesList.ToArray();
            return result;
        }

        public override string DataName => "Data";
        Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OpenedMattersReport");
                return m_logger;
            }
        }
    }
}
