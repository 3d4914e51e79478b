/*
 * Keyword control code-behind; the constructor only loads its XAML markup.
 */
using System.Windows;
namespace OBVATO.Core.UI {
  public partial class JCKeywordControl : JCCoreControl {
    public JCKeywordControl() {
      this.InitializeComponent();
    }
  }
}
