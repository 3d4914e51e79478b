/*
 * Drives a two-step wizard that builds a mailto link for emailing the contacts of a matter or of a
 * chosen set of actors. One constructor wraps a matter, the other keeps actor ids, and that choice
 * decides where the available recipients, the subject and the merged body come from. Available
 * recipients are built lazily, one item per actor email, with flags for notification, employee and
 * intervenor. The caller fills Recipients, RecipientsCC and SelectedJDocument, and leaving the
 * second step calls GenerateMailToContent, which assembles addresses, cc, subject and a plain-text
 * body merged from the email template. ValriRioEmailRecipientCollectionItemModel is the row type
 * for one actor and email pair.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Pdf;
using OBVATO.Utilities.Extensions;


namespace OBVATO.Business.Model
{
    public class SendValriRioEmailWizardModel : WizardBaseModel
    {
        /// <summary>
        /// Filled on the first read of AvailableRecipients and kept afterwards, so later changes to
        /// the matter or actors are not picked up.
        /// </summary>
        IEnumerable<ValriRioEmailRecipientCollectionItemModel> m_AvailableRecipients;
        List<ValriRioEmailRecipientCollectionItemModel> m_Recipients;
        List<ValriRioEmailRecipientCollectionItemModel> m_RecipientsCC;
        ContentBase m_SelectedJDocument;
        /// <summary>
        /// Written only by GenerateMailToContent, so it stays null until the wizard advances from
        /// the second step.
        /// </summary>
        string m_MailToContent;

        protected Context m_Context;
        /// <summary>
        /// Set only by the matter constructor; it stays null in actor-ids mode, which several
        /// methods use to tell the two modes apart.
        /// </summary>
        MatterModel m_MatterModel;
       
        /// <summary>
        /// Set only by the actor-ids constructor; it stays null in matter mode.
        /// </summary>
        int[] m_ActorIds;

        /// <summary>
        /// Loads the matter right away through MatterCreator and wraps it in a MatterModel.
        /// </summary>
        public SendValriRioEmailWizardModel(Context context, int matterId)
        {
            Debug.Assert(context != null, "Context cannot be null");
            this.m_Context = context;
            this.m_MatterModel = new MatterModel(OBVATO.Utilities.Singleton<MatterCreator>.Instance.Create(matterId, context));
        }

        public SendValriRioEmailWizardModel(Context context, int[] actorIds)
        {
            Debug.Assert(context != null, "Context cannot be null");
            this.m_ActorIds = actorIds;
            this.m_Context = context;
        }

        public bool ExecuteFirstStep()
        {          
            return true;
        }

        public bool ExecuteSecondStep()
        {
            this.GenerateMailToContent();
            return true;
        }

        /// <summary>
        /// Runs the current step's work before moving on: index 0 does nothing extra, index 1
        /// builds the mailto link, and any other index just advances. base.ExecuteNext is called
        /// only when the step reports success.
        /// </summary>
        public override bool ExecuteNext()
        {
            var canGoToNextStep = true;

            switch (CurrentStepIndex)
            {
                case 0:
                    canGoToNextStep = ExecuteFirstStep();
                    break;
                case 1:
                    canGoToNextStep = ExecuteSecondStep();
                    break;
                   
            }

            if (canGoToNextStep)
                base.ExecuteNext();

            return canGoToNextStep;
        }


        public override bool CanExecuteNext()
        {
            return true;
        }

        public override bool CanExecutePrevious()
        {
           return false;
        }


        /// <summary>
        /// Does no work; the result depends only on the step index, true at index 0 and false at
        /// any later step.
        /// </summary>
        public override bool ExecuteFinish()
        {
            if (this.CurrentStepIndex == 0)
            {
                return true;
            }
            else
                return false;

        }

        public override bool CanExecuteFinish()
        {
            return this.CurrentStepIndex > 0;
        }

        /// <summary>
        /// Adds to the base rules that navigation may go back or stay but never forward; at step 1,
        /// indexes 0 and 1 pass and 2 does not.
        /// </summary>
        public override bool CanNavigateTo(int stepIndex)
        {
            return base.CanNavigateTo(stepIndex) && !(stepIndex > this.CurrentStepIndex);
        }


        public string GetErrorMsg(int errorLevel = 0)
        {
            string errorMsg = string.Empty;
           
            return errorMsg;
        }


        public IEnumerable<ValriRioEmailRecipientCollectionItemModel> AvailableRecipients
        {
            get
            {
                if (m_AvailableRecipients == null)
                    m_AvailableRecipients = GetAvailableRecipients();

                return m_AvailableRecipients;
            }
        }

        public List<ValriRioEmailRecipientCollectionItemModel> Recipients
        {
            get
            {
                if (m_Recipients == null)
                    m_Recipients = new List<ValriRioEmailRecipientCollectionItemModel>();

                return m_Recipients;
            }
        }

        public List<ValriRioEmailRecipientCollectionItemModel> RecipientsCC
        {
            get
            {
                if (m_RecipientsCC == null)
                    m_RecipientsCC = new List<ValriRioEmailRecipientCollectionItemModel>();

                return m_RecipientsCC;
            }
        }

        public ContentBase SelectedJDocument
        {
            get { return m_SelectedJDocument; }
            set {
                if (m_SelectedJDocument != value)
                {
                    m_SelectedJDocument = value;                  
                } 
            }
        }

        public string MailToContent
        {
            get {
               return m_MailToContent; 
            }
        }

        /// <summary>
        /// Null in actor-ids mode; GetAvailableRecipients relies on this to choose matter mode.
        /// </summary>
        public int? MatterId
        {
            get
            {
                return this.m_MatterModel == null ? (int?)null : (this.m_MatterModel.GetData() as Matter).Id;
            }
        }

        public int[] ActorIds
        {
            get {
                return this.m_ActorIds;
            }
        }

        public Context Context
        {
            get { return m_Context; }
        }


        /// <summary>
        /// Merges the template's subject with matter fields and the first actor's fields. Without a
        /// ContentEmail or with an empty subject, it falls back to GetObject for a matter, or to
        /// empty text in actor mode.
        /// </summary>
        public string MailSubject
        {
            get {
                if (this.m_MatterModel == null && this.m_ActorIds == null)
                    return string.Empty;

                var contentEmail = this.SelectedJDocument as ContentEmail;
                if (contentEmail == null || string.IsNullOrEmpty(contentEmail.Subject))
                {
                    if (this.m_MatterModel == null)
                        return string.Empty;

                    return GetObject(this.m_MatterModel.GetData() as Matter);
                }

                // Matter values are forced first and the first actor's values after, so FusionText
                // sees both; only the first id in ActorIds feeds the fields.
                var fieldLoader = new FieldLoader90(this.Context);
                if (this.m_MatterModel != null)
                    fieldLoader.ForceValues(this.m_MatterModel.GetMatter());

                if(this.ActorIds != null && this.ActorIds.Any())
                {
                    Actor actor = OBVATO.Utilities.Singleton<ActorCreator>.Instance.Create(this.ActorIds.First(), this.Context);
                    if(actor != null)
                        fieldLoader.ForceValues(actor);
                }

                var pdfGenerator = new ValriRioPdfGenerator(fieldLoader, this.Context);
                return pdfGenerator.FusionText(contentEmail.Subject);
            }
        }

        protected override void InitializeSteps()
        {
            this.Steps.Add(new WizardStepModel("Destinataire"));
            this.Steps.Add(new WizardStepModel("Sélection des documents"));
        }

        /// <summary>
        /// Searches the matter's actor links by matter id and emits items only for actors with at
        /// least one email. For a lawyer with no notification email, the first email becomes a
        /// notification item and is skipped by the loop below. Example: a lawyer with emails A and
        /// B, neither of notification type, gives A as a notification item and B as a plain one.
        /// </summary>
        IEnumerable<ValriRioEmailRecipientCollectionItemModel> GetAvailableRecipientsByMatter()
        {
            var results = new List<ValriRioEmailRecipientCollectionItemModel>();
            var matter = this.m_MatterModel.GetData() as Matter;
            var actorMatters = OBVATO.Core.BusinessTools.BTMatterActor.SearchMatterActor(matter.Context, null,null,
                null,
                new Criterion(null, ActorMatterReportAttributes.MatterId, matter.Id, Criterion.Operators.OP_EQUAL));

            if (actorMatters != null)
            {
                foreach (var actorMatter in actorMatters)
                {
                    if (actorMatter.Actor.Emails.Any())
                    {
                        var lastIndex = 0;              

                        var actorLawyer = actorMatter.Actor.Properties.FirstOrDefault(x => x.Definition.SystemId == OBVATO.Classes.ActorPropIds.Lawyer);

                        //Prendre le premier courriel principal
                        if (actorLawyer != null && actorLawyer.BoolValue.GetValueOrDefault() )
                        {
                            if(!actorMatter.Actor.Emails.Any(x => x.Type.SystemId == PhysicalActorEmailSystemIds.Notification))
                            {
                                // Employees holding a reference-person intervenor role on this
                                // matter are shown as non-employees.
                                var item = new ValriRioEmailRecipientCollectionItemModel(actorMatter.Actor, actorMatter.Actor.Emails.First(), true, actorMatter.Relations);
                                //Ajouter les informations sur l'intervenant
                                if (item.IsEmployee && matter.Intervenors.Any(x => x.ActorId == actorMatter.ActorId && Core.BusinessTools.BTIntervenor.IsIntervenorReferencePersonRole(x.Role, matter.MatterTypeSystemId)))
                                    item.IsEmployee = false;

                                // An actor counts as an intervenor when listed directly or when
                                // related to any intervenor.
                                if (matter.Intervenors.Any(x => x.ActorId == actorMatter.ActorId || x.Relations.Any(y => y.RelatedToId == actorMatter.ActorId)))
                                {
                                    item.IsIntervenor = true;
                                }

                                results.Add(item);
                                lastIndex = 1;
                            }

                        }

                        // Skip(lastIndex) avoids listing the lawyer's first email twice; each
                        // remaining email is a notification item only if its own type is.
                        foreach (var actorEmail in actorMatter.Actor.Emails.Skip(lastIndex))
                        {  
                            var item = new ValriRioEmailRecipientCollectionItemModel(actorMatter.Actor, actorEmail, actorEmail.Type.SystemId == PhysicalActorEmailSystemIds.Notification, actorMatter.Relations);

                            if (item.IsEmployee && matter.Intervenors.Any(x => x.ActorId == actorMatter.ActorId && Core.BusinessTools.BTIntervenor.IsIntervenorReferencePersonRole(x.Role, matter.MatterTypeSystemId)))
                                item.IsEmployee = false;

                            if (matter.Intervenors.Any(x => x.ActorId == actorMatter.ActorId || x.Relations.Any(y => y.RelatedToId == actorMatter.ActorId)))
                            {
                                item.IsIntervenor = true;
                            }

                            results.Add(item);
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Matter mode is checked first, then actor ids; with neither, the list is empty.
        /// </summary>
        IEnumerable<ValriRioEmailRecipientCollectionItemModel> GetAvailableRecipients()
        {
            if (MatterId.HasValue)
            {
                return GetAvailableRecipientsByMatter();
            }
            else if (this.ActorIds.Count() > 0)
            {
                return GetAvailableRecipientsByActorIds();
            }
            else
                return new List<ValriRioEmailRecipientCollectionItemModel>();
        }
        /// <summary>
        /// Loads every actor in ActorIds with one IN query and applies the same lawyer first-email
        /// rule as matter mode, but passes no status and makes no employee or intervenor
        /// adjustments.
        /// </summary>
        IEnumerable<ValriRioEmailRecipientCollectionItemModel> GetAvailableRecipientsByActorIds()
        {
            var results = new List<ValriRioEmailRecipientCollectionItemModel>();
            var actors = new ActorCollection(this.Context);
            actors.Load((ICriteria)new Criterion(BusinessEntity.ACTOR, StandardAttributes.Id, ActorIds, Criterion.Operators.OP_IN), 0U, 0U);

            foreach (Actor actor in actors)
            {
                if (actor.Emails.Any())
                {
                    var lastIndex = 0;                    

                    var actorLawyer = actor.Properties.FirstOrDefault(x => x.Definition.SystemId == OBVATO.Classes.ActorPropIds.Lawyer);

                    //Prendre le premier courriel principal
                    if (actorLawyer != null && actorLawyer.BoolValue.GetValueOrDefault())
                    {
                        if (!actor.Emails.Any(x => x.Type.SystemId == PhysicalActorEmailSystemIds.Notification))
                        {
                            var item = new ValriRioEmailRecipientCollectionItemModel(actor, actor.Emails.First(), true, null);
                            results.Add(item);
                            lastIndex = 1;
                        }

                    }

                    foreach (var actorEmail in actor.Emails.Skip(lastIndex))
                    {
                        var item = new ValriRioEmailRecipientCollectionItemModel(actor, actorEmail, actorEmail.Type.SystemId == PhysicalActorEmailSystemIds.Notification, null);
                        results.Add(item);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Example: recipients a@x and b@y, one cc c@z and a matter subject S give
        /// "mailto:a@x;b@y?cc=" plus escaped "c@z;", then "&amp;subject=" plus escaped S, then
        /// "&amp;body=" plus the escaped body. Recipient addresses are joined as they are, while
        /// cc, subject and body go through Uri.EscapeDataString.
        /// </summary>
        private void GenerateMailToContent()
        {
            m_MailToContent = string.Empty;
            m_MailToContent += "mailto:";

            foreach (var recipient in this.Recipients)
            {
                m_MailToContent += recipient.SpecificEmail + ";";
            }

            //remove the last character
            if (this.Recipients.Any())
                m_MailToContent = m_MailToContent.Substring(0, m_MailToContent.Length - 1);

            m_MailToContent += "?";

            if (RecipientsCC.Any())
            {
                string ccContent = "";
                foreach (var recipientCC in RecipientsCC)
                    ccContent += recipientCC.SpecificEmail + ";";

                m_MailToContent += "cc=" + Uri.EscapeDataString(ccContent) + "&";
            }

            // A subject is added only in matter mode; actor-only mails carry none even when the
            // template has a subject.
            if (m_MatterModel != null && !string.IsNullOrEmpty(this.MailSubject))
            {
                m_MailToContent += "subject=" + Uri.EscapeDataString(this.MailSubject)+ "&";
            }

            m_MailToContent += "body=" + Uri.EscapeDataString(this.GetBodyContent()); 
        }


        /// <summary>
        /// Builds "number / client-or-supplier name / description / court label : court number",
        /// leaving out the description and court parts when they are empty. Example: number 123,
        /// client Acme, no description, court number 500 gives "123 / Acme / &lt;label&gt; : 500";
        /// with no client or supplier the name is simply absent.
        /// </summary>
        public static string GetObject(Matter matter)
        {
            string model = "";

            model += matter.Number + " / ";
            Intervenor intervenor = OBVATO.Core.BusinessTools.BTIntervenor.GetClientOrSupplier(matter);
            if (intervenor != null)
            {
                model += intervenor.Actor.DisplayName;
            }

            if(!string.IsNullOrEmpty(matter.DescriptionSanitized))
            {
                model += " / " + matter.DescriptionSanitized;
            }

            if (!string.IsNullOrEmpty(OBVATO.Core.BusinessTools.BTMatter.GetMatterCourtNumber(matter)))
            {
                model += " / " + ModelStrings.EmailObjectCourtNumber + " : " + OBVATO.Core.BusinessTools.BTMatter.GetMatterCourtNumber(matter);
            }
            return model; 
        }

        /// <summary>
        /// Returns empty text when the selected document is not a ContentEmail. In matter mode the
        /// first recipient's actor is forced into the PER field before merging; in actor mode the
        /// loader gets no forced values.
        /// </summary>
        private string GetBodyContent()
        {
            var contentEmail = this.SelectedJDocument as ContentEmail;
            if (contentEmail == null)
                return string.Empty;

            string content = string.Empty;

            FieldLoader90 fieldLoader = new FieldLoader90(this.Context);
            ValriRioPdfGenerator pdfGenerator = null;

            if (m_MatterModel != null)
            {
                fieldLoader.ForceValues(m_MatterModel.GetMatter());
                pdfGenerator = new ValriRioPdfGenerator(fieldLoader, this.Context);

                if (this.Recipients.Any())
                {
                    // update only the PER field so we just don't have "on behalf of OBVATO" as signature where necessary
                    ValriRioEmailRecipientCollectionItemModel recipient = this.Recipients.First();
                    Actor signatureActor = OBVATO.Utilities.Singleton<ActorCreator>.Instance.Create(recipient.ActorId, this.Context);
                    fieldLoader.ForceValue("PER", signatureActor);
                }
            }
            else
            {
                pdfGenerator = new ValriRioPdfGenerator(fieldLoader, this.Context);
            }

            string bodyContent = contentEmail.Text;
            // Text that does not start with "<html" is handled as XAML and converted, so later
            // steps always work on HTML.
            if (!bodyContent.StartsWith("<html")) {
                bodyContent = OBVATO.Core.UI.XamlToHtmlConverter.ConvertXamlToHtml(bodyContent);
            }
            // Text before the first "<Body" tag, matched without regard to case, is kept aside
            // unmerged; only the body part, with new lines turned into spaces, goes through
            // FusionText. A tag at index 0 or no tag at all leaves everything in the merged part.
            var resultBodyIndex = bodyContent.IndexOf("<Body", StringComparison.OrdinalIgnoreCase);
            string bodyContentHead = "";
            if (resultBodyIndex > 0) {
                bodyContentHead = bodyContent.Substring(0, resultBodyIndex);
                bodyContent = bodyContent.Substring(resultBodyIndex);
            }

            content = bodyContentHead + pdfGenerator.FusionText(bodyContent.RemoveNewLine(" "));
        
            return FormatHTMLToText(content);
        }

        /// <summary>
        /// Marks row starts, paragraph ends and line breaks with a "|||" placeholder, strips every
        /// remaining tag, decodes entities, then turns the placeholders into new lines. Decoding
        /// after stripping keeps encoded angle brackets in the text from being removed as tags.
        /// Replace is case-sensitive, so only the exact spellings listed are turned into breaks.
        /// </summary>
        private string FormatHTMLToText(string html)
        {
            html = html.Replace("<tr>", "|||");
            html = html.Replace("</P>", "|||").Replace("<P/>", "|||").Replace("<P />", "|||");
            html = html.Replace("</br>", "|||").Replace("<br/>", "|||").Replace("<br />", "|||");


            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("<[^>]+>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            string markupRemoved = reg.Replace(html, "");

            html = HttpUtility.HtmlDecode(markupRemoved);

            html = html.Replace("|||", Environment.NewLine);
            return html;        
           
        }

    }

    /// <summary>
    /// Pairs one actor with one of its emails, so an actor with several emails yields several items
    /// that share the same Id.
    /// </summary>
    public class ValriRioEmailRecipientCollectionItemModel
    {
        public ValriRioEmailRecipientCollectionItemModel(Actor actor, Email email, bool isNotif, string status = null)
        {
            this.ActorId = actor.Id;
            this.FullName = actor.DisplayName + " <" + email.Address + ">";
            this.SourceName = status;
            this.IsNotification = isNotif;
            var employee = OBVATO.Core.BusinessTools.BTEmployee.GetEmployee(actor, actor.Context, false);
            this.IsEmployee = employee != null;
            if(email != null)
                this.SpecificEmail = email.Address;
            // Employees are active according to their employee record; other actors count as
            // active while they are not expired.
            this.IsActive = employee != null ? employee.IsActive : !actor.IsExpired;
        }

        /// <summary>
        /// Returns the actor id, so it is not unique across items for the same actor.
        /// </summary>
        public int Id
        {
            get
            {
                return this.ActorId;
            }
        }
        public int ActorId { get; set; }

        public string FullName { get; set; }

        public string SourceName { get; set; }

        public bool IsEmployee { get; set; }

        public bool IsNotification { get; set; }

        public bool IsIntervenor { get; set; }
        public string SpecificEmail { get; set; }
        public bool IsActive { get; set; }
    }


}
