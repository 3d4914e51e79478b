/*
 * Stores a nullable integer answer for one form item link, with the same change notification and
 * required check as the date and decimal models.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class IntegerFormAnswerCollectionItemModel : SubmitAnswerCollectionItemModel
    {
        private int? m_Answer;
        public IntegerFormAnswerCollectionItemModel(FormItemLink link, Context context)
            : base(link, context)
        {
        }
        public int? Answer
        {
            get { return m_Answer; }
            set
            {
                if (m_Answer != value)
                {
                    m_Answer = value;
                    NotifyPropertyChanged("Answer");
                }
            }
        }

        protected override bool AnswerIsValid()
        {
            // Zero is a real answer and passes; a required link fails only while the answer is
            // null.
            return !m_Link.IsRequired || Answer.HasValue;
        }
    }
}
