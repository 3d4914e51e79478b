/*
 * Checks two rules without a database: how a job schedule picks its next run, and how a validation
 * manager treats warnings and errors. The schedule is a start time plus an interval, asked for the
 * next run after a given moment. The manager holds rules registered per field name, plus a switch
 * that decides whether warnings make validation fail.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.JobScheduler;
using Xunit;

namespace OBVATO.Tests.BusinessTools
{
    /// <summary>
    /// The rules the scheduled jobs (BTScheduledJobDef.ScheduleNextRun) and the screens' validation
    /// of confirmed objects (BusinessObject.ValidateWarnings) rest on.
    /// </summary>
    public class SchedulingAndValidationTests
    {
        [Fact]
        public void TheNextRunIsTheFirstOccurrenceStrictlyAfterNow()
        {
            var schedule = new JobSchedule(new DateTime(2026, 1, 1, 2, 0, 0), TimeSpan.FromHours(24));

            // Before the start, the start itself comes next. At exactly a run time, the following
            // day's run is returned. At 13:30 on 10 January, the next 2:00 falls on the 11th.
            Assert.Equal(new DateTime(2026, 1, 1, 2, 0, 0), schedule.GetNextOccurence(new DateTime(2025, 12, 31, 23, 0, 0)));
            Assert.Equal(new DateTime(2026, 1, 2, 2, 0, 0), schedule.GetNextOccurence(new DateTime(2026, 1, 1, 2, 0, 0)));
            Assert.Equal(new DateTime(2026, 1, 11, 2, 0, 0), schedule.GetNextOccurence(new DateTime(2026, 1, 10, 13, 30, 0)));
        }

        [Fact]
        public void AOneTimeScheduleHasNoRunOnceItsTimeIsPast()
        {
            // A zero interval gives a single run at the start time.
            var schedule = new JobSchedule(new DateTime(2026, 1, 1, 2, 0, 0), TimeSpan.Zero);

            Assert.Equal(new DateTime(2026, 1, 1, 2, 0, 0), schedule.GetNextOccurence(new DateTime(2026, 1, 1)));
            Assert.Null(schedule.GetNextOccurence(new DateTime(2026, 1, 1, 2, 0, 0)));
        }

        [Fact]
        public void WarningsAreDroppedOnceConfirmedButErrorsStay()
        {
            var manager = new ValidationManager();
            manager.Register("Name", result => { result.ErrorMessage = "similar actor exists"; result.ErrorLevel = ValidationManager.c_WarningErrorLevel; });
            // The rule reads the codeMissing field each time Validate runs, so changing the field
            // changes later results. It sets no level, and the HasErrors check below shows that
            // counts as an error.
            manager.Register("Code", result => { if (codeMissing) { result.ErrorMessage = "code required"; } });

            codeMissing = false;
            // Warnings count by default, so the warning alone makes validation fail.
            Assert.False(manager.Validate(true));
            Assert.True(manager.HasWarnings);

            manager.ValidateWarnings = false;
            Assert.True(manager.Validate(true));
            Assert.False(manager.HasWarnings);

            codeMissing = true;
            Assert.False(manager.Validate(true));
            Assert.True(manager.HasErrors);
        }

        private bool codeMissing;
    }
}
