/*
 * Declares the Ledger module's version 1.0 settings, all application-scoped: fiscal-year dates,
 * aging interval data, PPA organization and file numbering values, an invoice batch job name and a
 * chart flag. It derives from LedgerSettings, whose CreateEncryptor returns null. CanHandle lets
 * callers pick this handler when the module is named Ledger and the settings version prints as
 * 1.0.
 */
using System;

using OBVATO.Utilities;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core
{
    public class LedgerSettings1_0 : LedgerSettings, ISettingsHandler
    {
        #region constants

        /// <summary>
        /// The version number for the settings.
        /// </summary>
        public const string c_version = "1.0";
        public const string c_LedgerFiscalYearStart = "LedgerFiscalYearStart";
        public const string c_LedgerFiscalYearEnd = "LedgerFiscalYearEnd";
        public const string c_LedgerConversionDate = "LedgerConversionDate";
        public const string c_LedgerPeriodClosed = "LedgerPeriodClosed";
        /// <summary>
        /// Unlike the other keys, the stored key has no Ledger prefix, so code must look it up
        /// through this constant and not by building the name.
        /// </summary>
        public const string c_LedgerFiscalYearHistory = "FiscalYearHistory";
        /// <summary>
        /// The key text keeps this spelling, so a lookup spelled any other way finds no setting.
        /// </summary>
        public const string c_LedgerAccountAgingIntevals = "LedgerAccountAgingIntevals";
        public const string c_LedgerTECAgingIntevals = "LedgerTECAgingIntevals";
        public const string c_LedgerPPAOrganizationId = "LedgerPPAOrganizationId";
        public const string c_LedgerPPAOrganizationShortName = "LedgerPPAOrganizationShortName";
        public const string c_LedgerPPAOrganizationName = "LedgerPPAOrganizationName";
        public const string c_LedgerPPADataCenter = "LedgerPPADataCenter";
        public const string c_LedgerPPAReturnInstitution = "LedgerPPAReturnInstitution";
        public const string c_LedgerPPAReturnAccount = "LedgerPPAReturnAccount";

        public const string c_LedgerPPAFileMatterId = "LedgerPPAFileMatterId";
        public const string c_LedgerPPALedgerAccount = "LedgerPPALedgerAccount";
        public const string c_LedgerPPANextFileNo = "LedgerPPANextFileNo";

        public const string c_LedgerInvoiceBatchJob = "LedgerInvoiceBatchJob";

        public const string c_LedgerPPACreditOrganizationId = "LedgerPPACreditOrganizationId";
        public const string c_LedgerPPACreditNextFileNo = "LedgerPPACreditNextFileNo";

        public const string c_LedgerAccountChartUnmanaged = "LedgerAccountChartUnmanaged";

        #endregion constants

        #region constructor

        public LedgerSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            // The four dates are typed DateTime and pass null as the last argument.
            AddSettingDefinition(new SettingDefinition(c_LedgerFiscalYearStart, typeof(DateTime), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition(c_LedgerFiscalYearEnd, typeof(DateTime), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition(c_LedgerConversionDate, typeof(DateTime), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition(c_LedgerPeriodClosed, typeof(DateTime), false, SettingScope.Application, null));
            // The history and both aging interval sets are stored as BaseMetaData objects rather
            // than as scalar values.
            AddSettingDefinition(new SettingDefinition(c_LedgerFiscalYearHistory, typeof(BaseMetaData), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition(c_LedgerAccountAgingIntevals, typeof(BaseMetaData), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition(c_LedgerTECAgingIntevals, typeof(BaseMetaData), false, SettingScope.Application, null));

            // The PPA text values pass an empty string as the last argument rather than null,
            // unlike the dates above.
            AddSettingDefinition(new SettingDefinition(c_LedgerPPAOrganizationId, typeof(string), false, SettingScope.Application, ""));
            AddSettingDefinition(new SettingDefinition(c_LedgerPPAOrganizationShortName, typeof(string), false, SettingScope.Application, ""));
            AddSettingDefinition(new SettingDefinition(c_LedgerPPAOrganizationName, typeof(string), false, SettingScope.Application, ""));
            AddSettingDefinition(new SettingDefinition(c_LedgerPPADataCenter, typeof(string), false, SettingScope.Application, ""));
            AddSettingDefinition(new SettingDefinition(c_LedgerPPAReturnInstitution, typeof(string), false, SettingScope.Application, ""));
            AddSettingDefinition(new SettingDefinition(c_LedgerPPAReturnAccount, typeof(string), false, SettingScope.Application, ""));


            AddSettingDefinition(new SettingDefinition(c_LedgerPPAFileMatterId, typeof(string), false, SettingScope.Application, ""));
            AddSettingDefinition(new SettingDefinition(c_LedgerPPALedgerAccount, typeof(string), false, SettingScope.Application, ""));
            // The two file number counters, this one and c_LedgerPPACreditNextFileNo below, are
            // ints and pass 1 as the last argument.
            AddSettingDefinition(new SettingDefinition(c_LedgerPPANextFileNo, typeof(int), false, SettingScope.Application, 1));

            AddSettingDefinition(new SettingDefinition(c_LedgerInvoiceBatchJob, typeof(string), false, SettingScope.Application, ""));

            AddSettingDefinition(new SettingDefinition(c_LedgerPPACreditOrganizationId, typeof(string), false, SettingScope.Application, ""));
            AddSettingDefinition(new SettingDefinition(c_LedgerPPACreditNextFileNo, typeof(int), false, SettingScope.Application, 1));

            // The unmanaged chart flag is a bool and passes false as the last argument.
            AddSettingDefinition(new SettingDefinition(c_LedgerAccountChartUnmanaged, typeof(bool), false, SettingScope.Application, false));
        }
        
        #endregion constructor

        #region static methods

        /// <summary>
		/// Checks whether this handler instance can handle the specified
		/// module and settings version.
		/// </summary>
		/// <param name="module"></param>
        /// <param name="settingsVersion"></param>
		/// <returns></returns>
		public static bool CanHandle(Module module, Version settingsVersion)
        {
            bool returnValue = false;
            // Both parts are matched exactly and case-sensitively: module "Ledger" with a version
            // printing "1.0" passes, while "ledger" or a 1.0.0 version fails; null arguments
            // throw.
            if (
                module.Name.Equals("Ledger") &&
                settingsVersion.ToString().Equals(c_version)
                )
            {
                returnValue = true;
            }

            return returnValue;
        }

        #endregion static methods
    }
}
