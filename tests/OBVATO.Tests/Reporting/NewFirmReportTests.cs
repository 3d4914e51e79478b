/*
 * Runs reports on a firm built by the NewFirm helper, whose instance folder is a copy of the
 * _JcSrv folder next to the reporting assembly, so its templates are the shipped ones. The fixture
 * makes one client matter with 2.5 h at 120 (300) invoiced and 4.5 h at 120 (540) unbilled.
 * Several tests add their own matters, activities, payments or templates to the shared database.
 * They assert only on the rows they select by matter id, or on data they create themselves.
 * Reports are made the way their screens make them and are either fetched or exported through
 * ReportingFacade.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.Utils;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Templates;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using Xunit;

namespace OBVATO.Tests.Reporting
{
    /// <summary>
    /// Reports on a new firm (NewFirm) whose instance folder is the server folder that the program ships
    /// (_JcSrv beside OBVATO.dll, copied as BTEntity.CopyJcSrv copies it): a client's matter with 2.5 h at 120
    /// invoiced and 4.5 h at 120 unbilled.
    /// </summary>
    public class NewFirmReportTests : IClassFixture<NewFirmReportTests.Firm>
    {
        public sealed class Firm : IDisposable
        {
            private readonly DatabaseFixture m_db = new DatabaseFixture();

            public Firm()
            {
                // NewFirm opens the context on the test database; the instance folder is then
                // named after the same database.
                Context = NewFirm.Open(m_db);
                Folder = Path.Combine(Path.GetTempPath(), m_db.DatabaseName);
                // Copies the _JcSrv folder found beside BaseReport's assembly into the instance
                // folder.
                FileHelper.Copy(Path.Combine(Path.GetDirectoryName(typeof(BaseReport).Assembly.Location), "_JcSrv"), Folder);
                // The configuration file lies inside the copied folder, so template paths resolve
                // into the copy.
                Context.Configuration = new ApplicationConfig { FileName = Path.Combine(Folder, "Conf", "app.cfg") };

                PhysicalActor client = NewFirm.NewPerson(Context, "Marie", "Roy");
                // The actor is saved as a client before the matter is made for it.
                Assert.Equal(Status.Success, BTActor.GetClientBO(client, true).Save());
                Lawyer = NewFirm.NewPerson(Context, "Luc", "Gagnon");
                Matter = NewFirm.NewMatter(Context, client, Lawyer);
                // 2.5 × 120 = 300, the only activity invoiced.
                Activity billed = NewActivity(Matter, new DateTime(2024, 3, 4), 2.5m);
                // 4.5 × 120 = 540, left unbilled.
                NewActivity(Matter, new DateTime(2024, 12, 27), 4.5m);
                ClientTransaction invoice = BTSubLedgerTransaction.CreateInvoiceFromActivities(Context, Matter, new[] { billed }, new DateTime(2024, 3, 31), "Services");
                Assert.Equal(Status.Success, Context.Storage.Transaction(() => invoice.Save(), true));
            }

            public Context Context { get; private set; }
            public string Folder { get; private set; }
            public PhysicalActor Lawyer { get; private set; }
            public Matter Matter { get; private set; }

            /// <summary>
            /// Makes and saves a drafting activity with one time entry at 120 per hour for the
            /// fixture's lawyer; tests also use it for their own matters.
            /// </summary>
            public Activity NewActivity(Matter matter, DateTime day, decimal hours)
            {
                Activity activity = BTActivity.CreateActivity(matter, Context);
                activity.Definition = BTActivityDefinition.GetActivityDefinition("RED", Context);
                activity.Description = "Rédaction";
                activity.StartTime = day.AddHours(9);
                activity.EndTime = activity.StartTime;
                // The entry's OccurredOn is the day itself, while the activity starts and ends at
                // 09:00.
                activity.TimeEntries.Add(new ActivityTime(Context) { ActorId = Lawyer.Id, ElapsedTime = hours, FeeRate = 120m, OccurredOn = day });
                Assert.Equal(Status.Success, activity.Save());
                return activity;
            }

            public void Dispose()
            {
                // The database is dropped first, then the copied instance folder with the exported
                // files.
                m_db.Dispose();
                Directory.Delete(Folder, true);
            }
        }

        private static readonly DateRange Year = new DateRange(new DateTime(2024, 1, 1), new DateTime(2024, 12, 31));
        private readonly Firm m_firm;

        public NewFirmReportTests(Firm firm)
        {
            m_firm = firm;
        }

        [Fact]
        public void AReportWithoutATemplateOfItsOwnIsExportedThroughTheShippedFallback()
        {
            Context context = m_firm.Context;
            var facade = new ReportingFacade();

            // The matter list of the selected matters, as the matter screens make it, as PDF.
            var matters = new MatterListReport(context, new[] { m_firm.Matter.Id });
            // The report has no template of its own, so the export must fall back to a shipped
            // one.
            Assert.Null(matters.TemplateRef);
            string pdf = Path.Combine(m_firm.Folder, "matters.pdf");
            facade.ExportPDFDocument(context, matters, pdf);
            // The narrow cells wrap their text: the shown strings are read joined.
            Assert.Contains(m_firm.Matter.Number, string.Concat(PdfPages.Texts(pdf, out _)).Replace("|", ""));

            // The time entries of the lawyer over the year, as the time sheet's menu makes them, as XLSX.
            var times = new TimeLogReport(context) { MinDate = Year.Start, MaxDate = Year.End, ActorIds = new[] { m_firm.Lawyer.Id } };
            string xlsx = Path.Combine(m_firm.Folder, "times.xlsx");
            facade.ExportExcelDocument(context, times, xlsx);
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(xlsx, false))
            {
                // Every cell of every worksheet is read as text.
                string[] cells = document.WorkbookPart.WorksheetParts.SelectMany(x => x.Worksheet.Descendants<Cell>()).Select(x => x.InnerText).ToArray();
                // Both entries of the year appear: the invoiced 2.5 h and the unbilled 4.5 h.
                Assert.Contains("4.5", cells);
                Assert.Contains("2.5", cells);
            }
        }

        [Fact]
        public void TheTimeReportsOfAMatterWithoutActivitiesListNoEntry()
        {
            Context context = m_firm.Context;
            Matter empty = NewFirm.NewMatter(context, NewFirm.NewPerson(context, "Jean", "Roy"), m_firm.Lawyer);
            // Its opening activity removed, the matter has none left.
            ActivityCollection opening = new ActivityCollection(context);
            // Loads the new matter's activities by matter id.
            opening.Load(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId, empty.Id, Criterion.Operators.Equal));
            // Exactly one activity, the opening one, must exist; its delete must succeed.
            Assert.Equal(Status.Success, Assert.Single(opening).Delete());
            Assert.Empty((System.Collections.IEnumerable)new TimeLogReport(context) { MatterIds = new[] { empty.Id } }.FetchData());
            // The global current context is set before RecordedActivityReport is fetched.
            Contexts.Instance.CurrentContext = context;
            Assert.Empty((System.Collections.IEnumerable)new RecordedActivityReport(context, Year) { MatterIds = new[] { empty.Id } }.FetchData());
        }

        [Fact]
        public void TheDetailedMatterReportShowsTheBoxAndStorageOfAClosedMatter()
        {
            Context context = m_firm.Context;
            Matter closed = NewFirm.NewMatter(context, NewFirm.NewPerson(context, "Anne", "Roy"), m_firm.Lawyer);
            // Done (its state on the matter card), then closed with the box and storage typed on the closing screen.
            closed.MatterStateClassificationId = BTClassification.GetClassification(context, ClassificationSystemIds.MatterStatus, 2).Id;
            Assert.Equal(Status.Success, closed.Save());
            // The closing model saves the closing date, the box and the filing place.
            Assert.Equal(Status.Success, new MatterClosingModel(closed) { ClosingDate = DateTime.Today, Box = "B-12", Filing = "Sous-sol" }.Save());

            var report = BTMatterReportGenerator.GetJCMatterDetailedReport(context, new[] { closed.Id }, new JCProgress(), CancellationToken.None);
            // Some row of the detailed report must carry both the box and the filing place as
            // Storage.
            Assert.Contains(report, x => x.Box == "B-12" && x.Storage == "Sous-sol");
        }

        [Fact]
        public void TheWorkInProgressAgingTotalsItsIntervalsAndShowsEachMattersUnpaidAmount()
        {
            var aging = (RpTecMatterAging)new TecAgingReport(m_firm.Context, Year).FetchData();
            RpTecMatterAgingItem row = Assert.Single(aging.AgingItems);
            // 540 = 4.5 × 120 unbilled, all in the first interval.
            Assert.Equal(540m, row.Aging_0);
            // With a single row, the report total equals that row's amount.
            Assert.Equal(540m, aging.Aging_0);
            // CAR is the invoice's 300, still unpaid.
            Assert.Equal(300m, row.CAR);
        }

        [Fact]
        public void TheWorkInProgressByEmployeeGivesTheUnbilledTimeAtItsRate()
        {
            var tec = (OBVATO.Reporting.Data.RpTecByEmployees)new ARTecByEmployee(m_firm.Context, Year) { MatterIds = new[] { m_firm.Matter.Id } }.FetchData();
            var ventilation = Assert.Single(Assert.Single(tec.Ventilations).EmployeeVentilations);
            // Only the unbilled entry is counted: 4.5 h at 120; the invoiced 2.5 h does not
            // appear.
            Assert.Equal(120m, ventilation.FeeRate);
            Assert.Equal(4.5m, ventilation.Time);
        }

        [Fact]
        public void AMatterSummaryOpenedFromTheReportListShowsTheMatterChosen()
        {
            // The report list makes the builder by its report id and gives it the matter of the screen.
            Matter matter = NewFirm.NewMatter(m_firm.Context, NewFirm.NewPerson(m_firm.Context, "Paul", "Roy"), m_firm.Lawyer);
            // The builder is made from a report id, as the report list does, and then given the
            // matter ids.
            IReportBuilder summary = BTBuilder.NewInstance(32, m_firm.Context);
            summary.MatterIds = new[] { matter.Id };
            Assert.Equal(matter.Number, ((RpCivilMatterSummary)summary.FetchData()).MatterInfos.MatterNumber);
        }

        [Fact]
        public void TheAuthorizedAdvancesReportOpensOnAFirmWithoutAny()
        {
            // With no authorized advance in the firm, the fetch returns an empty collection.
            Assert.Empty((System.Collections.IEnumerable)new OBVATO.Reporting.Builder.InvoiceTrustWithdrawalReport(m_firm.Context) { Dates = Year }.FetchData());
        }

        [Fact]
        public void TheSummaryAndTheWorkInProgressAgingOweTheMattersBalanceAfterItsPayments()
        {
            // A second client's matter, worked after the year: 2.5 h at 120 invoiced (300), 1 h unbilled.
            Context context = m_firm.Context;
            PhysicalActor client = NewFirm.NewPerson(context, "Paul", "Roy");
            Assert.Equal(Status.Success, BTActor.GetClientBO(client, true).Save());
            Matter matter = NewFirm.NewMatter(context, client, m_firm.Lawyer);
            Activity billed = m_firm.NewActivity(matter, DateTime.Today, 2.5m);
            m_firm.NewActivity(matter, DateTime.Today, 1m);
            ClientTransaction invoice = BTSubLedgerTransaction.CreateInvoiceFromActivities(context, matter, new[] { billed }, DateTime.Today, "Services");
            Assert.Equal(Status.Success, context.Storage.Transaction(() => invoice.Save(), true));
            // The payments below use this cashing type.
            int cashingTypeId = NewFirm.NewCashingType(context);

            // A credit note of 50, a cheque of 100, a payment of 200 of which 50 is refunded, then the cheque returned: 100 owed.
            ClientCreditNoteModel credit = new ClientCreditNoteModel(new ClientTransaction(context) { MatterRef = matter, TransType = SubLedgerTransactionType.Credit, TransMode = SubLedgerTransactionMode.Later });
            credit.Amount = 50m;
            credit.AppliedDetails.Single().AppliedAmount = 50m;
            Assert.Equal(Status.Success, credit.Save());
            foreach (decimal amount in new[] { 100m, 200m })
            {
                ClientPaymentModel payment = NewFirm.NewPayment(context, matter, cashingTypeId, amount);
                payment.PaymentMode = SubLedgerTransactionMode.DirectDeposit;
                // The amount applied is the smaller of the payment and 150: 100 applies 100, while
                // 200 applies 150 and leaves 50 to refund.
                payment.AppliedDetails.Single().AppliedAmount = Math.Min(amount, 150m);
                // Warnings are not validated, so only errors can fail the save.
                payment.ValidationManager.ValidateWarnings = false;
                Assert.Equal(Status.Success, payment.Save());
            }
            ClientRefundModel refund = new ClientRefundModel(new ClientTransaction(context) { TransType = SubLedgerTransactionType.Refund });
            refund.MatterId = matter.Id;
            refund.PaymentDate = DateTime.Today;
            // The refund is drawn on the first bank returned.
            refund.SelectedBank = BTGL.GetBanks(context).First().Key;
            refund.Amount = 50m;
            // 300 − 50 − 100 − 150 = 0 owed after the payments; the refund returns the 50 left
            // over.
            refund.AppliedDetails.Single().AppliedAmount = 50m;
            Assert.Equal(Status.Success, refund.Save());
            NSFCheckModel nsf = new NSFCheckModel(new ClientTransaction(context) { MatterRef = matter, TransType = SubLedgerTransactionType.NSF });
            // The returned cheque is the payment of 100, so the balance goes back up to 100.
            nsf.SelectedGLDepotCheck = nsf.Payments.Single(x => x.Amount == 100m);
            Assert.Equal(Status.Success, nsf.Save());
            // 0 + 100 from the returned cheque = 100 receivable.
            Assert.Equal(100m, BTFinancial.ComputeReceivable(matter));

            // The range runs to today, since this matter's work and invoice are dated today.
            DateRange toToday = new DateRange(Year.Start, DateTime.Today);
            // The summary's CAR must equal the receivable of 100, after the credit note, payments,
            // refund and returned cheque.
            Assert.Equal(100m, Assert.Single((List<RpARMatterSummary>)new ARMatterSummaryReport(context) { Dates = toToday, MatterIds = new[] { matter.Id } }.FetchData()).CAR);
            var aging = (RpTecMatterAging)new TecAgingReport(context, toToday) { MatterIds = new[] { matter.Id } }.FetchData();
            Assert.Equal(100m, Assert.Single(aging.AgingItems).CAR);
        }

        [Fact]
        public void ATemplateDroppedOnTheTemplateScreenOpensBesideTheGroupEntryOfItsReport()
        {
            Context context = m_firm.Context;
            string folder = JCPathHelper.GetJcSrvPathFromContext(context, JCPathHelper.c_ReportModele);

            // The template screen's drop of 0201-Bilan.mrt: the file copied into the report folder, its
            // template, then the group entry of its report, which has no file name.
            const string fileName = "0201-Bilan.mrt";
            // The dropped file is a copy of the default template under the new name.
            File.Copy(Path.Combine(folder, BaseReport.c_DefaultMRT), Path.Combine(folder, fileName));
            // Two template rows share one SystemId: the dropped file's row, then the group row
            // with no file name.
            foreach (string file in new[] { fileName, null })
            {
                // int.Parse("0201") gives 201, the system id of both rows.
                var template = new ReportTemplate(context) { Filename = file, LibraryName = "", Version = new Version(1, 0), SystemId = int.Parse(fileName.Substring(0, 4)) };
                template.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("report_template_name", fileName, Thread.CurrentThread.CurrentUICulture, context);
                Assert.Equal(Status.Success, template.Save());
            }

            // Opened from the list as ExecuteOpenItem opens it: the builder takes the dropped file.
            IReportBuilder builder = BTBuilder.NewInstance(201, context);
            string dropped = Path.Combine(folder, fileName);
            Assert.Contains(dropped, builder.AvailableTemplateFiles, StringComparer.OrdinalIgnoreCase);
            builder.TemplateFileName = dropped;
            Assert.Equal(dropped, builder.TemplateFileName);

            // The group row opened as ExecuteOpenItem opens it: its path, the folder itself, is no file of the
            // builder, which keeps its own template, the dropped one; the web viewer's answer serializes and lists it.
            ReportTemplate group = builder.AvailableTemplates.Single(x => x.Filename == null);
            IReportBuilder opened = BTBuilder.NewInstance(group.SystemId, context);
            // The folder path standing for the group row is not among the builder's files.
            Assert.DoesNotContain(folder, opened.AvailableTemplateFiles, StringComparer.OrdinalIgnoreCase);
            // A builder opened from the group row keeps the dropped file as its template.
            Assert.Equal(dropped, opened.TemplateFileName);
            JObject answer = JObject.Parse(JsonConvert.SerializeObject(new ReportingFacade().TemplateAsJson(group.SystemId, context)));
            // The serialized answer lists a single template whose ReportFileName is "Bilan".
            Assert.Equal("Bilan", (string)Assert.Single(answer["Templates"])["ReportFileName"]);
        }
    }
}
