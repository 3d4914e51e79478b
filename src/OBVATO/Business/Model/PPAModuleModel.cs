/*
 * Holds an editable copy of the ledger module's PPA settings for one context. The constructor
 * fetches the module and copies its values and references into fields through LoadFromModule.
 * Property setters change only those fields and raise change notifications; nothing reaches the
 * module until SaveModule writes the fields back and saves the module settings. Each validation
 * call builds a new ValidationManager with one rule method per field, where empty fields mostly
 * give warnings and bad formats or lengths give errors.
 */
using System.Collections.Generic;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Classes;

namespace OBVATO.Business.Model
{
    public class PPAModuleModel : JCBaseModel
    {
        private string m_OrganizationId;
        private string m_CreditOrganizationId;
        private string m_OrganizationShortName;
        private string m_OrganizationName;
        private string m_DataCenter;
        private string m_ReturnInstitution;
        private string m_ReturnAccount;
        private string m_LedgerAccount;
        private GLAccount m_LedgerAccountRef;
        private string m_FileMatterId;
        private Matter m_MatterRef;
        private string m_NextFileNo;
        private string m_NextCreditFileNo;
        /// <summary>
        /// Passed to the permission check, the account lookup and matter creation.
        /// </summary>
        private Context m_Context;
        /// <summary>
        /// Read by LoadFromModule and written by SaveModule, which persists it through its
        /// Settings.
        /// </summary>
        private Core.LedgerModule m_Module;

        #region Constructor
        public PPAModuleModel(Context context)
        {
            this.m_Context = context;
            // The module must be set before LoadFromModule runs, because every value is read from
            // it.
            this.m_Module = Core.LedgerModule.GetLedgerModule(context);
            LoadFromModule();
        }
        #endregion

        #region Module
        private void LoadFromModule()
        {
            // Edit permission is the update right on the LedgerPPA feature, and it is evaluated
            // only once, at load.
            CanEdit = Singleton<Core.BusinessTools.PermissionManager>.Instance.HasAccess(FeatureIds.LedgerPPA, (int)AccessRights.Update, m_Context);

            m_OrganizationId = m_Module.PPAOrganizationId;
            m_CreditOrganizationId = m_Module.PPACreditOrganizationId;
            m_OrganizationShortName = m_Module.PPAOrganizationShortName;
            m_OrganizationName = m_Module.PPAOrganizationName;
            m_DataCenter = m_Module.PPADataCenter;
            m_ReturnInstitution = m_Module.PPAReturnInstitution;
            m_ReturnAccount = m_Module.PPAReturnAccount;
            m_LedgerAccount = m_Module.PPALedgerAccount;
            // The account reference is looked up by number only when a number is stored; an empty
            // number leaves no reference.
            if (!string.IsNullOrEmpty(m_LedgerAccount))
                m_LedgerAccountRef = BTGL.GetAccount(m_LedgerAccount, m_Context);
            else
                m_LedgerAccountRef = null;

            m_FileMatterId = m_Module.PPAFileMatterId;
            m_MatterRef = null;
            if (!string.IsNullOrEmpty(m_FileMatterId))
            {
                int mid;
                // A matter is loaded only when the stored id parses as an integer; an empty or
                // non-numeric id leaves MatterRef null without raising an error.
                if (int.TryParse(m_FileMatterId, out mid))
                {
                    m_MatterRef = Singleton<MatterCreator>.Instance.Create(mid, m_Context);
                }
            }
            
            // The counters come from the module as integers and are held as strings, so the user
            // can edit them and validation can report non-numeric text.
            m_NextFileNo = m_Module.GetPPANextFileNo().ToString();
            m_NextCreditFileNo = m_Module.GetPPACreditNextFileNo().ToString();
        }

