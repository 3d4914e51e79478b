/*
 * Holds the settings of an invoice model as change-notifying properties: print flags, copy counts,
 * report and code-mapping ids, bilingual messages, percentages and grouping options, plus
 * per-activity-code overrides kept as MappingBehavior items. Every setter compares the new value
 * with the stored one and, only when they differ, stores it and then calls NotifyPropertyChanged
 * with the property's name. The three collection properties are created on first read and wired to
 * handlers, so edits inside them also raise notices. MappingBehaviors uses a weak subscription to
 * its Changed event, while the two id lists share one CollectionChanged handler that calls
 * NotifyPropertyChanged with a null name. Replacing a collection detaches the old one before
 * attaching the new one.
 */
namespace OBVATO.Core.MetaData
{
    using OBVATO.Utilities;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Xml.Serialization;

    /// <summary>
    /// Used to store model definition which is used to build an invoice
    /// </summary>
    public class InvoiceModelDef : BaseMetaData
    {
        #region Fields
        /// <summary>
        /// Print flags are plain booleans, so an unset flag reads as false and its output is left
        /// off.
        /// </summary>
        private bool m_PrintFeeAmount;
        private bool m_PrintZero;
        private bool m_PrintEmployeeInitial;
        private bool m_PrintActivityTime;
        private bool m_PrintTotalTime;
        private bool m_PrintFeeBreakdown;
        private bool m_PrintFeeAndOutlayCumulative;
        private bool m_PrintPreviousBalance;
        private bool m_PrintFeeDate;
        /// <summary>
        /// Fee and outlay dates are separate switches, so one kind of line can show dates while the
        /// other does not.
        /// </summary>
        private bool m_PrintOutlayDate;
        private bool m_PrintAdvance;
        private bool m_PrintCity;
        /// <summary>
        /// Copy counts take any int, including zero or negative values; the setter does no range
        /// check.
        /// </summary>
        private int m_NumberOfficeCopies;
        private int m_NumberClientCopies;
        private int m_NumberInternalCopies;
        private bool m_GenerateTransmissionLetter;
        /// <summary>
        /// A plain int, so it reads 0 until set; unlike CodeMappingId it has no way to express that
        /// no report model was chosen.
        /// </summary>
        private int m_InvoiceReportModelId;
        /// <summary>
        /// Null means no code mapping is chosen, which is distinct from any id value.
        /// </summary>
        private int? m_CodeMappingId;
        /// <summary>
        /// Together with m_DefaultDetailed this is the same pair of settings that each
        /// MappingBehavior item carries as DateOption and Detailed.
        /// </summary>
        private GroupingDateOption m_DefaultDateOption;
        private bool m_DefaultDetailed;
        /// <summary>
        /// Lazily created by the getter, so it is never null when read through the property.
        /// </summary>
        private ObservableItemCollection<MappingBehavior> m_MappingBehaviors;
        /// <summary>
        /// Both id lists start null and are built by their getters; being
        /// ObservableCollection&lt;int&gt;, they accept duplicate ids and keep insertion order.
        /// </summary>
        private ObservableCollection<int> m_ReportTemplateIds;
        private ObservableCollection<int> m_ContentBaseIds;

        /// <summary>
        /// The statement and group messages come in French and English pairs, and each member of a
        /// pair is set on its own.
        /// </summary>
        private string m_FrenchStatementMessage;
        private string m_EnglishStatementMessage;

        /// <summary>
        /// Null means no percentage is set, which is distinct from zero percent.
        /// </summary>
        private decimal? m_ChargeFeePercentage;
        private decimal? m_FeeMajorationPercentage;
        /// <summary>
        /// A plain bool, unlike the nullable options that follow, so it has no unset state and
        /// reads false on a new definition.
        /// </summary>
        private bool m_PreviousBalanceToday;

        /// <summary>
        /// These nullable booleans have three states, so null means not set rather than false.
        /// </summary>
        private bool? m_ShowPayersVentilation;
        private bool? m_GeneratePerPayers;

