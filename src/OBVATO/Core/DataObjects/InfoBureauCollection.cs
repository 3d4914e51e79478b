/*
 * Reads and holds InfoBureau objects: each one is built by the InfoBureauCreator singleton and
 * read through DAInfoBureau on the context's storage. When the collection's parent is an Actor,
 * every office read gets that actor object as its ActorRef.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Offices of the firm.
    /// </summary>
    public class InfoBureauCollection : BusinessObjectCollection<InfoBureau>
    {
        public InfoBureauCollection(Context context = null) : base(context)
        {
        }

        public InfoBureauCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<InfoBureau> InstanceCreator
        {
            get { return Singleton<InfoBureauCreator>.Instance; }
        }

        /// <summary>
        /// An office read under its actor refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(InfoBureau instance)
        {
            // With no parent, or a parent of another type, ActorRef is left as read.
            if (Parent is Actor)
                instance.ActorRef = (Actor)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAInfoBureau(Context.Storage);
        }
    }
}
