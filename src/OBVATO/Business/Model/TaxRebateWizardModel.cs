/*
 * Drives a three-step tax rebate wizard over the taxes with system ids GST and QcPST, held as
 * TPSTax and TVQTax. The parameter step validates the tax accounts, the refund account and the
 * supplier. Leaving the report step builds either a balancing GL transaction or a supplier
 * purchase from the four balance properties, which must already be set. Leaving the transaction
 * step saves that transaction and then the report parameters. Steps only move forward, and a
 * failed step keeps the wizard in place, with its message available through GetErrorMsg.
 */
using System;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Classification;
using System.Collections.Generic;
using OBVATO.Utilities.Extensions;
using OBVATO.Classes;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.MetaData;
using OBVATO.Core.BusinessTools.DocGenerator;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Business.Model;
using OBVATO.Utilities.Logging;

namespace OBVATO.Business.Model
{
    public class TaxRebateWizardModel : WizardBaseModel
    {
        #region Constructors

        public TaxRebateWizardModel(Context context)
            : base()
        {
            // LoadTaxes throws when either tax is missing, so the wizard cannot be built without
            // both.
            m_Context = context;
            LoadTaxes();
        }

    #endregion

        #region Overrides

        public override bool ExecuteNext()
        {
            // A failing case returns false before base.ExecuteNext, so the current step is kept.
            // On the transaction step, the parameters are saved only after the transaction saves
            // successfully.
            switch (CurrentStepIndex) {
                case c_StepParam:
                    if (!ValidateSupplierAndGLAccount())
                        return false;
                    break;
                case c_StepReport:
                    GenerateTransaction();
                    break;
                case c_GLTransactionEdit:
                    if (!SaveTransaction()) return false;
                    SaveTaxRebateParams();
                    break;
            }
            base.ExecuteNext();
            return true;
        }

        public override bool CanExecuteNext()
        {
            // Only the parameter step can block Next here; the detailed checks, which set error
            // messages, run in ExecuteNext.
            if ((CurrentStepIndex == c_StepParam) && !ParametersData.IsValid()) {
                return false;
            }
            return true;
        }

        public override bool CanExecutePrevious()
        {
            return false;
        }

        public override bool ExecuteFinish()
        {
            if (CurrentStepIndex == c_StepParam) {
                return true;
            }
            else {
                return false;
            }
        }

        public override bool CanExecuteFinish()
        {
            // Finish is offered only once the wizard is past the parameter step.
            return (CurrentStepIndex > c_StepParam);
        }

        public override bool CanNavigateTo(int stepIndex)
        {
            // Steps ahead of the current one cannot be jumped to. Since CanExecutePrevious is
            // always false, the only way back is navigating to an earlier step.
            return base.CanNavigateTo(stepIndex) && (stepIndex <= CurrentStepIndex);
        }

        #endregion

        #region Properties

        public Context Context
        {
            get { return m_Context; }
        }

        public TaxRebateParamsModel ParametersData
        {
            get {
                // Created on first read; its constructor loads the saved parameters.
                if (m_ParametersData == null) {
                    m_ParametersData = new TaxRebateParamsModel(Context);
                }
                return m_ParametersData;
            }
            set {
                if (m_ParametersData != value) {
                    m_ParametersData = value;
                    NotifyPropertyChanged(nameof(ParametersData));
                }
            }
        }
        public TransactionModel GLTransaction
        {
            get { return m_GLTransaction; }
        }

        /// <summary>
        /// Replaces the generated GL transaction; while it is non-null, SaveTransaction saves it
        /// instead of the supplier purchase.
        /// </summary>
        public void ApplyGLTransaction(TransactionModel transaction)
        {
            m_GLTransaction = transaction;
        }

        public SupplierPurchaseModel SupplierPurchaseModel 
        { get { return m_SupplierPurchaseModel; } }

        public void ApplySupplierPurchase(SupplierPurchaseModel purchase)
        {
            m_SupplierPurchaseModel = purchase;
        }