        /// <summary>
        /// Each grouping switch sits next to its French and English message, and the three are set
        /// independently, so a message can be present while the switch is null or false.
        /// </summary>
        private bool? m_GroupAllFee;
        private string m_FrenchGroupAllFeeMessage;
        private string m_EnglishGroupAllFeeMessage;

        private bool? m_GroupAllOutlay;
        private string m_FrenchGroupAllOutlayMessage;
        private string m_EnglishGroupAllOutlayMessage;

        #endregion


        #region Properties
        public bool PrintFeeAmount
        {
            get
            {
                return this.m_PrintFeeAmount;
            }
            set
            {
                // Each setter raises a change only when the value actually differs, so assigning
                // the same value raises nothing.
                if (this.m_PrintFeeAmount != value)
                {
                    this.m_PrintFeeAmount = value;
                    // The notice is raised after the field is stored, so a listener that reads
                    // PrintFeeAmount in its handler already sees the new value.
                    this.NotifyPropertyChanged("PrintFeeAmount");
                }
            }
        }

        public bool PrintZero
        {
            get
            {
                return this.m_PrintZero;
            }
            set
            {
                if (this.m_PrintZero != value)
                {
                    this.m_PrintZero = value;
                    this.NotifyPropertyChanged("PrintZero");
                }
            }
        }

        public bool PrintEmployeeInitial
        {
            get
            {
                return this.m_PrintEmployeeInitial;
            }
            set
            {
                if (this.m_PrintEmployeeInitial != value)
                {
                    this.m_PrintEmployeeInitial = value;
                    this.NotifyPropertyChanged("PrintEmployeeInitial");
                }
            }
        }

        public bool PrintActivityTime
        {
            get
            {
                return this.m_PrintActivityTime;
            }
            set
            {
                if (this.m_PrintActivityTime != value)
                {
                    this.m_PrintActivityTime = value;
                    this.NotifyPropertyChanged("PrintActivityTime");
                }
            }
        }

        public bool PrintTotalTime
        {
            get
            {
                return this.m_PrintTotalTime;
            }
            set
            {
                if (this.m_PrintTotalTime != value)
                {
                    this.m_PrintTotalTime = value;
                    this.NotifyPropertyChanged("PrintTotalTime");
                }
            }
        }

        public bool PrintFeeBreakdown
        {
            get
            {
                return this.m_PrintFeeBreakdown;
            }
            set
            {
                if (this.m_PrintFeeBreakdown != value)
                {
                    this.m_PrintFeeBreakdown = value;
                    this.NotifyPropertyChanged("PrintFeeBreakdown");
                }
            }
        }

        public bool PrintFeeAndOutlayCumulative
        {
            get
            {
                return this.m_PrintFeeAndOutlayCumulative;
            }
            set
            {
                if (this.m_PrintFeeAndOutlayCumulative != value)
                {
                    this.m_PrintFeeAndOutlayCumulative = value;
                    this.NotifyPropertyChanged("PrintFeeAndOutlayCumulative");
                }
            }
        }

        public bool PrintPreviousBalance
        {
            get
            {
                return this.m_PrintPreviousBalance;
            }
            set
            {
                if (this.m_PrintPreviousBalance != value)
                {
                    this.m_PrintPreviousBalance = value;
                    this.NotifyPropertyChanged("PrintPreviousBalance");
                }
            }
        }

        public bool PrintFeeDate
        {
            get
            {
                return this.m_PrintFeeDate;
            }
            set
            {
                if (this.m_PrintFeeDate != value)
                {
                    this.m_PrintFeeDate = value;
                    this.NotifyPropertyChanged("PrintFeeDate");
                }
            }
        }

        public bool PrintOutlayDate
        {
            get
            {
                return this.m_PrintOutlayDate;
            }
            set
            {
                if (this.m_PrintOutlayDate != value)
                {
                    this.m_PrintOutlayDate = value;
                    this.NotifyPropertyChanged("PrintOutlayDate");
                }
            }
        }

