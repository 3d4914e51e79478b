/*
 * Wraps the stored interest rates in bindable models for editing and saves them back as one
 * collection. InterestRateEditModel loads every InterestRate for its context the first time
 * InterestRates is read and wraps that collection in InterestRateCollectionModel, which creates
 * one InterestRateItemModel per rate. Each item model reads and writes the underlying rate
 * directly and checks its own start date, while the edit model adds a check that no two rates are
 * active at the same time. Save writes the loaded collection only when the collection model
 * reports itself valid.
 */
using System;
using OBVATO.Core;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class InterestRateCollectionModel : BusinessObjectCollectionModel<InterestRateItemModel, InterestRate>
    {
        //
        //  Constructors
        //
        public InterestRateCollectionModel(InterestRateCollection interestRates)
            : base(interestRates)
        {
            InitializeCollection();
        }

        //
        //  Public properties
        //

        public override string Name
        {
            get { return ""; }
        }

        //
        //  Internal methods
        //

        protected override InterestRateItemModel CreateItem(InterestRate sourceItem)
        {
            // Each source rate gets its own item model; GetSourceItem below maps an item model
            // back to that same rate.
            return new InterestRateItemModel(sourceItem);
        }
        protected override InterestRate GetSourceItem(InterestRateItemModel item)
        {
            return item.InterestRate;
        }
    }
    public class InterestRateItemModel : BusinessObjectModel
    {
        //
        // Constructor
        //

        public InterestRateItemModel(InterestRate interestRate)
            : base(interestRate)
        {
        }

        //
        //  Public properties
        //

        public DateTime? Start
        {
            get { return InterestRate.Start; }
            set
            {
                // Setters write straight into the wrapped rate and notify only when the value
                // really changes; the other properties follow the same pattern.
                if (InterestRate.Start != value)
                {
                    InterestRate.Start = value;
                    NotifyPropertyChanged("Start");
                }
            }
        }
        public DateTime? End
        {
            get { return InterestRate.End; }
            set
            {
                if (InterestRate.End != value)
                {
                    InterestRate.End = value;
                    NotifyPropertyChanged("End");
                }
            }
        }
        public decimal YearlyRate
        {
            get { return InterestRate.YearlyRate; }
            set
            {
                if (InterestRate.YearlyRate != value)
                {
                    InterestRate.YearlyRate = value;
                    NotifyPropertyChanged("YearlyRate");
                }
            }
        }

        public string Reference
        {
            get { return InterestRate.Reference; }
            set
            {
                if (InterestRate.Reference != value)
                {
                    InterestRate.Reference = value;
                    NotifyPropertyChanged("Reference");
                }
            }
        }

        //
        //  Internal properties
        //

        internal InterestRate InterestRate
        {
            // The wrapped data object viewed as an InterestRate; every property of this model
            // reads and writes through it.
            get { return Data as InterestRate; }
        }

        //
        //  Protected methods
        //
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Only Start has a registered rule here, and that rule reads End as well.
            ValidationManager.Register("Start", ValidateStart);
        }

        //
        //  Private methods
        //
        private void ValidateStart(ValidationResult result)
        {
            // A start date is required; an end date is optional, but when present it must be
            // strictly later, so a Start equal to End is reported as an error.
            if (!Start.HasValue)
            {
                result.ErrorMessage = CoreStrings.ErrorStartNotDefined;
            }
            else if (End != null && End <= Start)
            {
                result.ErrorMessage = CoreStrings.ErrorStartDateGreaterThanEnd;
            }
        }
    }
    public class InterestRateEditModel : ValidableObjectModel
    {
        //
        // Private variables
        //

        private InterestRateCollectionModel m_InterestRates; 
        private InterestRateCollection m_InterestRateSource;

        //
        // Constructors
        //
        public InterestRateEditModel(Context context)
        {
            Context = context;
        }

        //
        //  Public methods
        //

        public Status Save()
        {
            // Reading InterestRates here also triggers the first load, which is what sets
            // m_InterestRateSource before it is saved on the next line. Only the collection
            // model's validity gates the save.
            if (InterestRates.IsValid())
            {
                return m_InterestRateSource.Save();
            }

            return Status.Error;
        }

        public string GetErrorMsg()
        {
            return InterestRates.GetCollectionErrorMsg("  • ");
        }
        //
        //  Public properties
        //

        public Context Context { get; set; }
        public InterestRateCollectionModel InterestRates
        {
            get
            {
                // The source is created and loaded with no criteria, so all interest rates of the
                // context are edited together; later reads reuse the same instance and keep its
                // edits.
                if (m_InterestRates == null)
                {
                    m_InterestRateSource = new InterestRateCollection(Context);
                    m_InterestRateSource.Load();
                    m_InterestRates = new InterestRateCollectionModel(m_InterestRateSource);
                }
                return m_InterestRates;
            }
        }
        //
        //  Protected methods
        //
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("InterestRates", ValidateInterestRates);
        }

        //
        //  Private methods
        //

        private void ValidateInterestRates(ValidationResult result)
        {
            // The overlap check runs only once the rates have been loaded; before that no error is
            // reported.
            if (m_InterestRateSource != null && OBVATO.Core.BusinessTools.BTLifeTimeBO.HasBOActiveAtSameTime(m_InterestRateSource))
            {
                result.ErrorMessage = ModelStrings.InterestRateDuplicateError;
            }
        }

  
    }
}
