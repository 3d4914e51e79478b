/*
 * Every test in the class runs against one firm database, opened once by the Firm fixture, which
 * also creates a client with its card and a matter. Hook definitions are saved through the
 * collection models and checked against a fresh load from storage. The web hook test posts to a
 * LocalHttpServer and checks the body and its HMAC-SHA256 signature. The intervenor test listens
 * on the EventBus singleton for the HookEvent raised. The last test reads the activity that
 * opening the matter left behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Events;
using OBVATO.Core.Filter;
using OBVATO.Core.Utils;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// The events' hooks and the web hooks on a new firm database: a hook defined on an event
    /// through the office's screen (EventHookCollectionModel), the ActivityChanges web hook of a
    /// kind of activity posted to a local listener when an activity is saved, and the OpeningMatter
    /// hook of the firm's data run when a matter is opened.
    /// </summary>
    public class EventHookTests : IClassFixture<EventHookTests.Firm>
    {
        /// <summary>
        /// This is a class fixture: xUnit builds it once for the class and disposes it after the
        /// last test. All tests therefore share its database, Context and Matter, and whatever one
        /// test saves stays visible to the others.
        /// </summary>
        public sealed class Firm : IDisposable
        {
            private readonly DatabaseFixture m_db = new DatabaseFixture();

            public Firm()
            {
                Context = NewFirm.Open(m_db);
                PhysicalActor client = NewFirm.NewPerson(Context, "Anne", "Roy");
                // The client card is saved before the matter is built on this client.
                Assert.Equal(Status.Success, BTActor.GetClientBO(client, true).Save());
                Matter = NewFirm.NewMatter(Context, client, NewFirm.NewPerson(Context, "Luc", "Gagnon"));
            }

            public Context Context { get; private set; }
            public Matter Matter { get; private set; }

            public void Dispose()
            {
                // Disposing the fixture disposes the database fixture it owns.
                m_db.Dispose();
            }
        }

        private readonly Firm m_firm;

        public EventHookTests(Firm firm)
        {
            m_firm = firm;
        }

        [Fact]
        public void AHookDefinedOnActivityChangesIsSavedAndReadBack()
        {
            // As the office's screen lists the events' hooks (InfoBureauModel.EventHooks) and saves each.
            EventHookDefCollection hooks = new EventHookDefCollection(m_firm.Context);
            // The existing definitions are loaded first so the new item joins the collection
            // alongside them.
            Assert.Equal(Status.Success, hooks.Load());
            EventHookCollectionItemModel item = new EventHookCollectionItemModel(new EventHookDef(m_firm.Context) { EventName = EventNames.ActivityChanges });
            new EventHookCollectionModel(hooks).Add(item);
            // The web hook fires on creation only; OnModify is left unset.
            item.HookDefinitions.Add(new WebHookDef { Name = "ERP", IsActive = true, Url = "http://127.0.0.1:1/a", SecretKey = "k1", OnCreate = true });
            // Saving the item stores the web hook definition attached to it, as the reload below
            // confirms.
            Assert.Equal(Status.Success, item.Save());

            // The next opening of the screen reads it as it was given; a change of its address is saved.
            Func<EventHookCollectionItemModel> read = () =>
            {
                EventHookDefCollection stored = new EventHookDefCollection(m_firm.Context);
                Assert.Equal(Status.Success, stored.Load());
                return new EventHookCollectionModel(stored).Single(x => x.EventName == EventNames.ActivityChanges);
            };
            EventHookCollectionItemModel again = read();
            WebHookDef web = Assert.IsType<WebHookDef>(Assert.Single(again.HookDefinitions));
            // OnModify comes back false because it was never set.
            Assert.Equal(new object[] { "ERP", true, "k1", true, false }, new object[] { web.Name, web.IsActive, web.SecretKey, web.OnCreate, web.OnModify });
            // The factory turns a stored definition into its runnable hook, a WebHook for a web
            // definition.
            Assert.IsType<WebHook>(Singleton<EventHookFactory>.Instance.Create(web));
            web.Url = "http://127.0.0.1:2/a";
            Assert.Equal(Status.Success, again.Save());
            // Read back after the save, the address is the changed one.
            Assert.Equal("http://127.0.0.1:2/a", ((WebHookDef)read().HookDefinitions.Single()).Url);
        }

        [Fact]
        public void SavingAnActivityPostsItToTheWebHookOfItsKindSigned()
        {
            Context context = m_firm.Context;
            // The listener answers every request with 200 and an empty JSON object, and records
            // each request for the checks below.
            using (LocalHttpServer listener = new LocalHttpServer(x => Tuple.Create(200, "{}")))
            {
                // As the program's starts register it.
                Singleton<WebHookManagerFactory>.Instance.Register(new WebHookManager());
                ActivityDefinitionModel kind = new ActivityDefinitionModel(BTActivityDefinition.GetActivityDefinition("RED", context));
                kind.ActivityChangesHookDef = new WebHookDef { IsActive = true, Url = listener.Url + "activities", SecretKey = "s3cret", OnCreate = true };
                // Saving the kind stores its ActivityChanges hook: active, firing on creation, and
                // pointing at the listener's activities path.
                Assert.Equal(Status.Success, kind.Save());

                ActivityModel activity = new ActivityModel(BTActivity.CreateActivity(m_firm.Matter, context)) { DefinitionId = kind.Id, Description = "Rédaction" };
                // This first save of the activity is a creation, so the hook posts exactly once.
                Assert.Equal(Status.Success, activity.Save());

                LocalHttpServer.Call call = Assert.Single(listener.Calls);
                Assert.Equal(new[] { "POST", "/activities" }, new[] { call.Method, call.Path });
                JObject body = JObject.Parse(call.Body);
                Assert.Equal(EventNames.ActivityChanges, (string)body["eventName"]);
                // The payload names the new activity and its matter; changeStatus is 1 for this
                // creation.
                Assert.Equal(new[] { activity.Id, m_firm.Matter.Id, 1 }, new[] { (int)body["data"]["activityId"], (int)body["data"]["matterId"], (int)body["data"]["changeStatus"] });
                // The signature header must be the Base64 HMAC-SHA256 of the exact body, keyed
                // with the UTF-8 bytes of the hook's secret key. A receiver recomputes it the same
                // way to check the post.
                using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes("s3cret")))
                    Assert.Equal(Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(call.Body))), call.Headers["X-Webhook-Signature"]);
            }
        }

        [Fact]
        public void AnIntervenorAddedToAMatterIsAnnouncedWithItsActor()
        {
            Context context = m_firm.Context;
            List<HookEvent> raised = new List<HookEvent>();
            // From here on every HookEvent published on the bus is collected. The token lets the
            // finally block unsubscribe, so later tests do not add to this list.
            EventSubscriptionToken token = Singleton<EventBus>.Instance.Subscribe<HookEvent>(raised.Add);
            try
            {
                // The matter's screen gives it a client responsible.
                MatterModel model = MatterModel.Create(Singleton<MatterCreator>.Instance.Create(m_firm.Matter.Id, context));
                PhysicalActor responsible = NewFirm.NewPerson(context, "Paul", "Côté");
                IntervenorCollectionItemModel person = new IntervenorCollectionItemModel(new Intervenor(context) { ActorId = responsible.Id });
                model.ReferencePersonCollectionModel.Add(person);
                // The role is looked up by its system id among the roles the collection offers,
                // then given to the newly added person.
                person.RoleId = model.ReferencePersonCollectionModel.Roles.Single(x => x.SystemId == IntervenorRoleSystemIds.ClientResponsible).Id;
                Assert.Equal(Status.Success, model.Save());

                HookEvent changed = Assert.Single(raised);
                Assert.Equal(EventNames.MatterIntervenantChanged, changed.EventName);
                IntervenorHookEventParams parameters = Assert.IsType<IntervenorHookEventParams>(changed.EventParams);
                // One event for the one change: the fixture's matter, the single added actor and
                // no removed actors.
                Assert.Equal(new object[] { m_firm.Matter.Id, new[] { responsible.Id }, 0 }, new object[] { parameters.MatterId, parameters.AddedIntervenorActorIds, parameters.RemovedIntervenorActorIds.Length });
            }
            finally
            {
                Singleton<EventBus>.Instance.Unsubscribe(token);
            }
        }

        [Fact]
        public void OpeningAMatterRunsTheOpeningHookOfTheFirmsData()
        {
            // Data_JEContentieux_Schema_1_25: the opening (kind 1) is logged done, with no assignee.
            ActivityCollection activities = new ActivityCollection(m_firm.Context);
            // Loads only the activities of the fixture's matter, filtered on their matter id.
            Assert.Equal(Status.Success, activities.Load(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId, m_firm.Matter.Id)));
            int kind = BTActivityDefinition.GetActivityDefinition(1, m_firm.Context).Id;
            // Exactly one activity of definition 1 exists on the matter, created when the matter
            // was opened.
            Activity opening = Assert.Single(activities, x => x.DefinitionId == kind);
            Assert.Equal(ActivityStatusIds.Done, opening.ActivityState.SystemId);
            Assert.Empty(opening.Assignees);
        }
    }
}