        public bool PrintAdvance {
            get {
                return m_PrintAdvance;
            }
            set {
                // Written without this. qualifiers, but it keeps the same compare, store, then
                // notify order as the properties above.
                if(m_PrintAdvance != value) {
                    m_PrintAdvance = value;
                    NotifyPropertyChanged("PrintAdvance");
                }
            }
        }

        public bool PrintCity {
            get {
                return m_PrintCity;
            }
            set {
                if (m_PrintCity != value) {
                    m_PrintCity = value;
                    NotifyPropertyChanged("PrintCity");
                }
            }
        }

        /// <summary>
        /// On a new definition the field already holds 0, so setting NumberOfficeCopies to 0 raises
        /// nothing, while setting it to 2 raises one notice.
        /// </summary>
        public int NumberOfficeCopies
        {
            get
            {
                return this.m_NumberOfficeCopies;
            }
            set
            {
                if (this.m_NumberOfficeCopies != value)
                {
                    this.m_NumberOfficeCopies = value;
                    // The notice uses a literal name, which has to be kept in step with the
                    // property name if either is renamed, or listeners will watch the wrong name.
                    this.NotifyPropertyChanged("NumberOfficeCopies");
                }
            }
        }

        public int NumberClientCopies
        {
            get
            {
                return this.m_NumberClientCopies;
            }
            set
            {
                if (this.m_NumberClientCopies != value)
                {
                    this.m_NumberClientCopies = value;
                    this.NotifyPropertyChanged("NumberClientCopies");
                }
            }
        }

        public int NumberInternalCopies
        {
            get
            {
                return this.m_NumberInternalCopies;
            }
            set
            {
                if (this.m_NumberInternalCopies != value)
                {
                    this.m_NumberInternalCopies = value;
                    this.NotifyPropertyChanged("NumberInternalCopies");
                }
            }
        }

        public bool GenerateTransmissionLetter
        {
            get
            {
                return this.m_GenerateTransmissionLetter;
            }
            set
            {
                if (this.m_GenerateTransmissionLetter != value)
                {
                    this.m_GenerateTransmissionLetter = value;
                    this.NotifyPropertyChanged("GenerateTransmissionLetter");
                }
            }
        }

        /// <summary>
        /// Setting this to 0 on a new definition raises nothing, because 0 is already the field's
        /// value.
        /// </summary>
        public int InvoiceReportModelId
        {
            get
            {
                return this.m_InvoiceReportModelId;
            }
            set
            {
                if (this.m_InvoiceReportModelId != value)
                {
                    this.m_InvoiceReportModelId = value;
                    this.NotifyPropertyChanged("InvoiceReportModelId");
                }
            }
        }

        /// <summary>
        /// The lifted comparison treats null as different from any id, so going from null to a
        /// value or back still raises a change.
        /// </summary>
        public int? CodeMappingId {
            get {
                return m_CodeMappingId;
            }
            set {
                if (m_CodeMappingId != value) {
                    m_CodeMappingId = value;
                    NotifyPropertyChanged("CodeMappingId");
                }
            }
        }

        public GroupingDateOption DefaultDateOption
        {
            get
            {
                return this.m_DefaultDateOption;
            }
            set
            {
                // The new option is stored only when it differs from the current one, so
                // re-selecting the same option raises no notice.
                if (this.m_DefaultDateOption != value)
                {
                    this.m_DefaultDateOption = value;
                    this.NotifyPropertyChanged("DefaultDateOption");
                }
            }
        }

        public bool DefaultDetailed
        {
            get
            {
                return this.m_DefaultDetailed;
            }
            set
            {
                if (this.m_DefaultDetailed != value)
                {
                    this.m_DefaultDetailed = value;
                    this.NotifyPropertyChanged("DefaultDetailed");
                }
            }
        }

