/*
 * Chooses, loads and stores report templates. System ids in the static arrays sort templates into
 * families. Together with permission checks, those ids build the filters for the templates a user
 * may see. Uploaded .mrt or .xltm files get a template record, created on the first upload of that
 * file name, while zip files are imported as a library. For a corporation, templates that share a
 * system id are narrowed by their custom parameters through a fixed order of fallbacks. CSV
 * uploads replace a template's external data rows, and each row is kept as a JSON object.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using Newtonsoft.Json.Linq;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DataObjects = OBVATO.Core.DataObjects;
using Filter = OBVATO.Core.Filter;
using Storage = OBVATO.Core.Storage;
using Utilities = OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.BusinessTools
{
    public static class BTReportTemplate
    {
        #region Constants and Fields
        /// <summary>
        /// Guards the lookup-then-create step in CreateReport, so that two uploads of the same file
        /// name in this process cannot both find no record and each save one. Because it is static,
        /// every caller in the process shares it.
        /// </summary>
        private static System.Object m_ReportTemplateCreationLock = new System.Object();
        /// <summary>
        /// Value of the VARIANTE custom parameter that the first tiers of GetReportTemplates prefer
        /// over templates without it.
        /// </summary>
        public const string c_PersoVariante = "PERSO";

        /// <summary>
        /// Each family array lists the system ids of one Report Manager family. GetFamily maps an
        /// id to the first family whose array holds it, and GetDeniedReportPermission excludes a
        /// whole array when the user lacks the matching permission.
        /// </summary>
        public static int[] FamilyFinanceIds = new int[] { 201, 202, 203, 204, 205, 216, 238 };
        public static int[] FamilyStatsIds = new int[] { 221, 274, 231, 24, 1069, 1070, 25, 1068, 1067, 1066, 286, 285 };
        public static int[] FamilyTrustIds = new int[] { 225, 223, 224, 222, 218, 228, 234 };
        /// <summary>
        /// While these two arrays are empty, GetFamily never returns BarreauQc or MinuteBook, and
        /// the BarreauQc permission check adds nothing.
        /// </summary>
        public static int[] FamilyBarreauQcIds = new int[0];
        public static int[] FamilyMinuteBookIds = new int[0];
        public static int[] FamilyClientIds = new int[] { 209, 210, 283, 229, 219, 233, 220, 237, 214, 241, 235, 239, 276 };
        public static int[] FamilyTecIds = new int[] { 226, 227, 256, 1027, 1027, 1028, 1029, 1030, 1031, 1032, 1033, 1034, 1035, 1035, 1036, 1037, 1038, 1039, 1040, 1041, 1042, 1043, 1044, 1045, 1046, 1047, 1048, 1049, 1050, 1051, 1052, 1053, 1054, 1055, 1056, 1057, 277 };
        public static int[] FamilySupplierIds = new int[] { 250, 251, 252, 253, 254, 275 };
        public static int[] FamilyActivityIds = new int[] { 20, 22, 23, 21, 257 };
        public static int[] FamilyListIds = new int[] { 10, 30, 45 };
        public static int[] FamilyJurisMandatIds = new int[] { 401, 402, 404, 403, 406 };
        public static int[] FamilyCorpoIds = new int[] { 501, 502, 503, 504, 505, 506, 509 };
        public static int[] FamilyFinancialAnalysisIds = new int[] { 801 };
        /// <summary>
        /// Whitelist for LoadGeneralReports and getDeniedReportPermissionCriteria: unless all
        /// templates are requested, only templates whose SystemId is listed here are loaded, and
        /// only then is any denial applied.
        /// </summary>
        public static int[] GeneralReportIds = new int[] { 10, 20, 21, 23, 24, 1069, 1070, 30, 45, 201, 202, 203, 204, 205, 209, 210, 283, 216, 219, 220, 221, 223, 224, 226, 227, 228, 229, 231, 232, 233, 235, 241, 999, 238, 276, 250, 251, 252, 253, 254, 275, 401, 402, 404, 801, 1027, 1027, 1028, 1029, 1030, 1031, 1032, 1033, 1034, 1035, 1035, 1036, 1037, 1038, 1039, 1040, 1041, 1042, 1043, 1044, 1045, 1046, 1047, 1048, 1049, 1050, 1051, 1052, 1053, 1054, 1055, 1056, 1057, 274, 1068, 1067, 1066, 286, 285, 277, 9999 };
        /// <summary>
        /// Excluded from the general report list for every user, whatever permissions they hold,
        /// alongside any denied family.
        /// </summary>
        public static int[] DeniedSystemIds = new int[] { 237, 239, 266, 260, 261, 262, 263, 264, 265, 266 };
        public static int[] UseFinancialYearStartDateSystemIds = new int[] { 202, 238, 204, 205 };
        public static int[] UseFinancialYearEndDateSystemIds = new int[] { 202, 238 };
		#endregion

		#region Methods

        /// <summary>
        /// Returns an Enum indicating which Report Manager category is associated with the reporting system Id.
        /// </summary>
        public static ReportFamily GetFamily(int id)
        {
            // The checks run in this order and the first hit wins. For example, 1040 is only in
            // FamilyTecIds, so it returns Tec after the six earlier lookups fail, while 999 is in
            // no array and falls through to Undefined.
            if (FamilyFinanceIds.Contains(id))
                return ReportFamily.Finance;
            else if (FamilyStatsIds.Contains(id))
                return ReportFamily.Stats;
            else if (FamilyTrustIds.Contains(id))
                return ReportFamily.Trust;
            else if (FamilyBarreauQcIds.Contains(id))
                return ReportFamily.BarreauQc;
            else if (FamilyMinuteBookIds.Contains(id))
                return ReportFamily.MinuteBook;
            else if (FamilyClientIds.Contains(id))
                return ReportFamily.Client;
            else if (FamilyTecIds.Contains(id))
                return ReportFamily.Tec;
            else if (FamilySupplierIds.Contains(id))
                return ReportFamily.Supplier;
            else if (FamilyActivityIds.Contains(id))
                return ReportFamily.Activity;
            else if (FamilyListIds.Contains(id))
                return ReportFamily.List;
            else if (FamilyJurisMandatIds.Contains(id))
                return ReportFamily.JurisMandat;
            else if (FamilyCorpoIds.Contains(id))
                return ReportFamily.Corpo;
            else if (FamilyFinancialAnalysisIds.Contains(id))
                return ReportFamily.FinancialAnalysis;
            
            return ReportFamily.Undefined;
        }

        /// <summary>
        /// Collects the system ids of every family the current user may not open. Each negative id
        /// is passed to HasAccess with 1, and a failed check adds that family's entire array.
        /// Families without a check here (minute book, juris mandat, corpo, financial analysis) are
        /// never added, and the list is empty when every check passes.
        /// </summary>
        private static IEnumerable<int> GetDeniedReportPermission(Context context)
        {
            List<int> deniedReportPermission = new List<int>();

            if (!Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1501, 1, context))
            {
                deniedReportPermission.AddRange(FamilyFinanceIds);
            }
            if (!Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1502, 1, context))
            {
                deniedReportPermission.AddRange(FamilyStatsIds);
            }
            if (!Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1503, 1, context))
            {
                deniedReportPermission.AddRange(FamilyTrustIds);
            }
            if (!Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1504, 1, context))
            {
                deniedReportPermission.AddRange(FamilyBarreauQcIds);
            }
            if (!Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1506, 1, context))
            {
                deniedReportPermission.AddRange(FamilyClientIds);
            }
            if (!Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1507, 1, context))
            {
                deniedReportPermission.AddRange(FamilySupplierIds);
            }
            if (!Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1508, 1, context))
            {
                deniedReportPermission.AddRange(FamilyTecIds);
            }
            if (!Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1509, 1, context))
            {
                deniedReportPermission.AddRange(FamilyActivityIds);
            }
            if (!Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1510, 1, context))
            {
                deniedReportPermission.AddRange(FamilyListIds);
            }

            return deniedReportPermission;
        }

        /// <summary>
        /// Returns the collection of available templates for user.
        /// </summary>
        public static ReportTemplateCollection LoadGeneralReports(Context context, bool all = false)
        {
            ReportTemplateCollection reportTemplateCollection = new ReportTemplateCollection(context);
            Filter.Criteria filter = new Filter.Criteria();

            // When all is set, the criteria stay empty, so the unfiltered Load below returns every
            // template, including ids outside GeneralReportIds and ids in DeniedSystemIds.
            if (!all)
            {
                filter.Add(new Filter.Criterion(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.SystemId, GeneralReportIds, Filter.Criterion.Operators.IsInArray), Filter.Criteria.LogicalOperartors.And);

                IEnumerable<int> deniedEntity = GetDeniedReportPermission(context);
                // Both branches exclude DeniedSystemIds; the denied families are merged into the
                // same NOT IN list, so only one exclusion criterion is added. Example: a user
                // lacking -1502 gets the Stats ids plus DeniedSystemIds, so 221 passes the
                // whitelist but is then removed.
                if (deniedEntity.Any())
                {
                    var deniedSystemId = deniedEntity.ToList();
                    deniedSystemId.AddRange(DeniedSystemIds.ToList());

                    filter.Add(new Filter.Criterion(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.SystemId, deniedSystemId.ToArray(), Filter.Criterion.Operators.IsNotInArray), Filter.Criteria.LogicalOperartors.And);
                }
                else
                {
                    filter.Add(new Filter.Criterion(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.SystemId, DeniedSystemIds, Filter.Criterion.Operators.IsNotInArray), Filter.Criteria.LogicalOperartors.And);
                }
            }

            // The filter is empty only when all is true.
            if (filter.IsEmpty)
                reportTemplateCollection.Load();
            else
                reportTemplateCollection.Load(filter);

            return reportTemplateCollection;
        }

        /// <summary>
        /// Builds the same whitelist-and-exclusion criteria as LoadGeneralReports without loading
        /// anything. It uses ReportTemplateReportAttributes.SystemId with no entity, so the caller
        /// applies it to its own query. Unlike LoadGeneralReports, it always includes the
        /// whitelist.
        /// </summary>
        public static Filter.Criteria getDeniedReportPermissionCriteria(Context context)
        {
            Filter.Criteria filter = new Filter.Criteria();

            filter.Add(new Filter.Criterion(null, ReportTemplateReportAttributes.SystemId, GeneralReportIds, Filter.Criterion.Operators.IsInArray), Filter.Criteria.LogicalOperartors.And);

            IEnumerable<int> deniedEntity = GetDeniedReportPermission(context); ;
            if (deniedEntity.Any())
            {
                var deniedSystemId = deniedEntity.ToList();
                deniedSystemId.AddRange(DeniedSystemIds.ToList());

                filter.Add(new Filter.Criterion(null, ReportTemplateReportAttributes.SystemId, deniedSystemId.ToArray(), Filter.Criterion.Operators.IsNotInArray), Filter.Criteria.LogicalOperartors.And);
            }
            else
            {
                filter.Add(new Filter.Criterion(null, ReportTemplateReportAttributes.SystemId, DeniedSystemIds, Filter.Criterion.Operators.IsNotInArray), Filter.Criteria.LogicalOperartors.And);
            }

            return filter;
        }

        /// <summary>
        /// Stores an uploaded report file and returns the save or import status. For .mrt and
        /// .xltm, the template record is found or created by file name and the stream is written to
        /// disk. For .zip, the stream is imported as a library and reportTemplate stays null. Any
        /// other extension does nothing and returns Ok with reportTemplate null.
        /// </summary>
        public static Core.DataObjects.Status CreateReport(out ReportTemplate reportTemplate, Context context, string fileName, Stream stream)
        {
            reportTemplate = null;
            ReportTemplate template = null;
            Core.DataObjects.Status status = Core.DataObjects.Status.Ok;
            ReportTemplateCollection templates = new ReportTemplateCollection(context);

            string fileExt = Path.GetExtension(fileName);
            // Example: "1040_Sales.mrt" gives systemId 1040, is looked up by its exact file name,
            // and is written under the folder JCPathHelper returns for c_ReportModele, keeping the
            // same name.
            if (fileExt.Equals(".mrt", StringComparison.OrdinalIgnoreCase) || fileExt.Equals(".xltm", StringComparison.OrdinalIgnoreCase))
            {
                int systemId = 0;
                // This runs before the path test, so the first four characters must parse as an
                // integer even when a directory is present. The parsed value becomes the new
                // template's SystemId.
                if (fileName.Length < 4 || !Int32.TryParse(fileName.Substring(0, 4), out systemId))
                {
                    throw new Exception("FileName must start with a 4 digit system ID.");
                }

                // Path.GetFileName strips any directory part, so equality holds only for a bare
                // name. Path.Combine below then places the file directly in the template folder.
                if (!string.Equals(Path.GetFileName(fileName), fileName, StringComparison.Ordinal))
                {
                    throw new Exception("FileName must not contain a directory path.");
                }

                Filter.Criterion filter = new Filter.Criterion(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.Filename, fileName, Filter.Criterion.Operators.Is);

                lock (m_ReportTemplateCreationLock)
                {
                    // A failed load is treated like no match, so a new record is created. An
                    // existing record is reused as is, with its name, version and SystemId
                    // untouched.
                    if (templates.Load(filter) != Core.DataObjects.Status.Ok || templates.Count == 0)
                    {
                        template = new ReportTemplate(context);
                        template.Filename = fileName;
                        template.LibraryName = "";
                        template.Version = new System.Version(1, 0);
                        // The localized name starts out as the file name.
                        template.Name = Singleton<Core.DataObjects.LocalizableStringManager>.Instance.CreateLocalisableString("report_template_name", fileName, null, context, false);
                        template.SystemId = systemId;
                        status = template.Save();
                    }
                    else
                    {
                        template = templates.FirstOrDefault<ReportTemplate>();
                    }
                }

                // The file is written only after the record is saved or found. If Save fails,
                // nothing is written, reportTemplate stays null and the failing status is
                // returned.
                if (status == Core.DataObjects.Status.Ok)
                {
                    string jcSrvPathFromContext = JCPathHelper.GetJcSrvPathFromContext(context, JCPathHelper.c_ReportModele);
                    string reportTemplatePath = Path.Combine(jcSrvPathFromContext, fileName);
                    // FileMode.Create truncates an existing file, so re-uploading a name replaces
                    // the stored content while the record stays. The stream is copied from its
                    // current position.
                    using (FileStream fs = new FileStream(reportTemplatePath, FileMode.Create))
                    {
                        stream.CopyTo(fs);
                    }

                    reportTemplate = template;
                }
            }
            else if (fileExt.Equals(".zip", StringComparison.OrdinalIgnoreCase))
            {
                // Disposing the TempFileCollection deletes the temporary zip, so the import must
                // finish inside this block. The status from ImportLibrary is returned as is.
                using (TempFileCollection tfc = new TempFileCollection())
                {
                    var libraryName = tfc.AddExtension("zip");

                    using (FileStream fs = new FileStream(libraryName, FileMode.Create))
                    {
                        stream.CopyTo(fs);
                    }

                    var libraryImport = new LibraryImport(context);

                    status = libraryImport.ImportLibrary(libraryName);
                }
            }

            return status;
        }

        /// <summary>
        /// Returns the report sections for the given legal system.
        /// </summary>
        public static List<ReportTemplate> GetReportSections(Corporate.DataObjects.CorporationInfo corporationInfo, int[] reportTemplateIds = null)
        {
            // Every failure path (no legal system, unresolved legal system, failed load) returns
            // an empty list, never null.
            if (corporationInfo.CurrentLegalSystem == null)
            {
                return new List<ReportTemplate>();
            }

            var legalSystem = OBVATO.Core.BusinessTools.BTCorpo.GetLegalSystemBOFromLocalizableString(corporationInfo.CurrentLegalSystem, corporationInfo.Context);
            if (legalSystem == null)
            {
                return new List<ReportTemplate>();
            }

            ReportTemplateCollection reportTemplateCollection = new ReportTemplateCollection(corporationInfo.Context);
            Filter.Criteria criteria = new Filter.Criteria();
            // One query fetches every template for all of the legal system's report system ids.
            // The optional reportTemplateIds further restricts it by record Id, so the narrowing
            // below sees only those records.
            criteria.Add(new Filter.Criterion(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.SystemId, legalSystem.Metadata.ReportSystemIds.ToArray(), Filter.Criterion.Operators.IsInArray), Filter.Criteria.LogicalOperartors.And);

            if (reportTemplateIds != null && reportTemplateIds.Length > 0)
            {
                criteria.Add(new Filter.Criterion(DocGeneratorEntity.ReportTemplate, StandardAttributes.Id, reportTemplateIds, Filter.Criterion.Operators.IsInArray), Filter.Criteria.LogicalOperartors.And);
            }

            var status = reportTemplateCollection.Load(criteria);
            if (status != Status.Ok)
            {
                return new List<ReportTemplate>();
            }

            var sections = new List<ReportTemplate>();
            // Sections follow the order of ReportSystemIds. Each id contributes every template
            // that survives the fallbacks in GetReportTemplates, which may be several.
            foreach (var id in legalSystem.Metadata.ReportSystemIds)
            {
                var template = BTReportTemplate.GetReportTemplates(legalSystem, corporationInfo.LegalForm, id, reportTemplateCollection);

                if (template == null || template.Count() == 0)
                {
                    continue;
                }

                sections.AddRange(template);
            }

            return sections;
        }

        /// <summary>
        /// Loads every template with the given system id, then narrows them as GetReportSections
        /// does. Returns null when the legal system is missing or unresolved, when the load fails,
        /// or when nothing matches.
        /// </summary>
        public static ReportTemplate GetReportTemplate(Core.DataObjects.LocalizableString legalSystem, Core.DataObjects.LocalizableString legalForm, int systemId, Core.DataObjects.Context context, string titleSystemText = null)
        {
            if (legalSystem == null)
            {
                return null;
            }

            var legalSystemBo = OBVATO.Core.BusinessTools.BTCorpo.GetLegalSystemBOFromLocalizableString(legalSystem, context);
            if (legalSystemBo == null)
            {
                return null;
            }

            ReportTemplateCollection templates = new ReportTemplateCollection(legalSystemBo.Context);
            var status = templates.Load(new Filter.Criterion(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.SystemId, systemId), 0, 0);

            if (status != Status.Ok)
            {
                return null;
            }

            return GetReportTemplate(legalSystemBo, legalForm, systemId, templates, titleSystemText);
        }

        /// <summary>
        /// Narrows existingTemplates with GetReportTemplates, then takes the first whose
        /// CORPO_ACTOR_TITLE matches titleSystemText. With a blank title, only templates lacking
        /// that parameter qualify.
        /// </summary>
        public static ReportTemplate GetReportTemplate(CorpoLegalSystem legalSystem, Core.DataObjects.LocalizableString legalForm, int systemId, ReportTemplateCollection existingTemplates, string titleSystemText = null)
        {
            var templates = GetReportTemplates(legalSystem, legalForm, systemId, existingTemplates);

            return templates == null ? null : templates.FirstOrDefault(x => MatchTitle(titleSystemText, x));
        }

        /// <summary>
        /// Among templates of one system id, picks those that best fit the legal system and legal
        /// form. Returns null when there are none, and the single candidate without checking
        /// parameters when there is one. Otherwise it returns the whole first non-empty tier of the
        /// fallbacks below.
        /// </summary>
        public static IEnumerable<ReportTemplate> GetReportTemplates(CorpoLegalSystem legalSystem, Core.DataObjects.LocalizableString legalForm, int systemId, ReportTemplateCollection existingTemplates)
        {
            var matches = new List<ReportTemplate>();
            // With no legal form the code is empty, so only a FORME_JURIDIQUE list containing an
            // empty entry, such as "F1,", can match it; the same holds for an empty country.
            string legalFormSystem = legalForm != null ? legalForm.Values["sys"] : string.Empty;
            string division = !string.IsNullOrWhiteSpace(legalSystem.Metadata.DivisionCode) ? legalSystem.Metadata.DivisionCode : string.Empty;
            string country = !string.IsNullOrWhiteSpace(legalSystem.Metadata.CountryIsoCode) ? legalSystem.Metadata.CountryIsoCode : string.Empty;

            // This is a lazy query, re-run by each Count() and each tier below over the same
            // collection.
            var potentialTemplates = existingTemplates.Where(x => x.SystemId == systemId);
            if (potentialTemplates.Count() == 1)
            {
                matches.AddRange(potentialTemplates);
                return matches;
            }
            else if (potentialTemplates.Count() == 0)
            {
                return null;
            }

            // Example: A {VARIANTE=PERSO, FORME_JURIDIQUE=F1}, B {FORME_JURIDIQUE="F1; F2"}, C {no
            // params}, with legal form F2, country CA and no division. Tiers 1–4 need A, which
            // fails on F2; tiers 5–6 fail because B has no CODE_PAYS. Tier 7 accepts B, since
            // MatchDivision allows an empty division when B has no CODE_PROVINCE, so only B is
            // returned.
            ReportTemplate[] temp;

            // variante - OK
            // legal form - OK, but if missing treated as all legal forms
            // pays - OK, but if missing treated as all countries
            // bureau - OK, but if missing treated as all bureaus

            // variante + legal form + country + division
            temp = potentialTemplates.Where(x => MatchVarianteForm(c_PersoVariante, x) && MatchLegalForm(legalFormSystem, x) && MatchCountry(country, x) && MatchDivision(division, x)).ToArray();
            // The order of the tiers decides, not a score. A tier with several matches returns
            // them all.
            if (temp.Length >= 1)
            {
                matches.AddRange(temp);
                return matches;
            }

            // variante + legal form + country
            temp = potentialTemplates.Where(x => MatchVarianteForm(c_PersoVariante, x) && MatchLegalForm(legalFormSystem, x) && MatchCountry(country, x)).ToArray();
            if (temp.Length >= 1)
            {
                matches.AddRange(temp);
                return matches;
            }

            // variante + legal form + bureau
            temp = potentialTemplates.Where(x => MatchVarianteForm(c_PersoVariante, x) && MatchLegalForm(legalFormSystem, x) && MatchDivision(division, x)).ToArray();
            if (temp.Length >= 1)
            {
                matches.AddRange(temp);
                return matches;
            }

            // variante + legal form
            temp = potentialTemplates.Where(x => MatchVarianteForm(c_PersoVariante, x) && MatchLegalForm(legalFormSystem, x)).ToArray();
            if (temp.Length >= 1)
            {
                matches.AddRange(temp);
                return matches;
            }

            // legal form + country + bureau
            temp = potentialTemplates.Where(x => MatchLegalForm(legalFormSystem, x) && MatchCountry(country, x) && MatchDivision(division, x)).ToArray();
            if (temp.Length >= 1)
            {
                matches.AddRange(temp);
                return matches;
            }

            // legal form + country
            temp = potentialTemplates.Where(x => MatchLegalForm(legalFormSystem, x) && MatchCountry(country, x)).ToArray();
            if (temp.Length >= 1)
            {
                matches.AddRange(temp);
                return matches;
            }

            // legal form + bureau
            temp = potentialTemplates.Where(x => MatchLegalForm(legalFormSystem, x) && MatchDivision(division, x)).ToArray();
            if (temp.Length >= 1)
            {
                matches.AddRange(temp);
                return matches;
            }

            // legal form
            temp = potentialTemplates.Where(x => MatchLegalForm(legalFormSystem, x)).ToArray();
            // After this tier, templates that carry a FORME_JURIDIQUE that did not match can no
            // longer be returned, because every later tier and the default need no legal form.
            if (temp.Length >= 1)
            {
                matches.AddRange(temp);
                return matches;
            }

            // no legal form + variante + country + bureau
            temp = potentialTemplates.Where(x => !HasLegalForm(x) && MatchVarianteForm(c_PersoVariante, x) && MatchCountry(country, x) && MatchDivision(division, x)).ToArray();
            if (temp.Length >= 1)
            {
                matches.AddRange(temp);
                return matches;
            }

            // no legal form + variante + country
            temp = potentialTemplates.Where(x => !HasLegalForm(x) && MatchVarianteForm(c_PersoVariante, x) && MatchCountry(country, x)).ToArray();
            if (temp.Length >= 1)
            {
                matches.AddRange(temp);
                return matches;
            }

            // no legal form + variante + bureau
            temp = potentialTemplates.Where(x => !HasLegalForm(x) && MatchVarianteForm(c_PersoVariante, x) && MatchDivision(division, x)).ToArray();
            if (temp.Length >= 1)
            {
                matches.AddRange(temp);
                return matches;
            }

            // no legal form + country + division
            temp = potentialTemplates.Where(x => !HasLegalForm(x) && MatchCountry(country, x) && MatchDivision(division, x)).ToArray();
            if (temp.Length >= 1)
            {
                matches.AddRange(temp);
                return matches;
            }

            // no legal form + country
            temp = potentialTemplates.Where(x => !HasLegalForm(x) && MatchCountry(country, x)).ToArray();
            if (temp.Length >= 1)
            {
                matches.AddRange(temp);
                return matches;
            }

            // no legal form + division
            temp = potentialTemplates.Where(x => !HasLegalForm(x) && MatchDivision(division, x)).ToArray();
            if (temp.Length >= 1)
            {
                matches.AddRange(temp);
                return matches;
            }

            // if nothing else match use default report
            matches.AddRange(potentialTemplates.Where(x => !x.CustomParams.Params.Any()));
            return matches;
        }

        /// <summary>
        /// Replaces the external data rows of a report template with the rows of a CSV stream. Each
        /// row becomes one ExternalReportData whose ReportData is a JSON object keyed by the header
        /// names.
        /// </summary>
        public static void UpdateCustomReportDataFromCsv(Context context, int reportTemplateId, Stream csvStream, string userFilterColumnName = "", string encoding = "UTF-8", char delimiter = ';')
        {
            List<ExternalReportData> newData = new List<ExternalReportData>();

            // The encoding name must be one Encoding.GetEncoding knows, or it throws before any
            // row is read and before the existing data is deleted.
            using (Utilities.CsvReader csv = new Utilities.CsvReader(csvStream, true, Encoding.GetEncoding(encoding), delimiter))
            {
                Utilities.CsvHeader headerRecord = csv.ReadHeader();
                // The field count comes from the header, so each row is read for exactly that many
                // columns.
                int nbFields = headerRecord.Count;

                bool useUserFilter = !string.IsNullOrEmpty(userFilterColumnName);

                Utilities.CsvRow row = csv.ReadRow();
                while (row != null)
                {
                    // Create Json object containing column data                    
                    JObject jsonObj = new JObject();
                    string userFilter = null;
                    // Example: header "Client;Amount" with row "A;12" gives
                    // {"Client":"A","Amount":"12"}, and values stay strings. JObject.Add throws on
                    // a repeated property name, so duplicate headers fail here, before any
                    // deletion.
                    for (int i = 0; i < nbFields; i++)
                    {
                        jsonObj.Add(headerRecord[i].Name, row[i]);

                        // The column name is compared exactly and case-sensitively. If the column
                        // is absent or its cell is empty, UserFilter is left unset; if the name
                        // occurs more than once, the last cell wins.
                        if (useUserFilter && headerRecord[i].Name == userFilterColumnName)
                        {
                            userFilter = row[i];
                        }
                    }

                    // Save data
                    ExternalReportData externalReportData = new ExternalReportData(context);
                    externalReportData.ReportTemplateId = reportTemplateId;
                    externalReportData.ReportData = jsonObj.ToString();
                    if (!string.IsNullOrEmpty(userFilter))
                    {
                        externalReportData.UserFilter = userFilter;
                    }
                    newData.Add(externalReportData);

                    row = csv.ReadRow();
                }
            }

            // Delete existing data only once the whole file has been read
            DeleteExternalReportData(reportTemplateId, context);

            // The delete runs in its own transaction; the rows are saved one by one afterwards,
            // outside it.
            foreach (ExternalReportData externalReportData in newData)
            {
                externalReportData.Save();
            }
        }

        /// <summary>
        /// Returns null when there is no logged-in user (id 0) or the load fails. Otherwise returns
        /// the first of the user's links whose Name in languageCode equals name, compared ordinally
        /// and case-sensitively.
        /// </summary>
        public static ReportTemplateLink GetReportTemplateLink(string name, string languageCode, Context context)
        {
            if (context.CurrentLoginId == 0)
            {
                return null;
            }

            var linkCollection = new ReportTemplateLinkCollection(context);
            var status = linkCollection.Load(new Filter.Criterion(DocGeneratorEntity2.ReportTemplateLink, ReportTemplateLinkAttributes.UserId, context.CurrentLoginId), 0, 0);
            if (status != Status.Ok)
            {
                return null;
            }

            return linkCollection.FirstOrDefault(x => x.Name[languageCode].Equals(name));
        }
		#endregion

		#region Private members

        /// <summary>
        /// Runs the delete of all external data rows for the template inside a storage transaction,
        /// handing the result of DeleteByReportTemplateId back to Transaction.
        /// </summary>
        private static void DeleteExternalReportData(int reportTemplateId, Context context)
        {
            context.Storage.Transaction(() =>
            {
                DAExternalReportData daExternal = new DAExternalReportData(context.Storage);
                return daExternal.DeleteByReportTemplateId(reportTemplateId);
            }, false, false);
        }

        /// <summary>
        /// The VARIANTE value is compared whole and case-insensitively, without the splitting and
        /// trimming used for the list parameters below.
        /// </summary>
        private static bool MatchVarianteForm(string variante, ReportTemplate reportTemplate)
        {
            return reportTemplate.CustomParams.Params.Any(p => p.Item1.Equals("VARIANTE", StringComparison.OrdinalIgnoreCase) && p.Item2.Equals(variante, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// FORME_JURIDIQUE holds a list split on ',' or ';' with each entry trimmed, so "F1; F2"
        /// matches "f2". If several FORME_JURIDIQUE entries exist, each is tried.
        /// </summary>
        private static bool MatchLegalForm(string legalForm, ReportTemplate reportTemplate)
        {
            return reportTemplate.CustomParams.Params.Any(p => p.Item1.Equals("FORME_JURIDIQUE", StringComparison.OrdinalIgnoreCase) && p.Item2.Split(new char[] { ',', ';' }).Any(x => x.Trim().Equals(legalForm, StringComparison.OrdinalIgnoreCase)));
        }
        
        private static bool MatchDivision(string divisionCode, ReportTemplate reportTemplate)
        {
            // An empty division matches templates with no CODE_PROVINCE at all; otherwise one
            // listed code must equal it. MatchCountry has no such rule, so a template without
            // CODE_PAYS never matches a country.
            if (divisionCode == string.Empty && !reportTemplate.CustomParams.Params.Any(p => p.Item1.Equals("CODE_PROVINCE", StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }

            return reportTemplate.CustomParams.Params.Any(p => p.Item1.Equals("CODE_PROVINCE", StringComparison.OrdinalIgnoreCase) && p.Item2.Split(new char[] { ',', ';' }).Any(x => x.Trim().Equals(divisionCode, StringComparison.OrdinalIgnoreCase)));
        }

        private static bool MatchCountry(string countryCode, ReportTemplate reportTemplate)
        {
            return reportTemplate.CustomParams.Params.Any(p => p.Item1.Equals("CODE_PAYS", StringComparison.OrdinalIgnoreCase) && p.Item2.Split(new char[] { ',', ';' }).Any(x => x.Trim().Equals(countryCode, StringComparison.OrdinalIgnoreCase)));
        }

        private static bool HasLegalForm(ReportTemplate reportTemplate)
        {
            return reportTemplate.CustomParams.Params.Any(p => p.Item1.Equals("FORME_JURIDIQUE", StringComparison.OrdinalIgnoreCase));
        }
                
        /// <summary>
        /// CORPO_ACTOR_TITLE uses the same list rule. A blank title matches only templates without
        /// that parameter, and a non-blank title never matches a template that lacks it.
        /// </summary>
        private static bool MatchTitle(string titleSystemText, ReportTemplate reportTemplate)
        {
            if (string.IsNullOrWhiteSpace(titleSystemText) && !reportTemplate.CustomParams.Params.Any(p => p.Item1.Equals("CORPO_ACTOR_TITLE", StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }

            return reportTemplate.CustomParams.Params.Any(p => p.Item1.Equals("CORPO_ACTOR_TITLE", StringComparison.OrdinalIgnoreCase) && p.Item2.Split(new char[] { ',', ';' }).Any(x => x.Trim().Equals(titleSystemText, StringComparison.OrdinalIgnoreCase)));
        }

        #endregion
    }
}
