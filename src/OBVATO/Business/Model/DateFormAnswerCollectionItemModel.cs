/*
 * Holds an optional date answer for one form item link and treats it as valid unless the link is
 * required and no date is set.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using System;

namespace OBVATO.Business.Model
{
    public class DateFormAnswerCollectionItemModel : SubmitAnswerCollectionItemModel
    {
        private DateTime? m_Answer;
        public DateFormAnswerCollectionItemModel(FormItemLink link, Context context)
            : base(link, context)
        {
        }
        public DateTime? Answer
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
            // For example, a required link with a null date gives false, while an optional link
            // gives true even when empty.
            return !m_Link.IsRequired || Answer.HasValue;
        }
    }
}
