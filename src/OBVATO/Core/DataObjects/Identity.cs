using System.ComponentModel;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A role of the database server: a user, a group or a domain. A member of a domain is named
    /// "DOMAIN\name" on the server (see DAIdentity.GetIdentifier).
    /// </summary>
    public abstract class Identity : INotifyPropertyChanged
    {
        private const string c_domainSeparator = "\\";

        protected string m_name;
        protected string m_domainName;

        protected Identity(string name, Context context)
            : this(null, name, context)
        {
        }

        protected Identity(string domainName, string name, Context context)
        {
            m_domainName = domainName;
            m_name = name;
            Context = context ?? Contexts.Instance.CurrentContext;
        }

        /// <summary>
        /// The domain part of "DOMAIN\name"; null when the name has none.
        /// </summary>
        public static string GetDomainName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            int separator = name.IndexOf(c_domainSeparator);
            return separator < 0 ? null : name.Substring(0, separator);
        }

        /// <summary>
        /// The server's id of the role (its oid).
        /// </summary>
        public uint Id { get; set; }

        public string Name
        {
            get { return m_name; }
        }

        public string DomainName
        {
            get { return m_domainName; }
        }

        public Context Context { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
