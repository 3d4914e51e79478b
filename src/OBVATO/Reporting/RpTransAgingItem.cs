/*
 * Builds one transaction's aging row. The base constructor copies the bucket amounts from the
 * report item, then the ledger transaction is wrapped as a journal transaction and the matter
 * details are looked up by matter id and context. Both wrapped objects are internal and exposed
 * through flat Trans-prefixed and Matter-prefixed properties.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Reporting
{
    public class RpTransAgingItem : RpAmountAgingItem
    {
        public RpTransAgingItem(AccountAgingReportItem mnt, SubLedgerTransaction trans)
            : base(mnt)
        {
            Trans = new RpARJournalTransaction(trans);
            Matter = RpMatterInfos.CreateWithCache(trans.MatterId, trans.Context);
        }

        internal RpARJournalTransaction Trans { get; set; }

        /// <summary>
        /// The Trans-prefixed properties fall back to 0, an empty string, null or -1 when Trans is
        /// null, whereas the Matter-prefixed ones below have no such guard.
        /// </summary>
        public int TransId => Trans != null ? Trans.Id : 0;

        public string TransNumber => Trans != null ? Trans.TransNumber : "";

        /// <summary>
        /// A null date here makes the row sort first within RpMatterAgingItem.
        /// </summary>
        public System.DateTime? TransDate => Trans != null ? Trans.TransDate : default(System.DateTime?);

        public string TransType => Trans != null ? Trans.TransType : "";

        public string TransReference => Trans != null ? Trans.Reference : "";

        public string TransDescription => Trans != null ? Trans.Description : "";

        /// <summary>
        /// Returns -1 both when there is no transaction and when its PriceMode has no value.
        /// </summary>
        public int TransPriceModeSystemId => Trans != null ? ((Trans.PriceMode.HasValue ? Trans.PriceMode.Value : -1)) : -1;

        public string TransPriceMode => Trans != null ? Trans.PriceModeString : "";

        internal RpMatterInfos Matter { get; set; }

        /// <summary>
        /// The Matter-prefixed properties read through Matter directly and throw if it is null.
        /// </summary>
        public int MatterMatterId => Matter.MatterId;

        public string MatterMatterNumber => Matter.MatterNumber;

        public System.DateTime? MatterOpenDate => Matter.OpenDate;

        public System.DateTime? MatterEndDate => Matter.EndDate;

        public int MatterClientId => Matter.ClientId;

        public string MatterClientName => Matter.ClientName;

        public string MatterClientNumber => Matter.ClientNumber;

        public string MatterClientPhone => Matter.ClientPhone;

        public int MatterERDId => Matter.ERDId;

        public string MatterERDName => Matter.ERDName;

        public int MatterERCId => Matter.ERCId;

        public string MatterERCName => Matter.ERCName;

        public string MatterMatterDescription => Matter.MatterDescription;

        public string MatterMatterType => Matter.MatterType;

        public string MatterPriceMode => Matter.PriceMode;

        public int MatterPriceModeSystemId => Matter.PriceModeSystemId;

        public decimal MatterFlatRateAmount => Matter.FlatRateAmount;

        public System.Collections.Generic.List<RpNoteRow> MatterNotes => Matter.Notes;

        public string MatterMatterState => Matter.MatterState;

        public int MatterInfoBureauId => Matter.InfoBureauId;

        public string MatterInfoBureauIdentifiant => Matter.InfoBureauIdentifiant;
    }
}
