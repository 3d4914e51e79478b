/*
 * Connects a Word document generator to a wizard UI by installing callbacks that pause generation
 * to ask the user. When the generator needs an answer or a text preview, a wizard step is built on
 * the UI dispatcher, shown with a continue command and waited on. The continue command copies the
 * user's result into a captured local, which the callback then returns to the generator. Both
 * callbacks share the same wizard model, and its label is updated before each step.
 */
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.UI;
using AlvoBex.Client;
using System;
using System.Linq;
using OBVATO.ValriRio.Word;
using System.Windows;


namespace OBVATO.Business.UI.ValriRio
{
    public static class WebDocGenerateCommand
    {
        #region Generators

        /// <summary>
        /// Must run before generation starts. The preview callback reads wg.FieldLoader each time
        /// it fires, so it uses whatever loader the generator holds at that moment.
        /// </summary>
        public static void DoInitWorGeneratorUI(OBVATO.ValriRio.Word.WebValriRioWordGenerator wg, JCUndetermintateWizardModel ui)
        {
            wg.OnAnswerQuestion = (QuestionViewModel question) =>
            {
                return DoProcessQuestionTag(question, ui);
            };           

            wg.OnPreviewContentText = (ContentTextViewModel contentText) =>
                {                    
                    return DoPreviewContentText(contentText, wg.FieldLoader, ui);
                };
        }

        private static string DoProcessQuestionTag(QuestionViewModel question, JCUndetermintateWizardModel ui)
        {
            ui.WizardLabel = question.WizardLabel;
            string ans = "";
            // Choice questions prompt only when there is a real choice. With one choice, its
            // AnswerRefId is returned directly; with null or zero choices, the answer stays empty.
            // Question types other than the two handled here also return an empty string.
            if (question is QuestionWithChoiceViewModel)
            {
                QuestionWithChoiceViewModel qwChoices = question as QuestionWithChoiceViewModel;
                if (qwChoices.Choices != null)
                {
                    var vv = qwChoices.Choices.Count();
                    if (vv == 1)
                        ans = qwChoices.Choices.First().AnswerRefId;
                    else if (vv > 1)
                    {
                        ans = SelectAnswer(qwChoices, ui);
                    }
                }

            }
            else if (question is GeneralQuestionViewModel)
                ans = AskQuestionGeneral(question as GeneralQuestionViewModel, ui);

            return ans;
        }

        private static string SelectAnswer(QuestionWithChoiceViewModel qwChoices, JCUndetermintateWizardModel ui)
        {
            ui.WizardLabel = qwChoices.WizardLabel;
            string answer = "";
            // The answer is written by the continue command inside the step. If the step ends
            // without that command running, the empty string is returned.
            Singleton<JCUIDispatcher>.Instance.Current.Invoke(delegate ()
            {
                WebDocSelectChoicesModel cAnswersContent = new WebDocSelectChoicesModel(qwChoices);
                ui.SetCurrentStep(cAnswersContent.ControlView, new RelayCommand(delegate (object x)
                {
                    answer = cAnswersContent.Answer;
                    ui.ContinueNextStep();
                }), qwChoices.Question);
                ui.WaitForNextStep();
            });
            return answer;
        }

        private static string AskQuestionGeneral(GeneralQuestionViewModel qGeneral, JCUndetermintateWizardModel ui)
        {

            ui.WizardLabel = qGeneral.WizardLabel;
            string answer = "";
            Singleton<JCUIDispatcher>.Instance.Current.Invoke(delegate ()
            {
                var model = new WebDocAskGeneralQuestionModel(qGeneral);
                ui.SetCurrentStep(model.ControlView, new RelayCommand(delegate (object x)
                {
                    // The edited text is held as XAML and converted before it is handed back to
                    // the generator.
                    answer = OBVATO.Utilities.XamlToJEWConverter.ConvertXamlToJEW(model.TextValue);
                    ui.ContinueNextStep();
                }), qGeneral.Question);
                ui.WaitForNextStep();
            });
            return answer;
        }

        private static string DoPreviewContentText(ContentTextViewModel contentText, FieldLoaderWeb90 fieldLoader, JCUndetermintateWizardModel ui)
        {
            ui.WizardLabel = fieldLoader.WizardLabel;
            string elemText = string.Empty;
            Singleton<JCUIDispatcher>.Instance.Current.Invoke(delegate ()
            {
                var model = new WebDocTextPreviewModel(contentText, fieldLoader);
                model.Initialize();
                // Continuing runs SaveCommand first, and that command checks whether saving is
                // allowed. An unchanged preview therefore passes through without a server call.
                ui.SetCurrentStep(model.ControlView, new RelayCommand(delegate (object x)
                {
                    model.SaveCommand.Execute(null);
                    ui.ContinueNextStep();
                }), contentText.Name);
                ui.WaitForNextStep();
                // Read after the wait so it reflects the text left in the step, including any
                // value replaced by a save.
                elemText = model.TextValue;                
            });
            return elemText;
        }

        #endregion
    }
}
