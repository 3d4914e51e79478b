/*
 * Saves one item of each content kind, then a chain whose part points at the template, and reads
 * them back through the generic creator and the full collection to check that each row returns as
 * its own subclass with its detail fields. The constructor builds the database from
 * DocGeneratorTests.DocGeneratorDb and also makes its context Contexts.Instance.CurrentContext.
 */
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.DocGenerator
{
    /// <summary>
    /// The content library of the document generator (OBVATO.Core.DocGenerator): items of each kind in the base
    /// table and their detail tables, chains of templates, on a fresh database with the program's
    /// DocGenerator schema.
    /// </summary>
    public class DocGeneratorContentTests : IClassFixture<DatabaseFixture>
    {
        private readonly Context m_context;

        public DocGeneratorContentTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new DocGeneratorTests.DocGeneratorDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
            // The current context is a single process-wide slot; DocGeneratorTests sets it the
            // same way in its constructor.
            Contexts.Instance.CurrentContext = m_context;
        }

        [Fact]
        public void AChainOfTemplatesIsStoredAndReadBackAsItsKinds()
        {
            var paper = new ContentPaper(m_context) { Name = "Letterhead", Path = "paper.docx" };
            Assert.Equal(Status.Success, paper.Save());
            // The template refers to the paper by id; when the template is read back, PaperRef
            // must resolve to the saved paper.
            var template = new ContentTemplate(m_context) { Name = "Notice", Path = "notice.docx", PaperId = paper.Id };
            Assert.Equal(Status.Success, template.Save());
            var email = new ContentEmail(m_context) { Name = "Reminder", Text = "Dear client", Subject = "Your file" };
            Assert.Equal(Status.Success, email.Save());
            var chain = new ContentChain(m_context) { Name = "Notice set" };
            // A chain part points to another content item by id and holds its position in the
            // chain.
            chain.Parts.Add(new ContentParts(m_context) { ContentId = template.Id, Position = 1 });
            Assert.Equal(Status.Success, chain.Save());

            // Created through the base creator with no kind given, so the type checks below prove
            // the kind is read from storage.
            var read = Singleton<ContentBaseCreator>.Instance.Create(chain.Id, m_context);
            var readChain = Assert.IsType<ContentChain>(read);
            Assert.Equal(ContentType.Chain, readChain.ElemType);
            var part = Assert.Single(readChain.Parts);
            var readTemplate = Assert.IsType<ContentTemplate>(part.ContentRef);
            Assert.Equal("notice.docx", readTemplate.Path);
            Assert.Equal("Letterhead", readTemplate.PaperRef.Name);

            var all = new ContentBaseCollection(m_context);
            Assert.Equal(Status.Success, all.Load());
            var readEmail = all.OfType<ContentEmail>().Single(x => x.Id == email.Id);
            Assert.Equal("Dear client", readEmail.Text);
            Assert.Equal("Your file", readEmail.Subject);
            // Four items were saved here (paper, template, email, chain), and the parts are not
            // counted as items; the count holds only if the database has no other content rows.
            Assert.Equal(4, all.Count);
        }
    }
}
