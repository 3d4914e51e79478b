using OBVATO.Classes;

namespace OBVATO.Core.UI.Behaviors
{
    /// <summary>
    /// The topics of the screens that pick the documents of a financial template; a screen passes
    /// its topic as the system id of the report whose templates it lists (the invoice report, the
    /// account statement report).
    /// </summary>
    public enum HelpTopic
    {
        FinancialDocumentsTemplateSelectionControl = ReportSystemIds.ARClientInvoice,
        AccountStatementDocumentsTemplateSelectionControl = ReportSystemIds.ARAccountStatement,
    }
}
