using OBVATO.Core.DataObjects;
using OBVATO.Core.UI.Behaviors;
using OBVATO.ValriRio.Fields;
using System.Collections.ObjectModel;
using System.Linq;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Lets the user pick a ValriRio merge field of the firm's field list (F6 in the text boxes)
    /// and returns its text for insertion: the desktop counterpart of WebDocSelectFieldHandler.
    /// </summary>
    public class JDocSelectFieldHandler : ICSRHandler
    {
        private readonly Context m_Context;

        public JDocSelectFieldHandler(Context context, bool automerge)
        {
            m_Context = context;
            ResultIsMerged = automerge;
        }

        public bool ResultIsMerged { get; set; }

        /// <summary>
        /// Text is returned unchanged and caretIndex is not moved.
        /// </summary>
        public string ProcessText(string text, ref int caretIndex)
        {
            return text;
        }

        /// <summary>
        /// Returns an empty string when the dialog is cancelled or no field is chosen.
        /// </summary>
        public string FindCSR()
        {
            string result = "";
            JDocFieldCollectionModel model = new JDocFieldCollectionModel(new ObservableCollection<JDField>(new FieldLoader90(m_Context).GetFieldList(false).ToList().ConvertAll(o => (JDField)o)), m_Context);
            if (model.ShowDialog() && model.SelectedItem != null && model.JDocFieldOptionModel != null)
            {
                JDFieldOption opt = model.JDocFieldOptionModel.FillFieldOptionObject();
                if (opt != null)
                {
                    // With merging on, the option code goes in as is; otherwise "MERGEFIELD" is
                    // removed and the trimmed code is wrapped in braces.
                    result = ResultIsMerged ? opt.Code : "{" + opt.Code.Replace("MERGEFIELD", "").Trim() + "}";
                }
            }
            return result;
        }
    }
}