        /// <summary>
        /// Collection that raises this property's change when its items change, through the Changed
        /// handler.
        /// </summary>
        public ObservableItemCollection<MappingBehavior> MappingBehaviors
        {
            get
            {
                // First read creates an empty collection and subscribes it, so callers never get
                // null and changes inside it still reach listeners.
                if (this.m_MappingBehaviors == null)
                {
                    // Creating the collection here raises no property change, because only the
                    // setter calls NotifyPropertyChanged for MappingBehaviors.
                    this.m_MappingBehaviors = new ObservableItemCollection<MappingBehavior>();
                    // The weak subscription lets the collection keep firing without holding this
                    // definition alive.
                    OBVATO.Core.JCWeakEventManager.AddHandler<EventArgs>(this.m_MappingBehaviors, "Changed", new EventHandler<EventArgs>(MappingBehaviorsPropertyChanged));
                }
                // The same instance is returned on every read until the setter replaces it, so a
                // caller may keep the reference and edit it later.
                return this.m_MappingBehaviors;
            }
            set
            {
                if(this.m_MappingBehaviors != value)
                {
                    // The old collection is unsubscribed before it is replaced, so edits to a
                    // detached list no longer raise changes here.
                    if(this.m_MappingBehaviors != null)
                    {
                        // The handler passed here is a new delegate over the same method and this
                        // instance, and delegates built that way compare equal to the one passed
                        // when adding.
                        OBVATO.Core.JCWeakEventManager.RemoveHandler<EventArgs>(this.m_MappingBehaviors, "Changed", new EventHandler<EventArgs>(MappingBehaviorsPropertyChanged));
                    }
                    this.m_MappingBehaviors = value;
                    // A null assignment leaves the field null, and the next get then builds a
                    // fresh subscribed collection.
                    if(this.m_MappingBehaviors != null)
                    {
                        OBVATO.Core.JCWeakEventManager.AddHandler<EventArgs>(this.m_MappingBehaviors, "Changed", new EventHandler<EventArgs>(MappingBehaviorsPropertyChanged));
                    }
                    // Replacing the collection is reported under its own name, separately from
                    // changes to its items.
                    this.NotifyPropertyChanged("MappingBehaviors");
                }
            }
        }

        /// <summary>
        /// ID des modèles de rapport sélectionnés
        /// </summary>
        public ObservableCollection<int> ReportTemplateIds {
            // This collection reuses the ContentBaseIds handler, so its changes are reported the
            // same way, as a change to every property.
            get {
                if (m_ReportTemplateIds == null) {
                    m_ReportTemplateIds = new ObservableCollection<int>();
                    // Plain event subscription, so the collection holds a reference to this
                    // definition while it is attached.
                    m_ReportTemplateIds.CollectionChanged += m_ContentBaseIds_CollectionChanged;
                }
                return m_ReportTemplateIds; 
            }
            set {
                // ObservableCollection<int> is compared by reference, so assigning a different
                // list with the same ids still detaches, reattaches and raises a notice.
                if (m_ReportTemplateIds != value) {
                    if (m_ReportTemplateIds != null) {
                        // Unsubscribing by the same method group removes the handler added
                        // earlier.
                        m_ReportTemplateIds.CollectionChanged -= m_ContentBaseIds_CollectionChanged;
                    }
                    m_ReportTemplateIds = value;
                    // A null value is stored as is and still raises ReportTemplateIds; the next
                    // read then quietly builds an empty, subscribed list.
                    if (m_ReportTemplateIds != null) {
                        m_ReportTemplateIds.CollectionChanged += m_ContentBaseIds_CollectionChanged;
                    }
                    // The notice goes out after the new list is attached, so a listener that reads
                    // ReportTemplateIds in its handler gets the new, subscribed list.
                    NotifyPropertyChanged("ReportTemplateIds");
                }
            }
        }

        /// <summary>
        /// ID des contenus de messages à insérer
        /// </summary>
        public ObservableCollection<int> ContentBaseIds {
            get {
                if (m_ContentBaseIds == null) {
                    // A new definition therefore reads ContentBaseIds as an empty list rather than
                    // null, even when nothing was ever assigned.
                    m_ContentBaseIds = new ObservableCollection<int>();
                    m_ContentBaseIds.CollectionChanged += m_ContentBaseIds_CollectionChanged;
                }
                return m_ContentBaseIds; 
            }
            // Same replace-and-resubscribe pattern as ReportTemplateIds, and it shares the same
            // handler.
            set {
                if (m_ContentBaseIds != value) {
                    if (m_ContentBaseIds != null) {
                        m_ContentBaseIds.CollectionChanged -= m_ContentBaseIds_CollectionChanged;
                    }
                    m_ContentBaseIds = value;
                    if (m_ContentBaseIds != null) {
                        m_ContentBaseIds.CollectionChanged += m_ContentBaseIds_CollectionChanged;
                    }
                    // Only replacing the list raises ContentBaseIds by name; adding or removing
                    // ids goes through the shared handler instead.
                    NotifyPropertyChanged("ContentBaseIds");
                }
            }
        }

