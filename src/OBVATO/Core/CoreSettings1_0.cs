/*
 * Declares the Core module's version 1.0 settings and registers each one with the base
 * CoreSettings in the constructor. Each setting has a name, a value type, a flag, an application
 * or user scope and a default. CanHandle tells whether this class matches a given module and
 * settings version. Two static helpers give the fallback date format list and help links.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core
{
    /// <summary>
    /// The version 1.0 settings of the Core module (CoreModule) and their defaults.
    /// </summary>
    public class CoreSettings1_0 : CoreSettings, ISettingsHandler
    {
        /// <summary>
        /// CanHandle compares this with Version.ToString(), so it must keep exactly the two-part
        /// form a two-part Version prints.
        /// </summary>
        public const string c_version = "1.0";
        public const string c_ModuleName = "Core";

        /// <summary>
        /// Every definition is added during construction, so all of them exist as soon as the
        /// object does. keyPassword is passed straight to the base.
        /// </summary>
        public CoreSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            AddSettingDefinition(new SettingDefinition("CoreAppVersion", typeof(string), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition("CoreDataKind", typeof(string), false, SettingScope.Application, "JCDb"));
            AddSettingDefinition(new SettingDefinition("CoreJCDocumentPath", typeof(string), false, SettingScope.Application, ""));
            AddSettingDefinition(new SettingDefinition("CoreBureauActorId", typeof(int), false, SettingScope.Application, null));
            // Per user: the unit of time quantities (TimeUnits), the UI content size and the number format.
            AddSettingDefinition(new SettingDefinition("CoreTimeQuantityFormat", typeof(int), false, SettingScope.User, null));
            // Written as 100.0 so the boxed default is a double, matching typeof(double); a bare
            // 100 would box an int.
            AddSettingDefinition(new SettingDefinition("CoreUIContentSize", typeof(double), false, SettingScope.User, 100.0));
            AddSettingDefinition(new SettingDefinition("CoreNumberFormat", typeof(string), false, SettingScope.User, ",/1"));
            AddSettingDefinition(new SettingDefinition("CoreActivitiesCalendarSettings", typeof(BaseMetaData), false, SettingScope.User, null));
            // Unlike the three user-scoped settings above it, this one has application scope, so
            // one value applies to every user. Its default is 15.
            AddSettingDefinition(new SettingDefinition("CoreTimeRoundingFormat", typeof(int), false, SettingScope.Application, 15));
            // The two login settings default to 4 for MaxLoginAttempts and 15 for
            // LoginLockSpanInMinutes, and both have application scope.
            AddSettingDefinition(new SettingDefinition("MaxLoginAttempts", typeof(int), false, SettingScope.Application, 4));
            AddSettingDefinition(new SettingDefinition("LoginLockSpanInMinutes", typeof(int), false, SettingScope.Application, 15));
            AddSettingDefinition(new SettingDefinition("CustomNodules", typeof(string), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition("CoreTransferAssigneeLimit", typeof(int), false, SettingScope.Application, 100));
            AddSettingDefinition(new SettingDefinition("CoreDateFormatDictionary", typeof(BaseMetaData), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition("CoreAvailableDateFormats", typeof(BaseMetaData), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition("CoreManageClients", typeof(bool), false, SettingScope.Application, true));
            AddSettingDefinition(new SettingDefinition("CoreManageSuppliers", typeof(bool), false, SettingScope.Application, true));
            AddSettingDefinition(new SettingDefinition("ExternalValidatorCacheExpiration", typeof(int), false, SettingScope.Application, 60));
            AddSettingDefinition(new SettingDefinition("CoreIsSupport", typeof(bool), false, SettingScope.Application, false));
            AddSettingDefinition(new SettingDefinition("CoreHelp", typeof(BaseMetaData), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition("CoreHelpURL", typeof(string), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition("CoreHelpTokenURL", typeof(string), false, SettingScope.Application, null));
            // The enum is cast to int so the boxed default matches the declared typeof(int) rather
            // than the enum type.
            AddSettingDefinition(new SettingDefinition("CoreStimulsoftRenderMethod", typeof(int), false, SettingScope.Application, (int)StimulsoftRenderMethod.Default));
            AddSettingDefinition(new SettingDefinition("CoreCanDisableCourtNumberValidation", typeof(bool), false, SettingScope.Application, false));
            // The API keys of the users are kept encrypted.
            AddSettingDefinition(new SettingDefinition("CoreApiKey", typeof(string), true, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition("CoreShareholdersVotePercentageDecimals", typeof(int), false, SettingScope.Application, 2));
            AddSettingDefinition(new SettingDefinition("CoreIsNewEntity", typeof(bool), false, SettingScope.Application, true));
            AddSettingDefinition(new SettingDefinition("CoreInitializeEntityWizardData", typeof(string), false, SettingScope.Application, null));
            AddSettingDefinition(new SettingDefinition("CoreChatNotificationDelayInMinutes", typeof(int), false, SettingScope.Application, 30));
            AddSettingDefinition(new SettingDefinition("CoreAuditSyncNoDetails", typeof(bool), false, SettingScope.Application, false));
            // Storage tuning read when the module starts: 0 leaves the storage's work memory as is.
            AddSettingDefinition(new SettingDefinition("CoreStorageWorkMemInMB", typeof(int), false, SettingScope.Application, 0));
            AddSettingDefinition(new SettingDefinition("CoreCanUseCTE", typeof(bool), false, SettingScope.Application, true));
        }

        /// <summary>
        /// Handles the Core module's settings at version 1.0.
        /// </summary>
        public static bool CanHandle(Module module, Version settingsVersion)
        {
            // Both checks use string.Equals, which is ordinal and case-sensitive. The version is
            // matched as text: new Version(1, 0) prints "1.0" and passes, while new Version(1, 0,
            // 0) prints "1.0.0" and fails. A null module or version throws rather than returning
            // false.
            return module.Name.Equals(c_ModuleName) && settingsVersion.ToString().Equals(c_version);
        }

        /// <summary>
        /// The date formats offered when none were saved.
        /// </summary>
        public static AvailableDateFormatList GetDefaultAvailableDateFormatList()
        {
            // A new list is built on each call, so a caller can change it without affecting later
            // defaults. The entries are .NET custom date format strings.
            return new AvailableDateFormatList(new List<string> { "yyyy-MM-dd", "dd/MM/yyyy", "MM/dd/yyyy", "dd-MM-yyyy", "d MMMM yyyy", "MMMM d, yyyy" });
        }

        /// <summary>
        /// The help links when none were saved: none.
        /// </summary>
        public static CoreHelpDictionary GetDefaultCoreHelp()
        {
            // A new, empty dictionary on each call, so entries one caller adds never carry into
            // the next default.
            return new CoreHelpDictionary();
        }
    }
}
