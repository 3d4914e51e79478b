/*
 * Saves a matter with a client intervenor in a freshly initialized database and renders a long
 * docket HTML to a temporary PDF through SoquijPdfHelper.SavePdf. The file is read back page by
 * page to check the header lines, the cut of an overlong matter line, the entry order and the page
 * numbering.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.SOQUIJ;
using OBVATO.Core.SOQUIJ.Resources;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.Soquij
{
    /// <summary>
    /// A court docket fetched for a matter is kept as a PDF under a header naming the court, the
    /// matter and its client, with page numbers.
    /// </summary>
    public class SoquijPdfTests : IClassFixture<DatabaseFixture>
    {
        private readonly Context m_context;

        public SoquijPdfTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
        }

        /// <summary>
        /// Reuses the intervenor-role classification if it exists and creates it otherwise. It adds
        /// a Client role in French and English and saves a person in that role on a new matter. The
        /// matter is then reloaded by Id, so the caller gets it as stored.
        /// </summary>
        private Matter SavedMatterOfClient(string description)
        {
            ClassificationDef roles = BTClassification.GetClassificationDef(m_context, ClassificationSystemIds.IntervenorRole, true)
                ?? BTClassification.CreateClassificationDef("Rôle", ClassificationSystemIds.IntervenorRole, null, m_context);
            ClassificationItem role = BTClassification.CreateClassificationItem(roles, new Dictionary<string, string> { { "fr", "Client" }, { "en", "Client" } }, m_context, null, IntervenorRoleSystemIds.Client);
            Assert.Equal(Status.Success, role.Save());
            PhysicalActor client = new PhysicalActor(m_context) { FirstName = "Jeanne", LastName = "Tremblay" };
            Assert.Equal(Status.Success, client.Save());
            Matter matter = new Matter(m_context) { Number = "2024-0001", Description = description };
            matter.Intervenors.Add(new Intervenor(m_context) { Actor = client, RoleId = role.Id });
            Assert.Equal(Status.Success, matter.Save());
            return Singleton<MatterCreator>.Instance.Create(matter.Id, m_context);
        }

        [Fact]
        public void DocketIsSavedUnderTheCourtAndMatterHeaderWithPageNumbersFromTheSecondPage()
        {
            // 150 filler characters make the matter line wider than the page, and 90 paragraphs
            // push the text past one page.
            Matter matter = SavedMatterOfClient("Bail commercial " + new string('x', 150));
            string html = "<html><body>" + string.Concat(Enumerable.Range(1, 90).Select(i => "<p>Inscription " + i + "</p>")) + "</body></html>";
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");

            Assert.Equal(file, SoquijPdfHelper.SavePdf(html, file, matter, "500-17-001234-201", m_context, true));

            // Splitting each page's text on '|' gives its lines. The file is deleted before the
            // asserts, so a failure leaves no temporary file behind.
            var pages = PdfPages.Texts(file, out _).Select(x => x.Split('|').ToList()).ToList();
            File.Delete(file);
            Assert.True(pages.Count >= 2);
            string matterLine = string.Format(SoquijStrings.PdfHeaderMatter, "2024-0001") + " Tremblay, Jeanne / Bail commercial x";
            foreach (var page in pages)
            {
                Assert.Equal(SoquijStrings.PdfPlumitifTitle, page[0]);
                Assert.Equal(string.Format(SoquijStrings.PdfHeaderCour, "500-17-001234-201"), page[1]);
                // The header line is cut to the page's width.
                Assert.StartsWith(matterLine, page[3]);
                // Trace: matterLine already ends with the first filler x, so the cut line holds at
                // most 139 more of the remaining 149.
                Assert.True(page[3].Length < matterLine.Length + 140);
            }
            Assert.Equal("Inscription 1", pages[0][4]);
            Assert.Equal("Inscription 90", pages.Last().Last(x => x.StartsWith("Inscription")));
            // The page label's template holds &p; for the number. With it removed, the label must
            // not appear on the first page, and the second page must end with the label for 2.
            Assert.DoesNotContain(pages[0], x => x.StartsWith(SoquijStrings.PdfPage.Replace("&p;", "")));
            Assert.Equal(SoquijStrings.PdfPage.Replace("&p;", "2"), pages[1].Last());
        }
    }
}
