/*
 * Collects and applies the answers of a setup wizard for a new entity. The constructor fills Data
 * at once from the general ledger accounts. Cached lookup lists supply the choices the wizard
 * offers: judicial districts, financial and report templates, date formats, roles, titles and
 * occupations. Save and Load round-trip Data as JSON through the core module's wizard storage, and
 * Load merges the stored answers into the account-derived Data. Complete writes Data in a fixed
 * order into the office and its actor, sequences, number expressions, ledger accounts, fiscal
 * year, system accounts, financial templates and employees. It returns at the first checked save
 * that fails and, only after every step succeeds, clears the stored wizard data and the new-entity
 * flag.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.ContextAccess;
using OBVATO.Core.CoreModules;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.LedgerModules;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Holds one wizard session for the entity reached through Context. Data is the state the
    /// wizard edits, and the Available* properties are read-only choice lists loaded on demand.
    /// </summary>
    public class InitializeEntityModel : ValidableObjectModel
    {
        /// <summary>
        /// Every load and save in this class goes through this Context. It must be usable before
        /// construction finishes because Initialize already queries with it.
        /// </summary>
        public Context Context { get; set; }
        /// <summary>
        /// This object is what Save serializes, what Load merges into and what Complete reads from.
        /// </summary>
        public InitializeEntityData Data { get; set; }


        public InitializeEntityModel(Context context)
        {
            Context = context;
            // Construction is not cheap: it loads every ledger account to seed Data. Context is
            // assigned first because Initialize reads it.
            Data = Initialize();
        }

        #region Data
        /// <summary>
        /// Stays null until the first read of AvailableJudicialDistrict. After that it holds the
        /// cached list for the life of this instance.
        /// </summary>
        private List<KeyValuePair<string, string>> m_AvailableJudicialDistrict;
        public List<KeyValuePair<string, string>> AvailableJudicialDistrict
        {
            get
            {
                if (m_AvailableJudicialDistrict == null)
                {
                    // The empty list is cached before loading. If Load does not return Ok, the
                    // property keeps returning this empty list and never tries again on this
                    // instance.
                    m_AvailableJudicialDistrict = new List<KeyValuePair<string, string>>();
                    JudicialDistrictCollection judicialDistrictCollection = new JudicialDistrictCollection(Context);
                    if (judicialDistrictCollection.Load() == Status.Ok)
                    {
                        // The key is the bare district code and the text joins code and name. For
                        // example, code "01" with name "Alpha" gives the pair ("01", "01 -
                        // Alpha").
                        m_AvailableJudicialDistrict.AddRange(judicialDistrictCollection.Select(x => new KeyValuePair<string, string>(x.Code, x.Code + " - " + x.Name.Value)));
                    }
                }
                return m_AvailableJudicialDistrict;
            }
        }

        private List<KeyValuePair<int, string>> m_AvailableInvoiceTemplates;
        public List<KeyValuePair<int, string>> AvailableInvoiceTemplates
        {
            get
            {
                if (m_AvailableInvoiceTemplates == null)
                {
                    m_AvailableInvoiceTemplates = new List<KeyValuePair<int, string>>();
                    FinancialTemplateCollection financialTemplateCollection = new FinancialTemplateCollection(Context);
                    // Only financial templates whose Type is Invoice are loaded.
                    // AvailableAccountStatementTemplates repeats this pattern with the Statement
                    // type.
                    Criterion criterion = new Criterion(LedgerEntity.FinancialTemplate, FinancialTemplateAttributes.Type, FinancialTemplateType.Invoice);
                    if (financialTemplateCollection.Load(criterion) == Status.Ok)
                    {
                        // A template without a Name still appears in the list, with empty text, so
                        // its Id can be chosen.
                        m_AvailableInvoiceTemplates.AddRange(financialTemplateCollection.Select(x => new KeyValuePair<int, string>(x.Id, x.Name != null ? x.Name.Value : "")));
                    }
                }
                return m_AvailableInvoiceTemplates;
            }
        }

        private List<KeyValuePair<int, string>> m_AvailableAccountStatementTemplates;
        public List<KeyValuePair<int, string>> AvailableAccountStatementTemplates
        {
            get
            {
                if (m_AvailableAccountStatementTemplates == null)
                {
                    m_AvailableAccountStatementTemplates = new List<KeyValuePair<int, string>>();
                    FinancialTemplateCollection financialTemplateCollection = new FinancialTemplateCollection(Context);
                    // Same pattern as AvailableInvoiceTemplates, but filtered on the Statement
                    // type.
                    Criterion criterion = new Criterion(LedgerEntity.FinancialTemplate, FinancialTemplateAttributes.Type, FinancialTemplateType.Statement);
                    if (financialTemplateCollection.Load(criterion) == Status.Ok)
                    {
                        m_AvailableAccountStatementTemplates.AddRange(financialTemplateCollection.Select(x => new KeyValuePair<int, string>(x.Id, x.Name != null ? x.Name.Value : "")));
                    }
                }
                return m_AvailableAccountStatementTemplates;
            }
        }

        private List<KeyValuePair<int, string>> m_AvailableCheckTemplates;
        public List<KeyValuePair<int, string>> AvailableCheckTemplates
        {
            get
            {
                if (m_AvailableCheckTemplates == null)
                {
                    m_AvailableCheckTemplates = new List<KeyValuePair<int, string>>();
                    ReportTemplateCollection reportTemplateCollection = new ReportTemplateCollection(Context);
                    // Selects report templates whose ParentId equals the fixed value 206.
                    // AvailableCheckTrustTemplates does the same with 242, and each list holds
                    // only the direct children of that parent.
                    Criterion criterion = new Criterion(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.ParentId, 206);
                    if (reportTemplateCollection.Load(criterion) == Status.Ok)
                    {
                        m_AvailableCheckTemplates.AddRange(reportTemplateCollection.Select(x => new KeyValuePair<int, string>(x.Id, x.Name != null ? x.Name.Value : "")));
                    }
                }
                return m_AvailableCheckTemplates;
            }
        }

        private List<KeyValuePair<int, string>> m_AvailableCheckTrustTemplates;
        public List<KeyValuePair<int, string>> AvailableCheckTrustTemplates
        {
            get
            {
                if (m_AvailableCheckTrustTemplates == null)
                {
                    m_AvailableCheckTrustTemplates = new List<KeyValuePair<int, string>>();
                    ReportTemplateCollection reportTemplateCollection = new ReportTemplateCollection(Context);
                    // Same query shape as AvailableCheckTemplates, with the parent id 242 instead.
                    Criterion criterion = new Criterion(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.ParentId, 242);
                    if (reportTemplateCollection.Load(criterion) == Status.Ok)
                    {
                        m_AvailableCheckTrustTemplates.AddRange(reportTemplateCollection.Select(x => new KeyValuePair<int, string>(x.Id, x.Name != null ? x.Name.Value : "")));
                    }
                }
                return m_AvailableCheckTrustTemplates;
            }
        }

        private List<string> m_AvailableDateFormats;
        public List<string> AvailableDateFormats
        {
            get
            {
                if (m_AvailableDateFormats == null)
                {
                    // A fixed list in a fixed order that needs no database access. It is still
                    // built lazily and cached like the others.
                    m_AvailableDateFormats = new List<string>();
                    m_AvailableDateFormats.Add("JJMMAAAA");
                    m_AvailableDateFormats.Add("MMJJAAAA");
                    m_AvailableDateFormats.Add("AAAAMMJJ");
                }
                return m_AvailableDateFormats;
            }
        }

        private List<KeyValuePair<int, string>> m_AvailableProfiles;
        public List<KeyValuePair<int, string>> AvailableProfiles
        {
            get
            {
                if (m_AvailableProfiles == null)
                {
                    m_AvailableProfiles = new List<KeyValuePair<int, string>>();
                    // Loads every role with no criterion. Each role's Id becomes a key; Complete
                    // later writes an employee's ProfileIds into RoleLink.RoleId, which takes role
                    // ids of this kind.
                    RoleCollection roleCollection = new RoleCollection(Context);
                    if (roleCollection.Load() == Status.Ok)
                    {
                        m_AvailableProfiles.AddRange(roleCollection.Select(x => new KeyValuePair<int, string>(x.Id, x.Name != null ? x.Name.Value : "")));
                    }
                }
                return m_AvailableProfiles;
            }
        }

        private List<KeyValuePair<int, string>> m_AvailableTitles;
        public List<KeyValuePair<int, string>> AvailableTitles
        {
            get
            {
                if (m_AvailableTitles == null)
                {
                    m_AvailableTitles = new List<KeyValuePair<int, string>>();
                    // Reads the localizable list named "physical_actor_title". Complete resolves
                    // employee.Title through the same list name, so the keys here are ids in that
                    // list.
                    LocalizableStringList items = Singleton<LocalizableStringManager>.Instance.GetStringList("physical_actor_title", Context);
                    // A null or empty string list leaves the cached result empty rather than
                    // failing.
                    if (items != null && items.Count > 0)
                    {
                        m_AvailableTitles.AddRange(items.Select(x => new KeyValuePair<int, string>(x.Id, x.Value)));
                    }
                }
                return m_AvailableTitles;
            }
        }


        private List<KeyValuePair<int, string>> m_AvailableFunctions;
        public List<KeyValuePair<int, string>> AvailableFunctions
        {
            get
            {
                if (m_AvailableFunctions == null)
                {
                    m_AvailableFunctions = new List<KeyValuePair<int, string>>();
                    // Fetches the occupations classification definition. A null definition leaves
                    // the list empty.
                    ClassificationDef classificationDef = BTClassification.GetClassificationDef(Context, OBVATO.Classes.ClassificationSystemIds.Occupations);
                    if (classificationDef != null)
                    {
                        // Flattening turns the item tree into one dictionary, so nested items are
                        // offered alongside top-level ones. Each item is shown by its PathValue.
                        Dictionary<int, ClassificationItem> flatDictionaryItems = classificationDef.Items.GetFlatDictionaryItems();
                        if (flatDictionaryItems != null)
                        {
                            m_AvailableFunctions.AddRange(flatDictionaryItems.Values.Select(x => new KeyValuePair<int, string>(x.Id, x.PathValue)));
                        }
                    }
                }
                return m_AvailableFunctions;
            }
        }
        #endregion

        #region Save

        public void InitializeEntity()
        {
            // When no default office exists, a new unsaved InfoBureau is used instead.
            InfoBureau officeActor = BTInfoBureau.GetDefaultInfoBureau(Context);
            if (officeActor == null)
            {
                officeActor = new InfoBureau(Context);
            }
            // The as cast yields null when ActorRef is missing or is not a MoralActor. That case
            // falls back to a new moral actor.
            MoralActor officeMoralActor = officeActor.ActorRef as MoralActor;
            if (officeMoralActor == null)
            {
                officeMoralActor = new MoralActor(Context, ActorType.Moral);
            }
        }

        /// <summary>
        /// Builds the initial Data from a single ledger query, so the three account lists come from
        /// the same snapshot.
        /// </summary>
        private InitializeEntityData Initialize()
        {
            InitializeEntityData data = new InitializeEntityData();

            GLAccountCollection currentGLAccountCollection = new GLAccountCollection(Context);
            // The loaded accounts are split by subcategory and category. A Bank account whose
            // Category is TrustFund or AccountFundTrustFidu goes to ThrustAccounts, and any other
            // Bank account goes to BankAccounts, so each Bank account lands in exactly one of the
            // two. CreditCard accounts go to CreditCards. Accounts in any other subcategory are
            // not put in Data.
            currentGLAccountCollection.Load();

            // Bank accounts
            data.BankAccounts = currentGLAccountCollection.Where(x => x.SubCategory == GLAccountSubCategory.Bank
                                                                    && x.Category != GLAccountCategory.TrustFund
                                                                    && x.Category != GLAccountCategory.AccountFundTrustFidu).
                                                            Select(x => new InitializeEntityBankAccountData(x)).ToList();

            // Thrust accounts
            data.ThrustAccounts = currentGLAccountCollection.Where(x => x.SubCategory == GLAccountSubCategory.Bank
                                                                    && (x.Category == GLAccountCategory.TrustFund
                                                                    || x.Category == GLAccountCategory.AccountFundTrustFidu)).
                                                            Select(x => new InitializeEntityBankAccountData(x)).ToList();

            // Credit cards
            data.CreditCards = currentGLAccountCollection.Where(x => x.SubCategory == GLAccountSubCategory.CreditCard).
                                        Select(x => new InitializeEntityCreditCardData(x)).ToList();

            return data;
        }

        public void Save()
        {
            // DefaultValueHandling.Ignore leaves out every property equal to its default (null, 0,
            // false). On Load, properties missing from the JSON therefore keep whatever the
            // freshly built Data holds.
            string json = JsonConvert.SerializeObject(Data, Formatting.None, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore });

            CoreModule coreModule = CoreModule.GetCoreModule(Context);
            // The JSON is stored in the core module for this Context. Complete clears it by
            // passing null once every step has succeeded.
            coreModule.SetInitializeEntityWizardData(json);
        }

        public void Load()
        {
            CoreModule coreModule = CoreModule.GetCoreModule(Context);
            string data = coreModule.GetInitializeEntityWizardData();
            // When the stored text deserializes to null, for example the JSON literal null, Data
            // stays as Initialize built it.
            InitializeEntityData model = JsonConvert.DeserializeObject<InitializeEntityData>(data);
            if (model != null)
            {
                // Data is updated in place rather than replaced, so the object created at
                // construction stays the one the rest of the class uses.
                Data.UpdateFrom(model);
            }
        }
        #endregion

        #region Save

        /// <summary>
        /// L'enregistrement est fait dans cet ordre : Étude, Séquences, Comptes, Exercice financier, Comptes systèmes, Modèles financiers, Employés
        /// </summary>
        public Status Complete(string activationUrl, string entityKey, Context multiBdContext, out string error)
        {
            // Each checked save below writes this value and returns at once if it is not Ok. On
            // success it carries Ok through to the end.
            Status saveStatus = Status.Ok;
            // Stays empty on success. Each failing step sets its own CoreStrings message here
            // before returning.
            error = string.Empty;

            // Without a default office, the actor, office and sequence steps are all skipped, and
            // employees get a null InfoBureauRef. The expression, account, fiscal-year,
            // system-account and template steps still run.
            InfoBureau infoBureau = BTInfoBureau.GetDefaultInfoBureau(Context);
            if (infoBureau != null)
            {
                // These hold the contact records found or created for the actor so the office can
                // be pointed at them afterwards. Each stays null when its wizard field is blank or
                // when there is no moral actor.
                NorthAmericanAddress address = null;
                Email email = null;
                Phone phone = null;
                Phone fax = null;
                // Actor
                MoralActor currentMoralActor = infoBureau.ActorRef as MoralActor;
                // When ActorRef is not a MoralActor, no contact records are touched. The office is
                // still saved below with its metadata fields.
                if (currentMoralActor != null)
                {
                    #region Udpate actor
                    // Throughout this block a blank wizard field leaves the existing value alone;
                    // only non-empty answers overwrite.
                    if (!string.IsNullOrEmpty(Data.OfficeActorName))
                    {
                        currentMoralActor.Name = Data.OfficeActorName;
                    }
                    // Any one of the three address fields is enough to enter this block. The other
                    // two are then written only if they are non-empty too.
                    if ((!string.IsNullOrEmpty(Data.OfficeActorAdress) || !string.IsNullOrEmpty(Data.OfficeActorCity)) || !string.IsNullOrEmpty(Data.OfficeActorPostalCode))
                    {
                        // Only the first address is considered. If it exists but is not a
                        // NorthAmericanAddress, the cast gives null and a second, new address is
                        // added rather than the first being replaced.
                        address = currentMoralActor.Addresses.FirstOrDefault() as NorthAmericanAddress;
                        if (address == null)
                        {
                            address = new NorthAmericanAddress(currentMoralActor, Context);
                            CountryCollection countries = CountryCollection.Get(Context);
                            if (countries != null)
                            {
                                // A new address gets the country whose Abbreviation is "CA". If
                                // the country list is null or has no such entry, Country stays
                                // null.
                                address.Country = countries.FirstOrDefault(x => x.Abbreviation == "CA");
                            }
                            currentMoralActor.Addresses.Add(address);
                        }
                        if (!string.IsNullOrEmpty(Data.OfficeActorAdress))
                        {
                            address.CivicAddress = Data.OfficeActorAdress;
                        }
                        if (!string.IsNullOrEmpty(Data.OfficeActorCity))
                        {
                            address.City = Data.OfficeActorCity;
                        }
                        // JCPostalCode is built from the country abbreviation, so the postal code
                        // is only written when a Country is set. Otherwise the wizard postal code
                        // is dropped.
                        if (!string.IsNullOrEmpty(Data.OfficeActorPostalCode) && address.Country != null)
                        {
                            address.PostalCode = new JCPostalCode(Data.OfficeActorPostalCode, address.Country.Abbreviation);
                        }
                    }
                    if (!string.IsNullOrEmpty(Data.OfficeActorEmail))
                    {
                        // The first email is reused whatever its type. A new one is created only
                        // when the actor has no email at all.
                        email = currentMoralActor.Emails.FirstOrDefault();
                        if (email == null)
                        {
                            email = new Email(currentMoralActor, Context);
                            // A new email is typed as the office email, looked up in the
                            // localizable list named by its ListTypeName.
                            email.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(email.ListTypeName, MoralActorEmailSystemIds.Office, Context, true);
                            currentMoralActor.Emails.Add(email);
                        }
                        email.Address = Data.OfficeActorEmail;
                    }
                    if (!string.IsNullOrEmpty(Data.OfficeActorPhone))
                    {
                        // Phones are matched by the SystemId of their Type, and entries with a
                        // null Type are skipped. The phone and fax lookups use IsPhone and IsFax
                        // respectively, so filling one never overwrites the other.
                        phone = currentMoralActor.Phones.FirstOrDefault(x => x.Type != null && MoralPhoneSystemIds.IsPhone(x.Type.SystemId));
                        if (phone == null)
                        {
                            phone = new Phone(currentMoralActor, Context);
                            phone.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(phone.ListTypeName, MoralPhoneSystemIds.Phone, Context, true);
                            currentMoralActor.Phones.Add(phone);
                        }
                        phone.Number = new JCPhoneNumber(Data.OfficeActorPhone, "");
                    }
                    if (!string.IsNullOrEmpty(Data.OfficeActorFax))
                    {
                        fax = currentMoralActor.Phones.FirstOrDefault(x => x.Type != null && MoralPhoneSystemIds.IsFax(x.Type.SystemId));
                        if (fax == null)
                        {
                            fax = new Phone(currentMoralActor, Context);
                            fax.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(fax.ListTypeName, MoralPhoneSystemIds.Fax, Context, true);
                            currentMoralActor.Phones.Add(fax);
                        }
                        fax.Number = new JCPhoneNumber(Data.OfficeActorFax, "");
                    }
                    if (!string.IsNullOrEmpty(Data.OfficeActorTpsNo))
                    {
                        // The TPS number is found by descriptor SystemId. When it is missing, a
                        // new IdNumber is created from the descriptor BTIdNumber returns for that
                        // id; the TVQ block below works the same way.
                        IdNumber idNumber = currentMoralActor.IdNumbers.FirstOrDefault(x => x.Descriptor != null && x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.TPS);
                        if (idNumber == null)
                        {
                            idNumber = new IdNumber(BTIdNumber.GetIdNumberDescriptor(currentMoralActor, MoralActorIdNumbersSystemIds.TPS), Context);
                            currentMoralActor.IdNumbers.Add(idNumber);
                        }
                        idNumber.Value = Data.OfficeActorTpsNo;
                    }
                    if (!string.IsNullOrEmpty(Data.OfficeActorTvqNo))
                    {
                        IdNumber idNumber = currentMoralActor.IdNumbers.FirstOrDefault(x => x.Descriptor != null && x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.TVQ);
                        if (idNumber == null)
                        {
                            idNumber = new IdNumber(BTIdNumber.GetIdNumberDescriptor(currentMoralActor, MoralActorIdNumbersSystemIds.TVQ), Context);
                            currentMoralActor.IdNumbers.Add(idNumber);
                        }
                        idNumber.Value = Data.OfficeActorTvqNo;
                    }

                    // One save stores the actor together with all the contact and id-number
                    // changes above. It runs before the office step, which copies the Ids of these
                    // records.
                    saveStatus = currentMoralActor.Save();
                    if (saveStatus != Status.Ok)
                    {
                        error = CoreStrings.InitEntityOfficeActorError;
                        return saveStatus;
                    }
                    #endregion
                }

                // Office
                if (address != null)
                {
                    // Only contact records touched in this run are re-pointed. The office keeps
                    // its previous references for any left null.
                    infoBureau.AddressId = address.Id;
                }
                if (email != null)
                {
                    infoBureau.EmailId = email.Id;
                }
                if (phone != null)
                {
                    infoBureau.PhoneId = phone.Id;
                }
                if (fax != null)
                {
                    infoBureau.FaxId = fax.Id;
                }
                // The value is stored as a district code, the same form as the keys of
                // AvailableJudicialDistrict.
                if (!string.IsNullOrEmpty(Data.OfficeActorJurisDistrict))
                {
                    infoBureau.InfoBureauMetaData.JudicialDistrictCode = Data.OfficeActorJurisDistrict;
                }
                if (!string.IsNullOrEmpty(Data.OfficeCivilCode))
                {
                    infoBureau.InfoBureauMetaData.CodeCivil = Data.OfficeCivilCode;
                }
                if (!string.IsNullOrEmpty(Data.OfficePenalCode))
                {
                    infoBureau.InfoBureauMetaData.CodePenal = Data.OfficePenalCode;
                }
                // Runs whenever a default office exists, even if there was no moral actor to
                // update.
                saveStatus = infoBureau.Save();
                if (saveStatus != Status.Ok)
                {
                    error = CoreStrings.InitEntityOfficeError;
                    return saveStatus;
                }
            }


            // The same name feeds both the matter sequence lookup and the matter number expression
            // below, so the two always refer to the same sequence.
            string multiBDField = Data.UniqueMatterSequence ? "SequenceDossier" : "DossierClient";

            #region Séquence
            // A zero start means the wizard gave no value. A sequence definition that is not found
            // for this office is skipped without an error.
            if (Data.ClientSequenceStart != 0 && infoBureau != null)
            {
                // Sequence definitions are looked up per office, by name and infoBureau.Id.
                SequenceDef currentSequenceDef = BTSequenceDef.Get("SequenceClient", infoBureau.Id, Context);
                if (currentSequenceDef != null)
                {
                    currentSequenceDef.InitialValue = Data.ClientSequenceStart;
                    saveStatus = currentSequenceDef.Save();
                    if (saveStatus != Status.Ok)
                    {
                        error = CoreStrings.InitEntityClientSequenceError;
                        return saveStatus;
                    }
                }
            }

            if (Data.MatterSequenceStart != 0 && infoBureau != null)
            {

                // Uses the name chosen from UniqueMatterSequence rather than a fixed name.
                SequenceDef currentSequenceDef = BTSequenceDef.Get(multiBDField, infoBureau.Id, Context);
                if (currentSequenceDef != null)
                {
                    currentSequenceDef.InitialValue = Data.MatterSequenceStart;
                    saveStatus = currentSequenceDef.Save();
                    if (saveStatus != Status.Ok)
                    {
                        error = CoreStrings.InitEntityMatterSequenceError;
                        return saveStatus;
                    }
                }
            }

            if (Data.InvoiceSequenceStart != 0 && infoBureau != null)
            {
                SequenceDef currentSequenceDef = BTSequenceDef.Get("SequenceFacture", infoBureau.Id, Context);
                if (currentSequenceDef != null)
                {
                    currentSequenceDef.InitialValue = Data.InvoiceSequenceStart;
                    saveStatus = currentSequenceDef.Save();
                    if (saveStatus != Status.Ok)
                    {
                        error = CoreStrings.InitEntityInvoiceSequenceError;
                        return saveStatus;
                    }
                }
            }

            // Unlike the sequence steps, the expression steps need no office.
            if (Data.MatterSequenceLength != 0)
            {
                NumberExpression currentNumberExpression = BTNumberExpression.Get(NumberExpression.c_MatterExpressionName, Context);
                if (currentNumberExpression != null)
                {
                    StringBuilder builder = new StringBuilder();
                    // For example, length 5 with UniqueMatterSequence true gives
                    // "{0}-[{SequenceDossier:5}]". With it false the builder goes from
                    // "{0}-[{DossierClient:5" to "{0}-[{DossierClient:5,0" to
                    // "{0}-[{DossierClient:5,0}]".
                    builder.Append("{0}-[{" + multiBDField + ":" + Data.MatterSequenceLength.ToString());
                    if (!Data.UniqueMatterSequence)
                    {
                        // 2eme param = no utilisé (mais obligatoire)
                        builder.Append(",0");
                    }
                    builder.Append("}]");
                    currentNumberExpression.Expression = builder.ToString();
                    saveStatus = currentNumberExpression.Save();
                    if (saveStatus != Status.Ok)
                    {
                        error = CoreStrings.InitEntityMatterExpressionError;
                        return saveStatus;
                    }
                }
            }

            if (Data.ClientSequenceLength != 0)
            {
                NumberExpression currentNumberExpression = BTNumberExpression.Get(NumberExpression.c_ClientExpressionName, Context);
                if (currentNumberExpression != null)
                {
                    // For example, a client length of 6 gives "{SequenceClient:6}".
                    currentNumberExpression.Expression = "{SequenceClient:" + Data.ClientSequenceLength.ToString() + "}";
                    saveStatus = currentNumberExpression.Save();
                    if (saveStatus != Status.Ok)
                    {
                        error = CoreStrings.InitEntityClientExpressionError;
                        return saveStatus;
                    }
                }
            }

            if (Data.InvoiceSequenceLength != 0)
            {
                // The invoice expression is fetched by the literal name "Facture". A length of 4
                // gives "{SequenceFacture:4}".
                NumberExpression currentNumberExpression = BTNumberExpression.Get("Facture", Context);
                if (currentNumberExpression != null)
                {
                    currentNumberExpression.Expression = "{SequenceFacture:" + Data.InvoiceSequenceLength.ToString() + "}";
                    saveStatus = currentNumberExpression.Save();
                    if (saveStatus != Status.Ok)
                    {
                        error = CoreStrings.InitEntityInvoiceExpressionError;
                        return saveStatus;
                    }
                }
            }
            #endregion

            #region Comptes bancaires
            // Accounts are reloaded here rather than reusing those read by Initialize. This one
            // collection is used for the account updates, the single save and the system-account
            // lookups below.
            GLAccountCollection glAccounts = new GLAccountCollection(Context);
            glAccounts.Load();

            // Wizard entries are matched to accounts by AccountNumber only. An entry whose number
            // matches no account is skipped silently.
            if (Data.BankAccounts != null && Data.BankAccounts.Count > 0)
            {
                foreach (var bankAccount in Data.BankAccounts)
                {
                    // If several accounts share a number, only the first one receives the update.
                    GLAccount account = glAccounts.FirstOrDefault(x => x.Number == bankAccount.AccountNumber);
                    if (account != null)
                    {
                        bankAccount.UpdateAccount(account);
                    }
                }
            }
            #endregion

            #region Comptes en fidéicommis
            if (Data.ThrustAccounts != null && Data.ThrustAccounts.Count > 0)
            {
                foreach (var thrustAccount in Data.ThrustAccounts)
                {
                    GLAccount account = glAccounts.FirstOrDefault(x => x.Number == thrustAccount.AccountNumber);
                    if (account != null)
                    {
                        thrustAccount.UpdateAccount(account);
                    }
                }
            }
            #endregion

            #region Cartes de crédits
            if (Data.CreditCards != null && Data.CreditCards.Count > 0)
            {
                foreach (var creditCard in Data.CreditCards)
                {
                    GLAccount account = glAccounts.FirstOrDefault(x => x.Number == creditCard.AccountNumber);
                    if (account != null)
                    {
                        creditCard.UpdateAccount(account);
                    }
                }
            }
            #endregion

            // One save covers every account changed by the three loops. Nothing in this method
            // undoes the office and sequence saves that came before it.
            saveStatus = glAccounts.Save();
            if (saveStatus != Status.Ok)
            {
                error = CoreStrings.InitEntityGLAccountsError;
                return saveStatus;
            }

            #region Gestion annuelle 
            LedgerModule ledgerModule = LedgerModule.GetLedgerModule(Context);
            if (ledgerModule != null)
            {
                //Si l'année n'est ni dans l'historique ni la compatble en cours, initialise la compatble en cours
                if (!ledgerModule.GetFiscalYearHistory().Any() && ledgerModule.GetPeriodClosed() == null)
                {
                    ledgerModule.SetCurrentFiscalYear(new DateRange(Data.FinancialYearStart, Data.FinancialYearEnd));
                    ledgerModule.SetConversionDate(Data.FinancialYearConversion);
                }
            }
            #endregion

            #region Comptes systèmes
            // Each system account with SystemId 105 to 109 is paired with one Data code field: 105
            // with TransfertAccountCode, 106 with InteractAccountCode, 107 with
            // MasterCardAccountCode, 108 with VisaAccountCode and 109 with OtherAccountCode.
            SystemAccountCollection systemAccounts = BTInfoBureau.GetSystemAccounts(Context);

            SystemAccount currentTransfertAccount = systemAccounts.FirstOrDefault(x => x.SystemId == 105);
            if (currentTransfertAccount != null)
            {
                // If the code matches no account number, AccountRef is set to null rather than
                // left unchanged. The same holds for each of these five assignments.
                currentTransfertAccount.AccountRef = glAccounts.FirstOrDefault(x => x.Number == Data.TransfertAccountCode);
            }

            SystemAccount currentInteracAccount = systemAccounts.FirstOrDefault(x => x.SystemId == 106);
            if (currentInteracAccount != null)
            {
                currentInteracAccount.AccountRef = glAccounts.FirstOrDefault(x => x.Number == Data.InteractAccountCode);
            }

            SystemAccount currentMasterCardAccount = systemAccounts.FirstOrDefault(x => x.SystemId == 107);
            if (currentMasterCardAccount != null)
            {
                currentMasterCardAccount.AccountRef = glAccounts.FirstOrDefault(x => x.Number == Data.MasterCardAccountCode);
            }

            SystemAccount currentVisaAccount = systemAccounts.FirstOrDefault(x => x.SystemId == 108);
            if (currentVisaAccount != null)
            {
                currentVisaAccount.AccountRef = glAccounts.FirstOrDefault(x => x.Number == Data.VisaAccountCode);
            }

            SystemAccount currentOtherAccount = systemAccounts.FirstOrDefault(x => x.SystemId == 109);
            if (currentOtherAccount != null)
            {
                currentOtherAccount.AccountRef = glAccounts.FirstOrDefault(x => x.Number == Data.OtherAccountCode);
            }
            // Every system account in the collection is saved, whether or not it was reassigned.
            saveStatus = systemAccounts.Save();
            if (saveStatus != Status.Ok)
            {
                error = CoreStrings.InitEntitySystemAccountsError;
                return saveStatus;
            }
            #endregion

            #region Modèles de budget
            // All financial templates are loaded, but only the first template of each configured
            // type receives the wizard settings. For example, with two Invoice templates only the
            // first is changed.
            FinancialTemplateCollection templates = new FinancialTemplateCollection(Context);
            templates.Load();

            FinancialTemplate invoiceTemplate = templates.FirstOrDefault(x => x.Type == FinancialTemplateType.Invoice);
            if (invoiceTemplate != null)
            {
                // When Definition is not an InvoiceModelDef, the invoice settings are skipped
                // without an error. The statement and check blocks behave the same way with their
                // own definition types.
                InvoiceModelDef def = invoiceTemplate.Definition as InvoiceModelDef;
                if (def != null)
                {
                    // One wizard message is written to both the English and the French text.
                    def.EnglishStatementMessage = Data.InvoiceMessage;
                    def.FrenchStatementMessage = Data.InvoiceMessage;
                    def.PreviousBalanceToday = Data.InvoicePreviousBalanceToday;
                    def.PrintActivityTime = Data.InvoicePrintActivityTime;
                    def.PrintAdvance = Data.InvoicePrintAdvanceAmount;
                    def.PrintCity = Data.InvoicePrintCity;
                    def.PrintEmployeeInitial = Data.InvoicePrintEmployeeInitial;
                    def.PrintFeeAmount = Data.InvoicePrintFeeAmount;
                    def.PrintFeeAndOutlayCumulative = Data.InvoicePrintFeeAndOutlayCumulative;
                    def.PrintFeeBreakdown = Data.InvoicePrintFeeBreakdown;
                    def.PrintFeeDate = Data.InvoicePrintFeeDate;
                    def.PrintOutlayDate = Data.InvoicePrintOutlayDate;
                    def.PrintPreviousBalance = Data.InvoicePrintPreviousBalance;
                    def.PrintTotalTime = Data.InvoicePrintTotalTime;
                    def.PrintZero = Data.InvoicePrintZero;
                    def.ShowPayersVentilation = Data.InvoiceShowPayersVentilation;
                    def.GeneratePerPayers = Data.InvoiceGeneratePerPayers;
                }
            }

            FinancialTemplate currentAccountStatementTemplate = templates.FirstOrDefault(x => x.Type == FinancialTemplateType.Statement);
            if (currentAccountStatementTemplate != null)
            {
                StatementModelDef def = currentAccountStatementTemplate.Definition as StatementModelDef;
                if (def != null)
                {
                    def.AddMentionInFinancialMatter = Data.AccountStatementAddMentionInFinancialMatter;
                    def.AnnualInterestRate = Data.AccountStatementAnnualInterestRate;
                    def.CalculateAmountOfInterestDueToSeizure = Data.AccountStatementCalculateAmountOfInterestDueToSeizure;
                    def.CalculateInterestFromInvoiceDateIfHasExpired = Data.AccountStatementCalculateInterestFromInvoiceDateIfHasExpired;
                    def.DaysToPayInvoice = Data.AccountStatementDaysToPaidInvoice;
                    def.ExcludePaidInvoice = Data.AccountStatementExcludePaidInvoice;
                    def.PrintCumulativeBalance = Data.AccountStatementPrintCumulativeBalance;
                    def.PrintHeading = Data.AccountStatementPrintHeading;
                    def.SavePDFCopyInMatter = Data.AccountStatementSavePdfCopyInMatter;
                    def.StatementByClient = Data.AccountStatementStatementByClient;
                    // The statement message title is likewise copied into both languages.
                    def.EnglishStatementMessage = Data.AccountStatementTemplateMessageTitle;
                    def.FrenchStatementMessage = Data.AccountStatementTemplateMessageTitle;
                }
            }

            // The check print settings live on the template of type BillingPrintModel, whose
            // definition must be a CheckPrintModelDef.
            FinancialTemplate currentCheckTemplate = templates.FirstOrDefault(x => x.Type == FinancialTemplateType.BillingPrintModel);
            if (currentCheckTemplate != null)
            {
                CheckPrintModelDef def = currentCheckTemplate.Definition as CheckPrintModelDef;
                if (def != null)
                {
                    def.DontPrintCheckNumber = Data.CheckPrintCheckNumber;
                    def.FormatDate = Data.CheckPrintDateFormat;
                    def.PrintDateIndicators = Data.CheckPrintDateIndicators;
                    def.PrintReference = Data.CheckPrintReference;
                    def.ReportTemplateId = Data.CheckTemplateId;
                    def.TrustReportTemplateId = Data.CheckTrustTemplateId;
                }
            }

            // A single save persists the whole template collection, including templates that were
            // not modified.
            saveStatus = templates.Save();
            if (saveStatus != Status.Ok)
            {
                error = CoreStrings.InitEntityFinancialTemplatesError;
                return saveStatus;
            }
            #endregion

            #region Employés
            // Each employee needs two saves: first the PhysicalActor, then the employee through
            // EmployeeModel. A failure part way returns at once, leaving employees processed
            // earlier saved.
            if (Data.Employees != null && Data.Employees.Count > 0)
            {
                foreach (var employee in Data.Employees)
                {
                    // Creation de l'acteur
                    PhysicalActor actor = new PhysicalActor(Context);
                    actor.FirstName = employee.FirstName;
                    actor.LastName = employee.LastName;
                    // A Title or Function of 0 means none was chosen.
                    if (employee.Title != 0)
                    {
                        actor.Title = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", employee.Title, Context, false);
                    }
                    if (employee.Function != 0)
                    {
                        // If ClassificationItemCreator returns null, the actor is saved with no
                        // occupation classification.
                        ClassificationItem classification = Singleton<ClassificationItemCreator>.Instance.Create(employee.Function, Context);
                        if (classification != null)
                        {
                            actor.Classifications.Add(new ClassificationItemLink(Context) { ClassificationItem = classification });
                        }
                    }
                    // An office email is added for every employee, even when employee.Email is
                    // empty.
                    Email email = new Email(actor, Context);
                    email.Address = employee.Email;
                    email.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(email.ListTypeName, PhysicalActorEmailSystemIds.Office, Context, true);
                    actor.Emails.Add(email);

                    // Switched off just before the save, as it also is on the employee's
                    // classifications further down.
                    actor.Classifications.DisableObligatoryRule = true;
                    saveStatus = actor.Save();
                    if (saveStatus != Status.Ok)
                    {
                        error = CoreStrings.InitEntityEmployeeActorError;
                        return saveStatus;
                    }

                    // Création de l'employé
                    Employee currentEmployee = new Employee(actor, Context);
                    // Links the employee to the office found at the start. This is null when there
                    // was no default office.
                    currentEmployee.InfoBureauRef = infoBureau;

                    currentEmployee.Classifications.DisableObligatoryRule = true;
                    // activationUrl, entityKey and multiBdContext are only passed through to
                    // EmployeeModel.
                    EmployeeModel employeeModel = new EmployeeModel(currentEmployee, activationUrl, entityKey, multiBdContext);
                    // The login is created without requiring a password, and access control is
                    // turned on.
                    employeeModel.PasswordIsRequired = false;

                    employeeModel.CreateUserLogin = true;
                    employeeModel.HasAccessControl = true;

                    if (employee.ProfileIds != null)
                    {
                        foreach (var profileId in employee.ProfileIds)
                        {
                            // Each profile id becomes a RoleLink on the employee, using the role
                            // ids that AvailableProfiles offers as keys.
                            employeeModel.Profiles.Add(new ProfileCollectionItemModel(new RoleLink(Context)
                            {
                                RoleId = profileId,
                            }));
                        }
                    }

                    if (employee.Fees != null)
                    {
                        foreach (var fee in employee.Fees)
                        {
                            // Each fee answer becomes a new Fee with its code and amount, added as
                            // one of the employee's rates.
                            employeeModel.Tarifs.Add(new TarifCollectionItemModel(new Fee(Context)
                            {
                                Code = fee.Code,
                                Amount = fee.Amount
                            }));
                        }
                    }

                    saveStatus = employeeModel.Save();
                    if (saveStatus != Status.Ok)
                    {
                        error = CoreStrings.InitEntityEmployeeError;
                        return saveStatus;
                    }
                }
            }
            #endregion


            // On supprime les données du wizard et le flag isnewentity
            CoreModule coreModule = CoreModule.GetCoreModule(Context);
            // This point is reached only when every step succeeded. Any early return leaves the
            // stored wizard data and the new-entity flag in place, so Load can restore the
            // answers.
            coreModule.SetInitializeEntityWizardData(null);
            coreModule.SetIsNewEntity(false);

            // Every save above is followed by an early return when it is not Ok, so this line
            // always returns Status.Ok.
            return saveStatus;
        }
        #endregion

    }
}
