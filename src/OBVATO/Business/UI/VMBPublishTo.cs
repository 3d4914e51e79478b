/*
 * Holds one actor and two check flags for a publication list; each setter raises PropertyChanged
 * only when the value really changes, so bound check boxes refresh without repeated events.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// A person to whom a published minute book (or briefcase) is shared: checked to get access,
    /// and to be notified of the publication.
    /// </summary>
    public class VMBPublishTo : JCBaseModel
    {
        /// <summary>
        /// Null until a caller assigns it, since this class has no constructor that fills it.
        /// </summary>
        private Actor m_RelatedActor;
        private bool m_IsChecked;
        private bool m_IsCheckedNotify;

        public Actor RelatedActor
        {
            get { return m_RelatedActor; }
            set
            {
                if (m_RelatedActor != value)
                {
                    m_RelatedActor = value;
                    NotifyPropertyChanged("RelatedActor");
                }
            }
        }

        public bool IsChecked
        {
            get { return m_IsChecked; }
            set
            {
                if (m_IsChecked != value)
                {
                    m_IsChecked = value;
                    NotifyPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// Kept apart from IsChecked: neither setter touches the other flag, so a row can be set to
        /// notify without being checked.
        /// </summary>
        public bool IsCheckedNotify
        {
            get { return m_IsCheckedNotify; }
            set
            {
                if (m_IsCheckedNotify != value)
                {
                    m_IsCheckedNotify = value;
                    NotifyPropertyChanged("IsCheckedNotify");
                }
            }
        }
    }
}
