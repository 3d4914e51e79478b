/*
 * Builds one firm database in a shared xUnit class fixture and checks the reporting layer's data
 * and exports against it. The Firm fixture first initializes the PostgreSQL storage and the
 * instance folder, then logs in a lawyer. It then makes two civil matters and invoices the first
 * matter's fee and outlay. Every test therefore starts from these figures: 1.5 h at 200 (300) and
 * 120 copies at 0.25 (30) invoiced together as 330, and 4.5 h at 100 (450) unbilled on the second
 * matter. Data a test adds, such as templates, a journal entry or employee files, stays in the
 * same database for the later tests of the class. The nested GeneralLedger subclass reaches the
 * sheet-filling methods of GLAndActivityXltm and captures the DataSet each one raises through
 * SheetDataSetFilled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.Utils;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.Templates;
using OBVATO.Tests.Support;
using OBVATO.Utilities.Excel;
using OBVATO.Utilities.Helpers;
using Xunit;

namespace OBVATO.Tests.Reporting
{
    /// <summary>
    /// The reports of OBVATO.Reporting on a new firm database (JCDb, with the firm's data), run by its
    /// administrator: two clients' matters, time entries of the firm's codes, an outlay and an
    /// invoice made by the business tools; each report is created as its screen creates it, and
    /// exported through ReportingFacade with its template from the document generator's tables.
    /// </summary>
    public class FirmReportTests : IClassFixture<FirmReportTests.Firm>
    {
        /// <summary>
        /// xUnit creates this once for the test class and disposes it after the last test. Its
        /// constructor builds the firm step by step because each object needs the ids of the ones
        /// saved before it.
        /// </summary>
        public sealed class Firm : IDisposable
        {
            /// <summary>
            /// Owns the test database; its DatabaseName also names the instance folder under the
            /// temp path, which Dispose deletes.
            /// </summary>
            private readonly DatabaseFixture m_db = new DatabaseFixture();

            public Firm()
            {
                // The instance's settings file: the report templates are in its server folder.
                Folder = Path.Combine(Path.GetTempPath(), m_db.DatabaseName);
                Directory.CreateDirectory(Path.Combine(Folder, "Conf"));
                // The template folder sits under the instance folder; the first test asserts that
                // a report's TemplateFileName resolves into it.
                TemplateFolder = Directory.CreateDirectory(Path.Combine(Folder, JCPathHelper.c_ReportModele)).FullName;
                PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
                // The storage must initialize before any business object is saved; a failure here
                // fails the fixture and so every test of the class.
                Assert.True(storage.Initialize(null, true));
                // CurrentUserCode "LG" is the same code as the lawyer's initials and the login's
                // UserCode saved below.
                Context = new Context { Storage = storage, CurrentUserCode = "LG", Configuration = new ApplicationConfig { FileName = Path.Combine(Folder, "Conf", "app.cfg") } };

                PhysicalActor lawyer = Saved(new PhysicalActor(Context) { FirstName = "Luc", LastName = "Gagnon", Initials = "LG" });
                UserLogin login = Saved(new UserLogin(Context) { UserCode = "LG", UserName = "lgagnon", Password = "s3cret-pass", IsEnabled = true, ActorId = lawyer.Id });
                // The login id is set before SetCurrentProfileIds is called, so the profile ids
                // belong to this login.
                Context.CurrentLoginId = login.Id;
                Context.SetCurrentProfileIds();
                Saved(new InfoBureau(Context) { ActorId = lawyer.Id, Identifiant = "MTL" });

                // Only Billed is invoiced; Unbilled keeps its time, so work-in-progress reports
                // see 2024-0202 and client-ledger reports see 2024-0201.
                Billed = NewMatter("2024-0201", "Tremblay");
                Unbilled = NewMatter("2024-0202", "Roy");
                ActivityDefinition drafting = BTActivityDefinition.GetActivityDefinition("RED", Context);
                // The fee's time entry is worth 1.5 × 200 = 300.
                Activity fee = NewActivity(Billed, drafting, new DateTime(2024, 3, 4));
                fee.TimeEntries.Add(new ActivityTime(Context) { ActorId = lawyer.Id, ElapsedTime = 1.5m, FeeRate = 200m, OccurredOn = fee.StartTime.Date });
                // An outlay with no time entry: 120 × 0.25 = 30 is invoiced, but the time reports
                // have nothing to list for it.
                Activity copies = NewActivity(Billed, BTActivityDefinition.GetActivityDefinition("PHO", Context), new DateTime(2024, 3, 5));
                copies.Quantity = 120m;
                copies.UnitPrice = 0.25m;
                // Dated 27 December, inside the period's last week, which the productivity test
                // counts as WeekOtherFA (4.5 h); 4.5 × 100 = 450.
                Activity research = NewActivity(Unbilled, drafting, new DateTime(2024, 12, 27));
                research.TimeEntries.Add(new ActivityTime(Context) { ActorId = lawyer.Id, ElapsedTime = 4.5m, FeeRate = 100m, OccurredOn = research.StartTime.Date });
                // The activities are saved before the invoice is made from them.
                foreach (Activity activity in new[] { fee, copies, research })
                    Saved(activity);

                // As the invoice wizard makes and saves it.
                Invoice = BTSubLedgerTransaction.CreateInvoiceFromActivities(Context, Billed, new[] { fee, copies }, new DateTime(2024, 3, 31), "Services");
                // Saved inside a storage transaction, as the wizard does; anything but Success
                // fails the fixture.
                Assert.Equal(Status.Success, storage.Transaction(() => Invoice.Save(), true));
            }

            public Context Context { get; private set; }
            public string Folder { get; private set; }
            public string TemplateFolder { get; private set; }
            public Matter Billed { get; private set; }
            public Matter Unbilled { get; private set; }
            public ClientTransaction Invoice { get; private set; }

            /// <summary>
            /// Saves, asserts success and returns the same instance, so a new object can be created
            /// and saved inside one expression.
            /// </summary>
            private T Saved<T>(T data) where T : BusinessObject
            {
                Assert.Equal(Status.Success, data.Save());
                return data;
            }

            private Matter NewMatter(string number, string client)
            {
                Matter matter = BTMatter.CreateMatter(MatterTypeSystemIds.Civil, Context);
                matter.Number = number;
                matter.Description = "Dossier " + client;
                // The client actor is saved before it is added as intervenor, and the matter is
                // saved after its intervenor is attached.
                BTMatter.AddIntervenor(matter, Saved(new PhysicalActor(Context) { FirstName = "Client", LastName = client }), IntervenorRoleSystemIds.Client);
                return Saved(matter);
            }

            private Activity NewActivity(Matter matter, ActivityDefinition definition, DateTime day)
            {
                Activity activity = BTActivity.CreateActivity(matter, Context);
                activity.Definition = definition;
                activity.Description = definition.Code;
                // Start and end are both 09:00 of the given day; the time entries take their
                // OccurredOn from StartTime.Date.
                activity.StartTime = day.AddHours(9);
                activity.EndTime = activity.StartTime;
                return activity;
            }

            public void Dispose()
            {
                // The database is dropped first, then the instance folder with its templates and
                // exported files.
                m_db.Dispose();
                Directory.Delete(Folder, true);
            }
        }

        /// <summary>
        /// Covers every date the fixture uses, from 4 March to 31 December 2024.
        /// </summary>
        private static readonly DateRange Year = new DateRange(new DateTime(2024, 1, 1), new DateTime(2024, 12, 31));
        private readonly Firm m_firm;
        private readonly Context m_context;

        public FirmReportTests(Firm firm)
        {
            m_firm = firm;
            m_context = firm.Context;
        }

        [Fact]
        public void AReportTakesItsTemplateFromTheFirmDatabaseAndItsExportHoldsItsRows()
        {
            // One minimal template file is shared by both reports' template rows below.
            File.WriteAllText(Path.Combine(m_firm.TemplateFolder, "Report.mrt"), "<StiSerializer><ReportName>Report</ReportName></StiSerializer>");
            // A template row is saved for each report's system id, both pointing at Report.mrt, so
            // each report looks its template up in the database.
            foreach (int systemId in new[] { new TecAgingReport(m_context).GetReportSystemId(), new TimeStatsReport(m_context).GetReportSystemId() })
            {
                var template = new ReportTemplate(m_context) { SystemId = systemId, Filename = "Report.mrt", ExportWord = true,
                    Name = LocalizableStringManager.Instance.CreateLocalisableString("report_template_name", new Dictionary<string, string> { { "fr", "Rapport" } }, m_context) };
                Assert.Equal(Status.Success, template.Save());
            }
            var facade = new ReportingFacade();

            // The work in progress as PDF: the unbilled matter and its 4.5 h at 100.
            var aging = new TecAgingReport(m_context, Year);
            // The template's Filename is resolved against the template folder made by the fixture.
            Assert.Equal(Path.Combine(m_firm.TemplateFolder, "Report.mrt"), aging.TemplateFileName);
            string pdf = Path.Combine(m_firm.Folder, "aging.pdf");
            facade.ExportPDFDocument(m_context, aging, pdf);
            // The narrow cells wrap their text: the shown strings are read joined.
            string text = string.Concat(PdfPages.Texts(pdf, out _)).Replace("|", "");
            Assert.Contains("2024-0202", text);
            // The unbilled 4.5 h at 100 gives 450; the billed matter's fee does not count as work
            // in progress.
            Assert.Contains("450.0", text);

            // The time statistics as DOCX: a row for each matter's time.
            string docx = Path.Combine(m_firm.Folder, "stats.docx");
            // The DOCX export uses the same template file, whose row has ExportWord set.
            facade.ExportWordDocument(m_context, new TimeStatsReport(m_context, Year), docx);
            using (WordprocessingDocument document = WordprocessingDocument.Open(docx, false))
            {
                string body = document.MainDocumentPart.Document.InnerText;
                Assert.Contains("2024-0201", body);
                Assert.Contains("2024-0202", body);
            }
        }

        [Fact]
        public void TheTimeReportsGiveTheEntriesAtTheirBilledAmounts()
        {
            // The time sheet with the screen's sort: each entry at its rate (no fixed fee).
            var sort = new SortDescriptor();
            // Sorted by date, then by activity id, both descending: the 27 December entry (450)
            // comes before the 4 March one (300).
            sort.Add(null, TimeSheetReportAttributes.OccurredOn, SortOrder.Descending);
            sort.Add(null, TimeSheetReportAttributes.ActivityId, SortOrder.Descending);
            TimeSheetReport sheet = BTTimeSheet.GetTimeSheetReport(m_context, sort);
            // Only two values appear because the outlay has no time entry.
            Assert.Equal(new[] { 450m, 300m }, sheet.Select(x => x.TotalValue));

            // Statistics of the time entries only (the outlay has none), at their rate, billable.
            var stats = (List<RpTimeStats>)new TimeStatsReport(m_context, Year).FetchData();
            // The matter numbers are ordered before comparing, so the test does not depend on the
            // order FetchData returns.
            Assert.Equal(new[] { "2024-0201", "2024-0202" }, stats.Select(x => x.MatterMatterNumber).OrderBy(x => x));
            // 300 = 1.5 × 200 for 2024-0201 and 450 = 4.5 × 100 for 2024-0202.
            Assert.Equal(new[] { 300m, 450m }, stats.OrderBy(x => x.MatterMatterNumber).Select(x => x.MntTotal));
            // For every row the billable time equals the total time.
            Assert.All(stats, x => Assert.Equal(x.TimeTotal, x.Time_FA));

            // Productivity: the lawyer's 6 billable hours worth 750 (billed by the ledger's function), 4.5 of them in the
            // period's last week.
            var productivity = (RpARProductivity)new ARProductivityReport(m_context, Year).FetchData();
            // The filter skips any row with ActorId 0; exactly one row must remain, the lawyer's.
            RpARProductivityActor lawyer = Assert.Single(productivity.ActorStats, x => x.ActorId != 0);
            // 6 = 1.5 + 4.5 hours and 750 = 300 + 450; only the 27 December entry's 4.5 h falls in
            // the last week.
            Assert.Equal(new[] { 6m, 750m, 4.5m }, new[] { lawyer.PeriodOtherFA, lawyer.PeriodMntFA, lawyer.WeekOtherFA });
        }

        [Fact]
        public void TheClientLedgerReportsListTheInvoiceOfTheChosenMatters()
        {
            // The invoice is the only client-ledger transaction of 2024, so the journal detail has
            // exactly one row.
            RpARJournalDetail detail = Assert.Single((List<RpARJournalDetail>)new ARJournalDetailReport(m_context, Year).FetchData());
            Assert.Equal(m_firm.Invoice.Id, detail.TransactionId);
            // From the transaction list: the transactions it hands over.
            Assert.Single((List<RpARJournalDetail>)new ARJournalDetailReport(m_context, new[] { m_firm.Invoice.Id }).FetchData());

            RpARJournal summary = Assert.Single((List<RpARJournal>)new ARJournalSummaryReport(m_context, Year).FetchData());
            Assert.Equal("2024-0201", summary.MatterMatterNumber);

            // The aging of the chosen matters: the invoice's 330 still owed.
            var aging = (RpARMatterAging)new ARAgingReport(m_context) { Dates = Year, MatterIds = new[] { m_firm.Billed.Id, m_firm.Unbilled.Id } }.FetchData();
            RpARMatterAgingItem owed = Assert.Single(aging.AgingItems);
            Assert.Equal("2024-0201", owed.MatterMatterNumber);
            // 330 = the 300 fee + the 30 of copies, with no payment applied.
            Assert.Equal(330m, owed.AgingTotal);

            // The detail aging and the payers' detail aging of the same matters: the invoice's row.
            foreach (BaseReport report in new BaseReport[] { new ARAgingDetailReport(m_context), new ARAgingPayorDetailReport(m_context) })
            {
                report.Dates = Year;
                report.MatterIds = new[] { m_firm.Billed.Id, m_firm.Unbilled.Id };
                Assert.Single(((RpDetailAging)report.FetchData()).AgingItems);
            }
        }

        [Fact]
        public void TheGeneralLedgerSheetListsTheEntriesByDate()
        {
            // A journal entry dated before the invoice, saved after it.
            GLAccount[] accounts = m_firm.Invoice.GLTransactionRef.Postings.Select(x => x.AccountRef).ToArray();
            // Dated 15 January, before the invoice of 31 March, but saved after it, so date order
            // and save order differ.
            GLTransaction entry = new GLTransaction(m_context) { TransType = GLTransactionType.GL_Journal, TransDate = new DateTime(2024, 1, 15), UseCurrentNumber = true, Number = "J-1" };
            // A balanced entry: 10 debited on one account and 10 credited on the other.
            entry.ApplyAmount(accounts[0], 10m, GLBalanceKind.Debit);
            entry.ApplyAmount(accounts[1], 10m, GLBalanceKind.Credit);
            Assert.Equal(Status.Success, entry.Save());

            // The first column of the sheet's first table holds each row's date.
            List<DateTime> dates = new GeneralLedger(m_context).Sheet().Tables[0].Rows.Cast<DataRow>().Select(x => Convert.ToDateTime(x[0])).ToList();
            Assert.Equal(new DateTime(2024, 1, 15), dates.First());
            // Comparing with the ordered copy checks that the rows come in date order, not save
            // order.
            Assert.Equal(dates.OrderBy(x => x), dates);
        }

        [Fact]
        public void TheOpenMatterSheetsListTheMattersNotClosed()
        {
            var report = new GeneralLedger(m_context) { Dates = Year };
            // Every cell of every row is flattened, so a matter number matches whatever column
            // holds it.
            object[] cells = report.Matters(true).Tables[0].Rows.Cast<DataRow>().SelectMany(x => x.ItemArray).ToArray();
            Assert.Contains("2024-0201", cells);
            Assert.Contains("2024-0202", cells);
            // The preferences sheet, written into the workbook: a row for each open matter under its header.
            Assert.True(report.OpenMatterPreferenceRows(Path.Combine(m_firm.Folder, "preferences.xlsx")) > 2);
            // The closed matters' sheet without an end date: none of them.
            report.Dates = new DateRange(Year.Start, null);
            Assert.Empty(report.Matters(false).Tables[0].Rows);
        }

        /// <summary>The general ledger sheet's rows, as the report hands them to the database export.</summary>
        private sealed class GeneralLedger : GLAndActivityXltm
        {
            public GeneralLedger(Context context) : base(context) { }

            /// <summary>
            /// DoNotGenerateXltmFile is set so no workbook is written; the handler copies the
            /// sheet's DataSet into a local, and null is returned if the event is not raised.
            /// </summary>
            public DataSet Sheet()
            {
                DataSet sheet = null;
                DoNotGenerateXltmFile = true;
                SheetDataSetFilled += (sender, e) => sheet = e.SheetDataSet;
                PopulateF360GeneralLedgerSheet(null, c_Tab360JournalGeneral, null);
                return sheet;
            }

            /// <summary>
            /// Same capture as Sheet for the matters' detail sheet; open picks the open matters,
            /// otherwise the closed ones.
            /// </summary>
            public DataSet Matters(bool open)
            {
                DataSet sheet = null;
                DoNotGenerateXltmFile = true;
                SheetDataSetFilled += (sender, e) => sheet = e.SheetDataSet;
                PopulateF360MattersDetailSheet(null, c_Tab360DossierDetailO, null, open);
                return sheet;
            }

            /// <summary>
            /// An empty workbook holding only the preferences table is written first, so the
            /// populate step writes into an existing file at path. Its rows are then counted;
            /// Single throws if the workbook has more than one worksheet.
            /// </summary>
            public int OpenMatterPreferenceRows(string path)
            {
                var creator = new ExcelFileCreator();
                var empty = new DataSet();
                empty.Tables.Add(c_Tab360DossierPreferences);
                creator.ExportDataSet(empty, new CellFormatting[0], path);
                PopulateF360MattersPreferencesSheet(creator, c_Tab360DossierPreferences, path, true);
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(path, false))
                    return document.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Row>().Count();
            }
        }

        [Fact]
        public void AClientAssetReceiptMadeWithoutAReceiptIsEmpty()
        {
            // As the report list makes them: no receipt, so no client-asset transaction.
            foreach (BaseReport report in new BaseReport[] { new ClientAssetReceiptGiveReport(m_context), new ClientAssetReceiptTakeReport(m_context) })
            {
                // With no receipt chosen, FetchData still returns an RpClientAssetReceipt, with no
                // number.
                RpClientAssetReceipt receipt = Assert.IsType<RpClientAssetReceipt>(report.FetchData());
                Assert.Null(receipt.Number);
                // The receipt object gives exactly one row in the Receipt table, and null gives
                // the table with no row.
                Assert.Single(report.ObjectsAsDataset(receipt).Tables["Receipt"].Rows);
                // Data of another kind reaches the logo step as null: a data set with no row.
                Assert.Empty(report.ObjectsAsDataset(null).Tables["Receipt"].Rows);
            }
        }

        [Fact]
        public void TheEmployeeReportListsAMatterLinkFieldLeftEmpty()
        {
            // The employee files' type gets a matter link field (the matter type's settings).
            ClassificationItem type = BTMatter.GetMatterTypeFromSystemId(18, m_context, true);
            CustomMatterMetaDataDef link = new CustomMatterMetaDataDef { Key = "suivi", Label = new Dictionary<string, string> { { "fr", "Dossier suivi" } }, DataType = CustomMatterMetaDataType.MatterLink };
            type.MatterTypeDef = new MatterTypeDefMetaData { CustomMetaDataDefSections = new List<CustomMatterMetaDataDefSection> { new CustomMatterMetaDataDefSection {
                Key = "rh", SectionName = new Dictionary<string, string> { { "fr", "RH" } }, CustomMetaDataDefs = new List<CustomMatterMetaDataDef> { link } } } };
            Assert.Equal(Status.Success, type.Save());

            // An employee (the employee screen makes the file), the field left empty on the file.
            PhysicalActor clerk = new PhysicalActor(m_context) { FirstName = "Julie", LastName = "Côté" };
            Assert.Equal(Status.Success, clerk.Save());
            Employee employee = new Employee(clerk, m_context);
            Assert.Equal(Status.Success, employee.Save());
            EmployeeMatter file;
            Assert.Equal(Status.Success, BTMatter.CreateOrGetEmployeeMatter(employee, out file));
            // The file's value for the "suivi" key is created with no value set.
            file.CustomMetaData = new CustomMatterMetaData { CustomMatterMetaDataKeyValues = new List<CustomMatterMetaDataKeyValue> { new CustomMatterMetaDataKeyValue { Key = "suivi" } } };
            Assert.Equal(Status.Success, file.Save());

            // Run with the report service's unrestricted context on the employee file alone, with
            // a default cancellation token.
            List<BTEmployeeDetailedReportItem> rows = BTEmployeeReportGenerator.GetJCEmployeeDetailedReport(new GLAndActivityReportService(m_context).UnrestrictedContext,
                new[] { file.Id }, new JCProgress(), default(System.Threading.CancellationToken));
            // Only the row for the "suivi" key is checked: it carries the field's label and a null
            // text value.
            BTEmployeeDetailedReportItem row = Assert.Single(rows, x => x.Key == "suivi");
            Assert.Equal(new[] { "Dossier suivi", null }, new[] { row.Field, row.TextValue });
        }

        [Fact]
        public void AMatterHiddenFromTheUserShowsNoDetailsOnceAReportHasReadThem()
        {
            // An employee's file is left out of the user's matter lists.
            PhysicalActor clerk = new PhysicalActor(m_context) { FirstName = "Marc", LastName = "Roy" };
            Assert.Equal(Status.Success, clerk.Save());
            Employee employee = new Employee(clerk, m_context);
            Assert.Equal(Status.Success, employee.Save());
            EmployeeMatter file;
            Assert.Equal(Status.Success, BTMatter.CreateOrGetEmployeeMatter(employee, out file));

            // The first call, without the third context, reads and caches the file's real
            // description.
            Assert.NotEqual(CoreStrings.MatterUnauthorisedAcces, RpMatterInfos.CreateWithCache(file.Id, m_context).MatterDescription);
            // The same id with the user context must give the unauthorised text, so the entry
            // cached by the previous call does not reveal the description.
            Assert.Equal(CoreStrings.MatterUnauthorisedAcces, RpMatterInfos.CreateWithCache(file.Id, m_context, m_context).MatterDescription);
            // A matter the user may see still gives its own description through the same overload.
            Assert.Equal("Dossier Tremblay", RpMatterInfos.CreateWithCache(m_firm.Billed.Id, m_context, m_context).MatterDescription);
        }
    }
}
