/*
 * Shows statement templates from a tile. The command loads financial templates whose Type is
 * FinancialTemplateType.Statement and opens the template dialog only when the load returns
 * Status.Ok. The tile title is a fixed literal, not a BUIStrings entry.
 */
using OBVATO.Core;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;


namespace OBVATO.Business.UI
{
    public class JCStatementTemplateAdminMenuModel : JCTileItemMenuModel
    {
        public JCStatementTemplateAdminMenuModel(Context context, JCContainerManager containerManager = null)
            : base("Gestion des modèle d'état de compte", context, containerManager)
        {
            Icon = new JCIcon("ReminderIcon");
            DoCommand = new RelayCommand(x =>
            {
                FinancialTemplateCollection templates = new FinancialTemplateCollection(Context);
                if (templates.Load(new Criterion(LedgerEntity.FinancialTemplate, FinancialTemplateAttributes.Type, FinancialTemplateType.Statement)) == Status.Ok)
                {
                    AccountStatementTemplateCollectionView view = new AccountStatementTemplateCollectionView(templates, Context);
                    view.ShowDialog();
                }
            });
        }
    }
}
