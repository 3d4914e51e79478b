/*
 * Runs one scheduled job definition through its life on a freshly initialized firm database. The
 * definition is saved with a next run time in the past, found among the due definitions, and
 * queued as a job; its next run is then moved into the future. The steps must come in this order,
 * because CreateJobDef and ScheduleNextRun both act on the definition that GetDues returned.
 */
using System;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.JobScheduler;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Storage
{
    /// <summary>
    /// The services' scheduled jobs (BTScheduledJobDef) on the firm database that JCDb creates:
    /// a due definition is found, queued once, then scheduled for its next run.
    /// </summary>
    public class ScheduledJobTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public ScheduledJobTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void ADueJobIsQueuedOnceThenScheduledForItsNextRun()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            // Initialize must succeed first, because every save below writes to the tables it
            // creates.
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage, CurrentUserCode = "tester" };

            // A time one hour back makes the definition due at once, whatever the clock reads when
            // the test runs.
            DateTime past = DateTime.Now.AddHours(-1);
            ScheduledJobDef scheduled = new ScheduledJobDef(context)
            {
                EntityKey = "firm",
                Type = "OBVATO.JE.JobSchedulers.BenchmarkJobScheduler",
                Schedule = new JobSchedule(past, TimeSpan.FromHours(24)),
                NextRunTime = past,
            };
            Assert.Equal(Status.Success, scheduled.Save());

            ScheduledJobDef due = Assert.Single(BTScheduledJobDef.GetDues(context, null));
            Assert.Equal(scheduled.Id, due.Id);
            Assert.Equal(TimeSpan.FromHours(24), due.Schedule.Interval);

            // CreateJobDef is called twice, yet only one job is found, so a definition that is
            // already queued is not queued again.
            BTScheduledJobDef.CreateJobDef(due);
            BTScheduledJobDef.CreateJobDef(due);
            JobDefCollection jobs = new JobDefCollection(context);
            Assert.Equal(Status.Success, jobs.Load());
            JobDef job = Assert.Single(jobs);
            Assert.Equal(scheduled.Id, job.ScheduledJobDefId);
            Assert.Equal(JobState.ToProcess, job.JobState);

            // After ScheduleNextRun the next run time lies ahead of now, so the same definition is
            // no longer due.
            Assert.Equal(Status.Success, BTScheduledJobDef.ScheduleNextRun(due));
            Assert.True(due.NextRunTime > DateTime.Now);
            Assert.Empty(BTScheduledJobDef.GetDues(context, null));
        }
    }
}