        /// <summary>
        /// Decides which of the two models SaveTransaction saves.
        /// </summary>
        public bool ContainGLTransaction
        {
            get { return m_GLTransaction != null; }
        }

        public string GetErrorMsg()
        {
            return m_ErrorMsg;
        }

        public Tax TPSTax { get { return m_TPSTax; } }
        public Tax TVQTax { get { return m_TVQTax; } }

        public decimal TPSReceivableBalance
        {
            get { return m_TPSReceivableBalance; }
            set {
                if (m_TPSReceivableBalance != value) {
                    m_TPSReceivableBalance = value;
                    NotifyPropertyChanged(nameof(TPSReceivableBalance));
                }
            }
        }
        public decimal TPSPaidBalance
        {
            get { return m_TPSPaidBalance; }
            set {
                if (m_TPSPaidBalance != value) {
                    m_TPSPaidBalance = value;
                    NotifyPropertyChanged(nameof(TPSPaidBalance));
                }
            }
        }
        public decimal TVQReceivableBalance
        {
            get { return m_TVQReceivableBalance; }
            set {
                if (m_TVQReceivableBalance != value) {
                    m_TVQReceivableBalance = value;
                    NotifyPropertyChanged(nameof(TVQReceivableBalance));
                }
            }
        }
        public decimal TVQPaidBalance
        {
            get { return m_TVQPaidBalance; }
            set {
                if (m_TVQPaidBalance != value) {
                    m_TVQPaidBalance = value;
                    NotifyPropertyChanged(nameof(TVQPaidBalance));
                }
            }
        }

        #endregion

        #region Business methods

        protected override void InitializeSteps()
        {
            // The order of these additions fixes the step indices c_StepParam, c_StepReport and
            // c_GLTransactionEdit.
            Steps.Add(new WizardStepModel(ModelStrings.PeriodWizardStepParam));
            Steps.Add(new WizardStepModel(ModelStrings.TaxWizardStepView));
            Steps.Add(new WizardStepModel(ModelStrings.TaxWizardStepTransaction));
        }

        //--------------------------------------------------
        public void GenerateTransaction()
        {
            DateRange reportDateRange = new DateRange(ParametersData.StartDateCoveringPeriod, ParametersData.EndDateCoveringPeriod);

            // Example: TPS paid 300 and TVQ paid 200 give totalPaid 500; receivables of 150 and
            // 150 give totalReceived 300. The difference, 500 - 300 = 200, is positive, so a GL
            // adjustment with a refund line is built. A zero or negative difference, such as equal
            // totals, builds a purchase from the supplier to invoice instead.
            decimal totalPaid = TPSPaidBalance + TVQPaidBalance;
            decimal totalReceived = TPSReceivableBalance + TVQReceivableBalance;

            if ((totalPaid - totalReceived) > decimal.Zero) {
                GenerateGLTransaction(totalPaid, totalReceived);
            }
            else {
                GenerateSupplierPurchase(ParametersData.SupplierActorToInvoice);
            }
        }

        //--------------------------------------------------
        private void GenerateGLTransaction(decimal paidAmount, decimal receivedAmount)
        {
            // The adjustment is dated at the end of the period. Its reference is "RT-" plus the
            // start date in MMyyyy form, and its description formats both period dates with
            // ToShortDateString.
            GLTransaction transaction = new GLTransaction(Context);
            transaction.TransType = GLTransactionType.FiscalAdjustment;
            transaction.Description = string.Format(ModelStrings.TaxTransactionDescription, ParametersData.StartDateCoveringPeriod.ToShortDateString(), ParametersData.EndDateCoveringPeriod.ToShortDateString());
            transaction.TransDate = ParametersData.EndDateCoveringPeriod;
            transaction.Reference = 
                $"RT-{ParametersData.StartDateCoveringPeriod:MMyyyy}";
            // The refund line carries received minus paid, which is negative on this branch, e.g.
            // -200 for the numbers above; the four tax lines then empty each tax account: each
            // balance (received on the credit side, paid on the debit side) goes on the other side.
            transaction.ApplyAmount(ParametersData.GLAccountTaxRefund, receivedAmount - paidAmount, GLBalanceKind.Credit, true);
            transaction.ApplyAmount(TPSTax.ReceivedGLAccount, TPSReceivableBalance, GLBalanceKind.Debit, true);
            transaction.ApplyAmount(TPSTax.PaidGLAccount, TPSPaidBalance, GLBalanceKind.Credit, true);
            transaction.ApplyAmount(TVQTax.ReceivedGLAccount, TVQReceivableBalance, GLBalanceKind.Debit, true);
            transaction.ApplyAmount(TVQTax.PaidGLAccount, TVQPaidBalance, GLBalanceKind.Credit, true);

            m_GLTransaction = new TransactionModel(transaction);
        }

