/*
 * Holds an optional decimal answer for one form item link, notifies on change, and fails
 * validation only for a required link left null.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class DecimalFormAnswerCollectionItemModel : SubmitAnswerCollectionItemModel
    {
        private decimal? m_Answer;
        public DecimalFormAnswerCollectionItemModel(FormItemLink link, Context context)
            : base(link, context)
        {
        }
        public decimal? Answer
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
            // A value of 0m still counts as an answer, so only null fails, and only when the link
            // is required.
            return !m_Link.IsRequired || Answer.HasValue;
        }
    }
}
