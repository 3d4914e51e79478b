/*
 * Moves director, officer and shareholder records to a title-and-function model. Migrate runs its
 * steps in a fixed order, but only when the data_je_contentieux schema is at 1.0 or later, and
 * stops at the first status that is not Success. CreateCorpoActorTitlesAndFunctions goes first
 * because it fills the title ids and the director and officer function maps. MigrateDirectors and
 * MigrateOfficers read those to turn old records into CorpoActor rows. MigrateShareholders records
 * which CorpoActor replaced each shareholder so FixShareAccounts can repoint share accounts.
 * MigrateLegalForms then builds legal forms and links legal systems to each through
 * LinkLegalSystems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class CorporateSchema_1_17_Migrate
    {
        /// <summary>
        /// Maps the Id of each board_position string to the Id of the function item created for it
        /// under the director title; filled by AddDirectorTitles and read by MigrateDirectors.
        /// </summary>
        private Dictionary<int, int> m_DirectorFunctionMapping;
        /// <summary>
        /// Maps the Id of each director_position string to the Id of the function item created for
        /// it under the officer title; filled by AddOfficerTitles and read by MigrateOfficers.
        /// </summary>
        private Dictionary<int, int> m_OfficerFunctionMapping;
        /// <summary>
        /// Maps each old shareholder Id to the Id of the CorpoActor saved for it; it is only
        /// assigned in MigrateShareholders and is read by FixShareAccounts, so it is null until
        /// that step has run.
        /// </summary>
        private Dictionary<int, int> m_ShareHolderMapping;
        /// <summary>
        /// Ids of the director, officer and shareholder title items saved by
        /// CreateCorpoActorTitlesAndFunctions; they stay 0 until that method runs, so the actor
        /// migration steps depend on it running first.
        /// </summary>
        private int m_DirectorTitleId;
        private int m_OfficerTitleId;
        private int m_ShareHolderTitleId;

        /// <summary>
        /// Every step shares the one Context built here on the given storage. Each step's status is
        /// checked before the next step starts, so a failure is returned at once and later steps
        /// never run. The map fields are set back to null only on the full-success path.
        /// </summary>
        public Status Migrate(Core.Storage.DbStorage storage, Core.Types.IJCProgress progress)
        {
            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            var status = Status.Success;

            var version = Core.DataAccess.DABaseSchema_1_0.GetSchemaVersion("business\\data_je_contentieux", context.Storage);
            // A missing data_je_contentieux version (null) or one older than 1.0 ends the
            // migration with Success and no changes; for example a stored version 0.9 returns
            // here.
            if (version == null || version < new Version(1, 0))
                return Status.Success;

            // Must come first: it sets the three title id fields and the two function maps used by
            // MigrateDirectors and MigrateOfficers.
            status = CreateCorpoActorTitlesAndFunctions(context);
            if (status != Status.Success)
                return status;

            status = MigrateDirectors(context, progress);
            if (status != Status.Success)
                return status;

            status = MigrateOfficers(context, progress);
            if (status != Status.Success)
                return status;

            // Must run before FixShareAccounts, which reads the shareholder map this step fills.
            status = MigrateShareholders(context, progress);
            if (status != Status.Success)
                return status;

            status = FixShareAccounts(context, progress);
            if (status != Status.Success)
                return status;

            // Legal forms
            status = MigrateLegalForms(context);
            if (status != Status.Success)
                return status;

            // Clear cache memory
            m_DirectorFunctionMapping = null;
            m_OfficerFunctionMapping = null;
            m_ShareHolderMapping = null;

            // Reached only when every step returned Success, so this is always Success.
            return status;
        }
        /// <summary>
        /// Points each share account whose ShareholderId is in m_ShareHolderMapping at the
        /// CorpoActor that replaced that shareholder, then saves it. For example a map entry 42 to
        /// 310 gives an account with ShareholderId 42 the CorpoActorId 310. Accounts with an
        /// unmapped ShareholderId are neither changed nor saved, and the first failed save ends the
        /// step.
        /// </summary>
        private Status FixShareAccounts(Context context, IJCProgress progress)
        {
            // Progress is optional; with null the step runs without reporting.
            if (progress != null)
            {
                progress.Reset(CoreStrings.StepAppOptimization);
                progress.IncrementValue(null, "Mise à jour des comptes d'actions...");
            }

            var sortDescriptor = new SortDescriptor();
            // Accounts are read sorted by Id ascending, so the walk has a fixed order.
            sortDescriptor.Add(CorporateEntities.ShareAccount, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);

            var accountCollection = new BusinessCollectionPaging<Corporate.DataObjects.ShareAccount>(() => { return new Corporate.DataObjects.ShareAccountCollection(context); }, sortDescriptor, null, false, 999, false, progress);
            foreach (var account in accountCollection)
            {
                // Needs m_ShareHolderMapping to have been built by MigrateShareholders earlier in
                // Migrate.
                if (m_ShareHolderMapping.ContainsKey(account.ShareholderId))
                {
                    account.CorpoActorId = m_ShareHolderMapping[account.ShareholderId];
                    var status = account.Save();
                    if (status != Status.Success)
                        return status;
                }
            }
            return Status.Success;
        }
        /// <summary>
        /// Adds four system legal forms, then gives the existing forms sys codes and links each one
        /// to its legal systems. The oldLegalForms list is read after the new forms are created,
        /// so the new entries go through the loop below with the pre-existing ones.
        /// </summary>
        private Status MigrateLegalForms(Context context)
        {
            var status = Status.Success;

            // Create new system legal forms
            Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_form", new Dictionary<string, string> { { "fr", "Fiducie" }, { "en", "Trust" }, { "sys", "TRUST" } }, context, true, 5);
            Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_form", new Dictionary<string, string> { { "fr", "Société en nom collectif (SENC)" }, { "en", "General Partnership" }, { "sys", "SENC" } }, context, true, 3);
            Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_form", new Dictionary<string, string> { { "fr", "Société en commandite (SEC)" }, { "en", "Limited Partnership" }, { "sys", "SEC" } }, context, true, 4);
            Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_form", new Dictionary<string, string> { { "fr", "Association" }, { "en", "Association" }, { "sys", "ASSOCIATION" } }, context, true, 6);

            var oldLegalForms = Singleton<LocalizableStringManager>.Instance.GetStringList("corpo_legal_form", context);

            foreach (LocalizableString item in oldLegalForms)
            {
                // Only forms with SystemId 0, 1 or 2 get a sys code here; every other form keeps
                // the sys value it already had, such as the ones set just above.
                switch (item.SystemId)
                {
                    case 0:
                        item["sys"] = "CORPORATION";
                        break;
                    case 1:
                        item["sys"] = "OSBL";
                        break;
                    case 2:
                        item["sys"] = "COOP";
                        break;
                }

                // Each form in the list, new or old, gets its own LegalForm record whose Name is
                // the string itself, with linked titles and share operations built from that
                // string by the Data_JEContentieux_Schema_1_0 helpers.
                var legalForm = new LegalForm(context);
                legalForm.Name = item;
                legalForm.LinkedTitles = Data_JEContentieux_Schema_1_0.InitializeLinkedTitles(item, context);
                legalForm.LinkedShareOperations = Data_JEContentieux_Schema_1_0.InitializeLinkedShareOperations(item);
                status = legalForm.Save();
                if (status != Status.Success)
                    return status;

                // Systems are linked only after the form is saved, since LinkLegalSystems writes
                // legalForm.Id into them.
                status = LinkLegalSystems(legalForm);
                if (status != Status.Success)
                    return status;
            }

            // Save modifications
            return oldLegalForms.Save();
        }
        /// <summary>
        /// Loads every legal system afresh for each form. Depending on the form's SystemId, it
        /// assigns that form to existing systems, creates new current systems for it, or both.
        /// Because the load happens on each call, systems saved for an earlier form are in the
        /// collection seen by later forms.
        /// </summary>
        private Status LinkLegalSystems(LegalForm legalForm)
        {
            var systemCollection = new CorpoLegalSystemCollection(legalForm.Context);
            var status = systemCollection.Load();
            if (status != Status.Success)
                return status;

            // Prefixes of non-system legal systems handled by the OSBL, SEC and SENC cases; case 0
            // skips them.
            var knownReportPrefixes = new string[] { "OSBL-", "SEC-", "SENC-" };

            // Replace old "LegalFormId" set in 1.16 schema
            switch (legalForm.Name.SystemId)
            {
                case 0:
                    // Takes non-system systems whose prefix is not a known one, plus system
                    // entries other than SystemId 5 and 6, which cases 1 and 3 claim. For example
                    // a custom system with prefix "QC-" is taken, while one with "SEC-" is not.
                    var corporations = systemCollection.Where(x => (!x.Name.IsSystem && !knownReportPrefixes.Contains(x.ReportPrefix)) || (x.Name.IsSystem && x.Name.SystemId != 5 && x.Name.SystemId != 6)).ToList();
                    foreach (var system in corporations)
                    {
                        system.LegalFormId = legalForm.Id;
                        // Metadata is rebuilt from the defaults for the system's own SystemId.
                        system.Metadata = OBVATO.Core.BusinessTools.BTCorpo.CreateDefaultLegalSystemMetadata(system.Name.SystemId);
                        if (!string.IsNullOrWhiteSpace(system.ReportPrefix) && system.ReportPrefix != "QC-")
                            system.Metadata.DivisionCode = ""; // After first 5 letters computed from "ReportPrefix", the next five letters will be based on "DivisionCode". If this key is not empty, the name of the first entity of the corporate system will always have to have at least 5 letters otherwise it won't work
                    }
                    break;

                case 1:
                    // The system entry with SystemId 5 joins the OSBL form only if it exists; its
                    // absence is not an error.
                    var fedOSBL = systemCollection.FirstOrDefault(x => x.Name.SystemId == 5);
                    if (fedOSBL != null)
                    {
                        fedOSBL.LegalFormId = legalForm.Id;
                        fedOSBL.Metadata = OBVATO.Core.BusinessTools.BTCorpo.CreateDefaultLegalSystemMetadata(fedOSBL.Name.SystemId);
                    }

                    var canadaOSBL = new CorpoLegalSystem(legalForm.Context);
                    canadaOSBL.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system", new Dictionary<string, string> { { "fr", "CANADA : Loi canadienne sur les organisations à but non lucratif" }, { "sys", "CANADA : Loi canadienne sur les organisations à but non lucratif" }, { "en", "CANADA : Canada Not-for-profit Corporations Act" } }, legalForm.Context, true, 13);
                    canadaOSBL.ReportPrefix = "";
                    canadaOSBL.IsCurrent = true;
                    canadaOSBL.LegalFormId = legalForm.Id;
                    canadaOSBL.Metadata = OBVATO.Core.BusinessTools.BTCorpo.CreateDefaultLegalSystemMetadata(canadaOSBL.Name.SystemId);
                    // Added before the legacy filter below, but its empty ReportPrefix keeps it
                    // out of that filter.
                    systemCollection.Add(canadaOSBL);

                    var legacyOSBL = systemCollection.Where(x => (!x.Name.IsSystem && x.ReportPrefix.Equals("OSBL-"))).ToList();
                    foreach (var system in legacyOSBL)
                    {
                        system.LegalFormId = legalForm.Id;
                        // Legacy OSBL systems get the default metadata of system 5, like the entry
                        // above, rather than defaults for their own SystemId.
                        system.Metadata = OBVATO.Core.BusinessTools.BTCorpo.CreateDefaultLegalSystemMetadata(5);
                    }
                    break;

                case 3:
                    // Picks whichever comes first in the collection: the system with SystemId 6 or
                    // a non-system one with prefix "SENC-".
                    var fedSENC = systemCollection.FirstOrDefault(x => x.Name.SystemId == 6 || (!x.Name.IsSystem && x.ReportPrefix.Equals("SENC-")));
                    if (fedSENC != null)
                    {
                        fedSENC.LegalFormId = legalForm.Id;
                        // Suffixes are added only to the system entry and only once: a French name
                        // "Loi X" becomes "Loi X (SENC)" and the English name gets " (General
                        // Partnership)", while a name already ending in "(SENC)" is left as is.
                        if (fedSENC.Name.SystemId == 6 && !fedSENC.Name["fr"].EndsWith("(SENC)"))
                        {
                            fedSENC.Name["fr"] = fedSENC.Name.Values["fr"] + " (SENC)";
                            fedSENC.Name["en"] = fedSENC.Name.Values["en"] + " (General Partnership)";
                        }
                        // The sys value is overwritten whether the picked entry is the system one
                        // or a legacy SENC- one.
                        fedSENC.Name["sys"] = "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (SENC)";
                        fedSENC.Metadata = OBVATO.Core.BusinessTools.BTCorpo.CreateDefaultLegalSystemMetadata(fedSENC.Name.SystemId);
                    }

                    // If fedSENC was itself a legacy SENC- system, it is caught again here and its
                    // metadata is reset to the defaults of system 6.
                    var legacySENC = systemCollection.Where(x => (!x.Name.IsSystem && x.ReportPrefix.Equals("SENC-"))).ToList();
                    foreach (var system in legacySENC)
                    {
                        system.LegalFormId = legalForm.Id;
                        system.Metadata = OBVATO.Core.BusinessTools.BTCorpo.CreateDefaultLegalSystemMetadata(6);
                    }
                    break;

                case 4:
                    var quebecSEC = new CorpoLegalSystem(legalForm.Context);
                    // Legacy SEC- systems below get the defaults of system 8, the same number
                    // passed as the last argument here.
                    quebecSEC.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system", new Dictionary<string, string> { { "fr", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (SEC)" }, { "sys", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (SEC)" }, { "en", "QUEBEC : Civil Code of Québec, CQLR c C-1991 (Limited Partnership)" } }, legalForm.Context, true, 8);
                    quebecSEC.ReportPrefix = "";
                    quebecSEC.IsCurrent = true;
                    quebecSEC.LegalFormId = legalForm.Id;
                    quebecSEC.Metadata = OBVATO.Core.BusinessTools.BTCorpo.CreateDefaultLegalSystemMetadata(quebecSEC.Name.SystemId);
                    systemCollection.Add(quebecSEC);

                    var legacySEC = systemCollection.Where(x => (!x.Name.IsSystem && x.ReportPrefix.Equals("SEC-"))).ToList();
                    foreach (var system in legacySEC)
                    {
                        system.LegalFormId = legalForm.Id;
                        system.Metadata = OBVATO.Core.BusinessTools.BTCorpo.CreateDefaultLegalSystemMetadata(8);
                    }
                    break;

                // The association form gets one new Québec system; no existing systems are
                // reassigned to it.
                case 6:
                    var quebecAsso = new CorpoLegalSystem(legalForm.Context);
                    quebecAsso.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system", new Dictionary<string, string> { { "fr", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (Association)" }, { "sys", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (Association)" }, { "en", "QUEBEC : Civil Code of Québec, CQLR c C-1991 (Association)" } }, legalForm.Context, true, 9);
                    quebecAsso.ReportPrefix = "";
                    quebecAsso.IsCurrent = true;
                    quebecAsso.LegalFormId = legalForm.Id;
                    quebecAsso.Metadata = OBVATO.Core.BusinessTools.BTCorpo.CreateDefaultLegalSystemMetadata(quebecAsso.Name.SystemId);
                    systemCollection.Add(quebecAsso);
                    break;

                // The trust form gets three new current systems and takes over no existing ones.
                case 5:
                    var quebecTrust = new CorpoLegalSystem(legalForm.Context);
                    quebecTrust.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system", new Dictionary<string, string> { { "fr", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (Fiducie)" }, { "sys", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (Fiducie)" }, { "en", "QUEBEC : Civil Code of Québec, CQLR c C-1991 (Trust)" } }, legalForm.Context, true, 10);
                    quebecTrust.ReportPrefix = "";
                    quebecTrust.IsCurrent= true;
                    quebecTrust.LegalFormId = legalForm.Id;
                    quebecTrust.Metadata = OBVATO.Core.BusinessTools.BTCorpo.CreateDefaultLegalSystemMetadata(quebecTrust.Name.SystemId);
                    systemCollection.Add(quebecTrust);

                    var canadaTrust = new CorpoLegalSystem(legalForm.Context);
                    canadaTrust.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system", new Dictionary<string, string> { { "fr", "CANADA : Loi sur les sociétés de fiducie et de prêt" }, { "sys", "CANADA : Loi sur les sociétés de fiducie et de prêt" }, { "en", "CANADA : Trust and Loan Companies Act" } }, legalForm.Context, true, 11);
                    canadaTrust.ReportPrefix = "";
                    canadaTrust.IsCurrent = true;
                    canadaTrust.LegalFormId = legalForm.Id;
                    canadaTrust.Metadata = OBVATO.Core.BusinessTools.BTCorpo.CreateDefaultLegalSystemMetadata(canadaTrust.Name.SystemId);
                    systemCollection.Add(canadaTrust);

                    var quebecTrust2 = new CorpoLegalSystem(legalForm.Context);
                    quebecTrust2.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system", new Dictionary<string, string> { { "fr", "QUÉBEC : Loi sur les sociétés de fiducie et les sociétés d'épargne, RLRQ c S-29.02" }, { "sys", "QUÉBEC : Loi sur les sociétés de fiducie et les sociétés d'épargne, RLRQ c S-29.02" }, { "en", "QUEBEC : Act respecting trust companies and savings companies CQLR c S-29.02" } }, legalForm.Context, true, 12);
                    quebecTrust2.ReportPrefix = "";
                    quebecTrust2.IsCurrent = true;
                    quebecTrust2.LegalFormId = legalForm.Id;
                    quebecTrust2.Metadata = OBVATO.Core.BusinessTools.BTCorpo.CreateDefaultLegalSystemMetadata(quebecTrust2.Name.SystemId);
                    systemCollection.Add(quebecTrust2);
                    break;

                // The form given sys code COOP in MigrateLegalForms (SystemId 2) gets one new
                // current system.
                case 2:
                    var quebecTrust3 = new CorpoLegalSystem(legalForm.Context);
                    quebecTrust3.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system", new Dictionary<string, string> { { "fr", "QUÉBEC : Loi sur les coopératives, RLRQ c C-67.2" }, { "sys", "QUÉBEC : Loi sur les coopératives, RLRQ c C-67.2" }, { "en", "QUEBEC : Cooperatives Act C-67.2" } }, legalForm.Context, true, 14);
                    quebecTrust3.ReportPrefix = "";
                    quebecTrust3.IsCurrent = true;
                    quebecTrust3.LegalFormId = legalForm.Id;
                    quebecTrust3.Metadata = OBVATO.Core.BusinessTools.BTCorpo.CreateDefaultLegalSystemMetadata(quebecTrust3.Name.SystemId);
                    systemCollection.Add(quebecTrust3);
                    break;
            }

            // Save modifications
            return systemCollection.Save();
        }
        /// <summary>
        /// Creates one CorpoActor under the director title for each Administrator record. It copies
        /// the actor, corporation and dates, and takes the function from m_DirectorFunctionMapping
        /// by the record's Position id. A position id missing from the map makes the dictionary
        /// indexer throw KeyNotFoundException. The first failed save ends the step, and the old
        /// records are not changed here.
        /// </summary>
        private Status MigrateDirectors(Context context, IJCProgress progress)
        {
            if (progress != null)
            {
                progress.Reset(CoreStrings.StepAppOptimization);
                progress.IncrementValue(null, "Mise à jour des administrateurs...");
            }

            var sortDescriptor = new SortDescriptor();
            sortDescriptor.Add(CorporateEntities.Director, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);

            // Administrator records are walked in ascending Id order from the sort above.
            var directorCollection = new BusinessCollectionPaging<Corporate.DataObjects.Administrator>(() => { return new Corporate.DataObjects.AdministratorCollection(context); }, sortDescriptor, null, false, 999, false, progress);
            foreach (var director in directorCollection)
            {
                var p = new CorpoActor(context)
                {
                    ActorId = director.ActorId,
                    CorporationId = director.CorporateId,
                    TitleId = m_DirectorTitleId,
                    FunctionId = m_DirectorFunctionMapping[director.Position.Id],
                    Start = director.Start,
                    End = director.End
                };
                var status = p.Save();
                if (status != Status.Success)
                    return status;
            }

            return Status.Success;
        }
        /// <summary>
        /// Follows the same pattern as MigrateDirectors, reading Director records as officers and
        /// using m_OfficerTitleId and m_OfficerFunctionMapping.
        /// </summary>
        private Status MigrateOfficers(Context context, IJCProgress progress)
        {
            if (progress != null)
            {
                progress.Reset(CoreStrings.StepAppOptimization);
                progress.IncrementValue(null, "Mise à jour des dirigeants...");
            }

            var sortDescriptor = new SortDescriptor();
            sortDescriptor.Add(CorporateEntities.Director, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);

            var officerCollection = new BusinessCollectionPaging<Corporate.DataObjects.Director>(() => { return new Corporate.DataObjects.DirectorCollection(context); }, sortDescriptor, null, false, 999, false, progress);
            foreach (var officer in officerCollection)
            {
                var p = new CorpoActor(context)
                {
                    ActorId = officer.ActorId,
                    CorporationId = officer.CorporateId,
                    TitleId = m_OfficerTitleId,
                    FunctionId = m_OfficerFunctionMapping[officer.Position.Id],
                    Start = officer.Start,
                    End = officer.End
                };
                var status = p.Save();
                if (status != Status.Success)
                    return status;
            }

            return Status.Success;
        }
        /// <summary>
        /// Creates a CorpoActor under the shareholder title for each shareholder, with no
        /// FunctionId, and records the old shareholder Id against the new actor's Id.
        /// </summary>
        private Status MigrateShareholders(Context context, IJCProgress progress)
        {
            if (progress != null)
            {
                progress.Reset(CoreStrings.StepAppOptimization);
                progress.IncrementValue(null, "Mise à jour des actionnaires...");
            }

            var sortDescriptor = new SortDescriptor();
            sortDescriptor.Add(CorporateEntities.ShareHolder, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
            // Recreated on each call, so FixShareAccounts only sees actors from this run.
            m_ShareHolderMapping = new Dictionary<int, int>();

            var shareHolderCollection = new BusinessCollectionPaging<Corporate.DataObjects.Shareholder>(() => { return new Corporate.DataObjects.ShareholderCollection(context); }, sortDescriptor, null, false, 999, false, progress);
            foreach (var shareHolder in shareHolderCollection)
            {
                var p = new CorpoActor(context)
                {
                    ActorId = shareHolder.ActorId,
                    CorporationId = shareHolder.CorporateId,
                    TitleId = m_ShareHolderTitleId,
                    Start = shareHolder.Start,
                    End = shareHolder.End
                };
                var status = p.Save();
                if (status != Status.Success)
                    return status;
                // Added only after a successful save, reading p.Id at that point; a repeated
                // shareholder Id would make Add throw.
                m_ShareHolderMapping.Add(shareHolder.Id, p.Id);
            }
            return Status.Success;
        }
        /// <summary>
        /// Builds the TitlesAndFunctions classification definition for the CorpoActor class and
        /// saves a top-level title item for each kind of actor. Director and officer titles get
        /// function children from the old position lists, while member, partner and beneficiary
        /// titles get children from the Data_JEContentieux_Schema_1_0 helpers. The remaining titles
        /// get none. The first failed save is returned.
        /// </summary>
        private Status CreateCorpoActorTitlesAndFunctions(Context context)
        {
            var classificationDef = BTClassification.CreateClassificationDef(new Dictionary<string, string> { { "fr", "Titre et fonction pour forme juridique" }, { "en", "Title and function for legal form" }, { "sys", "Titre et fonction pour forme juridique" } }, ClassificationSystemIds.TitlesAndFunctions, new int[] { Classes.ClassIds.Get(typeof(CorpoActor)) }, context);
            // A null definition ends the migration with UnknownError before any title is made.
            if (classificationDef == null)
                return Status.UnknownError;

            var directorTitle = BTClassification.CreateClassificationItem(classificationDef, new Dictionary<string, string> { { "fr", "Administrateur" }, { "en", "Director" }, { "sys", "Director" } }, context, null, (int?)TitleAndFunctionSystemID.Director);
            var status = directorTitle.Save();
            if (status != Status.Success)
                return status;
            // Kept so MigrateDirectors can set TitleId on each new actor.
            m_DirectorTitleId = directorTitle.Id;

            // Created just before AddDirectorTitles fills it.
            m_DirectorFunctionMapping = new Dictionary<int, int>();
            status = AddDirectorTitles(directorTitle);
            if (status != Status.Success)
                return status;

            var officerTitle = BTClassification.CreateClassificationItem(classificationDef, new Dictionary<string, string> { { "fr", "Dirigeant" }, { "en", "Officer" }, { "sys", "Officer" } }, context, null, (int?)TitleAndFunctionSystemID.Officer);
            status = officerTitle.Save();
            if (status != Status.Success)
                return status;
            m_OfficerTitleId = officerTitle.Id;

            m_OfficerFunctionMapping = new Dictionary<int, int>();
            status = AddOfficerTitles(officerTitle);
            if (status != Status.Success)
                return status;

            var shareholderTitle = BTClassification.CreateClassificationItem(classificationDef, new Dictionary<string, string> { { "fr", "Actionnaire" }, { "en", "Shareholder" }, { "sys", "Shareholder" } }, context, null, (int?)TitleAndFunctionSystemID.Shareholder);
            status = shareholderTitle.Save();
            if (status != Status.Success)
                return status;
            m_ShareHolderTitleId = shareholderTitle.Id;

            var memberTitle = BTClassification.CreateClassificationItem(classificationDef, new Dictionary<string, string> { { "fr", "Membre" }, { "en", "Member" }, { "sys", "Membre" } }, context, null, (int?)TitleAndFunctionSystemID.Member);
            status = memberTitle.Save();
            if (status != Status.Success)
                return status;
            status = Data_JEContentieux_Schema_1_0.AddMemberTitles(memberTitle);
            if (status != Status.Success)
                return status;

            var partnerTitle = BTClassification.CreateClassificationItem(classificationDef, new Dictionary<string, string> { { "fr", "Associé" }, { "en", "Partner" }, { "sys", "Associé" } }, context, null, (int?)TitleAndFunctionSystemID.Partner);
            status = partnerTitle.Save();
            if (status != Status.Success)
                return status;
            status = Data_JEContentieux_Schema_1_0.AddPartnerTitles(partnerTitle);
            if (status != Status.Success)
                return status;

            var beneficiaryTitle = BTClassification.CreateClassificationItem(classificationDef, new Dictionary<string, string> { { "fr", "Bénéficiaire" }, { "en", "Beneficiary" }, { "sys", "Bénéficiaire" } }, context, null, (int?)TitleAndFunctionSystemID.Beneficiary);
            status = beneficiaryTitle.Save();
            if (status != Status.Success)
                return status;
            status = Data_JEContentieux_Schema_1_0.AddBeneficiaryTitles(beneficiaryTitle);
            if (status != Status.Success)
                return status;

            var generalPartnerTitle = BTClassification.CreateClassificationItem(classificationDef, new Dictionary<string, string> { { "fr", "Commandité" }, { "en", "General Partner" }, { "sys", "General Partner" } }, context, null, (int?)TitleAndFunctionSystemID.GeneralPartner);
            status = generalPartnerTitle.Save();
            if (status != Status.Success)
                return status;

            var nonMemberTitle = BTClassification.CreateClassificationItem(classificationDef, new Dictionary<string, string> { { "fr", "Non-membre" }, { "en", "Non member" }, { "sys", "Non member" } }, context, null, (int?)TitleAndFunctionSystemID.NotPartner);
            status = nonMemberTitle.Save();
            if (status != Status.Success)
                return status;

            var specialPartnerTitle = BTClassification.CreateClassificationItem(classificationDef, new Dictionary<string, string> { { "fr", "Commanditaire" }, { "en", "Special Partner" }, { "sys", "Special Partner" } }, context, null, (int?)TitleAndFunctionSystemID.SpecialPartner);
            status = specialPartnerTitle.Save();
            if (status != Status.Success)
                return status;

            var trusteeTrustTitle = BTClassification.CreateClassificationItem(classificationDef, new Dictionary<string, string> { { "fr", "Fiduciaire" }, { "en", "Trustee" }, { "sys", "Trustee" } }, context, null, (int?)TitleAndFunctionSystemID.Trustee);
            status = trusteeTrustTitle.Save();
            if (status != Status.Success)
                return status;

            // Clear cache
            ClassificationDefCollection.ClearCache(context, false);

            return Status.Success;
        }
        /// <summary>
        /// Turns each board_position string into a function item under the director title, reusing
        /// the string's Values as its labels, and maps the string Id to the new item Id.
        /// </summary>
        private Status AddDirectorTitles(Core.DataObjects.ClassificationItem director)
        {
            foreach (var item in OBVATO.Utilities.Singleton<LocalizableStringManager>.Instance.GetStringList("board_position", director.Context))
            {
                int? systemId = null;
                // A SystemId of 0 or more is offset by 1000, so board position 3 becomes 1003; -1
                // gets no system id. With the officer offset of 2000, the two ranges stay apart
                // for SystemIds under 1000.
                if (item.SystemId > -1)
                    systemId = item.SystemId + 1000;

                var classificationItem = BTClassification.CreateClassificationItem(director.Definition, item.Values, director.Context, director, systemId);
                var status = classificationItem.Save();
                if (status != Status.Success)
                    return status;
                // Add throws if the list holds the same Id twice.
                m_DirectorFunctionMapping.Add(item.Id, classificationItem.Id);
            }
            return Status.Success;
        }
        /// <summary>
        /// Works the same as AddDirectorTitles for director_position strings under the officer
        /// title, with an offset of 2000, so director position 3 becomes 2003.
        /// </summary>
        private Status AddOfficerTitles(Core.DataObjects.ClassificationItem officer)
        {
            foreach (var item in OBVATO.Utilities.Singleton<LocalizableStringManager>.Instance.GetStringList("director_position", officer.Context))
            {
                int? systemId = null;
                if (item.SystemId > -1)
                    systemId = item.SystemId + 2000;

                var classificationItem = BTClassification.CreateClassificationItem(officer.Definition, item.Values, officer.Context, officer, systemId);
                var status = classificationItem.Save();
                if (status != Status.Success)
                    return status;
                m_OfficerFunctionMapping.Add(item.Id, classificationItem.Id);
            }
            return Status.Success;
        }

        #region Logging
        private OBVATO.Utilities.Logging.Logger m_logger;
        /// <summary>
        /// Creates the logger on first read and reuses it from m_logger afterwards.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.CorporateSchema_1_17_Migrate");

                return m_logger;
            }
        }
        #endregion
    }
}
