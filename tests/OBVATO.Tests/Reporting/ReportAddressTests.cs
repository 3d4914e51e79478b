/*
 * Checks the address line that reports print for addresses without a civic line, once with a city
 * and postal code and once with the postal code alone.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Reporting
{
    /// <summary>
    /// The address lines that the reports print (BTRpData.FormatAddress, OBVATO.Reporting) for a North
    /// American address that has no civic address line.
    /// </summary>
    public class ReportAddressTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public ReportAddressTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AnAddressWithoutItsCivicLinePrintsItsCityAndPostalCode()
        {
            Context context = NewFirm.Open(m_db);
            PhysicalActor person = NewFirm.NewPerson(context, "Marie", "Roy");

            NorthAmericanAddress cityAndCode = new NorthAmericanAddress(person, context) { City = "Sherbrooke", PostalCode = new JCPostalCode("J1W 2R5", "CA") };
            // City and postal code are joined by two spaces, and with no civic line nothing
            // precedes the city.
            Assert.Equal("Sherbrooke  J1W 2R5", BTRpData.FormatAddress(cityAndCode));
            NorthAmericanAddress codeOnly = new NorthAmericanAddress(person, context) { PostalCode = new JCPostalCode("J1W 2R5", "CA") };
            // Without a city, the postal code stands alone with no leading spaces.
            Assert.Equal("J1W 2R5", BTRpData.FormatAddress(codeOnly));
        }
    }
}
