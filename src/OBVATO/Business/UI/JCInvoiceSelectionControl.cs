/*
 * Resolves typed text into the id of a sub-ledger transaction, limited to the invoice transaction
 * types, and replaces the base edit action with an empty one.
 */
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Linq;
using System.Windows.Controls;
using static OBVATO.Business.UI.LedgerHelper;

namespace OBVATO.Business.UI
{
  public class JCInvoiceSelectionControl : JCBusinessObjectSelectionControl
  {
    public JCInvoiceSelectionControl()
      : base()
    {
    }

    protected override bool GetBusinessObjectId(string searchTxt, out int id, bool returnSingleResult)
    {
      // The incoming argument is overwritten on every call, so the lookup uses the current text of
      // m_SearchTxt.
      searchTxt = m_SearchTxt.Text;
      // The enum values are converted to ints because the lookup helper takes an int array.
      int[] types = BTSubLedgerTransaction.InvoiceTransactionTypes.Select(x => (int)x).ToArray();
      SubLedgerTransaction tmp = LookForSimilarSubLedgerTransactionNumber(this.Context, searchTxt, types, returnSingleResult);
      if (tmp != null)
      {
        id = tmp.Id;
        return true;
      }
      else
      {
        id = 0;
        return false;
      }
    }
    protected override void EditBusinessObject()
    {
    }
  }
}