        /// <summary>
        /// Serves both id collections, so any add, remove or move in either one is handled here.
        /// </summary>
        void m_ContentBaseIds_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // A null name reports that all properties changed, so listeners refresh everything and
            // not just one list.
            NotifyPropertyChanged(null);
        }
        /// <summary>
        /// String != compares content, so assigning an equal string held in another instance raises
        /// nothing, while null and an empty string count as different values.
        /// </summary>
        public string FrenchStatementMessage {
            get {
                return m_FrenchStatementMessage;
            }
            set {
                if (m_FrenchStatementMessage != value) {
                    m_FrenchStatementMessage = value;
                    NotifyPropertyChanged("FrenchStatementMessage");
                }
            }
        }

        public string EnglishStatementMessage {
            get {
                return m_EnglishStatementMessage;
            }
            set {
                if (m_EnglishStatementMessage != value) {
                    m_EnglishStatementMessage = value;
                    NotifyPropertyChanged("EnglishStatementMessage");
                }
            }
        }

        public decimal? ChargeFeePercentage {
            get {
                return m_ChargeFeePercentage;
            }
            set {
                // Decimal equality ignores scale, so with 5.0 stored, setting 5.00 raises nothing
                // and the field keeps 5.0; going from null to 0 does raise, since null differs
                // from zero.
                if (m_ChargeFeePercentage != value) {
                    m_ChargeFeePercentage = value;
                    NotifyPropertyChanged("ChargeFeePercentage");
                }
            }
        }

        public decimal? FeeMajorationPercentage {
            get {
                return m_FeeMajorationPercentage;
            }
            set {
                if (m_FeeMajorationPercentage != value) {
                    m_FeeMajorationPercentage = value;
                    NotifyPropertyChanged("FeeMajorationPercentage");
                }
            }
        }

        public bool PreviousBalanceToday {
            get {
                return m_PreviousBalanceToday;
            }
            set {
                if (m_PreviousBalanceToday != value) {
                    m_PreviousBalanceToday = value;
                    NotifyPropertyChanged("PreviousBalanceToday");
                }
            }
        }

        public bool? ShowPayersVentilation {
            get {
                return m_ShowPayersVentilation;
            }
            set {
                // Going from null to false raises a notice, because the lifted comparison treats
                // them as different, as it does null and true.
                if (m_ShowPayersVentilation != value) {
                    m_ShowPayersVentilation = value;
                    NotifyPropertyChanged("ShowPayersVentilation");
                }
            }
        }

        public bool? GeneratePerPayers {
            get {
                return m_GeneratePerPayers;
            }
            set {
                if(m_GeneratePerPayers != value) {
                    m_GeneratePerPayers = value;
                    NotifyPropertyChanged("GeneratePerPayers");
                }
            }
        }

        /// <summary>
        /// Same three-state rule as the payer options above: clearing the switch back to null
        /// raises a notice just like a change between true and false.
        /// </summary>
        public bool? GroupAllFee {
            get {
                return m_GroupAllFee;
            }
            set {
                if(m_GroupAllFee != value) {
                    m_GroupAllFee = value;
                    NotifyPropertyChanged("GroupAllFee");
                }
            }
        }

        public string FrenchGroupAllFeeMessage {
            get {
                return m_FrenchGroupAllFeeMessage;
            }
            set {
                // Uses the same content comparison as the statement messages, so the French and
                // English grouping texts change and notify independently of each other.
                if(m_FrenchGroupAllFeeMessage != value) {
                    m_FrenchGroupAllFeeMessage = value;
                    NotifyPropertyChanged("FrenchGroupAllFeeMessage");
                }
            }
        }