        /// <summary>
        /// Returns Status.OK on every path in this method; failures inside the module calls are not
        /// turned into a status.
        /// </summary>
        public Status SaveModule()
        {
            Status _status = Status.OK;

            m_Module.PPAOrganizationId = m_OrganizationId;
            m_Module.PPACreditOrganizationId = m_CreditOrganizationId;
            m_Module.PPAOrganizationShortName = m_OrganizationShortName;
            m_Module.PPAOrganizationName = m_OrganizationName;
            m_Module.PPADataCenter = m_DataCenter;
            m_Module.PPAReturnInstitution = m_ReturnInstitution;
            m_Module.PPAReturnAccount = m_ReturnAccount;
            // The saved account number comes from LedgerAccountRef, not from the LedgerAccount
            // string, so editing only that string does not change what is saved; a null reference
            // saves an empty string.
            if (LedgerAccountRef != null)
                m_Module.PPALedgerAccount = LedgerAccountRef.Number;
            else
                m_Module.PPALedgerAccount = "";

            // The matter id is likewise saved from MatterRef.Id, so edits to FileMatterId alone
            // are not written back.
            if (MatterRef != null)
                m_Module.PPAFileMatterId = this.MatterRef.Id.ToString();
            else
                m_Module.PPAFileMatterId = "";

            // A counter is written only when its text is non-empty and passes IsInteger; otherwise
            // the module keeps its current counter. The TryParse result is not checked, since
            // IsInteger has already accepted the text.
            if ((m_NextFileNo != "") && m_NextFileNo.IsInteger())
            {
                int i;
                int.TryParse(m_NextFileNo, out i);
                m_Module.SetPPANextFileNo(i);
            }
            if ((m_NextCreditFileNo != "") && m_NextCreditFileNo.IsInteger())
            {
                int i;
                int.TryParse(m_NextCreditFileNo, out i);
                m_Module.SetPPACreditNextFileNo(i);
            }
            // None of the assignments above are persisted until this call saves the module
            // settings.
            m_Module.Settings.SaveSettings();

            return _status;
        }
        #endregion
               
        #region Validations
        /// <summary>
        /// The ppa flag picks which id and counter rules are registered. Null registers both the
        /// PPA set and the credit set, true registers only OrganizationId and NextFileNo, and false
        /// registers only CreditOrganizationId and NextCreditFileNo. The remaining rules are
        /// registered in every case, and a supplied manager receives them on top of what it already
        /// holds.
        /// </summary>
        private ValidationManager InitialiseValidationManager(ValidationManager manager = null, bool? ppa = null)
        {
            if (manager == null)
                manager = new ValidationManager();

            if(ppa.GetValueOrDefault(true))
            {
                manager.Register("OrganizationId", new ValidationRuleMethod(ValidateOrganizationId));
                manager.Register("NextFileNo", new ValidationRuleMethod(ValidateNextFileNo));
            }

            if (!ppa.GetValueOrDefault(false))
            {
                manager.Register("CreditOrganizationId", new ValidationRuleMethod(ValidateCreditOrganizationId));
                manager.Register("NextCreditFileNo", new ValidationRuleMethod(ValidateNextCreditFileNo));
            }

            manager.Register("OrganizationShortName", new ValidationRuleMethod(ValidateOrganizationShortName));
            manager.Register("OrganizationName", new ValidationRuleMethod(ValidateOrganizationName));
            manager.Register("DataCenter", new ValidationRuleMethod(ValidateDataCenter));
            manager.Register("ReturnInstitution", new ValidationRuleMethod(ValidateReturnInstitution));
            manager.Register("ReturnAccount", new ValidationRuleMethod(ValidateReturnAccount));
            manager.Register("MatterRef", new ValidationRuleMethod(ValidateMatterRef));
            manager.Register("AccountRef", new ValidationRuleMethod(ValidateAccountRef));

            return manager;
        }

        /// <summary>
        /// True only when all the text settings are empty and neither reference is set; the
        /// counters and the LedgerAccount and FileMatterId strings are not considered.
        /// </summary>
        public bool IsEmpty()
        {
            return (string.IsNullOrEmpty(OrganizationId) &&
                    string.IsNullOrEmpty(CreditOrganizationId) &&
                    string.IsNullOrEmpty(OrganizationShortName) &&
                    string.IsNullOrEmpty(OrganizationName) &&
                    string.IsNullOrEmpty(DataCenter) &&
                    string.IsNullOrEmpty(ReturnInstitution) &&
                    string.IsNullOrEmpty(ReturnAccount) &&
                    LedgerAccountRef == null &&
                    MatterRef == null);
        }

        /// <summary>
        /// With warningHasError, the result of Validate decides alone; otherwise a failed
        /// validation still counts as valid when manager.HasErrors is false.
        /// </summary>
        public bool IsValid(bool warningHasError = false, bool? ppa = null)
        {
            ValidationResult result = new ValidationResult();
            ValidationManager manager = InitialiseValidationManager(null, ppa);
            bool success = manager.Validate(true);
            if (warningHasError)
                return success;
            return success || !manager.HasErrors;
        }

        /// <summary>
        /// Returns null, not an empty array, when validation passes.
        /// </summary>
        public string[] GetErrorMessages(bool? ppa = null)
        {
            ValidationManager manager = InitialiseValidationManager(null, ppa);
            if (!manager.Validate(true))
                return manager.GetErrorMessages();

            return null;
        }

