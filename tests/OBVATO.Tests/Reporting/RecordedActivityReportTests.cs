/*
 * Builds its own firm on a freshly initialized database and runs the recorded activities report in
 * two ways. The first run filters by matter ids and a date range; the second hands over explicit
 * time-entry and outlay ids. The constructor creates the context and makes it the process-wide
 * current one. The test then saves a role, a login tied to the lawyer, the matters, the
 * definitions and the activities before reading rows back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.Resources;
using OBVATO.Tests.Support;
using OBVATO.Utilities.Helpers;
using Xunit;

namespace OBVATO.Tests.Reporting
{
    /// <summary>
    /// The recorded activities report (report builder of OBVATO.Reporting) on the firm database, run by a
    /// logged-in user of the firm's administrator profile: from the report menu, the time entries
    /// and outlays of the chosen matters in the period; from the time-entry list, exactly the
    /// entries it hands over.
    /// </summary>
    public class RecordedActivityReportTests : IClassFixture<DatabaseFixture>
    {
        private readonly Context m_context;

        public RecordedActivityReportTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            // CurrentUserCode matches the UserCode of the login the test saves, so the context's
            // user and the logged-in user are the same.
            m_context = new Context { Storage = storage, CurrentUserCode = "LG" };
            Contexts.Instance.CurrentContext = m_context;
        }

        /// <summary>
        /// Saves a fee activity with one time entry of the given hours and rate, described by its
        /// definition's code; only the start time is set.
        /// </summary>
        private Activity SavedFee(Matter matter, ActivityDefinition definition, PhysicalActor lawyer, DateTime day, decimal hours, decimal rate)
        {
            Activity fee = new Activity(m_context) { Matter = matter, Definition = definition, Description = definition.Code, StartTime = day.AddHours(9) };
            fee.TimeEntries.Add(new ActivityTime(m_context) { ActorId = lawyer.Id, ElapsedTime = hours, FeeRate = rate, OccurredOn = day });
            Assert.Equal(Status.Success, fee.Save());
            return fee;
        }

        [Fact]
        public void TheReportListsTheEntriesOfTheChosenMattersAndPeriod()
        {
            // The firm's administrator profile and the user's login, as the program logs in.
            Role admin = new Role(m_context) { SystemId = OBVATO.Classes.RoleSystemId.SystemAdmin };
            Assert.Equal(Status.Success, admin.Save());
            PhysicalActor lawyer = new PhysicalActor(m_context) { FirstName = "Luc", LastName = "Gagnon", Initials = "LG" };
            Assert.Equal(Status.Success, lawyer.Save());
            UserLogin login = new UserLogin(m_context) { UserCode = "LG", UserName = "lgagnon", Password = "s3cret-pass", IsEnabled = true, ActorId = lawyer.Id };
            login.RoleLinks.Add(new RoleLink(m_context) { Role = admin });
            Assert.Equal(Status.Success, login.Save());
            // The login must be saved first so that it has an id to put on the context before
            // SetCurrentProfileIds is called.
            m_context.CurrentLoginId = login.Id;
            m_context.SetCurrentProfileIds();

            Matter matter = new Matter(m_context) { Number = "2024-0201", Description = "Litige commercial" };
            Assert.Equal(Status.Success, matter.Save());
            Matter other = new Matter(m_context) { Number = "2024-0202", Description = "Autre" };
            Assert.Equal(Status.Success, other.Save());
            ActivityDefinition drafting = new ActivityDefinition(m_context) { Code = "REDAC", IsFacturable = true, IsActive = true };
            Assert.Equal(Status.Success, drafting.Save());
            ActivityDefinition copies = new ActivityDefinition(m_context) { Code = "PHOTO", IsFacturable = true, IsOutlay = true, IsActive = true };
            Assert.Equal(Status.Success, copies.Save());

            // Of the four activities, only this fee and the outlay are on the chosen matter within
            // the month. The later fee falls outside the period, and the last one is on the other
            // matter.
            Activity fee = SavedFee(matter, drafting, lawyer, new DateTime(2024, 3, 4), 1.5m, 200m);
            // The outlay has no time entry; its cost is the activity's Amount of 30.
            Activity outlay = new Activity(m_context) { Matter = matter, Definition = copies, Description = "Photocopies", StartTime = new DateTime(2024, 3, 5, 14, 0, 0), Amount = 30m };
            Assert.Equal(Status.Success, outlay.Save());
            Activity april = SavedFee(matter, drafting, lawyer, new DateTime(2024, 4, 4), 2m, 200m);
            SavedFee(other, drafting, lawyer, new DateTime(2024, 3, 6), 1m, 100m);

            // From the report menu: one matter, March.
            var report = new RecordedActivityReport(m_context, new DateRange(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31))) { MatterIds = new[] { matter.Id } };
            List<RpTimeStats> rows = (List<RpTimeStats>)report.FetchData();
            // That leaves two rows: one time row and one outlay row.
            Assert.Equal(2, rows.Count);
            RpTimeStats time = Assert.Single(rows, x => !x.IsOutlay);
            Assert.Equal(fee.Id, time.ActivityActivityId);
            // The amount is hours times rate: 1.5 × 200 = 300.
            Assert.Equal(new[] { 1.5m, 300m }, new[] { time.TimeTotal, time.MntTotal });
            // The employee name is printed last name first, followed by a comma and the first
            // name.
            Assert.Equal("Gagnon, Luc", time.EmployeeFullName);
            Assert.Equal("2024-0201", time.MatterMatterNumber);
            RpTimeStats spent = Assert.Single(rows, x => x.IsOutlay);
            Assert.Equal(outlay.Id, spent.ActivityActivityId);
            Assert.Equal(30m, spent.MntOutlay);
            // The subtitle ends with the period text built from the same two bounds in the current
            // culture's short date format.
            Assert.EndsWith(string.Format(JCReportingStrings.TxtPeriodFromTo, new DateTime(2024, 3, 1).ToShortDateString(), new DateTime(2024, 3, 31).ToShortDateString()), report.SubTitle);

            // From the time-entry list: the entries it shows, whatever the period.
            var listed = new RecordedActivityReport(m_context, new DateRange(new DateTime(2024, 3, 4), null))
            {
                // Only the later fee's time entries are handed over, with an empty outlay list.
                // The earlier entries stay out even though the open-ended range that starts on the
                // first fee's day covers them.
                TimeEntryObjectIds = april.TimeEntries.Select(x => x.Id).ToArray(),
                OutlayObjectIds = new int[0],
            };
            // The ids decide the result: a single row, belonging to the later fee.
            RpTimeStats only = Assert.Single((List<RpTimeStats>)listed.FetchData());
            Assert.Equal(april.Id, only.ActivityActivityId);
        }
    }
}
