/*
 * Wraps one activity assignee record for binding, exposing its actor's display name and actor id
 * with change notifications, and hands ActorId validation to the record itself. The typed record
 * is cast once from the base Data and cached until DetachData clears it, so after a reattach the
 * next read casts again. AttachData raises Name so bound views re-read the name for the newly
 * attached record.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class ActivityAssigneeCollectionItemModel : BusinessObjectModel
    {
        public ActivityAssigneeCollectionItemModel(ActivityAssignee assignee) : base(assignee)
        {

        }

        /// <summary>
        /// Casts the base Data to ActivityAssignee on first read and caches it; the result is null
        /// when Data is not an ActivityAssignee.
        /// </summary>
        internal ActivityAssignee Assignee
        {
            get
            {
                if (m_Assignee == null)
                {
                    m_Assignee = Data as ActivityAssignee;
                }
                return m_Assignee;
            }
        }

        /// <summary>
        /// Reloads the assignee's actor and raises Name, because the display name comes from that
        /// actor; does nothing when no actor is set.
        /// </summary>
        public void RefreshActor()
        {
            Actor actor = Assignee.Actor;
            if (actor != null)
            {
                actor.Refresh();
                NotifyPropertyChanged("Name");
            }
        }

        public string Name
        {
            // Falls back to an empty string when no actor is loaded, so bindings never receive
            // null.
            get { return Assignee.Actor?.DisplayName ?? string.Empty; }
        }

        public int ActorId
        {
            get { return Assignee.ActorId; }
            set
            {
                // Writes only on a real change, and raises Name as well so views re-read the name
                // after the id moves to another actor.
                if (Assignee.ActorId != value)
                {
                    Assignee.ActorId = value;
                    NotifyPropertyChanged("ActorId");
                    NotifyPropertyChanged("Name");
                }
            }
        }

        protected override void AttachData()
        {
            base.AttachData();
            NotifyPropertyChanged("Name");
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Clearing the cache makes the next Assignee read cast from whatever Data is attached
            // then.
            m_Assignee = null;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("ActorId", ValidateActorId);
        }

        private void ValidateActorId(ValidationResult result)
        {
            Assignee.ValidateActorId(result);
        }

        private ActivityAssignee m_Assignee;
    }
}
