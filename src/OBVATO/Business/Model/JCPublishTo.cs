using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// An actor chosen as a recipient (the employees a benchmark is published to): the list item
    /// that holds the actor, shows its name and the email address it is sent to (the actor's first
    /// address unless another is chosen).
    /// </summary>
    public class JCPublishTo : BusinessObjectModel
    {
        private List<Email> m_AvailableEmails;
        private Email m_SelectedEmail;

        public JCPublishTo(Actor actor) : base(actor)
        {
            m_AvailableEmails = actor != null ? actor.Emails.Where(x => !x.IsDeleted).ToList() : new List<Email>();
            m_SelectedEmail = m_AvailableEmails.FirstOrDefault();
        }

        /// <summary>
        /// The email addresses of the actor.
        /// </summary>
        public List<Email> AvailableEmails
        {
            get { return m_AvailableEmails; }
            set
            {
                m_AvailableEmails = value ?? new List<Email>();
                NotifyPropertyChanged(nameof(AvailableEmails));
            }
        }

        /// <summary>
        /// The address the actor is sent to.
        /// </summary>
        public Email SelectedEmail
        {
            get { return m_SelectedEmail; }
            set
            {
                if (m_SelectedEmail != value)
                {
                    m_SelectedEmail = value;
                    NotifyPropertyChanged(nameof(SelectedEmail));
                }
            }
        }

        public Actor RelatedActor
        {
            get { return Data as Actor; }
        }

        public string DisplayName
        {
            get { return RelatedActor != null ? RelatedActor.DisplayName : string.Empty; }
        }
    }
}
