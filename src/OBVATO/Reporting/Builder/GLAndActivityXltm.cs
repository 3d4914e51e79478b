/*
 * Fills an Excel workbook from a template, one worksheet per known tab name. FetchData copies the
 * template to a temporary path, applies its style sheet and reads its sheet names. It then runs a
 * writer for each known tab that the template contains, running it again under a French or English
 * UI culture for sheets named with an "_fr" or "_en" suffix. All writers share one
 * ExcelFileCreator and the same temporary path, and each saves its own sheet through SaveSheet.
 * FetchData sets the data-conversion flag before any writer runs, so writers read it only after
 * that point.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Types;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Crud;
using OBVATO.Utilities.Excel;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public partial class GLAndActivityXltm : BaseXltmReport, IReportBuilder
    {
        #region private members
        /// <summary>
        /// Set at the start of FetchData to the inverse of DoNotGenerateXltmFile and handed to
        /// every ExcelDataColumns a writer builds; a writer called before FetchData would see the
        /// default false.
        /// </summary>
        private bool m_UseDataConversion;
        /// <summary>
        /// Built in the constructor from the same context the base report receives.
        /// </summary>
        readonly GLAndActivityReportService _gLAndActivityReportService;
        private RpGLMonthlyVariation m_MonthlyVariation;
        private Logger m_logger;
        #endregion

        #region public constants

        /// <summary>
        /// Each constant is a worksheet name looked up case-insensitively in the template, also
        /// with an "_fr" or "_en" suffix. Renaming a constant means the template sheet must be
        /// renamed too, or that tab is silently skipped.
        /// </summary>
        public const string c_TabAccount = "Comptes";
        public const string c_TabAccountVarDebit = "Compte dt";
        public const string c_TabAccountVarCredit = "Compte ct";
        public const string c_TabActivity = "Activites";
        public const string c_TabOperation = "Operations";
        public const string c_TabTEC = "TEC";
        public const string c_TabDossier = "Dossiers";
        public const string c_TabInfo = "Info";
        public const string c_TabRepartition = "Repartition";
        public const string c_TabJurisMandat = "JurisMandat";
        public const string c_TabJurisMandatForm = "JurisMandatForm";

        public const string c_TabDossierMetaH = "DossiersCustomH";
        public const string c_TabDossierMetaHId = "DossiersCustomH_ID";
        public const string c_TabDossierMetaV = "DossiersCustom";
        public const string c_TabPersons = "Personnes";

        #region OBVATO 360

        /// <summary>
        /// Tab names for the 360 sheets; several share one writer and differ only in the report
        /// type, view type or flag passed in FetchData.
        /// </summary>
        public const string c_Tab360Dossier = "F360Dossier";
        public const string c_Tab360DossierDetail = "F360DossierDetail";
        public const string c_Tab360DossierDetailO = "F360DossierDetailO";
        public const string c_Tab360DossierDetailF = "F360DossierDetailF";
        public const string c_Tab360Corpo = "F360Corpo";
        public const string c_Tab360Employee = "F360Employee";

        public const string c_Tab360TecTous = "F360TecTous";
        public const string c_Tab360TecDossier = "F360TecDossier";
        public const string c_Tab360TecClient = "F360TecClient";
        public const string c_Tab360TecERC = "F360TecERC";
        public const string c_Tab360TecERD = "F360TecERD";
        public const string c_Tab360TecEmployee = "F360TecEmployee";
        public const string c_Tab360TecEmployeeDossier = "F360TecEmployeeDossier";

        public const string c_Tab360ActEnregTous = "F360ActEnregTous";
        public const string c_Tab360ActEnregEmploye = "F360ActEnregEmploye";
        public const string c_Tab360ActEnregEmployeCode = "F360ActEnregEmployeCode";
        public const string c_Tab360ActEnregEmployeDossier = "F360ActEnregEmployeDossier";
        public const string c_Tab360ActEnregDossier = "F360ActEnregDossier";
        public const string c_Tab360ActFactTous = "F360ActFactTous";
        public const string c_Tab360ActFactEmploye = "F360ActFactEmploye";
        public const string c_Tab360ActFactEmployeCode = "F360ActFactEmployeCode";
        public const string c_Tab360ActFactEmployeDossier = "F360ActFactEmployeDossier";
        public const string c_Tab360ActFactDossier = "F360ActFactDossier";

        public const string c_Tab360CARDossier = "F360CARDossier";
        public const string c_Tab360CAPDossier = "F360CAPDossier";

        public const string c_TabRDD = "Referencement";
        public const string c_TabRDDFull = "ReferencementComplet";

        public const string c_Tab360SommaireC = "F360SommaireC";
        public const string c_Tab360SommaireF = "F360SommaireF";
        
        public const string c_Tab360JournalGeneral = "F360JournalGeneral";

        public const string c_Tab360DossierPreferences = "F360Preferences";
        public const string c_Tab360TECVariation = "F360TECVariation";

        #endregion

        #endregion

        #region constructor

        public GLAndActivityXltm(Context context)
            : base(context)
        {
            _gLAndActivityReportService = new GLAndActivityReportService(context);
        }


        #endregion

        #region public properties

        /// <summary>
        /// Built anew on every read through the PermissionManager singleton from the current
        /// Context; FetchData and PopulateInfoSheet read it for cultures and the ledger module.
        /// </summary>
        public Context UnrestrictedContext
        {
            get
            {
                return Singleton<PermissionManager>.Instance.GetUnrestrictedContext(Context);
            }
        }

        #endregion

        #region public methods
        /// <summary>
        /// Fixed identifier returned for this builder regardless of parameters.
        /// </summary>
        public override int GetReportSystemId()
        {
            return 801;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }


        /// <summary>
        /// Returns a stream over the filled temporary copy of the template; the progress and
        /// cancellation arguments are not read in this body.
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Must be set before any writer runs, because every writer builds its columns with
            // this flag.
            m_UseDataConversion = !DoNotGenerateXltmFile;
            ExcelFileCreator excelCreator = new ExcelFileCreator();
            // Every writer below writes into this one copy, so the style sheet is applied to it
            // before any sheet is filled.
            var tmpPath = CopyExcelTemplateFile();
            excelCreator.SetStyleSheet(tmpPath);
            var allSheets = excelCreator.GetSheetNames(tmpPath);

            // Maps each tab name to a writer; every lambda captures the same excelCreator and
            // tmpPath, so all sheets end up in one file.
            Dictionary<string, Action<string>> sheetsAndPopulateFunc = new Dictionary<string, Action<string>>();

            sheetsAndPopulateFunc[c_TabInfo] = (tab) => PopulateInfoSheet(excelCreator, tab, tmpPath);
            sheetsAndPopulateFunc[c_TabAccount] = (tab) => PopulateGLMonthlySheet(excelCreator, tab, tmpPath);
            sheetsAndPopulateFunc[c_TabAccountVarDebit] = (tab) => PopulateGLVarDebitSheet(excelCreator, tab, tmpPath);
            sheetsAndPopulateFunc[c_TabAccountVarCredit] = (tab) => PopulateGLVarCreditSheet(excelCreator, tab, tmpPath);
            sheetsAndPopulateFunc[c_TabActivity] = (tab) => PopulateActivitySheet(excelCreator, tab, tmpPath);
            sheetsAndPopulateFunc[c_TabOperation] = (tab) => PopulateOperationSheet(excelCreator, tab, tmpPath);
            sheetsAndPopulateFunc[c_TabTEC] = (tab) => PopulateTECSheet(excelCreator, tab, tmpPath);
            sheetsAndPopulateFunc[c_TabDossier] = (tab) => PopulateMatterSheet(excelCreator, tab, tmpPath);
            // These four writers are wrapped in an empty catch, so any exception they throw is
            // dropped and the tab keeps whatever the template already held, while the other tabs
            // still get filled.
            sheetsAndPopulateFunc[c_TabDossierMetaH] = (tab) => { try { PopulateMatterMetaDataHSheet(excelCreator, tab, tmpPath); } catch { }; };
            sheetsAndPopulateFunc[c_TabDossierMetaHId] = (tab) => { try { PopulateMatterMetaDataHIdSheet(excelCreator, tab, tmpPath); } catch { }; };
            sheetsAndPopulateFunc[c_TabDossierMetaV] = (tab) => { try { PopulateMatterMetaDataVSheet(excelCreator, tab, tmpPath); } catch { }; };
            sheetsAndPopulateFunc[c_TabPersons] = (tab) => { try { PopulatePersonsSheet(excelCreator, tab, tmpPath); } catch { }; };
            sheetsAndPopulateFunc[c_TabRepartition] = (tab) => PopulateRepartitionSheet(excelCreator, tab, tmpPath);
            sheetsAndPopulateFunc[c_TabJurisMandat] = (tab) => PopulateJurisMandatSheet(excelCreator, tab, tmpPath);
            sheetsAndPopulateFunc[c_TabJurisMandatForm] = (tab) => PopulateJurisMandatFormSheet(excelCreator, tab, tmpPath);

            // Both referencing tabs go to the same writer; only the sheet name passed in differs.
            sheetsAndPopulateFunc[c_TabRDD] = (tab) => PopulateRDDSheet(excelCreator, tab, tmpPath);
            sheetsAndPopulateFunc[c_TabRDDFull] = (tab) => PopulateRDDSheet(excelCreator, tab, tmpPath);

            sheetsAndPopulateFunc[c_Tab360Dossier] = (tab) => PopulateF360MattersSheet(excelCreator, tab, tmpPath);
            // The plain detail tab uses the writer's default for open, the O tab passes true and
            // the F tab passes false.
            sheetsAndPopulateFunc[c_Tab360DossierDetail] = (tab) => PopulateF360MattersDetailSheet(excelCreator, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360DossierDetailO] = (tab) => PopulateF360MattersDetailSheet(excelCreator, tab, tmpPath, open: true);
            sheetsAndPopulateFunc[c_Tab360DossierDetailF] = (tab) => PopulateF360MattersDetailSheet(excelCreator, tab, tmpPath, open: false);
            sheetsAndPopulateFunc[c_Tab360DossierPreferences] = (tab) => PopulateF360MattersPreferencesSheet(excelCreator, tab, tmpPath, open: true);

            sheetsAndPopulateFunc[c_Tab360TECVariation] = (tab) => PopulateF360TECVariationSheet(excelCreator, tab, tmpPath, open: true);

            sheetsAndPopulateFunc[c_Tab360Corpo] = (tab) => PopulateF360CorpoSheet(excelCreator, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360Employee] = (tab) => PopulateF360EmployeesSheet(excelCreator, tab, tmpPath);

            sheetsAndPopulateFunc[c_Tab360TecTous] = (tab) => PopulateF360TecTousSheet(excelCreator, tab, tmpPath);
            // One aging writer serves six tabs; the TECAgingReportType argument selects the
            // grouping for each.
            sheetsAndPopulateFunc[c_Tab360TecDossier] = (tab) => PopulateF360TecAgingSheet(excelCreator, TECAgingReportType.Matter, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360TecClient] = (tab) => PopulateF360TecAgingSheet(excelCreator, TECAgingReportType.Client, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360TecERC] = (tab) => PopulateF360TecAgingSheet(excelCreator, TECAgingReportType.ERC, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360TecERD] = (tab) => PopulateF360TecAgingSheet(excelCreator, TECAgingReportType.ERD, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360TecEmployee] = (tab) => PopulateF360TecAgingSheet(excelCreator, TECAgingReportType.Employee, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360TecEmployeeDossier] = (tab) => PopulateF360TecAgingSheet(excelCreator, TECAgingReportType.EmployeeMatter, tab, tmpPath);

            // The recorded-activity (Enreg) and invoiced-activity (Fact) groups use the same five
            // InvoicedActivityViewType values, paired by tab suffix.
            sheetsAndPopulateFunc[c_Tab360ActEnregTous] = (tab) => PopulateF360ActEnregSheet(excelCreator, InvoicedActivityViewType.Detailed, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360ActEnregEmploye] = (tab) => PopulateF360ActEnregSheet(excelCreator, InvoicedActivityViewType.Employee, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360ActEnregEmployeCode] = (tab) => PopulateF360ActEnregSheet(excelCreator, InvoicedActivityViewType.EmployeeCode, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360ActEnregEmployeDossier] = (tab) => PopulateF360ActEnregSheet(excelCreator, InvoicedActivityViewType.EmployeeMatter, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360ActEnregDossier] = (tab) => PopulateF360ActEnregSheet(excelCreator, InvoicedActivityViewType.Matters, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360ActFactTous] = (tab) => PopulateF360ActFactSheet(excelCreator, InvoicedActivityViewType.Detailed, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360ActFactEmploye] = (tab) => PopulateF360ActFactSheet(excelCreator, InvoicedActivityViewType.Employee, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360ActFactEmployeCode] = (tab) => PopulateF360ActFactSheet(excelCreator, InvoicedActivityViewType.EmployeeCode, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360ActFactEmployeDossier] = (tab) => PopulateF360ActFactSheet(excelCreator, InvoicedActivityViewType.EmployeeMatter, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360ActFactDossier] = (tab) => PopulateF360ActFactSheet(excelCreator, InvoicedActivityViewType.Matters, tab, tmpPath);

            sheetsAndPopulateFunc[c_Tab360CARDossier] = (tab) => PopulateF360CARSheet(excelCreator, AccountAgingReportType.Matter, tab, tmpPath);
            sheetsAndPopulateFunc[c_Tab360CAPDossier] = (tab) => PopulateF360CAPSheet(excelCreator, AccountAgingReportType.Matter, tab, tmpPath);

            // The C summary passes false and the F summary passes true as the last argument.
            sheetsAndPopulateFunc[c_Tab360SommaireC] = (tab) => PopulateF360FinancialSummarySheet(excelCreator, tab, tmpPath, false);
            sheetsAndPopulateFunc[c_Tab360SommaireF] = (tab) => PopulateF360FinancialSummarySheet(excelCreator, tab, tmpPath, true);

            sheetsAndPopulateFunc[c_Tab360JournalGeneral] = (tab) => PopulateF360GeneralLedgerSheet(excelCreator, tab, tmpPath);

            // Both cultures are created once here and reused for every suffixed sheet in the loop.
            var culture_fr = ContextCultureInfoHelper.CreateCulture(UnrestrictedContext, "fr");
            var culture_en = ContextCultureInfoHelper.CreateCulture(UnrestrictedContext, "en");

            foreach (var exceSheetAct in sheetsAndPopulateFunc)
            {
                string sheetName = exceSheetAct.Key;
                var methodToRun = exceSheetAct.Value;

                // A tab may be written up to three times. For example, with template sheets "TEC"
                // and "TEC_en", the TEC writer runs on "TEC" under the current culture, then on
                // "TEC_en" under the English culture. With only "TEC_fr" present, only the French
                // call runs. A tab whose name matches none of the three forms is skipped.
                if (allSheets.Contains(sheetName, StringComparer.OrdinalIgnoreCase))
                {
                    methodToRun(sheetName);
                }
                if (allSheets.Contains(sheetName + "_fr", StringComparer.OrdinalIgnoreCase))
                {
                    // The using block disposes the override right after this single call, so the
                    // next writer does not run under the French culture.
                    using (var x = new OverrideCurrentUICulture(culture_fr))
                    {
                        methodToRun(sheetName + "_fr");
                    }
                }
                if (allSheets.Contains(sheetName + "_en", StringComparer.OrdinalIgnoreCase))
                {
                    using (var x = new OverrideCurrentUICulture(culture_en))
                    {
                        methodToRun(sheetName + "_en");
                    }
                }
            }

            // Runs after the loop under the base name only, so a template holding this tab has it
            // written a second time with the same arguments.
            if ( allSheets.Contains(c_Tab360CAPDossier, StringComparer.OrdinalIgnoreCase) )
            {
                PopulateF360CAPSheet(excelCreator, AccountAgingReportType.Matter, c_Tab360CAPDossier, tmpPath);
            }

            System.Threading.Thread.Sleep(500);
            // Runs only after every sheet is written; it strips these three custom properties from
            // the copy before it is returned.
            excelCreator.RemoveCustomFileProperty(tmpPath, new[] { "JCWorkbookSource", "JCWorkbookID", "JCIsEditingTemplate" });
            
            // The caller receives the temporary copy through this stream, not the template path.
            var result = new AutoDeleteFileStream(tmpPath);

            return result;
        }

        /// <summary>
        /// Reports zero rows regardless of data.
        /// </summary>
        public override long GetCount()
        {
            return 0;
        }

        public override String DataName { get { return "Data"; } }

        #endregion

        #region protected methods

        /// <summary>
        /// Writes six rows of a description next to a date: this month's and last month's
        /// month-end, today, the current fiscal year end, and the activity date-range parameters.
        /// </summary>
        protected void PopulateInfoSheet(ExcelFileCreator s, string sheetName, string tmpPath)
        {
            // Column order fixes both the data layout and the format array passed to SaveSheet
            // below.
            ExcelDataColumns<Tuple<string, DateTime?>> columns = new ExcelDataColumns<Tuple<string, DateTime?>>(m_UseDataConversion);
            columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Normal, t => t.Item1);
            columns.AddColumn(ColumnStrings.Col_Date, CellFormatting.Date, t => t.Item2);


            // Stays null when there is no ledger module, no current fiscal year, no end date, or
            // an end in year 1900 or earlier, which is treated as unset.
            DateTime? finExercice = null;
            var lm = LedgerModule.GetLedgerModule(UnrestrictedContext);
            if (lm != null)
            {
                var x = lm.GetCurrentFiscalYear();
                if (x?.End != null && x.End.Value.Year > 1900)
                {
                    finExercice = x.End.Value;
                }
            }

            // AddMonths(-1) clamps the day first, so running on the 31st gives the previous
            // month's last valid day, which LastDayOfMonth then keeps at month end. Dates.Start
            // and Dates.End come from the report's date parameters and may be null like
            // finExercice.
            var listOfStuff = new List<Tuple<string, DateTime?>>()
            {
                new Tuple<string, DateTime?>("Mois auquel le rapport a été généré", DateTime.Today.LastDayOfMonth()),
                new Tuple<string, DateTime?>("Mois précédent auquel le rapport a été généré", DateTime.Today.AddMonths(-1).LastDayOfMonth()),
                new Tuple<string, DateTime?>("Date de génération", DateTime.Today),
                new Tuple<string, DateTime?>("Fin d'exercice financier", finExercice),
                new Tuple<string, DateTime?>("Paramètre de date de début (activtés)", Dates.Start),
                new Tuple<string, DateTime?>("Paramètre de date de fin (activtés)", Dates.End)
            };

            // The dataset takes the sheet's name, so "_fr" and "_en" variants each get their own
            // dataset.
            var data = ExcelDataSet.CreateDataSet(columns, listOfStuff, sheetName);
            // Formats are read from the columns in the order they were added, so Normal lines up
            // with the description and Date with the date column.
            SaveSheet(s, data, columns.Select(c => c.DefaultCellFormatting).ToArray(), tmpPath, sheetName);
        }

        #endregion
    }
}
