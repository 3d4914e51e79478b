/*
 * Copies a payer model's identity, address, ledger share and inclusion flag into a flat report
 * row, and resolves the respondent's display name from its reference.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.ValriRio.Fields;

namespace OBVATO.Reporting
{
    public class RpPayerItem
    {
        public int Id { get; set; }
        public int ActorId { get; set; }
        public string Name { get; set; }

        public string CorrespondingAddress { get; set; }

        public decimal? LedgerPercentValue { get; set; }
        public decimal? LedgerAmountValue { get; set; }

        public bool IsIncluded { get; set; }

        public int? RepondantActorId { get; set; }
        public string RepondantActorName { get; set; }

        public RpPayerItem(PayerCollectionItemModel payer)
        {
            Id = payer.Id;
            ActorId = payer.ActorId;
            Name = payer.Name;

            CorrespondingAddress = payer.CorrespondingAddress;

            LedgerPercentValue = payer.LedgerPercentValue;
            LedgerAmountValue = payer.LedgerAmountValue;
            IsIncluded = payer.IsIncluded;

            RepondantActorId = payer.RepondantActorId;
            // A missing respondent reference gives a null name, while RepondantActorId is copied
            // as is, so an id may be present without a name.
            RepondantActorName = payer.RepondantActorRef != null ? payer.RepondantActorRef.DisplayName : null;
        }
    }
}
