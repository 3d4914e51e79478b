/*
 * Holds the options for producing account statements: print flags, interest settings, French and
 * English messages, a payment delay, and two id collections that select report templates and
 * content items. Scalar setters store the value and raise NotifyPropertyChanged with their own
 * name only on an actual change. The two ObservableCollection<int> properties are created on first
 * read and both subscribe to one handler. Adding, removing or replacing an id in either collection
 * therefore raises a notification with a null name rather than a named one. The factory gives its
 * base a delegate that builds an instance with every flag false, numbers zero, and text and
 * collections null.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace OBVATO.Core.MetaData
{
    public class StatementModelDef : BaseMetaData
    {
        #region PrivateFields

        /// <summary>
        /// All bool fields default to false on a new instance, and the factory sets none of them.
        /// </summary>
        private bool m_PrintHeading;
        private bool m_IncludeActiveMatterWithoutBalance;
        private bool m_PrintBalanceToPaidByInvoice;
        private bool m_PrintInvoiceDetailsAndPayments;
        private bool m_PrintCumulativeBalance;
        private bool m_ExcludePaidInvoice;
        private bool m_SavePDFCopyInMatter;
        private bool m_AddMentionInFinancialMatter;
        private bool m_CalculateAmountOfInterestDueToSeizure;
        private bool m_CalculateInterestFromInvoiceDateIfHasExpired;
        /// <summary>
        /// Rate and day count are stored as given with no range check; zero, negative values and
        /// any decimal precision are kept.
        /// </summary>
        private decimal m_AnnualInterestRate;
        private int m_AnnualInterestRateDays;
        private bool m_ChargeInterest;
        private string m_FrenchStatementMessage;
        private string m_EnglishStatementMessage;
        /// <summary>
        /// Backing lists for the id selections; they stay null until their property is read or
        /// assigned.
        /// </summary>
        private ObservableCollection<int> m_ReportTemplateIds;
        private ObservableCollection<int> m_ContentBaseIds;

        /// <summary>
        /// Nullable so that no delay (null) stays distinct from a delay of 0 days.
        /// </summary>
        private int? m_DaysToPayInvoice;
        private bool m_StatementByClient;
        private bool m_PrintPayorsBreakdown;
        #endregion

        #region PublicProperties

        public bool PrintHeading
        {
            get { return m_PrintHeading; }
            set
            {
                // Assigning the current value again leaves the object unchanged and raises
                // nothing.
                if (m_PrintHeading != value)
                {
                    m_PrintHeading = value;
                    NotifyPropertyChanged("PrintHeading");
                }
            }
        }


        /// <summary> Inclure les dossiers actifs sans solde </summary>
        [Obsolete]
        public bool IncludeActiveMatterWithoutBalance
        {
            get { return m_IncludeActiveMatterWithoutBalance; }
            set
            {
                // Still stored and notified like any other flag despite being marked obsolete.
                if (m_IncludeActiveMatterWithoutBalance != value)
                {
                    m_IncludeActiveMatterWithoutBalance = value;
                    NotifyPropertyChanged("IncludeActiveMatterWithoutBalance");
                }
            }
        }


        /// <summary> Imprimer le solde et le payé par facture. </summary>
        public bool PrintBalanceToPaidByInvoice
        {
            get { return m_PrintBalanceToPaidByInvoice; }
            set
            {
                if (m_PrintBalanceToPaidByInvoice != value)
                {
                    m_PrintBalanceToPaidByInvoice = value;
                    NotifyPropertyChanged("PrintBalanceToPaidByInvoice");
                }
            }
        }


        /// <summary> Imprimer le détail des factures et des paiements appliqués sur le relevé. </summary>
        public bool PrintInvoiceDetailsAndPayments
        {
            get { return m_PrintInvoiceDetailsAndPayments; }
            set
            {
                if (m_PrintInvoiceDetailsAndPayments != value)
                {
                    m_PrintInvoiceDetailsAndPayments = value;
                    NotifyPropertyChanged("PrintInvoiceDetailsAndPayments");
                }
            }
        }


        /// <summary> Imprimer aussi le solde cumulatif à la fin de chaque détail pour chaque monographie. </summary>
        public bool PrintCumulativeBalance
        {
            get { return m_PrintCumulativeBalance; }
            set
            {
                if (m_PrintCumulativeBalance != value)
                {
                    m_PrintCumulativeBalance = value;
                    NotifyPropertyChanged("PrintCumulativeBalance");
                }
            }
        }


        /// <summary> Exclure les monographies ayant une facture finale payée.</summary>
        public bool ExcludePaidInvoice
        {
            get { return m_ExcludePaidInvoice; }
            set
            {
                if (m_ExcludePaidInvoice != value)
                {
                    m_ExcludePaidInvoice = value;
                    NotifyPropertyChanged("ExcludePaidInvoice");
                }
            }
        }


        /// <summary> Joindre une copie PDF dans la monographie ? </summary>
        public bool SavePDFCopyInMatter
        {
            get { return m_SavePDFCopyInMatter; }
            set
            {
                if (m_SavePDFCopyInMatter != value)
                {
                    m_SavePDFCopyInMatter = value;
                    NotifyPropertyChanged("SavePDFCopyInMatter");
                }
            }
        }


        /// <summary> Ajouter une mention de facturation aux livres financiers. </summary>
        public bool AddMentionInFinancialMatter
        {
            get { return m_AddMentionInFinancialMatter; }
            set
            {
                if (m_AddMentionInFinancialMatter != value)
                {
                    m_AddMentionInFinancialMatter = value;
                    NotifyPropertyChanged("AddMentionInFinancialMatter");
                }
            }
        }


        /// <summary> Calculer le montant des intérêts dûs à saisine . </summary>
        public bool CalculateAmountOfInterestDueToSeizure
        {
            get { return m_CalculateAmountOfInterestDueToSeizure; }
            set
            {
                if (m_CalculateAmountOfInterestDueToSeizure != value)
                {
                    m_CalculateAmountOfInterestDueToSeizure = value;
                    NotifyPropertyChanged("CalculateAmountOfInterestDueToSeizure");
                }
            }
        }


        /// <summary> Calculer les intérêts à partir de la date de la facture si elle a échue. </summary>
        public bool CalculateInterestFromInvoiceDateIfHasExpired
        {
            get { return m_CalculateInterestFromInvoiceDateIfHasExpired; }
            set
            {
                if (m_CalculateInterestFromInvoiceDateIfHasExpired != value)
                {
                    m_CalculateInterestFromInvoiceDateIfHasExpired = value;
                    NotifyPropertyChanged("CalculateInterestFromInvoiceDateIfHasExpired");
                }
            }
        }


        /// <summary> Taux d'intêrêt annuel </summary>
        public decimal AnnualInterestRate
        {
            get { return m_AnnualInterestRate; }
            set
            {
                // Decimal equality is numeric, so assigning 5.0 when 5.00 is stored raises
                // nothing.
                if (m_AnnualInterestRate != value)
                {
                    m_AnnualInterestRate = value;
                    NotifyPropertyChanged("AnnualInterestRate");
                }
            }
        }


        /// <summary> Nombres de jours de calcul </summary>
        public int AnnualInterestRateDays
        {
            get { return m_AnnualInterestRateDays; }
            set
            {
                // Only compared for change; nothing here ties this value to AnnualInterestRate or
                // rejects 0.
                if (m_AnnualInterestRateDays != value)
                {
                    m_AnnualInterestRateDays = value;
                    NotifyPropertyChanged("AnnualInterestRateDays");
                }
            }
        }


        /// <summary> Exigez des intérêts ?</summary>
        public bool ChargeInterest
        {
            get { return m_ChargeInterest; }
            set
            {
                // Stored independently of AnnualInterestRate: nothing in this class requires a
                // rate when the flag is on or clears the rate when it is off.
                if (m_ChargeInterest != value)
                {
                    m_ChargeInterest = value;
                    NotifyPropertyChanged("ChargeInterest");
                }
            }
        }

        /// <summary> Message de facturation français</summary>
        public string FrenchStatementMessage
        {
            get { return m_FrenchStatementMessage; }
            set
            {
                // Ordinal string comparison: an identical message raises nothing, while null and
                // an empty string count as different values.
                if (m_FrenchStatementMessage != value)
                {
                    m_FrenchStatementMessage = value;
                    NotifyPropertyChanged("FrenchStatementMessage");
                }
            }
        }


        /// <summary> Message de facturation anglais</summary>
        public string EnglishStatementMessage
        {
            get { return m_EnglishStatementMessage; }
            set
            {
                // Handled exactly like the French message; the two texts are not kept in step with
                // each other.
                if (m_EnglishStatementMessage != value)
                {
                    m_EnglishStatementMessage = value;
                    NotifyPropertyChanged("EnglishStatementMessage");
                }
            }
        }

        /// <summary> Sélectionnez les modèles de rapport à appliquer à l'état de compte </summary>
        public ObservableCollection<int> ReportTemplateIds
        {
            get
            {
                // The getter never returns null: after the property is set to null, the next read
                // creates and subscribes a new empty collection, so callers can add ids without a
                // null check.
                if (m_ReportTemplateIds == null)
                {
                    m_ReportTemplateIds = new ObservableCollection<int>();
                    // Shares the ContentBaseIds handler, so a change in either list triggers the
                    // same unnamed notification.
                    m_ReportTemplateIds.CollectionChanged += m_ContentBaseIds_CollectionChanged;
                }
                return m_ReportTemplateIds;
            }
            set
            {
                // The comparison is by reference: assigning a different collection that holds the
                // same ids still counts as a change and notifies.
                if (m_ReportTemplateIds != value)
                {
                    // The new collection is subscribed before the named notification, so edits
                    // made to it right after assignment are already relayed.
                    m_ReportTemplateIds = value;
                    if (m_ReportTemplateIds != null)
                        m_ReportTemplateIds.CollectionChanged += m_ContentBaseIds_CollectionChanged;
                    NotifyPropertyChanged("ReportTemplateIds");
                }
            }
        }


        /// <summary> Sélectionnez les libellés de contenu à appliquer à l'état de compte </summary>
        public ObservableCollection<int> ContentBaseIds
        {
            get
            {
                // The first read on a fresh instance creates the list here, so even a read-only
                // access allocates and subscribes.
                if (m_ContentBaseIds == null)
                {
                    m_ContentBaseIds = new ObservableCollection<int>();
                    // Each mutation of this list (Add, Remove, Clear or replacing an item) raises
                    // CollectionChanged, which the handler below relays.
                    m_ContentBaseIds.CollectionChanged += m_ContentBaseIds_CollectionChanged;
                }
                return m_ContentBaseIds;
            }
            set
            {
                // Reference comparison, as for ReportTemplateIds; a different collection with
                // identical ids still notifies.
                if (m_ContentBaseIds != value)
                {
                    m_ContentBaseIds = value;
                    // Null is accepted and stored; the getter then replaces it lazily on the next
                    // read.
                    if (m_ContentBaseIds != null)
                        m_ContentBaseIds.CollectionChanged += m_ContentBaseIds_CollectionChanged;
                    NotifyPropertyChanged("ContentBaseIds");
                }
            }
        }

        /// <summary>
        /// Handles CollectionChanged for both id lists and ignores the sender and arguments.
        /// Passing null as the name leaves the notification without a property name, so listeners
        /// cannot tell which list or item changed.
        /// </summary>
        void m_ContentBaseIds_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(null);
        }


        public int? DaysToPayInvoice
        {
            get { return m_DaysToPayInvoice; }
            set
            {
                // Lifted comparison: going from null to 0 or from 30 to null notifies, while null
                // to null does not.
                if (m_DaysToPayInvoice != value)
                {
                    m_DaysToPayInvoice = value;
                    NotifyPropertyChanged("DaysToPayInvoice");
                }
            }
        }


        public bool StatementByClient 
        {
            get { return m_StatementByClient; }
            set
            {
                if (m_StatementByClient != value)
                {
                    m_StatementByClient = value;
                    NotifyPropertyChanged("StatementByClient");
                }
            }
        }


        public bool PrintPayorsBreakdown
        {
            get { return m_PrintPayorsBreakdown; }
            set
            {
                // The last option of the class; like the rest, it notifies only when the value
                // flips.
                if (m_PrintPayorsBreakdown != value)
                {
                    m_PrintPayorsBreakdown = value;
                    NotifyPropertyChanged("PrintPayorsBreakdown");
                }
            }
        }
        #endregion
    }

    public class StatementModelDefFactory : MetaDataFactoryRegister<StatementModelDef>
    {
        /// <summary>
        /// The lambda sets nothing, so instances start with zero rate and days, null messages, and
        /// null collections that the getters create on demand.
        /// </summary>
        public StatementModelDefFactory() : base(() => new StatementModelDef()) { }
    }
}
