/*
 * Asks for the POSTAL format of the PER_Address field on an address whose postal code was never
 * set, and checks that both formatters give an empty string; ActorAddressFormatter is given a null
 * actor and only the address.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.ValriRio.Fields;
using Xunit;

namespace OBVATO.Tests.ValriRio
{
    /// <summary>
    /// A party's address as a merge field in a chosen format (ActorAddressFormatter, AddressFormatter).
    /// </summary>
    public class AddressFieldTests
    {
        [Fact]
        public void ThePostalCodeOfAnAddressWithoutOneIsEmpty()
        {
            var context = new Context();
            var address = new NorthAmericanAddress(context) { CivicAddress = "12 rue Laval", City = "Québec" };
            var postal = new JDFieldOption { Tag = "PER_Address", FormatAddressValue = "POSTAL" };

            Assert.Equal("", new ActorAddressFormatter(null, address).GetValue(postal));
            Assert.Equal("", new AddressFormatter(address, false).GetValue(postal));
        }
    }
}
