/*
 * Turns a general question's answer into XAML text for an editable text control. The constructor
 * converts the answer to a FlowDocument and stores its XAML in TextValue, and the default control
 * binds to this model, so edits flow back through TextValue.
 */
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using AlvoBex.Client;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Business.UI.ValriRio
{ 
    public class WebDocAskGeneralQuestionModel : OBVATO.Business.UI.WebCoreView
    {
        public WebDocAskGeneralQuestionModel(GeneralQuestionViewModel qGeneral) : base(null, null)
        {
            var aFd = qGeneral.Answer.ToFlowDocument();
            this.TextValue = FlowDocumentHelper.GetXaml(aFd); 
        }

        #region Properties

        public string TextValue
        {
            get { return this.m_TextValue; }
            set
            {
                // Equal values raise no change notification, so setting the same XAML again does
                // not echo back to the control.
                if (this.m_TextValue != value)
                {
                    this.m_TextValue = value;
                    this.NotifyPropertyChanged("TextValue");
                }
            }
        }

        #endregion

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement elm = new OBVATO.Business.UI.ValriRio.ElemTextInputControl();
            elm.DataContext = this;

            return elm;
        }

        #region Fields

        string m_TextValue;

        #endregion
    }
}