        //--------------------------------------------------
        public void GenerateSupplierPurchase(Actor supplierActor)
        {
            // The supplier's first matter is used; with none, nothing is built and
            // SupplierPurchaseModel keeps any earlier value. supplierActor must not be null, which
            // the parameter step's validation requires.
            var intervenors = BTIntervenor.GetMattersWhereActorIsSupplier(supplierActor.Id, Context);
            if (intervenors != null && intervenors.Any()) {
                GenerateSupplierPurchase(intervenors.First());
            }
        }

        //--------------------------------------------------
        public void GenerateSupplierPurchase(Matter supplierMatter)
        {
            SupplierTransaction transaction = BTLedgerSupplier.CreatePurchaseTransaction(supplierMatter);
            // If no purchase transaction is created for the matter, no purchase model is built.
            if (transaction == null) return;

            // The purchase and its GL transaction share the period end date and the "RT-"
            // reference, and the purchase number is that same reference.
            transaction.TransDate = ParametersData.EndDateCoveringPeriod;
            transaction.GLTransactionRef.TransDate = transaction.TransDate;
            transaction.GLTransactionRef.Reference = $"RT-{ParametersData.StartDateCoveringPeriod:MMyyyy}";
            transaction.Number = transaction.GLTransactionRef.Reference;
            transaction.GLTransactionRef.Description = string.Format(ModelStrings.TaxTransactionDescription, ParametersData.StartDateCoveringPeriod.ToShortDateString(), ParametersData.EndDateCoveringPeriod.ToShortDateString());
            transaction.GLTransactionRef.TransType = GLTransactionType.FiscalAdjustment;
            // Default postings from the purchase template are discarded; only the four tax-account
            // lines remain, each emptying its account as in GenerateGLTransaction.
            transaction.GLTransactionRef.Postings.Clear();
            transaction.GLTransactionRef.ApplyAmount(TPSTax.ReceivedGLAccount, TPSReceivableBalance, GLBalanceKind.Debit, true);
            transaction.GLTransactionRef.ApplyAmount(TPSTax.PaidGLAccount, TPSPaidBalance, GLBalanceKind.Credit, true);
            transaction.GLTransactionRef.ApplyAmount(TVQTax.ReceivedGLAccount, TVQReceivableBalance, GLBalanceKind.Debit, true);
            transaction.GLTransactionRef.ApplyAmount(TVQTax.PaidGLAccount, TVQPaidBalance, GLBalanceKind.Credit, true);

            m_SupplierPurchaseModel = new SupplierPurchaseModel(transaction, false) { AllowAllocation = false };

        }

        //--------------------------------------------------
        public bool SaveTransaction()
        {
            // Saves whichever model was generated. On a non-Ok status, the model's error message
            // is kept for GetErrorMsg, and returning false keeps the wizard on the transaction
            // step.
            if (ContainGLTransaction) {
                if (GLTransaction.Save() != Status.Ok) {
                    m_ErrorMsg = GLTransaction.GetErrorMsg();
                    return false;
                }
            }
            else {
                if (SupplierPurchaseModel.Save() != Status.Ok) {
                    m_ErrorMsg = SupplierPurchaseModel.GetErrorMsg();
                    return false;
                }
            }
            return true;
        }

