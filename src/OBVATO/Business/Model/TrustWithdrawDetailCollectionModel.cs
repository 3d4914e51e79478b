using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The lines of a trust withdrawal, one TrustWithdrawDetailItemModel a trust transaction; a
    /// line added takes the withdrawal's date.
    /// </summary>
    public class TrustWithdrawDetailCollectionModel : BusinessObjectCollectionModel<TrustWithdrawDetailItemModel, TrustTransaction>
    {
        private readonly ObservableItemCollection<TrustTransaction> m_Details;
        private readonly DateTime? m_Date;

        public TrustWithdrawDetailCollectionModel(ObservableItemCollection<TrustTransaction> details, DateTime? date, bool canEdit, Context context)
            : base(details)
        {
            m_Details = details;
            m_Date = date;
            CanEdit = canEdit;
            Context = context;
            InitializeCollection();
        }

        public Context Context { get; private set; }

        /// <summary>
        /// Whether the lines may be changed (the withdrawal's header may).
        /// </summary>
        public bool CanEdit { get; set; }

        /// <summary>
        /// The trust transactions of the lines.
        /// </summary>
        public ObservableItemCollection<TrustTransaction> GetSourceCollection()
        {
            return m_Details;
        }

        protected override TrustWithdrawDetailItemModel CreateItem(TrustTransaction sourceItem)
        {
            return new TrustWithdrawDetailItemModel(sourceItem, Context);
        }

        protected override TrustTransaction GetSourceItem(TrustWithdrawDetailItemModel item)
        {
            return item.Detail;
        }

        public override string Name
        {
            get { return ModelStrings.TrustWithdrawDetailCollection; }
        }

        protected override void SetCollectionParent(TrustWithdrawDetailItemModel item)
        {
            if (!item.TrustWithdrawDate.HasValue)
                item.TrustWithdrawDate = m_Date;
        }
    }
}
