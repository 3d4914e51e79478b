/*
 * Resolves typed search text into the id of an Excel template through the GetBusinessObjectId
 * override. The lookup is narrowed by the optional DataType value, which callers bind or set on
 * the control.
 */
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.UI;
using System.Windows;
using static OBVATO.Business.UI.ReportTemplateHelper;

namespace OBVATO.Business.UI
{
  public class JCExcelTemplateSelectionControl : JCBusinessObjectSelectionControl
  {
    public static readonly DependencyProperty DataTypeProperty = DependencyProperty.Register("DataType", typeof(int?), typeof(JCExcelTemplateSelectionControl), new FrameworkPropertyMetadata(null));
    public JCExcelTemplateSelectionControl()
          : base()
    {

    }
    public int? DataType
    {
      get { return (int?)GetValue(DataTypeProperty); }
      set { SetValue(DataTypeProperty, value); }
    }
    protected override bool GetBusinessObjectId(string searchTxt, out int id, bool returnSingleResult)
    {
      // DataType defaults to null, as registered in the metadata. It is passed to the helper as
      // is, with the context and the single-result flag.
      ExcelTemplate tmp = SelectExcelTemplate(this.Context, DataType, searchTxt, returnSingleResult);
      if (tmp != null)
      {
        id = tmp.Id;
        return true;
      }
      else
      {
        // An out parameter must be assigned on every path, so a miss yields id 0 with false.
        id = 0;
        return false;
      }
    }
  }
}
