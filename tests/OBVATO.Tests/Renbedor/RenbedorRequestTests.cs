/*
 * Checks that incorporation, initial-return and search objects become the registry service's
 * RENBEDORData forms, and that those objects validate themselves.
 * JCESCOntarioArticlesIncorporationMapper.Convert takes a filled-in incorporation and a client
 * reference. It must emit named groups in a fixed order, send flags as 'T', 'Y' or 'N', and drop
 * optional blocks. Date fields must be written month first with slashes whatever the current
 * culture. One test proves this under fr-CA and restores the previous culture in a finally block.
 * The last tests cover instance numbering in JCESCSearchParameters and the part-by-part validation
 * managers.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using OBVATO.RENBEDOR;
using OBVATO.RENBEDOR.Mapper;
using OBVATO.RENBEDOR.RENBEDORSoap;
using Xunit;

namespace OBVATO.Tests.Renbedor
{
    /// <summary>
    /// Building the registry service's requests (name/value forms) from the program's objects.
    /// </summary>
    public class RenbedorRequestTests
    {
        /// <summary>
        /// Builds an address with every field filled except, by default, the phone number. Callers
        /// pass a phone only where a form carries one.
        /// </summary>
        private static JCESCIncoAddress Address(string phone = null)
        {
            return new JCESCIncoAddress { StreetNumber = "100", StreetName = "King St W", City = "Toronto", ProvinceCode = "ON", PostalCode = "M5X 1A9", CountryCode = "CA", PhoneNumber = phone };
        }

        /// <summary>
        /// Returns the value of the field with this name in a group. Single throws if the name is
        /// missing or repeated, so each call also checks that the field appears exactly once.
        /// </summary>
        private static string Value(RENBEDORGroup group, string name)
        {
            return group.values.Single(x => x.name == name).value;
        }

        [Fact]
        public void ArticlesOfIncorporationBecomeTheServiceFormBlockByBlock()
        {
            var inco = new JCESCOntarioIncorporation();
            // Today's date as the effective filing date makes the mapper send the 'Date Today'
            // flag instead of a dated field.
            inco.EffectiveFilingDate = DateTime.Now.Date;
            inco.CoverLetter = new JCESCCoverLetter { FirstName = "Ann", LastName = "Lee", Address = Address("416-555-0100") };
            // A bilingual name makes the mapper join the English and French names with a slash and
            // set the Bilingual flag to 'T'.
            inco.CorporationName.Bilingual = true;
            inco.CorporationName.CorporationNameEnglish = "Acme Ltd.";
            inco.CorporationName.CorporationNameFrench = "Acme Ltée";
            inco.FirstNUANSReservation.NUANSNumber = 123456789;
            inco.RegisteredOfficeAddress.Address = Address();
            // The first individual is both director and incorporator and a resident. The second is
            // director only, with residency left false, so each text and each Y/N mapping is
            // covered.
            inco.IndividualDirectorIncorporators = new ObservableCollection<JCESCDirector>
            {
                new JCESCDirector { FirstName = "Ann", LastName = "Lee", IsDirector = true, IsIncorporator = true, ISCanadianResidency = true, Address = Address() },
                new JCESCDirector { FirstName = "Bob", LastName = "Roe", IsDirector = true, Address = Address() }
            };
            inco.ShareClasses = "Unlimited common shares";
            inco.TermsConditions = new JCESCTermCondition { FirstName = "Ann", LastName = "Lee" };

            // The client reference goes into a top-level value of the form, not into any group.
            RENBEDORData form = JCESCOntarioArticlesIncorporationMapper.Convert(inco, "CLIENT-9");

            // The second NUANS block is left out when no second name is reserved.
            Assert.Equal(new[] { "Contact Person", "Effective Filing Date", "Corporation Name", "Corporation Information", "Nuans Search Report Details - 1",
                "Registered Office Address", "Individual Director(s) & Incorporators", "Individual Director(s) & Incorporators", "Restrictions",
                "Share Classes", "Share Provisions", "Share Transfer", "Other Provisions", "Terms & Conditions" }, form.groups.Select(x => x.name));
            Assert.Equal("CLIENT-9", form.values.Single(x => x.name == "Client Reference").value);
            // The phone number is sent with its dashes stripped, digits only.
            Assert.Equal("4165550100", Value(form.groups[0], "Phone Number"));
            Assert.Equal("T", Value(form.groups[1], "Date Today"));
            Assert.Equal("Acme Ltd./Acme Ltée", Value(form.groups[2], "Corporation Name"));
            Assert.Equal("T", Value(form.groups[2], "Bilingual"));
            // No language is set on the incorporation, so 'E' is the value the mapper sends by
            // default.
            Assert.Equal("E", Value(form.groups[3], "Language"));
            Assert.Equal("123456789", Value(form.groups[4], "NUANS Reservation #"));

            RENBEDORGroup[] directors = form.groups.Where(x => x.name == "Individual Director(s) & Incorporators").ToArray();
            // Repeated groups with the same name are numbered by instance from 1, in list order.
            Assert.Equal(new int?[] { 1, 2 }, directors.Select(x => x.instance));
            Assert.Equal("Director & Incorporator", Value(directors[0], "Dir/Incorp"));
            Assert.Equal("Y", Value(directors[0], "Canadian Resident"));
            Assert.Equal("Director", Value(directors[1], "Dir/Incorp"));
            Assert.Equal("N", Value(directors[1], "Canadian Resident"));
            // No restrictions, and no share provisions or transfer text, are sent as flags.
            Assert.Equal("T", Value(form.groups[8], "NoOwnText"));
            Assert.Equal("T", Value(form.groups[10], "NoOwnText"));
        }

        [Fact]
        public void FutureFilingDateAndNumberedNameUseTheirOwnFields()
        {
            var inco = new JCESCOntarioIncorporation();
            // A filing date after today uses the 'Date Future' field instead, written month first
            // with slashes.
            inco.EffectiveFilingDate = new DateTime(2031, 7, 4);
            inco.CoverLetter = new JCESCCoverLetter { Address = Address("") };
            // A numbered corporation replaces the name fields, so the Corporation Name group holds
            // only the 'Ontario Numbered Corporation' field.
            inco.CorporationName.IsOntarioNumberedCorporation = true;
            inco.RegisteredOfficeAddress.Address = Address();
            // Only the second NUANS reservation is set. Its block appears under its own group
            // name, with the '- FR' field.
            inco.SecondNUANSReservation.NUANSNumber = 55;
            inco.TermsConditions = new JCESCTermCondition();

            RENBEDORData form = JCESCOntarioArticlesIncorporationMapper.Convert(inco, "X");

            Assert.Equal("07/04/2031", Value(form.groups[1], "Date Future"));
            Assert.Equal(new[] { "Ontario Numbered Corporation" }, form.groups[2].values.Select(x => x.name));
            Assert.Equal("55", Value(form.groups.Single(x => x.name == "Nuans Search Report Details - 2"), "NUANS Reservation # - FR"));
        }

        [Fact]
        public void DatesAreSentMonthFirstWithSlashesOnAFrenchCanadianMachine()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The culture is switched to one whose short date is not month-first with slashes, so
            // any culture-based formatting would fail here. The finally block restores the
            // thread's culture even when an assertion throws, so later tests are not affected.
            CultureInfo.CurrentCulture = new CultureInfo("fr-CA");
            try
            {
                var inco = new JCESCOntarioIncorporation();
                inco.EffectiveFilingDate = new DateTime(2031, 7, 4);
                inco.CoverLetter = new JCESCCoverLetter { Address = Address("") };
                inco.RegisteredOfficeAddress.Address = Address();
                inco.TermsConditions = new JCESCTermCondition();
                Assert.Equal("07/04/2031", Value(JCESCOntarioArticlesIncorporationMapper.Convert(inco, "X").groups[1], "Date Future"));

                var initialReturn = new JCESCInitialReturn();
                initialReturn.CorporationName.DateOfIncorporation = new DateTime(2020, 3, 15);
                // The director/officer is built with a null argument; only its start date matters
                // to this check.
                initialReturn.DirectorOfficers.Add(new JCESCIRDirectorOfficer(null) { DirectorStartDate = new DateTime(2021, 5, 1) });
                // ConvertBack turns an initial return into a form. The incorporation date goes
                // into the first group and the start date into the 'Director/Officer Information'
                // group.
                RENBEDORData form = JCESCInitialReturnMapper.ConvertBack(initialReturn, "X");
                Assert.Equal("03/15/2020", Value(form.groups[0], "Date of Incorporation"));
                Assert.Equal("05/01/2021", Value(form.groups.Single(x => x.name == "Director/Officer Information"), "Director Start Date"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SearchParametersNumberRepeatedNamesAndFollowTheJurisdiction()
        {
            var parameters = new JCESCSearchParameters();
            // AddParameter returns the instance number given to the value. A name's first value
            // gets 1, and the count rises per name, independent of other names.
            Assert.Equal(1, parameters.AddParameter("Client Reference", "A"));
            Assert.Equal(1, parameters.AddParameter("Name", "first"));
            Assert.Equal(2, parameters.AddParameter("Name", "second"));
            // The same name and value are not added twice.
            Assert.Equal(0, parameters.AddParameter("Name", "first"));
            // The rejected duplicate added nothing, so only three values stand.
            Assert.Equal(new int?[] { 1, 1, 2 }, parameters.Parameters.values.Select(x => x.instance));

            // Setting Jurisdiction also sets PreSearchType. Ontario gives the RENBEDOR type with
            // AsFees false; another province gives Nationwide.
            parameters.Jurisdiction = "Ontario";
            Assert.Equal(RENBEDOR.RENBEDOR.PreSearchType.RENBEDOR, parameters.PreSearchType);
            Assert.False(parameters.AsFees);
            parameters.Jurisdiction = "Alberta";
            Assert.Equal(RENBEDOR.RENBEDOR.PreSearchType.Nationwide, parameters.PreSearchType);
            // An empty name is refused with MissingFieldException rather than stored.
            Assert.Throws<MissingFieldException>(() => parameters.AddParameter("", "x"));
        }

        [Fact]
        public void FilingIsCheckedPartByPart()
        {
            var inco = new JCESCOntarioIncorporation();
            // The cover letter has a first name and a valid address but no last name, and the
            // filing has no effective date. The filing is therefore invalid for two separate
            // reasons, each kept by its own validation manager.
            inco.CoverLetter = new JCESCCoverLetter { FirstName = "Ann", Address = Address() };
            inco.MinMaxFixedNumberOfDirectors.DirectorMinNumber = 1;
            inco.MinMaxFixedNumberOfDirectors.DirectorMaxNumber = 3;

            Assert.False(inco.IsValid());
            // The filing's own manager lists the missing effective date first.
            Assert.Contains("Effective Filing Date", inco.ValidationManager.GetErrorMessages().First());
            // The cover letter keeps its own error (the last name), the address being valid.
            Assert.Single(inco.CoverLetter.ValidationManager.GetErrorMessages());
            Assert.True(inco.CoverLetter.Address.IsValid());
        }

        [Fact]
        public void AMailingAddressIsCheckedOnlyWhenTheReturnSpecifiesOne()
        {
            // With AddressAsSpecified the address is validated: a complete one passes, an empty
            // JCESCIncoAddress fails.
            Assert.True(new JCESCIRMailingAddress { MailingChoice = ESCIRMailingChoice.AddressAsSpecified, Address = Address() }.IsValid());
            Assert.False(new JCESCIRMailingAddress { MailingChoice = ESCIRMailingChoice.AddressAsSpecified, Address = new JCESCIncoAddress() }.IsValid());
            // SameAsRegisteredOffice needs no address, so the null Address is never checked.
            Assert.True(new JCESCIRMailingAddress { MailingChoice = ESCIRMailingChoice.SameAsRegisteredOffice }.IsValid());
        }
    }
}
