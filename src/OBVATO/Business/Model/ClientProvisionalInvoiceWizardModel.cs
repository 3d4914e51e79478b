using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The provisional invoice wizard (an advance asked of the client): the parameters and the
    /// payers, the amounts of fees and outlays asked (the adjustments, as provisional adjustment
    /// activities), the preview, then the saved provisional invoice
    /// (BTSubLedgerTransaction.CreateProvisionalInvoice). No activity of the matter is billed.
    /// </summary>
    public class ClientProvisionalInvoiceWizardModel : ClientInvoiceWizardModel
    {
        private List<PayerCollectionItemModel> m_Payers;
        private ClientModel m_Client;

        public ClientProvisionalInvoiceWizardModel(Context context, int[] matterIds, int mainMatterId)
            : base(context, matterIds, mainMatterId)
        {
        }

        protected override bool IsProvisional
        {
            get { return true; }
        }

        /// <summary>
        /// The payers of the matter; those included share the invoice, by amount or percentage.
        /// </summary>
        public List<PayerCollectionItemModel> Payers
        {
            get
            {
                if (m_Payers == null)
                {
                    m_Payers = Matter != null
                        ? BTIntervenor.GetPayers(Matter).Select(x => new PayerCollectionItemModel(x)).ToList()
                        : new List<PayerCollectionItemModel>();
                }
                return m_Payers;
            }
        }

        /// <summary>
        /// The client (client card) of the matter; null when the matter has none.
        /// </summary>
        public ClientModel Client
        {
            get
            {
                if (m_Client == null && Matter != null)
                {
                    Intervenor client = BTIntervenor.GetClient(Matter);
                    ClientBO clientBO = client != null && client.Actor != null ? BTActor.GetClientBO(client.Actor, false) : null;
                    if (clientBO != null)
                        m_Client = new ClientModel(clientBO, client.Actor);
                }
                return m_Client;
            }
        }

        protected override void InitializeSteps()
        {
            AddStep(InvoiceStep.Params, ModelStrings.InvoiceParamStep);
            AddStep(InvoiceStep.Adjustments, ModelStrings.SummaryAndAdjustement);
            AddStep(InvoiceStep.Preview, ModelStrings.InvoicePreviewStep);
            AddStep(InvoiceStep.Done, ModelStrings.InvoiceSummaryStep);
        }

        /// <summary>
        /// Besides the template, at least one payer is included, and the percentages of the
        /// payers included that give one add up to 100.
        /// </summary>
        public override Status ValidateStepParams()
        {
            Status status = base.ValidateStepParams();
            var included = Payers.Where(x => x.IsIncluded).ToList();
            if (Payers.Any() && !included.Any())
                AddStepError(ModelStrings.InvoiceSelectPayersErr);
            else if (included.Any(x => x.LedgerPercentValue.HasValue)
                && included.Sum(x => x.LedgerPercentValue.GetValueOrDefault()).AmountNotEqual(100m))
                AddStepError(ModelStrings.InvoicePayersRepartErr);
            return HasStepErrors ? Status.InvalidObject : status;
        }

        /// <summary>
        /// The provisional invoice bills the amounts asked only: the list of activities billed is
        /// its adjustment activities.
        /// </summary>
        public override bool ExecuteStepSummary()
        {
            InvoicedActivities = new List<Activity>();
            bool result = base.ExecuteStepSummary();
            InvoicedActivities = GetAdjustmentActivities().ToList();
            return result;
        }

        protected override ClientTransaction BuildInvoice(IEnumerable<Activity> activities, System.DateTime date)
        {
            return BTSubLedgerTransaction.CreateProvisionalInvoice(Context, activities, date, null);
        }

        /// <summary>
        /// The payers included carry the invoice: their amount, else their percentage of its total.
        /// </summary>
        protected override Status SaveInvoice()
        {
            var included = Payers.Where(x => x.IsIncluded).ToList();
            if (CreatedInvoice != null && included.Any())
            {
                CreatedInvoice.Payors.Clear();
                foreach (PayerCollectionItemModel payer in included)
                {
                    SubLedgerTransactionPayor payor = new SubLedgerTransactionPayor(Context);
                    payor.ActorId = payer.ActorId;
                    payor.TransactionRef = CreatedInvoice;
                    payor.Amount = payer.LedgerAmountValue ?? (CreatedInvoice.TotalTransAmount * payer.LedgerPercentValue.GetValueOrDefault() / 100).AsAmount();
                    CreatedInvoice.Payors.Add(payor);
                }
            }
            return base.SaveInvoice();
        }

        public override RpInvoiceExtra GetInvoiceExtraInfo()
        {
            RpInvoiceExtra extra = base.GetInvoiceExtraInfo();
            extra.Payers = Payers.Select(x => new InvoicePayers
            {
                Actor = x.Intervenor.Actor,
                IsIncluded = x.IsIncluded,
                PayPercent = x.LedgerPercentValue,
                PayAmount = x.LedgerAmountValue,
                Address = x.CorrespondingAddressRef,
                ReferenceNumber = x.ReferenceNumber,
                IsClient = x.IsClient,
                Respondant = x.RepondantActorRef,
                RespondantReferenceNumber = x.RepondantReferenceNumber
            }).ToList();
            return extra;
        }
    }
}
