using System;
using Newtonsoft.Json;
using OBVATO.Core.Corporate.DataObjects;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A certificate that a multiple conversion takes shares from: its account, category and
    /// holder, the quantity it had (Balance), the amount paid for it and its date, and the
    /// quantity converted. Kept as JSON in the detail of the conversion, where the certificate
    /// number is not kept (it is read again from the certificate).
    /// </summary>
    public class MultiShareConversionSourceItem
    {
        public MultiShareConversionSourceItem()
        {
        }

        public MultiShareConversionSourceItem(ShareCertificate certificate)
        {
            CertificateId = certificate.Id;
            Number = certificate.Number;
            ShareAccount account = certificate.IssuedFrom?.CreditAccount;
            if (account != null)
            {
                AccountId = account.Id;
                CategoryId = account.CategoryId;
                CorpoActorId = account.CorpoActorId;
            }
        }

        public int CertificateId { get; set; }

        [JsonIgnore]
        public string Number { get; set; }

        public int AccountId { get; set; }

        public int CategoryId { get; set; }

        public int CorpoActorId { get; set; }

        /// <summary>
        /// The quantity of the certificate when the conversion is made.
        /// </summary>
        public decimal Balance { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// The amount paid for the certificate's shares.
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// The quantity converted.
        /// </summary>
        public decimal Quantity { get; set; }
    }
}
