using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.BusinessTools
{
    /// <summary>
    /// An address entered in the free international form is turned into the North American form
    /// (BTAddress.ConvertToNorthAmericanAddress, the address screen's conversion).
    /// </summary>
    public class AddressConversionTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public AddressConversionTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void TheCityIsTheSecondLineUpToItsPostalCode()
        {
            Context context = NewFirm.Open(m_db);
            PhysicalActor person = NewFirm.NewPerson(context, "Marie", "Roy");
            InternationalAddress address = new InternationalAddress(person, context) { FirstLine = "1200 rue King Ouest", SecondLine = "Sherbrooke J1W 2R5" };

            Assert.Equal("Sherbrooke", BTAddress.ConvertToNorthAmericanAddress(address).City);
        }
    }
}
