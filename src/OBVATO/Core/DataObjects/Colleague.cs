/*
 * Links an employee to the employee whose colleague it is, with a role and a rank, all stored as
 * ids or values in attributes; the employees and the role are read lazily through holders. Each id
 * setter drops the matching cached object and announces it only on an actual change. A collection
 * can hand in an employee it already read through SetLoadedEmployee. Rank is kept under the shared
 * rank attribute.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An employee who works with another (ColleagueOf) in a role (an item of a classification),
    /// for a period, ranked among the colleagues.
    /// </summary>
    public class Colleague : LifetimeBusinessObject, IRankableObject
    {
        private LazyBusinessObject<Employee> m_EmployeeRef;
        private LazyBusinessObject<Employee> m_ColleagueOf;
        private LazyBusinessObject<ClassificationItem> m_Role;

        public Colleague(Context context = null) : base(context)
        {
        }

        public Colleague(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Colleague(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new colleague: the employee, for the object whose colleagues are kept (its id).
        /// </summary>
        public Colleague(Employee employee, BusinessObject colleagueOf, Context context = null) : base(context ?? employee?.Context)
        {
            // The context falls back to the employee's, and stays null when neither is given.
            // EmployeeRef is set through its property, so it goes through SetObjectProperty like
            // any edit.
            EmployeeRef = employee;
            // Only the id of colleagueOf is stored, and a null one leaves ColleagueOfId at 0.
            // ColleagueOf later reads an Employee by that id, whatever type colleagueOf was.
            if (colleagueOf != null)
                ColleagueOfId = colleagueOf.Id;
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_EmployeeRef = new LazyBusinessObject<Employee>(Singleton<EmployeeCreator>.Instance, this, ColleagueAttributes.EmployeeId, false, Context);
            // ColleagueOf is read with the employee creator as well, so the stored id is taken as
            // the id of an employee.
            m_ColleagueOf = new LazyBusinessObject<Employee>(Singleton<EmployeeCreator>.Instance, this, ColleagueAttributes.ColleagueOfId, false, Context);
            m_Role = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, ColleagueAttributes.RoleId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAColleague(Context.Storage);
        }

        public override string ToString()
        {
            // Reading EmployeeRef may trigger its lazy read; with no employee the result is empty
            // text.
            return EmployeeRef?.ToString() ?? string.Empty;
        }

        public int EmployeeId
        {
            // A missing attribute reads as 0, as for ColleagueOfId and RoleId.
            get { return Convert.ToInt32(Attributes[ColleagueAttributes.EmployeeId]); }
            set
            {
                // The cached employee is dropped and EmployeeRef announced only when SetAttribute
                // returns true.
                if (SetAttribute(ColleagueAttributes.EmployeeId, value))
                {
                    m_EmployeeRef.Reset();
                    NotifyPropertyChanged(nameof(EmployeeRef));
                }
            }
        }

        public Employee EmployeeRef
        {
            get { return m_EmployeeRef.Value; }
            set { SetObjectProperty(nameof(EmployeeRef), m_EmployeeRef, value); }
        }

        /// <summary>
        /// Gives the colleague its employee read by a collection, without reading it again.
        /// </summary>
        internal void SetLoadedEmployee(Employee value)
        {
            m_EmployeeRef.Value = value;
        }

        public int ColleagueOfId
        {
            get { return Convert.ToInt32(Attributes[ColleagueAttributes.ColleagueOfId]); }
            set
            {
                if (SetAttribute(ColleagueAttributes.ColleagueOfId, value))
                {
                    m_ColleagueOf.Reset();
                    NotifyPropertyChanged(nameof(ColleagueOf));
                }
            }
        }

        /// <summary>
        /// The employee whose colleague this is.
        /// </summary>
        public Employee ColleagueOf
        {
            get { return m_ColleagueOf.Value; }
            set { SetObjectProperty(nameof(ColleagueOf), m_ColleagueOf, value); }
        }

        public int RoleId
        {
            get { return Convert.ToInt32(Attributes[ColleagueAttributes.RoleId]); }
            set
            {
                if (SetAttribute(ColleagueAttributes.RoleId, value))
                {
                    m_Role.Reset();
                    NotifyPropertyChanged(nameof(Role));
                }
            }
        }

        public ClassificationItem Role
        {
            get { return m_Role.Value; }
            set { SetObjectProperty(nameof(Role), m_Role, value); }
        }

        public int Rank
        {
            // Kept under the shared RankAttributes key, not under a ColleagueAttributes one; a
            // missing value reads as 0.
            get { return Convert.ToInt32(Attributes[RankAttributes.Rank]); }
            set { SetAttribute(RankAttributes.Rank, value); }
        }
    }
}
