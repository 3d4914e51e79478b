/*
 * A read-only list of share certificates, shown as a pivot report with columns for number,
 * category, shareholder and balance, sorted by number. It is built with a null Context, its right
 * toolbar is cleared, its filter pane starts open, and it offers export to Excel. The filter is
 * applied once in the constructor and again each time the default view is built.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using BT = OBVATO.Core.BusinessTools;
using CORP = OBVATO.Core.Corporate;
using JCCore = OBVATO.Core;
using JCCUtil = OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI.Methods;
using OBVATO.Core.UI;


namespace OBVATO.Business.UI
{
    public class ShareCertificateCollectionModel : JCCollectionView
    {
        /// <summary>
        /// The base receives a null Context, so nothing here may depend on Context.
        /// </summary>
        public ShareCertificateCollectionModel(IList collection, JCContainerManager containerManager)
            : base(collection, (Context)null, containerManager, false)
        {
            this.ModelUniqueTag = "ShareCertificateCollectionModel";

            this.Title = UIStrings.MenuCurrentsCertificate;

            // Cleared before the export button is added at the end of the constructor.
            this.RightToolbarItems.Clear();

            this.FilterWindowIsOpen = true;

            // Each UniqueTag is this model's tag plus the bound property, which keeps column tags
            // distinct from other models'.
            this.ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.CertificateOperationNumber, "Number", true, false)
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = this.ModelUniqueTag + ".Number",
            });

            // The whole IssuedFrom object is bound, and the converter produces the category text
            // from it.
            this.ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionCategory, "IssuedFrom", false, true, new JCShareTransactionCreditedCategorieConverter())
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = this.ModelUniqueTag + ".IssuedFrom",
            });

            this.ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareTransactionShareholder, "IssuedFrom.CreditAccount.CorpoActorRef.Actor.DisplayName", true, false)
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = this.ModelUniqueTag + ".ActorName",
            });

            // The "0.####" format shows up to four decimals and drops trailing zeros, so 12.50000
            // shows as 12.5 and 3 shows as 3.
            this.ColumnDefinitions.Add(new JCDecimalColumnDefinition(UIStrings.CertificateOperationBalance, "Balance")
            {
                Width = 120,
                IsReadOnly = true,
                IsSortable = true,
                StringFormat = "0.####",
                HorizontalAlignment = HorizontalAlignment.Right,
                UniqueTag = this.ModelUniqueTag + ".Balance",
            });

            this.InitializeCustomFilters(typeof(OBVATO.Core.Corporate.DataObjects.ShareCertificate));

            // Runs after the custom filters are initialised so that they take effect from the
            // start.
            this.UpdateFilter();

            this.AddExportToExcelToolbarButton();
        }

        #region Methods

        public override void AttachCollection()
        {
            base.AttachCollection();

            if (this.CollectionView != null)
            {
                // Added after the base attach, and only when a CollectionView exists.
                this.CollectionView.SortDescriptions.Add(new SortDescription("Number", ListSortDirection.Ascending));
            }
        }

        protected override object GetId(object item)
        {
            // Items are identified by their hash code, so identity follows the item type's
            // GetHashCode.
            return item.GetHashCode();
        }
        #endregion

        #region ContainerModel

        protected override FrameworkElement GetDefaultControl()
        {
            // The filter is reapplied each time a new pivot report control is built, before the
            // control receives this model as its DataContext.
            this.UpdateFilter();
            return new JCPivotReportControl() { DataContext = this };
        }

        #endregion
    }
}
