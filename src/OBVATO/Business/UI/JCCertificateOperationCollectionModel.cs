/*
 * Shows the certificate operations of a share transaction as a read-only grid sorted by issue
 * date, with only the quantity column open to editing. The constructor flag canModifyQuantity
 * decides whether the balance column is added, whether quantity is editable and validated, and the
 * span exposed to the layout. Adding and removing rows is always disabled, so the grid edits only
 * existing operations.
 */
using System.Collections;
using System.Collections.Generic;

using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public class JCCertificateOperationCollectionModel: JCBusinessObjectCollectionView<CertificateOperation>
    {
        #region constructor

        public JCCertificateOperationCollectionModel(IList collection, bool canModifyQuantity, bool showSaveCancel = false) : base(collection, showSaveCancel)
        {
            // Each column's UniqueTag is built from this tag, so the tag must be set before the
            // columns are created.
            this.ModelUniqueTag = "JCCertificateOperationCollectionModel";

            m_canModifyQuantity = canModifyQuantity;

            this.ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.CertificateOperationNumber, "Certificate.Number", true) { IsReadOnly = true, IsSortable = true, UniqueTag = this.ModelUniqueTag + ".Number" });
            this.ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionDate, "Certificate.IssuedFrom.Date", false, false, new JCDateOptionalTimeConverter()) { IsReadOnly = true, IsSortable = true , UniqueTag = this.ModelUniqueTag + ".Date"});
            this.ColumnDefinitions.Add(new JCDecimalColumnDefinition(UIStrings.ShareTransactionNumberOfShares, "Certificate.IssuedFrom.CreditedQuantity", false) { IsReadOnly = true, IsSortable = true, StringFormat = "0.####", UniqueTag = this.ModelUniqueTag + ".CreditedQty" });
            // The balance column appears only when quantity can be changed, giving the grid five
            // columns in that case and four otherwise, the last being the zero-width blank one.
            if (canModifyQuantity)
            {
                this.ColumnDefinitions.Add(new JCDecimalColumnDefinition(UIStrings.CertificateOperationBalance, "Certificate.Balance") { IsReadOnly = true, StringFormat = "0.####", UniqueTag = this.ModelUniqueTag + ".Balance" });
            }
            // Validation and editing of Quantity both follow the same flag: true gives an
            // editable, validated column, false a read-only one.
            this.ColumnDefinitions.Add(new JCDecimalColumnDefinition(UIStrings.CertificateOperationQuantity, "Quantity") { ValidateOnError = (canModifyQuantity == true), IsReadOnly = !canModifyQuantity, StringFormat = "0.####", UniqueTag = this.ModelUniqueTag + ".Quantity" });
            this.ColumnDefinitions.Add(new JCTextColumnDefinition("", "") { Width = 0, IsReadOnly = true });

            AddExportToExcelToolbarButton();
        }

        #endregion

        #region properties

        private CertificateOperationCollection CertificateOperations
        {
            get { return this.Collection as CertificateOperationCollection; }
        }
        
        private bool m_canModifyQuantity;
        public bool CanModifyQuantity
        {
            get { return m_canModifyQuantity; }
        }

        public int BalanceColumnSpan
        {
            // Pairs with the optional balance column: 1 when it is present, 2 when it is absent so
            // the neighbouring element can span its space.
            get { return CanModifyQuantity == true ? 1 : 2; }
        }

        #endregion

        #region IModel

        public override string Name
        {
            get { return Core.UI.UIStrings.CertificateOperations; }
        }

        protected override object CreateNewItem(object parameter)
        {
            // The operation gets no context and is tied to the transaction that owns the
            // collection; with adding disabled below, the add command does not reach this.
            return new CertificateOperation(null) { Transaction = this.CertificateOperations.Parent as ShareTransaction };
        }

        public override void AttachCollection()
        {
            base.AttachCollection();

            if (CollectionView != null)
            {
                CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Certificate.IssuedFrom.Date", System.ComponentModel.ListSortDirection.Ascending));
            }
        }

        /// <summary>
        /// Always false, so the add and remove commands stay disabled whatever the parameter.
        /// </summary>
        protected override bool CanExecuteAddItem(object parameter)
        {
            return false;
        }

        protected override bool CanExecuteRemoveItem(object parameter)
        {
            return false;
        }

        #endregion
    }
}
