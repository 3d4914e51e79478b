/*
 * Adds a tile menu entry with the period-closing caption and the CloseFinancialYearIcon icon. Its
 * command opens the fiscal period closing wizard as a modal dialog built on the menu's Context.
 */
using OBVATO.Business.Model;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using System;
using System.Windows;
using OBVATO.Business.UI.Views.Ledger;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Tile menu model to close a fiscal period
    /// </summary>
    public class JCCloseFiscalPeriodMenuModel : JCTileItemMenuModel
    {
        public JCCloseFiscalPeriodMenuModel(Context context, JCContainerManager containerManager = null)
            : base(ModelStrings.TxtClosePeriodYear, context, containerManager)
        {
            Icon = new JCIcon("CloseFinancialYearIcon");
            DoCommand = new NamedRelayCommand(BUIStrings.ManageOfficeTitle,
                new Action<object>(
                 x =>
                 {
                     // A new wizard is built each time the command runs, and the command argument
                     // x is ignored.
                     var wizard = new CloseFiscalPeriodWizardView(Context);
                     wizard.ShowDialog();
                 }));
        }
    }
}
