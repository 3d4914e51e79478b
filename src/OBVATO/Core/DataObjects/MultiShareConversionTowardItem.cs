using OBVATO.Core.Corporate.DataObjects;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A category that a multiple conversion gives shares of (one child transaction of the
    /// conversion): the transaction (TransId, 0 while new), its operation, the category, the
    /// quantity and amount, whether a certificate is issued and its number. IsStockBalance marks
    /// the rows that only adjust the stock balance.
    /// </summary>
    public class MultiShareConversionTowardItem
    {
        public MultiShareConversionTowardItem()
        {
        }

        /// <summary>
        /// The row of a child transaction already saved.
        /// </summary>
        public MultiShareConversionTowardItem(ShareTransaction transaction)
        {
            TransId = transaction.Id;
            Operation = transaction.Operation;
            IsStockBalance = transaction.Operation == ShareOperations.StockBalance;
            CategoryId = transaction.CreditAccount != null ? transaction.CreditAccount.CategoryId : 0;
            Quantity = transaction.CreditedQuantity;
            Amount = transaction.TotalPaid;
            ShareCertificate certificate = transaction.CertificateIssued;
            UseCertificate = certificate != null;
            NewCertificateNumber = certificate?.Number;
        }

        /// <summary>
        /// The child transaction (0 while it is not saved).
        /// </summary>
        public int TransId { get; set; }

        public ShareOperations Operation { get; set; }

        public bool IsStockBalance { get; set; }

        public int CategoryId { get; set; }

        public decimal Quantity { get; set; }

        public decimal Amount { get; set; }

        /// <summary>
        /// A certificate is issued for the shares.
        /// </summary>
        public bool UseCertificate { get; set; }

        public string NewCertificateNumber { get; set; }
    }
}
