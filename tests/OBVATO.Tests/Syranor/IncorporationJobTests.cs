/*
 * Drives the Quebec incorporation wizard step by step on a fresh firm database and checks what
 * each step leaves behind. The main test points the module's SYRANOR settings at a LocalHttpServer
 * and then reads the recorded calls back to check their order and their JSON bodies. The steps
 * depend on their order: DoStep1 saves the company, DoStep2 its minute book, and a second wizard
 * opened on the same IncorporationDataId must resume where the first stopped. The four other tests
 * each open a fixture of their own and cover a legal form that cannot be incorporated, an office
 * address abroad, the head-office comparison and error answers to status requests.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Incorporation;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.Types;
using OBVATO.SYRANOR;
using OBVATO.SYRANOR.BusinessTool;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Syranor
{
    /// <summary>
    /// The Quebec incorporation wizard on a new firm, its filing service (SYRANOR) pointed by its
    /// setting at a local listener: it saves the company and its minute book, reopens where it
    /// stopped, and files the form at the service, sends it and follows its status.
    /// </summary>
    public class IncorporationJobTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// The class fixture's database. Only the first test opens its firm on it; the others
        /// create a DatabaseFixture inside a using block, which disposes it when the test ends.
        /// </summary>
        private readonly DatabaseFixture m_db;

        public IncorporationJobTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void TheQuebecWizardSavesTheCompanyAndItsMinuteBookReopensWhereItStoppedAndFilesItsFormAtTheService()
        {
            Context context = NewFirm.Open(m_db);
            // The handler answers every call with HTTP 200. A path ending in /status gets an
            // error-free status of Accepted. Any other path gets one body carrying both an access
            // token and the reference number 4021, so the token call, the create call and the send
            // call all receive it.
            using (var service = new LocalHttpServer(call => Tuple.Create(200, call.Path.EndsWith("/status")
                ? "{ \"HasError\": false, \"Data\": { \"IncoStatus\": \"Accepted\" } }"
                : "{ \"access_token\": \"t\", \"HasError\": false, \"ApiRefNumber\": \"4021\" }")))
            {
                REQModule module = REQModule.GetREQModule(context);
                // The service URL ends in "api", so the service calls arrive as /api/quebec/...;
                // the token URL makes the token request arrive as /token.
                Assert.True(module.Settings.SetSettingValue(REQSettings1_0.c_SYRANORServiceURL, service.Url + "api"));
                Assert.True(module.Settings.SetSettingValue(REQSettings1_0.c_SYRANORServiceTokenURL, service.Url + "token"));

                // The company step: a business corporation (not made a client) with its head office, and
                // its director, who is its incorporator.
                var wizard = new IncorporationQuebecWizardModel(context, 0);
                wizard.MoralActor.Name = "Acme inc.";
                // Anne gets a domicile address and is saved before the step, because the step
                // refers to her twice: as a director and as the incorporator of rank 1.
                PhysicalActor anne = WithAddress(context, new PhysicalActor(context) { FirstName = "Anne", LastName = "Roy" }, PhysicalActorAddressSystemIds.Domicile);
                Assert.Equal(Status.Success, anne.Save());
                WithAddress(context, wizard.MoralActor, MoralActorAddressSystemIds.Headquarters);
                // The legal form is picked from the localized list by its SystemId. The second
                // test shows that NonProfit keeps the wizard on this step.
                wizard.CorpoInfo.LegalForm = LocalizableStringManager.Instance.GetStringList("corpo_legal_form", context).First(x => x.SystemId == CorporateLegalFormSystemIds.BusinessCorporation);
                wizard.CorpoInfo.CorpoActors.Add(BTCorpoActor.CreateNewDirector(anne, wizard.CorpoInfo));
                wizard.CorpoInfo.Incorporators.Add(new Incorporator(context) { Actor = anne, Rank = 1 });
                // Wizard steps report Status.Ok, while saving a data object reports
                // Status.Success.
                Assert.Equal(Status.Ok, wizard.DoStep1());

                // The matter step: its minute book with its lawyer, legal form and legal system.
                CorporateBookMatterModel book = wizard.Matter;
                var lawyer = new IntervenorCollectionItemModel(new Intervenor(context) { ActorId = anne.Id });
                book.ReferencePersonCollectionModel.Add(lawyer);
                // The role is set after the item is added, by taking the entry of the collection's
                // Roles whose SystemId is MatterResponsible.
                lawyer.RoleId = book.ReferencePersonCollectionModel.Roles.First(x => x.SystemId == IntervenorRoleSystemIds.MatterResponsible).Id;
                book.LegalFormId = wizard.CorpoInfo.LegalForm.Id;
                // The legal system chosen is the list entry whose SystemId is 0.
                book.CurrentLegalSystemId = LocalizableStringManager.Instance.GetStringList("corpo_legal_system", context).First(x => x.SystemId == 0).Id;
                Assert.Equal(Status.Ok, wizard.DoStep2());
                // The wizard set no number of employees, so the saved corporation carries SystemId
                // 1 as its default; the test with an office abroad expects the same value.
                Assert.Equal(1, BTCorpo.GetCorpoInfoFromActorId(wizard.MoralActor.Id, context).NumberEmployees.SystemId);

                // Step indexes start at 0, the company step, so index 2 is the form step that
                // follows the matter step.
                var reopened = new IncorporationQuebecWizardModel(context, wizard.IncorporationDataId);
                Assert.Equal(2, reopened.GetStepIndexFromState());
                Assert.Equal(book.Id, reopened.Matter.Id);
                // The incorporation can also be found from the matter's id, and it is the same
                // record the wizard holds.
                Assert.Equal(wizard.IncorporationDataId, BTIncorporation.GetIncorporation(context, book.Id).Id);

                // The form step as the user completes it (the company's records fill the rest), then the
                // service steps: the form created at the service, sent, and its status read back.
                var form = (IncorporationQuebecModel)wizard.IncorporationModel;
                // Only the fields a user types in are set here. The name, the head office and the
                // director come from the saved records, as the checks on the filed body below
                // show.
                form.IsDateOfFiling = true;
                form.CorporateNameOrigin = "Nom des fondateurs";
                form.DirectorCountIsFixed = true;
                form.DirectorCountFixed = 1;
                form.NoAnnexes = true;
                // The form has exactly one administrator, Anne, and one function code is added to
                // her.
                form.Administrateurs.Single().DirectorSelectedFunctions.Add(new JCCRACFunctionName("PR"));
                // DoStep3 creates the form at the service and stores the 4021 from the answer as
                // the form's reference number.
                Assert.Equal(Status.Ok, wizard.DoStep3());
                Assert.Equal("4021", form.ServiceRefNumber);
                Assert.Equal(Status.Ok, wizard.DoStep4());
                Assert.Equal(Status.Ok, wizard.DoStep5());
                Assert.Equal(Status.Ok, wizard.DoStep6());
                // Steps 3 to 6 make exactly four calls, in this order: one token request first,
                // then the create call, the send call and the status call.
                Assert.Equal(new[] { "/token", "/api/quebec/incorporation", "/api/quebec/incorporation/send", "/api/quebec/incorporation/status" }, service.Calls.Select(x => x.Path));
                // Calls[1] is the create call, and its body is the form serialized as JSON.
                JObject filed = JObject.Parse(service.Calls[1].Body);
                Assert.Equal("Acme inc.", (string)filed["CorporateName"]["Name"]);
                // The postal code comes from the address that WithAddress gave the head office.
                Assert.Equal("G1R 4T2", (string)filed["HeadOfficeAddress"]["PostalCode"]);
                Assert.Equal("Roy", (string)filed["NewEntity"].Single()["LastName"]);
                // The send call carries the reference from the create answer as a quoted JSON
                // string.
                Assert.Contains("\"4021\"", service.Calls[2].Body);
                // A wizard opened afresh reads Approved from the saved state, once the service has
                // answered Accepted.
                Assert.Equal(JCIncorporationState.Approved, new IncorporationQuebecWizardModel(context, wizard.IncorporationDataId).State);
            }
        }

        [Fact]
        public void TheQuebecWizardStaysOnTheCompanyStepWhenItsLegalFormCannotBeIncorporated()
        {
            using (var db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                var wizard = new IncorporationQuebecWizardModel(context, 0);
                wizard.MoralActor.Name = "Entraide inc.";
                wizard.CorpoInfo.LegalForm = LocalizableStringManager.Instance.GetStringList("corpo_legal_form", context).First(x => x.SystemId == CorporateLegalFormSystemIds.NonProfit);

                // ExecuteNext refuses to advance: the wizard stays at index 0 and exposes the
                // error message for the legal form.
                Assert.False(wizard.ExecuteNext());
                Assert.Equal(0, wizard.CurrentStepIndex);
                Assert.Equal(SYRANORStrings.InvalidLegalFormIncorporationError, wizard.GetErrorMsg());
            }
        }

        [Fact]
        public void TheMinuteBookOfAnOfficeAbroadGivesTheCompanyItsDefaultNumberOfEmployees()
        {
            using (var db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                // The office's address is abroad, on three free lines.
                InfoBureau office = context.GetCurrentInfoBureau();
                // InternationalAddress takes three free lines instead of city and postal fields;
                // Rank 2 places it after the office's existing address.
                var abroad = new InternationalAddress(office.ActorRef, context) { FirstLine = "8 rue de Rivoli", SecondLine = "75004 Paris", ThirdLine = "France", Rank = 2 };
                abroad.Type = LocalizableStringManager.Instance.GetLocalizableString(abroad.ListTypeName, MoralActorAddressSystemIds.Headquarters, context, true);
                office.ActorRef.Addresses.Add(abroad);
                Assert.Equal(Status.Success, office.ActorRef.Save());
                // The actor is saved with the new address first; only then does the office point
                // at that address and get saved itself.
                office.AddressRef = abroad;
                Assert.Equal(Status.Success, office.Save());

                var wizard = new IncorporationQuebecWizardModel(context, 0);
                wizard.MoralActor.Name = "Acme inc.";
                wizard.CorpoInfo.LegalForm = LocalizableStringManager.Instance.GetStringList("corpo_legal_form", context).First(x => x.SystemId == CorporateLegalFormSystemIds.BusinessCorporation);
                // This time the company has neither a head office nor directors, and step 1 still
                // succeeds.
                Assert.Equal(Status.Ok, wizard.DoStep1());
                CorporateBookMatterModel book = wizard.Matter;
                var lawyer = new IntervenorCollectionItemModel(new Intervenor(context) { ActorId = NewFirm.NewPerson(context, "Anne", "Roy").Id });
                book.ReferencePersonCollectionModel.Add(lawyer);
                lawyer.RoleId = book.ReferencePersonCollectionModel.Roles.First(x => x.SystemId == IntervenorRoleSystemIds.MatterResponsible).Id;
                book.LegalFormId = wizard.CorpoInfo.LegalForm.Id;
                book.CurrentLegalSystemId = LocalizableStringManager.Instance.GetStringList("corpo_legal_system", context).First(x => x.SystemId == 0).Id;
                Assert.Equal(Status.Ok, wizard.DoStep2());

                // The null-conditional operator makes a missing NumberEmployees fail the assertion
                // as null instead of throwing.
                Assert.Equal(1, BTCorpo.GetCorpoInfoFromActorId(wizard.MoralActor.Id, context).NumberEmployees?.SystemId);
            }
        }

        [Fact]
        public void AnEnterpriseSearchSeesTheHeadOfficeAsADifferenceOnlyWhenTheExistingCompanyHasNoneAtItsPostalCode()
        {
            using (var db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                MoralActor found = WithAddress(context, new MoralActor(context) { Name = "Acme inc." }, MoralActorAddressSystemIds.Headquarters);
                // The first address of found is the headquarters that WithAddress added, which is
                // a NorthAmericanAddress.
                var headOffice = (NorthAmericanAddress)found.Addresses.First();

                // A company carrying the same head office at postal code G1R 4T2 gives false,
                // meaning no difference; a company with no address gives true.
                Assert.False(BTExistingActorToImportedActor.CompareHeadOfficeAddress(headOffice, WithAddress(context, new MoralActor(context) { Name = "Acme inc." }, MoralActorAddressSystemIds.Headquarters)));
                Assert.True(BTExistingActorToImportedActor.CompareHeadOfficeAddress(headOffice, new MoralActor(context) { Name = "Acme inc." }));
            }
        }

        [Fact]
        public void AnErrorAnswerToTheStatusRequestIsReturnedAsTheError()
        {
            using (var db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                // Both the provincial and the federal status reads go through this one client
                // instance.
                var service = new JCCRAC(context, true, false);

                Assert.True(BTCRACIncoProv.GetStatusOfIncorporation(new JCCRACQuebecIncorporation(), service).HasError);
                // The federal read receives an incorporation created for "CA" and null for its two
                // middle arguments; like the provincial read, it must return a result with
                // HasError set rather than throw.
                Assert.True(BTCRACIncoFed.GetStatusOfIncorporation(BTIncorporation.CreateIncorporation("CA", context), null, null, service, context).HasError);
            }
        }

        /// <summary>
        /// Builds one NorthAmericanAddress at 12 rue Laval, Québec, in the QC division of Canada
        /// with postal code G1R 4T2, typed by the system id passed in. It adds the address to the
        /// actor and returns the same actor so calls can be chained; nothing is saved here.
        /// </summary>
        private static T WithAddress<T>(Context context, T actor, int type) where T : Actor
        {
            Country canada = BTAddress.GetFromCode("CA", context);
            var address = new NorthAmericanAddress(actor, context) { CivicAddress = "12 rue Laval", City = "Québec", Rank = 1,
                CountryId = canada.Id, DivisionId = canada.Divisions.First(x => x.Abbreviation == "QC").Id, PostalCode = new JCPostalCode("G1R 4T2", "CA") };
            address.Type = LocalizableStringManager.Instance.GetLocalizableString(address.ListTypeName, type, context, true);
            actor.Addresses.Add(address);
            return actor;
        }
    }
}
