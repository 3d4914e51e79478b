/*
 * Keeps a shareholder's actor, corporation and share accounts in lazy wrappers that Initialize
 * creates, each bound to the attribute that holds its id. The id properties read those attributes
 * directly, and the object setters pass the wrapper to SetObjectProperty. Storage goes through
 * DAShareholder on the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// A shareholder of a corporation before the corporate actors (schema 1.17), with its share
    /// accounts.
    /// </summary>
    [Obsolete("Use CorpoActor instead.")]
    public class Shareholder : LifetimeBusinessObject
    {
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObject<CorporationInfo> m_Corporate;
        private LazyBusinessObjectCollection<ShareAccountCollection> m_Accounts;

        public Shareholder(Context context = null) : base(context)
        {
        }

        public Shareholder(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, ShareholderAttributes.ActorId, false, Context);
            m_Corporate = new LazyBusinessObject<CorporationInfo>(Singleton<CorporationInfoCreator>.Instance, this, ShareholderAttributes.CorporateId, false, Context);
            // The accounts are a dependency collection keyed on
            // ShareAccountAttributes.ShareholderId, the account column that points back to this
            // shareholder.
            m_Accounts = CreateLazyDependency(Singleton<ShareAccountCollectionCreator>.Instance, ShareAccountAttributes.ShareholderId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAShareholder(Context.Storage);
        }

        public override string ToString()
        {
            // With no actor the text is empty rather than null.
            return Actor?.DisplayName ?? string.Empty;
        }

        public int ActorId
        {
            // Convert.ToInt32 turns a null value into 0, so an unset id reads as 0 rather than
            // throwing.
            get { return Convert.ToInt32(Attributes[ShareholderAttributes.ActorId]); }
        }

        public Actor Actor
        {
            get { return m_Actor.Value; }
            set { SetObjectProperty(nameof(Actor), m_Actor, value); }
        }

        public int CorporateId
        {
            get { return Convert.ToInt32(Attributes[ShareholderAttributes.CorporateId]); }
        }

        public CorporationInfo Corporate
        {
            get { return m_Corporate.Value; }
            set { SetObjectProperty(nameof(Corporate), m_Corporate, value); }
        }

        public ShareAccountCollection Accounts
        {
            get { return m_Accounts.Value; }
        }
    }
}
