/*
 * Checks that a timetable template holding an event with no activity kind can be exported to a
 * package file. The test opens a new firm context from the fixture and builds a template from the
 * default statutory holidays, with a localized name and one event. It saves the template and
 * exports it to a uniquely named zip in the temporary folder. The file is removed whatever the
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Utils;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.ImportExport
{
    /// <summary>
    /// A timetable template is exported to a package (TimetableTemplateImportExport.Export), as the
    /// timetable screen's export command does.
    /// </summary>
    public class TimetableTemplateExportTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public TimetableTemplateExportTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AnEventWithoutActivityKindIsExported()
        {
            Context context = NewFirm.Open(m_db);
            StatutoryHolidays holidays = BTStatutoryHolidays.GetDefaultStatutoryHolidays(context);
            TimetableTemplate template = new TimetableTemplate(context) { Version = new Version(1, 0),
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("timetable_template_name", new Dictionary<string, string> { { "fr", "Bail" } }, context) };
            template.DefaultStatutoryHolidays = holidays;
            // The event sets a 10 delay, the holidays and a description but no activity kind,
            // which is the case under test.
            template.Items.Add(new EventTemplate(context) { Delay = 10, StatutoryHolidays = holidays,
                Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("event_template_description", new Dictionary<string, string> { { "fr", "Avis" } }, context) });
            Assert.Equal(Status.Success, template.Save());

            // A new GUID per run keeps parallel or repeated runs from sharing one package file.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            try
            {
                Assert.Equal(Status.Success, new TimetableTemplateImportExport(context).Export(template, file));
                Assert.True(File.Exists(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
