/*
 * Writes the sample of a Quebec incorporation onto a blank form placed in a temporary server
 * folder, then reads the resulting PDF back with PdfPages. The path of the context's configuration
 * file fixes that server folder. The test first shows that GeneratePDF throws while the form file
 * is missing. Dispose deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Utils;
using OBVATO.SYRANOR;
using OBVATO.Tests.Support;
using PdfSharp.Pdf;
using PdfPages = OBVATO.Tests.Support.PdfPages;
using Xunit;

namespace OBVATO.Tests.Syranor
{
    /// <summary>
    /// The sample of a Quebec incorporation is written on the pages of the form kept in the firm's model folder.
    /// </summary>
    public class IncorporationPdfTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps repeated or parallel runs from sharing a folder.
        /// </summary>
        private readonly string m_server = Path.Combine(Path.GetTempPath(), "obvato-srv-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(m_server, true);
        }

        [Fact]
        public void IncorporationValuesAreWrittenOnTheFormsFirstAndLastPages()
        {
            Context context = new Context { Configuration = new ApplicationConfig { FileName = Path.Combine(m_server, "Conf", "obvato.config") } };
            // Assert.Throws accepts only Exception itself, not a derived type, so generation must
            // throw exactly that while the model folder does not exist.
            Assert.Throws<Exception>(() => new IncoProvPDFBuilder(new JCCRACQuebecIncorporation(), context).GeneratePDF());

            Directory.CreateDirectory(Path.Combine(m_server, JCPathHelper.c_Modele));
            using (var form = new PdfDocument())
            {
                // Six blank pages serve as the form; the builder writes onto them and keeps the
                // page count.
                for (int i = 0; i < 6; i++)
                    form.AddPage();
                form.Save(Path.Combine(m_server, JCPathHelper.c_Modele, "incorporation_quebec_sample.pdf"));
            }
            var data = new JCCRACQuebecIncorporation { NumberOfEmployeeGroupLetter = 'B' };
            data.CorporateName.Name = "9000-0001 QUEBEC INC.";
            data.CorporateName.IsNumericName = true;
            data.HeadOfficeAddress = new REQAddress { Number = "450", Street = "Saint-Laurent", City = "Laval", PostalCode = "H7N 2Y5", Country = "CA" };

            string file = new IncoProvPDFBuilder(data, context).GeneratePDF();

            // Strings that are blank after trimming are dropped, so each page becomes the list of
            // its written values in drawing order.
            var pages = PdfPages.Texts(file, out _).Select(x => x.Split('|').Where(t => t.Trim().Length > 0).ToList()).ToList();
            File.Delete(file);
            Assert.Equal(6, pages.Count);
            Assert.StartsWith("La date de constitution est la m", pages[0][0]);
            Assert.Equal("9000-0001 QUEBEC INC.", pages[0][1]);
            Assert.Equal("Oui", pages[0][2]);
            Assert.Contains("Saint-Laurent", pages[0][3]);
            // The four middle pages receive nothing, and the last page receives one string only.
            Assert.All(pages.Skip(1).Take(4), Assert.Empty);
            Assert.Equal(new[] { "6-10" }, pages[5]);
        }
    }
}