        //--------------------------------------------------
        public string GetDefaultReportFileName()
        {
            // The name embeds the period end date in the current culture's short date format.
            return string.Format(ModelStrings.TaxRebateFileName, ParametersData.EndDateCoveringPeriod.ToShortDateString());
        }

        //--------------------------------------------------
        private bool ValidateSupplierAndGLAccount()
        {
            // Checks run in order and report only the first failure. Both taxes need received and
            // paid GL account ids, with null counted as 0; then a refund account is required; then
            // an actor that IsSupplier accepts.
            if ((m_TPSTax == null) ||
                (m_TPSTax.ReceivedGLAccountId.GetValueOrDefault() == 0) ||
                (m_TPSTax.PaidGLAccountId.GetValueOrDefault() == 0) ||
                (m_TVQTax == null) ||
                (m_TVQTax.ReceivedGLAccountId.GetValueOrDefault() == 0) ||
                (m_TVQTax.PaidGLAccountId.GetValueOrDefault() == 0)) {
                m_ErrorMsg = ModelStrings.ErrNeedConfigSystemTaxAccount;
                return false;
            }
            else if (ParametersData.GLAccountTaxRefund == null) {
                m_ErrorMsg = ModelStrings.ErrGLAccountNotSpecified;
                return false;
            }
            else if ((ParametersData.SupplierActorToInvoice == null) || (!ParametersData.SupplierActorToInvoice.IsSupplier())) {
                m_ErrorMsg = ModelStrings.ErrSupplierNotSpecified;
                return false;
            }
            return true;
        }

        //--------------------------------------------------
        private void SaveTaxRebateParams()
        {
            var reportParams = ParametersData.ReportParams;
            // For a first rebate, the params object is attached to a new MetaData record keyed by
            // the negated ReportTemplate class id and the TaxRebate object id. Otherwise the
            // loaded record is saved again.
            if (ParametersData.IsFirstRebate) {
                var metaData = new MetaData(Context);
                metaData.MetaDataObject = reportParams;
                metaData.ObjectClassId = -ClassIds.Get(typeof(ReportTemplate));
                metaData.ObjectId = (int)DataObjectMetaData.TaxRebate;
                metaData.Save();
            }
            else {
                ParametersData.ReportMetaData.Save();
            }
        }

        #endregion

        #region Private members

        //--------------------------------------------------
        private void LoadTaxes()
        {
            m_TPSTax = BTTax.GetBySystemId(TaxSystemId.GST, Context);
            m_TVQTax = BTTax.GetBySystemId(TaxSystemId.QcPST, Context);
            // Both taxes are required because every generated transaction posts to their received
            // and paid accounts.
            if ((m_TPSTax == null) || (m_TVQTax == null)) throw new Exception (ModelStrings.ErrTPsTxqInvalid);
        }

        //--------------------------------------------------
        private Logger Log {
            get {
                // Created on first access under the class's full name.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Business.Model.TaxRebateWizardModel");
                return m_logger;
            }
        }

        #endregion

        #region Internal members

        /// <summary>
        /// Compared with CurrentStepIndex in ExecuteNext, CanExecuteNext, ExecuteFinish and
        /// CanExecuteFinish.
        /// </summary>
        public const int c_StepParam = 0;
        public const int c_StepReport = 1;
        public const int c_GLTransactionEdit = 2;

        private Context m_Context;

        private TaxRebateParamsModel m_ParametersData;

        private TransactionModel m_GLTransaction;
        private SupplierPurchaseModel m_SupplierPurchaseModel;

        private string m_ErrorMsg;

        private Tax m_TPSTax;
        private Tax m_TVQTax;

        /// <summary>
        /// The balances start at zero and change only through their public setters;
        /// GenerateTransaction and both posting methods read them.
        /// </summary>
        private decimal m_TPSReceivableBalance;
        private decimal m_TPSPaidBalance;
        private decimal m_TVQReceivableBalance;
        private decimal m_TVQPaidBalance;
        private Logger m_logger;
    }

    #endregion
}
