/*
 * Records which fee code applies to a matter, and optionally to one employee, over a span between
 * Start and End. A validation rule registered under the Start property checks the two dates. The
 * matter, employee and fee objects are lazy wrappers that Initialize builds from their id
 * attributes. Changing MatterId or EmployeeId resets the matching wrapper and raises a change for
 * the object property, so the next read resolves the new id. The Fee link and LegacyFeeLevelId are
 * marked Obsolete and are used only inside blocks that silence warning 612.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The fee (by its code) imposed on an employee's time on a matter, for a period.
    /// </summary>
    public class FeeImposition : LifetimeBusinessObject
    {
        private LazyBusinessObject<Fee> m_Fee;
        private LazyBusinessObject<Matter> m_Matter;
        private LazyBusinessObject<Employee> m_Employee;

        public FeeImposition(Context context = null) : base(context)
        {
        }

        public FeeImposition(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public FeeImposition(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Matter = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, FeeImpositionAttributes.MatterId, false, Context);
            m_Employee = new LazyBusinessObject<Employee>(Singleton<EmployeeCreator>.Instance, this, FeeImpositionAttributes.EmployeeId, false, Context);
#pragma warning disable 612
            m_Fee = new LazyBusinessObject<Fee>(Singleton<FeeCreator>.Instance, this, FeeImpositionAttributes.FeeId, false, Context);
#pragma warning restore 612
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Ties ValidateStart to the Start property name, after the base rules have been
            // registered.
            ValidationManager.Register(nameof(Start), ValidateStart);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAFeeImposition(Context.Storage);
        }

        public override string ToString()
        {
            return FeeCode ?? string.Empty;
        }

        public int MatterId
        {
            // Convert.ToInt32 turns a null attribute into 0, so an imposition without a matter
            // reads MatterId 0.
            get { return Convert.ToInt32(Attributes[FeeImpositionAttributes.MatterId]); }
            set
            {
                // Only when SetAttribute returns true is the wrapper reset and Matter announced.
                // The next Matter read then resolves the new id instead of returning the matter
                // cached for the old one.
                if (SetAttribute(FeeImpositionAttributes.MatterId, value))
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

        public int? EmployeeId
        {
            get { return Attributes[FeeImpositionAttributes.EmployeeId].CastTo<int?>(); }
            set
            {
                // Does the same reset as MatterId, but through SetNullableAttribute, so writing
                // null clears the employee link.
                if (SetNullableAttribute(FeeImpositionAttributes.EmployeeId, value))
                {
                    m_Employee.Reset();
                    NotifyPropertyChanged(nameof(Employee));
                }
            }
        }

        public Employee Employee
        {
            get { return m_Employee.Value; }
            set { SetObjectProperty(nameof(Employee), m_Employee, value); }
        }

        /// <summary>
        /// The code of the fees imposed.
        /// </summary>
        /// <summary>
        /// The imposition starts on a date, not after its end.
        /// </summary>
        public void ValidateStart(ValidationResult result)
        {
            // A missing start fails first. With both dates set, a start after the end fails, for
            // example a start on day 10 and an end on day 5. An equal start and end, or no end at
            // all, passes.
            if (!Start.HasValue)
                result.ErrorMessage = CoreStrings.ErrorStartNotDefined;
            else if (End.HasValue && Start.Value > End.Value)
                result.ErrorMessage = CoreStrings.ErrorStartDateGreaterThanEnd;
        }

#pragma warning disable 612
        /// <summary>
        /// The fee of the imposition before FeeCode (the old fee_id column), which the migrations
        /// read to fill FeeCode.
        /// </summary>
        [Obsolete]
        public Fee Fee
        {
            get { return m_Fee.Value; }
            set { SetObjectProperty(nameof(Fee), m_Fee, value); }
        }

        /// <summary>
        /// The fee level of the imposition before FeeCode (the old fee_level_id column).
        /// </summary>
        [Obsolete]
        public int? LegacyFeeLevelId
        {
            // Read-only here: the value only ever comes from stored data.
            get { return Attributes[FeeImpositionAttributes.FeeLevelId].CastTo<int?>(); }
        }
#pragma warning restore 612

        public string FeeCode
        {
            get { return Attributes[FeeImpositionAttributes.FeeCode] as string; }
            set { SetAttribute(FeeImpositionAttributes.FeeCode, value); }
        }
    }
}
