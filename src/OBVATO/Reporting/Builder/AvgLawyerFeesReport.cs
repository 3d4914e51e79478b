/*
 * Builds a benchmark comparison of average lawyer fees for one matter over the chosen date range.
 * FetchData sets the title and date subtitle, resolves the matter through GetMatterId, then asks
 * BenchmarkHelper for office results and province results over the same range and merges them into
 * an RpAvgLawyerFee. Any failure while fetching is logged with the region, office and dates, then
 * replaced by an exception carrying a resource message. ConvertToGraphic runs FetchData again and
 * turns the result into a chart with one category per month and three series: office, region and
 * province.
 */
using OBVATO.Core.Benchmark;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Reporting.Builder
{
    public class AvgLawyerFeesReport : BenchmarkBaseReport, IReportBuilder
    {
        public AvgLawyerFeesReport(OBVATO.Core.DataObjects.Context context) : base(context)
        {
        }

        /// <summary>
        /// Created on the first read of Log and then kept for the life of this report instance.
        /// </summary>
        Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("AvgLawyerFeesReport");
                }

                return m_logger;
            }
        }


        public override int GetReportSystemId()
        {
            return 304;
        }
        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds matter selection to the parameters the base report offers, because FetchData
            // cannot run without a matter.
            return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
        }
        public override object FetchData(OBVATO.Core.Types.IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "FetchData"))
            {
                RpAvgLawyerFee groups = new RpAvgLawyerFee(null);

                Title = JCReportingStrings.RpAvgFeeLawyerTitle;
                SubTitle = GetDatesString();

                int? matterId = GetMatterId();
                // Both dates and a matter are required; when no matter was chosen and several
                // exist, GetMatterId returns null and this throws.
                if (matterId == null || Dates.Start == null || Dates.End == null)
                {
                    throw new System.Exception(JCReportingStrings.RpBenchmarkMissingParameters);
                }
                // Looked up before the try block; in this method they only feed the error log
                // message.
                string regionId = BenchmarkHelper.GetRegionId(Context, (int)matterId);
                string officeId = BenchmarkHelper.GetGETOfficeId(Context, (int)matterId);
                try
                {
                    //Get Data
                    List<MesuroMaitre.DataContracts.BenchmarkResult> officeData = BenchmarkHelper.GetOfficeReportData(Context, new DateRange(Dates.Start, Dates.End), (int)matterId);
                    groups = new RpAvgLawyerFee(officeData);

                    //Province data
                    var provinceData = BenchmarkHelper.GetProvinceReportData(Context, new DateRange(Dates.Start, Dates.End), (int)matterId);
                    groups.SetProvinceResult(provinceData);
                }
                catch (Exception exc)
                {
                    Log.Error(
                        $"Error while processing report data from benchmark API : {exc.Message}" +
                        Environment.NewLine +
                        $"region {regionId} office {officeId} from {Dates.Start} to {Dates.End}");
                    // Only the message of the caught exception reaches the log; callers see the
                    // resource text RpBenchmarkServiceInvalid.
                    throw new Exception(JCReportingStrings.RpBenchmarkServiceInvalid);
                }
                return groups;
            }
        }

        public override HighGraphicData ConvertToGraphic()
        {
            // Calls FetchData without progress or cancellation, which queries the service again
            // and sets Title before the axis title reads it.
            RpAvgLawyerFee groups = FetchData() as RpAvgLawyerFee;
            HighGraphicData graphic = new HighGraphicData(this);

            // Keeps each distinct month once, in order of first appearance: items for Jan, Jan,
            // Feb give categories [Jan, Feb].
            var months = groups.Items.GroupBy(x => x.Month).Select(x => x.First().Month).ToArray();
            graphic.XAxis.Categories = months;
            graphic.XAxis.Title = JCReportingStrings.Months;
            graphic.YAxis.Title = Title;

            List<HighGraphicDataSeriesItem> seerties = new List<HighGraphicDataSeriesItem>();
            var office = new HighGraphicDataSeriesItem() { Name = JCReportingStrings.Office };
            var region = new HighGraphicDataSeriesItem() { Name = JCReportingStrings.Region };
            var province = new HighGraphicDataSeriesItem() { Name = JCReportingStrings.Province };
            // Each series gets one value per item, in item order, so values line up with the month
            // categories only when each month appears in a single item.
            foreach (var grp in groups.Items)
            {
                office.Datas.Add(grp.OfficeFeeAverage);
                region.Datas.Add(grp.RegionFeeAverage);
                province.Datas.Add(grp.ProvinceFeeAverage);
            }

            seerties.Add(office);
            seerties.Add(region);
            seerties.Add(province);

            graphic.Series = seerties.ToArray();
            return graphic;
        }

        public override string DataName => "Data";
    }
}
