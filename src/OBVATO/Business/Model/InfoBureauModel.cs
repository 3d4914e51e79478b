/*
 * Holds the editing state for the office settings screen and saves it. It wraps an InfoBureau
 * business object, and its properties read and write either that object, its metadata, or
 * model-only fields: fiscal-year dates, tax GL accounts and the next invoice number. Setters
 * change the value and raise property-change notifications, often for dependent display properties
 * too. Lookup lists and child collection models are loaded on first read, cached in fields, and
 * most of them are cleared by DetachData so they rebuild against newly attached data. Save runs
 * one storage transaction in a fixed order: validation, system accounts, taxes, the PPA module,
 * the base object, invoice sequence, event hooks, credit note types, cashing types and fiscal
 * year. It then re-reads the sequence, refreshes the context's current office and saves the
 * Consigno settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessConnect.Data.Constants;
using OBVATO.Core.BusinessConnect.Data.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.ThirdParty;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Licensing;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Consigno;
using System.Web;
using OBVATO.ValriRio.Fields;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Fields declared near the end hold cached lookups and values edited here but stored elsewhere
    /// (ledger module, taxes, sequence definitions). Those values reach storage only through Save.
    /// </summary>
    public class InfoBureauModel : BusinessObjectModel
    {
        /// <summary>
        /// Null until IsMultiBureau is first read. After that it keeps the licensing answer for the
        /// model's lifetime.
        /// </summary>
        private bool? m_IsMultiBureau;
        /// <summary>
        /// Assigned by InitLedgerModule when data is attached. While it is null, the fiscal-year
        /// block in Save and the conversion-date validation do nothing.
        /// </summary>
        private LedgerModule m_LedgerModule;
        /// <summary>
        /// The two Initialize calls fill model-only fields from stored sequence and tax data.
        /// m_LicensingModule is assigned last, so HasExpenseAccountActivated returns false for
        /// anything it is asked during those two calls.
        /// </summary>
        public InfoBureauModel(InfoBureau infoBureau) : base(infoBureau)
        {
            InitializeSequence();
            InitializeTaxReceivedAndPaidGLAccount();
            m_LicensingModule = LicensingModule.GetLicensingModule(Context);
        }

        public bool IsMultiBureau
        {
            get
            {
                // Only the first read calls BTLicensing. Later reads return the cached flag, even
                // if the license changes afterwards.
                if (!m_IsMultiBureau.HasValue)
                {
                    m_IsMultiBureau = BTLicensing.GetIsMultiBureau(Context);
                }
                return m_IsMultiBureau.GetValueOrDefault();
            }
        }

        #region cummon properties

        /// <summary>
        /// The fiscal-year dates live in model fields, not in the tracked data, so the base dirty
        /// check cannot see them. FinancialYearChanged adds them in.
        /// </summary>
        public override bool IsDirty => base.IsDirty || FinancialYearChanged;

        public int ActorId
        {
            get { return InfoBureau.ActorId; }
            // Notifies with null, the all-properties signal, because a new actor changes the name
            // and every address, phone, fax and email list derived from ActorRef.
            set
            {
                if (InfoBureau.ActorId != value)
                {
                    InfoBureau.ActorId = value;
                    NotifyPropertyChanged(null);
                }
            }
        }
        /// <summary>
        /// Gives an empty string rather than null when no actor is referenced.
        /// </summary>
        public string ActorName => InfoBureau.ActorRef?.DisplayName ?? string.Empty;
        /// <summary>
        /// Keeps the non-expired addresses plus the currently selected one even if it has expired,
        /// so a selector bound to AddressId still finds its item. Returns null when there is no
        /// actor.
        /// </summary>
        public List<Address> ActorAddresses => InfoBureau.ActorRef?.Addresses.Where(x => x.IsExpired == false || x.Id == AddressId).ToList();

        public int AddressId
        {
            get { return InfoBureau.AddressId; }
            // ActorAddresses is notified as well because its filter depends on AddressId.
            set
            {
                if (InfoBureau.AddressId != value)
                {
                    InfoBureau.AddressId = value;
                    NotifyPropertyChanged("AddressId");
                    NotifyPropertyChanged("AddressFormated");
                    NotifyPropertyChanged("ActorAddresses");
                }
            }
        }
        public string AddressFormated
        {
            get
            {
                var address = InfoBureau.AddressRef;
                // An expired address shows as empty text even while it is still the selected one.
                return address != null && address.IsExpired == false ? address.FormatedAddress : String.Empty;
            }
        }
        public Address AddressRef
        {
            get
            {
                var address = InfoBureau.AddressRef;
                // Follows the same rule as AddressFormated: an expired or missing address yields
                // null.
                return address != null && address.IsExpired == false ? address : null;
            }
        }

        /// <summary>
        /// Keeps only the actor's entries whose type SystemId MoralPhoneSystemIds classifies as a
        /// phone. ActorFaxes filters the same list with IsFax.
        /// </summary>
        public IEnumerable<Phone> ActorPhones => InfoBureau.ActorRef?.Phones.Where(x => x.Type != null && MoralPhoneSystemIds.IsPhone(x.Type.SystemId));

        public int PhoneId
        {
            get { return InfoBureau.PhoneId; }
            set
            {
                if (InfoBureau.PhoneId != value)
                {
                    InfoBureau.PhoneId = value;
                    NotifyPropertyChanged("PhoneId");
                    NotifyPropertyChanged("PhoneFormated");
                }
            }
        }

        public string PhoneFormated
        {
            get
            {
                var phone = InfoBureau.PhoneRef;
                // Formats with the application-wide phone number format. Gives empty text when no
                // phone is selected or it has no number.
                return phone != null && phone.Number != null ? phone.Number.ToString(Context.ApplicationSettings.PhoneNumberFormat) : String.Empty;
            }
        }

        public IEnumerable<Phone> ActorFaxes => InfoBureau.ActorRef?.Phones.Where(x => x.Type != null && MoralPhoneSystemIds.IsFax(x.Type.SystemId));

        public int FaxId
        {
            get { return InfoBureau.FaxId; }
            set
            {
                if (InfoBureau.FaxId != value)
                {
                    InfoBureau.FaxId = value;
                    NotifyPropertyChanged("FaxId");
                    NotifyPropertyChanged("FaxFormated");
                }
            }
        }
        public string FaxFormated
        {
            get
            {
                var fax = InfoBureau.FaxRef;
                // Uses the same phone number format as PhoneFormated.
                return fax != null && fax.Number != null ? fax.Number.ToString(Context.ApplicationSettings.PhoneNumberFormat) : String.Empty;
            }
        }

        /// <summary>
        /// Unlike phones and faxes, emails are not filtered by type.
        /// </summary>
        public IEnumerable<Email> ActorEmails => InfoBureau.ActorRef?.Emails;

        public int EmailId
        {
            get { return InfoBureau.EmailId; }
            set
            {
                if (InfoBureau.EmailId != value)
                {
                    InfoBureau.EmailId = value;
                    NotifyPropertyChanged("EmailId");
                    NotifyPropertyChanged("EmailFormated");
                }
            }
        }

        public string EmailFormated
        {
            get
            {
                var email = InfoBureau.EmailRef;
                return email != null ? email.Address : String.Empty;
            }
        }

        public string Identifiant
        {
            get { return InfoBureau.Identifiant; }
            set
            {
                if (InfoBureau.Identifiant != value)
                {
                    InfoBureau.Identifiant = value;
                    NotifyPropertyChanged("Identifiant");
                }
            }
        }

        /// <summary>
        /// Cache for the active-currency list. DetachData does not reset it, so it survives
        /// reattaching data.
        /// </summary>
        private IEnumerable<Currency> m_Currencies;
        public IEnumerable<Currency> Currencies
        {
            get
            {
                if (m_Currencies == null)
                {
                    var currencies = new CurrencyCollection(Context);
                    // Only currencies whose IsActive attribute equals true are offered.
                    currencies.Load(new Criterion(BusinessEntity.Currency, CurrencyAttributes.IsActive, true, Criterion.Operators.Equal));

                    m_Currencies = currencies;
                }
                return m_Currencies;
            }
        }

        public int CurrencyId
        {
            get { return InfoBureau.CurrencyId; }
            set
            {
                if (InfoBureau.CurrencyId != value)
                {
                    InfoBureau.CurrencyId = value;

                    NotifyPropertyChanged("CurrencyId");
                    NotifyPropertyChanged("CurrencyName");
                }
            }
        }
        public LocalizableString CurrencyName
        {
            get
            {
                var currencyRef = InfoBureau.CurrencyRef;
                // Null when the office has no currency reference.
                return currencyRef?.Name;
            }
        }

        public string CodeCivil
        {
            get { return InfoBureau.CodeCivil; }
            set
            {
                if (InfoBureau.CodeCivil != value)
                {
                    InfoBureau.CodeCivil = value;
                    NotifyPropertyChanged("CodeCivil");
                }
            }
        }
        public string CodePenal
        {
            get { return InfoBureau.CodePenal; }
            set
            {
                if (InfoBureau.CodePenal != value)
                {
                    InfoBureau.CodePenal = value;
                    NotifyPropertyChanged("CodePenal");
                }
            }
        }
        /// <summary>
        /// Built from the current MetaData. DetachData clears both this cache and m_MetaData, so
        /// the next read rebinds to the newly attached metadata.
        /// </summary>
        public CreditLimitInfoModel CreditLimitInfo
        {
            get
            {
                if (m_CreditLimitInfo == null)
                {
                    m_CreditLimitInfo = new CreditLimitInfoModel(MetaData.CreditLimitInfo, Context, true);
                }
                return m_CreditLimitInfo;
            }
        }

        public int? InvoiceTemplateId
        {
            get { return MetaData.InvoiceTemplateId; }
            // Clearing m_InvoiceTemplate makes InvoiceTemplateName look up the template for the
            // new id on its next read.
            set
            {
                if (MetaData.InvoiceTemplateId != value)
                {
                    MetaData.InvoiceTemplateId = value;
                    m_InvoiceTemplate = null;
                    NotifyPropertyChanged("InvoiceTemplateId");
                    NotifyPropertyChanged("InvoiceTemplateName");
                }
            }
        }

        public LocalizableString InvoiceTemplateName
        {
            get
            {
                // The template is looked up once per id and kept. With no id the name is null.
                if (m_InvoiceTemplate == null && InvoiceTemplateId.HasValue)
                {
                    m_InvoiceTemplate = Singleton<FinancialTemplateCreator>.Instance.Create(InvoiceTemplateId.Value, Context);
                }
                return m_InvoiceTemplate?.Name;
            }
        }

        #endregion

        /// <summary>
        /// Model-only value. It starts as the next number computed by InitializeSequence and is
        /// written to storage only by SaveSequence.
        /// </summary>
        public int InvoiceSequence
        {
            get { return m_InvoiceSequence; }
            set
            {
                if (m_InvoiceSequence != value)
                {
                    m_InvoiceSequence = value;
                    NotifyPropertyChanged("InvoiceSequence");
                }
            }
        }

        #region Bureau Déclaration financière
        /// <summary>
        /// Called from AttachData. Assigning the date properties sets FinancialYearChanged, which
        /// is reset at the end so that loading does not count as an edit.
        /// </summary>
        private void InitLedgerModule()
        {
            m_LedgerModule = LedgerModule.GetLedgerModule(Context);

            if (m_LedgerModule != null)
            {
                // Nothing here guards against a null ledger module or range, so
                // GetCurrentFiscalYear must return a range.
                var range = m_LedgerModule.GetCurrentFiscalYear();
                FinancialYearStart = range.Start;
                FinancialYearEnd = range.End;
                FinancialYearConversion = m_LedgerModule.GetConversionDate();
                // Fiscal-year dates are editable only while the ledger has no fiscal-year history
                // and no closed period.
                CanEditFiscalYearStart = !m_LedgerModule.GetFiscalYearHistory().Any() && m_LedgerModule.GetPeriodClosed().HasValue == false;
                CanEditFiscalYearEnd = CanEditFiscalYearStart;
                // On the first attach, the getter seeds the conversion flag from
                // CanEditFiscalYearStart, so the AND leaves it equal to that flag. Because the
                // result is stored, the conversion flag can later fall from true to false but
                // never rise again. For example, start editable gives true; a later attach with
                // history gives true AND false, which is false, and it stays false.
                CanEditFinancialYearConversion = CanEditFinancialYearConversion && CanEditFiscalYearStart;
                FinancialYearChanged = false;
            }
        }
        public bool FinancialYearChanged
        {
            get { return m_FinancialYearChanged; }
            // A reload in InitLedgerModule and a successful Save both set this back to false.
            set
            {
                if (m_FinancialYearChanged != value)
                {
                    m_FinancialYearChanged = value;
                    NotifyPropertyChanged("FinancialYearChanged");
                }
            }
        }
        public DateTime? FinancialYearStart
        {
            get { return m_FinancialYearStart; }
            // All three date setters flag FinancialYearChanged, so Save writes the ledger values
            // only after a real edit.
            set
            {
                if (m_FinancialYearStart != value)
                {
                    m_FinancialYearStart = value;
                    FinancialYearChanged = true;
                    NotifyPropertyChanged("FinancialYearStart");
                }
            }
        }
        public DateTime? FinancialYearEnd
        {
            get { return m_FinancialYearEnd; }
            set
            {
                if (m_FinancialYearEnd != value)
                {
                    m_FinancialYearEnd = value;
                    FinancialYearChanged = true;
                    NotifyPropertyChanged("FinancialYearEnd");
                }
            }
        }
        public DateTime? FinancialYearConversion
        {
            get { return m_FinancialYearConversion; }
            set
            {
                if (m_FinancialYearConversion != value)
                {
                    m_FinancialYearConversion = value;
                    FinancialYearChanged = true;
                    NotifyPropertyChanged("FinancialYearConversion");
                }
            }
        }

        public bool CanEditFinancialYearConversion
        {
            get
            {
                // The first read copies CanEditFiscalYearStart. From then on the field holds a
                // value, so the true fallback applies only if a setter stored null.
                if (!m_CanEditFinancialYearConversion.HasValue)
                {
                    m_CanEditFinancialYearConversion = CanEditFiscalYearStart;
                }
                return m_CanEditFinancialYearConversion.GetValueOrDefault(true);
            }
            set
            {
                if (m_CanEditFinancialYearConversion != value)
                {
                    m_CanEditFinancialYearConversion = value;
                    NotifyPropertyChanged("CanEditFinancialYearConversion");
                }
            }
        }
        public bool CanEditFiscalYearStart
        {
            get { return m_CanEditFiscalYearStart; }
            set
            {
                if (m_CanEditFiscalYearStart != value)
                {
                    m_CanEditFiscalYearStart = value;
                    NotifyPropertyChanged("CanEditFiscalYearStart");
                }
            }
        }
        public bool CanEditFiscalYearEnd
        {
            get { return m_CanEditFiscalYearEnd; }
            set
            {
                if (m_CanEditFiscalYearEnd != value)
                {
                    m_CanEditFiscalYearEnd = value;
                    NotifyPropertyChanged("CanEditFiscalYearEnd");
                }
            }
        }

        #endregion

        #region Account Statement

        public string InvoiceAccountStatementHeader
        {
            get { return MetaData.InvoiceAccountStatementHeader; }
            set
            {
                if (MetaData.InvoiceAccountStatementHeader != value)
                {
                    MetaData.InvoiceAccountStatementHeader = value;
                    NotifyPropertyChanged("InvoiceAccountStatementHeader");
                }
            }
        }

        /// <summary>
        /// Loaded on first access. IsValid, GetErrorMsg and Save all read it, so validating already
        /// loads it.
        /// </summary>
        public CreditNoteTypeCollectionModel CreditNoteTypes
        {
            get
            {
                if (m_CreditNoteTypes == null)
                {
                    m_CreditNoteTypes = new CreditNoteTypeCollectionModel(Context);
                    m_CreditNoteTypes.Load();
                }
                return m_CreditNoteTypes;
            }
        }

        /// <summary>
        /// Loaded lazily like CreditNoteTypes and read by the same validation and save paths.
        /// </summary>
        public CashingTypeCollectionModel CashingTypes
        {
            get
            {
                if (m_CashingTypes == null)
                {
                    m_CashingTypes = new CashingTypeCollectionModel(Context);
                    m_CashingTypes.Load();
                }
                return m_CashingTypes;
            }
        }

        #region System account
        /// <summary>
        /// The tracker of the loaded collection is parented to the data's tracker. DetachData
        /// undoes that link before it drops the collection.
        /// </summary>
        SystemAccountCollection SystemAccounts
        {
            get
            {
                if (m_SystemAccounts == null)
                {
                    m_SystemAccounts = BTInfoBureau.GetSystemAccounts(Context);
                    m_SystemAccounts.Tracker.ParentTracker = Data.Tracker;
                }
                return m_SystemAccounts;
            }
        }

        public ObservableItemCollection<SystemAccount> AssetSystemAccounts
        {
            get
            {
                if (m_AssetSystemAccounts == null)
                {
                    // The five grouped views are built once from SystemAccounts by SystemId range,
                    // ordered by SystemId, and reset by DetachData. SystemAccounts.Save in Save is
                    // what persists the account edits.
                    m_AssetSystemAccounts = new ObservableItemCollection<SystemAccount>(SystemAccounts.Where(x => x.SystemId >= 100 && x.SystemId < 200).OrderBy(x => x.SystemId));
                }
                return m_AssetSystemAccounts;
            }
        }

        public ObservableItemCollection<SystemAccount> LiabilitiesSystemAccounts
        {
            get
            {
                if (m_LiabilitiesSystemAccounts == null)
                {
                    // Range 200 to 299. SystemId 201 is hidden unless the EXPENSE_ACCOUNT license
                    // is registered, the same condition under which validation makes 201
                    // obligatory.
                    IEnumerable<SystemAccount> accounts = SystemAccounts.Where(x => x.SystemId >= 200 && x.SystemId < 300).OrderBy(x => x.SystemId);
                    if (!HasExpenseAccountActivated())
                    {
                        accounts = accounts.Where(x => x.SystemId != 201);
                    }

                    m_LiabilitiesSystemAccounts = new ObservableItemCollection<SystemAccount>(accounts);
                }
                return m_LiabilitiesSystemAccounts;
            }
        }

        public ObservableItemCollection<SystemAccount> EquitySystemAccounts
        {
            get
            {
                if (m_EquitySystemAccounts == null)
                {
                    // Range 300 to 399, with no exclusions.
                    m_EquitySystemAccounts = new ObservableItemCollection<SystemAccount>(SystemAccounts.Where(x => x.SystemId >= 300 && x.SystemId < 400).OrderBy(x => x.SystemId));
                }
                return m_EquitySystemAccounts;
            }
        }

        public ObservableItemCollection<SystemAccount> RevenuSystemAccounts
        {
            get
            {
                if (m_RevenuSystemAccounts == null)
                {
                    // Range 400 to 499, but SystemIds 403 and 406 are always left out of this
                    // view.
                    m_RevenuSystemAccounts = new ObservableItemCollection<SystemAccount>(SystemAccounts.Where(x => x.SystemId >= 400 && x.SystemId < 500 && x.SystemId != 403 && x.SystemId != 406).OrderBy(x => x.SystemId));
                }
                return m_RevenuSystemAccounts;
            }
        }

        public ObservableItemCollection<SystemAccount> ExpansesSystemAccounts
        {
            get
            {
                if (m_ExpansesSystemAccounts == null)
                {
                    // Range 500 to 599. SystemId 503 is hidden without the EXPENSE_ACCOUNT license
                    // and is obligatory only with it.
                    IEnumerable<SystemAccount> accounts = SystemAccounts.Where(x => x.SystemId >= 500 && x.SystemId < 600).OrderBy(x => x.SystemId);
                    if (!HasExpenseAccountActivated())
                    {
                        accounts = accounts.Where(x => x.SystemId != 503);
                    }
                    m_ExpansesSystemAccounts = new ObservableItemCollection<SystemAccount>(accounts);
                }
                return m_ExpansesSystemAccounts;
            }
        }
        #endregion

        #region Tax TVH
        public int? TPSTVHTaxReceivedGLAccountId
        {
            get { return m_TPSTVHTaxReceivedGLAccountId; }
            set
            {
                if (m_TPSTVHTaxReceivedGLAccountId != value)
                {
                    // Tax accounts are model fields, so the data tracker is marked dirty by hand
                    // to make the change visible to IsDirty and saving.
                    Data.Tracker.IsDirty = true;
                    m_TPSTVHTaxReceivedGLAccountId = value;
                    if (!m_TPSTVHTaxReceivedGLAccountId.HasValue)
                    {
                        TPSTVHTaxReceivedGLAccountNumber = String.Empty;
                    }
                    else
                    {
                        // Looks up the account only to refresh the displayed number. An id that
                        // resolves to nothing shows an empty number, and validation then reports
                        // the account as missing.
                        var account = Singleton<GLAccountCreator>.Instance.Create(m_TPSTVHTaxReceivedGLAccountId.Value, Context);
                        TPSTVHTaxReceivedGLAccountNumber = (account != null) ? account.Number : string.Empty;
                    }
                    NotifyPropertyChanged("TPSTVHTaxReceivedGLAccountId");
                }
            }
        }
        /// <summary>
        /// Display value that follows the id setter. Setting it directly does not change which
        /// account is saved.
        /// </summary>
        public string TPSTVHTaxReceivedGLAccountNumber
        {
            get { return m_TPSTVHTaxReceivedGLAccountNumber; }
            set
            {
                if (m_TPSTVHTaxReceivedGLAccountNumber != value)
                {
                    m_TPSTVHTaxReceivedGLAccountNumber = value;
                    NotifyPropertyChanged("TPSTVHTaxReceivedGLAccountNumber");
                }
            }
        }
        public int? TPSTVHTaxPaidGLAccountId
        {
            get { return m_TPSTVHTaxPaidGLAccountId; }
            set
            {
                if (m_TPSTVHTaxPaidGLAccountId != value)
                {
                    // Same pattern as the received account: mark dirty, then refresh the displayed
                    // number from the GL account.
                    Data.Tracker.IsDirty = true;
                    m_TPSTVHTaxPaidGLAccountId = value;
                    if (!m_TPSTVHTaxPaidGLAccountId.HasValue)
                    {
                        TPSTVHTaxPaidGLAccountNumber = String.Empty;
                    }
                    else
                    {
                        var account = Singleton<GLAccountCreator>.Instance.Create(m_TPSTVHTaxPaidGLAccountId.Value, Context);
                        TPSTVHTaxPaidGLAccountNumber = (account != null) ? account.Number : string.Empty;
                    }
                    NotifyPropertyChanged("TPSTVHTaxPaidGLAccountId");
                }
            }
        }
        public string TPSTVHTaxPaidGLAccountNumber
        {
            get { return m_TPSTVHTaxPaidGLAccountNumber; }
            set
            {
                if (m_TPSTVHTaxPaidGLAccountNumber != value)
                {
                    m_TPSTVHTaxPaidGLAccountNumber = value;
                    NotifyPropertyChanged("TPSTVHTaxPaidGLAccountNumber");
                }
            }
        }

        #endregion

        #region Tax TVQ
        public int? TVQTVPTaxReceivedGLAccountId
        {
            get { return m_TVQTVPTaxReceivedGLAccountId; }
            set
            {
                if (m_TVQTVPTaxReceivedGLAccountId != value)
                {
                    // TVQ/TVP counterpart of the TPS/TVH setters. SaveTaxes applies this pair to
                    // every tax that is not GST or HST.
                    Data.Tracker.IsDirty = true;
                    m_TVQTVPTaxReceivedGLAccountId = value;
                    if (!m_TVQTVPTaxReceivedGLAccountId.HasValue)
                    {
                        TVQTVPTaxReceivedGLAccountNumber = String.Empty;
                    }
                    else
                    {
                        var account = Singleton<GLAccountCreator>.Instance.Create(m_TVQTVPTaxReceivedGLAccountId.Value, Context);
                        TVQTVPTaxReceivedGLAccountNumber = (account != null) ? account.Number : string.Empty;
                    }
                    NotifyPropertyChanged("TVQTVPTaxReceivedGLAccountId");
                }
            }
        }
        public string TVQTVPTaxReceivedGLAccountNumber
        {
            get { return m_TVQTVPTaxReceivedGLAccountNumber; }
            set
            {
                if (m_TVQTVPTaxReceivedGLAccountNumber != value)
                {
                    m_TVQTVPTaxReceivedGLAccountNumber = value;
                    NotifyPropertyChanged("TVQTVPTaxReceivedGLAccountNumber");
                }
            }
        }

        public int? TVQTVPTaxPaidGLAccountId
        {
            get { return m_TVQTVPTaxPaidGLAccountId; }
            set
            {
                if (m_TVQTVPTaxPaidGLAccountId != value)
                {
                    // Marks the data dirty and refreshes TVQTVPTaxPaidGLAccountNumber the same way
                    // as the other three tax setters.
                    Data.Tracker.IsDirty = true;
                    m_TVQTVPTaxPaidGLAccountId = value;
                    if (!m_TVQTVPTaxPaidGLAccountId.HasValue)
                    {
                        TVQTVPTaxPaidGLAccountNumber = String.Empty;
                    }
                    else
                    {
                        var account = Singleton<GLAccountCreator>.Instance.Create(m_TVQTVPTaxPaidGLAccountId.Value, Context);
                        TVQTVPTaxPaidGLAccountNumber = (account != null) ? account.Number : string.Empty;
                    }
                    NotifyPropertyChanged("TVQTVPTaxPaidGLAccountId");
                }
            }
        }
        public string TVQTVPTaxPaidGLAccountNumber
        {
            get { return m_TVQTVPTaxPaidGLAccountNumber; }
            set
            {
                if (m_TVQTVPTaxPaidGLAccountNumber != value)
                {
                    m_TVQTVPTaxPaidGLAccountNumber = value;
                    NotifyPropertyChanged("TVQTVPTaxPaidGLAccountNumber");
                }
            }
        }
        #endregion

        public List<FinancialTemplate> AvailableAccountStatementTemplate
        {
            get
            {
                // The list stays null if the load does not return OK, so the next read tries the
                // query again.
                if(m_AvailableAccountStatementTemplate == null)
                {
                    var columnsDefs = new FinancialTemplateCollection(Context);
                    // Only financial templates of type AccountStatementReport are offered.
                    if (columnsDefs.Load(new Criterion(LedgerEntity.FinancialTemplate, FinancialTemplateAttributes.Type, FinancialTemplateType.AccountStatementReport, Criterion.Operators.Equal)) == Status.OK)
                    {
                        m_AvailableAccountStatementTemplate = columnsDefs.ToList();
                    }
                }
                return m_AvailableAccountStatementTemplate;
            }
        }

        public bool ManageAccountStatement
        {
            get { return MetaData.ManageAccountStatement; }
            set
            {
                if (MetaData.ManageAccountStatement != value)
                {
                    MetaData.ManageAccountStatement = value;
                    NotifyPropertyChanged("ManageAccountStatement");
                }
            }
        }

        public int? AccountStatementTemplateId
        {
            get { return MetaData.AccountStatementTemplateId; }
            set
            {
                if (MetaData.AccountStatementTemplateId != value)
                {
                    MetaData.AccountStatementTemplateId = value;
                    // Clears the cached template so AccountStatementTemplateName resolves the new
                    // id.
                    m_AccountStatementTemplate = null;
                    NotifyPropertyChanged("AccountStatementTemplateId");
                    NotifyPropertyChanged("AccountStatementTemplateName");
                }
            }
        }

        public LocalizableString AccountStatementTemplateName
        {
            get
            {
                if (m_AccountStatementTemplate == null && AccountStatementTemplateId.HasValue)
                {
                    m_AccountStatementTemplate = Singleton<FinancialTemplateCreator>.Instance.Create(AccountStatementTemplateId.Value, Context);
                }
                return m_AccountStatementTemplate?.Name;
            }
        }
        /// <summary>
        /// Unlike the invoice and account statement templates, this id refers to a report template,
        /// resolved through ReportTemplateCreator.
        /// </summary>
        public int? InvoiceProjectReportTemplateId
        {
            get { return MetaData.InvoiceProjectReportTemplateId; }
            set
            {
                if (MetaData.InvoiceProjectReportTemplateId != value)
                {
                    MetaData.InvoiceProjectReportTemplateId = value;
                    m_InvoiceProjectTemplate = null;
                    NotifyPropertyChanged("InvoiceProjectReportTemplateId");
                    NotifyPropertyChanged("InvoiceProjectReportTemplateName");
                }
            }
        }

        public LocalizableString InvoiceProjectReportTemplateName
        {
            get
            {
                if (m_InvoiceProjectTemplate == null && InvoiceProjectReportTemplateId.HasValue)
                {
                    m_InvoiceProjectTemplate = Singleton<ReportTemplateCreator>.Instance.Create(InvoiceProjectReportTemplateId.Value, Context);
                }
                return m_InvoiceProjectTemplate?.Name;
            }
        }

        /// <summary>
        /// ActivityLimitDate and ActivityLimitForbidded are stored as-is in MetaData. Nothing in
        /// this model checks them.
        /// </summary>
        public DateTime? ActivityLimitDate
        {
            get { return MetaData.ActivityLimitDate; }
            set
            {
                if (MetaData.ActivityLimitDate != value)
                {
                    MetaData.ActivityLimitDate = value;
                    NotifyPropertyChanged("ActivityLimitDate");
                }
            }
        }

        public bool ActivityLimitForbidded
        {
            get { return MetaData.ActivityLimitForbidded; }
            set
            {
                if (MetaData.ActivityLimitForbidded != value)
                {
                    MetaData.ActivityLimitForbidded = value;
                    NotifyPropertyChanged("ActivityLimitForbidded");
                }
            }
        }
        #endregion

        #region Succusales

        public InfoSuccursaleCollectionModel Succursales
        {
            get
            {
                // Stays null in single-office mode. The office list is loaded with BTInfoBureau's
                // restriction criteria.
                if (m_Succursales == null && IsMultiBureau)
                {
                    var infoBureaus = new InfoBureauCollection(Context);
                    infoBureaus.Load(BTInfoBureau.GetInfoBureauRestrictionCriteria(Context));
                    m_Succursales = new InfoSuccursaleCollectionModel(infoBureaus);
                }
                return m_Succursales;
            }
        }

        /// <summary>
        /// Réinitialiser la liste des succursales. À appeler quand la licence change.
        /// </summary>
        public void ReloadSuccursales()
        {
            // Detaches item notifications before dropping the old collection, the same steps
            // DetachData takes.
            if(m_Succursales != null)
            {
                m_Succursales.DetachItemNotification();
                m_Succursales = null;
            }
            // Reads the cached IsMultiBureau flag, so the new list follows the license state as
            // first read by this model.
            if (IsMultiBureau)
            {
                var infoBureaus = new InfoBureauCollection(Context);
                infoBureaus.Load(BTInfoBureau.GetInfoBureauRestrictionCriteria(Context));
                m_Succursales = new InfoSuccursaleCollectionModel(infoBureaus);
            }
        }

        #endregion

        #region Judicial District

        //Info bureau generale
        public List<KeyValuePair<string, string>> AvailableJudicialDistrict  // code, name
        {
            get
            {
                // Starts as an empty list rather than null. If the load fails, the empty list
                // stays cached and is not retried.
                if (m_AvailableJudicialDistrict == null)
                {
                    m_AvailableJudicialDistrict = new List<KeyValuePair<string, string>>();
                    var districts = new JudicialDistrictCollection(Context);
                    if (districts.Load() == Status.OK)
                    {
                        // Each entry's key is the district code and its value is the display text
                        // "code - name".
                        m_AvailableJudicialDistrict.AddRange(districts.Select(x => new KeyValuePair<string, string>(x.Code, x.Code + " - " + x.Name.Value)));
                    }
                }
                return m_AvailableJudicialDistrict;
            }
        }

        public String JudicialDistrictCode  // code, name
        {
            get { return MetaData.JudicialDistrictCode; }
            set
            {
                if (MetaData.JudicialDistrictCode != value)
                {
                    MetaData.JudicialDistrictCode = value;
                    NotifyPropertyChanged("JudicialDistrictCode");
                    // The name is derived from the code, so both are notified.
                    NotifyPropertyChanged("JudicialDistrictName");
                }
            }
        }

        public String JudicialDistrictName
        {
            get
            {
                if (String.IsNullOrEmpty(JudicialDistrictCode))
                {
                    return String.Empty;
                }

                // When the code is not in the list, FirstOrDefault returns a default pair whose
                // Value is null. An unknown code therefore yields null, while an empty code yields
                // an empty string.
                return AvailableJudicialDistrict.FirstOrDefault(x => x.Key == JudicialDistrictCode).Value;
            }
        }

        #endregion

        #region Consigno
        public ConsignoApplicationSettingsModel ConsignoSettings
        {
            get
            {
                // Created on first access from the Consigno module. Load and Save call
                // LoadSettings and SaveSettings on this same instance.
                if(m_ConsignoSettings == null) {
                    ConsignoModule consignoModule = ConsignoModule.GetConsignoModule(Context);
                    m_ConsignoSettings = new ConsignoApplicationSettingsModel(consignoModule);
                }
                return m_ConsignoSettings;
            }
        }
        #endregion

        #region Tarif

        public TarifCollectionModel Tarifs
        {
            get
            {
                if (m_Tarifs == null)
                {
                    // Wraps the InfoBureau's Fees. DetachData resets it so it rewraps the new
                    // data.
                    m_Tarifs = new TarifCollectionModel(InfoBureau.Fees);
                }
                return m_Tarifs;
            }
        }

        #endregion

        #region Methods

        public override bool IsValid()
        {
            // Base and tariff validation always run. The PPA, credit note type and cashing type
            // checks run only while everything so far is valid, so the first failure skips the
            // rest.
            bool isValid = base.IsValid();
            if (!Tarifs.IsValid())
            {
                isValid = false;
            }
            // PPAModel is null without the required permission, and an empty PPA model is not
            // validated.
            if(isValid && PPAModel != null)
            {
                if (!PPAModel.IsEmpty())
                {
                    isValid = PPAModel.IsValid();
                }
            }
            if(isValid && CreditNoteTypes != null)
            {
                isValid = CreditNoteTypes.IsValid();
            }
            if (isValid && CashingTypes != null)
            {
                isValid = CashingTypes.IsValid();
            }

            return isValid;
        }

        /// <summary>
        /// Tariff errors are appended after the base errors, with a bullet prefix for each item.
        /// </summary>
        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            var itemErrorPreFix = "      • ";
            base.FillErrorMsg(errors, errorLevel);

            errors.Add(Tarifs.GetCollectionErrorMsg(Tarifs.Name, itemErrorPreFix, errorLevel));
        }

        public override string GetErrorMsg(int errorLevel = 0, String specifiedSeparator = null)
        {
            // At errorLevel 0 the three child sources below supply error messages. At any other
            // level they supply warnings.
            string errorMsg = base.GetErrorMsg(errorLevel);

            if (PPAModel != null && !PPAModel.IsEmpty())
            {
                string[] ppaErrors = (errorLevel == 0) ? PPAModel.GetErrorMessages() : PPAModel.GetWarningMessages();
                if (ppaErrors != null && ppaErrors.Any())
                {
                    if (!String.IsNullOrEmpty(errorMsg))
                        ppaErrors = new string[] { errorMsg }.Union(ppaErrors).ToArray();

                    var separtor = Environment.NewLine + "  • ";
                    errorMsg = String.Join(separtor, ppaErrors);
                }
            }

            if (CreditNoteTypes != null)
            {
                string[] creditNoteTypesErrors = (errorLevel == 0) ? CreditNoteTypes.GetErrorMessages() : CreditNoteTypes.GetWarningMessages();
                if (creditNoteTypesErrors != null && creditNoteTypesErrors.Any())
                {
                    if (!String.IsNullOrEmpty(errorMsg))
                        creditNoteTypesErrors = new string[] { errorMsg }.Union(creditNoteTypesErrors).ToArray();

                    var separtor = Environment.NewLine + "  • ";
                    errorMsg = String.Join(separtor, creditNoteTypesErrors);
                }
            }

            if (CashingTypes != null)
            {
                string[] cashingTypesErrors = (errorLevel == 0) ? CashingTypes.GetErrorMessages() : CashingTypes.GetWarningMessages();
                if (cashingTypesErrors != null && cashingTypesErrors.Any())
                {
                    if (!String.IsNullOrEmpty(errorMsg))
                        cashingTypesErrors = new string[] { errorMsg }.Union(cashingTypesErrors).ToArray();

                    var separtor = Environment.NewLine + "  • ";
                    errorMsg = String.Join(separtor, cashingTypesErrors);
                }
            }

            return errorMsg;
        }

        public override Status Save()
        {
            // The cache is cleared before the transaction starts, so it is cleared even when
            // validation later fails.
            Singleton<JCCache>.Instance.ClearAll();

            // Each step returns early on a non-OK status, which then becomes the transaction's
            // result, and later steps do not run.
            return Context.Storage.Transaction(() => {
                Status status = Status.OK;

                if (!IsValid()) return Status.Error;

                // System accounts are saved first, before the taxes and the base object.
                status = SystemAccounts.Save();
                if (status != Status.OK) return status;

                //Taxes need to be save before the rest because it allow to create GL Account for taxes if not already exists 
                status = SaveTaxes();
                if (status != Status.OK) return status;

                // Uses the field, not the property, so the PPA module is saved only if something
                // already created it.
                if (m_PPAModel != null)
                {
                    status = m_PPAModel.SaveModule();
                    if (status != Status.OK) return status;
                }

                // The base object is saved after the taxes, so its own save sees the tax GL
                // accounts already in place.
                status = base.Save();
                if (status != Status.OK) return status;

                // Runs after base.Save, so an office saved for the first time already has the Id
                // that SaveSequence requires.
                status = SaveSequence();
                if (status != Status.OK) return status;

                status = SaveEventHooks();
                if (status != Status.OK) return status;

                status = SaveCreditNoteTypes();
                if (status != Status.OK) return status;

                status = SaveCashingTypes();
                if (status != Status.OK) return status;

                // Fiscal-year values go to the ledger module only when edited, and each value is
                // written only if it differs from what the ledger returns.
                if (FinancialYearChanged && m_LedgerModule != null)
                {
                    var dates = m_LedgerModule.GetCurrentFiscalYear();
                    if (dates.Start != m_FinancialYearStart || dates.End != m_FinancialYearEnd)
                    {
                        m_LedgerModule.SetCurrentFiscalYear(new DateRange(m_FinancialYearStart, m_FinancialYearEnd));
                    }
                    var conDate = m_LedgerModule.GetConversionDate();
                    if (conDate != m_FinancialYearConversion)
                    {
                        m_LedgerModule.SetConversionDate(m_FinancialYearConversion);
                    }
                    FinancialYearChanged = false;
                }

                // Recomputes m_OriginalInvoiceSequence from the stored sequence, so the next
                // validation and save compare against the saved number.
                InitializeSequence();

                // refresh the InfoBureau to reflect changes (like protection uses flags)
                if (Context.GetCurrentInfoBureau() != null) Context.GetCurrentInfoBureau().Refresh();

                // Whatever SaveSettings returns is not used. The transaction's status comes from
                // the steps above.
                ConsignoSettings.SaveSettings();

                return status;
            }, true);

        }

        public override Status Load()
        {
            // The sequence is computed from the InfoBureau's current Id before base.Load runs.
            InitializeSequence();
            Singleton<JCCache>.Instance.ClearAll();

            // refresh the InfoBureau to reflect changes (like protection uses flags)
            if (Context.GetCurrentInfoBureau() != null) Context.GetCurrentInfoBureau().Refresh();

            // Consigno settings are loaded outside base.Load, because they are kept by the
            // Consigno module rather than by the InfoBureau data.
            ConsignoSettings.LoadSettings();

            return base.Load();
        }

        protected override void AttachData()
        {
            base.AttachData();
            // The ledger state is read on every attach, and the null notification then refreshes
            // every bound property, including those backed by caches cleared in DetachData.
            InitLedgerModule();
            NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Clears every cache built from the attached data, so the next reads rebuild against
            // whatever is attached next.
            m_AssetSystemAccounts = null;
            m_LiabilitiesSystemAccounts = null;
            m_EquitySystemAccounts = null;
            m_RevenuSystemAccounts = null;
            m_ExpansesSystemAccounts = null;
            m_AvailableAccountStatementTemplate = null;
            m_CreditLimitInfo = null;
            m_MetaData = null;

            if (m_Succursales != null)
            {
                m_Succursales.DetachItemNotification();
                m_Succursales = null;
            }

            // The system account collection is unparented from the data tracker and its
            // notifications are detached before the reference is dropped.
            if (m_SystemAccounts != null)
            {
                m_SystemAccounts.Tracker.ParentTracker = null;
                m_SystemAccounts.DetachItemNotification();
                m_SystemAccounts = null;
            }
            if (m_EventHooks != null)
            {
                m_EventHooks.DetachItemNotification();
                m_EventHooks = null;
            }
            m_Tarifs = null;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("Indentifiant", InfoBureau.ValidateIdentifiant);
            ValidationManager.Register("ActorId", InfoBureau.ValidateActorRef);
            ValidationManager.Register("AddressId", InfoBureau.ValidateAddressRef);
            ValidationManager.Register("CurrencyId", InfoBureau.ValidateCurrencyRef);

            ValidationManager.Register("FinancialYearConversion", ValidateFinancialYearConversion);
            ValidationManager.Register("InvoiceSequence", ValidateInvoiceSequence);

            // These SystemIds must have an account. 503 and 201 are added only when the
            // EXPENSE_ACCOUNT license is registered, matching the accounts the grouped views show.
            var ObligatorySystemAccounts = new HashSet<int>() { 102, 103, 200, 300, 301, 401, 402, 404, 405, 407, 408, 500, 501, 502 };
            if (HasExpenseAccountActivated())
            {
                ObligatorySystemAccounts.Add(503);
                ObligatorySystemAccounts.Add(201);
            }

            // One validator is registered for each SystemId loaded at this moment, keyed
            // "SystemAccounts_" plus the id. Each lambda captures its own systemId and the
            // obligatory set.
            foreach (var systemId in SystemAccounts.Select(x => x.SystemId))
            {
                ValidationManager.Register("SystemAccounts_" + systemId, (result) => ValidateSystemAccount(systemId, ObligatorySystemAccounts.Contains(systemId), result));
            }

            // All four tax accounts get validators, so each one must be set and active.
            ValidationManager.Register("TPSTVHTaxPaidGLAccountId", (result) => ValidateTaxAccount(TPSTVHTaxPaidGLAccountId, ModelStrings.TPSTVHTaxPaid, result));
            ValidationManager.Register("TPSTVHTaxReceivedGLAccountId", (result) => ValidateTaxAccount(TPSTVHTaxReceivedGLAccountId, ModelStrings.TPSTVHTaxCollected, result));
            ValidationManager.Register("TVQTVPTaxPaidGLAccountId", (result) => ValidateTaxAccount(TVQTVPTaxPaidGLAccountId, ModelStrings.TVQTVPTaxPaid, result));
            ValidationManager.Register("TVQTVPTaxReceivedGLAccountId", (result) => ValidateTaxAccount(TVQTVPTaxReceivedGLAccountId, ModelStrings.TVQTVPTaxCollected, result));
            ValidationManager.Register("ConsignoSettings", ValidateConsignoSettings);
        }

        protected void ValidateSystemAccount(int systemId, bool obligatory, ValidationResult result)
        {
            SystemAccount account = SystemAccounts.FirstOrDefault(x => x.SystemId == systemId);
            if (account != null)
            {
                // A missing account is an error only for obligatory SystemIds. An inactive one is
                // an error for any SystemId.
                if (account.AccountRef == null)
                {
                    if (obligatory)
                        result.ErrorMessage = String.Format(ModelStrings.ErrorNoSystemAccount, account.Description);
                    
                }
                else if (account.AccountRef.IsInactive)
                {
                    result.ErrorMessage = String.Format(ModelStrings.ErrorSystemAccountInactive, account.Description);
                }
                else if(systemId == 102) {
                    SystemAccount cash = SystemAccounts.FirstOrDefault(x => x.SystemId ==  102);
                    if(cash != null && cash.AccountRef != null) {
                        if(cash.AccountRef.Category == GLAccountCategory.Assets && cash.AccountRef.SubCategory == GLAccountSubCategory.Zero) {
                            result.ErrorMessage = CoreStrings.NoAssetAccountToCashSystemAccountError;
                        }
                    }
                }
            }
        }

        protected void ValidateTaxAccount(int? accountId, string taxName, ValidationResult result)
        {
            GLAccount account = null;
            if (accountId.HasValue)
            {
                account = Singleton<GLAccountCreator>.Instance.Create(accountId.Value, Context);
            }

            // An id that is null or that does not resolve to an account gives the same
            // missing-account error.
            if (account == null)
            {
                result.ErrorMessage = String.Format(ModelStrings.ErrorNoTaxAccount, taxName);

            }
            else if (account.IsInactive)
            {
                result.ErrorMessage = String.Format(ModelStrings.ErrorTaxAccountInactive, taxName);
            }
        }

        private void ValidateFinancialYearConversion(ValidationResult result)
        {
            // Checks only when the conversion date differs from the ledger's. Transactions are
            // counted before the new date and before the old date, and any difference means
            // transactions fall between the two dates.
            if (m_LedgerModule != null && m_LedgerModule.GetConversionDate() != m_FinancialYearConversion)
            {
                var tranCol = new GLTransactionCollection(Context);
                Criteria criteria = new Criteria();
                // GL transactions of type Initial are left out of both counts.
                criteria.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.Type, GLTransactionType.Initial, Criterion.Operators.Different));
                criteria.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.TransactionDate, m_FinancialYearConversion, Criterion.Operators.LowerThan), Criteria.LogicalOperartors.And);
                var countAfter = tranCol.QueryCount(criteria);
                criteria = new Criteria();
                criteria.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.Type, GLTransactionType.Initial, Criterion.Operators.Different));
                criteria.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.TransactionDate, m_LedgerModule.GetConversionDate(), Criterion.Operators.LowerThan), Criteria.LogicalOperartors.And);
                var countBefore = tranCol.QueryCount(criteria);
                // Example: old date January 1, new date March 1, one non-initial GL transaction on
                // February 10. The counts differ by one, so the change is rejected.
                if (countAfter != countBefore)
                {
                    result.ErrorMessage = ModelStrings.TxtAccountingStartDateInvalid;
                }
                else
                {

                    // Sub-ledger transactions get the same count comparison, with no filter on
                    // type.
                    var subColl = new SubLedgerTransactionCollection(Context);
                    criteria = new Criteria();
                    criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransactionDate, m_FinancialYearConversion, Criterion.Operators.LowerThan));
                    countAfter = subColl.QueryCount(criteria);
                    criteria = new Criteria();
                    criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransactionDate, m_LedgerModule.GetConversionDate(), Criterion.Operators.LowerThan));
                    countBefore = subColl.QueryCount(criteria);
                    if (countAfter != countBefore)
                    {
                        result.ErrorMessage = ModelStrings.TxtAccountingStartDateInvalid;
                    }
                }
            }
        }

        private void ValidateConsignoSettings(ValidationResult result)
        {
            // Runs only when the business-account flag differs from its original value.
            if (ConsignoSettings.IsBusinessAccount != ConsignoSettings.OriginalIsBusinessAccount)
            {
                var requestCollection = new IndexedRequestCollection(Context);
                Criteria criteria = new Criteria();
                // Counts indexed requests still waiting for sending in Create or ConsumerInquiry
                // mode.
                criteria.Add(new Criterion(IndexedThirdPartyEntity.IndexedRequest, IndexedRequestAttributes.Status, (int)IndexedRequestData.RecordStatus.WaitingForSending, Criterion.Operators.Equal));
                criteria.Add(new Criterion(IndexedThirdPartyEntity.IndexedRequest, IndexedRequestAttributes.RequestMode, new int[] { (int)IndexedRequestData.RequestMode.Create, (int)IndexedRequestData.RequestMode.ConsumerInquiry }, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                List<int> indexedRequestId = requestCollection.GetIds(StandardAttributes.Id, criteria);
                if (indexedRequestId.Count() > 0)
                {
                    // Existing requests produce a warning, not an error.
                    result.ErrorLevel = (int)ValidationErrorLevel.Warning;
                    result.ErrorMessage = ModelStrings.ConsignoAccountChangeWarning;
                }
            }
        }

        #endregion

        #region accessors

        internal InfoBureauMetaData MetaData
        {
            get
            {
                // Read once from the InfoBureau. DetachData nulls it so the next read takes the
                // newly attached object's metadata.
                if (m_MetaData == null)
                {
                    m_MetaData = InfoBureau.InfoBureauMetaData;
                }
                return m_MetaData;
            }
        }

        /// <summary>
        /// Null when Data is not an InfoBureau.
        /// </summary>
        internal InfoBureau InfoBureau => Data as InfoBureau;

        #endregion

        #region
        public List<LEDESOfficeModel> LedesModel
        {
            get
            {
                // Built only while LEDES is enabled and tracker names are returned, with one model
                // per tracker name. Otherwise it stays null and is tried again on the next read.
                if (m_LedesModel == null && BTLEDES.LEDESIsEnabled(Context))
                {
                    List<string> trackerNames = BTLEDES.GetTrackerNames(Context);
                    if (trackerNames != null)
                    {
                        m_LedesModel = new List<LEDESOfficeModel>();
                        foreach (string trackerName in trackerNames)
                        {
                            m_LedesModel.Add(new LEDESOfficeModel(Context, InfoBureau, trackerName));
                        }
                    }
                }
                return m_LedesModel;
            }
            set
            {
                if (m_LedesModel != value)
                {
                    m_LedesModel = value;
                    NotifyPropertyChanged("LedesModel");
                }
            }
        }
        
        public PPAModuleModel PPAModel
        {
            get
            {
                // Created only when the permission check passes. Otherwise this stays null and
                // IsValid, GetErrorMsg and Save skip PPA.
                if (m_PPAModel == null && Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1358, 1, Context))
                {
                    m_PPAModel = new PPAModuleModel(Context);
                }
                return m_PPAModel;
            }
        }

        public EventHookCollectionModel EventHooks
        {
            get
            {
                if (m_EventHooks == null)
                {
                    var eventHooks = new EventHookDefCollection(Context);
                    // When publishing is disabled, hook definitions whose EventName is
                    // "SharingExpiration" are not loaded.
                    if (!OBVATO.Core.BusinessTools.BTPublishing.IsPublishingEnabled(Context))
                    {
                        Criteria criteria = new Criteria();
                        criteria.Add(new Criterion(BaseEntity.EventHook, EventHookDefAttributes.EventName, "SharingExpiration", Criterion.Operators.Different));
                        eventHooks.Load(criteria);
                    }
                    else
                    {
                        eventHooks.Load();
                    }
                    m_EventHooks = new EventHookCollectionModel(eventHooks);
                }
                return m_EventHooks;
            }
        }

        public List<string> AvailableEventHookDefs
        {
            get
            {
                if (m_AvailableEventHookDefs == null)
                {
                    // ActivityHookDef is always offered. WebHookDef is added only when the
                    // permission check passes.
                    m_AvailableEventHookDefs = new List<string>();
                    m_AvailableEventHookDefs.Add(ActivityHookDef.DefName);
                    if (Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-919, 2, Context))
                    {
                        m_AvailableEventHookDefs.Add(WebHookDef.DefName);
                    }
                }
                return m_AvailableEventHookDefs;
            }
        }

        #endregion
        #region Fees
        private bool HasExpenseAccountActivated()
        {
            // False whenever the licensing module is missing, including before the constructor
            // assigns it.
            return m_LicensingModule != null && m_LicensingModule.IsRegistered("EXPENSE_ACCOUNT");
        }

        #endregion

        #region Taxes

        public Tax GetTPSTVHTax()
        {
            return BTTax.GetBySystemId(TaxSystemId.GST, Context);
        }

        public Tax GetTVQTVPTax()
        {
            return BTTax.GetBySystemId(TaxSystemId.QcPST, Context);
        }

        public Division GetTaxDivision()
        {
            // Expects ActorRef to be loaded. The division comes from the first
            // NorthAmericanAddress, and the result is null when there is none.
            if (InfoBureau.ActorRef.Addresses.Any(x => x is NorthAmericanAddress)) {
                return InfoBureau.ActorRef.Addresses.OfType<NorthAmericanAddress>().FirstOrDefault().Division;
            }
            return null;
        }

        /// <summary>
        /// Writes the backing fields directly, so the setters' dirty marking and GL lookups do not
        /// run while loading. A tax that is not found leaves its pair null with an empty number.
        /// </summary>
        private void InitializeTaxReceivedAndPaidGLAccount()
        {
            //TPSTVH
            Tax tax = GetTPSTVHTax();
            if (tax != null)
            {
                m_TPSTVHTaxPaidGLAccountId = tax.PaidGLAccountId;
                m_TPSTVHTaxPaidGLAccountNumber = (tax.PaidGLAccount != null) ? tax.PaidGLAccount.Number : String.Empty;
                m_TPSTVHTaxReceivedGLAccountId = tax.ReceivedGLAccountId;
                m_TPSTVHTaxReceivedGLAccountNumber = (tax.ReceivedGLAccount != null) ? tax.ReceivedGLAccount.Number : String.Empty;
            }

            //TVQTVP
            var tvqTax = GetTVQTVPTax();
            if (tvqTax != null)
            {
                m_TVQTVPTaxPaidGLAccountId = tvqTax.PaidGLAccountId;
                m_TVQTVPTaxPaidGLAccountNumber = (tvqTax.PaidGLAccount != null) ? tvqTax.PaidGLAccount.Number : String.Empty;
                m_TVQTVPTaxReceivedGLAccountId = tvqTax.ReceivedGLAccountId;
                m_TVQTVPTaxReceivedGLAccountNumber = (tvqTax.ReceivedGLAccount != null) ? tvqTax.ReceivedGLAccount.Number : String.Empty;
            }

        }

        private Status SaveTaxes()
        {
            Status status = Status.OK;
            var taxCol = new TaxCollection(Context);
            taxCol.Load();
            // Every loaded tax gets an account pair: GST or HST taxes get the TPS/TVH pair, and
            // all others the TVQ/TVP pair. The first failed save stops the loop and its status is
            // returned.
            foreach (var tax in taxCol)
            {
                if (BTTax.IsGSTOrHST(tax.SystemId))
                {
                    tax.PaidGLAccountId = TPSTVHTaxPaidGLAccountId;
                    tax.ReceivedGLAccountId = TPSTVHTaxReceivedGLAccountId;
                }
                else
                {
                    tax.PaidGLAccountId = TVQTVPTaxPaidGLAccountId;
                    tax.ReceivedGLAccountId = TVQTVPTaxReceivedGLAccountId;
                }
                status = tax.Save();
                if (status != Status.OK) return status;
            }
            taxCol.Clear();
            return status;
        }

        #endregion

        #region Sequence
        private void InitializeSequence()
        {
            // Skipped for an unsaved office (Id 0) and in multi-office mode. If no definition
            // exists, both sequence fields keep their previous values.
            if (InfoBureau.Id != 0 && !IsMultiBureau)
            {
                var sequenceDef = BTSequenceDef.Get("SequenceFacture", InfoBureau.Id, Context);
                if (sequenceDef != null)
                {
                    var seqCol = BTSequenceDef.GetNonDiscriminatedSequences(sequenceDef);
                    if (seqCol != null && seqCol.Count == 1)
                    {
                        var fistSeq = seqCol.First();
                        // Gives the next number to be issued. With exactly one non-discriminated
                        // sequence, a CurrentValue of 0 means none issued yet and yields
                        // InitialValue; otherwise it is CurrentValue plus IncrementValue, for
                        // example 1041 plus 1 gives 1042.
                        m_OriginalInvoiceSequence = (fistSeq.CurrentValue == 0) ? sequenceDef.InitialValue : fistSeq.CurrentValue + sequenceDef.IncrementValue;
                    }
                    else
                    {
                        m_OriginalInvoiceSequence = sequenceDef.InitialValue;
                    }
                    m_InvoiceSequence = m_OriginalInvoiceSequence;
                    NotifyPropertyChanged("InvoiceSequence");
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }

        /// <summary>
        /// Makes the invoice number the user chose the next one given. Single-office mode only.
        /// When the value is unchanged, nothing is written.
        /// </summary>
        private Status SaveSequence()
        {
            Status status = Status.OK;
            if (!IsMultiBureau)
            {
                // Single-office mode requires a saved office.
                if (InfoBureau.Id == 0)
                {
                    return Status.Error;
                }

                // Comparing with the value read at load skips all writes when the user left the
                // number alone.
                if (m_OriginalInvoiceSequence == m_InvoiceSequence)
                {
                    return Status.OK;
                }

                var sequenceDef = BTSequenceDef.Get("SequenceFacture", InfoBureau.Id, Context);
                if (sequenceDef == null)
                {
                    // First use of a custom number for this office: a definition starting at the
                    // chosen value with increment 1 is created.
                    sequenceDef = new SequenceDef(Context) { Name = "SequenceFacture", InitialValue = InvoiceSequence, IncrementValue = 1, InfoBureauId = InfoBureau.Id };
                    status = sequenceDef.Save();
                    if (status != Status.OK)
                    {
                        return status;
                    }
                    // Also copies the "Facture" number expression and attaches the copy to this
                    // office. The copy's save status is what SaveSequence returns.
                    var numExpInvoce = BTNumberExpression.Get("Facture", Context);
                    var newNumExp = new NumberExpression(Context);
                    newNumExp.CopyFrom(numExpInvoce, false, null);
                    newNumExp.InfoBureauId = InfoBureau.Id;
                    status = newNumExp.Save();
                }
                else
                {
                    // The existing definition keeps its increment. The starting value moves to the
                    // chosen number, and so does a sequence that has already issued numbers.
                    sequenceDef.InitialValue = InvoiceSequence;
                    status = sequenceDef.Save();
                    if (status == Status.OK)
                    {
                        // Runs only if the definition saved. The next issued number is then set to
                        // the chosen value.
                        status = BTSequenceDef.SetNextValue(sequenceDef, InvoiceSequence);
                    }
                }
            }
            return status;
        }

        private void ValidateInvoiceSequence(ValidationResult result)
        {
            // Only numbers below the computed next number are rejected. For example, with 1042
            // computed, entering 1000 fails, while 1042 passes and writes nothing.
            if (!IsMultiBureau && m_InvoiceSequence < m_OriginalInvoiceSequence)
            {
                result.ErrorMessage = ModelStrings.ErrSequenceMustBeGreaterThanLastValue;
            }
        }

        private Status SaveEventHooks()
        {
            // Reading the property loads the hooks if nothing has read them yet, so saving always
            // goes through the full list.
            var eventHooks = EventHooks;
            Status saveStatus = Status.OK;

            foreach (var item in eventHooks)
            {
                // Hooks are saved one by one, and the first non-OK status is returned at once.
                saveStatus = item.Save();
                if (saveStatus != Status.OK)
                {
                    return saveStatus;
                }
            }
            return saveStatus;
        }
        #endregion

        #region CreditNoteTypes

        private Status SaveCreditNoteTypes()
        {
            // Uses the lazy property, so the types are loaded if needed and then saved.
            return CreditNoteTypes.Save();
        }

        #endregion

        #region Cashing Types

        private Status SaveCashingTypes()
        {
            return CashingTypes.Save();
        }

        #endregion

        #region private members
        private bool m_FinancialYearChanged = false;
        private DateTime? m_FinancialYearStart = null;
        private DateTime? m_FinancialYearEnd = null;
        private DateTime? m_FinancialYearConversion = null;
        /// <summary>
        /// Nullable so that the first read of CanEditFinancialYearConversion can tell "not yet
        /// seeded" apart from false.
        /// </summary>
        private bool? m_CanEditFinancialYearConversion = null;
        private bool m_CanEditFiscalYearStart = false;
        private bool m_CanEditFiscalYearEnd = false;
        private CreditNoteTypeCollectionModel m_CreditNoteTypes;
        private CashingTypeCollectionModel m_CashingTypes;
        private SystemAccountCollection m_SystemAccounts = null;
        private ObservableItemCollection<SystemAccount> m_AssetSystemAccounts = null;
        private ObservableItemCollection<SystemAccount> m_LiabilitiesSystemAccounts = null;
        private ObservableItemCollection<SystemAccount> m_EquitySystemAccounts = null;
        private ObservableItemCollection<SystemAccount> m_RevenuSystemAccounts = null;
        private ObservableItemCollection<SystemAccount> m_ExpansesSystemAccounts = null;
        private int? m_TPSTVHTaxReceivedGLAccountId = null;
        private string m_TPSTVHTaxReceivedGLAccountNumber = String.Empty;
        private int? m_TPSTVHTaxPaidGLAccountId = null;
        private string m_TPSTVHTaxPaidGLAccountNumber = String.Empty;
        private int? m_TVQTVPTaxReceivedGLAccountId = null;
        private string m_TVQTVPTaxReceivedGLAccountNumber = String.Empty;
        private int? m_TVQTVPTaxPaidGLAccountId = null;
        private string m_TVQTVPTaxPaidGLAccountNumber = String.Empty;
        private List<FinancialTemplate> m_AvailableAccountStatementTemplate = null;
        private FinancialTemplate m_AccountStatementTemplate = null;
        private ReportTemplate m_InvoiceProjectTemplate = null;
        private List<KeyValuePair<string, string>> m_AvailableJudicialDistrict = null;
        private ConsignoApplicationSettingsModel m_ConsignoSettings;
        private List<LEDESOfficeModel> m_LedesModel = null;
        private PPAModuleModel m_PPAModel = null;
        private EventHookCollectionModel m_EventHooks = null;
        private List<string> m_AvailableEventHookDefs;
        private CreditLimitInfoModel m_CreditLimitInfo = null;
        private InfoBureauMetaData m_MetaData = null;
        private FinancialTemplate m_InvoiceTemplate;
        /// <summary>
        /// Assigned at the end of the constructor and used only by HasExpenseAccountActivated.
        /// </summary>
        private LicensingModule m_LicensingModule;
        private InfoSuccursaleCollectionModel m_Succursales = null;
        private TarifCollectionModel m_Tarifs = null;

        /// <summary>
        /// Next number computed by InitializeSequence. It is the lower bound in
        /// ValidateInvoiceSequence and the unchanged-value test in SaveSequence.
        /// </summary>
        private int m_OriginalInvoiceSequence;
        private int m_InvoiceSequence;
        #endregion
    }
}
