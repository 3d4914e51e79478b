/*
 * Checks that a FilterCollection's filters and a sort descriptor become the conditions and the
 * order of a collection load, and what two filters give from ToCriteria on their own. The first
 * test saves five notes, filters them by class id and date range, sorts by date descending and
 * checks the values in order; the other two inspect only the criteria they build and do not touch
 * the database.
 */
using System;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Framework
{
    /// <summary>
    /// A collection's filters turn into the WHERE of its query, its sort descriptor into the ORDER BY.
    /// </summary>
    public class FilterCollectionTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public FilterCollectionTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void TwoFiltersAndASortGiveTheMatchingRowsInOrder()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage, CurrentUserCode = "tester" };

            Save(context, 7, "a", new DateTime(2024, 1, 10));
            Save(context, 7, "b", new DateTime(2024, 3, 5));
            Save(context, 7, "c", new DateTime(2024, 2, 20));
            Save(context, 8, "d", new DateTime(2024, 2, 1));   // another class
            Save(context, 9, "e", new DateTime(2023, 12, 31)); // before the range

            // Class filter: items 7 and 9 are selected and 8 is not, so the class 8 note drops
            // out.
            var filters = new FilterCollection(context);
            var classes = new IntArrayINFilter("Class", "class", BusinessEntity.Note, NoteAttributes.ObjectClassId);
            classes.Add(new FilterItem(7, "7") { IsSelected = true });
            classes.Add(new FilterItem(9, "9") { IsSelected = true });
            classes.Add(new FilterItem(8, "8"));
            filters.Add(classes);
            // Note b falls on Max and is still expected, so the upper bound is inclusive; note e
            // passes the class filter but falls before Min.
            filters.Add(new DateRangeFilter("Date", "date", BusinessEntity.Note, NoteAttributes.Date) { Min = new DateTime(2024, 1, 1), Max = new DateTime(2024, 3, 5) });

            var notes = new NoteCollection(context);
            notes.SortDescriptor = new SortDescriptor { { BusinessEntity.Note, NoteAttributes.Date, SortOrder.Descending } };

            // Notes a, b and c match both filters and come back newest first, which gives b, c, a.
            Assert.Equal(Status.Success, notes.Load(filters.ToCriteria()));
            Assert.Equal(new[] { "b", "c", "a" }, notes.Select(x => x.Value).ToArray());
        }

        [Fact]
        public void TheProvisionFilterYesKeepsTheAccountsWithAProvision()
        {
            var provision = new AccountAgingProvisionFilter("Provision", "bad_dept", null);
            // Item id 0 is the Yes choice; selecting it is expected to give one criterion whose
            // operator is NotEqual.
            provision.Items.First(x => x.Id == 0).IsSelected = true; // Yes
            // ToCriteria returns the base type, so it is cast to Criteria and the first item of
            // its single entry to Criterion; a different shape makes the casts fail the test.
            Criterion criterion = (Criterion)((Criteria)provision.ToCriteria()).Criterions.Single().Item1;
            Assert.Equal(Criterion.Operators.NotEqual, criterion.Operator);
        }

        [Fact]
        public void AnOverlapFilterWithNothingSelectedAddsNoCondition()
        {
            // The items have matches but none is selected, so the filter is expected to give null
            // rather than an empty condition.
            var assignees = new IntArrayOVERLAPFilter("Assignees", "assignees", IndexedDataEntity.Matter, IndexedMatterAttributes.AssigneeIds);
            assignees.Add(new FilterItem(1, "1") { HasMatches = true });
            assignees.Add(new FilterItem(2, "2") { HasMatches = true });
            Assert.Null(assignees.ToCriteria());
        }

        /// <summary>
        /// Every note is attached to object 1 of its class; only the class, date and value vary.
        /// </summary>
        private static void Save(Context context, int classId, string value, DateTime date)
        {
            Assert.Equal(Status.Success, new Note(context) { ObjectClassId = classId, ObjectId = 1, Date = date, Value = value }.Save());
        }
    }
}
