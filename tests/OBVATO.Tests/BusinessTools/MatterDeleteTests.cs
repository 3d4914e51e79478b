using System;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.BusinessTools
{
    /// <summary>
    /// A matter with no entries (its opening activity removed) is deleted after the matter list's check, and a closed one is
    /// purged (hard delete); both checks look for a matter renewed from it.
    /// </summary>
    public class MatterDeleteTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public MatterDeleteTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AMatterWithNoEntriesIsDeletedAndAClosedOneHardDeleted()
        {
            Context context = NewFirm.Open(m_db);
            PhysicalActor client = NewFirm.NewPerson(context, "Marie", "Roy");
            Assert.Equal(Status.Success, BTActor.GetClientBO(client, true).Save());
            PhysicalActor lawyer = NewFirm.NewPerson(context, "Luc", "Gagnon");

            Matter matter = NewFirm.NewMatter(context, client, lawyer);
            // Its opening activity (the data's OpeningMatter hook) is removed from its activities first.
            ActivityCollection activities = new ActivityCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId, matter.Id, Criterion.Operators.Equal));
            activities.Load(criteria);
            Assert.Equal(Status.Success, Assert.Single(activities).Delete());
            string reason;
            Assert.True(BTMatter.CanDeleteMatter(matter.Id, context, out reason), reason);
            Assert.Equal(Status.Success, BTMatter.DeleteMatter(matter.Id, context));

            Matter closed = NewFirm.NewMatter(context, client, lawyer);
            // Done (its state on the matter card), then closed.
            closed.MatterStateClassificationId = BTClassification.GetClassification(context, ClassificationSystemIds.MatterStatus, 2).Id;
            Assert.Equal(Status.Success, closed.Save());
            Assert.Equal(Status.Success, new MatterClosingModel(closed) { ClosingDate = DateTime.Today }.Save());
            Assert.True(BTHardDeleteMatter.CanHardDeleteMatter(closed, out reason), reason);
            Assert.Equal(Status.Success, BTHardDeleteMatter.HardDeleteMatter(closed));
        }
    }
}
