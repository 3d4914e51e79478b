using System;
using System.Data;
using System.Linq;
using System.Threading;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Utilities;


namespace OBVATO.Reporting.Builder
{
  /// <summary>
  /// Archive recept to the client (for trust, fedex or other)
  /// </summary>
  public class ClientAssetReceiptTakeReport : BaseReport, IReportBuilder
  {
    private int m_TransactionId = 0;
    /// <summary>
    /// Transaction client asset identifier
    /// </summary>
    public int TransactionId { get { return m_TransactionId; } set { if (m_TransactionId != value) { m_TransactionId = value; } } }

    private OBVATO.Business.Model.ReceiptModel m_Receipt = null;
    /// <summary>
    /// Receipt informations
    /// </summary>
    public OBVATO.Business.Model.ReceiptModel Receipt { get { return m_Receipt; } set { if (m_Receipt != value) { m_Receipt = value; } } }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="context">Context</param>
    public ClientAssetReceiptTakeReport(OBVATO.Core.DataObjects.Context context) : this(context, null)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="context">Context</param>
    /// <param name="receipt">Receipt informations</param>
    public ClientAssetReceiptTakeReport(OBVATO.Core.DataObjects.Context context, OBVATO.Business.Model.ReceiptModel receipt = null) : base(context)
    {
      // Without a receipt, TransactionId stays 0 here, so the language lookup below is skipped.
      // Setting TransactionId later does not change the language.
      if (receipt != null)
      {
        this.Receipt = receipt;
        this.TransactionId = receipt.LinkedToTransId;
      }

      // Only a positive id is looked up. Zero leaves the base report's language unchanged.
      if (this.TransactionId > 0)
      {
        ClientAssetTransaction clientAssetTransaction = Singleton<ClientAssetTransactionCreator>.Instance.Create(this.TransactionId, this.Context);

        // Every link from the transaction to the matter's language must be present. Otherwise the
        // base language is kept.
        if (clientAssetTransaction != null && clientAssetTransaction.ClientAsset != null && clientAssetTransaction.ClientAsset.Matter != null && clientAssetTransaction.ClientAsset.Matter.Language != null)
        {
          this.LanguageCode = clientAssetTransaction.ClientAsset.Matter.Language.Code;
        }
      }

      this.Title = "Reçu";
      this.SubTitle = "";
    }

    /// <summary>
    /// Convert le data en dataset
    /// </summary>
    /// <param name="data">Data to convert</param>
    /// <returns>Dataset</returns>
    public override DataSet ObjectsAsDataset(object data)
    {
      RpClientAssetReceipt report = data as RpClientAssetReceipt;

      return base.SetLogoAsDataset(report);
    }

    /// <summary>
    /// retourne le system ID associer a l’ecran transaction
    /// </summary>
    /// <returns>System ID</returns>
    public override int GetReportSystemId()
    {
      return 218;
    }

    /// <summary>
    /// Gets data from database
    /// </summary>
    /// <returns>données</returns>
    public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?))
    {
      // The transaction is loaded again here, so it reflects the current TransactionId rather than
      // the one seen in the constructor.
      var clientAssetTransaction = Singleton<ClientAssetTransactionCreator>.Instance.Create(this.TransactionId, this.Context);

      var report = new RpClientAssetReceipt(clientAssetTransaction);

      // With no receipt, the description is an empty string, never null.
      report.AssetDescription = Receipt != null ? Receipt.Comments : String.Empty;

      int infoBureauId = 0;

      // The matter's office id is read only when the matter has an office reference.
      if (clientAssetTransaction != null && clientAssetTransaction.ClientAsset != null && clientAssetTransaction.ClientAsset.Matter != null && clientAssetTransaction.ClientAsset.Matter.InfoBureauRef != null)
      {
        infoBureauId = clientAssetTransaction.ClientAsset.Matter.InfoBureauId;
      }

      // If no default office exists either, 0 is passed on to SetLogo.
      if (infoBureauId == 0)
      {
        InfoBureau infoBureau = OBVATO.Core.BusinessTools.BTInfoBureau.GetDefaultInfoBureau(this.Context);
        if (infoBureau != null)
        {
          infoBureauId = infoBureau.Id;
        }
      }


      this.SetLogo("ClientAsset.jpg", infoBureauId, report);

      return report;
    }

    /// <summary>
    /// Gets count from database
    /// </summary>
    /// <returns>count</returns>
    public override long GetCount()
    {
      // The count is always 0.
      return 0L;
    }

    /// <summary>
    /// Name of data
    /// </summary>
    public override string DataName
    {
      get
      {
        return "Receipt";
      }
    }
  }
}
