using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A fee (hourly rate) for a period: its code, amount and level (an item of the fee
    /// classification), how it applies to the rate it adjusts (Operation), and the employees and
    /// matter types it is limited to. CalculatedAmount and CalculatedFeeImposition hold what
    /// BTFee computed for a matter and an employee.
    /// </summary>
    public class Fee : LifetimeBusinessObject, IRankableObject
    {
        private LazyBusinessObject<ClassificationItem> m_Level;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;
        private Employee m_Employee;

        public Fee(Context context = null) : base(context)
        {
        }

        public Fee(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Fee(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Level = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, FeeAttributes.LevelId, false, Context);
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAFee(Context.Storage);
        }

        public override string ToString()
        {
            return Code ?? string.Empty;
        }

        public string Code
        {
            get { return Attributes[FeeAttributes.Code] as string; }
            set { SetAttribute(FeeAttributes.Code, value); }
        }

        /// <summary>
        /// The rate, or what Operation applies to the rate it adjusts.
        /// </summary>
        public decimal Amount
        {
            get { return Convert.ToDecimal(Attributes[FeeAttributes.Amount]); }
            set { SetAttribute(FeeAttributes.Amount, value); }
        }

        public string Description
        {
            get { return Attributes[FeeAttributes.Description] as string; }
            set { SetAttribute(FeeAttributes.Description, value); }
        }

        public FeeOperation Operation
        {
            get { return (FeeOperation)Convert.ToInt32(Attributes[FeeAttributes.Operation] ?? 0); }
            set { SetAttribute(FeeAttributes.Operation, (int)value); }
        }

        /// <summary>
        /// The object (employee, matter, client, office) the fee is set for, by class and id.
        /// </summary>
        public int? ObjectId
        {
            get { return Attributes[FeeAttributes.ObjectId] as int?; }
            set { SetNullableAttribute(FeeAttributes.ObjectId, value); }
        }

        public int ObjectClassId
        {
            get { return Attributes[FeeAttributes.ObjectClassId].CastTo<int>(); }
            set { SetAttribute(FeeAttributes.ObjectClassId, value); }
        }

        public int? LevelId
        {
            get { return Attributes[FeeAttributes.LevelId] as int?; }
            set
            {
                if (SetNullableAttribute(FeeAttributes.LevelId, value))
                {
                    m_Level.Reset();
                    NotifyPropertyChanged(nameof(Level));
                }
            }
        }

        /// <summary>
        /// The level of the fee: an item of the fee classification.
        /// </summary>
        public ClassificationItem Level
        {
            get { return m_Level.Value; }
            set { SetObjectProperty(nameof(Level), m_Level, value); }
        }

        /// <summary>
        /// The matter types the fee is limited to (none: all).
        /// </summary>
        public int[] MatterTypeIds
        {
            get { return Attributes[FeeAttributes.MatterTypeIds] as int[]; }
            set { SetAttribute(FeeAttributes.MatterTypeIds, value); }
        }

        /// <summary>
        /// The employees the fee is limited to (none: all).
        /// </summary>
        public int[] EmployeeIds
        {
            get { return Attributes[FeeAttributes.EmployeeIds] as int[]; }
            set { SetAttribute(FeeAttributes.EmployeeIds, value); }
        }

        public int Rank
        {
            get { return Convert.ToInt32(Attributes[RankAttributes.Rank]); }
            set { SetAttribute(RankAttributes.Rank, value); }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        /// <summary>
        /// The rate computed for a matter and an employee (not stored).
        /// </summary>
        public decimal CalculatedAmount { get; set; }

        /// <summary>
        /// The imposition of the matter the fee was chosen by (not stored).
        /// </summary>
        public FeeImposition CalculatedFeeImposition { get; set; }

        /// <summary>
        /// The employee the rate was computed for (not stored).
        /// </summary>
        public Employee CalculatedEmployee { get; set; }

        /// <summary>
        /// The employee the fee is set for (when it is set for an employee), read once.
        /// </summary>
        public Employee Employee
        {
            get
            {
                if (ObjectClassId != ClassIds.Get(typeof(Employee)) || !ObjectId.HasValue || ObjectId.Value == 0)
                    return null;
                if (m_Employee == null || m_Employee.Id != ObjectId.Value)
                    m_Employee = Singleton<EmployeeCreator>.Instance.Create(ObjectId.Value, Context);
                return m_Employee;
            }
        }

        /// <summary>
        /// The employees the fee is limited to (another name of EmployeeIds).
        /// </summary>
        public int[] EmployeeOverrideIds
        {
            get { return EmployeeIds; }
            set
            {
                EmployeeIds = value;
                NotifyPropertyChanged(nameof(EmployeeOverrideIds));
            }
        }

        /// <summary>
        /// The employees the fee is limited to, read.
        /// </summary>
        public IEnumerable<Employee> EmployeeOverrides
        {
            get
            {
                return (EmployeeIds ?? new int[0]).Distinct()
                    .Select(x => Singleton<EmployeeCreator>.Instance.Create(x, Context))
                    .Where(x => x != null).ToList();
            }
        }

        /// <summary>
        /// The matter types (classification items) the fee is limited to, read.
        /// </summary>
        public IEnumerable<ClassificationItem> MatterTypes
        {
            get
            {
                return (MatterTypeIds ?? new int[0]).Distinct()
                    .Select(x => Singleton<ClassificationItemCreator>.Instance.Create(x, Context))
                    .Where(x => x != null).ToList();
            }
        }

        /// <summary>
        /// The matter the rate was computed for (not stored).
        /// </summary>
        public Matter CalculatedMatter { get; set; }
    }
}
