/*
 * Employee holds an actor's employment record as stored attributes plus lazily read links. The
 * actor and the office are single objects read by their ids. Fees, classifications, meta data,
 * colleagues and id numbers are dependent collections keyed on this record. Each id setter resets
 * its lazy object and notifies the object property, so id and object stay in step. Settings live
 * in the one meta data item whose object is EmployeeBaseMetaData. Colleague offices are gathered
 * through a narrow bulk read of the colleagues' employee records.
 */
using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The employee record of an actor of the firm, for a period: its position (employee position
    /// list), office, numbers, hourly rate, weekly time and color.
    /// </summary>
    public class Employee : LifetimeBusinessObject, IClassificableObject
    {
        /// <summary>
        /// The entity the Employee is stored under.
        /// </summary>
        public static readonly Enum Entity = BusinessEntity.Employee;

        private LazyBusinessObjectCollection<FeeCollection> m_Fees;
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObject<InfoBureau> m_InfoBureauRef;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;
        private LazyBusinessObjectCollection<ColleagueCollection> m_Colleagues;
        private LazyBusinessObjectCollection<IdNumberCollection> m_IdNumbers;
        private LocalizableString m_Position;

        public Employee(Context context = null) : base(context)
        {
        }

        public Employee(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Employee(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new employee record of the actor.
        /// </summary>
        public Employee(Actor actor, Context context = null) : base(context ?? actor?.Context)
        {
            // Assigning through the Actor property rather than by id lets the given actor object
            // be used as it is.
            Actor = actor;
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, EmployeeAttributes.ActorId, false, Context);
            m_InfoBureauRef = new LazyBusinessObject<InfoBureau>(Singleton<InfoBureauCreator>.Instance, this, EmployeeAttributes.InfoBureauId, false, Context);
            // The dependent collections are matched on this employee through the child attribute
            // given here: classifications, meta data, id numbers and fees by ObjectId, and
            // colleagues by ColleagueOfId.
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
            m_MetaDataCollection = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
            m_Colleagues = CreateLazyDependency(Singleton<ColleagueCollectionCreator>.Instance, ColleagueAttributes.ColleagueOfId);
            m_IdNumbers = CreateLazyDependency(Singleton<IdNumberCollectionCreator>.Instance, IdNumberAttributes.ObjectId);
            m_Fees = CreateLazyDependency(Singleton<FeeCollectionCreator>.Instance, FeeAttributes.ObjectId);
        }

        /// <summary>
        /// The fees (rates) given to it.
        /// </summary>
        public FeeCollection Fees
        {
            get { return m_Fees.Value; }
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAEmployee(Context.Storage);
        }

        public override string ToString()
        {
            // An employee without a readable actor shows as an empty string.
            return Actor?.DisplayName ?? string.Empty;
        }

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[EmployeeAttributes.ActorId]); }
            set
            {
                // The lazy actor is reset only when SetAttribute reports a change, so writing the
                // same id again keeps the loaded actor.
                if (SetAttribute(EmployeeAttributes.ActorId, value))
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

        public LocalizableString Position
        {
            get
            {
                // The position is resolved from the employee position list and cached. With no
                // stored position the property stays null and is looked up again at each read.
                if (m_Position == null && Attributes[EmployeeAttributes.Position] != null)
                    m_Position = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.EmployeePosition, Convert.ToInt32(Attributes[EmployeeAttributes.Position]), Context);
                return m_Position;
            }
            // m_Position is passed by ref so SetAttribute can update the cached string together
            // with the stored id.
            set { SetAttribute(EmployeeAttributes.Position, value, ref m_Position); }
        }

        public int InfoBureauId
        {
            get { return Convert.ToInt32(Attributes[EmployeeAttributes.InfoBureauId]); }
            set
            {
                // A changed office id resets the lazy office and notifies InfoBureauRef, as
                // ActorId does for Actor.
                if (SetAttribute(EmployeeAttributes.InfoBureauId, value))
                {
                    m_InfoBureauRef.Reset();
                    NotifyPropertyChanged(nameof(InfoBureauRef));
                }
            }
        }

        /// <summary>
        /// The office the employee works at.
        /// </summary>
        public InfoBureau InfoBureauRef
        {
            get { return m_InfoBureauRef.Value; }
            set { SetObjectProperty(nameof(InfoBureauRef), m_InfoBureauRef, value); }
        }

        /// <summary>
        /// The employee's number in the bar (or professional order).
        /// </summary>
        public string OrderMemberNumber
        {
            get { return Attributes[EmployeeAttributes.OrderMemberNumber] as string; }
            set { SetAttribute(EmployeeAttributes.OrderMemberNumber, value); }
        }

        public string InternalEmployeeNumber
        {
            get { return Attributes[EmployeeAttributes.InternalEmployeeNumber] as string; }
            set { SetAttribute(EmployeeAttributes.InternalEmployeeNumber, value); }
        }

        public decimal? HourlyRate
        {
            // The stored value must be boxed as decimal; otherwise, or when empty, it reads as
            // null.
            get { return Attributes[EmployeeAttributes.HourlyRate] as decimal?; }
            set { SetNullableAttribute(EmployeeAttributes.HourlyRate, value); }
        }

        public decimal? WeeklyTime
        {
            get { return Attributes[EmployeeAttributes.WeeklyTime] as decimal?; }
            set { SetNullableAttribute(EmployeeAttributes.WeeklyTime, value); }
        }

        public string Color
        {
            get { return Attributes[EmployeeAttributes.Color] as string; }
            set { SetAttribute(EmployeeAttributes.Color, value); }
        }

        /// <summary>
        /// Employed today.
        /// </summary>
        public bool IsActive
        {
            // This is evaluated at every read against today's local date, so the result can change
            // without any edit.
            get { return IsAlive(DateTime.Today); }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        public MetaDataCollection MetaDataCollection
        {
            get { return m_MetaDataCollection.Value; }
        }

        /// <summary>
        /// The meta data of the employee's own settings.
        /// </summary>
        public MetaData EmployeeMetaData
        {
            // Returns the first meta data item whose object is EmployeeBaseMetaData, or null when
            // there is none. Reading it loads MetaDataCollection.
            get { return MetaDataCollection.FirstOrDefault(x => x.MetaDataObject is EmployeeBaseMetaData); }
            set
            {
                // The item holding the settings is replaced (as Matter replaces its meta data).
                MetaData current = EmployeeMetaData;
                // Setting the item already held does nothing and raises no change.
                if (ReferenceEquals(current, value))
                    return;
                // Only the first matching item is removed. Setting null just removes it, which
                // leaves no settings item.
                if (current != null)
                    MetaDataCollection.Remove(current);
                if (value != null)
                    MetaDataCollection.Add(value);
                NotifyPropertyChanged(nameof(EmployeeMetaData));
            }
        }

        /// <summary>
        /// The employees who work with this one.
        /// </summary>
        public ColleagueCollection Colleagues
        {
            get { return m_Colleagues.Value; }
        }

        /// <summary>
        /// The offices of the employee's colleagues (each once), read in one query.
        /// </summary>
        public System.Collections.Generic.IEnumerable<int> GetColleaguesBureauIds()
        {
            // Only the InfoBureauId attribute is requested, so the colleagues' records are read
            // narrowly in one call.
            EmployeeCollection employees = Colleagues.LoadEmployees(new Enum[] { EmployeeAttributes.InfoBureauId });
            // 0 stands for no office and is dropped. Duplicates collapse in first-seen order, and
            // the list is built at once: offices 3, 0, 3, 8 give [3, 8].
            return employees.Select(x => x.InfoBureauId).Where(x => x != 0).Distinct().ToList();
        }

        /// <summary>
        /// The identification numbers of the employee (bar number...).
        /// </summary>
        public IdNumberCollection IdNumbers
        {
            get { return m_IdNumbers.Value; }
        }
    }
}
