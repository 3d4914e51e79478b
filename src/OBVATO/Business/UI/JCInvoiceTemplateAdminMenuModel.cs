/*
 * Admin tile that loads the financial templates of the invoice type and opens them in a modal
 * collection view. The view opens only when loading succeeds.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using System;

namespace OBVATO.Business.UI
{
    public class JCInvoiceTemplateAdminMenuModel : JCTileItemMenuModel
    {
        public JCInvoiceTemplateAdminMenuModel(Context context, JCContainerManager containerManager = null)
            : base("Gestion des modèle de facture", context, containerManager)
        {
            Icon = new JCIcon("ReminderIcon");

            DoCommand = new RelayCommand(x =>
            {
                FinancialTemplateCollection coll = new FinancialTemplateCollection(Context);
                // The criterion keeps only templates whose Type equals Invoice; any status other
                // than Loaded skips the view.
                if (coll.Load(new Criterion(LedgerEntity.FinancialTemplate, FinancialTemplateAttributes.Type, FinancialTemplateType.Invoice,Criterion.Operators.Equal)) == Status.Loaded)
                {
                    InvoiceTemplateCollectionView view = new InvoiceTemplateCollectionView(coll, Context);
                    view.ShowDialog();
                }
            });
        }
    }
}
