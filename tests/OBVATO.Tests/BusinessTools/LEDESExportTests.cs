/*
 * Exports invoices as LEDES 1998B through a LEDES1998BFileCreator set up by hand and reads the
 * result back line by line. Each export test builds a matter, activities and a client invoice on
 * the fixture's database and sets the creator's tracker. It then compares the header and the
 * pipe-separated fields of each line with the expected text, so a change in field order,
 * formatting or totals shows up here. The last test instead checks that closing the code mapping
 * screen leaves the mapping's items unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.BusinessTools
{
    /// <summary>
    /// An invoice of the firm database exported as a LEDES 1998B file. The LEDES licence stays in
    /// force: without it BTLEDES writes nothing; behind it the test takes the writer that
    /// BTLEDES.DoCreateLEDESFile hands the "Serengeti" tracker (its trackers and code mapping).
    /// </summary>
    public class LEDESExportTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public LEDESExportTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void InvoiceIsWrittenAsLEDES1998BWithOneLinePerEntry()
        {
            // The storage is opened without setting up a firm, and the test saves the objects it
            // needs itself.
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage };

            Matter matter = new Matter(context) { Number = "2024-0201", Description = "Litige commercial" };
            Assert.Equal(Status.Success, matter.Save());
            PhysicalActor lawyer = new PhysicalActor(context) { FirstName = "Luc", LastName = "Gagnon", Initials = "LG" };
            Assert.Equal(Status.Success, lawyer.Save());
            // Drafting is a billable fee code and copies a billable outlay. The one flagged as an
            // outlay comes out as an E line, the other as an F line.
            ActivityDefinition drafting = new ActivityDefinition(context) { Code = "REDAC", IsFacturable = true, IsActive = true };
            Assert.Equal(Status.Success, drafting.Save());
            ActivityDefinition copies = new ActivityDefinition(context) { Code = "PHOTO", IsFacturable = true, IsOutlay = true, IsActive = true };
            Assert.Equal(Status.Success, copies.Save());

            // The firm's codes mapped to the client's task and expense codes.
            ActivityCode taskCode = new ActivityCode(context) { Code = "L110" };
            Assert.Equal(Status.Success, taskCode.Save());
            ActivityCode expenseCode = new ActivityCode(context) { Code = "E101" };
            Assert.Equal(Status.Success, expenseCode.Save());
            // A LEDES mapping sends drafting to task code L110 and copies to expense code E101. In
            // the file, L110 fills the task code of the fee line and E101 the expense code of the
            // outlay line.
            ActivityCodeMapping mapping = new ActivityCodeMapping(context) { Name = "UTBMS", RelationType = ActivityCodeMappingType.LEDES };
            mapping.Items.Add(new ActivityCodeMappingItem(context) { ActivityCodeMapping = mapping, ActivityDefinition = drafting, TargetCode = taskCode });
            mapping.Items.Add(new ActivityCodeMappingItem(context) { ActivityCodeMapping = mapping, ActivityDefinition = copies, TargetCode = expenseCode });
            Assert.Equal(Status.Success, mapping.Save());

            Activity fee = new Activity(context)
            {
                Matter = matter,
                Definition = drafting,
                Description = "Rédaction | requête",
                StartTime = new DateTime(2024, 3, 4, 9, 0, 0),
            };
            // Worked example: 1.5 hours at 200 gives 300.00, and the outlay of 120 copies at 0.25
            // gives 30.00.
            fee.TimeEntries.Add(new ActivityTime(context) { ActorId = lawyer.Id, ElapsedTime = 1.5m, FeeRate = 200m });
            Assert.Equal(Status.Success, fee.Save());
            Activity outlay = new Activity(context)
            {
                Matter = matter,
                Definition = copies,
                Description = "Photocopies",
                StartTime = new DateTime(2024, 3, 5, 14, 0, 0),
                Quantity = 120m,
                UnitPrice = 0.25m,
            };
            Assert.Equal(Status.Success, outlay.Save());

            ClientTransaction invoice = new ClientTransaction(context)
            {
                TransType = SubLedgerTransactionType.Invoice,
                MatterId = matter.Id,
                TransDate = new DateTime(2024, 3, 31),
                Number = "F-1001",
                Description = "Services professionnels",
            };
            // The invoice carries amounts of 300 and 30 with no taxes, and the file's invoice
            // total is their sum, 330.00.
            invoice.SetFees(300m, 30m, null);
            invoice.InvoicedActivities.Add(fee);
            invoice.InvoicedActivities.Add(outlay);
            Assert.Equal(Status.Success, invoice.Save());

            // The invoice is reloaded through SubLedgerTransactionCreator, and both exports work
            // from that copy.
            ClientTransaction read = Assert.IsType<ClientTransaction>(Singleton<SubLedgerTransactionCreator>.Instance.Create(invoice.Id, context));

            // No LEDES licence: the program writes no file for the invoice.
            string name = Path.Combine(Path.GetTempPath(), m_db.DatabaseName + ".pdf");
            BTLEDES.CreateLEDESFile(read, name);
            Assert.False(File.Exists(Path.ChangeExtension(name, BTLEDES.c_LEDES98BFileExtension)));

            ILedesFileCreator creator = new LEDES1998BFileCreator();
            // The tracked values appear in the file as CLIENT_ID (ACME), CLIENT_MATTER_ID (CL-77)
            // and LAW_FIRM_ID (FIRM-1).
            creator.MatterTracker = new LEDESParamsMetaData { Tracker = "Serengeti", GenerateFile = true, TrackedClientID = "ACME", TrackedID = "CL-77", TrackedOfficeID = "FIRM-1" };
            creator.OfficeTracker = new LEDESBureauMetaData();
            creator.Mapping = Singleton<ActivityCodeMappingCreator>.Instance.Create(mapping.Id, context);
            Assert.Equal(BTLEDES.c_LEDES98BFileExtension, creator.GetFileExtension());

            // The returned stream is read without rewinding, so it must come back positioned at
            // its start.
            Stream stream = creator.ExportInvoice(new MemoryStream(), read);
            Assert.NotNull(stream);
            // The reader decodes with the encoding BTLEDES gives this tracker, and the lines are
            // split on CRLF with empty entries dropped.
            string[] lines = new StreamReader(stream, BTLEDES.GetLEDES1998EncodingType("Serengeti")).ReadToEnd()
                .Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            // Four lines: the format line, the field header, then one line for each invoiced
            // activity, each closed by [].
            Assert.Equal(4, lines.Length);
            Assert.Equal("LEDES1998B[]", lines[0]);
            Assert.Equal("INVOICE_DATE|INVOICE_NUMBER|CLIENT_ID|LAW_FIRM_MATTER_ID|INVOICE_TOTAL|BILLING_START_DATE|BILLING_END_DATE|"
                + "INVOICE_DESCRIPTION|LINE_ITEM_NUMBER|EXP/FEE/INV_ADJ_TYPE|LINE_ITEM_NUMBER_OF_UNITS|LINE_ITEM_ADJUSTMENT_AMOUNT|"
                + "LINE_ITEM_TOTAL|LINE_ITEM_DATE|LINE_ITEM_TASK_CODE|LINE_ITEM_EXPENSE_CODE|LINE_ITEM_ACTIVITY_CODE|TIMEKEEPER_ID|"
                + "LINE_ITEM_DESCRIPTION|LAW_FIRM_ID|LINE_ITEM_UNIT_COST|TIMEKEEPER_NAME|TIMEKEEPER_CLASSIFICATION|CLIENT_MATTER_ID[]", lines[1]);
            // The invoice fields repeat on each line; its total is the sum of the lines, its period
            // runs from the first entry to the last; a separator inside a value is blanked.
            Assert.Equal("20240331|F-1001|ACME|2024-0201|330.00|20240304|20240305|Services professionnels|1|F|1.5|0.00|300.00|20240304|"
                + "L110|||LG|Rédaction   requête|FIRM-1|200|Gagnon, Luc||CL-77[]", lines[2]);
            // The outlay line leaves the task code and timekeeper fields empty, puts E101 as the
            // expense code, and shows 120 units at 0.25.
            Assert.Equal("20240331|F-1001|ACME|2024-0201|330.00|20240304|20240305|Services professionnels|2|E|120|0.00|30.00|20240305|"
                + "|E101|||Photocopies|FIRM-1|0.25|||CL-77[]", lines[3]);
        }

        [Fact]
        public void TyMetrixTaxesAreExpenseLinesOfTheInvoiceTotalOutsideTheBillingPeriod()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage };

            Matter matter = new Matter(context) { Number = "2024-0301", Description = "Appel" };
            Assert.Equal(Status.Success, matter.Save());
            PhysicalActor lawyer = new PhysicalActor(context) { FirstName = "Luc", LastName = "Gagnon", Initials = "LG" };
            Assert.Equal(Status.Success, lawyer.Save());
            ActivityDefinition pleading = new ActivityDefinition(context) { Code = "PLAID", IsFacturable = true, IsActive = true };
            Assert.Equal(Status.Success, pleading.Save());
            // The only activity is dated 2 April: 2 hours at 150, giving 300 of fees.
            Activity fee = new Activity(context) { Matter = matter, Definition = pleading, Description = "Plaidoirie", StartTime = new DateTime(2024, 4, 2, 9, 0, 0) };
            fee.TimeEntries.Add(new ActivityTime(context) { ActorId = lawyer.Id, ElapsedTime = 2m, FeeRate = 150m });
            Assert.Equal(Status.Success, fee.Save());

            // The taxes are given as computed amounts, 15 of GST and 29.93 of Quebec PST, beside
            // 300 and a second amount of 0.
            TaxDetails gst = new TaxDetails { ComputedTax = 15m };
            gst.SetTax(new Tax(context) { SystemId = OBVATO.Classes.TaxSystemId.GST });
            TaxDetails qst = new TaxDetails { ComputedTax = 29.93m };
            qst.SetTax(new Tax(context) { SystemId = OBVATO.Classes.TaxSystemId.QcPST });
            ClientTransaction invoice = new ClientTransaction(context) { TransType = SubLedgerTransactionType.Invoice, MatterId = matter.Id, TransDate = new DateTime(2024, 4, 30), Number = "F-2001" };
            invoice.SetFees(300m, 0m, new[] { gst, qst });
            invoice.InvoicedActivities.Add(fee);

            // The writer BTLEDES hands the "TyMetrix98B" tracker.
            ILedesFileCreator creator = new LEDES1998BFileCreator { PSTExpenseCode = "E667", PSTExpenseDesc = "TOTAL PST", GSTExpenseCode = "E666", GSTExpenseDesc = "TOTAL GST" };
            creator.MatterTracker = new LEDESParamsMetaData { Tracker = "TyMetrix98B", GenerateFile = true };
            // The invoice is exported as built, without being saved.
            Stream stream = creator.ExportInvoice(new MemoryStream(), invoice);
            Assert.NotNull(stream);
            // Skip(2) drops the format and header lines, and each remaining line is split on the
            // pipe into its fields.
            string[][] lines = new StreamReader(stream, BTLEDES.GetLEDES1998EncodingType("TyMetrix98B")).ReadToEnd()
                .Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Skip(2).Select(x => x.Split('|')).ToArray();

            // Field indexes follow the header: 4 is INVOICE_TOTAL, 6 BILLING_END_DATE, 9 the line
            // type, 12 LINE_ITEM_TOTAL, 15 LINE_ITEM_EXPENSE_CODE and 18 LINE_ITEM_DESCRIPTION.
            // Worked example: 300 + 15 + 29.93 = 344.93 on every line, and the end date stays the
            // fee's 20240402.
            Assert.Equal(3, lines.Length);
            Assert.All(lines, x => Assert.Equal("344.93", x[4]));
            Assert.All(lines, x => Assert.Equal("20240402", x[6]));
            Assert.Equal(new[] { "E", "15.00", "E666", "TOTAL GST" }, new[] { lines[1][9], lines[1][12], lines[1][15], lines[1][18] });
            Assert.Equal(new[] { "E", "29.93", "E667", "TOTAL PST" }, new[] { lines[2][9], lines[2][12], lines[2][15], lines[2][18] });
        }

        [Fact]
        public void ClosingTheMappingScreenAddsNoInputCode()
        {
            // This test uses its own DatabaseFixture, disposed at the end of the using block,
            // rather than the class's.
            using (DatabaseFixture db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                ActivityCodeMapping mapping = new ActivityCodeMapping(context) { Name = "UTBMS", RelationType = ActivityCodeMappingType.LEDES };
                // A screen view over an output code model built on the mapping's items.
                // AttachCollection and DetachCollection open and close the view on that
                // collection.
                var outputs = new OBVATO.Business.UI.OutputActivityCodeCollectionView(new OBVATO.Business.Model.OutputActivityCodeCollectionModel(mapping.Items), context);
                outputs.AttachCollection();
                outputs.AddItemCommand.Execute(null);
                // Adding on the screen gives one output row. The item count taken after that must
                // survive DetachCollection unchanged.
                Assert.Single(outputs.OutputActivityItems);
                int rows = mapping.Items.Count;
                outputs.DetachCollection();
                Assert.Equal(rows, mapping.Items.Count);
            }
        }
    }
}
