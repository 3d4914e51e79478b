/*
 * Holds a yes/no answer for one form item link and raises a change notification through the base
 * model whenever the stored value flips.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class BooleanFormAnswerCollectionItemModel : SubmitAnswerCollectionItemModel
    {
        private bool m_Answer;
        public BooleanFormAnswerCollectionItemModel(FormItemLink link, Context context)
            : base(link, context)
        {
        }
        public bool Answer
        {
            get { return m_Answer; }
            set
            {
                // Assigning the same value again skips the notification.
                if (m_Answer != value)
                {
                    m_Answer = value;
                    NotifyPropertyChanged("Answer");
                }
            }
        }
    }
}
