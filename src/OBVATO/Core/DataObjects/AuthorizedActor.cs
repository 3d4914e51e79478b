using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A user (by the actor of its login) named on the access list of a restricted actor (the
    /// target). As for matters: a restricted actor with an exclusion entry is open to everybody
    /// but the excluded; without one, only to the users listed.
    /// </summary>
    public class AuthorizedActor : BusinessObject
    {
        private LazyBusinessObject<Actor> m_TargetActor;
        private LazyBusinessObject<Actor> m_LoginActor;

        public AuthorizedActor(Context context = null) : base(context)
        {
        }

        public AuthorizedActor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public AuthorizedActor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_TargetActor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, AuthorizedActorAttributes.TargetActorId, false, Context);
            m_LoginActor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, AuthorizedActorAttributes.LoginActorId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAAuthorizedActor(Context.Storage);
        }

        public override string ToString()
        {
            return LoginActor?.ToString() ?? string.Empty;
        }

        #region Properties

        /// <summary>
        /// The restricted actor.
        /// </summary>
        public int TargetActorId
        {
            get { return Convert.ToInt32(Attributes[AuthorizedActorAttributes.TargetActorId]); }
            set
            {
                if (SetAttribute(AuthorizedActorAttributes.TargetActorId, value))
                {
                    m_TargetActor.Reset();
                    NotifyPropertyChanged(nameof(TargetActor));
                }
            }
        }

        public Actor TargetActor
        {
            get { return m_TargetActor.Value; }
            set { SetObjectProperty(nameof(TargetActor), m_TargetActor, value); }
        }

        /// <summary>
        /// The actor of the user let in (or kept out).
        /// </summary>
        public int LoginActorId
        {
            get { return Convert.ToInt32(Attributes[AuthorizedActorAttributes.LoginActorId]); }
            set
            {
                if (SetAttribute(AuthorizedActorAttributes.LoginActorId, value))
                {
                    m_LoginActor.Reset();
                    NotifyPropertyChanged(nameof(LoginActor));
                }
            }
        }

        public Actor LoginActor
        {
            get { return m_LoginActor.Value; }
            set { SetObjectProperty(nameof(LoginActor), m_LoginActor, value); }
        }

        /// <summary>
        /// The user is kept out of the actor (else let in).
        /// </summary>
        public bool IsExclusion
        {
            get { return Convert.ToBoolean(Attributes[AuthorizedActorAttributes.IsExclusion] ?? false); }
            set { SetAttribute(AuthorizedActorAttributes.IsExclusion, value); }
        }

        #endregion

        #region Access

        /// <summary>
        /// True when the user whose actor is loginActorId may open the restricted actor: with
        /// exclusion entries on it, unless the user is one of them; without, when listed. (The
        /// caller has checked that the actor is restricted.)
        /// </summary>
        public static bool HasAccess(int loginActorId, int targetActorId, Context context)
        {
            AuthorizedActorCollection entries = new AuthorizedActorCollection(context);
            if (entries.Load(new Criterion(BusinessEntity.AuthorizedActor, AuthorizedActorAttributes.TargetActorId, targetActorId)) != Status.Success)
                return false;

            if (entries.Any(x => x.IsExclusion))
                return !entries.Any(x => x.IsExclusion && x.LoginActorId == loginActorId);
            return entries.Any(x => !x.IsExclusion && x.LoginActorId == loginActorId);
        }

        /// <summary>
        /// The SQL condition, for a query on actors, that the user may open the actor of the row:
        /// it is not restricted (isRestrictedColumnName false or null; left out when no column is
        /// given), or the rule of HasAccess holds for its entries.
        /// </summary>
        public static string GetHasAccessQuery(int loginActorId, string targetActorIdColumnName, string isRestrictedColumnName, Context context)
        {
            const string alias = "auth_a";
            StorageAttributesMapper mapper = context.Storage.GetAttributesMapping(BusinessEntity.AuthorizedActor);
            string table = context.Storage.TableName(BusinessEntity.AuthorizedActor);
            string entriesOfActor = "SELECT 1 FROM " + table + " " + alias +
                " WHERE " + alias + "." + mapper.Get(AuthorizedActorAttributes.TargetActorId) + " = " + targetActorIdColumnName +
                " AND NOT " + alias + "." + mapper.Get(TrackingAttributes.Deleted);
            string exclusion = alias + "." + mapper.Get(AuthorizedActorAttributes.IsExclusion);
            string ofUser = " AND " + alias + "." + mapper.Get(AuthorizedActorAttributes.LoginActorId) + " = " + loginActorId;

            string rule = "(CASE WHEN EXISTS (" + entriesOfActor + " AND " + exclusion + ")" +
                " THEN NOT EXISTS (" + entriesOfActor + " AND " + exclusion + ofUser + ")" +
                " ELSE EXISTS (" + entriesOfActor + " AND NOT " + exclusion + ofUser + ") END)";

            if (string.IsNullOrEmpty(isRestrictedColumnName))
                return rule;
            return "(NOT COALESCE(" + isRestrictedColumnName + ", false) OR " + rule + ")";
        }

        #endregion
    }
}
