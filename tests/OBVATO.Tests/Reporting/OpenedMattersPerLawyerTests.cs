using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Reporting;
using Xunit;

namespace OBVATO.Tests.Reporting
{
    /// <summary>
    /// The opened files per lawyer report (307) on the benchmark service's monthly office results.
    /// </summary>
    public class OpenedMattersPerLawyerTests
    {
        [Fact]
        public void TheAveragePerLawyerKeepsItsFractionAndAMonthWithoutLawyersGivesZero()
        {
            // diff_opened_files: opened, newly opened, closed, total, number of lawyers.
            List<BenchmarkResult> office = JsonConvert.DeserializeObject<List<BenchmarkResult>>(
                "[{'Time':'2024-03-01','Data':{'diff_opened_files':[7,0,0,0,2]}},{'Time':'2024-04-01','Data':{'diff_opened_files':[3,0,0,0,0]}}]");
            RpOpenedMattersByLawer rows = new RpOpenedMattersByLawer(office);
            Assert.Equal(new[] { 3.5, 0 }, rows.Items.Select(x => x.OfficeOpenedFilesPerLawyerAverage));
        }
    }
}
