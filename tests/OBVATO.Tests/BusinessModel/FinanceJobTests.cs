/*
 * Runs the firm's finance jobs end to end on a database shared by every test of the class.
 * CreateContext opens storage, fills an empty database once, and logs in a fresh user.
 * SaveClientMatter and SaveInvoice then build the client, matter and invoice that most tests start
 * from. Each test drives a screen model (payment, refund, credit note, returned cheque, trust
 * deposit or withdrawal, journal entry) and saves it. It then checks the result by reading the
 * stored transaction back through SubLedgerTransactionCreator, by the matter's receivable, or by
 * the postings on numbered ledger accounts of the data schemas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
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
    /// The finance jobs of a new firm (its chart of accounts, taxes and codes from the data
    /// schemas) through the screens' models: payments and refunds on an invoice, the taxes of a
    /// fee adjustment, credit notes and returned cheques, trust deposits and withdrawals, the
    /// fiscal year and its closed period. The client has its client card, as a matter requires.
    /// </summary>
    public class FinanceJobTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public FinanceJobTests(DatabaseFixture db)
        {
            m_db = db;
        }

        /// <summary>
        /// Every test calls this first, so each one has its own login on the shared database.
        /// </summary>
        private Context CreateContext()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage };
            // The database is shared by the class, so the chart of accounts, taxes and codes are
            // filled in only while no default office exists, which is on the first call.
            if (BTInfoBureau.GetDefaultInfoBureau(context) == null)
                Assert.True(BTMisc.InititaliseEmptyDB(context, out string error, null, "JCDb"), error);
            // Six hex characters of a new GUID keep each test's login code and user name apart
            // from those saved by the class's other tests.
            string code = "ADM" + Guid.NewGuid().ToString("N").Substring(0, 6);
            UserLogin login = new UserLogin(context) { UserCode = code, UserName = code, Password = "s3cret-pass", IsEnabled = true };
            Assert.Equal(Status.Success, login.Save());
            // The login's id and then its profiles are set on the context before any model is
            // built from it.
            context.CurrentLoginId = login.Id;
            context.SetCurrentProfileIds();
            return context;
        }

        /// <summary>
        /// Saves a person, makes and saves its client card, then saves a civil matter whose single
        /// intervenor is that person as client. Later steps read the client back as Intervenors[0].
        /// </summary>
        private static Matter SaveClientMatter(Context context)
        {
            PhysicalActor client = new PhysicalActor(context) { FirstName = "Marie", LastName = "Tremblay" };
            Assert.Equal(Status.Success, client.Save());
            Assert.Equal(Status.Success, BTActor.GetClientBO(client, true).Save());
            // The matter number ends in the client's id, so matters saved by different tests on
            // the shared database get different numbers.
            Matter matter = new Matter(context) { Number = "2024-" + client.Id, Description = "Dossier",
                MatterTypeId = BTClassification.GetClassificationItemBySystemId(MatterTypeSystemIds.Civil, ClassificationSystemIds.MatterTypes, context).Id };
            matter.Intervenors.Add(new Intervenor(context) { ActorId = client.Id,
                RoleId = BTClassification.GetClassification(context, ClassificationSystemIds.IntervenorRole, IntervenorRoleSystemIds.Client).Id });
            Assert.Equal(Status.Success, matter.Save());
            return matter;
        }

        /// <summary>
        /// An invoice made by the invoice wizard of 425 of fees (2.125 h at 200) and the fee
        /// adjustment given, and a cashing type of the office on the first bank account offered.
        /// </summary>
        private static ClientTransaction SaveInvoice(Context context, Matter matter, out int cashingTypeId, decimal adjustFee = 0m)
        {
            PhysicalActor lawyer = new PhysicalActor(context) { FirstName = "Luc", LastName = "Gagnon" };
            Assert.Equal(Status.Success, lawyer.Save());
            Activity activity = new Activity(context) { Matter = matter, Definition = BTActivityDefinition.GetActivityDefinition("RED", context),
                Description = "Rédaction", StartTime = DateTime.Today.AddHours(9), EndTime = DateTime.Today.AddHours(11) };
            // 2.125 h at a rate of 200 gives the 425 of fees that the tests expect on the invoice.
            activity.TimeEntries.Add(new ActivityTime(context) { ActorId = lawyer.Id, ElapsedTime = 2.125m, FeeRate = 200m });
            Assert.Equal(Status.Success, activity.Save());
            // The wizard bills the one matter, with that matter as its main one.
            ClientInvoiceWizardModel wizard = new ClientInvoiceWizardModel(context, new[] { matter.Id }, matter.Id) { InvoicedActivities = new List<Activity> { activity } };
            // A negative value lowers the fees; the default 0 leaves them at 425.
            wizard.AdjustementData.AdjustFee = adjustFee;
            // The summary step builds CreatedInvoice, which is only saved on the next line.
            Assert.True(wizard.ExecuteStepSummary());
            // The save runs through the storage's Transaction call and must report Success.
            Assert.Equal(Status.Success, context.Storage.Transaction(() => wizard.CreatedInvoice.Save(), true));

            // The cashing type is made after the invoice and handed back for the payments that the
            // tests record.
            cashingTypeId = NewFirm.NewCashingType(context);
            return wizard.CreatedInvoice;
        }

        /// <summary>
        /// Sets the GST and PST tax group on the client card of the matter's first intervenor, so
        /// the invoices saved afterward are taxed.
        /// </summary>
        private static void SetGSTPST(Matter matter)
        {
            ClientBO card = BTActor.GetClientBO(matter.Intervenors[0].ActorId, matter.Context);
            card.TaxGroupClassificationItemId = BTClassification.GetClassification(matter.Context, ClassificationSystemIds.TaxGroupTypes, TaxGroupTypeId.GSTPSTTaxes).Id;
            Assert.Equal(Status.Success, card.Save());
        }

        /// <summary>
        /// A nonzero debit total equal to the credit total: a balanced entry that is not empty.
        /// </summary>
        private static void AssertBalanced(GLTransaction entry)
        {
            Assert.NotEqual(0m, entry.TotalDebit);
            Assert.Equal(entry.TotalDebit, entry.TotalCredit);
        }

        [Fact]
        public void APaymentAppliedToTheWholeInvoicePaysIt()
        {
            Context context = CreateContext();
            Matter matter = SaveClientMatter(context);
            ClientTransaction invoice = SaveInvoice(context, matter, out int cashingTypeId);
            // With no payment yet, the receivable equals the invoice's 425 of fees.
            Assert.Equal(425m, BTFinancial.ComputeReceivable(matter));
            // The receivables reports read the credit limit of the client card.
            DateRange today = new DateRange(DateTime.Today, DateTime.Today);
            Assert.Equal(425m, Assert.Single(((RpARMatterAging)new ARAgingReport(context) { Dates = today, MatterIds = new[] { matter.Id } }.FetchData()).AgingItems).AgingTotal);
            Assert.Equal(425m, Assert.Single((List<RpARMatterSummary>)new ARMatterSummaryReport(context) { Dates = today, MatterIds = new[] { matter.Id } }.FetchData()).CAR);

            ClientPaymentModel payment = NewFirm.NewPayment(context, matter, cashingTypeId, 425m);
            // The new payment offers a single line to apply, and it points at the invoice.
            Assert.Equal(invoice.Id, Assert.Single(payment.AppliedDetails).AppliedToId);
            payment.AppliedDetails.Single().AppliedAmount = 425m;
            Assert.Equal(Status.Success, payment.Save());

            // Rebuilds the invoice from its stored id, so the balance is read after the payment
            // was saved.
            SubLedgerTransaction paid = Singleton<SubLedgerTransactionCreator>.Instance.Create(invoice.Id, context);
            Assert.Equal(0m, paid.Balance);
            Assert.True(paid.IsPaid);
            // The payment's own balance is 0 too, since it was applied whole.
            Assert.Equal(0m, Singleton<SubLedgerTransactionCreator>.Instance.Create(payment.Id, context).Balance);
            Assert.Equal(0m, BTFinancial.ComputeReceivable(matter));
            // The payment's ledger entry is read through the sub-ledger transaction that the model
            // holds.
            AssertBalanced(((SubLedgerTransaction)payment.GetData()).GLTransactionRef);
        }

        [Fact]
        public void TheNextInvoiceNumberRaisedOnTheOfficeIsKeptAndGiven()
        {
            Context context = CreateContext();
            PhysicalActor client = NewFirm.NewPerson(context, "Marie", "Roy");
            Assert.Equal(Status.Success, BTActor.GetClientBO(client, true).Save());
            Matter matter = NewFirm.NewMatter(context, client, NewFirm.NewPerson(context, "Luc", "Gagnon"));
            // Once saved, the invoice has a real number and not the temporary text.
            Assert.NotEqual(CoreStrings.TxtInvoiceTempNo, SaveInvoice(context, matter, out int cashingTypeId).Number);

            // The office's card, after its invoices have taken numbers: the next one is raised.
            InfoSuccursaleModel office = new InfoSuccursaleModel(BTInfoBureau.GetDefaultInfoBureau(context));
            // Raising the sequence by 10 gives a number that no invoice has yet taken.
            int next = office.InvoiceSequence + 10;
            office.InvoiceSequence = next;
            Assert.Equal(Status.Success, office.Save());
            // The saved office card reports the number that was set.
            Assert.Equal(next, office.InvoiceSequence);
            // The next invoice takes that sequence as a five-digit, zero-padded number; for a
            // sequence of 12 it would be "00012".
            Assert.Equal(next.ToString("00000"), SaveInvoice(context, matter, out cashingTypeId).Number);
        }

        [Fact]
        public void WhatAPaymentLeavesOverIsRefunded()
        {
            Context context = CreateContext();
            Matter matter = SaveClientMatter(context);
            ClientTransaction invoice = SaveInvoice(context, matter, out int cashingTypeId);
            // 500 is received but only 425 is owed, so 75 is left on the payment.
            ClientPaymentModel payment = NewFirm.NewPayment(context, matter, cashingTypeId, 500m);
            payment.AppliedDetails.Single().AppliedAmount = 425m;
            // Applying less than the amount is a warning the user accepts.
            payment.ValidationManager.ValidateWarnings = false;
            Assert.Equal(Status.Success, payment.Save());
            Assert.True(Singleton<SubLedgerTransactionCreator>.Instance.Create(invoice.Id, context).IsPaid);
            // 425 owed less 500 received leaves the matter at -75.
            Assert.Equal(-75m, BTFinancial.ComputeReceivable(matter));

            ClientRefundModel refund = new ClientRefundModel(new ClientTransaction(context) { TransType = SubLedgerTransactionType.Refund });
            refund.MatterId = matter.Id;
            refund.PaymentDate = DateTime.Today;
            // The refund is paid from the first bank that BTGL offers.
            refund.SelectedBank = BTGL.GetBanks(context).First().Key;
            refund.Amount = 75m;
            // The refund is applied to what the payment left over.
            refund.AppliedDetails.Single().AppliedAmount = 75m;
            Assert.Equal(Status.Success, refund.Save());
            // After the refund, nothing is left on the payment, and the matter's receivable is
            // back to 0.
            Assert.Equal(0m, Singleton<SubLedgerTransactionCreator>.Instance.Create(payment.Id, context).Balance);
            Assert.Equal(0m, BTFinancial.ComputeReceivable(matter));
            AssertBalanced(((SubLedgerTransaction)refund.GetData()).GLTransactionRef);
        }

        [Fact]
        public void TwoNewCashingTypesOfOneNameAreRefused()
        {
            Context context = CreateContext();
            // The collection is loaded first, so the two new items are checked against the stored
            // cashing types as well as each other.
            CashingTypeCollectionModel types = new CashingTypeCollectionModel(context);
            types.Load();
            foreach (string name in new[] { "Virement", "virement" })
                types.Items.Add(new CashingTypeCollectionItemModel(context) { AccountId = BTGL.GetBanks(context).First().Key,
                    Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_item_value", new Dictionary<string, string> { { "fr", name }, { "en", name } }, context) });
            // The two names differ only by case, and the collection is refused for it.
            Assert.False(types.IsValid());
            Assert.Contains(ModelStrings.ErrNameUsedCashingTypes, string.Join(" ", types.GetErrorMessages()));
        }

        [Fact]
        public void AFeeAdjustmentLowersTheInvoiceTaxes()
        {
            Context context = CreateContext();
            Matter matter = SaveClientMatter(context);
            SetGSTPST(matter);

            // 425 of fees less 20: GST 20.25 and QST 40.40 on 405.
            ClientTransaction invoice = SaveInvoice(context, matter, out _, -20m);
            // 20.25 + 40.40 = 60.65 of taxes on the adjusted 405.
            Assert.Equal(60.65m, invoice.MntTotalTax);
            // 405 of fees plus 60.65 of taxes gives 465.65.
            Assert.Equal(465.65m, Singleton<SubLedgerTransactionCreator>.Instance.Create(invoice.Id, context).TotalTransAmount);
            AssertBalanced(invoice.GLTransactionRef);
        }

        [Fact]
        public void AnAmountOfAClientWithNoTaxHasNoTaxTakenFromIt()
        {
            Context context = CreateContext();
            Matter matter = SaveClientMatter(context);
            ClientBO card = BTActor.GetClientBO(matter.Intervenors[0].ActorId, context);
            // The client's tax group is set to no tax before the amount is split.
            card.TaxGroupClassificationItemId = BTClassification.GetClassification(context, ClassificationSystemIds.TaxGroupTypes, TaxGroupTypeId.NoTax).Id;
            Assert.Equal(Status.Success, card.Save());

            decimal amount = 115m;
            // The amount is passed by ref. With no tax, no tax line comes back and the amount
            // stays at 115.
            Assert.Empty(BTSubLedgerTransaction.TaxesFromTotal(ref amount, DateTime.Today, matter));
            Assert.Equal(115m, amount);
        }

        [Fact]
        public void AFeeAdjustmentOfAFixedFeeIsInvoicedOnAMatterWithNoResponsibleLawyer()
        {
            Context context = CreateContext();
            // The matter from SaveClientMatter is given no lawyer; only its client is an
            // intervenor.
            Matter matter = SaveClientMatter(context);
            // No time entry to weight by: the adjustment would go to the matter's responsible
            // lawyer, which this matter has not.
            Activity activity = new Activity(context) { Matter = matter, Definition = BTActivityDefinition.GetActivityDefinition("RED", context),
                Description = "Forfait", StartTime = DateTime.Today.AddHours(9), IsFixedFee = true, Amount = 300m };
            Assert.Equal(Status.Success, activity.Save());
            ClientInvoiceWizardModel wizard = new ClientInvoiceWizardModel(context, new[] { matter.Id }, matter.Id) { InvoicedActivities = new List<Activity> { activity } };
            wizard.AdjustementData.AdjustFee = -20m;
            Assert.True(wizard.ExecuteStepSummary());
            Assert.Equal(Status.Success, context.Storage.Transaction(() => wizard.CreatedInvoice.Save(), true));
            // 300 of fixed fee less the 20 adjustment gives 280 of fees on the saved invoice.
            Assert.Equal(280m, ((ClientTransaction)Singleton<SubLedgerTransactionCreator>.Instance.Create(wizard.CreatedInvoice.Id, context)).AllFees);
        }

        [Fact]
        public void TheInvoicePreviewOfTwoMattersPutsTheFeeAdjustmentOnTheOneWithFees()
        {
            Context context = CreateContext();
            Matter main = SaveClientMatter(context);
            Matter other = SaveClientMatter(context);
            PhysicalActor lawyer = new PhysicalActor(context) { FirstName = "Luc", LastName = "Gagnon" };
            Assert.Equal(Status.Success, lawyer.Save());
            // The only activity is on the second matter, while the wizard's main matter is the
            // first one.
            Activity activity = new Activity(context) { Matter = other, Definition = BTActivityDefinition.GetActivityDefinition("RED", context),
                Description = "Rédaction", StartTime = DateTime.Today.AddHours(9), EndTime = DateTime.Today.AddHours(11) };
            activity.TimeEntries.Add(new ActivityTime(context) { ActorId = lawyer.Id, ElapsedTime = 2m, FeeRate = 200m });
            Assert.Equal(Status.Success, activity.Save());
            ClientInvoiceWizardModel wizard = new ClientInvoiceWizardModel(context, new[] { main.Id, other.Id }, main.Id) { InvoicedActivities = new List<Activity> { activity } };
            wizard.AdjustementData.AdjustFee = -20m;
            // The summary step makes AdjustFeeActivity, and the invoice is never saved.
            Assert.True(wizard.ExecuteStepSummary());

            // What the preview of the unsaved invoice lists, as the invoice report takes it.
            Activity adjustment = Assert.Single(BTSubLedgerTransaction.GetInvoiceAdjustedActivities(main, new[] { main.Id, other.Id },
                new[] { activity, wizard.AdjustFeeActivity }), x => x.IsNew);
            // The new, unsaved adjustment is moved from the main matter to the matter with fees.
            Assert.Equal(other.Id, adjustment.MatterId);
            Assert.Equal(-20m, adjustment.Amount);
        }

        [Fact]
        public void TheWorkInProgressOfAllMattersIsTotalledWithoutACriteria()
        {
            Context context = CreateContext();
            // A null criteria totals the work in progress of every matter and must still load.
            Assert.Equal(Status.Success, new TECAggregate(context).Load(null));
        }

        [Fact]
        public void ACreditNoteLowersTheInvoiceByItsFeesAndTaxes()
        {
            Context context = CreateContext();
            Matter matter = SaveClientMatter(context);
            SetGSTPST(matter);
            // 425 of fees, GST 21.25 and QST 42.39: 488.64.
            ClientTransaction invoice = SaveInvoice(context, matter, out int cashingTypeId);
            // A credit note of the later mode on the matter, whose single applied line points at
            // the invoice.
            ClientCreditNoteModel credit = new ClientCreditNoteModel(new ClientTransaction(context) { MatterRef = matter, TransType = SubLedgerTransactionType.Credit, TransMode = SubLedgerTransactionMode.Later });
            credit.Amount = 600m;
            credit.AppliedDetails.Single().AppliedAmount = 600m;
            // 600 is more than the 488.64 the invoice is worth, so the save fails with the
            // amount-too-big error.
            Assert.NotEqual(Status.Success, credit.Save());
            Assert.Contains(CoreStrings.ErrLedgerTransAmountTooBig, credit.GetErrorMsg());

            credit.Amount = 114.98m;
            credit.AppliedDetails.Single().AppliedAmount = 114.98m;
            Assert.Equal(Status.Success, credit.Save());
            // The invoice's balance becomes 488.64 - 114.98 = 373.66.
            Assert.Equal(488.64m - 114.98m, Singleton<SubLedgerTransactionCreator>.Instance.Create(invoice.Id, context).Balance);
            ClientTransaction saved = (ClientTransaction)Singleton<SubLedgerTransactionCreator>.Instance.Create(credit.Id, context);
            // Its entry debits the fees and taxes it takes off the invoice.
            Assert.Equal(-114.98m, saved.MntFee + saved.MntTotalTax);
            // The 114.98 splits into 100.01 of fees and 14.97 of taxes, both negative on the
            // credit note.
            Assert.Equal(-14.97m, saved.MntTotalTax);
            AssertBalanced(saved.GLTransactionRef);
            // The debit total is the whole credit, fees and taxes together.
            Assert.Equal(114.98m, saved.GLTransactionRef.TotalDebit);
            // Its fees to the credit-note account, its taxes to the taxes received.
            Assert.Equal(100.01m, saved.GLTransactionRef.Postings.Where(x => x.AccountRef.Number == "4290").Sum(x => x.Debit));
            // 2350 and 2360 take the taxes back, together 14.97.
            Assert.Equal(14.97m, saved.GLTransactionRef.Postings.Where(x => x.AccountRef.Number == "2350" || x.AccountRef.Number == "2360").Sum(x => x.Debit));
            // Its total credits the receivable, nothing the bank.
            Assert.Equal(114.98m, saved.GLTransactionRef.Postings.Where(x => x.AccountRef.Number == "1110").Sum(x => x.Credit));
            // A credit note moves no money, so its entry has no posting on 1100.
            Assert.DoesNotContain(saved.GLTransactionRef.Postings, x => x.AccountRef.Number == "1100");

            // After a payment, the entries leave on 1110 the client's balance and on 1100 what was received.
            ClientPaymentModel payment = NewFirm.NewPayment(context, matter, cashingTypeId, 200m);
            // Paid whole against the one invoice, after the credit note has lowered it.
            payment.AppliedDetails.Single().AppliedAmount = 200m;
            Assert.Equal(Status.Success, payment.Save());
            IEnumerable<GLPosting> postings = new[] { invoice.GLTransactionRef, saved.GLTransactionRef, ((SubLedgerTransaction)payment.GetData()).GLTransactionRef }.SelectMany(x => x.Postings);
            // Debits less credits on 1110 over the three entries: 488.64 - 114.98 - 200 = 173.66,
            // the matter's receivable.
            Assert.Equal(BTFinancial.ComputeReceivable(matter), postings.Where(x => x.AccountRef.Number == "1110").Sum(x => x.Debit - x.Credit));
            // Only the payment touches 1100, for the 200 received.
            Assert.Equal(200m, postings.Where(x => x.AccountRef.Number == "1100").Sum(x => x.Debit - x.Credit));
        }

        [Fact]
        public void AReturnedChequePutsBackTheBalanceOfTheInvoiceItPaidAndChargesItsFee()
        {
            Context context = CreateContext();
            Matter matter = SaveClientMatter(context);
            ClientTransaction invoice = SaveInvoice(context, matter, out int cashingTypeId);
            ClientPaymentModel payment = NewFirm.NewPayment(context, matter, cashingTypeId, 425m);
            // The direct deposit mode is set so that the payment can be picked as a deposit to
            // reverse.
            payment.PaymentMode = SubLedgerTransactionMode.DirectDeposit;
            payment.AppliedDetails.Single().AppliedAmount = 425m;
            Assert.Equal(Status.Success, payment.Save());

            NSFCheckModel nsf = new NSFCheckModel(new ClientTransaction(context) { MatterRef = matter, TransType = SubLedgerTransactionType.NSF });
            // The one payment saved on the matter is the only deposit the returned cheque can
            // take.
            nsf.SelectedGLDepotCheck = Assert.Single(nsf.Payments);
            // The bank's fee, charged to the client.
            nsf.FeesChargedToClientAccount = 25m;
            Assert.Equal(Status.Success, nsf.Save());
            // The reversed 425 is owed again on the invoice.
            Assert.Equal(425m, Singleton<SubLedgerTransactionCreator>.Instance.Create(invoice.Id, context).Balance);
            // 425 put back plus the 25 fee gives 450.
            Assert.Equal(450m, BTFinancial.ComputeReceivable(matter));
            AssertBalanced(nsf.GetTransaction().GLTransactionRef);
            // The fee is saved as its own fees transaction on the matter, and it is the only one.
            SubLedgerTransaction fee = Assert.Single(BTSubLedgerTransaction.GetFromMatters(new[] { matter.Id }, context, new[] { SubLedgerTransactionType.Fees }));
            // The 25 is debited to the client's receivable, 1110.
            Assert.Equal(25m, fee.GLTransactionRef.Postings.Single(x => x.AccountRef.Number == "1110").Debit);
            AssertBalanced(fee.GLTransactionRef);
        }

        [Fact]
        public void TrustFundsDepositedAreWithdrawn()
        {
            Context context = CreateContext();
            Matter matter = SaveClientMatter(context);
            // The firm's office (the cheque's default payee).
            MoralActor firm = new MoralActor(context) { Name = "Cabinet" };
            Assert.Equal(Status.Success, firm.Save());
            // The moral actor is saved as the master office, which the withdrawal's cheque takes
            // as its payee.
            Assert.Equal(Status.Success, new InfoBureau(context) { ActorId = firm.Id, IsMaster = true }.Save());

            TrustDepositModel deposit = new TrustDepositModel(new TrustTransaction(context) { MatterRef = matter, TransType = SubLedgerTransactionType.TrustAdvance });
            deposit.Amount = 1000m;
            Assert.Equal(Status.Success, deposit.Save());

            TrustWithdrawModel withdrawal = new TrustWithdrawModel(new TrustTransaction(context) { TransType = SubLedgerTransactionType.TrustWithdraw });
            // A trust account is already selected when the withdrawal is made.
            Assert.NotEqual(0, withdrawal.SelectedTrustAccount);
            TrustWithdrawDetailItemModel line = withdrawal.AddDetail(matter);
            // The whole 1000 deposit can be withdrawn from the matter.
            Assert.Equal(1000m, line.FeeAvailable);
            line.FeeAmount = 300m;
            Assert.Equal(Status.Success, withdrawal.Save());

            // The transaction is read from the model after the save.
            SubLedgerTransaction withdrawn = withdrawal.GetTransaction();
            Assert.Equal(300m, withdrawn.TotalPayAmount);
            // The entry credits 300 in total, the amount withdrawn.
            Assert.Equal(300m, withdrawn.GLTransactionRef.TotalCredit);
            TrustWithdrawModel next = new TrustWithdrawModel(new TrustTransaction(context) { TransType = SubLedgerTransactionType.TrustWithdraw });
            // A second withdrawal sees 1000 - 300 = 700 left on the matter.
            Assert.Equal(700m, next.AddDetail(matter).FeeAvailable);
        }

        [Fact]
        public void AWithdrawalToTheOfficeSavedTwicePaysTheClientOnce()
        {
            Context context = CreateContext();
            Matter matter = SaveClientMatter(context);
            MoralActor firm = new MoralActor(context) { Name = "Cabinet" };
            Assert.Equal(Status.Success, firm.Save());
            Assert.Equal(Status.Success, new InfoBureau(context) { ActorId = firm.Id, IsMaster = true }.Save());
            TrustDepositModel deposit = new TrustDepositModel(new TrustTransaction(context) { MatterRef = matter, TransType = SubLedgerTransactionType.TrustAdvance });
            deposit.Amount = 1000m;
            Assert.Equal(Status.Success, deposit.Save());

            // The cheque to the office, with the client's payment made from it.
            TrustWithdrawModel withdrawal = new TrustWithdrawModel(new TrustTransaction(context) { TransType = SubLedgerTransactionType.TrustWithdraw });
            withdrawal.AddDetail(matter).FeeAmount = 300m;
            // The withdrawal also makes the client's payment on the matter from the cheque.
            withdrawal.AutoCreateMatterPayment = true;
            Assert.Equal(Status.Success, withdrawal.Save());
            // Saving the same model a second time must succeed without making a second payment.
            Assert.Equal(Status.Success, withdrawal.Save());
            // One child transaction means the client is paid once for the two saves.
            Assert.Single(BTSubLedgerTransaction.GetChildTransactions(withdrawal.GetTransaction()));
        }

        [Fact]
        public void ADepositOfNothingOrWhoseFeePartExceedsItsAmountIsRefused()
        {
            Context context = CreateContext();
            Matter matter = SaveClientMatter(context);
            Func<TrustDepositModel> newDeposit = () => new TrustDepositModel(new TrustTransaction(context) { MatterRef = matter, TransType = SubLedgerTransactionType.TrustAdvance });
            TrustDepositModel deposit = newDeposit();
            deposit.Amount = 500m;
            // A fee part of 800 is more than the 500 deposited, which breaks the split.
            deposit.SplitFee = 800m;
            Assert.NotEqual(Status.Success, deposit.Save());
            Assert.Contains(ModelStrings.TrustDepositDistNotValidError, deposit.GetErrorMsg());

            TrustDepositModel empty = newDeposit();
            // A deposit with no amount is refused with the invalid-amount error.
            Assert.NotEqual(Status.Success, empty.Save());
            // The failed save leaves the model new, so the same model can be saved once it is
            // corrected.
            Assert.True(empty.IsNew);
            Assert.Contains(CoreStrings.ErrLedgerTransAmountInvalid, empty.GetErrorMsg());
            empty.Amount = 1000m;
            Assert.Equal(Status.Success, empty.Save());

            TrustDepositModel split = newDeposit();
            split.Amount = 500m;
            split.SplitFee = 300m;
            // The settlement part is what is left of the amount: 500 - 300 = 200.
            Assert.Equal(200m, split.SplitSettlement);
            Assert.Equal(Status.Success, split.Save());
        }

        [Fact]
        public void TheReceiptOfADepositPrintsOnlyOnceItIsSaved()
        {
            Context context = CreateContext();
            Matter matter = SaveClientMatter(context);
            TrustDepositModel deposit = new TrustDepositModel(new TrustTransaction(context) { MatterRef = matter, TransType = SubLedgerTransactionType.TrustAdvance });
            deposit.Amount = 1000m;
            // The edit view is built on the unsaved deposit model.
            var screen = new OBVATO.Business.UI.TrustDepositEditView(deposit, context);
            // The receipt of a deposit not yet saved would be for no stored transaction, and the
            // reload after it would drop what the user typed.
            Assert.False(screen.ReceiptCommand.CanExecute(null));
            Assert.Equal(Status.Success, deposit.Save());
            // Once the deposit is stored, the receipt command is enabled.
            Assert.True(screen.ReceiptCommand.CanExecute(null));
        }

        [Fact]
        public void AnEntryDatedInTheClosedPeriodIsRefused()
        {
            Context context = CreateContext();
            int year = DateTime.Today.Year;
            // The fiscal year runs from January 1 to December 31 of the current year.
            Assert.True(LedgerModule.GetLedgerModule(context).SetCurrentFiscalYear(new DateRange(new DateTime(year, 1, 1), new DateTime(year, 12, 31))));
            // The period is closed through January 31.
            Assert.True(LedgerModule.GetLedgerModule(context).SetPeriodClosed(new DateTime(year, 1, 31)));
            // The fiscal year read back starts on January 1.
            Assert.Equal(new DateTime(year, 1, 1), LedgerModule.GetLedgerModule(context).GetCurrentFiscalYear().Start);

            // January 15 falls inside the closed period.
            GLTransaction entry = new GLTransaction(context) { TransType = GLTransactionType.GL_Journal, TransDate = new DateTime(year, 1, 15), Description = "Virement" };
            TransactionModel model = new TransactionModel(entry);
            // 10 debited to 1100 and 10 credited to 1105 keep the entry balanced, so only its date
            // can cause a refusal.
            model.ApplyAmount(BTGL.GetAccount("1100", context), 10m, GLBalanceKind.Debit, true);
            model.ApplyAmount(BTGL.GetAccount("1105", context), 10m, GLBalanceKind.Credit, true);
            Assert.NotEqual(Status.Success, model.Save());
            Assert.Contains(CoreStrings.ErrTransactionDateUnauthorized, model.GetErrorMsg());

            // February 1 is after the closed period, and the same model now saves.
            entry.TransDate = new DateTime(year, 2, 1);
            Assert.Equal(Status.Success, model.Save());
        }
    }
}
