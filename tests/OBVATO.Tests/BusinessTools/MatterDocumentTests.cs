/*
 * Checks a matter's documents against a real firm database. The constructor initializes the
 * fixture's database through a storage, makes a fresh login current, saves the firm with its
 * master office record, and points the core module's document path at a temporary directory that
 * Dispose deletes. NewMatter runs the matter wizard's three steps to get a civil matter, and
 * Upload stores a small UTF-8 text file as "lettre.txt" in that matter's "Correspondances" folder,
 * so the tests can compare names, folder paths and file contents on disk. The tests cover
 * role-based access to folders and to the documents view, save events on the event bus, the copied
 * folder tree, versioning, and publishing through a hub database that the test creates and drops
 * itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Events;
using OBVATO.Core.Filter;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Core.Storage;
using OBVATO.FileSharing.Client;
using OBVATO.FileSharing.WebEntity;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using Xunit;

namespace OBVATO.Tests.BusinessTools
{
    /// <summary>
    /// The documents of a matter made by the matter wizard on a new firm database: a document
    /// saved in one of the matter's folders, a second version of it, and its publishing to the
    /// client portal.
    /// </summary>
    public class MatterDocumentTests : IClassFixture<DatabaseFixture>, IDisposable
    {
        /// <summary>
        /// Kept for the publishing test, which reads the fixture's host, port and credentials and
        /// makes extra storages from it.
        /// </summary>
        private readonly DatabaseFixture m_db;
        private readonly Context m_context;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own directory. It holds
        /// the stored documents, their versions, and the hub settings file and e-mail template root
        /// of the publishing test.
        /// </summary>
        private readonly string m_documents = Path.Combine(Path.GetTempPath(), "obvato_docs_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The order matters: m_context must be assigned before SavedLogin runs, because SavedLogin
        /// saves through it. The login is saved and made current before SetCurrentProfileIds is
        /// called.
        /// </summary>
        public MatterDocumentTests(DatabaseFixture db)
        {
            m_db = db;
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage };
            // Passing null gives a login with no role link.
            m_context.CurrentLoginId = SavedLogin(null);
            m_context.SetCurrentProfileIds();

            // The firm's office and its document folder (a setting of the core module).
            MoralActor firm = new MoralActor(m_context) { Name = "Cabinet" };
            Assert.Equal(Status.Success, firm.Save());
            Assert.Equal(Status.Success, new InfoBureau(m_context) { ActorRef = firm, IsMaster = true }.Save());
            Directory.CreateDirectory(m_documents);
            // The directory is created first, and the setter's result is asserted true so that no
            // test runs without a document path.
            Assert.True(CoreModule.GetCoreModule(m_context).SetJCDocumentPath(m_documents));
        }

        public void Dispose()
        {
            // The delete is recursive, so every uploaded file, version and settings file under the
            // directory goes with it.
            Directory.Delete(m_documents, true);
        }

        /// <summary>
        /// Saves a person and an enabled login for that person and returns the login id, ready to
        /// be set as a context's CurrentLoginId. The class fixture's database is shared by all
        /// these tests, so a random code keeps each login distinct.
        /// </summary>
        private int SavedLogin(Role role)
        {
            // The "N" format gives 32 hex digits, so the code is 8 characters, e.g. "3f9a01c2". It
            // serves as the user code, the user name and the person's last name.
            string code = Guid.NewGuid().ToString("N").Substring(0, 8);
            PhysicalActor lawyer = new PhysicalActor(m_context) { FirstName = "Luc", LastName = code };
            Assert.Equal(Status.Success, lawyer.Save());
            UserLogin login = new UserLogin(m_context) { UserCode = code, UserName = code, Password = "s3cret-pass", IsEnabled = true, ActorId = lawyer.Id };
            // A role, when given, is linked before the single save, so the login is stored with
            // its role.
            if (role != null)
                login.RoleLinks.Add(new RoleLink(m_context) { RoleId = role.Id });
            Assert.Equal(Status.Success, login.Save());
            return login.Id;
        }

        /// <summary>
        /// Each wizard step is asserted, so a failing step stops the test there. The first step
        /// uses the type and the new client. The second gives the current user to every reference
        /// person still without an actor (ActorId 0). The third sets the description and passes the
        /// wizard's error message as the failure text. GetMatter then returns the matter the wizard
        /// made.
        /// </summary>
        private Matter NewMatter()
        {
            PhysicalActor client = new PhysicalActor(m_context) { FirstName = "Anne", LastName = "Roy" };
            Assert.Equal(Status.Success, client.Save());
            MatterWizardModel wizard = new MatterWizardModel(m_context, MatterTypeSystemIds.Civil, client.Id);
            // The matter type object is set as well as the system id before the first ExecuteNext.
            wizard.NewMatterType = BTMatter.GetMatterTypeFromSystemId(MatterTypeSystemIds.Civil, m_context);
            Assert.True(wizard.ExecuteNext());
            // The user is the matter's responsible lawyer (and the client's).
            foreach (IntervenorCollectionItemModel person in wizard.MatterModel.ReferencePersonCollectionModel.Where(x => x.ActorId == 0))
                person.ActorId = m_context.GetCurrentUser().Id;
            Assert.True(wizard.ExecuteNext());
            wizard.MatterModel.Description = "Dossier";
            Assert.True(wizard.ExecuteNext(), wizard.GetErrorMsg());
            return wizard.MatterModel.GetMatter();
        }

        /// <summary>
        /// Creates the document from an in-memory UTF-8 stream and returns it through the out
        /// parameter. With the default Rename, a name already taken in the folder gives a renamed
        /// document. With NewVersion, the content goes into the existing document as a new version.
        /// </summary>
        private static JaltetroDoc Upload(Context context, Matter matter, string text, JaltetroDocSavingMethod savingMethod = JaltetroDocSavingMethod.Rename)
        {
            JaltetroDoc doc;
            // The matter's Id and ClassId together name the owner of the document.
            Assert.Equal(Status.Success, BTJaltetro.CreateJALTETRODoc(out doc, context, matter.Id, matter.ClassId, "lettre.txt",
                new MemoryStream(Encoding.UTF8.GetBytes(text)), "Correspondances", savingMethod));
            return doc;
        }

        [Fact]
        public void AUserOfAFoldersRoleSavesADocumentInItOnANewMatter()
        {
            // The firm gives its model folder to the restricted users' role: a new matter's copy
            // of it takes that role, so such a user may save documents there.
            Role role = BTRole.GetBySystemId(RoleSystemId.RestrictedUsers, m_context);
            JaltetroFolder model = BTJaltetroFolder.GetFolderByName("Correspondances", m_context);
            model.RoleObjectLinks.Add(new RoleObjectLink(m_context) { RoleId = role.Id });
            Assert.Equal(Status.Success, model.Save());
            Matter matter = NewMatter();
            // This context shares m_context's storage, so it works on the same database, but as a
            // new login holding the role.
            Context user = new Context { Storage = m_context.Storage, CurrentLoginId = SavedLogin(role) };
            user.SetCurrentProfileIds();

            JaltetroDoc doc = Upload(user, matter, "Bonjour");
            // The path and the owner id are compared as one array, so a failure shows both values.
            Assert.Equal(new[] { "Correspondances", matter.Id.ToString() }, new[] { doc.Folder.PathValue, doc.Folder.ObjectId.ToString() });
            // The file's location is resolved in the user's context, which checks that the bytes
            // really reached the document path set in the constructor.
            Assert.Equal("Bonjour", File.ReadAllText(BTJaltetro.GetJaltetroPhysicalPath(user, doc)));
            // A second one of the same name in the folder is renamed (the search index is asked).
            Assert.Equal("lettre (1).txt", Upload(user, matter, "Encore").Name);
        }

        [Fact]
        public void TheDocumentsViewListsAMattersDocumentForAUserWithoutChatOrActivityRights()
        {
            // A role made by the firm, with no right yet: the view reads neither chat nor activity columns.
            Role clerks = new Role(m_context) { Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("role_name", new Dictionary<string, string> { { "fr", "Commis" }, { "en", "Clerks" }, { "sys", "Clerks" } }, m_context, false, 0) };
            Assert.Equal(Status.Success, clerks.Save());
            Matter matter = NewMatter();
            JaltetroDoc doc = Upload(m_context, matter, "Bonjour");
            Context clerk = new Context { Storage = m_context.Storage, CurrentLoginId = SavedLogin(clerks) };
            clerk.SetCurrentProfileIds();

            JaltetroDocBaseReport report = BTJaltetro.GetReportFromView(JaltetroDocViewType.All, clerk);
            // The criteria are built with no search words and no filters (the nulls).
            Assert.Equal(Status.Success, report.Load(BTJaltetro.BuildJaltetroDocReportCriteria(clerk, null, JaltetroDocViewType.All, null, null)));
            // Contains rather than an exact list, because other tests on the shared database add
            // their own documents.
            Assert.Contains(doc.Id, report.Select(x => x.Id));
        }

        [Fact]
        public void TheDocumentsViewHidesAMattersDocumentFromAUserWithChatButWithoutMatterRights()
        {
            // Without search words nor filters the view loads with no criteria; the matter's
            // document is in no chat, so a user who may read chats but not matters doesn't see it.
            Role chatters = new Role(m_context) { Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("role_name", new Dictionary<string, string> { { "fr", "Clavardage" }, { "en", "Chat" }, { "sys", "Chat" } }, m_context, false, 0) };
            // The permission is added before the role's save, so it is stored with the role.
            PermissionManager.Instance.AddFeaturePermission(chatters, FeatureIds.ChatCRUDFeature, BTFeaturePermission.Actions.Read);
            Assert.Equal(Status.Success, chatters.Save());
            JaltetroDoc doc = Upload(m_context, NewMatter(), "Bonjour");
            Context chatter = new Context { Storage = m_context.Storage, CurrentLoginId = SavedLogin(chatters) };
            chatter.SetCurrentProfileIds();

            JaltetroDocBaseReport report = BTJaltetro.GetReportFromView(JaltetroDocViewType.All, chatter);
            Assert.Equal(Status.Success, report.Load(BTJaltetro.BuildJaltetroDocReportCriteria(chatter, null, JaltetroDocViewType.All, null, null)));
            // The document exists and is readable by the firm's own login, so its absence here
            // comes from the chatter's rights alone.
            Assert.DoesNotContain(doc.Id, report.Select(x => x.Id));
        }

        [Fact]
        public void ADocumentsSavesAreAnnouncedWithTheirChanges()
        {
            // What the document's audit waits for (JaltetroAuditSubscriber), once each save is committed.
            Matter matter = NewMatter();
            List<JaltetroDocSavedEvent> saved = new List<JaltetroDocSavedEvent>();
            // saved.Add is the handler, so each published event is appended to the list.
            EventSubscriptionToken token = Singleton<EventBus>.Instance.Subscribe<JaltetroDocSavedEvent>(saved.Add);
            try
            {
                JaltetroDoc doc = Upload(m_context, matter, "Bonjour");
                // The first event belongs to the creation, and its changes include the Name
                // attribute.
                Assert.Equal(SavedState.Created, saved.First().State);
                Assert.Contains(JaltetroDocAttributes.Name, saved.First().Changes.Keys);
                // Cleared so that only the events of the next save are counted.
                saved.Clear();
                doc.Comments = "Signée";
                Assert.Equal(Status.Success, doc.Save());
                JaltetroDocSavedEvent update = Assert.Single(saved);
                // Changes is keyed by attribute, and each entry carries the new value.
                Assert.Equal(new object[] { doc.Id, SavedState.Updated, "Signée" }, new object[] { update.SavedDocument.Id, update.State, update.Changes[JaltetroDocAttributes.Comments].New });
            }
            finally
            {
                // The bus is a singleton, so without the unsubscribe the handler would go on
                // collecting events in later tests.
                Singleton<EventBus>.Instance.Unsubscribe(token);
            }
        }

        [Fact]
        public void TheMattersFolderTreeHoldsEachFolderOnce()
        {
            // The model folders' tree, copied to the matter, as its folders are read.
            Matter matter = NewMatter();
            // Single throws if the folder appears more than once in the matter's available
            // folders.
            JaltetroFolder mails = BTJaltetroFolder.GetAvailableFolders(m_context, matter.ClassId, matter.Id).Single(x => x.PathValue == "Correspondances/Courriels");
            // Its parent's only child is "Courriels", which shows no sibling was duplicated when
            // the tree was built.
            Assert.Equal(new[] { "Courriels" }, mails.Parent.Children.Cast<JaltetroFolder>().Select(x => x.Name));
            // The names are sorted before comparing, so the check does not depend on the order in
            // which children are read.
            Assert.Equal(new[] { "Envoyés", "Reçus" }, mails.Children.Cast<JaltetroFolder>().Select(x => x.Name).OrderBy(x => x));
        }

        [Fact]
        public void ASecondVersionKeepsTheFirstFile()
        {
            Matter matter = NewMatter();
            JaltetroDoc first = Upload(m_context, matter, "Version 1");
            JaltetroDoc second = Upload(m_context, matter, "Version 2", JaltetroDocSavingMethod.NewVersion);

            // NewVersion keeps the same document id, and its current file holds the new content.
            Assert.Equal(first.Id, second.Id);
            Assert.Equal("Version 2", File.ReadAllText(BTJaltetro.GetJaltetroPhysicalPath(m_context, second)));
            JaltetroDocVersion version = BTJaltetro.GetVersions(second.Id, 0, 10, m_context).Single();
            // Exactly one earlier version is listed, and passing it with true makes
            // GetJaltetroPhysicalPath resolve that version's file, which still holds the first
            // content.
            Assert.Equal("Version 1", File.ReadAllText(BTJaltetro.GetJaltetroPhysicalPath(m_context, second, true, version)));
        }

        [Fact]
        public void APublishingRequestGoesToTheFirmsJurisZoneOnTheHub()
        {
            Matter matter = NewMatter();
            JaltetroDoc doc = Upload(m_context, matter, "À publier");
            // The user publishing it gets its login on the portal by his e-mail.
            Actor lawyer = m_context.GetCurrentUser();
            lawyer.Emails.Add(new Email(lawyer, m_context) { Address = "luc@cabinet.example" });
            Assert.Equal(Status.Success, lawyer.Save());
            // PostgreSQL refuses to copy a database that others are connected to, so this
            // storage's connection and the pool are closed before the firm's database is used as a
            // template.
            m_context.Storage.Logout();
            ConnectionPool.Instance.ClearAll();

            // The hub of the settings file, its infra, environment and host; this firm's database is
            // the template of the firm's entity and of its JurisZone (the portal: its key + "_jz").
            PostgresDbStorage server = m_db.CreateStorage(new PostgresDb("postgres", true));
            // The hub database is named after the fixture's database. The settings file sits in
            // the test directory, so Dispose removes it.
            string hubName = m_db.DatabaseName + "_hub", configFile = Path.Combine(m_documents, "hub.config");
            // Entries are filled as the entities are created, so the finally block drops only what
            // exists.
            Entity[] entities = new Entity[2];
            try
            {
                // The hub is created from template0 so that its encoding can be set to UTF8.
                Assert.Equal(Status.Success, server.CreateDatabase(hubName, new Dictionary<string, string> { { "ENCODING", "UTF8" }, { "TEMPLATE", "template0" } }));
                PostgresDbStorage hubStorage = m_db.CreateStorage(new MultiEntitiesDb(hubName));
                // Initialize builds the hub's schema. The hub context is opened afterwards from
                // the settings file, so this storage logs out.
                Assert.True(hubStorage.Initialize(null, true));
                hubStorage.Logout();
                Assert.True(new JCXmlSerializer().Serialize<MultiEntitiesConfig>(new MultiEntitiesConfig { Host = m_db.Host, Port = m_db.Port, DatabaseName = hubName,
                    DbUserName = m_db.UserName, DbPassword = m_db.Password, DbPrefix = "jc_", CurrentInfraKey = "local",
                    EmailTemplateRoot = m_documents, EmailTemplates = { new EmailTemplate { Name = EmailTemplateEnum.AccountActivationTemplate } } }, configFile));
                Context hub = MultiEntitiesConfig.CreateContext(configFile, null);
                // The host database information store is registered with the singleton factory
                // from the same settings file as the hub context.
                Singleton<HostDBInfoStoreFactory>.Instance.Register(new HubHostDBInfoStore(configFile));
                Infra infra = new Infra(hub) { Name = "local", Key = "local" };
                // The infra is saved first because the environment and the host both refer to its
                // id. The host allows new entities.
                Assert.True(BTInfra.InitializeNewInfra(infra));
                Assert.Equal(Status.Success, new AppEnvironment(hub) { AppEnvKey = "app", InfraId = infra.Id, ConfigRootPath = m_documents }.Save());
                Assert.True(BTHost.InitializeNewHost(new Host(hub) { Address = m_db.Host, Port = m_db.Port, DbUserName = m_db.UserName,
                    DbUserPassword = m_db.Password.ToSecureString(), AsUser = m_db.UserName, CanAddEntity = true, InfraId = infra.Id }));
                entities[0] = BTEntity.InitializeNewEntity("Cabinet", "app", null, null, null, null, hub);
                Assert.Equal(Status.Success, BTEntity.CreateNew(entities[0], m_db.DatabaseName));
                // The second entity's key is derived from the first one's with
                // GetJurisZoneEntityKey, and both are created from this firm's database.
                entities[1] = BTEntity.InitializeNewEntity("Cabinet-JurisZone", "app", null, null, null, BTEntity.GetJurisZoneEntityKey(entities[0].Key), hub);
                Assert.Equal(Status.Success, BTEntity.CreateNew(entities[1], m_db.DatabaseName));

                // Both databases brought up to date, as the hub's EntityUpdater opens an entity.
                Assert.NotNull(BTEntity.CreateContext(entities[1], null, true));
                Context firm = BTEntity.CreateContext(entities[0], null, true);
                // The firm context uses the login whose e-mail was just saved, since that login is
                // the publishing user.
                firm.CurrentLoginId = m_context.CurrentLoginId;
                firm.SetCurrentProfileIds();
                // The portal's web address (a setting of the firm, pointed at this machine) is where its new logins activate.
                FileSharingModule portal = FileSharingModule.GetModule(firm);
                Assert.True(portal.SetFileSharingWebURL("http://127.0.0.1:8089/portail/"));
                // The published file is made for the matter loaded in the firm context, holding
                // the one document. The activation and document addresses are format strings whose
                // {0} is replaced by a key.
                PublishedFileEditModel model = new PublishedFileEditModel(BTPublishing.GetOrCreatePublishedFile(firm, MatterCreator.Instance.Create(matter.Id, firm), 0, new[] { doc.Id }, "Lettre"),
                    portal.GetFileSharingWebURL() + "activation?cle={0}", portal.GetFileSharingWebURL() + "document?cle={0}");
                model.FileName = "Lettre";
                Assert.True(model.ValidatePublish());
                Status published = model.Publish();
                // The status and the model's error message form the failure text.
                Assert.True(published == Status.Success, published + ": " + model.GetErrorMsg());
                // Kept in the firm: the file with its keys on the portal and the user's login there; on the hub
                // his account; in the JurisZone the virtual data room holding a copy of the document.
                PublishedFileCollection files = new PublishedFileCollection(firm);
                PublishedLoginCollection logins = new PublishedLoginCollection(firm);
                Assert.Equal(Status.Success, files.Load());
                Assert.Equal(Status.Success, logins.Load());
                PublishedFile file = files.Single();
                PublishedLogin login = logins.Single(x => x.LoginName == "luc@cabinet.example");
                // A non-empty key shows the login was registered on the portal.
                Assert.NotEmpty(login.LoginKey);
                // The file's saved permission points at that login.
                Assert.Equal(login.Id, file.Permissions.Single().PublishedLoginId);
                Assert.True(BTUserLogin.Exists("luc@cabinet.example", hub));
                Context jz = BTEntity.GetJurisZoneContext(firm);
                // The file's remote key loads the data room, which is cast to JaltetroDoc. The
                // copies are then found by that room's id in VDRId.
                JaltetroDoc room = (JaltetroDoc)FileSharingWeb.LoadObjectFromKey(jz, file.RemoteFileKey);
                JaltetroDocCollection copies = new JaltetroDocCollection(jz);
                Assert.Equal(Status.Success, copies.Load(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VDRId, room.Id, Criterion.Operators.Equal)));
                Assert.Equal("À publier", File.ReadAllText(BTJaltetro.GetJaltetroPhysicalPath(jz, copies.Single())));
            }
            finally
            {
                // The pool is cleared again because PostgreSQL will not drop a database that still
                // has connections.
                ConnectionPool.Instance.ClearAll();
                server.DeleteDatabase(hubName);
                foreach (Entity entity in entities.Where(x => x != null))
                {
                    server.DeleteDatabase(entity.DatabaseName);
                    // Each entity's database user is deleted too, as an internal user, through the
                    // server storage.
                    new User(entity.DbUserName, null, new Context { Storage = server }) { IsInternal = true }.Delete();
                }
                server.Logout();
            }
        }
    }
}
