using System;
using System.IO;
using System.Linq;
using System.Text;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.DOCS
{
    /// <summary>
    /// The documents of a matter made by the matter wizard on a new firm database: a document
    /// saved in one of the matter's folders, a second version of it, and its publishing to the
    /// client portal.
    /// </summary>
    public class MatterDocumentTests : IClassFixture<DatabaseFixture>, IDisposable
    {
        private readonly Context m_context;
        private readonly string m_documents = Path.Combine(Path.GetTempPath(), "obvato_docs_" + Guid.NewGuid().ToString("N"));

        public MatterDocumentTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage };
            m_context.CurrentLoginId = SavedLogin(null);
            m_context.SetCurrentProfileIds();

            // The firm's office and its document folder (a setting of the core module).
            MoralActor firm = new MoralActor(m_context) { Name = "Cabinet" };
            Assert.Equal(Status.Success, firm.Save());
            Assert.Equal(Status.Success, new InfoBureau(m_context) { ActorRef = firm, IsMaster = true }.Save());
            Directory.CreateDirectory(m_documents);
            Assert.True(CoreModule.GetCoreModule(m_context).SetJCDocumentPath(m_documents));
        }

        public void Dispose()
        {
            Directory.Delete(m_documents, true);
        }

        private int SavedLogin(Role role)
        {
            string code = Guid.NewGuid().ToString("N").Substring(0, 8);
            PhysicalActor lawyer = new PhysicalActor(m_context) { FirstName = "Luc", LastName = code };
            Assert.Equal(Status.Success, lawyer.Save());
            UserLogin login = new UserLogin(m_context) { UserCode = code, UserName = code, Password = "s3cret-pass", IsEnabled = true, ActorId = lawyer.Id };
            if (role != null)
                login.RoleLinks.Add(new RoleLink(m_context) { RoleId = role.Id });
            Assert.Equal(Status.Success, login.Save());
            return login.Id;
        }

        private Matter NewMatter()
        {
            PhysicalActor client = new PhysicalActor(m_context) { FirstName = "Anne", LastName = "Roy" };
            Assert.Equal(Status.Success, client.Save());
            MatterWizardModel wizard = new MatterWizardModel(m_context, MatterTypeSystemIds.Civil, client.Id);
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

        private static JaltetroDoc Upload(Context context, Matter matter, string text, JaltetroDocSavingMethod savingMethod = JaltetroDocSavingMethod.Rename)
        {
            JaltetroDoc doc;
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
            Context user = new Context { Storage = m_context.Storage, CurrentLoginId = SavedLogin(role) };
            user.SetCurrentProfileIds();

            JaltetroDoc doc = Upload(user, matter, "Bonjour");
            Assert.Equal(new[] { "Correspondances", matter.Id.ToString() }, new[] { doc.Folder.PathValue, doc.Folder.ObjectId.ToString() });
            Assert.Equal("Bonjour", File.ReadAllText(BTJaltetro.GetJaltetroPhysicalPath(user, doc)));
            // A second one of the same name in the folder is renamed (the search index is asked).
            Assert.Equal("lettre (1).txt", Upload(user, matter, "Encore").Name);
        }

        [Fact]
        public void TheMattersFolderTreeHoldsEachFolderOnce()
        {
            // The model folders' tree, copied to the matter, as its folders are read.
            Matter matter = NewMatter();
            JaltetroFolder mails = BTJaltetroFolder.GetAvailableFolders(m_context, matter.ClassId, matter.Id).Single(x => x.PathValue == "Correspondances/Courriels");
            Assert.Equal(new[] { "Courriels" }, mails.Parent.Children.Cast<JaltetroFolder>().Select(x => x.Name));
            Assert.Equal(new[] { "Envoyés", "Reçus" }, mails.Children.Cast<JaltetroFolder>().Select(x => x.Name).OrderBy(x => x));
        }

        [Fact]
        public void ASecondVersionKeepsTheFirstFile()
        {
            Matter matter = NewMatter();
            JaltetroDoc first = Upload(m_context, matter, "Version 1");
            JaltetroDoc second = Upload(m_context, matter, "Version 2", JaltetroDocSavingMethod.NewVersion);

            Assert.Equal(first.Id, second.Id);
            Assert.Equal("Version 2", File.ReadAllText(BTJaltetro.GetJaltetroPhysicalPath(m_context, second)));
            JaltetroDocVersion version = BTJaltetro.GetVersions(second.Id, 0, 10, m_context).Single();
            Assert.Equal("Version 1", File.ReadAllText(BTJaltetro.GetJaltetroPhysicalPath(m_context, second, true, version)));
        }

        [Fact]
        public void APublishingRequestGoesAsFarAsThePortalsClient()
        {
            Matter matter = NewMatter();
            JaltetroDoc doc = Upload(m_context, matter, "À publier");
            PublishedFileEditModel model = new PublishedFileEditModel(BTPublishing.GetOrCreatePublishedFile(m_context, matter, 0, new[] { doc.Id }, "Lettre"));
            Assert.True(model.ValidatePublish());
            Assert.Equal(doc.Id, model.PublishContents.Single().Doc.Id);

            // The portal's client works in the firm's entity of the multi-entities hub (its
            // JurisZone database): a firm database made alone belongs to no hub, so the request
            // stops there and nothing of it is kept.
            Assert.Equal(Status.Error, model.Publish());
            Assert.Equal(0, new PublishedFileCollection(m_context).QueryCount());
        }
    }
}
