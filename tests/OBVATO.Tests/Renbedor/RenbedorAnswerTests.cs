/*
 * Feeds hand-built registry service answers to the RENBEDOR mapping classes and checks the objects
 * they produce. An answer is a RENBEDORData holding flat name/value pairs plus named groups of
 * pairs, which V and G build with instance 1. The tests cover a corporation profile and address
 * splitting in two key layouts. They also cover a corporation written back to name/value form and
 * read again, pre-search results and errors, a notice of change built from an extract, and an
 * order result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.RENBEDOR;
using OBVATO.RENBEDOR.Mapper;
using OBVATO.RENBEDOR.RENBEDORSoap;
using Xunit;

namespace OBVATO.Tests.Renbedor
{
    /// <summary>
    /// Reading the registry service's answers (name/value forms) into the program's objects.
    /// </summary>
    public class RenbedorAnswerTests
    {
        private static RENBEDORValue V(string name, string value)
        {
            return new RENBEDORValue { instance = 1, name = name, value = value };
        }

        private static RENBEDORGroup G(string name, params RENBEDORValue[] values)
        {
            return new RENBEDORGroup { instance = 1, name = name, values = values };
        }

        [Fact]
        public void CorporationProfileReportIsReadFromTheFirstResult()
        {
            // The unknown field must be ignored; of the two Directors groups the second is all
            // blank, and there is no Officers group.
            var report = new RENBEDORData
            {
                values = new[]
                {
                    V("Business Legal Name", "ACME LTD."),
                    V("Registration / Incorporation Number", "1234567"),
                    V("Registration / Incorporation Date", "03/15/2020"),
                    V("Entity Status", "Active"),
                    V("Newly Registred / Incorporated", "true"),
                    V("Not A Profile Field", "ignored")
                },
                groups = new[]
                {
                    G("Directors", V("Name", "JANE DOE"), V("Position", "Director"), V("Address", "1 MAIN ST, TORONTO")),
                    G("Directors", V("Name", ""), V("Position", ""), V("Address", "")),
                    G("Shareholders", V("Name", "JOHN ROE"), V("Additional Information", "100 common shares"))
                }
            };

            // An empty second result is passed to show that the profile comes from the first one
            // only.
            var profile = new JCESCCOVRProfile(new[] { report, new RENBEDORData() });

            Assert.Equal("ACME LTD.", profile.BusinessLegalName);
            Assert.Equal("1234567", profile.RegistrationIncorporationNumber);
            // The text 03/15/2020 is read month first, giving 15 March 2020.
            Assert.Equal(new DateTime(2020, 3, 15), profile.RegistrationIncorporationDate);
            Assert.Equal("Active", profile.EntityStatus);
            Assert.True(profile.NewlyRegisteredIncorporated);
            // The blank director row is dropped; a report without officers has none.
            Assert.Equal("JANE DOE", Assert.Single(profile.Directors).Name);
            Assert.Null(profile.Officers);
            Assert.Equal("100 common shares", Assert.Single(profile.Shareholders).AdditionalInformation);
        }

        [Fact]
        public void ProfileAddressSplitsCountryFromPostalCodeInEitherLayout()
        {
            JCESCOBNISAddress plain;
            // Plain keys: Line7 CANADA K1A 0B1 splits into country CANADA and postal code K1A 0B1,
            // and Line6 becomes the state.
            JCESCOBNISCorporationMapper.MapAddress(new[] { V("Line1", "C/O ANN"), V("Line2", "1 MAIN ST"), V("Line5", "OTTAWA"), V("Line6", "ONTARIO"), V("Line7", "CANADA K1A 0B1") }, out plain);
            Assert.Equal("CANADA", plain.Country);
            Assert.Equal("K1A 0B1", plain.PostalCode);
            Assert.Equal("ONTARIO", plain.State);

            JCESCOBNISAddress prefixed;
            // Prefixed keys: the trailing space of UNITED STATES is trimmed, an absent postal part
            // gives an empty string, and with no Line6 the state stays null.
            JCESCOBNISCorporationMapper.MapAddress(new[] { V("Address_Line1", "NOT AVAILABLE"), V("Address_Line7", "UNITED STATES ") }, out prefixed);
            Assert.Equal("UNITED STATES", prefixed.Country);
            Assert.Equal(string.Empty, prefixed.PostalCode);
            Assert.Null(prefixed.State);

            // Without a first line there is no address at all.
            JCESCOBNISAddress none;
            JCESCOBNISCorporationMapper.MapAddress(new[] { V("Line2", "1 MAIN ST") }, out none);
            Assert.Null(none);
        }

        [Fact]
        public void ACorporationProfileWrittenBackReadsAsTheSameSections()
        {
            var read = new JCESCOBNISCorporation(new[] { new RENBEDORData
            {
                values = new[] { V("Corporation Name", "ACME LTD.") },
                groups = new[]
                {
                    G("Mailing Address", V("Line1", "C/O ANN")), G("Administrator", V("Name1", "JANE"), V("Name3", "DOE")),
                    G("Corporate_name_history", V("Name", "ACME INC."), V("Date", "01/31/2019")), G("Corporate_name_history", V("Name", "1234 ONTARIO"), V("Date", "03/07/2015")),
                    G("Amalgamating_Corporation", V("Name", "ROE CO."), V("Number", "987")), G("Last_Document_Recorded", V("Form", "1"))
                }
            } });
            var values = new List<RENBEDORValue>();
            // This group is already in the list before the mapping fills both lists through ref.
            var groups = new List<RENBEDORGroup> { G("Last_Document_Recorded", V("Form", "1")) };
            read.MapCorporationToRENBEDOR(ref values, ref groups);

            // Reading the written lists back: Name3 DOE becomes the administrator's last name. The
            // name history keeps its order, with 01/31/2019 and 03/07/2015 read as 2019-01-31 and
            // 2015-03-07, and Number 987 becomes the integer 987.
            var back = new JCESCOBNISCorporation(new[] { new RENBEDORData { values = values.ToArray(), groups = groups.ToArray() } });
            Assert.Equal("DOE", Assert.Single(back.Administrators).LastName);
            Assert.Equal(new[] { "ACME INC. 2019-01-31", "1234 ONTARIO 2015-03-07" }, back.CorporateNameHistory.Select(x => x.CorporateName + " " + x.EffectiveDate.Value.ToString("yyyy-MM-dd")));
            Assert.Equal(987, Assert.Single(back.AmalgamatingCorporation).CorporateNumber);
        }

        [Fact]
        public void PreSearchAnswerListsTheEntitiesOrTheErrors()
        {
            // The two results use different key layouts: one has Corporation Name and
            // Incorporation Date, the other Name, Jurisdiction Name and a Registration Date with a
            // time.
            var answer = new ESCPSResponse
            {
                presearchKey = "PS-77",
                results = new[]
                {
                    new RENBEDORData { values = new[] { V("Corporation Name", "ACME LTD."), V("Corporation Number", "1234567"), V("Incorporation Date", "01/31/2019"), V("Jurisdiction", "Ontario") } },
                    new RENBEDORData { values = new[] { V("Name", "ACME HOLDINGS"), V("Number", "BC0001"), V("Jurisdiction Name", "British Columbia"), V("Registration Date", "3/07/21 02:15 PM") } }
                }
            };

            // The product type string passed in is echoed as ProductType.
            var result = new JCESCSearchResult(answer, RENBEDOR.RENBEDOR.PreSearchType.Nationwide.ToString());

            Assert.False(result.HasError);
            Assert.Equal("PS-77", result.PreSearchKey);
            Assert.Equal("Nationwide", result.ProductType);
            Assert.Equal(new[] { "1234567", "BC0001" }, result.PreSearchResults.Select(x => x.Number));
            Assert.Equal(new DateTime(2019, 1, 31), result.PreSearchResults[0].RegistrationDate);
            Assert.Equal("British Columbia", result.PreSearchResults[1].JurisdictionName);
            // The text 3/07/21 02:15 PM reads as 7 March 2021 at 14:15.
            Assert.Equal(new DateTime(2021, 3, 7, 14, 15, 0), result.PreSearchResults[1].RegistrationDate);

            // An error with a code shows code, colon and message; an error without a code shows
            // its message alone.
            var refused = new JCESCSearchResult(new ESCPSResponse { errors = new[] { new RENBEDORError { code = "E12", message = "Invalid user" }, new RENBEDORError { message = "Try later" } } }, "RENBEDOR");
            Assert.Equal(new[] { "E12: Invalid user", "Try later" }, refused.Error);
            // A null response counts as an error too.
            Assert.True(new JCESCSearchResult((RENBEDORResponse)null, "Presearch").HasError);
        }

        [Fact]
        public void ANoticeOfChangeShowsTheExtractedAddressesAsText()
        {
            // Both groups sit in one result: the head office uses province and country codes,
            // while the administrator uses full names and has no postal code.
            var answer = new RENBEDORResponse
            {
                orderStatus = (int)RENBEDOR.RENBEDOR.OrderStatus.Invoiced,
                results = new[]
                {
                    new RENBEDORData { groups = new[]
                    {
                        G("Registered/Head Office", V("Street Number", "100"), V("Street Name", "KING ST W"), V("City", "TORONTO"), V("Province Code", "ON"), V("Postal Code", "M5X 1A9"), V("Country Code", "CA")),
                        G("Administrator Information", V("First Name", "JANE"), V("Last Name", "DOE"), V("Street Number", "1"), V("Street Name", "MAIN ST"), V("City", "OTTAWA"), V("Province", "ONTARIO"), V("Country", "CANADA"))
                    } }
                }
            };

            NoticeOfChangeModel notice = new NoticeOfChangeGroupModel(new JCESCInitialReturn(), new JCESCDataExtractResult(answer, null).Data).ServiceNoticeOfChange;
            // Parts are joined with a comma and space, and the street number and name with a plain
            // space.
            Assert.Equal("100 KING ST W, TORONTO, ON, M5X 1A9, CA", notice.RegisteredHeadOfficeAddress);
            // The missing postal code leaves no empty slot between ONTARIO and CANADA.
            Assert.Equal("1 MAIN ST, OTTAWA, ONTARIO, CANADA", Assert.Single(notice.DirectorOfficerInformations).Address);
        }

        [Fact]
        public void OrderAnswerGivesItsNumberAndStatus()
        {
            // The status arrives as the raw integer 4, which the assertion below ties to Invoiced.
            var result = new JCESCIncoResult(new RENBEDORResponse { orderNumber = "ORD-1", orderStatus = 4, results = new[] { new RENBEDORData() } });
            Assert.False(result.HasError);
            Assert.Equal("ORD-1", result.OrderNumber);
            Assert.Equal((int)RENBEDOROrderStatus.Invoiced, result.OrderStatus);
            // The one empty result is still listed.
            Assert.Single(result.Results);
        }
    }
}