        public string EnglishGroupAllFeeMessage {
            get {
                return m_EnglishGroupAllFeeMessage;
            }
            set {
                if(m_EnglishGroupAllFeeMessage != value) {
                    m_EnglishGroupAllFeeMessage = value;
                    NotifyPropertyChanged("EnglishGroupAllFeeMessage");
                }
            }
        }

        public bool? GroupAllOutlay {
            get {
                return m_GroupAllOutlay;
            }
            set {
                // Like GroupAllFee, this switch is independent of its two messages, so setting it
                // raises only GroupAllOutlay.
                if(m_GroupAllOutlay != value) {
                    m_GroupAllOutlay = value;
                    NotifyPropertyChanged("GroupAllOutlay");
                }
            }
        }

        public string FrenchGroupAllOutlayMessage {
            get {
                return m_FrenchGroupAllOutlayMessage;
            }
            set {
                if(m_FrenchGroupAllOutlayMessage != value) {
                    m_FrenchGroupAllOutlayMessage = value;
                    NotifyPropertyChanged("FrenchGroupAllOutlayMessage");
                }
            }
        }

        public string EnglishGroupAllOutlayMessage {
            get {
                return m_EnglishGroupAllOutlayMessage;
            }
            set {
                // The last of the message properties; like the others it keeps whatever string is
                // given, including null, without trimming or checks.
                if(m_EnglishGroupAllOutlayMessage != value) {
                    m_EnglishGroupAllOutlayMessage = value;
                    NotifyPropertyChanged("EnglishGroupAllOutlayMessage");
                }
            }
        }
        #endregion

        #region Handler Methods

        /// <summary>
        /// Item edits inside MappingBehaviors surface as a change of the whole property.
        /// </summary>
        private void MappingBehaviorsPropertyChanged(object sender, EventArgs e)
        {
            // The notice uses the property's name rather than null, unlike the handler shared by
            // the two id lists.
            this.NotifyPropertyChanged("MappingBehaviors");
        }
        #endregion
    }

    /// <summary>
    /// Per-activity-code override of DefaultDateOption and DefaultDetailed; the pairing is by
    /// ActivityCodeId only.
    /// </summary>
    public class MappingBehavior : JCBaseModel
    {
        #region Fields
        /// <summary>
        /// A plain int, so a new item refers to activity code 0 until ActivityCodeId is set.
        /// </summary>
        private int m_ActivityCodeId;
        /// <summary>
        /// The defaults of this field and m_Detailed are those of their types, not the owning
        /// definition's DefaultDateOption and DefaultDetailed.
        /// </summary>
        private GroupingDateOption m_DateOption;
        private bool m_Detailed;
        #endregion

        #region Properties
        public int ActivityCodeId
        {
            get
            {
                return this.m_ActivityCodeId;
            }
            set
            {
                if(this.m_ActivityCodeId != value)
                {
                    this.m_ActivityCodeId = value;
                    // The notice is raised on this item through its base class, with the same
                    // only-on-difference rule used by the invoice model definition.
                    this.NotifyPropertyChanged("ActivityCodeId");
                }
            }
        }

        public GroupingDateOption DateOption
        {
            get
            {
                return this.m_DateOption;
            }
            set
            {
                if(this.m_DateOption != value)
                {
                    this.m_DateOption = value;
                    // Re-selecting the stored option raises nothing, so only a real change of the
                    // per-code date option is reported.
                    this.NotifyPropertyChanged("DateOption");
                }
            }
        }

        public bool Detailed
        {
            get
            {
                return this.m_Detailed;
            }
            set
            {
                if (this.m_Detailed != value)
                {
                    this.m_Detailed = value;
                    // Set after the item exists, this raises Detailed on the item alone; the
                    // item's ActivityCodeId and DateOption are left as they were.
                    this.NotifyPropertyChanged("Detailed");
                }
            }
        }
        #endregion
    }
}
