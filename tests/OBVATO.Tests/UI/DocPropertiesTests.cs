/*
 * Writes a message file with From, To, Cc, Subject and Date headers, plus a .txt file whose only
 * line looks like a From header, into a temporary folder made for each test instance. It then
 * checks what MetaData.GetDocProperties returns for each file. For the message file, SetMetaData
 * splits the recipients into name and address pairs, keeps the copy line as bare addresses, and
 * stores the date as a string that DateTime.TryParse reads back. For the text file the property
 * set is empty.
 */
using System;
using System.IO;
using OBVATO.Business.UI;
using OBVATO.Core.DataObjects;
using Xunit;

namespace OBVATO.Tests.UI
{
    /// <summary>
    /// The message properties of an e-mail kept in a matter's folder, as the document list reads them
    /// (JaltetroPhysicalStorage.GetMetaData -> MetaData.GetDocProperties -> MsgMetaDataModel.SetMetaData)
    /// and takes the reference date from (CheckReferenceDate: DateTime.TryParse of MsgDate).
    /// </summary>
    public class DocPropertiesTests : IDisposable
    {
        /// <summary>
        /// The Guid in "N" form gives every test instance its own folder, so instances never share
        /// files.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "obvato-libs-" + Guid.NewGuid().ToString("N"));

        public DocPropertiesTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            // The recursive delete removes both written files along with the folder.
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void AnEmlFileGivesItsSenderRecipientsSubjectAndDate()
        {
            string eml = Path.Combine(m_folder, "Courriel.eml");
            File.WriteAllText(eml, string.Join("\r\n",
                "From: Anne Tremblay <anne@cabinet.example>",
                "To: Marc Roy <marc@client.example>, Julie Cote <julie@client.example>",
                "Cc: greffe@cour.example",
                "Subject: Dossier 2026-114",
                "Date: Mon, 14 Dec 2026 09:30:00 -0500",
                "MIME-Version: 1.0",
                "Content-Type: text/plain; charset=utf-8",
                "",
                "Bonjour,",
                ""));
            string other = Path.Combine(m_folder, "Notes.txt");
            // This holds the same header text as the message file. The empty result at the end
            // shows that header-like content alone yields no properties.
            File.WriteAllText(other, "From: nobody@example.org");

            var model = new MsgMetaDataModel();
            model.SetMetaData(MetaData.GetDocProperties(eml));

            Assert.Equal("Dossier 2026-114", model.MsgTitle);
            Assert.Equal("Anne Tremblay", model.MsgFromName);
            Assert.Equal("anne@cabinet.example", model.MsgFromEmail);
            Assert.Equal(new[] { Tuple.Create("Marc Roy", "marc@client.example"), Tuple.Create("Julie Cote", "julie@client.example") }, model.MsgTo);
            Assert.Equal(new[] { "greffe@cour.example" }, model.MsgCc);
            Assert.True(DateTime.TryParse(model.MsgDate, out DateTime sent));
            // The header carries an offset of -0500. The expected value is that instant converted
            // to the machine's local time, which is how TryParse reads an offset, so the check
            // holds in any time zone.
            Assert.Equal(DateTimeOffset.Parse("2026-12-14T09:30:00-05:00").LocalDateTime, sent);

            Assert.Empty(MetaData.GetDocProperties(other));
        }
    }
}
