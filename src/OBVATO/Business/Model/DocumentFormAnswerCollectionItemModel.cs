/*
 * Stores a nullable integer answer for one form item link, notifies listeners on change, and
 * treats null as missing when the link is required.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class DocumentFormAnswerCollectionItemModel : SubmitAnswerCollectionItemModel
    {
        private int? m_Answer;
        public DocumentFormAnswerCollectionItemModel(FormItemLink link, Context context)
            : base(link, context)
        {
        }
        public int? Answer
        {
            get { return m_Answer; }
            set
            {
                // Equality on nullable ints is lifted, so assigning null over null counts as
                // unchanged and raises nothing.
                if (m_Answer != value)
                {
                    m_Answer = value;
                    NotifyPropertyChanged("Answer");
                }
            }
        }

        protected override bool AnswerIsValid()
        {
            return !m_Link.IsRequired || Answer.HasValue;
        }
    }
}
