/*
 * Builds a receipt for one sub-ledger transaction. The constructor loads the transaction only to
 * take its matter's language as the report language. FetchData loads it again, wraps it in an
 * RpReceipt and attaches a logo chosen by info bureau, falling back to the default bureau.
 * ObjectsAsDataset then turns that same RpReceipt into a DataSet.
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
    public class ReceiptPaymentReport : BaseReport, IReportBuilder
    {
        #region VARIABLES
        private int m_TransactionId;
        #endregion VARIABLES

        #region CONSTRUCTORS
        public ReceiptPaymentReport(Context context)
            : this(context, 0)
        { }

        public ReceiptPaymentReport(Context context, int transId)
            : base(context)
        {
            this.TransactionId = transId;
            // Id 0, the default from the one-argument constructor, skips the lookup. A null
            // transaction, matter or language also leaves the base report's language in place.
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
            return 213;
        }

        public override DataSet ObjectsAsDataset(object data)
        {
            // The as cast gives null for anything other than an RpReceipt, so this expects the
            // object returned by FetchData.
            return this.SetLogoAsDataset(data as RpReceipt);
        } // ObjectsAsDataset

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The transaction is loaded anew instead of reusing the constructor's lookup, so a
            // TransactionId set through the property after construction is the one used here.
            var trust = Utilities.Singleton<SubLedgerTransactionCreator>.Instance.Create(this.TransactionId, this.Context);
            var n = new RpReceipt(trust);

            // matterID starts at 0 and takes the matter's InfoBureauId only when the matter has an
            // info bureau reference. A value still at 0 afterwards, including a stored id of 0,
            // falls through to the default bureau.
            var matterID = 0;
            if (trust.MatterRef != null && trust.MatterRef.InfoBureauRef != null)
            {
                matterID = trust.MatterRef.InfoBureauId;
            }
            if (matterID == 0)
            {
                // If there is no default bureau either, matterID stays 0 and is passed to SetLogo
                // as is.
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