        /// <summary>
        /// Warnings are returned whether or not validation passed.
        /// </summary>
        public string[] GetWarningMessages(bool? ppa = null)
        {
            ValidationManager manager = InitialiseValidationManager(null, ppa);
            manager.Validate(true);
            return manager.GetWarningMessages();
        }

        /// <summary>
        /// A null or empty value sets a warning-level message saying the file cannot be created. A
        /// value longer than maxLen sets a length message and leaves ErrorLevel unchanged. For
        /// example, with maxLen 15 a 16-character short name gets the length message, while an
        /// empty one gets only the warning.
        /// </summary>
        protected void ValidateStringLength(string field, string data, int maxLen, ValidationResult result)
        {
            if (string.IsNullOrEmpty(data))
            {
                result.ErrorMessage = string.Format("Le champs '{0}' est vide, le fichier ne pourra pas etre creee", field);
                result.ErrorLevel = (int)ValidationErrorLevel.Warning;
            }
            else if (data.Length > maxLen)
            {
                result.ErrorMessage = string.Format("La taille du champs '{0}' est limité a {1}", field, maxLen);
            }
        }

        #region Name
        public string OrganizationId
        {
            get { return m_OrganizationId; }
            set
            {
                if (m_OrganizationId != value)
                {
                    m_OrganizationId = value;
                    NotifyPropertyChanged("OrganizationId");
                }
            }
        }

        public string CreditOrganizationId
        {
            get { return m_CreditOrganizationId; }
            set
            {
                if (m_CreditOrganizationId != value)
                {
                    m_CreditOrganizationId = value;
                    NotifyPropertyChanged("CreditOrganizationId");
                }
            }
        }

        protected void ValidateOrganizationId(ValidationResult result)
        {
            // The length check runs when both ids are empty or when OrganizationId is filled. If
            // OrganizationId is empty and CreditOrganizationId is "123", the check is skipped and
            // no warning is raised for this id; if both ids are empty, each id rule warns.
            if ((string.IsNullOrEmpty(OrganizationId) && string.IsNullOrEmpty(CreditOrganizationId)) ||
                (!string.IsNullOrEmpty(OrganizationId)))
            {
                ValidateStringLength(ModelStrings.PPAOrganisationId, OrganizationId, 10, result);
            }
        }

        protected void ValidateCreditOrganizationId(ValidationResult result)
        {
            // Mirrors the OrganizationId rule for the credit id, with the same 10-character limit.
            if ((string.IsNullOrEmpty(OrganizationId) && string.IsNullOrEmpty(CreditOrganizationId)) ||
                (!string.IsNullOrEmpty(CreditOrganizationId)))
            {
                ValidateStringLength(ModelStrings.PPACreditOrganisationId, CreditOrganizationId, 10, result);
            }
        }

        public string OrganizationShortName
        {
            get { return m_OrganizationShortName; }
            set
            {
                if (m_OrganizationShortName != value)
                {
                    m_OrganizationShortName = value;
                    NotifyPropertyChanged("OrganizationShortName");
                }
            }
        }

        protected void ValidateOrganizationShortName(ValidationResult result)
        {
            ValidateStringLength(ModelStrings.PPAOrganizationShortName, OrganizationShortName, 15, result);
        }

        public string OrganizationName
        {
            get { return m_OrganizationName; }
            set
            {
                if (m_OrganizationName != value)
                {
                    m_OrganizationName = value;
                    NotifyPropertyChanged("OrganizationName");
                }
            }
        }

        protected void ValidateOrganizationName(ValidationResult result)
        {
            ValidateStringLength(ModelStrings.PPAOrganizationName, OrganizationName, 30, result);
        }

        public string DataCenter
        {
            get { return m_DataCenter; }
            set
            {
                if (m_DataCenter != value)
                {
                    m_DataCenter = value;
                    NotifyPropertyChanged("DataCenter");
                }
            }
        }

        protected void ValidateDataCenter(ValidationResult result)
        {
            // A non-numeric value sets an error first. The length check, which also warns when the
            // value is empty, runs only if result.HasError is still false. For example, "12A" gets
            // the numeric message, while "123456" passes IsInteger but exceeds the 5-character
            // limit.
            if (!string.IsNullOrEmpty(DataCenter) && !DataCenter.IsInteger())
            {
                result.ErrorMessage = string.Format("Le champs '{0}' soit ètre numerique", ModelStrings.PPADataCenter);
            }
            
            if (!result.HasError)
            {
                ValidateStringLength(ModelStrings.PPADataCenter, DataCenter, 5, result);                
            }
        }

