/*
 * Wraps one AuthorizedMatterActor as a bindable item that exposes the linked actor's id and
 * display name. Changing the id, refreshing the actor or attaching new data raises a change notice
 * for Name, because Name is read from the actor. The base model holds the data object, and
 * AuthorizedPerson casts it and caches the result until AttachData clears the cache.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class AuthorizedPersonCollectionItemModel : BusinessObjectModel
    {
        private AuthorizedMatterActor m_AuthorizedPerson;

        public AuthorizedPersonCollectionItemModel(AuthorizedMatterActor authorizedPerson)
            : base(authorizedPerson)
        {
        }

        /// <summary>
        /// Builds a fresh AuthorizedMatterActor in the given context with only ActorId set, so Name
        /// stays empty until its Actor can be resolved.
        /// </summary>
        public AuthorizedPersonCollectionItemModel(int actorId, Context context)
            : base(new AuthorizedMatterActor(context) { ActorId = actorId })
        {
        }

        public void RefreshActor()
        {
            var actor = AuthorizedPerson.Actor;
            if (actor != null)
            {
                // Name is computed from the actor, so after reloading it the bound Name has to be
                // re-announced.
                actor.Refresh();
                NotifyPropertyChanged("Name");
            }
        }

        public string Name
        {
            get
            {
                var actor = AuthorizedPerson.Actor;
                // An unresolved actor gives an empty name rather than null, so bindings always get
                // a string.
                return actor != null ? actor.DisplayName : string.Empty;
            }
        }

        public int ActorId
        {
            get { return AuthorizedPerson.ActorId; }
            set
            {
                // Assigning the same id raises nothing. A real change raises Name as well, since
                // the name belongs to whichever actor the new id points at.
                if (AuthorizedPerson.ActorId != value)
                {
                    AuthorizedPerson.ActorId = value;
                    NotifyPropertyChanged("ActorId");
                    NotifyPropertyChanged("Name");
                }
            }
        }

        protected override void AttachData()
        {
            base.AttachData();
            m_AuthorizedPerson = null;
            // The new data may refer to a different actor, so listeners re-read Name.
            NotifyPropertyChanged("Name");
        }

        internal AuthorizedMatterActor AuthorizedPerson
        {
            get
            {
                // Cached on first read; AttachData resets the cache so the next read
                // casts the newly attached Data.
                if (m_AuthorizedPerson == null)
                {
                    m_AuthorizedPerson = Data as AuthorizedMatterActor;
                }
                return m_AuthorizedPerson;
            }
        }
    }
}
