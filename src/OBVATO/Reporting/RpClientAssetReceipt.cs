/*
 * Builds a printable receipt from one client asset transaction, turning linked actors into display
 * names and the asset's matter and office into report objects. The logo members are excluded from
 * data-contract and JSON serialization and are not set by the constructor.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Receipt of a client's asset kept in trust: who gave it, who received it, when, what and where it
    /// is kept, for the matter of the asset and its office (the logo is the office's).
    /// </summary>
    public class RpClientAssetReceipt : IReportWithLogo
    {
        public RpClientAssetReceipt(ClientAssetTransaction transaction)
        {
            // A null transaction gives an empty receipt with every member left at its default
            // rather than an exception.
            if (transaction == null)
                return;

            Number = transaction.ReceiptNumber;
            Date = transaction.Date;
            TransactionType = transaction.Type.GetEnumDescription();
            // A linked actor's display name wins over the free-text name, so the text name shows
            // only when no actor is linked.
            FromName = transaction.FromActor != null ? transaction.FromActor.DisplayName : transaction.FromName;
            ToName = transaction.ToActor != null ? transaction.ToActor.DisplayName : transaction.ToName;
            AssetLocation = transaction.AssetLocation;

            ClientAsset asset = transaction.ClientAsset;
            if (asset != null)
            {
                // A null Type gives an empty string; otherwise the text of its underlying value.
                AssetType = asset.Type != null ? asset.Type.Value.ToString() : string.Empty;
                Matter = new RpMatterInfos(asset.Matter);
                // Office stays null when the asset has no matter or that matter has no
                // InfoBureauRef.
                if (asset.Matter != null && asset.Matter.InfoBureauRef != null)
                    Office = new RpActorItem(asset.Matter.InfoBureauRef, false);
            }
        }

        public string Number { get; set; }
        public DateTime? Date { get; set; }
        public string TransactionType { get; set; }
        public string FromName { get; set; }
        public string ToName { get; set; }
        public string AssetType { get; set; }
        public string AssetDescription { get; set; }
        public string AssetLocation { get; set; }
        public RpMatterInfos Matter { get; set; }
        public RpActorItem Office { get; set; }

        #region IReportWithLogo

        [IgnoreDataMember, JsonIgnore]
        public byte[] Logo { get; set; }

        [IgnoreDataMember, JsonIgnore]
        public bool HasLogo { get; set; }

        #endregion
    }
}
