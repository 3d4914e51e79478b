/*
 * Builds a receipt for one sub-ledger transaction with the same steps as ReceiptPaymentReport;
 * only the report system id differs. The constructor loads the transaction only to adopt its
 * matter's language. FetchData reloads it, wraps it in an RpReceipt and attaches a logo by info
 * bureau, with a default-bureau fallback. ObjectsAsDataset converts that RpReceipt into a DataSet.
 */
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core;
using OBVATO.SYRANOR;
using OBVATO.MesuroMaitre.DataContracts;

using System.Data;
using System.Threading;
using OBVATO.Core.Caching.Events;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Reporting.Builder
{
    public class ReceiptRefundReport : BaseReport, IReportBuilder
    {
        #region VARIABLES
        private int m_TransactionId;
        #endregion VARIABLES

        #region CONSTRUCTORS
        public ReceiptRefundReport(Context context)
            : this(context, 0)
        { }

        public ReceiptRefundReport(Context context, int transId)
            : base(context)
        {
            this.TransactionId = transId;
            // With id 0 there is nothing to look up, so the base report's language stays in
            // effect. A null transaction, matter or language has the same result.
            if (this.TransactionId > 0)
            {
                var trans = Utilities.Singleton<SubLedgerTransactionCreator>.Instance.Create(this.TransactionId, this.Context);
                if (trans != null && trans.MatterRef != null && trans.MatterRef.Language != null)
                {
                   // for reports with no langauges filters then use preferred language
                    this.LanguageCode = trans.MatterRef.Language.Code;
                }
            }

            this.Title = "Reçu";
            this.SubTitle = "";
        }
        #endregion CONSTRUCTORS

        #region METHODS
        public override int GetReportSystemId()
        {
            return 215;
        }

        public override DataSet ObjectsAsDataset(object data)
        {
            // The as cast yields null for any object that is not an RpReceipt, so the data passed
            // in should be what FetchData returned.
            return this.SetLogoAsDataset(data as RpReceipt);
        } // ObjectsAsDataset

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The transaction is reloaded rather than kept from the constructor, so FetchData
            // follows the current TransactionId.
            var trust = Utilities.Singleton<SubLedgerTransactionCreator>.Instance.Create(this.TransactionId, this.Context);
            var n = new RpReceipt(trust);

            // The info bureau id is used only when the matter has a bureau reference. Otherwise,
            // or when the id is 0, the default bureau is tried next.
            var matterID = 0;
            if (trust.MatterRef != null && trust.MatterRef.InfoBureauRef != null)
            {
                matterID = trust.MatterRef.InfoBureauId;
            }
            if (matterID == 0)
            {
                // If no default bureau exists, matterID stays at 0 when it is handed to SetLogo.
                var defaultInfoBureau = Core.BusinessTools.BTInfoBureau.GetDefaultInfoBureau(this.Context);
                if (defaultInfoBureau != null)
                {
                    matterID = defaultInfoBureau.Id;
                }
            }

            this.SetLogo("Receipt.jpg", matterID, n);
            return n;
        } // FetchData

        public override long GetCount()
        {
            return 0;
        } // GetCount
        #endregion METHODS

        #region PROPERTIES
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
                return m_TransactionId;
            }
            set
            {
                if (this.m_TransactionId != value)
                {
                    this.m_TransactionId = value;
                }
            }
        }
        #endregion PROPERTIES
    } // CLASS
} // NAMESPACE
