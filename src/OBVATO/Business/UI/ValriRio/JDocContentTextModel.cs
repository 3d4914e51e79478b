using OBVATO.Business.UI.Valririo;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.UI;
using System;
using System.Windows.Input;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// The model of a text bloc (its text, XAML, is put in the document through the merge); EditTextCommand opens the text in the editor
    /// (JDocContentTextEditorModel), which writes it back when saved.
    /// </summary>
    public class JDocContentTextModel : JDocContentBaseModel<ContentText>
    {
        private ICommand m_EditTextCommand;

        public JDocContentTextModel(Context context, ContentText data, bool refreshOnAttach = true)
            : base(context, data, refreshOnAttach)
        {
            Title = OBVATO.Business.UI.JDUIStrings.TxtContentText;
            ModelUniqueTag = "JDocTextModeles";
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
            ContentText newData = new ContentText(Context);
            newData.Name = OBVATO.Business.UI.JDUIStrings.TxtContentDefaultName;
            Data = newData;
            return true;
        }
    }
}
