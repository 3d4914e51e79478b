using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The client invoice wizard: the invoice parameters (date, object, template), the activities
    /// billed, the adjustments of fees and outlays, the preview, then the saved invoice. The
    /// invoice is built (unsaved) by ExecuteStepSummary from the activities and the adjustments
    /// (BTSubLedgerTransaction.CreateInvoiceFromActivities) and saved when the wizard leaves the
    /// preview. A draft wizard (DraftWizard) builds it without touching the activities' status.
    /// </summary>
    public class ClientInvoiceWizardModel : WizardBaseModel
    {
        /// <summary>
        /// What each step of Steps does, in the order InitializeSteps adds them.
        /// </summary>
        protected enum InvoiceStep
        {
            Params,
            Activities,
            Adjustments,
            Preview,
            Done
        }

        private readonly List<InvoiceStep> m_StepKinds = new List<InvoiceStep>();
        private readonly List<string> m_StepErrors = new List<string>();
        private Matter m_Matter;
        private InvoiceHeaderStepModel m_HeaderData;
        private InvoiceAdjustementModel m_AdjustementData;
        private List<Activity> m_InvoicedActivities = new List<Activity>();

        /// <summary>
        /// The invoice is made on mainMatterId, or on the first of matterIds when it is 0; the
        /// activities and balances of every matter of matterIds are billed on it.
        /// </summary>
        public ClientInvoiceWizardModel(Context context, int[] matterIds, int mainMatterId)
        {
            Context = context;
            SrcMatterIds = matterIds ?? new int[0];
            MatterId = mainMatterId > 0 ? mainMatterId : SrcMatterIds.FirstOrDefault();
        }

        #region Properties

        public Context Context { get; private set; }

        public int[] SrcMatterIds { get; private set; }

        public int MatterId { get; private set; }

        public Matter Matter
        {
            get
            {
                if (m_Matter == null && MatterId > 0)
                    m_Matter = Singleton<MatterCreator>.Instance.Create(MatterId, Context);
                return m_Matter;
            }
        }

        /// <summary>
        /// A draft (invoice project): the invoice is built for its preview only and the billed
        /// activities keep their status.
        /// </summary>
        public bool DraftWizard { get; set; }

        /// <summary>
        /// The wizard cancels the work in progress of the activities instead of invoicing it (a
        /// CancelWIP transaction, without taxes nor accounting entry).
        /// </summary>
        public bool CancelWIP { get; set; }

        /// <summary>
        /// The invoice's matter is billed at a flat rate: its fees are the matter's fixed price,
        /// not its activities.
        /// </summary>
        public bool IsFlatRate
        {
            get { return Matter != null && PricingModeIds.IsFlatRate(Matter.PricingModeSystemId); }
        }

        /// <summary>
        /// Date, object, TEC limit date and template of the invoice; the template is the one of the
        /// matter, else of its client, else the default one (BTAccountStatement.GetDefaultInvoiceTemplate).
        /// </summary>
        public InvoiceHeaderStepModel HeaderData
        {
            get
            {
                if (m_HeaderData == null)
                {
                    m_HeaderData = new InvoiceHeaderStepModel(Context, MatterId > 0 ? (int?)MatterId : null);
                    m_HeaderData.InvoiceDate = DateTime.Today;
                    m_HeaderData.MaxTECDate = DateTime.Today;
                    FinancialTemplate template = BTAccountStatement.GetDefaultInvoiceTemplate(SrcMatterIds, Context);
                    if (template != null)
                        m_HeaderData.TemplateId = template.Id;
                }
                return m_HeaderData;
            }
        }

        public InvoiceAdjustementModel AdjustementData
        {
            get
            {
                if (m_AdjustementData == null)
                    m_AdjustementData = new InvoiceAdjustementModel(Context);
                return m_AdjustementData;
            }
        }

        /// <summary>
        /// The activities billed, as selected (the adjustment activities are not in it).
        /// </summary>
        public virtual List<Activity> InvoicedActivities
        {
            get { return m_InvoicedActivities; }
            set
            {
                m_InvoicedActivities = value ?? new List<Activity>();
                NotifyPropertyChanged("InvoicedActivities");
            }
        }

        /// <summary>
        /// The adjustment activities that ExecuteStepSummary made from AdjustementData (null for
        /// an amount of zero); billed with the invoice.
        /// </summary>
        public Activity AdjustFeeActivity { get; set; }
        public Activity AdjustFeeJudicialActivity { get; set; }
        public Activity AdjustOutlayActivity { get; set; }
        public Activity AdjustOutlayJudicialActivity { get; set; }

        /// <summary>
        /// The invoice built by ExecuteStepSummary; saved when the wizard leaves the preview.
        /// </summary>
        public ClientTransaction CreatedInvoice { get; protected set; }

        /// <summary>
        /// The invoice's date (today when the header has none).
        /// </summary>
        public DateTime InvoiceDate
        {
            get { return HeaderData.InvoiceDate.GetValueOrDefault(DateTime.Today); }
        }

        /// <summary>
        /// A provisional invoice (an advance asked for) uses the provisional adjustment activities.
        /// </summary>
        protected virtual bool IsProvisional
        {
            get { return false; }
        }

        #endregion

        #region Steps

        protected override void InitializeSteps()
        {
            AddStep(InvoiceStep.Params, ModelStrings.InvoiceParamStep);
            AddStep(InvoiceStep.Activities, ModelStrings.InvoicedActivityReportMenu);
            AddStep(InvoiceStep.Adjustments, ModelStrings.SummaryAndAdjustement);
            AddStep(InvoiceStep.Preview, ModelStrings.InvoicePreviewStep);
            AddStep(InvoiceStep.Done, ModelStrings.InvoiceSummaryStep);
        }

        protected void AddStep(InvoiceStep kind, string title)
        {
            m_StepKinds.Add(kind);
            Steps.Add(new WizardStepModel(title));
        }

        protected InvoiceStep CurrentStep
        {
            get
            {
                // Reading Steps first fills the step kinds.
                return Steps.Count > 0 ? m_StepKinds[CurrentStepIndex] : InvoiceStep.Params;
            }
        }

        /// <summary>
        /// Leaving a step runs its work: the parameters are checked, the selection is taken, the
        /// invoice is built, and leaving the preview saves it. A step that fails stays current;
        /// its messages are in GetErrorMsg.
        /// </summary>
        public override bool ExecuteNext()
        {
            if (!CanExecuteNext())
                return false;

            switch (CurrentStep)
            {
                case InvoiceStep.Params:
                    if (ValidateStepParams() != Status.Success)
                        return false;
                    break;
                case InvoiceStep.Activities:
                    if (!ExecuteStepSelectActivity())
                        return false;
                    break;
                case InvoiceStep.Adjustments:
                    if (!ExecuteStepSummary())
                        return false;
                    break;
                case InvoiceStep.Preview:
                    if (SaveInvoice() != Status.Success)
                        return false;
                    break;
            }
            return base.ExecuteNext();
        }

        /// <summary>
        /// Once the invoice is saved the wizard does not go back.
        /// </summary>
        public override bool CanExecutePrevious()
        {
            return base.CanExecutePrevious() && CurrentStep != InvoiceStep.Done;
        }

        /// <summary>
        /// Each step needs the work of the ones before it: only the current step and the earlier
        /// ones can be reached directly, and none once the invoice is saved.
        /// </summary>
        public override bool CanNavigateTo(int stepIndex)
        {
            return base.CanNavigateTo(stepIndex) && stepIndex <= CurrentStepIndex && CurrentStep != InvoiceStep.Done;
        }

        /// <summary>
        /// The parameters: an invoice template is required.
        /// </summary>
        public virtual Status ValidateStepParams()
        {
            m_StepErrors.Clear();
            if (HeaderData.Template == null)
                m_StepErrors.Add(ModelStrings.InvoiceRequiredTemplateErr);
            NotifyPropertyChanged("Error");
            return m_StepErrors.Count == 0 ? Status.Success : Status.InvalidObject;
        }

        /// <summary>
        /// False, with the closed-period message, when the invoice date is before the first date
        /// a transaction may be posted (BTGL.GetAllowedTransactionDate).
        /// </summary>
        public bool ValidateDate(bool useExtendedPermission)
        {
            m_StepErrors.Clear();
            if (!BTGL.GetAllowedTransactionDate(Context, useExtendedPermission).Include(InvoiceDate))
                m_StepErrors.Add(CoreStrings.WarningTransClosedPeriod);
            NotifyPropertyChanged("Error");
            return m_StepErrors.Count == 0;
        }

        /// <summary>
        /// Takes the activities selected. A flat-rate matter bills its fixed price as its fee
        /// adjustment. False, with a message, when there is nothing to bill.
        /// </summary>
        public virtual bool ExecuteStepSelectActivity()
        {
            m_StepErrors.Clear();
            CreatedInvoice = null;
            if (IsFlatRate)
            {
                AdjustementData.AdjustFee = Matter.FixedPriceAmount;
                if (string.IsNullOrEmpty(AdjustementData.AdjustFeeRemark))
                    AdjustementData.AdjustFeeRemark = ModelStrings.InvoiceWizardFixedFeesRemark;
            }
            if (!InvoicedActivities.Any() && !IsFlatRate)
                m_StepErrors.Add(ModelStrings.InvoiceEmptyError);
            return m_StepErrors.Count == 0;
        }

        /// <summary>
        /// Builds the invoice (unsaved) from the activities selected and the adjustment activities
        /// made from AdjustementData. False, with a message, when it bills nothing.
        /// </summary>
        public virtual bool ExecuteStepSummary()
        {
            m_StepErrors.Clear();
            AdjustFeeActivity = CreateAdjustmentActivity(IsProvisional ? ActivityDefSystemId.AdjustFeeProvisional : ActivityDefSystemId.AdjustFee,
                AdjustementData.AdjustFee, AdjustementData.AdjustFeeRemark);
            AdjustFeeJudicialActivity = CreateAdjustmentActivity(IsProvisional ? ActivityDefSystemId.AdjustFeeJudicialProvisional : ActivityDefSystemId.AdjustFeeJudicial,
                AdjustementData.AdjustFeeJudicial, AdjustementData.AdjustFeeJudicialRemark);
            AdjustOutlayActivity = CreateAdjustmentActivity(IsProvisional ? ActivityDefSystemId.AdjustOutlayProvisional : ActivityDefSystemId.AdjustOutlay,
                AdjustementData.AdjustOutlay, AdjustementData.AdjustOutlayRemark);
            AdjustOutlayJudicialActivity = CreateAdjustmentActivity(IsProvisional ? ActivityDefSystemId.AdjustOutlayJudicialProvisional : ActivityDefSystemId.AdjustOutlayJudicial,
                AdjustementData.AdjustOutlayJudicial, AdjustementData.AdjustOutlayJudicialRemark);

            List<Activity> activities = m_InvoicedActivities.Concat(GetAdjustmentActivities()).ToList();
            CreatedInvoice = BuildInvoice(activities, InvoiceDate);
            if (CreatedInvoice.Invoice == null)
                CreatedInvoice.Invoice = new InvoiceInfo();
            CreatedInvoice.Invoice.InvoiceObject = HeaderData.InvoiceObject;
            // Reassigned so the transaction knows its meta data changed.
            CreatedInvoice.Invoice = CreatedInvoice.Invoice;
            NotifyPropertyChanged("CreatedInvoice");

            if (!activities.Any())
                m_StepErrors.Add(ModelStrings.InvoiceEmptyError);
            return m_StepErrors.Count == 0;
        }

        /// <summary>
        /// The adjustment activities made by ExecuteStepSummary, those of a zero amount left out.
        /// </summary>
        protected IEnumerable<Activity> GetAdjustmentActivities()
        {
            return new[] { AdjustFeeActivity, AdjustFeeJudicialActivity, AdjustOutlayActivity, AdjustOutlayJudicialActivity }.Where(x => x != null);
        }

        protected virtual ClientTransaction BuildInvoice(IEnumerable<Activity> activities, DateTime date)
        {
            return BTSubLedgerTransaction.CreateInvoiceFromActivities(Context, Matter, activities, date, HeaderData.InvoiceObject, null, CancelWIP, DraftWizard);
        }

        /// <summary>
        /// One activity of the adjustment definition for the amount, described by its remark
        /// (else by its definition); null for an amount of zero or a definition that is missing.
        /// </summary>
        private Activity CreateAdjustmentActivity(int definitionSystemId, decimal amount, string remark)
        {
            if (amount.AmountIsZero())
                return null;
            ActivityDefinition definition = BTActivityDefinition.GetActivityDefinition(definitionSystemId, Context);
            if (definition == null)
                return null;

            Activity activity = new Activity(Context);
            activity.Matter = Matter;
            activity.Definition = definition;
            activity.StartTime = InvoiceDate;
            activity.EndTime = InvoiceDate;
            activity.Quantity = 1;
            activity.UnitPrice = amount;
            activity.Amount = amount;
            activity.Description = string.IsNullOrEmpty(remark) ? definition.Description.Value : remark;
            return activity;
        }

        /// <summary>
        /// Saves the invoice built, with its activities and its accounting entry, in one
        /// transaction.
        /// </summary>
        protected virtual Status SaveInvoice()
        {
            m_StepErrors.Clear();
            if (CreatedInvoice == null)
            {
                m_StepErrors.Add(ModelStrings.InvoiceEmptyError);
                return Status.InvalidObject;
            }
            Status status = Context.Storage.Transaction(() => CreatedInvoice.Save(), true);
            if (status != Status.Success)
                m_StepErrors.AddRange(CreatedInvoice.ValidationManager.GetMessages(0));
            NotifyPropertyChanged("CreatedInvoice");
            return status;
        }

        /// <summary>
        /// Keeps the printed invoice with the saved invoice: its file, the report data (JSON) it
        /// was printed from and the report's file name.
        /// </summary>
        public Status SavePDFInTransaction(string filePath, string reportData, string reportName)
        {
            if (CreatedInvoice == null)
                return Status.InvalidObject;
            InvoiceInfo info = CreatedInvoice.Invoice ?? new InvoiceInfo();
            info.FilePath = filePath;
            info.ReportData = reportData;
            info.ReportName = reportName;
            CreatedInvoice.Invoice = info;
            return CreatedInvoice.Save();
        }

        protected void AddStepError(string message)
        {
            m_StepErrors.Add(message);
            NotifyPropertyChanged("Error");
        }

        protected bool HasStepErrors
        {
            get { return m_StepErrors.Count > 0; }
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            base.FillErrorMsg(errors, errorLevel);
            if (errorLevel == 0)
                errors.AddRange(m_StepErrors);
        }

        #endregion

        #region Printing

        /// <summary>
        /// What the invoice report prints beside the invoice: the template's options, the TEC
        /// limit date and the matters' balance before the invoice.
        /// </summary>
        public virtual RpInvoiceExtra GetInvoiceExtraInfo()
        {
            RpInvoiceExtra extra = new RpInvoiceExtra
            {
                TemplateId = HeaderData.TemplateId,
                TECLimitDate = HeaderData.MaxTECDate.GetValueOrDefault(InvoiceDate),
                PreviousBalance = SrcMatterIds.Any() ? BTFinancial.ComputeReceivable(SrcMatterIds, Context, InvoiceDate) : decimal.Zero,
                AdjustFeeRemark = AdjustementData.AdjustFeeRemark,
                AdjustFeeJudicialRemark = AdjustementData.AdjustFeeJudicialRemark,
                AdjustOutlayRemark = AdjustementData.AdjustOutlayRemark,
                AdjustOutlayJudicialRemark = AdjustementData.AdjustOutlayJudicialRemark,
                ChargeFeePercentageRemark = AdjustementData.ChargeFeePercentageRemark,
                CancelWIP = CancelWIP
            };

            InvoiceModelDef template = HeaderData.Template;
            if (template != null)
            {
                extra.PrintFeeAmount = template.PrintFeeAmount;
                extra.PrintZero = template.PrintZero;
                extra.PrintEmployeeInitial = template.PrintEmployeeInitial;
                extra.PrintActivityTime = template.PrintActivityTime;
                extra.PrintTotalTime = template.PrintTotalTime;
                extra.PrintPreviousBalance = template.PrintPreviousBalance;
                extra.PrintFeeDate = template.PrintFeeDate;
                extra.PrintOutlayDate = template.PrintOutlayDate;
                extra.PrintVentilation = template.PrintFeeBreakdown;
                extra.PrintCumulative = template.PrintFeeAndOutlayCumulative;
                extra.PrintAdvance = template.PrintAdvance;
                extra.PrintCity = template.PrintCity;
                extra.DetailActivity = template.DefaultDetailed;
                extra.PreviousBalanceToday = template.PreviousBalanceToday;
                extra.GroupActivityDateOption = template.DefaultDateOption;
                extra.CodeMappingId = template.CodeMappingId;
                extra.MappingBehaviors = template.MappingBehaviors != null ? template.MappingBehaviors.ToList() : null;
                extra.ChargeFeePercentage = template.ChargeFeePercentage.GetValueOrDefault();
                extra.FeeMajorationPercentage = template.FeeMajorationPercentage.GetValueOrDefault();
                extra.ShowPayersVentilation = template.ShowPayersVentilation.GetValueOrDefault();
                extra.GeneratePerPayers = template.GeneratePerPayers.GetValueOrDefault();
                extra.GroupAllFee = template.GroupAllFee.GetValueOrDefault();
                extra.GroupAllOutlay = template.GroupAllOutlay.GetValueOrDefault();
                if (CreatedInvoice != null)
                    extra.ChargeFeePercentageMnt = (CreatedInvoice.AllFees * extra.ChargeFeePercentage / 100).AsAmount();
            }
            return extra;
        }

        /// <summary>
        /// "Facture {number} du {date}", as the invoice report names its file; the cancellation
        /// of the work in progress has its own name.
        /// </summary>
        public string GetDefaultInvoiceFileName()
        {
            if (CancelWIP)
                return FileHelper.ReplaceInvalidFileNameCharacters(ModelStrings.CancelWIPInvoiceFileName, "_");
            string number = CreatedInvoice != null ? CreatedInvoice.Number : string.Empty;
            return FileHelper.ReplaceInvalidFileNameCharacters(string.Format(ModelStrings.InvoiceFileName, number, InvoiceDate.ToShortDateString()), "_");
        }

        #endregion
    }
}
