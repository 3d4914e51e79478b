/*
 * Checks that one transfer request holding two from-to pairs moves each activity's assignee to the
 * target of its own pair. The test opens a new firm, saves a client and a matter, and creates two
 * activities through the activity card, each assigned to a different actor. It then runs
 * BTActivity.TransferAssignees on both ids and reads each activity again by id to compare its
 * assignees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.BusinessTools
{
    /// <summary>
    /// The assignees of a matter's activities handed over to others in one request
    /// (BTActivity.TransferAssignees), the activities assigned as the activity card saves them.
    /// </summary>
    public class AssigneeTransferTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public AssigneeTransferTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AssigneesTransferredTogetherEachGoToTheTargetOfTheirOwnPair()
        {
            Context context = NewFirm.Open(m_db);
            PhysicalActor person = NewFirm.NewPerson(context, "Marie", "Roy");
            // The person is saved as a client before the matter is made for it.
            Assert.Equal(Status.Success, BTActor.GetClientBO(person, true).Save());
            Matter matter = NewFirm.NewMatter(context, person, NewFirm.NewPerson(context, "Luc", "Gagnon"));
            int anne = NewFirm.NewPerson(context, "Anne", "Côté").Id, paul = NewFirm.NewPerson(context, "Paul", "Roy").Id;
            int lise = NewFirm.NewPerson(context, "Lise", "Ouellet").Id, marc = NewFirm.NewPerson(context, "Marc", "Girard").Id;
            // Each activity starts with exactly one assignee, the source of one of the pairs.
            int first = NewAssignedActivity(context, matter, anne), second = NewAssignedActivity(context, matter, paul);

            // Anne's work goes to Lise and Paul's to Marc, in one transfer.
            TransferAssigneesOperation operation = new TransferAssigneesOperation
            {
                AssigneesToTransfer = new List<Tuple<int, int>> { Tuple.Create(anne, lise), Tuple.Create(paul, marc) },
                AssigneesToRemove = new int[0], AssigneeToNoRecipientActivity = new int[0], NewAssigneeToAllActivities = new int[0]
            };
            // The other lists are empty arrays rather than null, so nothing is removed and no one
            // is added to every activity; the call must report success for both ids.
            Assert.True(BTActivity.TransferAssignees(new[] { first, second }, operation, context));
            // Each list must hold only its own pair's target, with the source gone; the activity
            // is built again from its id rather than reused from memory.
            Assert.Equal(new[] { lise }, Singleton<ActivityCreator>.Instance.Create(first, context).Assignees.Select(x => x.ActorId));
            Assert.Equal(new[] { marc }, Singleton<ActivityCreator>.Instance.Create(second, context).Assignees.Select(x => x.ActorId));
        }

        /// <summary>
        /// An activity of the matter assigned to the actor, as the activity card saves it.
        /// </summary>
        private static int NewAssignedActivity(Context context, Matter matter, int actorId)
        {
            // The activity starts from the matter, as the program creates it, and takes a
            // definition looked up by its code in the new firm.
            Activity activity = BTActivity.CreateActivity(matter, context);
            activity.Definition = BTActivityDefinition.GetActivityDefinition("CORR", context);
            activity.Description = "Lettre";
            activity.StartTime = DateTime.Today.AddHours(9);
            // Start and end are the same moment, today at 9:00, so the activity has no length.
            activity.EndTime = activity.StartTime;
            ActivityModel card = new ActivityModel(activity);
            // The assignee goes in through the card's collection item, so the card's own save is
            // what writes it.
            card.Assignees.Add(new ActivityAssigneeCollectionItemModel(new ActivityAssignee(context) { ActorId = actorId }));
            Assert.Equal(Status.Success, card.Save());
            return activity.Id;
        }
    }
}
