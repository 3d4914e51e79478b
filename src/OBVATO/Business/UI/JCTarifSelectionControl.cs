/*
 * Resolves a typed fee code into a fee id, scoped by an EmployeeId dependency property that
 * callers bind or set before searching.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Windows;
using static OBVATO.Business.UI.EmployeeHelper;

namespace OBVATO.Business.UI
{
  public class JCTarifSelectionControl : JCBusinessObjectSelectionControl
  {
    /// <summary>
    /// If EmployeeId is never set it stays at the registered default of 0, and that 0 is passed to
    /// the fee lookup unchanged.
    /// </summary>
    public static readonly DependencyProperty EmployeeIdProperty = DependencyProperty.Register("EmployeeId", typeof(int), typeof(JCTarifSelectionControl), new FrameworkPropertyMetadata(0));
    public JCTarifSelectionControl()
      : base()
    {

    }

    public int EmployeeId
    {
      get { return (int)GetValue(EmployeeIdProperty); }
      set { SetValue(EmployeeIdProperty, value); }
    }

    protected override bool GetBusinessObjectId(string searchTxt, out int id, bool returnSingleResult)
    {
      Fee? tmp = LookForSimilarFeeCode(this.Context, searchTxt, EmployeeId, returnSingleResult);
      if (tmp != null)
      {
        id = tmp.Id;
        return true;
      }
      else
      {
        // A null result from the lookup maps to id 0 and false, which lets the base control tell a
        // miss from a match.
        id = 0;
        return false;
      }
    }
  }
}
