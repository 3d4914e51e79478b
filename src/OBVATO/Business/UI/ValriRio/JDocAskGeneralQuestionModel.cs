using OBVATO.Core.UI;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.ValriRio.Fields;
using System.Windows;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Step of a document generation for an open question: the proposed answer is shown as XAML in
    /// the text input control and the user's answer is read back from TextValue (the desktop
    /// counterpart of WebDocAskGeneralQuestionModel).
    /// </summary>
    public class JDocAskGeneralQuestionModel : JCCoreView
    {
        private string m_TextValue;

        public JDocAskGeneralQuestionModel(JDFieldQuestionGeneral qGeneral)
        {
            TextValue = FlowDocumentHelper.GetXaml((qGeneral.Anwser ?? string.Empty).ToFlowDocument());
        }

        public string TextValue
        {
            get { return m_TextValue; }
            set
            {
                if (m_TextValue != value)
                {
                    m_TextValue = value;
                    NotifyPropertyChanged("TextValue");
                }
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new ElemTextInputControl() { DataContext = this };
        }
    }
}
