/*
 * Links one actor to one activity by their ids and offers the Activity and Actor objects as lazily
 * resolved values tied to those ids. Setting an id stores the attribute and, only when the value
 * really changed, drops the resolved object and raises a change notice for the object property, so
 * the object always follows its id. Setting the object instead goes through SetObjectProperty on
 * the same lazy holder. Validation registers one rule: the actor id must not be empty.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An actor assigned to an activity.
    /// </summary>
    public class ActivityAssignee : BusinessObject
    {
        /// <summary>
        /// Each holder is given its creator, this object and the id attribute it resolves from; the
        /// false flag is passed as it stands.
        /// </summary>
        private LazyBusinessObject<Activity> m_Activity;
        private LazyBusinessObject<Actor> m_Actor;

        public ActivityAssignee(Context context = null) : base(context)
        {
        }

        public ActivityAssignee(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ActivityAssignee(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// Base initialization runs first, then the holders are built; every Activity and Actor
        /// accessor below reads them, so they must exist before any property is used.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            m_Activity = new LazyBusinessObject<Activity>(Singleton<ActivityCreator>.Instance, this, ActivityAssigneeAttributes.ActivityId, false, Context);
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, ActivityAssigneeAttributes.ActorId, false, Context);
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // The rule is filed under the ActorId property name, so validating that property runs
            // ValidateActorId with the result to fill.
            ValidationManager.Register(nameof(ActorId), ValidateActorId);
        }

        /// <summary>
        /// The assignee is an actor.
        /// </summary>
        public void ValidateActorId(ValidationResult result)
        {
            ValidationManager.ValidateIdNotEmpty(ActorId, CoreStrings.ErrActivityAssigneeActorEmpty, result);
        }

        /// <summary>
        /// Places an actor that was read elsewhere straight into the lazy holder, without touching
        /// ActorId.
        /// </summary>
        internal void SetLoadedActor(Actor value)
        {
            m_Actor.Value = value;
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAActivityAssignee(Context.Storage);
        }

        public override string ToString()
        {
            // Yields an empty string when no actor can be resolved, otherwise the actor's own
            // text.
            return Actor != null ? Actor.ToString() : string.Empty;
        }

        public int ActivityId
        {
            // Convert.ToInt32 reads a null attribute as 0, so an unset activity id shows as 0.
            get { return Convert.ToInt32(Attributes[ActivityAssigneeAttributes.ActivityId]); }
            set
            {
                // SetAttribute reports whether the stored value changed; only then is the cached
                // Activity reset and its change announced, so setting the same id twice does
                // nothing more.
                if (SetAttribute(ActivityAssigneeAttributes.ActivityId, value))
                {
                    m_Activity.Reset();
                    NotifyPropertyChanged(nameof(Activity));
                }
            }
        }

        public Activity Activity
        {
            get { return m_Activity.Value; }
            set { SetObjectProperty(nameof(Activity), m_Activity, value); }
        }

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[ActivityAssigneeAttributes.ActorId]); }
            set
            {
                // Same pattern as ActivityId: a changed actor id clears the resolved Actor and
                // notifies listeners of Actor.
                if (SetAttribute(ActivityAssigneeAttributes.ActorId, value))
                {
                    m_Actor.Reset();
                    NotifyPropertyChanged(nameof(Actor));
                }
            }
        }

        public Actor Actor
        {
            get { return m_Actor.Value; }
            set { SetObjectProperty(nameof(Actor), m_Actor, value); }
        }
    }
}
