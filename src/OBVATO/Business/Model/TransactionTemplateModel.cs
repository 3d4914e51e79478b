/*
 * Wraps a FinancialTemplate data object as an editable transaction template whose schedule is held
 * in a separately loaded and saved Periodicity. Name and Description are localizable strings,
 * created on first read with the template's tracker paused. Periodicity is built on first access
 * from PeriodicityId, is given a fresh definition when that id is 0, and forwards its IsDirty
 * notifications. Save writes the periodicity first, copies its Id into PeriodicityId, then saves
 * the base object, all inside one storage transaction. DetachData drops every cached object so the
 * next access rebuilds them from the newly attached data.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core;
using OBVATO.Core.Storage;
using OBVATO.Core.MetaData;
using OBVATO.Classes;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Subclasses supply the transaction description, the stored periodicity id and the postings
    /// collection.
    /// </summary>
    public abstract class TransactionTemplateModel : BusinessObjectModel
    {
        public abstract string TransactionDescription { get; set; }
        public abstract int PeriodicityId { get; set;  }
        public abstract PostingTemplateCollectionModel Postings { get; }

        private Periodicity m_Periodicity;

        /// <summary>
        /// Null means the type has not been derived yet; DetachData resets it to null.
        /// </summary>
        private PeriodictyType? m_PeriodicityType;

        private FinancialTemplate m_FinancialTemplate;

        public TransactionTemplateModel(FinancialTemplate model)
            : base(model)
        {
            // Reading Periodicity here creates and loads it during construction, using the base's
            // PeriodicityId and Context.
            StatutoryHolidays holidays = BTStatutoryHolidays.GetBySystemId(StatutoryHolidaysSystemId.CivicDays, Context);
            
            if (holidays != null)
            {
                // Only a differing holiday id is written, and the write happens between
                // Tracker.Stop and Tracker.Start on the periodicity.
                if (Periodicity.Definition.StatutoryHolidaysId != holidays.Id)
                {
                    Periodicity.Tracker.Stop();
                    Periodicity.Definition.StatutoryHolidaysId = holidays.Id;
                    Periodicity.Tracker.Start();
                }
            }
        }

        public virtual DateTime ComputeNextTime()
        {
            // StartingDate is null when Data is null, and then .Value throws
            // InvalidOperationException.
            return Periodicity.ComputeNextTime(StartingDate.Value);
        }

        public LocalizableString Name
        {
            get
            {
                // The string is created only when missing, under the key "financial_model_name",
                // with the template tracker paused around the assignment.
                if (FinancialTemplate.Name == null)
                {                    
                    FinancialTemplate.Tracker.Pause();
                    FinancialTemplate.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("financial_model_name", string.Empty, null, Context, false, 0, 0);
                    FinancialTemplate.Tracker.Resume();
                }

                return FinancialTemplate.Name;
            }
            set
            {
                // Only a differing value is stored and raises the Name notification.
                if (FinancialTemplate.Name != value)
                {
                    FinancialTemplate.Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public string NameString
        {
            // Goes through Name, so reading or writing the text also creates a missing localizable
            // string.
            get { return Name.Value; }
            set
            {
                if (Name.Value != value)
                {
                    Name.Value = value;
                    NotifyPropertyChanged("NameString");
                }
            }
        }

        public LocalizableString Description
        {
            get
            {
                // Same lazy creation as Name, under the key "financial_model_description".
                if (FinancialTemplate.Description == null)
                {
                    FinancialTemplate.Tracker.Pause();
                    FinancialTemplate.Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("financial_model_description", string.Empty, null, Context, false, 0, 0); 
                    FinancialTemplate.Tracker.Resume();
                }

                return FinancialTemplate.Description;
            }
            set
            {
                if (FinancialTemplate.Description != value)
                {
                    FinancialTemplate.Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        public string DescriptionString
        {
            get { return Description.Value; }
            set
            {
                if (Description.Value != value)
                {
                    Description.Value = value;
                    NotifyPropertyChanged("DescriptionString");
                }
            }
        }

        protected Periodicity Periodicity
        {
            get
            {
                if (m_Periodicity == null)
                {
                    m_Periodicity = new Periodicity(PeriodicityId, Context);
                    // For an id of 0 the loaded definition is replaced. PeriodicityType's getter
                    // sees m_Periodicity already assigned, so it does not re-enter this block. If
                    // no type is cached and Data or Definition is null, it falls back to
                    // OneTimeOnly.
                    m_Periodicity.Load();

                    if (PeriodicityId == 0)
                    {
                        m_Periodicity.Definition = PeriodicityDefinition.Create(Context, PeriodicityType);
                    }

                    m_Periodicity.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(m_Periodicity_PropertyChanged);
                    // Cleared after loading and default setup, so those steps do not leave tracker
                    // changes behind.
                    m_Periodicity.Tracker.Clear();
                }

                return m_Periodicity;
            }
        }

        void m_Periodicity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsDirty is forwarded, under the same name, so listeners on this model see
            // periodicity edits change dirtiness.
            if (e.PropertyName == "IsDirty")
            {
                NotifyPropertyChanged(e.PropertyName);
            }
        }

        public PeriodictyType PeriodicityType
        {
            get
            {
                if (m_PeriodicityType == null)
                {
                    if (Data != null && Periodicity != null && Periodicity.Definition != null)
                    {
                        // Cached after the first successful derivation, so later definition edits
                        // made outside the setter are not reflected until DetachData.
                        m_PeriodicityType = Core.MetaData.PeriodicityDefinition.GetPeriodicityType(Periodicity.Definition);
                    }
                    else
                    {
                        m_PeriodicityType = PeriodictyType.OneTimeOnly;
                    }
                }

                // Safe cast, because the branch above always assigns a value.
                return (PeriodictyType)m_PeriodicityType;
            }
            set
            {
                if (m_PeriodicityType != value)
                {
                    m_PeriodicityType = value;

                    if (Periodicity != null)
                    {
                        // Replaces the definition object, so settings on the old one, such as
                        // Frequencies and the holiday id set in the constructor, are not carried
                        // over by this code.
                        Periodicity.Definition = PeriodicityDefinition.Create(Context, (PeriodictyType)m_PeriodicityType);
                    }
                    
                    NotifyPropertyChanged("PeriodicityType");
                }
            }
        }

        public int Frequencies
        {
            get
            {
                if (Data != null && Periodicity != null && Periodicity.Definition != null)
                {
                    return Periodicity.Definition.Frequencies;
                }

                // 0 stands for "no schedule available" when data or definition is missing.
                return 0;
            }
            set
            {
                if (Periodicity.Definition.Frequencies != value)
                {
                    if (Data != null && Periodicity != null && Periodicity.Definition != null)
                    {
                        Periodicity.Definition.Frequencies = value;
                    }

                    // Raised whenever the value differs, even if the guard above skipped the
                    // assignment.
                    NotifyPropertyChanged("Frequencies");
                }
            }
        }

        public DateTime? StartingDate
        {
            get
            {
                if (Data != null && Periodicity != null)
                {
                    return Periodicity.StartingDate;
                }

                return null;
            }
            set
            {
                // A null value raises the notification but leaves the periodicity's starting date
                // unchanged.
                if (Periodicity.StartingDate != value)
                {
                    if (Data != null && Periodicity != null && value != null)
                    {
                        Periodicity.StartingDate = (DateTime)value;
                    }

                    NotifyPropertyChanged("StartingDate");
                }
            }
        }

        public FinancialTemplate GetFinancialTemplate()
        {
            return FinancialTemplate;
        }

        protected override void AttachData()
        {
            base.AttachData();
            // By the INotifyPropertyChanged convention, a null property name tells listeners that
            // every property may have changed.
            NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();
            m_FinancialTemplate = null;
            m_PeriodicityType = null;

            if (m_Periodicity != null)
            {
                // Removing a new delegate works because delegates compare equal by target and
                // method.
                m_Periodicity.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(m_Periodicity_PropertyChanged);
                m_Periodicity = null;
            }

            // Both string keys are reset for this Context, alongside the caches cleared above.
            Singleton<LocalizableStringManager>.Instance.ResetStringList("financial_model_name", Context);
            Singleton<LocalizableStringManager>.Instance.ResetStringList("financial_model_description", Context);
        }

        public override Status Save()
        {
            return Context.Storage.Transaction(new DbStorage.MethodInTransaction(delegate()
            {
                // The periodicity must be saved first because the base save stores PeriodicityId,
                // which is only known after this save. For example, a new schedule with id 0 gets
                // its real Id here and is copied in below.
                Status result = Periodicity.Save();

                // A non-Ok status skips the base save and is returned as is.
                if (result == Status.Ok)
                {
                    PeriodicityId = Periodicity.Id;
                    result = base.Save();
                }

                return result;
            }), true, false);
        }

        public override bool IsDirty
        {
            get
            {
                // The periodicity counts as dirty only when both its own flag and its tracker
                // report changes.
                return base.IsDirty || (Periodicity.IsDirty && Periodicity.Tracker.IsDirty);
            }
        }

        internal FinancialTemplate FinancialTemplate
        {
            get
            {
                if (m_FinancialTemplate == null)
                {
                    // "as" yields null when Data is not a FinancialTemplate. A null result is not
                    // kept, so the conversion is retried on each read until it succeeds or
                    // DetachData runs.
                    m_FinancialTemplate = Data as FinancialTemplate;
                }

                return m_FinancialTemplate;
            }
        }
    }
}
