using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The amounts of a payment (or credit, refund...) applied to the transactions it pays, one
    /// ClientAppliedDetailCollectionItemModel a line. The taxes of a line are checked against the
    /// tax group available to the payment; for the transactions that carry no tax (remuneration,
    /// credit card, source deduction, deposit) that check is skipped.
    /// </summary>
    public class ClientAppliedDetailCollectionModel : BusinessObjectCollectionModel<ClientAppliedDetailCollectionItemModel, AppliedDetail>
    {
        private readonly TaxGroup m_TaxGroup;
        private readonly bool m_IsWithoutTaxes;

        public ClientAppliedDetailCollectionModel(AppliedDetailCollection details, TaxGroup taxGroup, bool isTrustTransaction)
            : base(details)
        {
            m_TaxGroup = taxGroup;
            m_IsWithoutTaxes = isTrustTransaction;
            InitializeCollection();
        }

        protected override ClientAppliedDetailCollectionItemModel CreateItem(AppliedDetail sourceItem)
        {
            return new ClientAppliedDetailCollectionItemModel(sourceItem, m_IsWithoutTaxes) { TaxGroup = m_TaxGroup };
        }

        protected override AppliedDetail GetSourceItem(ClientAppliedDetailCollectionItemModel item)
        {
            return item.Detail;
        }

        public override string Name
        {
            get { return ModelStrings.ClientAppliedDetailCollection; }
        }

        /// <summary>
        /// A line added here pays from the transaction that owns the details.
        /// </summary>
        protected override void SetCollectionParent(ClientAppliedDetailCollectionItemModel item)
        {
            var details = m_SourceCollection as AppliedDetailCollection;
            var source = details != null ? details.Parent as SubLedgerTransaction : null;
            if (source != null && item.Detail.SourceRef == null)
                item.Detail.SourceRef = source;
        }
    }
}
