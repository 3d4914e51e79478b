/*
 * Checks which lines the current employee's time-entry loader returns for one chosen day. Each
 * test instance gets a fresh storage and a context with a user code set. The test saves two
 * people, a login tied to one of them, a matter, a small tree of activity kinds and six
 * activities. It then points the context at the login and loads the list. The same loader and list
 * are loaded twice more, around adding and then deleting a sub-kind. That shows the leaf check is
 * redone on every load and that Load replaces the list's contents rather than appending to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// The time-entry list of the current employee (TimeEntryCollectionLoader): the time the user
    /// entered on the chosen days, then the activities assigned to the user whose kind has no
    /// sub-kinds (a leaf definition) and that end on those days or have no end.
    /// </summary>
    public class TimeEntryListTests : IClassFixture<DatabaseFixture>
    {
        private readonly Context m_context;

        public TimeEntryListTests(DatabaseFixture db)
        {
            // xUnit builds a new instance for each test, so every test works on its own storage;
            // Initialize must return true or the test stops here.
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
        }

        /// <summary>
        /// With no parent, parent?.Id leaves ParentId null and the saved kind is a root.
        /// </summary>
        private ActivityDefinition SavedDefinition(string code, ActivityDefinition parent = null)
        {
            ActivityDefinition definition = new ActivityDefinition(m_context) { Code = code, IsActive = true, ParentId = parent?.Id };
            Assert.Equal(Status.Success, definition.Save());
            return definition;
        }

        /// <summary>
        /// Every activity starts on 4 March at 9:00. A null end leaves it open, an assignee id adds
        /// one assignee, and a time actor id adds one time entry of 1 on 5 March, the day the test
        /// loads.
        /// </summary>
        private Activity SavedActivity(Matter matter, ActivityDefinition definition, DateTime? end, int? assigneeId, int? timeActorId)
        {
            Activity activity = new Activity(m_context) { Matter = matter, Definition = definition, Description = definition.Code, StartTime = new DateTime(2024, 3, 4, 9, 0, 0), EndTime = end };
            if (assigneeId.HasValue)
                activity.Assignees.Add(new ActivityAssignee(m_context) { ActorId = assigneeId.Value });
            if (timeActorId.HasValue)
                activity.TimeEntries.Add(new ActivityTime(m_context) { ActorId = timeActorId.Value, ElapsedTime = 1m, OccurredOn = new DateTime(2024, 3, 5) });
            Assert.Equal(Status.Success, activity.Save());
            return activity;
        }

        [Fact]
        public void TheListHoldsTheUsersTimeAndTheAssignedActivitiesOfLeafKinds()
        {
            PhysicalActor me = new PhysicalActor(m_context) { FirstName = "Luc", LastName = "Gagnon" };
            PhysicalActor other = new PhysicalActor(m_context) { FirstName = "Anne", LastName = "Roy" };
            Assert.Equal(Status.Success, me.Save());
            Assert.Equal(Status.Success, other.Save());
            UserLogin login = new UserLogin(m_context) { UserCode = "LG", UserName = "lgagnon", Password = "s3cret-pass", IsEnabled = true, ActorId = me.Id };
            Assert.Equal(Status.Success, login.Save());
            // Links the context to this login, whose actor is the first person, so the
            // current-user view resolves to that person's time and assignments.
            m_context.CurrentLoginId = login.Id;

            Matter matter = new Matter(m_context) { Number = "2024-0201", Description = "Dossier" };
            Assert.Equal(Status.Success, matter.Save());
            // The first kind gets a child on the next line, so it is not a leaf; the child and the
            // third kind have no children and are leaves.
            ActivityDefinition procedure = SavedDefinition("PROC");
            ActivityDefinition hearing = SavedDefinition("AUDI", procedure);
            ActivityDefinition drafting = SavedDefinition("REDAC");

            // Of the six activities only two qualify for 5 March: the first person's time on a
            // leaf kind, and the assigned leaf-kind activity ending that day. The rest fall out
            // for another actor's time, an end on 9 March, a parent kind, or another assignee.
            Activity myTime = SavedActivity(matter, drafting, null, null, me.Id);
            SavedActivity(matter, drafting, null, null, other.Id);
            Activity myHearing = SavedActivity(matter, hearing, new DateTime(2024, 3, 5, 15, 0, 0), me.Id, null);
            SavedActivity(matter, hearing, new DateTime(2024, 3, 9, 15, 0, 0), me.Id, null);
            SavedActivity(matter, procedure, new DateTime(2024, 3, 5, 15, 0, 0), me.Id, null);
            SavedActivity(matter, hearing, new DateTime(2024, 3, 5, 15, 0, 0), other.Id, null);

            var loader = new TimeEntryCollectionLoader(m_context) { UserViewType = EmployeeViewType.CurrentUser, SelectedDates = new List<DateTime> { new DateTime(2024, 3, 5) } };
            var lines = new List<TimeEntryModel>();
            loader.Load(lines);

            Assert.Equal(2, lines.Count);
            TimeEntryModel time = Assert.Single(lines, x => x.Time != null);
            Assert.Equal(myTime.Id, time.ActivityRef.Id);
            Assert.Equal(me.Id, time.Time.ActorId);
            // The assigned activity appears as a line without time, which is how it is told apart
            // from the time line.
            TimeEntryModel phase = Assert.Single(lines, x => x.Time == null);
            Assert.Equal(myHearing.Id, phase.ActivityRef.Id);

            // A kind that gets a sub-kind is no longer a leaf: its activities leave the list, and
            // come back once that sub-kind is deleted.
            ActivityDefinition subHearing = SavedDefinition("AUDI2", hearing);
            // The same list object is reloaded. The single line left proves Load replaces its
            // contents, and the hearing activity is dropped because its kind now has a child.
            loader.Load(lines);
            Assert.Equal(myTime.Id, Assert.Single(lines).ActivityRef.Id);
            Assert.Equal(Status.Success, subHearing.Delete());
            loader.Load(lines);
            Assert.Equal(2, lines.Count);
        }
    }
}
