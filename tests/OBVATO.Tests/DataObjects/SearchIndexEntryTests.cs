/*
 * Checks that saving a business object writes its search index entry, that an edit refreshes the
 * entry and a delete removes it, and that the client search, the time sheet and the conflict tools
 * read those entries. Each test builds its own Context on a new storage over the shared fixture
 * database, saves objects, then reads them back through the Indexed*Creator singletons, which
 * return the entry stored for an id. Because the database is shared, most lookups pick rows by the
 * test's own ids instead of counting every row.
 */
using System;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.DataObjects
{
    /// <summary>
    /// The lists, filters and conflict searches read the search index (indexed_data...): each
    /// object's entry is written by its own save and removed by its delete.
    /// </summary>
    public class SearchIndexEntryTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Shared by all tests of the class through xUnit's class fixture; each test asks it for a
        /// new storage on the same database.
        /// </summary>
        private readonly DatabaseFixture m_db;

        public SearchIndexEntryTests(DatabaseFixture db)
        {
            m_db = db;
        }

        /// <summary>
        /// Builds the storage over the firm schema set (JCDb) and fails the test at once if
        /// Initialize returns false, so no later assert runs against an uninitialized store; the
        /// Context gets no current user code.
        /// </summary>
        private Context CreateContext()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            return new Context { Storage = storage };
        }

        [Fact]
        public void SavedObjectsHaveTheirSearchEntry()
        {
            Context context = CreateContext();
            MoralActor company = new MoralActor(context) { Name = "Bouchard inc." };
            // The address is what gives the actor entry the city checked below.
            company.Addresses.Add(new NorthAmericanAddress(company, context) { CivicAddress = "1000 rue Sherbrooke", City = "Montréal", Rank = 1 });
            Assert.Equal(Status.Success, company.Save());
            // Read through the index creator rather than the object, so the assert proves the save
            // wrote the entry.
            IndexedActor actorEntry = Singleton<IndexedActorCreator>.Instance.Create(company.Id, context);
            Assert.Equal("Bouchard inc.", actorEntry.Name);
            Assert.Equal("Montréal", actorEntry.City);

            // GetClientBO(true) gives the company's client record; its entry is expected to hold
            // both the client number and the actor's name.
            ClientBO client = company.GetClientBO(true);
            client.Number = "C-100";
            Assert.Equal(Status.Success, client.Save());
            IndexedClient clientEntry = Singleton<IndexedClientCreator>.Instance.Create(client.Id, context);
            Assert.Equal("C-100", clientEntry.Number);
            Assert.Equal("Bouchard inc.", clientEntry.ActorName);

            Matter matter = new Matter(context) { Number = "2024-0002" };
            Assert.Equal(Status.Success, matter.Save());
            // Starts a chat for the matter and the company; the chat's entry is expected to list
            // exactly one participant actor id, the company's.
            Assert.Equal(Status.Success, BTChat.StartChat(context, "Bail", matter.Id, company.Id, null, out Chat chat));
            Assert.Equal(new[] { company.Id }, Singleton<IndexedChatCreator>.Instance.Create(chat.Id, context).ParticipantActorIds);

            // The category is saved through the corporation's collection, not on its own, so its
            // entry must come from the parent save and point back to the corporation's id.
            CorporationInfo corporation = new CorporationInfo(company, context);
            ShareCategory category = new ShareCategory(context) { Name = "A" };
            corporation.ShareCategories.Add(category);
            Assert.Equal(Status.Success, corporation.Save());
            Assert.Equal(company.Id, Singleton<IndexedCorporationInfoCreator>.Instance.Create(corporation.Id, context).ActorId);
            IndexedShareCategory categoryEntry = Singleton<IndexedShareCategoryCreator>.Instance.Create(category.Id, context);
            Assert.Equal("A", categoryEntry.Name);
            Assert.Equal(corporation.Id, categoryEntry.CorporationId);

            // A transaction built on the corporation with the Note operation; the entry is
            // expected to keep that same operation value.
            ShareTransaction note = new ShareTransaction(ShareOperations.Note, corporation);
            Assert.Equal(Status.Success, note.Save());
            Assert.Equal(ShareOperations.Note, Singleton<IndexedShareTransactionCreator>.Instance.Create(note.Id, context).Operation);

            // The outlay carries the matter number itself, and its entry is expected to hold that
            // number.
            ExternalOutlay outlay = new ExternalOutlay(context) { MatterId = matter.Id, MatterNumber = matter.Number, ActivityCode = "SOQ", Quantity = 1, Price = 12.5m, Amount = 12.5m };
            Assert.Equal(Status.Success, outlay.Save());
            Assert.Equal("2024-0002", Singleton<IndexedExternalOutlayCreator>.Instance.Create(outlay.Id, context).MatterNumber);

            // Attached to the matter by class id and object id; the entry is expected to split the
            // extension off the name, so Bail.docx gives docx, without the dot.
            JaltetroDoc document = new JaltetroDoc(context) { ObjectClassId = matter.ClassId, ObjectId = matter.Id, Name = "Bail.docx", Size = 10 };
            Assert.Equal(Status.Success, document.Save());
            IndexedJaltetroDoc documentEntry = Singleton<IndexedJaltetroDocCreator>.Instance.Create(document.Id, context);
            Assert.Equal("Bail.docx", documentEntry.Name);
            Assert.Equal("docx", documentEntry.ExtensionName);

            // Only the user code is checked, so the login and touch times can come from the clock.
            UserSession session = new UserSession(context) { UserCode = "jtremblay", AppName = "OBVATO", LoginTime = DateTime.Now, LastTouch = DateTime.Now };
            Assert.Equal(Status.Success, session.Save());
            Assert.Equal("jtremblay", Singleton<IndexedUserSessionCreator>.Instance.Create(session.Id, context).UserCode);
        }

        [Fact]
        public void ClientSearchOfChosenColumnsReadsTheClientsName()
        {
            Context context = CreateContext();
            MoralActor company = new MoralActor(context) { Name = "Lavoie ltée" };
            Assert.Equal(Status.Success, company.Save());
            ClientBO client = company.GetClientBO(true);
            client.Number = "C-200";
            Assert.Equal(Status.Success, client.Save());

            // The name is a column of the client's joined actor row.
            IndexedClientCollection clients = BTClient.SearchClients(context, attributes: new Enum[] { StandardAttributes.Id, IndexedClientAttributes.ActorName });
            Assert.NotNull(clients);
            // Other tests may have added clients to the shared database, so the row is picked by
            // this client's id.
            Assert.Equal("Lavoie ltée", clients.Cast<IndexedClient>().Single(x => x.Id == client.Id).ActorName);
        }

        [Fact]
        public void ActorEntryFollowsAnEditAndLeavesWithTheDelete()
        {
            Context context = CreateContext();
            PhysicalActor person = new PhysicalActor(context) { FirstName = "Jeanne", LastName = "Tremblay" };
            Assert.Equal(Status.Success, person.Save());

            // An edit after the first save: the entry must follow the new last name, in the form
            // last name, comma, first name.
            person.LastName = "Gagnon";
            Assert.Equal(Status.Success, person.Save());
            Assert.Equal("Gagnon, Jeanne", Singleton<IndexedActorCreator>.Instance.Create(person.Id, context).Name);

            Assert.Equal(Status.Success, person.Delete());
            // After the delete the creator finds no entry and returns null.
            Assert.Null(Singleton<IndexedActorCreator>.Instance.Create(person.Id, context));
        }

        [Fact]
        public void TimeSheetListsATimeEntryThroughTheIndexedRows()
        {
            Context context = CreateContext();
            PhysicalActor lawyer = new PhysicalActor(context) { FirstName = "Luc", LastName = "Gagnon" };
            Assert.Equal(Status.Success, lawyer.Save());
            // The office and the active, billable activity definition are saved first so the
            // matter and the activity refer to saved rows.
            InfoBureau office = new InfoBureau(context) { ActorId = lawyer.Id, Identifiant = "MTL" };
            Assert.Equal(Status.Success, office.Save());
            Matter matter = new Matter(context) { Number = "2024-0300", Description = "Bail", InfoBureauId = office.Id };
            Assert.Equal(Status.Success, matter.Save());
            ActivityDefinition drafting = new ActivityDefinition(context) { Code = "REDAC", IsFacturable = true, IsActive = true };
            Assert.Equal(Status.Success, drafting.Save());
            Activity fee = new Activity(context) { Matter = matter, Definition = drafting, Description = "Rédaction", StartTime = new DateTime(2024, 3, 4, 9, 0, 0) };
            // The time entry is only added to the activity's list; the activity's save is what
            // stores it and writes its indexed row.
            fee.TimeEntries.Add(new ActivityTime(context) { ActorId = lawyer.Id, ElapsedTime = 1.5m, FeeRate = 200m, OccurredOn = new DateTime(2024, 3, 4) });
            Assert.Equal(Status.Success, fee.Save());

            // The time sheet's rows: the time entry's indexed row, joined with the indexed
            // activity, matter and actor.
            TimeSheetReport report = new TimeSheetReport(context);
            Assert.Equal(Status.Success, report.Query(new Enum[] { TimeSheetReportAttributes.ActivityId, TimeSheetReportAttributes.ActorName, TimeSheetReportAttributes.MatterNumber, TimeSheetReportAttributes.ElapsedTime, TimeSheetReportAttributes.OccurredOn }));
            // Assert.Single expects the report to hold this one time entry and nothing else.
            TimeSheetReportItem row = Assert.Single(report);
            Assert.Equal(fee.Id, row.ActivityId);
            // The actor name comes from the joined actor entry, in the same last-name-first form.
            Assert.Equal("Gagnon, Luc", row.ActorName);
            Assert.Equal("2024-0300", row.MatterNumber);
            Assert.Equal(1.5m, row.ElapsedTime);
        }

        [Fact]
        public void ConflictStatusReachesOnlyTheMattersOfTheIntervenor()
        {
            Context context = CreateContext();
            PhysicalActor party = new PhysicalActor(context) { FirstName = "Marc", LastName = "Roy" };
            Assert.Equal(Status.Success, party.Save());
            Matter matter = new Matter(context) { Number = "2024-0400" };
            // Only the first matter has the party as intervenor; the second has none.
            matter.Intervenors.Add(new Intervenor(context) { Actor = party });
            Assert.Equal(Status.Success, matter.Save());
            Matter other = new Matter(context) { Number = "2024-0401" };
            Assert.Equal(Status.Success, other.Save());

            // The matters of the actor are found through the matters' indexed intervenors.
            Assert.Equal(Status.Success, BTConflictOfInterest.ApplyConflictStatusToAll(context, ConflictStatusState.ConflictAccepted, party.Id, new[] { matter.Id, other.Id }));
            // The accepted state is stored for the matter where the party intervenes.
            Assert.Equal(ConflictStatusState.ConflictAccepted, BTConflictOfInterest.GetOrCreateIntervenorConflict(context, party.Id, matter.Id).State);
            // The other matter was passed to the call too, yet its conflict record is still new,
            // so nothing was written for it: only matters found through the indexed intervenors
            // get the status.
            Assert.True(BTConflictOfInterest.GetOrCreateIntervenorConflict(context, party.Id, other.Id).IsNew);
        }
    }
}
