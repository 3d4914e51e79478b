/*
 * Tests the Maitre import path: a saved import request is read back, converted to a firm matter
 * and saved with a link to it. After that, the request drops out of the search for requests still
 * to import, and the same Maitre matter maps back to the same matter. Two other tests each build a
 * fresh firm database to check an imported user's password state and a converted client's
 * responsible lawyer. The converter resolves a client's contact and lawyer by the Maitre IDs it
 * has already converted, so those are converted first.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.ThirdParty.BusinessTool;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.DataImporter;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.Start
{
    /// <summary>
    /// The Maitre import of the matter lists (MaitreHelper.ImportMatter, behind the window that picks
    /// the request): a matter that the outside import read from Maitre becomes a matter of the firm,
    /// and its request then holds that matter, so it is no longer among those to import.
    /// </summary>
    public class MaitreImportTests : IClassFixture<DatabaseFixture>
    {
        private readonly Context m_context;

        /// <summary>
        /// Opens a new storage on the class's database, initialized before the core, and uses it to
        /// build the Context of the first test only.
        /// </summary>
        public MaitreImportTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            CoreInitializer.Intialize();
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
        }

        [Fact]
        public void AMatterReadFromMaitreIsImportedOnceAndItsRequestHoldsIt()
        {
            MoralActor office = new MoralActor(m_context) { Name = "Bureau" };
            NorthAmericanAddress officeAddress = new NorthAmericanAddress(office, m_context) { CivicAddress = "1234 Office street", City = "Québec" };
            office.Addresses.Add(officeAddress);
            Assert.Equal(Status.Success, office.Save());
            // An office with its address and identifier is saved before any import runs.
            Assert.Equal(Status.Success, new InfoBureau(m_context) { ActorRef = office, AddressRef = officeAddress, Identifiant = "HQ", CurrencyId = 7 }.Save());

            ImportMaitreData request = new ImportMaitreData(m_context);
            request.MetaData.OrderNumber = "M-1";
            // The trailing space in "C1 " is trimmed and joined to the code with a dash, giving
            // "C1-0042".
            request.MetaData.Result = new ImportMaitreResult { Matter = new MaitreDossier { ID = 77, ClientCode = "C1 ", Code = "0042", Descr = "Succession Roy", TypeDroitString = "WILLS" } };
            Assert.Equal(Status.Success, request.Save());

            // The request is read back from storage, so the conversion works on saved data rather
            // than the object in memory.
            ImportMaitreData read = Singleton<ThirdPartyDataCreator>.Instance.Create(request.Id, m_context) as ImportMaitreData;
            Assert.NotNull(read);
            Matter matter = BTRequest.ConvertImportMaitreToMatter(read, m_context);
            Assert.NotNull(matter);
            Assert.Equal("C1-0042", matter.Number);
            Assert.Equal("Succession Roy", matter.Description);
            Assert.Equal(Status.Success, BTRequest.SaveImportedMaitreMatter(read, matter, m_context));

            // The request is no longer among those MaitreHelper offers (Maitre imports without matter).
            Criteria toImport = new Criteria();
            toImport.Add(new Criterion(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.OrderType, (int)JCRequestType.ImportMaitre, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            toImport.Add(new Criterion(IndexedThirdPartyEntity.Request, IndexedRequestAttributes.MatterId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            Assert.Equal(0, BTRequest.CountRequests(m_context, null, null, toImport));
            ImportMaitreData done = Singleton<ThirdPartyDataCreator>.Instance.Create(request.Id, m_context) as ImportMaitreData;
            Assert.Equal(matter.Id, done.MetaData.ImportedMatterId);

            // The same Maitre matter imported again is the matter already made (its mapping).
            Assert.Equal(matter.Id, new MaitreImporter(m_context, null).ImportMatter(done.MetaData.Result.Matter));
        }

        [Fact]
        public void AnImportedUserMustChangeHisFirstPasswordAtHisFirstLogin()
        {
            // A fresh firm database, so the imported login is looked up apart from other tests'
            // data.
            using (var db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                Assert.True(new MaitreImporter(context, null).ImportActor(new MaitreUsager { ID = 5, Nom = "Marie Roy", Code = "MRO", Actif = true }));

                UserLogin login = UserLogin.Load("MRO", context);
                Assert.NotNull(login);
                Assert.True(login.PwdIsExpired);
            }
        }

        [Fact]
        public void AConvertedClientTakesItsResponsibleLawyer()
        {
            using (var db = new DatabaseFixture())
            {
                MaitreConverter converter = new MaitreConverter(NewFirm.Open(db));
                // The contact (ID 10) and the lawyer (ID 3) are converted first, because the
                // client refers to them by these Maitre IDs.
                converter.ConvertActor(new MaitreContact { ID = 10, IsCompany = 1, CompanyName = "Roy inc." });
                Actor lawyer = converter.ConvertActor(new MaitreAvocat { ID = 3, Nom = "Marie Roy", Telephone = "" });

                ClientBO client = converter.ConvertClient(new MaitreClient { ID = 1, Code = "C1 ", ClientContactID = 10, AvocatResponsableID = 3 });
                Assert.Equal("C1", client.Number);
                // The converter hands back the very object it made for the lawyer, not a reloaded
                // copy.
                Assert.Same(lawyer, client.Responsible);
            }
        }
    }
}
