/*
 * Checks how docket HTML from the court-records service is prepared for display.
 * FormatHTMLToDisplay adds a UTF-8 charset and an edge rendering mode at the start of the head,
 * leaves a page that declares both unchanged, wraps a bare fragment in a page and returns null for
 * null. ToSoquijResp then splits answers into HTML and plain text, and the request's JSON member
 * names are pinned.
 */
using OBVATO.Core.SOQUIJ;
using OBVATO.Core.SOQUIJ.BusinessTools;
using OBVATO.Core.SOQUIJ.REST;
using Newtonsoft.Json;
using Xunit;

namespace OBVATO.Tests.Soquij
{
    /// <summary>
    /// The docket page the court-records service returns is prepared for the embedded browser.
    /// </summary>
    public class SoquijHtmlTests
    {
        [Fact]
        public void DocketPageGetsCharsetAndRenderingModeInItsHead()
        {
            string page = BTSoquijHTML.FormatHTMLToDisplay("<!DOCTYPE html><html><head><title>Plumitif</title></head><body>Dossier 500-17-001234-201</body></html>");

            // Both meta tags go right after the opening head tag, before the existing title.
            Assert.Contains("<head><meta charset=\"utf-8\" /><meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\" /><title>", page);
            Assert.Contains("Dossier 500-17-001234-201", page);
        }

        [Fact]
        public void PageThatDeclaresItsCharsetKeepsIt()
        {
            string page = "<html><head><meta charset=\"iso-8859-1\"><meta http-equiv=\"X-UA-Compatible\" content=\"IE=11\"></head><body>x</body></html>";
            // A page that already declares its charset and mode gets no insertion, so the output
            // equals the input.
            Assert.Equal(page, BTSoquijHTML.FormatHTMLToDisplay(page));
        }

        [Fact]
        public void TextWithoutHtmlStructureIsWrappedInAPage()
        {
            string page = BTSoquijHTML.FormatHTMLToDisplay("<p>Audience</p>");
            Assert.StartsWith("<html><head><meta charset=\"utf-8\" />", page);
            Assert.EndsWith("<body><p>Audience</p></body></html>", page);
            Assert.Null(BTSoquijHTML.FormatHTMLToDisplay(null));
        }

        [Fact]
        public void DocketAnswerIsShownAsPageOrAsText()
        {
            var page = JsonConvert.DeserializeObject<SoquijOpDossierResult>(@"{ ""ContenuDossier"": ""<!DOCTYPE html><html><head></head><body>Plumitif</body></html>"", ""Message"": ""OK"" }").ToSoquijResp();
            Assert.Equal(ConnectionStatus.Ok, page.Status);
            Assert.False(page.HasError);
            Assert.Null(page.PlainText);
            Assert.Contains("<meta charset=\"utf-8\" />", page.HTML);

            // Text without markup leaves HTML null and sets MatterIsNotRole.
            var text = new SoquijOpDossierResult { ContenuDossier = " CE DOSSIER N'EST PAS INSCRIT DANS UN ROLE " }.ToSoquijResp();
            Assert.Null(text.HTML);
            Assert.True(text.MatterIsNotRole);

            // The lookup request is sent with these member names.
            string request = JsonConvert.SerializeObject(new SoquijRequest { authentification = new SoquijAuthentification { Utilisateur = "ALE", Dossier = "2024-001" }, critere = new SoquijOpDosProvCriteria { CleDossier = "500-17-001234-201", Type = 5 } });
            // Exact string match, so renaming or reordering a member, or writing Type as a string,
            // fails the test.
            Assert.Equal(@"{""authentification"":{""Utilisateur"":""ALE"",""Dossier"":""2024-001""},""critere"":{""CleDossier"":""500-17-001234-201"",""Type"":5}}", request);
        }
    }
}
