using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The email addresses of an actor, in their rank order.
    /// </summary>
    public class EmailCollection : RankableBusinessObjectCollection<Email>
    {
        public EmailCollection(Context context = null) : base(BusinessEntity.Email, context)
        {
        }

        public EmailCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(BusinessEntity.Email, parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Email> InstanceCreator
        {
            get { return Singleton<EmailCreator>.Instance; }
        }

        /// <summary>
        /// An item read under an actor refers to that actor without reading it again.
        /// </summary>
        protected override void InitializeInstance(Email instance)
        {
            if (Parent is Actor)
                instance.Actor = (Actor)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAEmail(Context.Storage);
        }
    }
}
