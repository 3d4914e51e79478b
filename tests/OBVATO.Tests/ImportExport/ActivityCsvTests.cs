/*
 * Imports semicolon activity files through ActivityCSV on a new firm. Each test saves a lawyer
 * with an email address and a matter for a client, then writes a temporary file in code page 1252
 * that starts with the importer's own CsvHeader. It then checks either the importer's per-row
 * counters or the activities reloaded from the database.
 */
using System.IO;
using System.Linq;
using System.Text;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.ImportExport;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.ImportExport
{
    /// <summary>
    /// The activity import of OBVATO.ImportExport (ActivityCSV: a semicolon file of activities to plan, one a
    /// row) on a new firm.
    /// </summary>
    public class ActivityCsvTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public ActivityCsvTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void ARecurringRowWithoutItsFrequencyFailsAloneAndTheNextRowIsStillRead()
        {
            Context context = NewFirm.Open(m_db);
            PhysicalActor lawyer = NewFirm.NewPerson(context, "Luc", "Roy");
            // The address is saved with the person before the file is written, because the rows
            // carry this address in their second column rather than a name.
            lawyer.Emails.Add(new Email(lawyer, context) { Address = "luc@cabinet.example" });
            Assert.Equal(Status.Success, lawyer.Save());
            Matter matter = NewFirm.NewMatter(context, NewFirm.NewPerson(context, "Anne", "Côté"), lawyer);
            ActivityCSV import = new ActivityCSV(context);
            string file = Path.GetTempFileName();
            // The first row sets Daily and leaves the columns after it empty; the second is the
            // same activity a day later with no recurrence.
            File.WriteAllLines(file, new[] { import.CsvHeader,
                matter.Number + ";luc@cabinet.example;RED;;2024-03-05 9:30;;Daily;;;;",
                matter.Number + ";luc@cabinet.example;RED;;2024-03-06 9:30;;;;;;" }, Encoding.GetEncoding(1252));

            // The overall result is Failled even though one row was saved: the counters show the
            // bad row failed alone and the following row was still imported.
            Assert.Equal(Status.Failled, import.Import(file, null, true));
            File.Delete(file);
            Assert.Equal(1, import.NumberFailedImport);
            Assert.Equal(1, import.NumberSucceededImport);
        }

        [Fact]
        public void AFutureActivityWithoutEndTimeIsScheduled()
        {
            // This test uses its own database, disposed at the end of the block, instead of the
            // class fixture.
            using (DatabaseFixture db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                PhysicalActor lawyer = NewFirm.NewPerson(context, "Eve", "Roy");
                lawyer.Emails.Add(new Email(lawyer, context) { Address = "eve@cabinet.example" });
                Assert.Equal(Status.Success, lawyer.Save());
                Matter matter = NewFirm.NewMatter(context, NewFirm.NewPerson(context, "Anne", "Côté"), lawyer);
                string file = Path.GetTempFileName();
                // The date is in 2099 and the end-time column is empty, so the activity lies in
                // the future with no end.
                File.WriteAllLines(file, new[] { new ActivityCSV(context).CsvHeader, matter.Number + ";eve@cabinet.example;RED;Audience;2099-03-05 9:30;;;;;;" }, Encoding.GetEncoding(1252));
                Assert.Equal(Status.Succeeded, new ActivityCSV(context).Import(file));
                File.Delete(file);

                ActivityCollection activities = new ActivityCollection(context);
                activities.Load(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId, matter.Id, Criterion.Operators.Equal));
                // Single also proves that exactly one activity described Audience was created for
                // this matter.
                Assert.Equal(ActivityStatusIds.Scheduled, activities.Single(x => x.Description == "Audience").ActivityState.SystemId);
            }
        }
    }
}
