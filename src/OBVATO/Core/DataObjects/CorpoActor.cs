using System;
using System.Linq;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An actor linked to a corporation for a period, with a title (director, officer,
    /// shareholder..., an item of the titles and functions classification) and a function under
    /// that title. A shareholder holds its shares in its share accounts.
    /// </summary>
    public class CorpoActor : LifetimeBusinessObject
    {
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObject<CorporationInfo> m_Corporate;
        private LazyBusinessObject<ClassificationItem> m_TitleRef;
        private LazyBusinessObject<ClassificationItem> m_FunctionRef;
        private LazyBusinessObjectCollection<ShareAccountCollection> m_Accounts;

        public CorpoActor(Context context = null) : base(context)
        {
        }

        public CorpoActor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public CorpoActor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, CorpoActorAttributes.ActorId, false, Context);
            m_Corporate = new LazyBusinessObject<CorporationInfo>(Singleton<CorporationInfoCreator>.Instance, this, CorpoActorAttributes.CorporationId, false, Context);
            m_TitleRef = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, CorpoActorAttributes.TitleId, false, Context);
            m_FunctionRef = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, CorpoActorAttributes.FunctionId, false, Context);
            m_Accounts = CreateLazyDependency(Singleton<ShareAccountCollectionCreator>.Instance, ShareAccountAttributes.CorpoActorId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DACorpoActor(Context.Storage);
        }

        public override string ToString()
        {
            return Actor?.DisplayName ?? string.Empty;
        }

        #region Properties

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[CorpoActorAttributes.ActorId]); }
            set
            {
                if (SetAttribute(CorpoActorAttributes.ActorId, value))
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

        public int CorporationId
        {
            get { return Convert.ToInt32(Attributes[CorpoActorAttributes.CorporationId]); }
            set
            {
                if (SetAttribute(CorpoActorAttributes.CorporationId, value))
                {
                    m_Corporate.Reset();
                    NotifyPropertyChanged(nameof(Corporate));
                }
            }
        }

        public CorporationInfo Corporate
        {
            get { return m_Corporate.Value; }
            set { SetObjectProperty(nameof(Corporate), m_Corporate, value); }
        }

        public int TitleId
        {
            get { return Convert.ToInt32(Attributes[CorpoActorAttributes.TitleId]); }
            set
            {
                if (SetAttribute(CorpoActorAttributes.TitleId, value))
                {
                    m_TitleRef.Reset();
                    NotifyPropertyChanged(nameof(TitleRef));
                }
            }
        }

        /// <summary>
        /// The title (director, officer, shareholder...).
        /// </summary>
        public ClassificationItem TitleRef
        {
            get { return m_TitleRef.Value; }
            set { SetObjectProperty(nameof(TitleRef), m_TitleRef, value); }
        }

        public int FunctionId
        {
            get { return Convert.ToInt32(Attributes[CorpoActorAttributes.FunctionId]); }
            set
            {
                if (SetAttribute(CorpoActorAttributes.FunctionId, value))
                {
                    m_FunctionRef.Reset();
                    NotifyPropertyChanged(nameof(FunctionRef));
                }
            }
        }

        /// <summary>
        /// The function under the title (president, secretary...).
        /// </summary>
        public ClassificationItem FunctionRef
        {
            get { return m_FunctionRef.Value; }
            set { SetObjectProperty(nameof(FunctionRef), m_FunctionRef, value); }
        }

        /// <summary>
        /// The share accounts of the shareholder, one a share category.
        /// </summary>
        public ShareAccountCollection Accounts
        {
            get { return m_Accounts.Value; }
            set
            {
                m_Accounts.Value = value;
                NotifyPropertyChanged(nameof(Accounts));
            }
        }

        /// <summary>
        /// True while one of the accounts holds shares.
        /// </summary>
        public bool HasShares
        {
            get { return Accounts.Any(x => x.SharesBalance > 0); }
        }

        /// <summary>
        /// A corporate actor whose accounts were used by share transactions stays.
        /// </summary>
        public bool CanRemoveCorpoActor
        {
            get { return IsNew || Accounts.All(x => x.IsNew || x.Transactions.Count == 0); }
        }

        /// <summary>
        /// The share of the votes of the corporation that the accounts carry, in percent.
        /// </summary>
        public decimal Votes
        {
            get
            {
                decimal votes = Accounts.Sum(x => x.NumberOfVotes);
                if (votes == 0 || Corporate == null)
                    return 0;

                // The corporation's other holders, and this one as it is now.
                decimal total = Corporate.CorpoActors.Where(x => x != this && (x.IsNew || x.Id != Id)).Sum(x => x.Accounts.Sum(a => a.NumberOfVotes)) + votes;
                return total == 0 ? 0 : votes * 100 / total;
            }
        }

        #endregion
    }
}
