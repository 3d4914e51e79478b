/*
 * Lets the user pick library content and merge it into Word documents or an Outlook email, with
 * every question raised during the merge asked as a step of one wizard. Each entry point opens a
 * find window for the selection and then hands the work to JCUndetermintateWizardModel.Start.
 * Generator callbacks are wired by DoInitWorGeneratorUI or its mail-merge variant. Each UI step
 * runs through the JCUIDispatcher Invoke: it shows a view with SetCurrentStep and blocks on
 * WaitForNextStep until the step's command calls ContinueNextStep. A captured variable carries the
 * user's answer back to the generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.DocGenerator.LibraryUI;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.Filter;
using OBVATO.Classes;
using OBVATO.ValriRio;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Types;

using OBVATO.ValriRio.Word;
using OBVATO.ValriRio.Fields;
using OBVATO.Business.Model;
using OBVATO.ValriRio.Outlook;
using OBVATO.Core.UI.Misc;
using System.Windows.Forms;

namespace OBVATO.Business.UI.ValriRio
{
    public static class JDocGenerateCommand
    {
        /// <summary>
        /// Offers templates and chains. A chain is expanded into its template parts, and each
        /// template is generated in turn against the same relatedToObjs.
        /// </summary>
        public static void ExecuteGenerateDoc(Context context, params object[] relatedToObjs)
        {
            ValriRioWordHelper.CheckDocGeneratorContext(context);
            JCUndetermintateWizardModel wizardUI;
            // Every content model built in this class gets the tag "ValriRioUse".
            var model = new JDocContentCollectionModel(new ObservableItemCollection<ContentBase>(ContentBaseCollection.GetContentOfTypes(context, new ContentType[] { ContentType.Template, ContentType.Chain, }))) { ModelUniqueTag = "ValriRioUse" };
            var selection = model.Find(null, new JCEmptyWindow() { Title = JDUIStrings.SelectProdContentTitle, JCIconPath = JDocWindowIcon });
            if (selection != null)
            {
                wizardUI = new JCUndetermintateWizardModel(JDUIStrings.SelectProdContentTitle, JDocWindowIcon);
                wizardUI.Start(() =>
                {
                    IEnumerable<ContentTemplate> selected = null;
                    if (selection is ContentTemplate)
                    {
                        selected = new ContentTemplate[] { selection as ContentTemplate };
                    }
                    else if (selection is ContentChain)
                    {
                        // OfType keeps only the parts whose ContentRef is a ContentTemplate, so
                        // null references and other content types are dropped while part order is
                        // kept.
                        selected = (selection as ContentChain).Parts.Select(x => x.ContentRef).OfType<ContentTemplate>();
                    }
                    foreach (ContentTemplate template in selected)
                    {
                        // All templates share the one wizard, so the questions of every template
                        // in the chain appear as successive steps of the same window.
                        ValriRioWordHelper.Generate(template, x => DoInitWorGeneratorUI(x, wizardUI), relatedToObjs);
                    }
                });
            }
        }

        /// <summary>
        /// Mail-merge variant: one template is repeated over the list of objects. The context check
        /// runs first, and then a null or empty list returns before any window opens.
        /// </summary>
        public static void ExecuteGenerateDocFromList(Context context, IEnumerable<object> relatedToObjs)
        {
            ValriRioWordHelper.CheckDocGeneratorContext(context);

            if (relatedToObjs == null || relatedToObjs.Any() == false){
                return;
            }

            JCUndetermintateWizardModel wizardUI;
            var model = new JDocContentCollectionModel(new ObservableItemCollection<ContentBase>(ContentBaseCollection.GetContentOfTypes(context, new ContentType[] { ContentType.Template}))) { ModelUniqueTag = "ValriRioUse" };
            var selection = model.Find(null, new JCEmptyWindow() { Title = JDUIStrings.SelectProdContentTitle, JCIconPath = JDocWindowIcon });
            // The type pattern also fails for a null selection. Chains are not offered here, so
            // only a template can start generation.
            if(selection is ContentTemplate doc)
            {
                wizardUI = new JCUndetermintateWizardModel(JDUIStrings.SelectProdContentTitle, JDocWindowIcon);
                wizardUI.Start(() =>
                {
                    // The repeater is built with a null first argument. Its Loader is filled later
                    // from the generator's field loader by DoInitWorGeneratorUIPublipostage.
                    ObjectRepeater repeater = new ObjectRepeater(null, relatedToObjs);
                    ValriRioWordHelper.GenerateWithRepeater(doc, repeater, x => DoInitWorGeneratorUIPublipostage(x, wizardUI, repeater));
                });
            }
        }

        /// <summary>
        /// Like ExecuteGenerateDoc, but driven by a planning. The related object is the matter of
        /// the planning's first activity, and each generator is also given the planning.
        /// </summary>
        public static void ExecuteGenerateDocFromPlanning(Context context, PlanningModel planningModel)
        {
            Planning planning = planningModel.Planning;
            bool fpceRights = planningModel.HasFPCERights;
            ValriRioWordHelper.CheckDocGeneratorContext(context);
            JCUndetermintateWizardModel wizardUI;
            var model = new JDocContentCollectionModel(new ObservableItemCollection<ContentBase>(ContentBaseCollection.GetContentOfTypes(context, new ContentType[] { ContentType.Template, ContentType.Chain, }))) { };
            // With FPCE rights the protocol document-type filter is set up before Find shows the
            // list. The tag is assigned afterwards instead of in the initializer.
            if (fpceRights)
            {
                model.InitProtocoleDocTypeFilter(context);
            }
            model.ModelUniqueTag = "ValriRioUse";
            var selection = model.Find(null, new JCEmptyWindow() { Title = JDUIStrings.SelectProdContentTitle, JCIconPath = JDocWindowIcon });
            if (selection != null)
            {
                wizardUI = new JCUndetermintateWizardModel(JDUIStrings.SelectProdContentTitle, JDocWindowIcon);
                wizardUI.Start(() =>
                {
                    IEnumerable<ContentTemplate> selected = null;
                    if (selection is ContentTemplate)
                    {
                        selected = new ContentTemplate[] { selection as ContentTemplate };
                    }
                    else if (selection is ContentChain)
                    {
                        selected = (selection as ContentChain).Parts.Select(x => x.ContentRef).OfType<ContentTemplate>();
                    }

                    // Stays null when the planning has no activities, and the null matter is then
                    // passed to Generate as the related object.
                    Matter matter = null;
                    if (planning.Activities.Any())
                    {
                        matter = planning.Activities.First().Matter;
                    }
                    foreach (ContentTemplate template in selected)
                    {
                        ValriRioWordHelper.Generate(template, x =>
                        {
                            // UI callbacks are wired before InitFusionEntente adds the
                            // planning-specific setup to the same generator.
                            JDocGenerateCommand.DoInitWorGeneratorUI(x, wizardUI);
                            ValriRioWordHelper.InitFusionEntente(x, planning);
                        }, matter);
                    }
                });
            }
        }

        /// <summary>
        /// Builds an email for the matter with DocPaths as attachments, in this order: choose To/Cc
        /// recipients, choose an optional email template, merge it into the body, then open the
        /// Outlook message. The field loader is forced to the matter before the generator is built
        /// on it, so merge fields resolve against that matter.
        /// </summary>
        public static void ExecuteSendDocuments(IEnumerable<string> DocPaths, Matter matter)
        {
            if (ValriRioWordHelper.CheckDocGeneratorContext(null) == false)
            {
                return;
            }
            JCUndetermintateWizardModel wizardUI = new JCUndetermintateWizardModel(UIStrings.ToolTipSendEmail);
            FieldLoader90 fl = new FieldLoader90(Singleton<Contexts>.Instance.CurrentContext);
            fl.ForceValues(matter);
            ValriRioWordGenerator fusion = new ValriRioWordGenerator(fl, fl.Context);
            wizardUI.Start(() =>
            {
                // Remains empty when no email template exists or none is chosen, and the email is
                // then created with an empty body.
                string MailBody = string.Empty;
                List<Actor> sendToList = null;
                List<Actor> sendCCList = null;
                Singleton<JCUIDispatcher>.Instance.Current.Invoke(new Action(() =>
                {
                    ActorMatterReport pResult = BTMatterActor.SearchMatterActor(matter.Context, null, null, null, new Criterion(ActorMatterReportAttributes.MatterId, matter.Id), null, 0, 0, true);
                    bool islegal = BTMatter.IsLegalMatter(matter.MatterTypeSystemId);
                    List<Destinataire> dest = new List<Destinataire>();

                    // Only actors with at least one email address become recipients. Each address
                    // yields one Destinataire, whose third argument marks it as a notification
                    // address.
                    foreach(var item in pResult)
                    {
                        if(item.Actor.Emails.Any())
                        {
                            int i = 0;
                            // A lawyer whose addresses include none of Notification type gets its
                            // first address flagged as notification, and i = 1 skips that address
                            // below. Example: lawyer with addresses A and B, neither of
                            // Notification type, gives A flagged true and B flagged false. A
                            // non-lawyer with the same addresses gives both flagged false.
                            var member = item.Actor.Properties.FirstOrDefault(x => x.Definition.SystemId == ActorPropIds.Lawyer);
                            if (member != null && member.BoolValue == true)
                            {
                                if(item.Actor.Emails.Any(x=>x.Type.SystemId == PhysicalActorEmailSystemIds.Notification) == false)
                                {
                                    var d = new Destinataire(item.Actor, item.Actor.Emails.First(), true, item.Relations);
                                    // Clearing IsEmployeeOnly for actors who are intervenors with
                                    // a reference-person role applies to both the flagged first
                                    // address and the ordinary ones.
                                    if (d.IsEmployeeOnly && matter.Intervenors.Any(x => x.ActorId == item.ActorId && BTIntervenor.IsIntervenorReferencePersonRole(x.Role, matter.MatterTypeSystemId, false)))
                                    {
                                        d.IsEmployeeOnly = false;
                                    }
                                    dest.Add(d);
                                    i = 1;
                                }
                            }
                            foreach(var address in item.Actor.Emails.Skip(i))
                            {
                                var d = new Destinataire(item.Actor, address, address.Type.SystemId == PhysicalActorEmailSystemIds.Notification, item.Relations);
                                if(d.IsEmployeeOnly)
                                {
                                    if (matter.Intervenors.Any(x => x.ActorId == item.ActorId && BTIntervenor.IsIntervenorReferencePersonRole(x.Role, matter.MatterTypeSystemId, false)))
                                    {
                                        d.IsEmployeeOnly = false;
                                    }
                                }
                                dest.Add(d);
                            }
                        }
                    }




                    var destinataires = new JDocSelectDestinataireEmailModel(dest, islegal);
                    destinataires.ControlView = new SelectDestEmailControl() { DataContext = destinataires };
                    // The step's command saves the selection before advancing. WaitForNextStep
                    // blocks until then, so the To and Cc lists below are read only after the user
                    // confirms.
                    wizardUI.SetCurrentStep(destinataires.ControlView, new RelayCommand((x) =>
                    {
                        destinataires.SaveCommand.Execute(null);
                        wizardUI.ContinueNextStep();
                    }, (x) => true), JDUIStrings.SelectDestTitle);
                    wizardUI.WaitForNextStep();

                    sendToList = destinataires.ToActors();
                    sendCCList = destinataires.CcActors();

                }));


                // Email templates are fetched with a null context and then filtered. The template
                // step is skipped entirely when the filter leaves none.
                List<ContentBase> templates = ContentBaseCollection.GetContentOfTypes(null, new ContentType[] { ContentType.Email });
                LibraryHelper.FilterContentList(templates, false);
                if (templates.Count > 0)
                {
                    ContentEmail selection = null;
                    Singleton<JCUIDispatcher>.Instance.Current.Invoke(new Action(() =>
                    {
                        var model = new JDocContentCollectionModel(new ObservableItemCollection<ContentBase>(templates), true, false);
                        model.ModelUniqueTag = "ValriRioUse";
                        model.InitializeFind();
                        // Opening an item in the list advances the wizard, so the highlighted item
                        // becomes the selection. RemoveAt(0) drops the first right-hand toolbar
                        // item and requires at least one to exist.
                        model.OpenItemCommand = new RelayCommand(x => wizardUI.ContinueNextStep(), x => true);
                        model.RightToolbarItems.RemoveAt(0);

                        wizardUI.SetCurrentStep(model.ControlView, model.OpenItemCommand, JDUIStrings.SelectProdContentTitle);
                        wizardUI.WaitForNextStep();
                        // The as cast gives null when nothing, or something other than an email,
                        // is selected, which skips the merge.
                        selection = model.SelectedItem as ContentEmail;
                    }));
                    if(selection != null)
                    {
                        if (sendToList.Any())
                        {
                            // "PER" is forced to the first To actor, so person fields in the
                            // template resolve to that recipient. With no To recipients it keeps
                            // the value loaded from the matter.
                            fusion.FieldLoader.ForceValue("PER", sendToList.First());
                        }
                        FlowDocument doc = selection.Text.ToFlowDocument();
                        string fTex = new TextRange(doc.ContentStart, doc.ContentEnd).Text;
                        // HTML text is merged as a string so the markup survives. The head,
                        // everything before the first "<Body" (case-insensitive), is kept
                        // unmerged. Example: "<html>\n<body>x" gives iBody 7, so head is "<html>"
                        // (iBody − 1 drops the newline) and "<body>x" is merged. Without a body
                        // tag iBody is −1, head stays empty, and the whole text is merged.
                        if (fTex.StartsWith("<html>"))
                        {
                            int iBody = fTex.IndexOf("<Body", StringComparison.OrdinalIgnoreCase);
                            string head = "";
                            if (iBody > 0)
                            {
                                head = fTex.Substring(0, iBody - 1);
                                fTex = fTex.Substring(iBody);
                            }
                            // Newlines are replaced by spaces before the merge.
                            MailBody = head + fusion.FusionText(fTex.RemoveNewLine(" "));
                        }
                        else
                        {
                            // Non-HTML templates are merged as a FlowDocument, and its XAML is
                            // converted to HTML for the body.
                            doc = fusion.FusionFlowDocument(doc);
                            MailBody = XamlToHtmlConverter.ConvertXamlToHtml(FlowDocumentHelper.GetXaml(doc));
                        }
                    }
                }

                try
                {
                    // Each recipient is addressed through its first email address. Any exception
                    // from building the subject or creating the Outlook email is shown in an error
                    // box, and no email is created.
                    string subject = SendValriRioEmailWizardModel.GetObject(matter);
                    OutlookApplicationHelper.CreateHtmlEmail(
                        sendToList.Select(x => x.Emails.FirstOrDefault().Address),
                        sendCCList.Select(x => x.Emails.FirstOrDefault().Address),
                        subject,
                        MailBody,
                        DocPaths,
                        matter.Context,
                        matter.Id);
                }
                catch (Exception ex)
                {
                    JCMsgBox.ShowError(ex.Message, "");
                }
            });
        }


        /// <summary>
        /// Routes the generator's question and text-preview callbacks to wizard steps on the given
        /// UI.
        /// </summary>
        public static void DoInitWorGeneratorUI(ValriRioWordGenerator wg, JCUndetermintateWizardModel ui, IFieldRepeater repeat = null)
        {
            wg.DoQuestion = (x) => DoProcessQuestionTag(x, ui);
            wg.DoPreviewContentText = (x, y) => PreviewAndSaveContentText(x, ui, y);
        }

        /// <summary>
        /// The repeater's Loader is taken from the first generator only, because later calls see it
        /// already set. The as cast leaves it null if the generator's loader is not a
        /// FieldLoader90.
        /// </summary>
        public static void DoInitWorGeneratorUIPublipostage(ValriRioWordGenerator wg, JCUndetermintateWizardModel ui, ObjectRepeater repeat)
        {
            if (repeat != null && repeat.Loader == null)
            {
                repeat.Loader = wg.FieldLoader as FieldLoader90;
            }
            wg.DoQuestion = (x) => DoProcessQuestionTagPublipostage(x, ui, repeat);
            wg.DoPreviewContentText = (x, y) => PreviewAndSaveContentText(x, ui, y);
        }

        /// <summary>
        /// Both icon styles come from the core resource dictionary, and the as cast yields null
        /// when the entry is not a Style.
        /// </summary>
        public static Style JDocWindowIcon
        {
            get { return Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as Style; }
        }

        public static Style JDocCommandIcon
        {
            get { return Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentButton"] as Style; }
        }





        /// <summary>
        /// Shows the text block for preview and editing. The returned text is the model's TextValue
        /// read after the save command has run and the step has advanced.
        /// </summary>
        private static string PreviewAndSaveContentText(ValriRioWordGenerator wg, JCUndetermintateWizardModel ui, ContentText elem)
        {
            string elemText = string.Empty;
            Singleton<JCUIDispatcher>.Instance.Current.Invoke(new Action(() =>
            {
                var model = new JDocTextPreviewModel(elem, wg);
                ui.SetCurrentStep(model.ControlView, new RelayCommand((x) =>
                {
                    model.SaveCommand.Execute(null);
                    ui.ContinueNextStep();
                }), elem.DisplayName);
                ui.WaitForNextStep();
                elemText = model.TextValue;
            }));
            return elemText;
        }




        /// <summary>
        /// A choice question with exactly one choice is answered with that choice's AnswerRefId
        /// without any UI. Several choices open a selection step. Null or zero choices, and any
        /// other question type, give an empty string. A general question opens a free-text step.
        /// </summary>
        private static string DoProcessQuestionTag(IJDFieldQuestion question, JCUndetermintateWizardModel ui)
        {
            string res = "";
            if (question is JDFieldQuestionWithChoice)
            {
                var qwChoices = question as JDFieldQuestionWithChoice;
                if (qwChoices.Choices != null)
                {
                    if (qwChoices.Choices.Count == 1)
                    {
                        res = qwChoices.Choices.First().AnswerRefId;
                    }
                    else if (qwChoices.Choices.Count > 1)
                    {
                        res = SelectAnswer(qwChoices, ui);

                    }
                }
            }
            else if (question is JDFieldQuestionGeneral)
            {
                res = AskQuestionGeneral(question as JDFieldQuestionGeneral, ui);
            }
            return res;
        }

        private static string DoProcessQuestionTagPublipostage(IJDFieldQuestion question, JCUndetermintateWizardModel ui, ObjectRepeater repeat)
        {
            // Choice questions in the repeater's group are answered from the repeater's current
            // item, prefixed with "*", without showing a step. All other questions fall back to
            // the normal handling.
            if(question is JDFieldQuestionWithChoice && (question as JDFieldQuestionWithChoice).GroupCode == repeat.GroupCode)
            {
                return ("*" + repeat.CurrentAnswer);
            }
            else
            {
            return DoProcessQuestionTag(question, ui);
            }
        }




        /// <summary>
        /// The answer is captured when the user confirms the step. It stays empty if the wait ends
        /// without that command running.
        /// </summary>
        private static string SelectAnswer(JDFieldQuestionWithChoice qwChoices, JCUndetermintateWizardModel ui)
        {
            string answer = "";
            Singleton<JCUIDispatcher>.Instance.Current.Invoke(new Action(() =>
            {
                var model = new JDocSelectChoicesModel(qwChoices);
                ui.SetCurrentStep(model.ControlView, new RelayCommand((x) =>
                {
                    answer = model.Answer;
                    ui.ContinueNextStep();
                }), qwChoices.Question);
                ui.WaitForNextStep();
            }));
            return answer;
        }

        private static string AskQuestionGeneral(JDFieldQuestionGeneral qGeneral, JCUndetermintateWizardModel ui)
        {
            string answer = "";
            Singleton<JCUIDispatcher>.Instance.Current.Invoke(new Action(() =>
            {
                var model = new JDocAskGeneralQuestionModel(qGeneral);
                ui.SetCurrentStep(model.ControlView, new RelayCommand((x) =>
                {
                    // The edited XAML text is converted to JEW format before it is handed back to
                    // the generator as the answer.
                    answer = XamlToJEWConverter.ConvertXamlToJEW(model.TextValue);
                    ui.ContinueNextStep();
                }), qGeneral.Question);
                ui.WaitForNextStep();
            }));
            return answer;
        }

    }
}
