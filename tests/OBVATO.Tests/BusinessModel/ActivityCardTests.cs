/*
 * Builds a client with its client card, a matter and a CORR activity, then saves the activity
 * through ActivityModel twice. The first save has its state cleared; the second has the state put
 * back. The first save must return InvalidObject with the empty-status message, and the same card
 * must then save once the original state is restored.
 */
using System;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// The activity card (ActivityModel) saves an activity only when its checks pass.
    /// </summary>
    public class ActivityCardTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public ActivityCardTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AnActivityWhoseStateIsClearedIsRefused()
        {
            Context context = NewFirm.Open(m_db);
            PhysicalActor person = NewFirm.NewPerson(context, "Marie", "Roy");
            // The client card is saved before the matter is created from this person.
            Assert.Equal(Status.Success, BTActor.GetClientBO(person, true).Save());
            Matter matter = NewFirm.NewMatter(context, person, NewFirm.NewPerson(context, "Luc", "Gagnon"));
            Activity activity = BTActivity.CreateActivity(matter, context);
            activity.Definition = BTActivityDefinition.GetActivityDefinition("CORR", context);
            activity.Description = "Lettre";
            activity.StartTime = DateTime.Today.AddHours(9);
            // The end time equals the start time, a zero-length activity, and the final successful
            // save shows this is accepted.
            activity.EndTime = activity.StartTime;
            ActivityModel card = new ActivityModel(activity);
            // The state is kept so the same card can be saved again after the refused attempt.
            int? state = card.ActivityStateId;

            card.ActivityStateId = null;
            Assert.Equal(Status.InvalidObject, card.Save());
            Assert.Contains(ModelStrings.ErrorEmptyStatus, card.GetErrorMsg());
            card.ActivityStateId = state;
            Assert.Equal(Status.Success, card.Save());
        }
    }
}
