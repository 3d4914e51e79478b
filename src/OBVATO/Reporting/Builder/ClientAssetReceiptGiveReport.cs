/*
 * Produces a receipt document for one client-asset transaction. The receipt-taking constructor
 * copies the receipt's linked transaction id. When that id is positive and the transaction, asset,
 * matter and language are all present, it takes the report language from the matter. FetchData
 * rebuilds the transaction from TransactionId and wraps it in an RpClientAssetReceipt, using the
 * receipt comments as the asset description. It picks the matter's info bureau, or the default
 * one, to set the logo. ObjectsAsDataset then turns that receipt object into the report dataset.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using System.Data;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ClientAssetReceiptGiveReport : BaseReport, IReportBuilder
    {
        private int m_TransactionId;
        private ReceiptModel m_Receipt;
        /// <summary>
        /// With no receipt, TransactionId stays 0, so no language lookup happens here.
        /// TransactionId and Receipt must be set before FetchData.
        /// </summary>
        public ClientAssetReceiptGiveReport(Context context) : this(context, null)
        {

        }
        public ClientAssetReceiptGiveReport(Context context, ReceiptModel receipt = null): base (context)
        {

            // Necessary data to create the report
            if (receipt != null)
            {
                this.Receipt = receipt;
                this.TransactionId = receipt.LinkedToTransId;
            }

            // Get language from transaction
            if (this.TransactionId > 0)
            {
                var trans = Singleton<ClientAssetTransactionCreator>.Instance.Create(this.TransactionId, this.Context);
                // Any missing link in the chain leaves LanguageCode at the base report's value.
                if (trans != null && trans.ClientAsset != null && trans.ClientAsset.Matter != null && trans.ClientAsset.Matter.Language != null)
                {
                    this.LanguageCode = trans.ClientAsset.Matter.Language.Code;
                }
            }

            this.Title = "Reçu";
            this.SubTitle = "";
       }
        public override DataSet ObjectsAsDataset(object data)
        {
            return this.SetLogoAsDataset(data as RpClientAssetReceipt);
        }
        public override int GetReportSystemId()
        {
            return 222;
        }
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var transaction = Singleton<ClientAssetTransactionCreator>.Instance.Create(this.TransactionId, this.Context);
            var rpObject = new RpClientAssetReceipt(transaction)
            {
                AssetDescription = this.Receipt != null ? this.Receipt.Comments : string.Empty
            };

            int infobureauId = 0;
            // The matter's bureau id is read only when the whole chain from transaction to matter
            // bureau reference is present.
            if (transaction != null &&
                transaction.ClientAsset != null &&
                transaction.ClientAsset.Matter != null &&
                transaction.ClientAsset.Matter.InfoBureauRef != null)
            {
                infobureauId =  transaction.ClientAsset.Matter.InfoBureauId;
            }

            // Zero covers both a missing chain and a matter whose bureau id is 0. Both fall back
            // to the default bureau, and if there is none, SetLogo receives 0.
            if (infobureauId == 0)
            {
                var infobureau = BTInfoBureau.GetDefaultInfoBureau(this.Context);
                if (infobureau != null)
                {
                    infobureauId = infobureau.Id;
                }
            }

            // The logo is attached to rpObject, which ObjectsAsDataset later passes to
            // SetLogoAsDataset.
            this.SetLogo("ClientAsset.jpg", infobureauId, rpObject);

            return rpObject;
        }
        public override long GetCount()
        {
            return 0;
        }
        public override string DataName
        {
            get
            {
                return "Receipt";
            }
        }

        public int TransactionId
        {
            get
            {
                return this.m_TransactionId;
            }
            set
            {
                if (this.m_TransactionId != value)
                {
                    this.m_TransactionId = value;
                }
            }
        }
        public ReceiptModel Receipt
        {
            get
            {
                return this.m_Receipt;
            }
            set
            {
                if (this.m_Receipt != value)
                {
                    this.m_Receipt = value;
                }
            }
        }
    }
}
