/*
 * Exposes a stored FinancialTemplate and its InvoiceModelDef definition as a bindable model for
 * editing invoice template settings. Most properties read and write straight through to
 * InvoiceTemplateMetaData and raise a change notification only when the new value differs. The
 * code mapping, the mapping behavior item models, the document list and the payer-reference
 * licence check are loaded lazily and cached in fields. Changing CodeMappingId drops the cached
 * mapping and empties the behaviors, and DetachData clears every cache except the licence flag.
 * Edits to the behavior and document collections reach the definition only when Save copies them
 * back before calling the base Save.
 */
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using OBVATO.Core.ClientContext;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.ThirdParty;
using OBVATO.Licensing;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Model over a FinancialTemplate whose Definition is expected to be an InvoiceModelDef; nearly
    /// all state lives in that definition rather than in fields here.
    /// </summary>
    public class InvoiceTemplateModel : BusinessObjectModel
    {
        public const int c_DefaultActivityCodeId = -1;

        /// <summary>
        /// The template becomes the base's Data, which the internal FinancialTemplate property
        /// later casts back and caches.
        /// </summary>
        public InvoiceTemplateModel(FinancialTemplate model)
            : base(model)
        {
        }

        #region Properties
        public LocalizableString Name
        {
            // Reading Name fills in an empty localizable string the first time when none is
            // stored, so callers always get a non-null value.
            get
            {
                if (FinancialTemplate.Name == null)
                {
                    // The tracker is paused only around the default assignment, so a plain read
                    // keeps that assignment out of the tracker; the pause must be matched by the
                    // Resume below.
                    FinancialTemplate.Tracker.Pause();
                    FinancialTemplate.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(
                            "financial_model_name", string.Empty, null, Context);
                    FinancialTemplate.Tracker.Resume();
                }

                return FinancialTemplate.Name;
            }
            set 
            {
                // Comparison uses the LocalizableString inequality operator, and notification
                // fires only on a difference, so assigning the current value raises nothing.
                if (FinancialTemplate.Name != value)
                {
                    FinancialTemplate.Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public LocalizableString Description
        {
            get
            {
                // Same lazy default as Name, created under its own key so the two strings stay
                // distinct objects.
                if (FinancialTemplate.Description == null)
                {
                    FinancialTemplate.Tracker.Pause();
                    FinancialTemplate.Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(
                            "financial_model_description", string.Empty, null, Context);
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

        /// <summary>
        /// Like every flag and count that follows, this is a pass-through to the definition: the
        /// setter writes and notifies only when the value differs, so repeated assignment of the
        /// same value never raises PropertyChanged.
        /// </summary>
        public bool PrintFeeAmount
        {
            get
            {
                return InvoiceTemplateMetaData.PrintFeeAmount;
            }
            set
            {
                if (InvoiceTemplateMetaData.PrintFeeAmount != value)
                {
                    InvoiceTemplateMetaData.PrintFeeAmount = value;
                    NotifyPropertyChanged("PrintFeeAmount");
                }
            }
        }

        public bool PrintZero
        {
            get
            {
                return InvoiceTemplateMetaData.PrintZero;
            }
            set
            {
                if (InvoiceTemplateMetaData.PrintZero != value)
                {
                    InvoiceTemplateMetaData.PrintZero = value;
                    NotifyPropertyChanged("PrintZero");
                }
            }
        }

        public bool PrintEmployeeInitial
        {
            get
            {
                return InvoiceTemplateMetaData.PrintEmployeeInitial;
            }
            set
            {
                if (InvoiceTemplateMetaData.PrintEmployeeInitial != value)
                {
                    InvoiceTemplateMetaData.PrintEmployeeInitial = value;
                    NotifyPropertyChanged("PrintEmployeeInitial");
                }
            }
        }

        public bool PrintActivityTime
        {
            get
            {
                return InvoiceTemplateMetaData.PrintActivityTime;
            }
            set
            {
                if (InvoiceTemplateMetaData.PrintActivityTime != value)
                {
                    InvoiceTemplateMetaData.PrintActivityTime = value;
                    NotifyPropertyChanged("PrintActivityTime");
                }
            }
        }

        public bool PrintTotalTime
        {
            get
            {
                return InvoiceTemplateMetaData.PrintTotalTime;
            }
            set
            {
                if (InvoiceTemplateMetaData.PrintTotalTime != value)
                {
                    InvoiceTemplateMetaData.PrintTotalTime = value;
                    NotifyPropertyChanged("PrintTotalTime");
                }
            }
        }

        public bool PrintFeeBreakdown
        {
            get
            {
                return InvoiceTemplateMetaData.PrintFeeBreakdown;
            }
            set
            {
                if (InvoiceTemplateMetaData.PrintFeeBreakdown != value)
                {
                    InvoiceTemplateMetaData.PrintFeeBreakdown = value;
                    NotifyPropertyChanged("PrintFeeBreakdown");
                }
            }
        }

        public bool PrintFeeAndOutlayCumulative
        {
            get
            {
                return InvoiceTemplateMetaData.PrintFeeAndOutlayCumulative;
            }
            set
            {
                if (InvoiceTemplateMetaData.PrintFeeAndOutlayCumulative != value)
                {
                    InvoiceTemplateMetaData.PrintFeeAndOutlayCumulative = value;
                    NotifyPropertyChanged("PrintFeeAndOutlayCumulative");
                }
            }
        }

        public bool PrintPreviousBalance
        {
            get
            {
                return InvoiceTemplateMetaData.PrintPreviousBalance;
            }
            set
            {
                if (InvoiceTemplateMetaData.PrintPreviousBalance != value)
                {
                    InvoiceTemplateMetaData.PrintPreviousBalance = value;
                    NotifyPropertyChanged("PrintPreviousBalance");
                }
            }
        }

        public bool PrintFeeDate
        {
            get
            {
                return InvoiceTemplateMetaData.PrintFeeDate;
            }
            set
            {
                if (InvoiceTemplateMetaData.PrintFeeDate != value)
                {
                    InvoiceTemplateMetaData.PrintFeeDate = value;
                    NotifyPropertyChanged("PrintFeeDate");
                }
            }
        }

        public bool PrintOutlayDate
        {
            get
            {
                return InvoiceTemplateMetaData.PrintOutlayDate;
            }
            set
            {
                if (InvoiceTemplateMetaData.PrintOutlayDate != value)
                {
                    InvoiceTemplateMetaData.PrintOutlayDate = value;
                    NotifyPropertyChanged("PrintOutlayDate");
                }
            }
        }

        public bool PrintAdvance
        {
            get
            {
                return InvoiceTemplateMetaData.PrintAdvance;
            }
            set
            {
                if (InvoiceTemplateMetaData.PrintAdvance != value)
                {
                    InvoiceTemplateMetaData.PrintAdvance = value;
                    NotifyPropertyChanged("PrintAdvance");
                }
            }
        }

        public bool PrintCity
        {
            get
            {
                return InvoiceTemplateMetaData.PrintCity;
            }
            set
            {
                if (InvoiceTemplateMetaData.PrintCity != value)
                {
                    InvoiceTemplateMetaData.PrintCity = value;
                    NotifyPropertyChanged("PrintCity");
                }
            }
        }

        /// <summary>
        /// Copy counts are stored as given with no range check, so zero or negative values reach
        /// the definition unchanged.
        /// </summary>
        public int NumberOfficeCopies
        {
            get
            {
                return InvoiceTemplateMetaData.NumberOfficeCopies;
            }
            set
            {
                if (InvoiceTemplateMetaData.NumberOfficeCopies != value)
                {
                    InvoiceTemplateMetaData.NumberOfficeCopies = value;
                    NotifyPropertyChanged("NumberOfficeCopies");
                }
            }
        }

        public int NumberClientCopies
        {
            get
            {
                return InvoiceTemplateMetaData.NumberClientCopies;
            }
            set
            {
                if (InvoiceTemplateMetaData.NumberClientCopies != value)
                {
                    InvoiceTemplateMetaData.NumberClientCopies = value;
                    NotifyPropertyChanged("NumberClientCopies");
                }
            }
        }

        public int NumberInternalCopies
        {
            get
            {
                return InvoiceTemplateMetaData.NumberInternalCopies;
            }
            set
            {
                if (InvoiceTemplateMetaData.NumberInternalCopies != value)
                {
                    InvoiceTemplateMetaData.NumberInternalCopies = value;
                    NotifyPropertyChanged("NumberInternalCopies");
                }
            }
        }

        public bool GenerateTransmissionLetter
        {
            get
            {
                return InvoiceTemplateMetaData.GenerateTransmissionLetter;
            }
            set
            {
                if (InvoiceTemplateMetaData.GenerateTransmissionLetter != value)
                {
                    InvoiceTemplateMetaData.GenerateTransmissionLetter = value;
                    NotifyPropertyChanged("GenerateTransmissionLetter");
                }
            }
        }

        /// <summary>
        /// Only the identifier is kept here; nothing in this class resolves or validates the
        /// referenced report model.
        /// </summary>
        public int InvoiceReportModelId
        {
            get
            {
                return InvoiceTemplateMetaData.InvoiceReportModelId;
            }
            set
            {
                if (InvoiceTemplateMetaData.InvoiceReportModelId != value)
                {
                    InvoiceTemplateMetaData.InvoiceReportModelId = value;
                    NotifyPropertyChanged("InvoiceReportModelId");
                }
            }
        }

        /// <summary>
        /// Cached mapping for CodeMappingId, filled on first read of CodeMapping and reset whenever
        /// the id changes or data is detached.
        /// </summary>
        private ActivityCodeMapping m_CodeMapping;
        public int? CodeMappingId
        {
            get
            {
                return InvoiceTemplateMetaData.CodeMappingId;
            }
            // Order matters: the id is stored first, then the cache is dropped so CodeMappingName
            // reloads for the new id, then the behaviors are emptied. Example: switching from id 3
            // to id 5 notifies, discards mapping 3, reports a new name from mapping 5 on next
            // read, and clears behaviors built for mapping 3. Setting null makes CodeMappingName
            // return an empty string.
            set
            {
                if (InvoiceTemplateMetaData.CodeMappingId != value)
                {
                    InvoiceTemplateMetaData.CodeMappingId = value;
                    NotifyPropertyChanged("CodeMappingId");
                    m_CodeMapping = null;
                    NotifyPropertyChanged("CodeMappingName");
                    UpdateDefaultCodeMappingBehavior();
                }
            }
        }

        public GroupingDateOption DefaultDateOption
        {
            get
            {
                return InvoiceTemplateMetaData.DefaultDateOption;
            }
            set
            {
                if (InvoiceTemplateMetaData.DefaultDateOption != value)
                {
                    InvoiceTemplateMetaData.DefaultDateOption = value;
                    NotifyPropertyChanged("DefaultDateOption");
                }
            }
        }

        public bool DefaultDetailed
        {
            get
            {
                return InvoiceTemplateMetaData.DefaultDetailed;
            }
            set
            {
                if (InvoiceTemplateMetaData.DefaultDetailed != value)
                {
                    InvoiceTemplateMetaData.DefaultDetailed = value;
                    NotifyPropertyChanged("DefaultDetailed");
                }
            }
        }

        /// <summary>
        /// Two-state view over DefaultDateOption: only Invoice reads as true, and writing false
        /// always stores Fee, replacing any other option that was set.
        /// </summary>
        public bool IsDefaultInvoiceDate
        {
            get
            {
                return DefaultDateOption == GroupingDateOption.Invoice;
            }
            // Both notifications are raised even when the value did not change; when it did
            // change, DefaultDateOption is notified twice because its own setter already did so.
            set
            {
                if (!value)
                    DefaultDateOption = GroupingDateOption.Fee;
                else
                    DefaultDateOption = GroupingDateOption.Invoice;

                NotifyPropertyChanged("IsDefaultInvoiceDate");
                NotifyPropertyChanged("DefaultDateOption");
            }
        }
        
        /// <summary>
        /// Empty string rather than null when there is no mapping id or the mapping could not be
        /// created, so bindings always get text.
        /// </summary>
        public string CodeMappingName
        {
            get
            {
                if (CodeMapping == null)
                    return string.Empty;

                return CodeMapping.Name;
            }
        }

        /// <summary>
        /// Resolves the mapping through ActivityCodeMappingCreator on first use. If Create returns
        /// null the cache stays null, so every later read calls Create again.
        /// </summary>
        private ActivityCodeMapping CodeMapping
        {
            get 
            {
                if (!CodeMappingId.HasValue)
                    return null;

                if (m_CodeMapping == null)
                    m_CodeMapping = Singleton<ActivityCodeMappingCreator>.Instance.Create(CodeMappingId.Value, Context);

                return m_CodeMapping;
            }
        }

        private ObservableItemCollection<MappingBehaviorCollectionItemModel> m_MappingBehaviors;
        /// <summary>
        /// Built once by wrapping each stored MappingBehavior in an item model; changes to these
        /// models stay here until Save copies them back into the definition.
        /// </summary>
        public ObservableItemCollection<MappingBehaviorCollectionItemModel> MappingBehaviors
        {
            get
            {
                if (m_MappingBehaviors == null)
                    m_MappingBehaviors = new ObservableItemCollection<MappingBehaviorCollectionItemModel>(InvoiceTemplateMetaData.MappingBehaviors.Select(
                                        x => new MappingBehaviorCollectionItemModel(x, Context)));

                return m_MappingBehaviors;
            }
        }

        /// <summary>
        /// Clearing the definition list before dropping the cache matters: the next read of
        /// MappingBehaviors rebuilds from the now-empty list, so no behaviors from the previous
        /// mapping survive.
        /// </summary>
        private void UpdateDefaultCodeMappingBehavior()
        {
            // Clear des behaviors de pour le mapping choisi, il sera recharger par defaut
            InvoiceTemplateMetaData.MappingBehaviors.Clear();
            m_MappingBehaviors = null;
            // Bindings are told to re-read MappingBehaviors, which triggers the rebuild.
            NotifyPropertyChanged("MappingBehaviors");
        }

        private ObservableCollection<FinancialTemplateDocumentModel> m_DocumentsCollection;
        /// <summary>
        /// Built on first read from the two id lists, report templates first and then content
        /// items. Ids whose creator returns null are skipped, so they are absent from the list and
        /// disappear from the definition at the next Save.
        /// </summary>
        public ObservableCollection<FinancialTemplateDocumentModel> DocumentsCollection
        {
            get
            {
                if (m_DocumentsCollection == null)
                {
                    m_DocumentsCollection = new ObservableCollection<FinancialTemplateDocumentModel>();

                    foreach (int reportId in InvoiceTemplateMetaData.ReportTemplateIds)
                    {
                        ReportTemplate reportTemplate = Singleton<ReportTemplateCreator>.Instance.Create(reportId, Context);
                        if (reportTemplate != null)
                            m_DocumentsCollection.Add(new FinancialTemplateDocumentModel(reportTemplate));
                    }

                    foreach (int contentId in InvoiceTemplateMetaData.ContentBaseIds)
                    {
                        ContentBase cont = Singleton<ContentBaseCreator>.Instance.Create(contentId, Context);
                        if (cont != null)
                            m_DocumentsCollection.Add(new FinancialTemplateDocumentModel(Singleton<ContentBaseCreator>.Instance.Create(contentId, Context)));
                    }
                }

                // Any add, remove, replace or move in the list goes through the handler below to
                // mark the data dirty.
                m_DocumentsCollection.CollectionChanged += m_DocumentsCollection_CollectionChanged;

                return m_DocumentsCollection;
            }
        }

        /// <summary>
        /// List edits bypass the pass-through setters, so this handler is what makes them count as
        /// unsaved changes on Data's tracker.
        /// </summary>
        void m_DocumentsCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Data.Tracker.IsDirty = true;
        }

        /// <summary>
        /// A null stored value reads as true. The setter compares the nullable stored value with a
        /// bool, so assigning true while the stored value is null stores an explicit true and
        /// notifies even though the getter already returned true.
        /// </summary>
        public bool ShowPayersVentilation
        {
            get
            {
                // Le défaut de cette propriété est true
                return InvoiceTemplateMetaData.ShowPayersVentilation ?? true;
            }
            set
            {
                if (InvoiceTemplateMetaData.ShowPayersVentilation != value)
                {
                    InvoiceTemplateMetaData.ShowPayersVentilation = value;
                    NotifyPropertyChanged("ShowPayersVentilation");
                }
            }
        }

        /// <summary>
        /// A null stored value reads as false; as with ShowPayersVentilation, assigning false over
        /// null stores false and raises a notification.
        /// </summary>
        public bool GeneratePerPayers
        {
            get
            {
                return InvoiceTemplateMetaData.GeneratePerPayers ?? false;
            }
            set
            {
                if (InvoiceTemplateMetaData.GeneratePerPayers != value)
                {
                    InvoiceTemplateMetaData.GeneratePerPayers = value;
                    NotifyPropertyChanged("GeneratePerPayers");
                }
            }
        }

        /// <summary>
        /// Null means no percentage is set; no range check is applied, so any decimal, negative
        /// included, is stored as given.
        /// </summary>
        public decimal? ChargeFeePercentage
        {
            get
            {
                return InvoiceTemplateMetaData.ChargeFeePercentage;
            }
            set
            {
                if (InvoiceTemplateMetaData.ChargeFeePercentage != value)
                {
                    InvoiceTemplateMetaData.ChargeFeePercentage = value;
                    NotifyPropertyChanged("ChargeFeePercentage");
                }
            }
        }

        /// <summary>
        /// Stored as given, null or any decimal, with no clamping.
        /// </summary>
        public decimal? FeeMajorationPercentage
        {
            get
            {
                return InvoiceTemplateMetaData.FeeMajorationPercentage;
            }
            set
            {
                if (InvoiceTemplateMetaData.FeeMajorationPercentage != value)
                {
                    InvoiceTemplateMetaData.FeeMajorationPercentage = value;
                    NotifyPropertyChanged("FeeMajorationPercentage");
                }
            }
        }
        
        public bool PreviousBalanceToday
        {
            get
            {
                return InvoiceTemplateMetaData.PreviousBalanceToday;
            }
            set
            {
                if (InvoiceTemplateMetaData.PreviousBalanceToday != value)
                {
                    InvoiceTemplateMetaData.PreviousBalanceToday = value;
                    NotifyPropertyChanged("PreviousBalanceToday");
                }
            }
        }

        private bool? m_HasAccessToPayerReference;
        /// <summary>
        /// The licence is checked once per model instance and the answer is cached; DetachData does
        /// not reset it, so it survives attaching new data.
        /// </summary>
        public bool HasAccessToPayerReference
        {
            get
            {
                if (m_HasAccessToPayerReference.HasValue == false)
                    m_HasAccessToPayerReference = LicensingModule.GetLicensingModule(Context).IsRegistered("PAYER_REF");

                return m_HasAccessToPayerReference.Value;
            }
        }
        #endregion Properties

        /// <summary>
        /// Returns the same cached cast as the internal FinancialTemplate property, which is null
        /// when Data is not a FinancialTemplate.
        /// </summary>
        public FinancialTemplate GetFinancialTemplate()
        {
            return FinancialTemplate;
        }

        #region Statement
        /// <summary>
        /// String inequality here compares values, not references, so setting an equal string
        /// raises nothing; null is accepted and stored.
        /// </summary>
        public string FrenchStatementMessage
        {
            get
            {
                return InvoiceTemplateMetaData.FrenchStatementMessage;
            }
            set
            {
                if (InvoiceTemplateMetaData.FrenchStatementMessage != value)
                {
                    InvoiceTemplateMetaData.FrenchStatementMessage = value;
                    NotifyPropertyChanged("FrenchStatementMessage");
                }
            }
        }

        public string EnglishStatementMessage
        {
            get
            {
                return InvoiceTemplateMetaData.EnglishStatementMessage;
            }
            set
            {
                if (InvoiceTemplateMetaData.EnglishStatementMessage != value)
                {
                    InvoiceTemplateMetaData.EnglishStatementMessage = value;
                    NotifyPropertyChanged("EnglishStatementMessage");
                }
            }
        }
        #endregion

        #region Group All
        /// <summary>
        /// A null stored value reads as false; assigning false over null stores false and notifies.
        /// </summary>
        public bool GroupAllFee
        {
            get
            {
                return InvoiceTemplateMetaData.GroupAllFee ?? false;
            }
            set
            {
                if (InvoiceTemplateMetaData.GroupAllFee != value)
                {
                    InvoiceTemplateMetaData.GroupAllFee = value;
                    NotifyPropertyChanged("GroupAllFee");
                }
            }
        }

        /// <summary>
        /// Stored as given, including null or empty; nothing here ties it to the GroupAllFee flag.
        /// </summary>
        public string FrenchGroupAllFeeMessage
        {
            get
            {
                return InvoiceTemplateMetaData.FrenchGroupAllFeeMessage;
            }
            set
            {
                if (InvoiceTemplateMetaData.FrenchGroupAllFeeMessage != value)
                {
                    InvoiceTemplateMetaData.FrenchGroupAllFeeMessage = value;
                    NotifyPropertyChanged("FrenchGroupAllFeeMessage");
                }
            }
        }

        public string EnglishGroupAllFeeMessage
        {
            get
            {
                return InvoiceTemplateMetaData.EnglishGroupAllFeeMessage;
            }
            set
            {
                if (InvoiceTemplateMetaData.EnglishGroupAllFeeMessage != value)
                {
                    InvoiceTemplateMetaData.EnglishGroupAllFeeMessage = value;
                    NotifyPropertyChanged("EnglishGroupAllFeeMessage");
                }
            }
        }

        /// <summary>
        /// Same nullable-to-false handling as GroupAllFee, applied to outlays.
        /// </summary>
        public bool GroupAllOutlay
        {
            get
            {
                return InvoiceTemplateMetaData.GroupAllOutlay ?? false;
            }
            set
            {
                if (InvoiceTemplateMetaData.GroupAllOutlay != value)
                {
                    InvoiceTemplateMetaData.GroupAllOutlay = value;
                    NotifyPropertyChanged("GroupAllOutlay");
                }
            }
        }

        /// <summary>
        /// Stored as given, including null or empty; nothing here ties it to the GroupAllOutlay
        /// flag.
        /// </summary>
        public string FrenchGroupAllOutlayMessage
        {
            get
            {
                return InvoiceTemplateMetaData.FrenchGroupAllOutlayMessage;
            }
            set
            {
                if (InvoiceTemplateMetaData.FrenchGroupAllOutlayMessage != value)
                {
                    InvoiceTemplateMetaData.FrenchGroupAllOutlayMessage = value;
                    NotifyPropertyChanged("FrenchGroupAllOutlayMessage");
                }
            }
        }

        public string EnglishGroupAllOutlayMessage
        {
            get
            {
                return InvoiceTemplateMetaData.EnglishGroupAllOutlayMessage;
            }
            set
            {
                if (InvoiceTemplateMetaData.EnglishGroupAllOutlayMessage != value)
                {
                    InvoiceTemplateMetaData.EnglishGroupAllOutlayMessage = value;
                    NotifyPropertyChanged("EnglishGroupAllOutlayMessage");
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// A null property name tells INotifyPropertyChanged listeners that every property may have
        /// changed, so bindings re-read all values from the newly attached data.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();

            NotifyPropertyChanged(null);
        }

        /// <summary>
        /// Every cache is cleared so the next access rebuilds from the newly attached Data;
        /// m_FinancialTemplate must be cleared too, or the old template would keep serving every
        /// pass-through property.
        /// </summary>
        protected override void DetachData()
        {
            base.DetachData();

            m_FinancialTemplate = null;
            m_MappingBehaviors = null;
            m_DocumentsCollection = null;
            m_CodeMapping = null;
        }

        /// <summary>
        /// Copies the edited behavior models into a new collection on the definition, rebuilds both
        /// id lists from the document list, then delegates to the base Save. Reading
        /// MappingBehaviors and DocumentsCollection here builds them if they were never opened, so
        /// untouched lists round-trip unchanged.
        /// </summary>
        public override Status Save()
        {
            // on copie la liste des mappings behavior dans la bonne donnée du invoice model def
            InvoiceTemplateMetaData.MappingBehaviors = new ObservableItemCollection<MappingBehavior>(
                                                        MappingBehaviors.Select(x => x.GetBehavior()));

            // On va linker les documents à la template de facture.
            var documents = DocumentsCollection;
            // The document list is read into documents before these Clear calls; building it after
            // them would read the emptied id lists and drop every document.
            InvoiceTemplateMetaData.ReportTemplateIds.Clear();
            InvoiceTemplateMetaData.ContentBaseIds.Clear();
            // Each document is routed by IsContentBase. Example: documents report 4, content 9,
            // report 7 give ReportTemplateIds 4, 7 and ContentBaseIds 9, preserving order within
            // each kind.
            foreach (FinancialTemplateDocumentModel document in documents)
            {
                if (document.IsContentBase == false)
                    InvoiceTemplateMetaData.ReportTemplateIds.Add(document.DocumentId);
                else
                    InvoiceTemplateMetaData.ContentBaseIds.Add(document.DocumentId);
            }

            Status status = base.Save();
            return status;
        }

        protected override void InitializeValidationManager()
        {
        }

        /// <summary>
        /// Validity is whatever the base reports; this class adds no checks of its own.
        /// </summary>
        public override bool IsValid()
        {
            bool isValid = base.IsValid();
            
            return isValid;
        }
        #endregion Methods
        #region Internal Property
        FinancialTemplate m_FinancialTemplate;
        /// <summary>
        /// Data is cast with as, so this is null when Data is not a FinancialTemplate; the result
        /// is cached until DetachData clears it.
        /// </summary>
        internal FinancialTemplate FinancialTemplate
        {
            get
            {
                if (m_FinancialTemplate == null)
                {
                    m_FinancialTemplate = Data as FinancialTemplate;
                }
                return m_FinancialTemplate;
            }
        }

        /// <summary>
        /// Not cached: each access reads the current Definition. Every pass-through property
        /// assumes Definition is an InvoiceModelDef, because the as-cast yields null otherwise.
        /// </summary>
        internal InvoiceModelDef InvoiceTemplateMetaData
        {
            get { return FinancialTemplate.Definition as InvoiceModelDef; }
        }
        #endregion Internal Property
    }
}
