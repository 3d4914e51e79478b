using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccessLayer;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core
{

    /// <summary>
    /// Ledger module base for OBVATO system
    /// </summary>
    public class LedgerModule : OBVATO.Core.DataObjects.Module
    {
        #region Constants

        private const string c_ModuleName = "Ledger";
        private const string c_SettingVersion = "1.0";
        private const string c_SettingKey = "";
        private const string c_LedgerModuleInstanceName = "LedgerModuleInstance";

        #endregion

        #region Fields

        private OBVATO.Utilities.Logging.Logger m_logger;

        #endregion

        #region Constructors

        public LedgerModule(OBVATO.Core.DataObjects.Module module) : base(module, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {   }

        public LedgerModule(OBVATO.Core.DataObjects.Context context) : base(context, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {   }

        #endregion

        #region Public Methods

        /// <summary>
        /// Get the ledger module for context
        /// </summary>
        /// <param name="coreContext">context</param>
        /// <returns>ledger module</returns>
        public static LedgerModule GetLedgerModule(OBVATO.Core.DataObjects.Context coreContext)
        {
            if (coreContext == null)
                coreContext = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.Contexts>.Instance.CurrentContext;

            if (coreContext != null)
            {
                // One module instance is cached per context under this key; later calls reuse it
                // instead of building a new one.
                LedgerModule ahModule = coreContext[c_LedgerModuleInstanceName] as LedgerModule;

                // A missing or wrongly typed entry leads to creating and caching a new module,
                // which can itself be null when initialization fails.
                if (ahModule == null)
                    ahModule = LedgerModule.CreateLedgerModule(coreContext);

                return ahModule;
            }

            // Null only when no context was passed and no current context exists.
            return null;
        }

        /// <summary>
        /// Sets the ledger module for the context
        /// </summary>
        /// <param name="coreContext">context</param>
        /// <param name="module">ledger module</param>
        public static void SetLedgerModule(OBVATO.Core.DataObjects.Context coreContext, LedgerModule module)
        {            
            // Set the module as the current module for the context
            coreContext[c_LedgerModuleInstanceName] = module;
        }

        /// <summary>
        /// Create a ledger module for a context
        /// </summary>
        /// <param name="coreContext">context</param>
        /// <returns>new ledger module</returns>
        public static LedgerModule CreateLedgerModule(OBVATO.Core.DataObjects.Context coreContext)
        {
            LedgerModule module = new LedgerModule(coreContext);
            // The module is cached only after a successful Initialize, so a failed one is rebuilt
            // on the next lookup rather than reused.
            if (module.Initialize())
            {
                // Set the module as the current module for the context
                coreContext[c_LedgerModuleInstanceName] = module;
            }
            else 
                module = null;

            return module;
        }

        public override bool Initialize()
        {
            // The hook is defined only once; an existing definition for this event name skips both
            // the permission check and the save.
            if (BTEventHookDef.GetFromEventName("PPAConfirmationEmail", this.Context) == null)
            {
                // Coded to export from instance which not covered by having access to export but no view.
                if (OBVATO.Utilities.Singleton<PermissionManager>.Instance.HasAccess((int)AccessControlEntity.Export_From_Instance, (int)AccessControlPermission.Export, this.Context))
                    DefineHook("PPAConfirmationEmail");
            }

            // The hook step runs before base initialization, and its outcome does not affect the
            // returned result.
            return base.Initialize();
        }

        /// <summary>
        /// Saves an empty, non-deleted hook definition for the event; the result of Save is not
        /// checked here.
        /// </summary>
        private void DefineHook(string eventName)
        {
            EventHookDef hook = new EventHookDef(Context);
            hook.EventName = eventName;
            hook.HookDefinitions = new HookDefs();
            hook.IsDeleted = false;

            hook.Save();
        }

        #endregion

        #region Settings

        /// <summary>
        /// Get the current fiscal year for the ledger module
        /// </summary>
        /// <returns>current fiscal year</returns>
        public OBVATO.Utilities.Helpers.DateRange GetCurrentFiscalYear()
        {
            // Either bound stays null when its setting is absent or does not hold a DateTime.
            var result = new OBVATO.Utilities.Helpers.DateRange();

            var setting = this.Settings.GetSetting("LedgerFiscalYearStart", 0, 0);
            if (setting != null)
                result.Start = setting.Value as DateTime?;

            setting = this.Settings.GetSetting("LedgerFiscalYearEnd", 0, 0);
            if (setting != null)
                result.End = setting.Value as DateTime?;

            return result;
        }

        /// <summary>
        /// Update the current fiscal year for the ledger module
        /// </summary>
        /// <param name="current">current fiscal year</param>
        /// <returns>true if successful</returns>
        public bool SetCurrentFiscalYear(OBVATO.Utilities.Helpers.DateRange current)
        {
            var setting = this.Settings.GetSetting("LedgerFiscalYearStart", 0, 0);
            var setting2 = this.Settings.GetSetting("LedgerFiscalYearEnd", 0, 0);
            // Both settings must exist, or nothing is written and false is returned, so start and
            // end are never saved apart.
            if (setting != null && setting2 != null)
            {
                if (current.Start.HasValue)
                    setting.Value = current.Start.Value;
                else
                    setting.Value = null;

                if (current.End.HasValue)
                    setting2.Value = current.End.Value;
                else
                    setting2.Value = null;

                return this.Settings.SaveSettings();
            }

            return false;
        }

        /// <summary>
        /// Get the conversion date for the ledger module
        /// </summary>
        /// <returns>conversion date</returns>
        public DateTime? GetConversionDate()
        {
            DateTime? result = null;            

            var setting = this.Settings.GetSetting("LedgerConversionDate", 0, 0);
            if (setting != null)
                result = setting.Value as DateTime?;            

            return result;
        }

        /// <summary>
        /// Update the conversion date for ledger module
        /// </summary>
        /// <param name="conversion">conversion date</param>
        /// <returns>true if successful</returns>
        public bool SetConversionDate(DateTime? conversion)
        {
            // Opening-balance entries and the setting are changed in one transaction, so a failed
            // save of any entry or of the setting leaves neither changed.
            return Context.Storage.Transaction(() =>
            {
                Status status;

                GLTransactionCollection openingEntries = new GLTransactionCollection(this.Context);
                var filter = new Criteria();
                // Only entries of the opening-balance type are moved to the conversion date; a
                // null date clears their transaction dates as well.
                filter.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.TransTypeId, GLTransactionType.GL_OpeningBalance, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                openingEntries.Load(filter);
                foreach (GLTransaction txn in openingEntries)
                {
                    txn.TransDate = conversion;
                    status = txn.Save();
                    // The first failed entry stops the loop and its status ends the transaction as
                    // unsuccessful.
                    if (status != Status.Success)
                        return status;
                }

                var setting = this.Settings.GetSetting("LedgerConversionDate", 0, 0);
                if (setting != null)
                {
                    if (conversion.HasValue)
                        setting.Value = conversion.Value;
                    else
                        setting.Value = null;

                    // A failed settings save is reported as UnknownError, which also makes the
                    // transaction unsuccessful.
                    if (!this.Settings.SaveSettings())
                        status = Status.UnknownError;
                    else
                        status = Status.Success;
                                        
                }                
                else
                    status = Status.UnknownError;

                return status;
            
            }, true, false) == Status.Success;
        }

        /// <summary>
        /// Get the period closed date
        /// </summary>
        /// <returns>period closed date</returns>
        public DateTime? GetPeriodClosed()
        {
            DateTime? result = null;

            var setting = this.Settings.GetSetting("LedgerPeriodClosed", 0, 0);
            if (setting != null)
                result = setting.Value as DateTime?;

            return result;
        }

        /// <summary>
        /// Update the period closed date
        /// </summary>
        /// <param name="closed">new period closed date</param>
        /// <returns>true if successful</returns>
        public bool SetPeriodClosed(DateTime? closed)
        {
            // Returns false without saving when the setting is absent.
            var setting = this.Settings.GetSetting("LedgerPeriodClosed", 0, 0);
            if (setting != null)
            {
                if (closed.HasValue)
                    setting.Value = closed.Value;
                else
                    setting.Value = null;

                return this.Settings.SaveSettings();
            }
            
            return false;
        }

        /// <summary>
        /// Get the history of fiscal years stored in ledger settings
        /// </summary>
        /// <returns>list of date ranges</returns>
        public List<DateRange> GetFiscalYearHistory()
        {
            var setting = this.Settings.GetSetting("FiscalYearHistory", 0, 0);
            // A value that is not LedgerYears, including null, gives an empty list rather than
            // null.
            LedgerYears years = setting != null ? setting.Value as LedgerYears : null;
            if (years != null)
                return years.ToDateRanges();
            else
                return new List<DateRange>();
        }

        /// <summary>
        /// Update the history of fiscal years stored in ledger settings
        /// </summary>
        /// <param name="history">history of fiscal years</param>
        /// <returns>true if successful</returns>
        public bool SetFiscalYearHistory(List<DateRange> history)
        {
            var setting = this.Settings.GetSetting("FiscalYearHistory", 0, 0);
            if (setting != null)
            {
                // A null history clears the setting; a list is stored as LedgerYears, where null
                // bounds become DateTime.MinValue.
                if (history != null)
                    setting.Value = new LedgerYears(history);
                else
                    setting.Value = null;

                return this.Settings.SaveSettings();
            }

            return false;
        }

        /// <summary>
        /// Get the list of account aging intervals
        /// </summary>
        /// <returns>list of account aging intevals</returns>
        public List<Tuple<int, int>> GetAccountAgingIntervals()
        {
            AgingIntervals agings = null;

            var setting = this.Settings.GetSetting("LedgerAccountAgingIntevals", 0, 0);
            if (setting != null)
                agings = setting.Value as AgingIntervals;

            // Null means the setting is absent or holds no intervals object, unlike an empty list
            // of intervals.
            if (agings != null)
            {
                int previousEnd = 0;
                // Walks the intervals in start order and moves each start past the previous end,
                // so overlaps are removed. Example: 1–30 and 30–60 become 1–30 and 31–60. The
                // changes apply to the stored objects, while the returned tuples keep the stored
                // order.
                foreach (var interval in agings.Intervals.OrderBy(x => x.Start).ToList())
                {
                    // A previous end of 0 or less leaves the next interval unadjusted.
                    if (previousEnd > 0 && interval.Start <= previousEnd)
                        interval.Start = previousEnd + 1;

                    previousEnd = interval.End;
                }

                // Do the conversions for cleaner api
                return agings.ToTuples();
            }
            else
                return null;
        }

        /// <summary>
        /// Update the list of account aging intervals
        /// </summary>
        /// <param name="intervals">list of account aging intevals</param>
        /// <returns>true if successful</returns>
        public bool SetAccountAgingIntervals(List<Tuple<int, int>> intervals)
        {
            var setting = this.Settings.GetSetting("LedgerAccountAgingIntevals", 0, 0);
            if (setting != null)
            {
                // Do the conversions for cleaner api
                setting.Value = new AgingIntervals(intervals);
                return this.Settings.SaveSettings();
            }

            return false;
        }

        /// <summary>
        /// Get the list of time expense aging intervals
        /// </summary>
        /// <returns>list of time expense aging intevals</returns>
        public List<Tuple<int, int>> GetTECAgingIntervals()
        {
            AgingIntervals agings = null;

            var setting = this.Settings.GetSetting("LedgerTECAgingIntevals", 0, 0);
            if (setting != null)
                agings = setting.Value as AgingIntervals;

            if (agings != null)
            {
                int previousEnd = 0;
                // Same overlap adjustment as the account intervals. Example: 0–30 and 25–60 become
                // 0–30 and 31–60.
                foreach (var interval in agings.Intervals.OrderBy(x => x.Start).ToList())
                {
                    if (previousEnd > 0 && interval.Start <= previousEnd)
                        interval.Start = previousEnd + 1;

                    previousEnd = interval.End;
                }

                // Do the conversions for cleaner api
                return agings.ToTuples();
            }
            else
                return null;
        }

        /// <summary>
        /// Update the list of time expense aging intervals
        /// </summary>
        /// <param name="intervals">list of time expense aging intevals</param>
        /// <returns>true if successful</returns>
        public bool SetTECAgingIntervals(List<Tuple<int, int>> intervals)
        {
            var setting = this.Settings.GetSetting("LedgerTECAgingIntevals", 0, 0);
            if (setting != null)
            {
                // Do the conversions for cleaner api
                setting.Value = new AgingIntervals(intervals);
                return this.Settings.SaveSettings();
            }

            return false;
        }

        /// <summary>
        /// Get the PPA Organization Id for the ledger module
        /// </summary>
        /// <returns>PPA Organization Id</returns>
        public string PPAOrganizationId
        {
            get
            {
                string result = null;

                var setting = this.Settings.GetSetting("LedgerPPAOrganizationId", 0, 0);
                if (setting != null)
                    result = setting.Value as string;

                return result;
            }
            // The setter only changes the value in memory; it is kept only once SaveSettings runs
            // from another setter.
            set
            {
                var setting = this.Settings.GetSetting("LedgerPPAOrganizationId", 0, 0);
                if (setting != null)
                    setting.Value = value;
            }
        }

        /// <summary>
        /// Get the PPA Credit Organization Id for the ledger module
        /// </summary>
        /// <returns>PPA Credit Organization Id</returns>
        public string PPACreditOrganizationId
        {
            get
            {
                string result = null;

                var setting = this.Settings.GetSetting("LedgerPPACreditOrganizationId", 0, 0);
                if (setting != null)
                    result = setting.Value as string;

                return result;
            }
            set
            {
                var setting = this.Settings.GetSetting("LedgerPPACreditOrganizationId", 0, 0);
                if (setting != null)
                    setting.Value = value;
            }
        }

        /// <summary>
        /// Get the OrganizationShortName for the ledger module
        /// </summary>
        /// <returns>OrganizationShortName</returns>
        public string PPAOrganizationShortName
        {
            get
            {
                string result = null;

                var setting = this.Settings.GetSetting("LedgerPPAOrganizationShortName", 0, 0);
                if (setting != null)
                    result = setting.Value as string;

                return result;
            }
            set
            {
                var setting = this.Settings.GetSetting("LedgerPPAOrganizationShortName", 0, 0);
                if (setting != null)
                    setting.Value = value;
            }
        }

        /// <summary>
        /// Get the OrganizationName for the ledger module
        /// </summary>
        /// <returns>OrganizationName</returns>
        public string PPAOrganizationName
        {
            get
            {
                string result = null;

                var setting = this.Settings.GetSetting("LedgerPPAOrganizationName", 0, 0);
                if (setting != null)
                    result = setting.Value as string;

                return result;
            }
            set
            {
                var setting = this.Settings.GetSetting("LedgerPPAOrganizationName", 0, 0);
                if (setting != null)
                    setting.Value = value;
            }
        }

        /// <summary>
        /// Get the DataCenter for the ledger module
        /// </summary>
        /// <returns>DataCenter</returns>
        public string PPADataCenter
        {
            get
            {
                string result = null;

                var setting = this.Settings.GetSetting("LedgerPPADataCenter", 0, 0);
                if (setting != null)
                    result = setting.Value as string;

                return result;
            }
            set
            {
                var setting = this.Settings.GetSetting("LedgerPPADataCenter", 0, 0);
                if (setting != null)
                    setting.Value = value;
            }
        }

        /// <summary>
        /// Get the ReturnInstitution for the ledger module
        /// </summary>
        /// <returns>ReturnInstitution</returns>
        public string PPAReturnInstitution
        {
            get
            {
                string result = null;

                var setting = this.Settings.GetSetting("LedgerPPAReturnInstitution", 0, 0);
                if (setting != null)
                    result = setting.Value as string;

                return result;
            }
            set
            {
                var setting = this.Settings.GetSetting("LedgerPPAReturnInstitution", 0, 0);
                if (setting != null)
                    setting.Value = value;
            }
        }

        /// <summary>
        /// Get the ReturnAccount for the ledger module
        /// </summary>
        /// <returns>ReturnAccount</returns>
        public string PPAReturnAccount
        {
            get
            {
                string result = null;

                var setting = this.Settings.GetSetting("LedgerPPAReturnAccount", 0, 0);
                if (setting != null)
                    result = setting.Value as string;

                return result;
            }
            set
            {
                var setting = this.Settings.GetSetting("LedgerPPAReturnAccount", 0, 0);
                if (setting != null)
                    setting.Value = value;
            }
        }
        /// <summary>
        /// Get the LedgerAccount for the ledger module
        /// </summary>
        /// <returns>LedgerAccount</returns>
        public string PPALedgerAccount
        {
            get
            {
                string result = null;

                var setting = this.Settings.GetSetting("LedgerPPALedgerAccount", 0, 0);
                if (setting != null)
                    result = setting.Value as string;

                return result;
            }
            set
            {
                var setting = this.Settings.GetSetting("LedgerPPALedgerAccount", 0, 0);
                if (setting != null)
                    setting.Value = value;
            }
        }
        /// <summary>
        /// Get the FileMatterId for the ledger module
        /// </summary>
        /// <returns>FileMatterId</returns>
        public string PPAFileMatterId
        {
            get
            {
                string result = null;

                var setting = this.Settings.GetSetting("LedgerPPAFileMatterId", 0, 0);
                if (setting != null)
                    result = setting.Value as string;

                return result;
            }
            set
            {
                var setting = this.Settings.GetSetting("LedgerPPAFileMatterId", 0, 0);
                if (setting != null)
                    setting.Value = value;
            }
        }

        /// <summary>
        /// Get the NextFileNo for the ledger module
        /// </summary>
        /// <returns>NextFileNo</returns>
        public int GetPPANextFileNo()
        {
            // Numbering starts at 1 when the setting is absent or does not hold an int.
            int result = 1;

            var setting = this.Settings.GetSetting("LedgerPPANextFileNo", 0, 0);
            if (setting != null && setting.Value is int)
                result = (int)setting.Value;

            return result;
        }

        /// <summary>
        /// set the NextFileNo for the ledger module
        /// </summary>
        /// <param name="value">NextFileNo</param>
        /// <returns>true if successful</returns>
        public bool SetPPANextFileNo(int value)
        {
            var setting = this.Settings.GetSetting("LedgerPPANextFileNo", 0, 0);
            if (setting != null)
            {
                // The stored number is written as given; nothing here checks that it is larger
                // than the current one.
                setting.Value = value;
                return this.Settings.SaveSettings();
            }

            return false;
        }

        /// <summary>
        /// Get the credit NextFileNo for the ledger module
        /// </summary>
        /// <returns>NextFileNo</returns>
        public int GetPPACreditNextFileNo()
        {
            // The credit sequence is kept apart from the regular file number and also starts at 1.
            int result = 1;

            var setting = this.Settings.GetSetting("LedgerPPACreditNextFileNo", 0, 0);
            if (setting != null && setting.Value is int)
                result = (int)setting.Value;

            return result;
        }

        /// <summary>
        /// set the credit NextFileNo for the ledger module
        /// </summary>
        /// <param name="value">NextFileNo</param>
        /// <returns>true if successful</returns>
        public bool SetPPACreditNextFileNo(int value)
        {
            var setting = this.Settings.GetSetting("LedgerPPACreditNextFileNo", 0, 0);
            if (setting != null)
            {
                setting.Value = value;
                return this.Settings.SaveSettings();
            }

            return false;
        }

        /// <summary>
        /// get the StartInvoiceBatchJob used to lock during execution
        /// </summary>
        /// <returns>invoice batch job</returns>
        public string GetInvoiceBatchJob()
        {
            // An absent or non-string value reads as an empty string, never null, so callers can
            // test for empty to see that no job holds the lock.
            string result = "";

            var setting = this.Settings.GetSetting("LedgerInvoiceBatchJob", 0, 0);
            if (setting != null && setting.Value is string)
                result = setting.Value as string;

            return result;
        }

        /// <summary>
        /// set the StartInvoiceBatchJob used to lock during execution
        /// </summary>
        /// <param name="value">invoice batch job</param>
        /// <returns>true if successful</returns>
        public bool SetInvoiceBatchJob(string value)
        {
            // Reading and then setting are separate calls, so two callers may both see the lock
            // free before either one writes.
            var setting = this.Settings.GetSetting("LedgerInvoiceBatchJob", 0, 0);
            if (setting != null)
            {
                setting.Value = value;
                return this.Settings.SaveSettings();
            }

            return false;
        }

        /// <summary>
        /// get whether the account chart is unmanaged
        /// </summary>
        /// <returns>true if the account chart is unmanaged</returns>
        public bool GetAccountChartUnmanaged()
        {
            // False when the setting is absent or not a bool.
            bool result = false;

            var setting = this.Settings.GetSetting("LedgerAccountChartUnmanaged", 0, 0);
            if (setting != null && setting.Value is bool)            
                result = (bool)setting.Value;            

            return result;
        }

        /// <summary>
        /// set whether the account chart is unmanaged
        /// </summary>
        /// <param name="value">true if the account chart is unmanaged</param>
        /// <returns>true if successful</returns>
        public bool SetAccountChartUnmanaged(bool value)
        {
            var setting = this.Settings.GetSetting("LedgerAccountChartUnmanaged", 0, 0);
            if (setting != null)
            {
                setting.Value = value;
                return this.Settings.SaveSettings();
            }

            return false;
        }
        #endregion

        #region Private
        /// <summary>
        /// The logger is created on first use and then reused.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.LedgerModule");

                return m_logger;
            }
        }
        #endregion
    }
}
