/*
 * Exercises the supplier side of the sub-ledger on one firm database, which xUnit's class fixture
 * shares among every test of the class. SaveSupplierMatter prepares the firm the first time and
 * runs the matter wizard to give each test a fresh supplier matter. Expense builds expense lines.
 * Reread reloads a saved transaction and asserts that its general ledger entry is non-zero and
 * balanced. The tests drive the purchase, credit, payment, cheque, address and tax rebate models
 * as their screens would, then compare totals, balances, numbers and dates after saving and
 * reloading.
 */
using System;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// The supplier jobs of a new firm (initialised as the program does an empty database: its
    /// office, the number rules given to it) through the screens' models: the supplier matter and
    /// its card and invoice address, purchases, a credit, a payment and cheques, the tax rebate.
    /// </summary>
    public class SupplierJobTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public SupplierJobTests(DatabaseFixture db)
        {
            m_db = db;
        }

        /// <summary>
        /// A supplier matter made by the matter wizard (the supplier, its card, the responsible),
        /// on a new firm database; the card shows the number its save gives.
        /// </summary>
        private Matter SaveSupplierMatter()
        {
            // A new storage on the fixture's database, opened with Initialize. Every object in the
            // test saves through the Context built on it.
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage };
            // The class fixture shares one database across tests, so the firm is set up only when
            // no default office exists yet. A later test does not initialise it a second time.
            if (BTInfoBureau.GetDefaultInfoBureau(context) == null)
                Assert.True(BTMisc.InititaliseEmptyDB(context, out string error, null, "JCDb"), error);
            // The lawyer and the supplier are saved first so that their ids exist when the wizard
            // and its reference persons refer to them.
            PhysicalActor lawyer = new PhysicalActor(context) { FirstName = "Luc", LastName = "Gagnon" };
            MoralActor supplier = new MoralActor(context) { Name = "Papeterie Laval inc." };
            Assert.Equal(Status.Success, lawyer.Save());
            Assert.Equal(Status.Success, supplier.Save());

            // The wizard is opened for the supplier type on the saved supplier. The first
            // ExecuteNext leaves the type step with that type chosen.
            MatterWizardModel wizard = new MatterWizardModel(context, MatterTypeSystemIds.Supplier, supplier.Id);
            wizard.NewMatterType = BTMatter.GetMatterTypeFromSystemId(MatterTypeSystemIds.Supplier, context);
            Assert.True(wizard.ExecuteNext());
            // Every reference person the wizard left without an actor (id 0) is given the lawyer
            // before the next step runs.
            foreach (IntervenorCollectionItemModel person in wizard.MatterModel.ReferencePersonCollectionModel.Where(x => x.ActorId == 0))
                person.ActorId = lawyer.Id;
            Assert.True(wizard.ExecuteNext());
            // The supplier card inside the matter model. The GST and PST tax group is chosen on it
            // before the final step saves the matter.
            SupplierModel card = ((SupplierMatterModel)wizard.MatterModel).SupplierModel.Model;
            card.TaxGroupClassificationSelected = card.TaxGroupClassificationAvailable.First(x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes);
            // The number shown on the card before the last step is kept. It must equal the saved
            // supplier's number afterwards, so the card shows the number that the save stores.
            string number = card.Number;
            Assert.NotEmpty(number);
            Assert.True(wizard.ExecuteNext(), wizard.GetErrorMsg());
            Assert.Equal(number, BTActor.GetSupplierBO(supplier).Number);
            // The matter is reloaded by id through MatterCreator, so each test works on the stored
            // matter rather than on the wizard's object.
            return Singleton<MatterCreator>.Instance.Create(wizard.MatterModel.GetMatter().Id, context);
        }

        /// <summary>
        /// Reloads a transaction by id through SubLedgerTransactionCreator and casts it to
        /// SupplierTransaction, so it fits only supplier transactions. Every caller thereby also
        /// asserts that the reloaded ledger entry is non-zero and that its debits equal its
        /// credits.
        /// </summary>
        private static SupplierTransaction Reread(SubLedgerTransaction transaction)
        {
            SupplierTransaction read = (SupplierTransaction)Singleton<SubLedgerTransactionCreator>.Instance.Create(transaction.Id, transaction.Context);
            Assert.NotEqual(0m, read.GLTransactionRef.TotalDebit);
            Assert.Equal(read.GLTransactionRef.TotalDebit, read.GLTransactionRef.TotalCredit);
            return read;
        }

        private static PostingCollectionItemModel Expense(Matter matter, decimal debit, decimal credit = 0m)
        {
            // One line on expense account 5110 in the matter's office. The amount is debit minus
            // credit, so Expense(matter, 0m, 100m) gives AsDebit -100, the form that a credit or
            // return line takes.
            return new PostingCollectionItemModel(new GLPosting(matter.Context) { AccountId = BTGL.GetAccount("5110", matter.Context).Id, InfoBureauId = matter.InfoBureauId }) { AsDebit = debit - credit };
        }

        [Fact]
        public void TheSuppliersInvoiceAddressIsKeptWhenTheMatterIsReopened()
        {
            Matter matter = SaveSupplierMatter();
            Intervenor supplier = matter.Intervenors.First(x => x.HasRole(IntervenorRoleSystemIds.Supplier));
            // The supplier actor gets one address, saved before the invoice address list is built,
            // so the list can refer to the address's id.
            supplier.Actor.Addresses.Add(new NorthAmericanAddress(supplier.Actor, matter.Context) { CivicAddress = "12 rue Principale", City = "Laval", Rank = 1 });
            Assert.Equal(Status.Success, supplier.Actor.Save());

            // The supplier, as the invoice address list of the matter's parameters offers it, billed at its address.
            MatterInvoiceAddressCollectionModel addresses = new MatterInvoiceAddressCollectionModel(matter, matter.Context, ((MatterParameterBaseMetaData)matter.MatterParameterMetaData.MetaDataObject).InvoiceAddresses);
            Assert.Contains(addresses.AvailableIntervenors, x => x.Id == supplier.Id);
            // The supplier is billed at its only address, and IsValid must accept the entry before
            // the matter is saved.
            addresses.Add(new MatterInvoiceAddressCollectionItemModel(matter.Context, new MatterInvoiceAddress { IntervenorId = supplier.Id }) { AddressId = supplier.Actor.Addresses.Single().Id });
            Assert.True(addresses.IsValid());
            Assert.Equal(Status.Success, matter.Save());

            // The matter is reloaded and a new list is built from its parameters. It must hold
            // exactly one invoice address, still the supplier's.
            Matter read = Singleton<MatterCreator>.Instance.Create(matter.Id, matter.Context);
            addresses = new MatterInvoiceAddressCollectionModel(read, read.Context, ((MatterParameterBaseMetaData)read.MatterParameterMetaData.MetaDataObject).InvoiceAddresses);
            Assert.Equal(supplier.Id, Assert.Single(addresses).IntervenorId);
        }

        [Fact]
        public void APurchasePaidByChequeIsBalancedAndItsChequeTakesTheBanksNextNumber()
        {
            Matter matter = SaveSupplierMatter();

            // Built with both flags true, the purchase has a SelectedBank. That bank account's
            // next cheque number is set to 0458 and saved before any cheque is drawn.
            SupplierPurchaseModel purchase = new SupplierPurchaseModel(BTLedgerSupplier.CreatePurchaseTransaction(matter, true), true) { InvoiceNumber = "FAC-881" };
            GLAccountModel bank = new GLAccountModel(Singleton<GLAccountCreator>.Instance.Create(purchase.SelectedBank, matter.Context)) { BankNextCheckNumber = "0458" };
            Assert.Equal(Status.Success, bank.Save());
            purchase.Postings.Add(Expense(matter, 200m));
            // The 200 expense alone must produce GST and QST amounts on the purchase.
            Assert.NotEqual(0m, purchase.TPSTaxAmount.Value + purchase.TVQTaxAmount.Value);
            Assert.Equal(Status.Success, purchase.Save());
            // The reloaded balance of this purchase is 0, so nothing is left owing on it.
            Assert.Equal(0m, Reread(purchase.GetSubLedgerTransaction()).Balance);

            // The screen's check command: the purchase saved with its cheque, then the cheque.
            SubLedgerTransaction paid = purchase.GetSubLedgerTransaction();
            // GetCheck's return value is not used. After the save, the cheque info stored in the
            // transaction's metadata is handed to CheckModel.
            purchase.GetCheck();
            Assert.Equal(Status.Success, purchase.Save());
            CheckModel cheque = new CheckModel(paid, paid.MetaDataCollection.GetMetaData<CheckInfo>(), matter.Context);
            // The cheque takes the bank's next number and the full taxed total of the purchase.
            Assert.Equal("0458", cheque.Number);
            Assert.Equal(purchase.TotalWithTax, cheque.Amount);
            Assert.Equal(Status.Success, cheque.Save());
            SupplierTransaction read = Reread(paid);
            Assert.Equal("0458", read.Check.Number);
            // The number appears on the cheque and at the end of the ledger entry's description.
            // The bank's next number moves on by one, from 0458 to 0459, and keeps its leading
            // zero.
            Assert.EndsWith(": 0458", read.GLTransactionRef.Description);
            Assert.Equal("0459", new GLAccountModel(Singleton<GLAccountCreator>.Instance.Create(purchase.SelectedBank, matter.Context)).BankNextCheckNumber);
        }

        [Fact]
        public void APaymentAppliedToAPurchaseAndACreditSettlesBoth()
        {
            Matter matter = SaveSupplierMatter();
            // This purchase is built with false and stays owing: its reloaded balance is its full
            // taxed total.
            SupplierPurchaseModel purchase = new SupplierPurchaseModel(BTLedgerSupplier.CreatePurchaseTransaction(matter), false) { InvoiceNumber = "FAC-882" };
            purchase.Postings.Add(Expense(matter, 500m));
            Assert.Equal(Status.Success, purchase.Save());
            Assert.Equal(purchase.TotalWithTax, Reread(purchase.GetSubLedgerTransaction()).Balance);
            SupplierCreditModel credit = new SupplierCreditModel(BTLedgerSupplier.CreateCreditTransaction(matter, false), false) { InvoiceNumber = "CR-12" };
            // A credit line of 100 (AsDebit -100). The credit's stored balance is the negative of
            // its taxed total.
            credit.Postings.Add(Expense(matter, 0m, 100m));
            Assert.Equal(Status.Success, credit.Save());
            Assert.Equal(-credit.TotalWithTax, Reread((SubLedgerTransaction)credit.GetData()).Balance);
            // The payables detail aging of the matter lists the purchase and the credit still open.
            var aging = (RpDetailAging)new APAgingDetailReport(matter.Context) { Dates = new DateRange(DateTime.Today, DateTime.Today), MatterIds = new[] { matter.Id } }.FetchData();
            Assert.Equal(new[] { purchase.GetSubLedgerTransaction().Id, ((SubLedgerTransaction)credit.GetData()).Id }.OrderBy(x => x),
                aging.AgingItems.Cast<RpTransAgingItem>().Select(x => x.TransId).OrderBy(x => x));

            SupplierPaymentModel payment = new SupplierPaymentModel(BTLedgerSupplier.CreatePaymentTransaction(matter)) { PaymentMode = SubLedgerTransactionMode.Check };
            // The payment covers the purchase less the credit, and both open transactions are
            // offered as applied details. AutoApply spreads the amount so that the payment, the
            // purchase and the credit all end fully settled.
            payment.Amount = purchase.TotalWithTax - credit.TotalWithTax;
            Assert.Equal(2, payment.AppliedDetails.Count);
            payment.AutoApply();
            Assert.Equal(Status.Success, payment.Save());
            Assert.Equal(0m, Reread(payment.GetTransaction()).Balance);
            Assert.True(Reread(purchase.GetSubLedgerTransaction()).IsPaid);
            Assert.True(Reread((SubLedgerTransaction)credit.GetData()).IsPaid);
        }

        [Fact]
        public void APurchaseLineCorrectedCountsOnlyItsNewAmount()
        {
            Matter matter = SaveSupplierMatter();
            SupplierPurchaseModel purchase = new SupplierPurchaseModel(BTLedgerSupplier.CreatePurchaseTransaction(matter), false) { InvoiceNumber = "FAC-887" };
            // Worked example: lines of 200 and 100 total 300. Turning the first into -50 gives -50
            // + 100 = 50, and clearing it to 0 leaves 100, so the old 200 is never counted.
            PostingCollectionItemModel line = Expense(matter, 200m);
            purchase.Postings.Add(line);
            purchase.Postings.Add(Expense(matter, 100m));

            // The line of 200 becomes a return of 50, then is cleared.
            line.AsDebit = -50m;
            Assert.Equal(50m, purchase.TotalBeforeTax);
            line.AsDebit = 0m;
            Assert.Equal(100m, purchase.TotalBeforeTax);
        }

        [Fact]
        public void APurchaseWithAUsedInvoiceNumberIsHeldWithItsMessage()
        {
            Matter matter = SaveSupplierMatter();
            SupplierPurchaseModel first = new SupplierPurchaseModel(BTLedgerSupplier.CreatePurchaseTransaction(matter), false) { InvoiceNumber = "FAC-884" };
            first.Postings.Add(Expense(matter, 100m));
            Assert.Equal(Status.Success, first.Save());

            // The screen asks before it saves what the model warns of.
            SupplierPurchaseModel again = new SupplierPurchaseModel(BTLedgerSupplier.CreatePurchaseTransaction(matter), false) { InvoiceNumber = "FAC-884" };
            again.Postings.Add(Expense(matter, 100m));
            // IsValid's result is ignored. Only the messages at the warning level are read, and
            // the reused supplier invoice number shows there.
            again.IsValid();
            Assert.Contains(ModelStrings.TxtSupplierInvoiceNumberIsUsed, again.GetErrorMsg(ValidationManager.c_WarningErrorLevel));

            // A purchase built with both flags true but whose bank is cleared to 0 fails to save
            // with the no-main-account message.
            SupplierPurchaseModel noBank = new SupplierPurchaseModel(BTLedgerSupplier.CreatePurchaseTransaction(matter, true), true) { InvoiceNumber = "FAC-885", SelectedBank = 0 };
            noBank.Postings.Add(Expense(matter, 100m));
            Assert.Equal(Status.Error, noBank.Save());
            Assert.Contains(CoreStrings.ErrTransactionNoMainAccountRef, noBank.GetErrorMsg());
        }

        [Fact]
        public void TheTaxRebateEmptiesTheTaxAccountsIntoTheRefundAccount()
        {
            Matter matter = SaveSupplierMatter();
            // A taxed purchase of 1000 puts tax paid into the tax accounts before the rebate runs.
            SupplierPurchaseModel purchase = new SupplierPurchaseModel(BTLedgerSupplier.CreatePurchaseTransaction(matter), false) { InvoiceNumber = "FAC-886" };
            purchase.Postings.Add(Expense(matter, 1000m));
            Assert.Equal(Status.Success, purchase.Save());

            // The wizard's steps as its screen runs them: the parameters, the report of the period
            // (which gives the wizard the balances of the tax accounts), the entry.
            DateRange period = new DateRange(DateTime.Today.AddMonths(-1), DateTime.Today);
            TaxRebateWizardModel wizard = new TaxRebateWizardModel(matter.Context);
            wizard.ParametersData.StartDateCoveringPeriod = period.Start.Value;
            wizard.ParametersData.EndDateCoveringPeriod = period.End.Value;
            wizard.ParametersData.GLAccountTaxRefund = BTGL.GetAccount("1125", matter.Context);
            wizard.ParametersData.SupplierMatterId = matter.Id;
            Assert.True(wizard.ExecuteNext(), wizard.GetErrorMsg());
            TpsTvqReport report = new TpsTvqReport(matter.Context, period);
            report.FetchData();
            // Other tests of the class write purchases to the same database, so the period's
            // balances can exceed this purchase's 50 of GST and 99.75 of QST. Only a lower bound
            // is checked.
            Assert.True(report.TPSPaidBalance >= 50m && report.TVQPaidBalance >= 99.75m);
            wizard.TPSPaidBalance = report.TPSPaidBalance;
            wizard.TPSReceivableBalance = report.TPSReceivedBalance;
            wizard.TVQPaidBalance = report.TVQPaidBalance;
            wizard.TVQReceivableBalance = report.TVQReceivedBalance;
            Assert.True(wizard.ExecuteNext());
            Assert.True(wizard.ExecuteNext(), wizard.GetErrorMsg());

            // After the entry, both paid tax accounts stand at 0 for the period, and the refund
            // account's debit equals what they held.
            Assert.Equal(0m, wizard.TPSTax.PaidGLAccount.GetBalance(period));
            Assert.Equal(0m, wizard.TVQTax.PaidGLAccount.GetBalance(period));
            Assert.Equal(report.TPSPaidBalance + report.TVQPaidBalance, wizard.ParametersData.GLAccountTaxRefund.GetBalance(period, GLBalanceKind.Debit));
        }

        [Fact]
        public void APurchaseTaxesTheLinesAddedAndARedatedPurchaseMovesItsEntry()
        {
            Matter matter = SaveSupplierMatter();
            SupplierPurchaseModel purchase = new SupplierPurchaseModel(BTLedgerSupplier.CreatePurchaseTransaction(matter), false) { InvoiceNumber = "FAC-889" };
            purchase.Postings.Add(Expense(matter, 200m));
            // The screen shows the taxes of the first line before the second is added.
            Assert.Equal(229.95m, purchase.TotalWithTax);
            purchase.Postings.Add(Expense(matter, 200m));
            Assert.Equal(459.90m, purchase.TotalWithTax);
            Assert.Equal(Status.Success, purchase.Save());

            // The saved purchase is reloaded and edited. Moving its date to yesterday must move
            // the date of its ledger entry too.
            SupplierPurchaseModel edited = new SupplierPurchaseModel(Reread(purchase.GetSubLedgerTransaction()), false);
            edited.TransDate = DateTime.Today.AddDays(-1);
            Assert.Equal(Status.Success, edited.Save());
            SupplierTransaction read = Reread(edited.GetSubLedgerTransaction());
            Assert.Equal(new DateTime?[] { DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1) }, new[] { read.TransDate, read.GLTransactionRef.TransDate });
        }

        [Fact]
        public void ACreditIsTaxedOnTheLinesLeftAndARedatedCreditMovesItsEntry()
        {
            Matter matter = SaveSupplierMatter();
            SupplierCreditModel credit = new SupplierCreditModel(BTLedgerSupplier.CreateCreditTransaction(matter, false), false) { InvoiceNumber = "CR-14" };
            // Two credit lines of 200 make 459.90 with tax. Removing one leaves 200 plus 29.95 of
            // tax, stored as a balance of -229.95 with taxes of -29.95.
            PostingCollectionItemModel removed = Expense(matter, 0m, 200m);
            credit.Postings.Add(Expense(matter, 0m, 200m));
            credit.Postings.Add(removed);
            Assert.Equal(459.90m, credit.TotalWithTax);
            credit.Postings.Remove(removed);
            Assert.Equal(Status.Success, credit.Save());
            SupplierTransaction read = Reread((SubLedgerTransaction)credit.GetData());
            Assert.Equal(-229.95m, read.Balance);
            Assert.Equal(-29.95m, read.Taxes.Taxes.Sum(x => x.ComputedTax));

            // Redating the reloaded credit must move its ledger entry's date as well.
            SupplierCreditModel edited = new SupplierCreditModel(read, false);
            edited.TransDate = DateTime.Today.AddDays(-1);
            Assert.Equal(Status.Success, edited.Save());
            read = Reread(read);
            Assert.Equal(new DateTime?[] { DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1) }, new[] { read.TransDate, read.GLTransactionRef.TransDate });
        }
    }
}
