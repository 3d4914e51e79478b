/*
 * Wraps a Colleague data object for binding. The employee and role identifiers are forwarded to
 * the underlying record, and each change also raises change notifications for the display values
 * that depend on it. The role is exposed as a ClassificationItemModel that is built on first read
 * and cached until the role id changes. The displayed name is read through the linked employee's
 * actor on every access.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
	public class ColleagueCollectionItemModel : LifetimeBusinessObjectModel
	{		
		#region Constructor

        public ColleagueCollectionItemModel(Colleague colleague) : base(colleague)
		{ }

		#endregion

		#region Public Properties

        public int EmployeeId
        {
            get { return Colleague.EmployeeId; }
            set
            {
                if (Colleague.EmployeeId != value)
                {
                    Colleague.EmployeeId = value;
                    NotifyPropertyChanged("EmployeeId");
                    // Name is derived from the employee reference, so it is announced together
                    // with EmployeeId even though it has no setter.
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public string Name
		{
			get 
            {
                Employee employee = Colleague.EmployeeRef;
                if(employee != null)
                {
                    Actor actor = employee.Actor;
                    if(actor != null)
                    {
                        return actor.DisplayName;
                    }
                }

                // An empty string, not null, is returned when either the employee or its actor is
                // missing, so bindings always receive a string.
                return string.Empty;
            }
		}

        public int RoleId
        {
            get { return Colleague.RoleId; }
            set
            {
                if (Colleague.RoleId != value)
                {
                    Colleague.RoleId = value;
                    // Clears the cached role model so the next Role read rebuilds it from the new
                    // classification; without this, Role would keep returning the previous one.
                    m_role = null;
                    NotifyPropertyChanged("RoleId");
                    NotifyPropertyChanged("Role");
                }
            }
        }

        /// <summary>
        /// Obtient ou défini la classification Roled'un employé (soit <see cref="ClassificationSystemIds.ColleagueRoleCode"/>).
        /// </summary>
        public ClassificationItemModel Role
        {
            get
            {
                ClassificationItem role = Colleague.Role;
                // The cache is filled only when the colleague has a role; with none, null is
                // returned and the next read tries again.
                if (m_role == null && role != null)
                {
                    m_role = new ClassificationItemModel(role);
                }
                return m_role;
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Obtient l'objet interne <see cref="Colleague"/> encapsulé par cet objet.
        /// </summary>
        internal Colleague Colleague
        {
            // Null when the wrapped Data is not a Colleague, in which case the properties above
            // throw on access.
            get { return Data as Colleague; }
        }
        #endregion
        #region Attributes
        private ClassificationItemModel m_role;
        #endregion
	}
}
