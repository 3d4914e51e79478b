using OBVATO.Business.UI.Valririo;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.UI;
using System;
using System.Windows.Input;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// The model of an email model (its subject and body, merged for the email sent from a matter); EditTextCommand opens the text in the editor
    /// (JDocContentTextEditorModel), which writes it back when saved.
    /// </summary>
    public class JDocContentEmailModel : JDocContentBaseModel<ContentEmail>
    {
        private ICommand m_EditTextCommand;

        public JDocContentEmailModel(Context context, ContentEmail data, bool refreshOnAttach = true)
            : base(context, data, refreshOnAttach)
        {
            Title = OBVATO.Business.UI.JDUIStrings.TxtContentEmail;
            ModelUniqueTag = "JDocEmailModeles";
        }

        public ICommand EditTextCommand
        {
            get
            {
                if (m_EditTextCommand == null)
                    m_EditTextCommand = new RelayCommand(x => new JDocContentTextEditorModel(this).EditText(), x => Data != null && !IsConsultationOnly);
                return m_EditTextCommand;
            }
        }

        protected override bool ExecuteCreateNew(Object parameter)
        {
            ContentEmail newData = new ContentEmail(Context);
            newData.Name = OBVATO.Business.UI.JDUIStrings.TxtContentDefaultName;
            Data = newData;
            return true;
        }
    }
}
