using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A person named on the access list of a restricted matter (its "China wall"). The entries
    /// that are not user defined are the reference persons of the matter (kept in step with its
    /// participants by BTAuthorizedMatterActor.SyncIntervenors). The user-defined ones are either
    /// inclusions or exclusions (IsExclusion). A restricted matter with an exclusion entry is
    /// open to everybody but the excluded; without one, only to the persons listed.
    /// </summary>
    public class AuthorizedMatterActor : BusinessObject
    {
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObject<Matter> m_Matter;

        public AuthorizedMatterActor(Context context = null) : base(context)
        {
        }

        public AuthorizedMatterActor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public AuthorizedMatterActor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, AuthorizedMatterUserAttributes.ActorId, false, Context);
            m_Matter = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, AuthorizedMatterUserAttributes.MatterId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAAuthorizedMatterActor(Context.Storage);
        }

        public override string ToString()
        {
            return Actor?.ToString() ?? string.Empty;
        }

        #region Properties

        public int MatterId
        {
            get { return Convert.ToInt32(Attributes[AuthorizedMatterUserAttributes.MatterId]); }
            set
            {
                if (SetAttribute(AuthorizedMatterUserAttributes.MatterId, value))
                {
                    m_Matter.Reset();
                    NotifyPropertyChanged(nameof(Matter));
                }
            }
        }

        public Matter Matter
        {
            get { return m_Matter.Value; }
            set { SetObjectProperty(nameof(Matter), m_Matter, value); }
        }

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[AuthorizedMatterUserAttributes.ActorId]); }
            set
            {
                if (SetAttribute(AuthorizedMatterUserAttributes.ActorId, value))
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

        /// <summary>
        /// The person is kept out of the matter (else let in).
        /// </summary>
        public bool IsExclusion
        {
            get { return Convert.ToBoolean(Attributes[AuthorizedMatterUserAttributes.IsExclusion] ?? false); }
            set { SetAttribute(AuthorizedMatterUserAttributes.IsExclusion, value); }
        }

        /// <summary>
        /// Entered by a user on the matter (else a reference person taken from the participants).
        /// </summary>
        public bool IsUserDefined
        {
            get { return Convert.ToBoolean(Attributes[AuthorizedMatterUserAttributes.IsUserDefined] ?? false); }
            set { SetAttribute(AuthorizedMatterUserAttributes.IsUserDefined, value); }
        }

        #endregion

        #region Access

        /// <summary>
        /// True when the actor may open the restricted matter: with exclusion entries on the
        /// matter, unless the actor is one of them; without, when the actor is listed. (The caller
        /// has checked that the matter is restricted.)
        /// </summary>
        public static bool HasAccess(int actorId, int matterId, Context context)
        {
            AuthorizedMatterActorCollection entries = new AuthorizedMatterActorCollection(context);
            if (entries.Load(new Criterion(MatterEntity.AuthorizedMatterActor, AuthorizedMatterUserAttributes.MatterId, matterId)) != Status.Success)
                return false;

            if (entries.Any(x => x.IsExclusion))
                return !entries.Any(x => x.IsExclusion && x.ActorId == actorId);
            return entries.Any(x => !x.IsExclusion && x.ActorId == actorId);
        }

        /// <summary>
        /// The SQL condition, for a query on matters, that the actor may open the matter of the
        /// row: the matter is not restricted (isRestrictedColumnName false or null; the test is
        /// left out when no column is given), or the rule of HasAccess holds for its entries.
        /// </summary>
        public static string GetHasAccessQuery(int actorId, string matterIdColumnName, string isRestrictedColumnName, Context context)
        {
            const string alias = "auth_ma";
            StorageAttributesMapper mapper = context.Storage.GetAttributesMapping(MatterEntity.AuthorizedMatterActor);
            string table = context.Storage.TableName(MatterEntity.AuthorizedMatterActor);
            string entriesOfMatter = "SELECT 1 FROM " + table + " " + alias +
                " WHERE " + alias + "." + mapper.Get(AuthorizedMatterUserAttributes.MatterId) + " = " + matterIdColumnName +
                " AND NOT " + alias + "." + mapper.Get(TrackingAttributes.Deleted);
            string exclusion = alias + "." + mapper.Get(AuthorizedMatterUserAttributes.IsExclusion);
            string ofActor = " AND " + alias + "." + mapper.Get(AuthorizedMatterUserAttributes.ActorId) + " = " + actorId;

            string rule = "(CASE WHEN EXISTS (" + entriesOfMatter + " AND " + exclusion + ")" +
                " THEN NOT EXISTS (" + entriesOfMatter + " AND " + exclusion + ofActor + ")" +
                " ELSE EXISTS (" + entriesOfMatter + " AND NOT " + exclusion + ofActor + ") END)";

            if (string.IsNullOrEmpty(isRestrictedColumnName))
                return rule;
            return "(NOT COALESCE(" + isRestrictedColumnName + ", false) OR " + rule + ")";
        }

        #endregion
    }
}
