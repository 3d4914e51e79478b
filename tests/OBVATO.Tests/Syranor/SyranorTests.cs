/*
 * Reads JSON answers from the enterprise registry and from the filing service into the program's
 * objects, and checks the address and validation rules they rely on. Each test builds or
 * deserializes its input inline, with no database or network, and then checks the converted values
 * field by field.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;
using OBVATO.REQ.ServiceContract;
using OBVATO.SYRANOR;
using Xunit;

namespace OBVATO.Tests.Syranor
{
    /// <summary>
    /// The Quebec enterprise registry's answers and the filing service's answers, read into the
    /// program's objects.
    /// </summary>
    public class SyranorTests
    {
        /// <summary>
        /// A registry profile with one company, whose head office has an apartment number and a
        /// street type code, plus two economic activities and an employee group letter. It lists no
        /// persons.
        /// </summary>
        private const string c_Profile = @"{
  ""CodeRetour"": ""0"",
  ""ListeMessage"": [],
  ""Entreprise"": {
    ""NEQ"": ""1170000001"",
    ""Nom"": { ""Nom"": ""9000-0001 QUEBEC INC."", ""DatDeclNom"": ""2015-03-02T00:00:00"" },
    ""AdresseDomicile"": { ""NoApp"": ""12"", ""NoCiviq"": ""450"", ""CodTypRue"": ""boul."", ""NomRue"": ""Saint-Laurent"", ""Ville"": ""Montréal"", ""ProvEtat"": ""QC"", ""CodePostal"": ""H2Y 2Y5"", ""Pays"": ""CA"" },
    ""IndFaillite"": false,
    ""ListeActivitesEconomiques"": [
      { ""CodActEcon"": ""5416"", ""DescCodActEcon"": ""Conseil"" },
      { ""CodActEcon"": ""7211"", ""DescCodActEcon"": ""Hébergement"" }
    ],
    ""NombreSalaries"": { ""CodNombreSalaries"": ""B"" }
  }
}";

        [Fact]
        public void EnterpriseProfileOfTheRegistryBecomesTheProgramsProfile()
        {
            var answer = JsonConvert.DeserializeObject<REQServiceCompanyProfileDC>(c_Profile);

            REQEnterpriseInfoProfile profile = answer.GetProfile();

            Assert.Equal("1170000001", profile.NEQNumber);
            Assert.Equal("9000-0001 QUEBEC INC.", profile.CorporateName.Name);
            // The declaration date of the name becomes the start of the only entry in the name
            // history.
            Assert.Equal(new DateTime(2015, 3, 2), profile.NameList.Single().Start);
            Assert.Equal("12", profile.HeadOfficeAddress.App);
            // The street type code from the answer is expanded into the full word.
            Assert.Equal("boulevard", profile.HeadOfficeAddress.StreetType);
            // ToString writes the apartment and civic number joined by a hyphen, then the street
            // type and name. City, province, postal code and country follow, separated by commas.
            Assert.Equal("12-450 boulevard Saint-Laurent, Montréal, QC, H2Y 2Y5, CA", profile.HeadOfficeAddress.ToString());
            // The economic activities fill numbered fields in list order: the first code goes to
            // CAE1, and the second description goes to DescriptionActivity2.
            Assert.Equal("5416", profile.Activity.CAE1);
            Assert.Equal("Hébergement", profile.Activity.DescriptionActivity2);
            Assert.Equal('B', profile.NbEmployee);
            // An answer without persons gives an empty list, not null.
            Assert.Empty(profile.Entities);
            // An answer without a company gives a null profile.
            Assert.Null(new REQServiceCompanyProfileDC().GetProfile());
        }

        [Fact]
        public void APersonTheRegistryListsWithoutAnAddressKeepsItsRole()
        {
            var answer = JsonConvert.DeserializeObject<REQServiceCompanyProfileDC>(@"{ ""Entreprise"": { ""NEQ"": ""1170000001"",
                ""ListeAdministrateurs"": [ { ""NumeroPersonneLiee"": ""7"", ""Nom"": ""Roy"", ""Prenom"": ""Anne"", ""ListeFonctions"": [ { ""Fonction"": ""PR"" } ] } ] } }");

            REQEntity anne = answer.GetProfile().Entities.Single();

            Assert.Equal("Roy", anne.LastName);
            // Being in the directors list puts AD in front of the functions the registry gives.
            Assert.Equal(new[] { "AD", "PR" }, anne.Director.Functions);
        }

        [Fact]
        public void ANewDirectorOrOfficerWithoutFunctionsIsReportedAsMissingThem()
        {
            var director = new JCCRACDirector();
            var officer = new JCCRACOfficer();

            // New directors and officers start without functions, which fails validation.
            Assert.False(director.IsValid());
            Assert.False(officer.IsValid());
            // The indexer returns the validation message for the named property; the message ends
            // with the field label followed by the mandatory text.
            Assert.EndsWith(SYRANORStrings.Functions + " " + SYRANORStrings.IsMandatory, officer["Functions"]);
        }

        [Fact]
        public void RegistrySearchListIsOrderedByTheRegistrysNumbering()
        {
            var list = JsonConvert.DeserializeObject<REQServiceCompanyListDC>(@"{ ""listeEntreprises"": [
                { ""id"": 2, ""numeroDossier"": ""1170000002"", ""nom"": ""B INC."", ""statut"": ""Immatriculée"" },
                { ""id"": 1, ""numeroDossier"": ""1170000001"", ""nom"": ""A INC."", ""adressePrimaire"": ""1 rue X, Québec"" } ] }");

            // The entries are ordered by the registry's numbering, so the entry given second in
            // the JSON comes first.
            var infos = list.GetEnterpriseInfos();

            Assert.Equal(new[] { "1170000001", "1170000002" }, infos.Select(x => x.NEQ));
            Assert.Equal("1 rue X, Québec", infos[0].Address);
            // An answer without a list gives an empty result rather than null.
            Assert.Empty(new REQServiceCompanyListDC().GetEnterpriseInfos());
        }

        [Fact]
        public void FilingServiceAnswerCarriesItsDataOrItsErrors()
        {
            // ReadResponse parses the body and reads Data into the type passed as its second
            // argument.
            JCCRACResponseMessage status = JCCRAC.ReadResponse(@"{ ""HasError"": false, ""ApiRefNumber"": ""4411"",
                ""Data"": { ""IncoStatus"": 1, ""Name"": ""ACME INC."", ""EnterpriseNumber"": ""1170000003"", ""FinalDocument"": [ { ""Name"": ""certificat.pdf"", ""JCFileName"": ""Certificat"" } ] } }", typeof(JCCRACIncoStatus));

            Assert.False(status.HasError);
            Assert.Equal("4411", status.ApiRefNumber);
            var incoStatus = Assert.IsType<JCCRACIncoStatus>(status.Data);
            // The numeric status in the answer is mapped to the program's request status.
            Assert.Equal(OBVATO.Core.ThirdParty.DataObjects.JCRequestStatus.Complete, incoStatus.IncoStatus);
            Assert.Equal("Certificat", incoStatus.FinalDocument.Single().JCFileName);

            // Messages with an error code make an error even when HasError is not given.
            JCCRACResponseMessage refused = JCCRAC.ReadResponse(@"{ ""Messages"": [ { ""ErrorCode"": ""NAME-01"", ""Message"": ""Nom non conforme"" } ] }", typeof(JCCRACWordValidationResponse));
            Assert.True(refused.HasError);
            Assert.Equal("Nom non conforme", refused.Messages.Single().FullErrorMessage);
            // The answer has no Data, so Data stays null even though a target type was given.
            Assert.Null(refused.Data);
            // An empty body is read as an error rather than throwing.
            Assert.True(JCCRAC.ReadResponse("", null).HasError);
        }

        [Fact]
        public void ACivicAddressTypedWithTwoSpacesIsFiledWithItsStreet()
        {
            var context = new Context();
            // Two spaces separate the number from the street name.
            var address = new NorthAmericanAddress(context) { CivicAddress = "12  Laval", City = "Québec", Country = new Country(context) { Abbreviation = "CA" } };

            // The conversion splits the civic address at the run of spaces, with the number before
            // it and the name after it. The text has no type word, so the street type comes out as
            // rue.
            REQAddress filed = BTCRACAddress.ConvertToSYRANOR(address);

            Assert.Equal("12", filed.Number);
            Assert.Equal("rue", filed.StreetType);
            Assert.Equal("Laval", filed.Street);
        }

        [Fact]
        public void AddressesAreEqualWhenTheyGiveTheSamePlace()
        {
            var a = new REQAddress { Number = "450", Street = "Saint-Laurent", City = "Montréal", PostalCode = "H2Y 2Y5", Country = "CA", AddressActorRefId = 7 };
            var b = new REQAddress { Number = "450", Street = "Saint-Laurent", City = "Montréal", PostalCode = "H2Y 2Y5", Country = "CA" };
            // Equals compares the place fields only, so the differing actor reference id is
            // ignored.
            Assert.True(a.Equals(b));
            b.App = "3";
            // The apartment is part of the place, so adding one makes the addresses differ.
            Assert.False(a.Equals(b));

            // A Canadian address needs its postal code; one given as a single text needs no street.
            var partial = new REQAddress { City = "Québec", Country = "CA", CompletedAddress = "1 rue X" };
            // Validate(true) runs the checks; only one error message results.
            partial.ValidationManager.Validate(true);
            Assert.False(partial.IsValid);
            Assert.Single(partial.ValidationManager.GetErrorMessages());
        }
    }
}
