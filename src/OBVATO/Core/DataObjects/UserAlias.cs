/*
 * Holds one extra lower-case user name that is tied to a login by UserLoginId, and can check
 * storage for the same name before it is saved. The login itself is read lazily through
 * m_UserLoginRef, which Initialize builds on the UserLoginId attribute, so UserLoginRef and
 * UserLoginId rest on the same stored key. Exists builds equality criteria on the lower-cased name
 * and counts the matches through a fresh UserAliasCollection on the same context.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Another user name a login can sign in with (kept in lower case).
    /// </summary>
    public class UserAlias : BusinessObject
    {
        /// <summary>
        /// Lazy reference to the owning login, keyed by the UserLoginId attribute; it is null until
        /// Initialize runs.
        /// </summary>
        private LazyBusinessObject<UserLogin> m_UserLoginRef;

        public UserAlias(Context context = null) : base(context)
        {
        }

        public UserAlias(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public UserAlias(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The base initialization runs first and the lazy reference is created afterwards, so
            // UserLoginRef depends on Initialize having run.
            m_UserLoginRef = new LazyBusinessObject<UserLogin>(Singleton<UserLoginCreator>.Instance, this, UserAliasAttributes.UserLoginId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAUserAlias(Context.Storage);
        }

        public override string ToString()
        {
            return UserName ?? string.Empty;
        }

        /// <summary>
        /// An alias of this user name is stored (for the login UserLoginId when it is set, for any
        /// login otherwise).
        /// </summary>
        public bool Exists()
        {
            // A null, empty or blank name never counts as stored, and in that case no query is
            // run.
            if (string.IsNullOrWhiteSpace(UserName))
                return false;

            Criteria criteria = new Criteria();
            // The name is lower-cased again for the query, so an alias set as "Bob" is looked up
            // as "bob".
            criteria.Add(new Criterion(CoreLoginEntity.UserAlias, UserAliasAttributes.UserName, UserName.ToLowerInvariant(), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            // Example: name "bob" with UserLoginId 7 gives two ANDed criteria, while with
            // UserLoginId 0 only the name criterion is used.
            if (UserLoginId > 0)
                criteria.Add(new Criterion(CoreLoginEntity.UserAlias, UserAliasAttributes.UserLoginId, UserLoginId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            // Only a count is queried and any count above zero returns true, including when the
            // only match is this alias's own stored row.
            return new UserAliasCollection(Context).QueryCount(criteria) > 0;
        }

        #region Properties

        /// <summary>
        /// The other user name (stored in lower case).
        /// </summary>
        public string UserName
        {
            get { return Attributes[UserAliasAttributes.UserName] as string; }
            // A null value stays null because the ?. skips the lower-casing, and any other value
            // is stored in lower case.
            set { SetAttribute(UserAliasAttributes.UserName, value?.ToLowerInvariant()); }
        }

        public int UserLoginId
        {
            get { return Attributes[UserAliasAttributes.UserLoginId].CastTo<int>(); }
            set { SetAttribute(UserAliasAttributes.UserLoginId, value); }
        }

        public UserLogin UserLoginRef
        {
            get { return m_UserLoginRef.Value; }
            // The new login is set on the lazy reference through the base, under the property's
            // name.
            set { SetObjectProperty(nameof(UserLoginRef), m_UserLoginRef, value); }
        }

        #endregion
    }
}
