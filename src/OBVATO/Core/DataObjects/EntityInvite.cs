/*
 * EntityInvite stores one invitation as attributes. These are the matter and actor it belongs to,
 * read lazily by their ids, plus the email address, entity key, optional template, sending job id,
 * action key and status. The matter and actor ids have no setters here, so this class changes them
 * only through the Matter and Actor properties. The status is stored as its int value and read
 * back through CastTo.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An invitation of an actor of a matter to an entity (business.entity_invite): the e-mail it
    /// goes to, the entity and template it opens, and its progress (InvitationStatus).
    /// </summary>
    public class EntityInvite : BusinessObject
    {
        private LazyBusinessObject<Matter> m_Matter;
        private LazyBusinessObject<Actor> m_Actor;

        public EntityInvite(Context context = null) : base(context)
        {
        }

        public EntityInvite(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public EntityInvite(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Both links read their object only when first used, by the id attribute named here.
            m_Matter = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, EntityInviteAttributes.MatterId, false, Context);
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, EntityInviteAttributes.ActorId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAEntityInvite(Context.Storage);
        }

        public int MatterId
        {
            // With no matter stored, the id reads as 0.
            get { return Convert.ToInt32(Attributes[EntityInviteAttributes.MatterId]); }
        }

        public Matter Matter
        {
            get { return m_Matter.Value; }
            set { SetObjectProperty(nameof(Matter), m_Matter, value); }
        }

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[EntityInviteAttributes.ActorId]); }
        }

        public Actor Actor
        {
            get { return m_Actor.Value; }
            set { SetObjectProperty(nameof(Actor), m_Actor, value); }
        }

        public int? EntityTemplateId
        {
            get { return Attributes[EntityInviteAttributes.EntityTemplateId].CastTo<int?>(); }
            // The setter uses SetNullableAttribute, so the template can be cleared with null.
            set { SetNullableAttribute(EntityInviteAttributes.EntityTemplateId, value); }
        }

        public string EntityKey
        {
            get { return Attributes[EntityInviteAttributes.EntityKey] as string; }
            set { SetAttribute(EntityInviteAttributes.EntityKey, value); }
        }

        public EntityInviteStatus InvitationStatus
        {
            get { return Attributes[EntityInviteAttributes.InvitationStatus].CastTo<EntityInviteStatus>(); }
            // The enum is written as its int value, and the getter converts it back with CastTo.
            set { SetAttribute(EntityInviteAttributes.InvitationStatus, (int)value); }
        }

        public string Email
        {
            get { return Attributes[EntityInviteAttributes.Email] as string; }
            set { SetAttribute(EntityInviteAttributes.Email, value); }
        }

        public int? SendEmailJobId
        {
            get { return Attributes[EntityInviteAttributes.SendEmailJobId].CastTo<int?>(); }
            // Like EntityTemplateId, the job id can be cleared by setting null.
            set { SetNullableAttribute(EntityInviteAttributes.SendEmailJobId, value); }
        }

        public string ActionKey
        {
            get { return Attributes[EntityInviteAttributes.ActionKey] as string; }
            set { SetAttribute(EntityInviteAttributes.ActionKey, value); }
        }
    }
}