        public string ReturnInstitution
        {
            get { return m_ReturnInstitution; }
            set
            {
                if (m_ReturnInstitution != value)
                {
                    m_ReturnInstitution = value;
                    NotifyPropertyChanged("ReturnInstitution");
                }
            }
        }

        protected void ValidateReturnInstitution(ValidationResult result)
        {
            // Uses the same numeric-then-length order as the data center, with a 9-character
            // limit.
            if (!string.IsNullOrEmpty(ReturnInstitution) && !ReturnInstitution.IsInteger())
            {
                result.ErrorMessage = string.Format("Le champs '{0}' soit ètre numerique", ModelStrings.PPAReturnInstitution);
            }

            if (!result.HasError)
            {
                ValidateStringLength(ModelStrings.PPAReturnInstitution, ReturnInstitution, 9, result);
            }
        }

        public string ReturnAccount
        {
            get { return m_ReturnAccount; }
            set
            {
                if (m_ReturnAccount != value)
                {
                    m_ReturnAccount = value;
                    NotifyPropertyChanged("ReturnAccount");
                }
            }
        }

        protected void ValidateReturnAccount(ValidationResult result)
        {
            ValidateStringLength(ModelStrings.PPAReturnAccount, ReturnAccount, 12, result);
        }

        public string LedgerAccount
        {
            get { return m_LedgerAccount; }
            set
            {
                if (m_LedgerAccount != value)
                {
                    m_LedgerAccount = value;
                    NotifyPropertyChanged("LedgerAccount");
                }
            }
        }

        public GLAccount LedgerAccountRef
        {
            get { return m_LedgerAccountRef; }
            set
            {
                // Assigns without a change notification and without updating LedgerAccount.
                m_LedgerAccountRef = value;
            }
        }

        protected void ValidateAccountRef(ValidationResult result)
        {
            // A missing account reference is only a warning; the rule is registered under the name
            // "AccountRef".
            if (m_LedgerAccountRef == null)
            {
                result.ErrorMessage = "Le compte est vide";
                result.ErrorLevel = (int)ValidationErrorLevel.Warning;
            }
        }

        public string FileMatterId
        {
            get { return m_FileMatterId; }
            set
            {
                if (m_FileMatterId != value)
                {
                    m_FileMatterId = value;
                    NotifyPropertyChanged("FileMatterId");
                }
            }
        }

        public Matter MatterRef
        {
            get { return m_MatterRef; }
            set
            {
                // Like LedgerAccountRef, this assigns without a notification and without updating
                // FileMatterId.
                m_MatterRef = value;
            }
        }

        protected void ValidateMatterRef(ValidationResult result)
        {
            if (m_MatterRef == null)
            {
                result.ErrorMessage = "Le dossier est vide";
                result.ErrorLevel = (int)ValidationErrorLevel.Warning;
            }
        }

        public string NextFileNo
        {
            get { return m_NextFileNo; }
            set
            {
                if (m_NextFileNo != value)
                {
                    m_NextFileNo = value;
                    NotifyPropertyChanged("NextFileNo");
                }
            }
        }

        public string NextCreditFileNo
        {
            get { return m_NextCreditFileNo; }
            set
            {
                if (m_NextCreditFileNo != value)
                {
                    m_NextCreditFileNo = value;
                    NotifyPropertyChanged("NextCreditFileNo");
                }
            }
        }

        protected void ValidateNextFileNo(ValidationResult result)
        {
            // Uses the numeric-then-length order with a 4-character limit, so "12345" passes the
            // numeric test but gets the length message.
            if (!string.IsNullOrEmpty(NextFileNo) && !NextFileNo.IsInteger())
            {
                result.ErrorMessage = string.Format("Le champs '{0}' soit être numérique", ModelStrings.PPANextFileNo);
            }

            if (!result.HasError)
            {
                ValidateStringLength(ModelStrings.PPANextFileNo, NextFileNo, 4, result);
            }
        }

        protected void ValidateNextCreditFileNo(ValidationResult result)
        {
            // The credit counter follows the same rules and limit as NextFileNo.
            if (!string.IsNullOrEmpty(NextCreditFileNo) && !NextCreditFileNo.IsInteger())
            {
                result.ErrorMessage = string.Format("Le champs '{0}' soit être numérique", ModelStrings.PPANextCreditFileNo);
            }

            if (!result.HasError)
            {
                ValidateStringLength(ModelStrings.PPANextCreditFileNo, NextCreditFileNo, 4, result);
            }
        }

        /// <summary>
        /// Set from the permission check in LoadFromModule; the setter is public as well.
        /// </summary>
        public bool CanEdit { get; set; }

        #endregion
        #endregion
    }
}
