using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The privileges one database user holds on one object of a schema (a function, a sequence
    /// or a table): each kind reads its privileges through its own data access class.
    /// </summary>
    public abstract class AccessPrivileges
    {
        protected AccessPrivileges(string userName, Context context = null)
        {
            UserName = userName;
            // A null context falls back to the current context.
            Context = context ?? Singleton<Contexts>.Instance.CurrentContext;
        }

        /// <summary>The database user (role) that holds the privileges.</summary>
        public string UserName { get; set; }

        public Context Context { get; private set; }

        internal abstract DAAccessPrivileges GetDataAccessInstance();

        public override string ToString()
        {
            return UserName;
        }
    }
}
