/*
 * Resolves search text into a matter id, searching with SupplierMatterOnly and a true flag. When
 * the match is a child of a matter whose MatterTypeSystemId is 20, the user is warned and the
 * parent's id is selected instead.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Windows.Controls;
using static OBVATO.Business.Model.ModelStrings;

namespace OBVATO.Business.UI
{
  public class JCFinancialMatterSelectionControl : JCMatterSelectionControl
  {
    public JCFinancialMatterSelectionControl()
      : base()
    {
    }

    protected override bool GetBusinessObjectId(string? searchTxt, out int id, bool returnSingleResult)
    {
      Matter? tmp = MatterHelper.LookForSimilarMatterNumber(Context, searchTxt, returnSingleResult, null, SupplierMatterOnly, true);
      if (tmp != null)
      {
        // Even in this redirect case the method returns true, so the caller treats the parent as a
        // successful selection.
        if (tmp.Parent != null && tmp.Parent.MatterTypeSystemId == 20)
        {
          JCMsgBox.ShowWarning(CantDoInvoiceInGeneralInvoiceChildrenMatter);
          id = tmp.ParentId;
        }
        else
        {
          id = tmp.Id;
        }
        return true;
      }
      else
      {
        id = 0;
        return false;
      }
    }
  }
}
