/*
 * Tests that drive an intake form's draft through MatterFormWizardModel and read back what it
 * saved. Each test builds a form with FormItem rows placed by FormItemLink records, then calls the
 * wizard in a fixed order: ExecuteNext makes the draft matter, SaveFormDraft stores it, and
 * SubmitMatterForm, where used, comes after that. A second wizard built from only the matter id
 * reopens the saved draft, so checks on it show what was stored rather than what the first wizard
 * holds. The report RpMatterFormMandate and the BTFormData helpers are then checked on the matters
 * these steps produce.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// An intake form's draft (MatterFormWizardModel): a form matter whose requester is the person
    /// who fills the form in.
    /// </summary>
    public class IntakeFormDraftTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Shared database from the class fixture, used only by the first test; every later test
        /// makes its own DatabaseFixture and disposes it at the end of its using block.
        /// </summary>
        private readonly DatabaseFixture m_db;

        public IntakeFormDraftTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void ADraftIsSavedWithItsRequesterAndReadBack()
        {
            // NewFirm.Open gives a context on the fixture's database, and NewPerson saves a person
            // in it, here the one who fills in the form.
            Context context = NewFirm.Open(m_db);
            PhysicalActor requester = NewFirm.NewPerson(context, "Julie", "Côté");
            Form form = new Form(context) { Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("form_name", new Dictionary<string, string> { { "fr", "Demande" }, { "en", "Request" } }, context) };
            Assert.Equal(Status.Success, form.Save());
            // A section of the form with one question under it.
            FormItem section = new FormItem(context) { Name = "Section", ItemType = FormItemTypes.Section }, question = new FormItem(context) { Name = "Nom", ItemType = FormItemTypes.Text };
            Assert.Equal(Status.Success, section.Save());
            Assert.Equal(Status.Success, question.Save());
            // The section's link has no ParentId, so it sits at the top of the form; its Id is
            // needed below as the question link's parent.
            FormItemLink sectionLink = new FormItemLink(context) { FormId = form.Id, FormItemId = section.Id, Rank = 1 };
            Assert.Equal(Status.Success, sectionLink.Save());
            // ParentId takes the section's link id, not its FormItem id, so the nesting is kept on
            // the links of this one form.
            Assert.Equal(Status.Success, new FormItemLink(context) { FormId = form.Id, FormItemId = question.Id, ParentId = sectionLink.Id, Rank = 1 }.Save());

            // The first step makes the draft matter, the requester given as the form's requester.
            ClassificationItem draftType = BTMatter.GetMatterTypeFromSystemId(MatterTypeSystemIds.FormDraft, context, true);
            // Passing null for the matter id with a draft type and a requester id starts a new
            // draft; FormId must be set before ExecuteNext so the first step knows which form to
            // build.
            MatterFormWizardModel wizard = new MatterFormWizardModel(context, context, null, draftType, requester.Id) { FormId = form.Id };
            Assert.True(wizard.ExecuteNext());
            // GetErrorMsg is passed as the assertion message so a failed save shows the wizard's
            // own error text.
            Assert.True(wizard.SaveFormDraft(), wizard.GetErrorMsg());

            // The three-argument constructor reopens the saved matter; LoadFormDraft must run
            // before FormId and MatterForms are read, since the assertions below depend on it.
            MatterFormWizardModel reread = new MatterFormWizardModel(context, context, wizard.MatterModel.Id);
            reread.LoadFormDraft();
            Assert.Equal(form.Id, reread.FormId);
            // Applicant.ActorId is checked against the person given to the first wizard, showing
            // that the requester passed to the constructor was stored as the matter's applicant.
            Assert.Equal(requester.Id, reread.MatterModel.Applicant.ActorId);
            // The question is answered once, under the section's answer.
            MatterFormItemLinkCollectionItemModel sectionAnswer = Assert.Single(Assert.Single(reread.MatterForms).Items);
            // The nested Assert.Single calls require one form on the matter, one top-level answer
            // (the section's) and one child answer, the question's.
            Assert.Equal(question.Id, Assert.Single(sectionAnswer.Childrens).FormItemLink.FormItemId);
        }

        [Fact]
        public void AnApproverChosenForAReopenedDraftWithNoneIsAddedToIt()
        {
            using (DatabaseFixture db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                PhysicalActor requester = NewFirm.NewPerson(context, "Julie", "Côté"), approver = NewFirm.NewPerson(context, "Paul", "Roy");
                Form form = new Form(context) { Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("form_name", new Dictionary<string, string> { { "fr", "Demande" }, { "en", "Request" } }, context) };
                Assert.Equal(Status.Success, form.Save());
                MatterFormWizardModel wizard = new MatterFormWizardModel(context, context, null, BTMatter.GetMatterTypeFromSystemId(MatterTypeSystemIds.FormDraft, context, true), requester.Id) { FormId = form.Id };
                Assert.True(wizard.ExecuteNext());
                Assert.True(wizard.SaveFormDraft(), wizard.GetErrorMsg());

                MatterFormWizardModel reopened = new MatterFormWizardModel(context, context, wizard.MatterModel.Id);
                Assert.True(reopened.ChangeApprovingActor(approver.Id), reopened.GetErrorMsg());
                // A third wizard reads the matter again, so the check covers the stored approver
                // and not only the reopened wizard's copy.
                Assert.Equal(approver.Id, new MatterFormWizardModel(context, context, wizard.MatterModel.Id).MatterModel.Approving.ActorId);
            }
        }

        [Fact]
        public void TheFormsReportPutsEachAnswerUnderItsOwnSections()
        {
            using (DatabaseFixture db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                Form form = new Form(context) { Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("form_name", new Dictionary<string, string> { { "fr", "Demande" }, { "en", "Request" } }, context) };
                Assert.Equal(Status.Success, form.Save());
                // Section "Client" holding section "Adresse" (with "Rue"), then "Nom" after it.
                List<int> links = new List<int>();
                // Parent is a one-based index into links, the list of link ids saved so far, and 0
                // means a top-level item.
                foreach (var x in new[] { new { Name = "Client", Type = FormItemTypes.Section, Parent = 0 }, new { Name = "Adresse", Type = FormItemTypes.Section, Parent = 1 }, new { Name = "Rue", Type = FormItemTypes.Text, Parent = 2 }, new { Name = "Nom", Type = FormItemTypes.Text, Parent = 1 } })
                {
                    FormItem item = new FormItem(context) { Name = x.Name, ItemType = x.Type, Label = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("form_item", new Dictionary<string, string> { { "fr", x.Name }, { "en", x.Name } }, context) };
                    Assert.Equal(Status.Success, item.Save());
                    // Traced: Client gets Rank 1 and no parent; Adresse, Parent 1, takes links[0],
                    // Client's link; Rue, Parent 2, takes links[1], Adresse's link; Nom, Parent 1,
                    // goes back under Client with Rank 4.
                    FormItemLink link = new FormItemLink(context) { FormId = form.Id, FormItemId = item.Id, Rank = links.Count + 1, ParentId = x.Parent > 0 ? links[x.Parent - 1] : (int?)null };
                    Assert.Equal(Status.Success, link.Save());
                    links.Add(link.Id);
                }
                ClassificationItem draftType = BTMatter.GetMatterTypeFromSystemId(MatterTypeSystemIds.FormDraft, context, true);
                MatterFormWizardModel wizard = new MatterFormWizardModel(context, context, null, draftType, NewFirm.NewPerson(context, "Julie", "Côté").Id) { FormId = form.Id };
                Assert.True(wizard.ExecuteNext());
                Assert.True(wizard.SaveFormDraft(), wizard.GetErrorMsg());
                // Submission follows the saved draft; the report below is built on the submitted
                // matter.
                Assert.True(wizard.SubmitMatterForm(), wizard.GetErrorMsg());

                var answers = new OBVATO.Reporting.RpMatterFormMandate(wizard.MatterModel.Id, context).Answers;
                // Each answer reads as question, outer section and inner section: Rue sits two
                // levels down, while Nom sits directly under Client and so has an empty second
                // section. The answers come in the order of their links' ranks.
                Assert.Equal(new[] { "Rue|Client|Adresse", "Nom|Client|" }, answers.Select(x => x.Question + "|" + x.FirstSection + "|" + x.SecondSection));
            }
        }

        [Fact]
        public void TheFormsReportIsBuiltForAMatterWhoseLawyerWasDeleted()
        {
            using (DatabaseFixture db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                PhysicalActor lawyer = NewFirm.NewPerson(context, "Paul", "Roy");
                Matter matter = NewFirm.NewMatter(context, NewFirm.NewPerson(context, "Julie", "Côté"), lawyer);
                // The lawyer is deleted after the matter is made, so the report has to be built
                // for a matter whose lawyer person no longer exists.
                Assert.Equal(Status.Success, BTActor.DeleteActor(lawyer, context));
                // Building the report must not fail, and its assignee name comes back null.
                Assert.Null(new OBVATO.Reporting.RpMatterFormMandate(matter.Id, context).JurisMandatAssigneeName);
            }
        }

        [Fact]
        public void ASubmittedFormDescribesItsMatterByTheFormsTemplate()
        {
            using (DatabaseFixture db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                PhysicalActor requester = NewFirm.NewPerson(context, "Julie", "Côté");
                // A template with no token is the description itself.
                Form form = new Form(context) { MatterDescription = "Demande d'aide", Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("form_name", new Dictionary<string, string> { { "fr", "Demande" }, { "en", "Request" } }, context) };
                Assert.Equal(Status.Success, form.Save());

                ClassificationItem draftType = BTMatter.GetMatterTypeFromSystemId(MatterTypeSystemIds.FormDraft, context, true);
                MatterFormWizardModel wizard = new MatterFormWizardModel(context, context, null, draftType, requester.Id) { FormId = form.Id };
                Assert.True(wizard.ExecuteNext());
                Assert.True(wizard.SaveFormDraft(), wizard.GetErrorMsg());
                // The draft is saved before it is submitted, as in the other tests.
                Assert.True(wizard.SubmitMatterForm(), wizard.GetErrorMsg());
                // Once the form is submitted, the matter's description is the form's
                // MatterDescription, which here holds no token.
                Assert.Equal("Demande d'aide", wizard.MatterModel.Description);

                // The text after the last token is kept.
                Matter matter = wizard.MatterModel.GetMatter();
                // Only the in-memory form is changed and nothing is saved; FormatMatterDescription
                // below reads it from this same matter object.
                matter.MatterForms.First().Form.MatterDescription = "[form:Nom] à rappeler";
                // The form has no items, so the token gives no text, and the result keeps only the
                // text after it, leading space included.
                Assert.Equal(" à rappeler", BTFormData.FormatMatterDescription(matter, false));
            }
        }

        [Fact]
        public void AnAnsweredSlotStillOpenKeepsItsAnswerAtTheClassificationStep()
        {
            using (DatabaseFixture db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                Form form = new Form(context) { Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("form_name", new Dictionary<string, string> { { "fr", "Demande" }, { "en", "Request" } }, context) };
                Assert.Equal(Status.Success, form.Save());
                FormItem slot = new FormItem(context) { Name = "Rendez-vous", ItemType = FormItemTypes.Appointment };
                Assert.Equal(Status.Success, slot.Save());
                Assert.Equal(Status.Success, new FormItemLink(context) { FormId = form.Id, FormItemId = slot.Id, Rank = 1 }.Save());
                MatterFormWizardModel wizard = new MatterFormWizardModel(context, context, null, BTMatter.GetMatterTypeFromSystemId(MatterTypeSystemIds.FormDraft, context, true), NewFirm.NewPerson(context, "Julie", "Côté").Id) { FormId = form.Id };
                Assert.True(wizard.ExecuteNext());

                // Two slots offered, the second one open (its chrono started now) and chosen.
                Activity[] slots = new Activity[2];
                // Two activities on the draft matter, both dated tomorrow, are the slots on offer
                // for the appointment item.
                for (int i = 0; i < 2; i++)
                    Assert.Equal(Status.Success, (slots[i] = new Activity(context) { Matter = wizard.MatterModel.GetMatter(), Definition = BTActivityDefinition.GetActivityDefinition("CORR", context), StartTime = System.DateTime.Today.AddDays(1) }).Save());
                // An active chrono whose LastActivation is now is what marks the second slot as
                // open.
                Assert.Equal(Status.Success, new ActivityChrono(context) { ActivityId = slots[1].Id, Active = true, LastActivation = System.DateTime.Now }.Save());
                // There is a single appointment item, so the wizard lists exactly one appointment
                // answer; its Answer holds the chosen activity id as text.
                MatterFormItemLinkCollectionItemModel answer = Assert.Single(wizard.AppointmentAnswers);
                answer.Answer = slots[1].Id.ToString();

                Assert.True(wizard.ExecuteNext());
                // After the classification step the answer still holds the open slot's id.
                Assert.Equal(slots[1].Id.ToString(), answer.Answer);
            }
        }

        [Fact]
        public void AFormPersonGetsTheRoleItsLinkNames()
        {
            using (DatabaseFixture db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                // The role used is the first item of the intervenor role classification's
                // recursive list.
                ClassificationItem role = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole, false).Items.GetRecursiveList().First();
                FormFieldData data = new FormFieldData();
                // Link carries the role's French label rather than an id, and GetIntervenor is
                // expected to turn that text back into the classification item.
                data.Actors.Add(new FormActorData { Link = role.Value["fr"], FirstName = "Marc", LastName = "Roy" });
                // The second build finds the person already set on the form entry.
                Assert.Equal(role.Id, Assert.Single(BTFormData.GetIntervenor(data, new Matter(context))).Role.Id);
                // GetIntervenor is called a second time on a new Matter; Role?.Id makes a missing
                // role fail the equality check instead of throwing.
                Assert.Equal(role.Id, Assert.Single(BTFormData.GetIntervenor(data, new Matter(context))).Role?.Id);
            }
        }
    }
}
